/*
 * Wraps a UI button with a label, icon, optional text and background. It runs one replaceable
 * callback on click and swaps to a blocked background while not interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractionButton : MonoBehaviour
{
    [SerializeField] private Button                  button;
    [SerializeField] private TMPro.TextMeshProUGUI   text;
    [SerializeField] private Image                   bg;
    [SerializeField] private Image                   icon;
    [SerializeField] private TMPro.TextMeshProUGUI   optionalText;
    [SerializeField] private Sprite                  blockedBgSprite;

    /// <summary>
    /// Start wires the button once to OnClickListener, which calls whatever action is stored at
    /// click time. SetOnClickListener can therefore replace the action without touching the
    /// button's listeners.
    /// </summary>
    private UnityEngine.Events.UnityAction interactAction;
    private Sprite                         cacheOriginalBgSprite;
    private bool                           isInteractButton;
    public bool                            IsInteractRangeButton
    {
        get { return isInteractButton;   }
        set { isInteractButton  = value; }
    }

    public void Start()
    {
        button.onClick.AddListener(OnClickListener);
    }

    private void OnClickListener()
    {
        interactAction?.Invoke();
    }

    public void SetText(string txt, string optionalTxt = "")
    {
        text.SetText(txt);

        if (optionalText != null)
        {
            // An empty string hides the optional text object instead of showing a blank label.
            optionalText.gameObject.SetActive(optionalTxt != string.Empty);
            optionalText.text = optionalTxt;
        }

    }

    public void SetIcon(Sprite iconSprite)
    {
        icon.sprite = iconSprite;
        // A null sprite disables the icon image.
        icon.enabled = iconSprite != null;
    }

    public void SetBGSprite(Sprite sprite)
    {
        bg.sprite = sprite;
    }

    public void SetOnClickListener(UnityEngine.Events.UnityAction call)
    {
        interactAction = call;
    }

    /// <summary>
    /// Disabling swaps to blockedBgSprite and hides the icon; enabling restores the cached
    /// background. A sprite set through SetBGSprite while disabled is replaced by the cached one on
    /// enable.
    /// </summary>
    public void SetButtonInteractable(bool enable)
    {
        if(enable)
        {
            if(cacheOriginalBgSprite != null)
            {
                bg.sprite               = cacheOriginalBgSprite;
                cacheOriginalBgSprite   = null;
            }
        }
        else
        {
            // The original background is cached only once, so disabling twice in a row keeps it.
            if(cacheOriginalBgSprite == null)
            {
                cacheOriginalBgSprite   = bg.sprite;
            }
            bg.sprite               = blockedBgSprite;
        }
        icon.enabled    = enable;
        button.interactable = enable;
    }

    public bool IsButtonEnable()
    {
        return button.interactable;
    }

    public void EnableButton( bool enable)
    {
        // Only calls SetActive when the state actually changes.
        if (button.gameObject.activeSelf != enable)
        {
            button.gameObject.SetActive(enable);
        }
    }
}
