/*
 * Alert badge that registers with GUINotificationManager lazily on its first trigger if the
 * manager was absent at Start. Triggering always asks the manager using the key list and ignores
 * TriggerByType. Unlike the base class, it calls Display or Remove even when the state already
 * matches. Hiding is passed to an AlertOfficerNotifyComp on the badge when one is present.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Showing a little indicator to warn some restricted soft lock case
/// </summary>
public class AlertNotifyUI : AbstractNotifyableUI
{
    /// <summary>
    /// Set once registration succeeds in Start or TriggerDisplayNotify, so this class does not add
    /// the element twice.
    /// </summary>
    private bool isAddedToGUIManager;
    
    protected override void Start()
    {
        if (GUINotificationManager.Inst != null)
        {
            GUINotificationManager.Inst.AddNotifyableUI(this);
            isAddedToGUIManager = true;
        }

        if (isReplaceSprite)
        {
            originalSprite = replaceIcon.sprite;
        }
    }

    public override void DisplayNotify()
    {
        base.DisplayNotify();
        isDisplayed = true;
    }

    public override void TriggerDisplayNotify(AbstractNotifyableUI parent = null)
    {
        if(!isAddedToGUIManager)
        {
            GUINotificationManager.Inst.AddNotifyableUI(this);
            isAddedToGUIManager = true;
        }

        if (GUINotificationManager.Inst.IsDisplayNotify(notiType, notiSubType, notifyKeys))
        {
            DisplayNotify();
        }
        else
        {
            RemoveNotify();
        }
    }

    /// <summary>
    /// AlertOfficerNotifyComp toggles its own pulse and icon images; without it, only the badge's
    /// root Image is toggled.
    /// </summary>
    public override void HideNotify(bool isHide)
    {
        if (currentImage != null)
        {
            AlertOfficerNotifyComp alertOfficerNotifyComp = currentImage.gameObject.GetComponent<AlertOfficerNotifyComp>();
            if(alertOfficerNotifyComp != null)
            {
                alertOfficerNotifyComp.OnHideNotify(isHide);
            }
            else
            {
                currentImage.gameObject.GetComponent<Image>().enabled = !isHide;
            }

            if (isReplaceIcon)
            {
                replaceIcon.enabled = true;
                replaceIcon.gameObject.SetActive(isHide || !isDisplayed);
            }
        }
    }

    public override void RemoveNotify()
    {
        base.RemoveNotify();
        isDisplayed = false;
    }
}
