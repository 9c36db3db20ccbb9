/*
 * Shows one tracked quest on the world map. SetupQuestData fills the icon, localized name and
 * detail text, shows the tab, and resizes it one frame later to fit the detail text.
 * ClearQuestData only hides the tab.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WolrdmapQuestlogTab : MonoBehaviour
{
    [SerializeField]
    private Image questIcon;
    [SerializeField]
    private TextMeshProUGUI questNameTxt;
    [SerializeField]
    private TextMeshProUGUI questDetailTxt;

    private RectTransform rect;
    private bool hasQuestData;

    /// <summary>
    /// Placeholder text appears only when no quest data was set before Start ran.
    /// </summary>
    private void Start() {
        if (!hasQuestData) {
            questNameTxt.SetText("QuestName...");
            questDetailTxt.SetText("QUestDetail...");
        }
        rect = GetComponent<RectTransform>();
    }

    public void SetupQuestData(QuestLogItemData itemData) {
        hasQuestData = true;
        if (itemData.OfficerVisualID == -1) {
            questIcon.sprite = IconSpriteManager.Inst.GetQuestGuideIcon(itemData.GuideMapIconType.ToString());
        }
        else {
            questIcon.sprite = OfficersManager.LoadOfficerQuestIcon(itemData.OfficerVisualID);
        }
        
        questNameTxt.SetText(LocalizationManager.Inst.GetLocalizedValue(itemData.QuestName));
        questDetailTxt.SetText(LocalizationManager.Inst.GetLocalizedValue(itemData.QuestDetail));

        gameObject.SetActive(true);
        StartCoroutine(DelayUpdateLayout());
    }

    public void ClearQuestData() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits one frame so the detail text's size reflects the new text, then sets the height to 50
    /// + detail height + 20; a detail height of 100 gives 170.
    /// </summary>
    private IEnumerator DelayUpdateLayout() {
        yield return null;
        float height = 50 + questDetailTxt.rectTransform.sizeDelta.y + 20;
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
    }
}
