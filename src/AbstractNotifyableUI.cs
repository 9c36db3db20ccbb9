/*
 * Shows a notification badge on a UI element whenever GUINotificationManager or the player's
 * notification counts report something pending for its type, subtype or keys. Each instance
 * registers with the manager in Start and unregisters in OnDestroy. TriggerDisplayNotify decides
 * whether the badge should show, and DisplayNotify or RemoveNotify changes what is drawn, with
 * isDisplayed recording the last state applied. The badge is either a sprite swap on replaceIcon
 * or a child object that InstantiateNotification builds once. A single callback can be armed to
 * run on the next removal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// for notify display that has unprocessed callbacks
/// </summary>
public abstract class AbstractNotifyableUI : MonoBehaviour
{
    /// <summary>
    /// The type and subtype form the query sent to the manager. paddingPosition offsets the badge
    /// from the top-right anchor set in InstantiateNotification.
    /// </summary>
    [Header("Notify Settings")]
    [SerializeField] protected GUINotificationManager.NotifyType notiType;
    [SerializeField] protected GUINotificationManager.NotifySubType notiSubType;
    [SerializeField] protected Vector2 paddingPosition;
    [SerializeField] protected string notifyKey;

    /// <summary>
    /// isReplaceSprite overrides everything else: Display and Remove only swap replaceIcon.sprite
    /// and then return. isReplaceIcon hides replaceIcon while the created badge shows, and it also
    /// picks the badge sprite from replaceIcon's sprite name.
    /// </summary>
    [Header("Icon Settings")]
    [SerializeField] [Tooltip("Switch notify icon type")] protected NotificationSpriteType spriteType;
    [SerializeField] [Tooltip("Switch notify icon with sprite in replaceIcon")] protected bool isReplaceIcon;
    [SerializeField] protected Image replaceIcon;
    [SerializeField] [Tooltip("Replace icon sprite in replaceIcon with sprite in replaceSprite")] protected bool isReplaceSprite;
    [SerializeField] protected Sprite replaceSprite;

    /// <summary>
    /// TriggerByType makes TriggerDisplayNotify use the player's count for the type and subtype
    /// instead of the key list.
    /// </summary>
    [Header("Debug Only")]
    [SerializeField] protected List<string> notifyKeys;
    [SerializeField] protected bool TriggerByType;
    
    //callbacks:
    UnityAction onClearNotiCallback;


    /// <summary>
    /// isAlreadyCreateNotification stops InstantiateNotification from building a second badge.
    /// </summary>
    protected RectTransform currentImage;
    protected Image currentImageComponent;
    protected bool isAlreadyCreateNotification;
    protected bool isDisplayed;

    protected Sprite originalSprite;

    protected GUINotificationManager.NotifyType displayingNotiType;
    protected GUINotificationManager.NotifySubType displayingNotiSubType;

    public GUINotificationManager.NotifyType NotiType
    {
        get
        {
            return notiType;
        }
        set
        {
            notiType = value;
        }
    }

    public GUINotificationManager.NotifySubType NotifySubType
    {
        get
        {
            return notiSubType;
        }
        set
        {
            notiSubType = value;
        }
    }

    public List<string> NotifyKeys
    {
        get
        {
            return notifyKeys;
        }
    }

    public bool IsDisplayed
    {
        get
        {
            return isDisplayed;
        }
    }

    /// <summary>
    /// Reading replaceIcon.sprite here requires replaceIcon to be assigned whenever isReplaceSprite
    /// is set; the stored sprite is restored by RemoveNotify.
    /// </summary>
    protected virtual void Start()
    {
        if (GUINotificationManager.Inst != null)
        {
            GUINotificationManager.Inst.AddNotifyableUI(this);
        }

        if (isReplaceSprite)
        {
            originalSprite = replaceIcon.sprite;
        }
    }

    protected virtual void OnDestroy()
    {
        if (GUINotificationManager.Inst != null)
        {
            GUINotificationManager.Inst.RemoveNotifyableUI(this);
        }
    }

    /// <summary>
    /// Unregisters before changing the pair and registers afterwards, so both manager calls see
    /// matching values; setting the properties directly skips this.
    /// </summary>
    public void SetNotifyType(GUINotificationManager.NotifyType NotiTypeIn, GUINotificationManager.NotifySubType NotifySubTypeIn)
    {
        if (GUINotificationManager.Inst != null)
        {
            GUINotificationManager.Inst.RemoveNotifyableUI(this);
        }

        NotiType = NotiTypeIn;
        NotifySubType = NotifySubTypeIn;

        if (GUINotificationManager.Inst != null)
        {
            GUINotificationManager.Inst.AddNotifyableUI(this);
        }
    }

    /// <summary>
    /// Rebuilds the list with no parent, so keys inherited from a parent are dropped until
    /// UpdateNotifyKey is called with that parent again.
    /// </summary>
    public void SetNotifyKey(string key)
    {
        notifyKey = key;
        UpdateNotifyKey();
    }

    /// <summary>
    /// Creates the badge on first use, then activates it. The prefab badge's Image is looked up
    /// from the prefab root here.
    /// </summary>
    public virtual void DisplayNotify()
    {
        if (isReplaceSprite)
        {
            replaceIcon.sprite = replaceSprite;
            isDisplayed = true;
            return;
        }

        if (currentImage == null)
        {
            InstantiateNotification();
        }

        if (currentImageComponent == null)
        {
            currentImageComponent = currentImage.gameObject.GetComponent<Image>();
        }

        if (currentImage)
        {
            currentImage.gameObject.SetActive(true);
        }

        if (isReplaceIcon)
        {
            replaceIcon.gameObject.SetActive(false);
        }

        isDisplayed = true;
    }

    /// <summary>
    /// The badge is hidden and replaceIcon reshown only if the badge was active. The callback fires
    /// on any non-sprite removal and is then cleared, so it runs at most once per subscription; the
    /// sprite branch returns before reaching it.
    /// </summary>
    public virtual void RemoveNotify()
    {
        if (isReplaceSprite)
        {
            replaceIcon.sprite = originalSprite;
            isDisplayed = false;
            return;
        }

        if (currentImage != null && currentImage.gameObject.activeSelf)
        {
            currentImage.gameObject.SetActive(false);
            if (isReplaceIcon)
            {
                replaceIcon.gameObject.SetActive(true);
            }
        }

        isDisplayed = false;

        onClearNotiCallback?.Invoke();
        onClearNotiCallback = null;
    }

    /// <summary>
    /// This toggles rendering of the badge image; isDisplayed and the badge's active state stay
    /// unchanged. With isReplaceIcon the original icon shows while the badge is hidden or absent.
    /// </summary>
    public virtual void HideNotify(bool isHide)
    {
        if (currentImage != null)
        {
            currentImage.gameObject.GetComponent<Image>().enabled = !isHide;

            if (isReplaceIcon)
            {
                replaceIcon.enabled = true;
                replaceIcon.gameObject.SetActive(isHide || !isDisplayed);
            }
        }
    }

    public virtual void TriggerDisplayNotify(AbstractNotifyableUI parent = null)
    {
        if (parent != null)
        {
            UpdateNotifyKey(parent);
        }

        // With no keys and TriggerByType off there is nothing to query, so the current state is
        // left unchanged.
        if (notifyKeys.Count == 0 || notifyKeys == null) //there is no set key, must follow in notiType - enum
        {
            if (!TriggerByType)
            {
                return;
            }
        }

        bool isDisplay = false;
        // For example, a count of 3 shows the badge and a count of 0 hides it.
        if (TriggerByType)
        {
            isDisplay = PlayerManager.Inst.Notification.GetNotificationCount(notiType, notiSubType) > 0;
        } else
        {
            isDisplay = GUINotificationManager.Inst.IsDisplayNotify(notiType, notiSubType, notifyKeys);
        }

        // Display or Remove runs only when the result differs from isDisplayed, so repeated
        // triggers do not fire the clear callback again.
        if (isDisplay)
        {
            if (!isDisplayed)
            {
                DisplayNotify();
            }
        }
        else
        {
            if (isDisplayed)
            {
                RemoveNotify();
            }
        }
    }

    /// <summary>
    /// Copies the parent's keys without duplicates and then appends this element's own key. For
    /// example, parent keys [a, b] with own key b give [a, b].
    /// </summary>
    public virtual void UpdateNotifyKey(AbstractNotifyableUI parent = null)
    {
        notifyKeys.Clear();
        if (parent != null && parent.notifyKeys.Count > 0)
        {
            foreach (string key in parent.NotifyKeys)
            {
                if (!notifyKeys.Contains(key))
                {
                    notifyKeys.Add(key);
                }
            }
        }
        AddToNotifyKeyList(notifyKey);
    }

    /// <summary>
    /// Null or empty keys are skipped, and so are keys already listed.
    /// </summary>
    public void AddToNotifyKeyList(string notifyKey)
    {
        if(string.IsNullOrEmpty(notifyKey) == false && notifyKeys.Contains(notifyKey) == false)
        {
            notifyKeys.Add(notifyKey);
        }
    }

    /// <summary>
    /// Both branches parent the badge without keeping its world position, reset its scale, anchor
    /// it to the top-right corner and offset it by paddingPosition. The prefab branch loads its
    /// badge from Resources.
    /// </summary>
    private void InstantiateNotification()
    {
        if (isAlreadyCreateNotification)
        {
            return;
        }

        isAlreadyCreateNotification = true;

        if (spriteType == NotificationSpriteType.AlertOfficerPrefab)
        {
            
            currentImage = Instantiate(Resources.Load<GameObject>(BundlePath.Officers + "PF_UI_Notify_AlertOfficer")).GetComponent<RectTransform>();
            currentImage.transform.SetParent(transform, false);
            currentImage.transform.localScale = Vector3.one;
            currentImage.anchorMin = new Vector2(1, 1);
            currentImage.anchorMax = new Vector2(1, 1);
            currentImage.anchoredPosition = paddingPosition;
        }
        else
        {
            currentImage = new GameObject("NotifyImage", new System.Type[] { typeof(RectTransform) }).
                                   GetComponent<RectTransform>();
            currentImage.transform.SetParent(transform, false);
            currentImage.transform.localScale = Vector3.one;
            currentImage.anchorMin = new Vector2(1, 1);
            currentImage.anchorMax = new Vector2(1, 1);
            currentImage.anchoredPosition = paddingPosition;

            var img = currentImage.gameObject.AddComponent<Image>();
            if (isReplaceIcon)
            {
                // Strips IconSpriteManager.PREFIX plus "_" from replaceIcon's sprite name and
                // appends "_msq" to find the quest guide icon.
                img.sprite = IconSpriteManager.Inst.GetQuestGuideIcon(replaceIcon.sprite.name.Replace(IconSpriteManager.PREFIX + "_", "") + "_msq");
            }
            else
            {
                img.sprite = IconSpriteManager.Inst.GetNotiIcon(spriteType);
            }
            TweenNotifyUI tweenNotify = img.gameObject.AddComponent<TweenNotifyUI>();
            tweenNotify.SetupAnimation();
            // The image is sized to its sprite after the tween component is attached and set up.
            img.SetNativeSize();
            currentImageComponent = img;
        }
    }

    /// <summary>
    /// Builds the badge if none exists, and caches its Image, before tinting.
    /// </summary>
    public void SetCurrentImageColor(Color color)
    {
        if (currentImageComponent == null)
        {
            if (currentImage == null) 
            {
                InstantiateNotification();
            }
            currentImageComponent = currentImage.gameObject.GetComponent<Image>();
        }

        if (currentImageComponent != null)
        {
            currentImageComponent.color = color;
        }
    }
    

    /// <summary>
    /// The sprite changes only when a cached Image exists, which the prefab branch of
    /// InstantiateNotification does not set.
    /// </summary>
    public void ChangeCurrentImageNotiIconType(NotificationSpriteType type)
    {
        if (currentImage == null)
        {
            InstantiateNotification();
        }

        if (currentImageComponent != null)
        {
            currentImageComponent.sprite = IconSpriteManager.Inst.GetNotiIcon(type);
        }
    }

    /// <summary>
    /// this method is designed for notification that have one time calling dispatch callbacks,
    /// unless let this object been disappear or update notify event by get notify ui to trigger again
    /// </summary>
    public void SubscribeToOnOneTimeClearNotify(UnityAction oneTimeCallback)
    {
        // Replaces any earlier callback rather than adding to it.
        onClearNotiCallback = oneTimeCallback;
    }
}
