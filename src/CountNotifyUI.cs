/*
 * Badge that shows a number: displaying moves countText to the badge's centre and writes the
 * player's notification count for the type and subtype. Triggering uses only that count.
 */
using UnityEngine;
using TMPro;

public class CountNotifyUI : AbstractNotifyableUI
{
    [SerializeField] private TextMeshProUGUI countText;
    
    public override void DisplayNotify()
    {
        base.DisplayNotify();

        countText.transform.SetParent(currentImage.transform);
        countText.transform.localPosition = Vector3.zero;

        countText.text = PlayerManager.Inst.Notification.GetNotificationCount(notiType, notiSubType).ToString();
        
    }

    public override void TriggerDisplayNotify(AbstractNotifyableUI parent = null)
    {
        if(parent != null)
        {
            UpdateNotifyKey(parent);
        }
        // DisplayNotify runs only when the badge goes from hidden to shown, so the count text is
        // not refreshed while the badge is already shown.
        if (PlayerManager.Inst.Notification.GetNotificationCount(notiType, notiSubType) > 0)
        {
            if(!isDisplayed)
            {
                DisplayNotify();
            }
        }
        else
        {
            if(isDisplayed)
            {
                RemoveNotify();
            }
        }
        
    }

}
