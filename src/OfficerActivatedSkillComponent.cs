/*
 * Shows one officer active-skill slot: its icon or name, a cooldown fill and a buff duration fill.
 * Hovering feeds keyboard and gamepad selection. Setup makes its Selectable non-interactable, so
 * when navigation lands here, OnSelect passes the selection on in the direction of the current
 * move input.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public class OfficerActivatedSkillComponent : AbstractSkillHoverAble
{
    [SerializeField] private TextMeshProUGUI skilltext;
    [SerializeField] private SkillLevelIcon skillIconImage;
    [SerializeField] private Image cooldownImage;
    [SerializeField] private Image buffDurationImage;
    [SerializeField] private Selectable selectable;
    
    public Selectable Selectable => selectable;

    public override void SetupSkillDetail(ActiveSkillsData activeSkill)
    {
        base.SetupSkillDetail(activeSkill);
        
        skilltext.text = LocalizationManager.Inst.GetLocalizedValue(activeSkill.Name);
        // When the skill's sprite is found, the icon shows and the name text is hidden; otherwise
        // the icon is reset.
        if (OfficersManager.GetOfficerSkillSprite(activeSkill.Icon))
        {
            skillIconImage.SetupSkillDetail(activeSkill);
            skilltext.gameObject.SetActive(false);
        }
        else
        {
            skillIconImage.ResetIcon();
        }

        selectable.interactable = false;
    }

    public void SetEmpty()
    {
        skilltext.gameObject.SetActive(true);
        skilltext.text = "<style=\"grey\">" + LocalizationManager.Inst.GetLocalizedValue("metric_none") + "</style>";
        skillIconImage.ResetIcon();
        // Passing 1 empties the cooldown fill; the buff fill is emptied with 0 of 1.
        SetCurrentCoolDown(1);
        SetCurrentBuffDuration(0,1);

        skillDataType = SkillDataType.None;
        activeSkillsData = null;
        passiveSkillsData = null;
    }

    public void SetCurrentCoolDown(float currentFill)
    {
        // The argument is inverted before use: 0 gives a full fill in the ready colour, while 0.3
        // gives a 0.7 fill in the not-ready colour.
        currentFill = 1.0f - currentFill;

        var isReady = Mathf.Approximately(currentFill,1.0f);
        cooldownImage.fillAmount = currentFill;
        cooldownImage.color = isReady 
            ? GlobalData.GetColorPalette(EColorPalette.lawngreen) 
            : GlobalData.GetColorPalette(EColorPalette.tomato);
    }

    public void SetCurrentBuffDuration(float durationLeft, float durationMax)
    {
        buffDurationImage.fillAmount = durationLeft / durationMax;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // Hovering selects this object, so pointer and navigation highlight the same slot.
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (selectable.interactable) return;
        
        // The current UI input module must be an InputSystemUIInputModule for this cast. Downward
        // input moves to the slot below and upward input to the slot above. Each falls back to the
        // opposite neighbour when the first is missing or inactive. No vertical input leaves the
        // selection here.
        var v = ((InputSystemUIInputModule)EventSystem.current.currentInputModule).move.action.ReadValue<Vector2>();
        
        if (v.y < 0f)
        {
            var next = selectable.FindSelectableOnDown();
            if (next == null || !next.gameObject.activeInHierarchy)
                next = selectable.FindSelectableOnUp();
            StartCoroutine(DelaySelect(next));
        }
        else if (v.y > 0f)
        {
            var next = selectable.FindSelectableOnUp();
            if (next == null || !next.gameObject.activeInHierarchy)
                next = selectable.FindSelectableOnDown();
            StartCoroutine(DelaySelect(next));
        }
    }

    // Selection seems to clear after the selected object is highlighted and then disabled, codeword "maybe".
    private System.Collections.IEnumerator DelaySelect(Selectable select)
    {
        yield return new WaitForEndOfFrame();
        if (select != null && select.gameObject.activeInHierarchy)
        {
            select.Select();
        }
        else
        {
            Debug.LogWarning("Please make sure your explicit navigation is configured correctly.");
        }
    }
}
