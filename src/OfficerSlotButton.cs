/*
 * A UI slot that holds one officer for a command part and shows either an officer icon or a
 * localized empty-slot label. Part must be set before SetSlotIndex, which reads the allowed
 * officer type at that index and caches the label. Hovering an empty slot shows a tooltip built
 * from that label, while a filled slot opens the shared officer detail panel. A press runs the
 * single registered callback and hides that panel.
 */
using GameData.Officers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

[RequireComponent(typeof(Button))]
public class OfficerSlotButton : AbstractOfficerHoverAble, IPointerDownHandler
{
    [SerializeField] private Button button;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Image officerBGIcon;
    [SerializeField] private Image officerIcon;
    [SerializeField] private ParentNotifyableUI notifyUI;
    private int uuid = -1;
    [SerializeField] private Sprite BGIcon;
    [SerializeField] private Sprite BGHighlightIcon;
    [SerializeField] private GameObject tutorialGlow;
    CommandPart part;
    public CommandPart Part
    {
        set
        {
            part = value;
        }
        get
        {
            return part;
        }
    }
    public OfficerSaveData OfficerSave
    {
        get
        {
            return officerSave;
        }
    }
    public OfficersData Officer
    {
        get
        {
            return officerData;
        }
    }
    string emptyText;
    OfficerTypes allowOfficerType;
    public OfficerTypes AllowOfficerType
    {
        get
        {
            return allowOfficerType;
        }
    }

    #region UnityAction
    /// <summary>
    /// Each holds at most one callback; the Add methods replace it rather than append.
    /// </summary>
    UnityAction onMouseDown;
    UnityAction onEnterAction;
    #endregion
    public ParentNotifyableUI NotifyUI
    {
        get
        {
            return notifyUI;
        }
    }
    public override void SetOfficer(OfficerSaveData save, OfficersData data)
    {
        base.SetOfficer(save, data);
        // Assigning an officer clears this slot's notification.
        notifyUI.RemoveNotify();
    }
    public void SetSlotIndex(int index)
    {
        allowOfficerType = Part.OfficerTypeAllow[index];
        officerBGIcon.sprite = BGIcon;
        // Cached so SetSlotEmpty and the hover tooltip can reuse it; it stays null until this
        // method runs.
        emptyText = LocalizationManager.Inst.GetLocalizedValue("officer_type_" + Part.OfficerTypeAllow[index].ToString());
        // emptyText is already localized and is shown as is here.
        text.text = emptyText;
    }
    public void SetIconSprite(Sprite iconSprite)
    {
        officerIcon.sprite = iconSprite;
        // The image is disabled for a null sprite, so an empty slot shows no blank icon.
        officerIcon.enabled = officerIcon.sprite != null;
        officerBGIcon.sprite = BGIcon;
    }
    public void SetSlotEmpty()
    {
        // Both fields are cleared, so the hover handlers treat the slot as empty.
        officerData = null;
        officerSave = null;
        text.text = emptyText;
        SetIconSprite(null);
        DisactiveHighlightBG();
    }
    public void ActiveHighlightBG()
    {
        officerBGIcon.sprite = BGHighlightIcon;
    }
    public void DisactiveHighlightBG()
    {
        officerBGIcon.sprite = BGIcon;
    }

    public void AddOnClickListener(UnityAction call)
    {
        onMouseDown = call;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        onMouseDown?.Invoke();
        PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(false);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Only empty slots show the tooltip, so only they hide it; the detail panel is hidden in
        // every case.
        if (officerData == null || officerSave == null)
        {
            if (GlobalTooltipPanel.inst != null)
            {
                GlobalTooltipPanel.inst.onEnterObject = null;
                GlobalTooltipPanel.inst.HideTooltip();
            }
        }
        PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(false);
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        onEnterAction?.Invoke();
        
        if (officerData == null || officerSave == null)
        {
            // Without the cached label from SetSlotIndex there is no tooltip text to format, so
            // nothing is shown.
            if (GlobalTooltipPanel.inst == null || emptyText == null) return;

            GlobalTooltipPanel.inst.onEnterObject = eventData.pointerEnter;
            // The lower-cased slot label is inserted into the localized assign-officer format
            // string.
            GlobalTooltipPanel.inst.ShowToolTip(string.Format(LocalizationManager.Inst.GetLocalizedValue("hangar_assignofficer"), emptyText.ToLower()));
        }
        else
        {
            PersistencePanel.Inst.OfficerHoverDetailPanel.DisplayOfficerDetail(officerSave, officerData);
            PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(true);
        }
    }
    public void AddOnEnterListener(UnityAction call)
    {
        onEnterAction = call;
    }
    public void SetButtonGlowForTutorial(bool isShow)
    {
        if (tutorialGlow != null)
        {
            tutorialGlow.SetActive(isShow);
        }
    }
}
