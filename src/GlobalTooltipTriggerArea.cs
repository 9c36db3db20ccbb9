/*
 * Hover region that sends its message to the shared GlobalTooltipPanel when the pointer enters,
 * translating it as a localization key first when the flag is set, and hides the panel when the
 * pointer leaves. If no panel instance has registered yet, both handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GlobalTooltipTriggerArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] protected string tooltipMessage;
    [SerializeField] protected bool useAsLocalizeKey;

    public virtual void SetTooltipMessage(string msg, bool useAsLocalizeKey = false)
    {
        tooltipMessage = msg;
        this.useAsLocalizeKey = useAsLocalizeKey;
    }
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (GlobalTooltipPanel.inst == null)
            return;
        // Stores the object under the pointer on the panel; OnPointerExit clears it again.
        GlobalTooltipPanel.inst.onEnterObject = eventData.pointerEnter;
        if (useAsLocalizeKey)
        {
            GlobalTooltipPanel.inst.ShowToolTip(LocalizationManager.Inst.GetLocalizedValue(tooltipMessage));
        }
        else
        {
            GlobalTooltipPanel.inst.ShowToolTip(tooltipMessage);
        }


    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if(GlobalTooltipPanel.inst != null)
        {
            GlobalTooltipPanel.inst.onEnterObject = null;
            GlobalTooltipPanel.inst.HideTooltip();
        }
    }


}
