/*
 * Badge that clears its notifications when clicked or hovered, depending on clearNotiType.
 * Clearing asks the manager to remove the data for its type, subtype and keys and to retrigger
 * display.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClearAbleNotifyUI : AbstractNotifyableUI, IPointerClickHandler, IPointerEnterHandler
{
    public enum ClearNotiType
    {
        Hover,
        Click
    }

    [SerializeField] private ClearNotiType clearNotiType;

    public void ClearNotify()
    {
        // Nothing is cleared unless the badge exists and is active in the hierarchy.
        if (currentImage == null || !(currentImage.gameObject.activeInHierarchy))
        {
            return;
        }

        GUINotificationManager.Inst.RemoveDataAndTriggerNotify(notiType, notiSubType, notifyKeys);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(clearNotiType != ClearNotiType.Click)
        {
            return;
        }
        ClearNotify();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(clearNotiType != ClearNotiType.Hover)
        {
            return;
        }
        ClearNotify();
    }
}
