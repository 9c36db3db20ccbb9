/*
 * Shows the player's current objective item as a title and short description on a panel that
 * transitions in and out. SetupObjective stores the item at once but waits for any running
 * conversation to finish. Only then does it fill the texts, play the show transition and save the
 * item's id to the game session. ShowCurrentObjectiveOnLoad replays that path from the saved id.
 */
using GameData.Item;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class ObjectivePanel : MonoBehaviour
{
    public static ObjectivePanel Inst;

    [SerializeField] private TextMeshProUGUI objectiveText;
    [SerializeField] private TextMeshProUGUI objectiveDescText;
    [SerializeField] private UiTransitionComponent uiTransitionComponent;
    [SerializeField] private Button storylineButton;

    private ItemData currentObjectiveItemData;
    private string currentItemID;
    /// <summary>
    /// Becomes true only when the show transition finishes, and false when the hide transition
    /// does. So a hide requested mid-show returns without hiding.
    /// </summary>
    public bool IsShowing { get; private set; }

    private void Start()
    {
        // The static instance is set here, so it stays null before this Start runs.
        Inst = this;
        IsShowing = false;

        storylineButton.onClick.AddListener(() => { PersistencePanel.Inst.OpenStoryline(); });
    }
    
    public void ShowCurrentObjectiveOnLoad()
    {
        // Resolves the saved id to item data; an empty id or an unknown item leaves the panel as
        // it is.
        currentItemID = PlayerManager.Inst.GameSession.GetCurrentObjectiveItemUUID();
        if (!string.IsNullOrEmpty(currentItemID))
        {
            ItemData itemData = GameItemManager.Inst.GetItemData(currentItemID.ToString());
            if (itemData != null)
            {
                SetupObjective(itemData);
            }
        }
    }

    public void SetupObjective(ItemData itemData)
    {
        currentObjectiveItemData = itemData;
        currentItemID = itemData.Id;

        // currentItemID is set before the wait, so CheckRemoveCurrentObjectiveData can match this
        // item before the panel shows.
        StartCoroutine(CheckDialogPlayingAndShowObjective(() =>
        {
            SetObjectiveText();
            SetObjectiveDescText();
            ShowObjectivePanel();
            
            PlayerManager.Inst.GameSession.SetAndSaveCurrentObjectiveItemUUID(currentItemID);
        }));
    }

    private IEnumerator CheckDialogPlayingAndShowObjective(UnityAction callbackOnDialogDone)
    {
        yield return StartCoroutine(Narrative.NarrativeManager.Inst.WaitUntilConversationDone());

        callbackOnDialogDone?.Invoke();
    }

    private void SetObjectiveText()
    {
        if (currentObjectiveItemData == null) return;
        objectiveText.SetText(LocalizationManager.Inst.GetLocalizedValue(currentObjectiveItemData.ItemFucntion), true);
    }

    private void SetObjectiveDescText()
    {
        if (currentObjectiveItemData == null) return;
        // Prefixes the localized short description with a fixed symbol character and a space.
        objectiveDescText.SetText(string.Format("{0} {1}", System.Convert.ToChar(0x2B29), LocalizationManager.Inst.GetLocalizedValue(currentObjectiveItemData.ShortDescription)), true);
    }

    public void CheckRemoveCurrentObjectiveData(string itemID)
    {
        // Clears only when the id matches the current objective; any other id is ignored.
        if (itemID == currentItemID)
        {
            ClearCurrentObjectiveData();
        }
    }
    
    public void ClearCurrentObjectiveData()
    {
        // The data is cleared only after the hide transition ends. If the panel is not showing,
        // the data is cleared at once.
        if (!IsShowing)
        {
            currentObjectiveItemData = null;
            currentItemID = "";
            return;
        }

        HideObjectivePanel(() =>
        {
            currentObjectiveItemData = null;
            currentItemID = "";
        });
    }

    public void ShowObjectivePanel(UnityAction callbackOnShow = null)
    {
        if (currentObjectiveItemData == null) return;

        uiTransitionComponent.PlayTransitionIn(() =>
        {
            IsShowing = true;

            callbackOnShow?.Invoke();
        });
    }

    public void HideObjectivePanel(UnityAction callbackOnHide = null)
    {
        if (!IsShowing) return;

        uiTransitionComponent.PlayTransitionOut(() =>
        {
            IsShowing = false;

            callbackOnHide?.Invoke();
        });
    }
}
