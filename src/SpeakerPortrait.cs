/*
 * Drives one speaker's portrait in a dialogue view: the sprite, the highlight border, the name
 * label and the emoticon animation. It exposes the UiTransitionComponent found on the same
 * GameObject. The name label and animator may be left unassigned, but the image fields are used
 * without checks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpeakerPortrait : MonoBehaviour
{
    private UiTransitionComponent uiTransitionComponent = null;
    public UiTransitionComponent UiTransition { get { return uiTransitionComponent; } }

    [SerializeField] private Image portraitImage = null;
    [SerializeField] private Image highlightBorder = null;
    [SerializeField] private TextMeshProUGUI speakerNameText = null;
    [SerializeField] private Animator emoticonAnimator = null;

    [Header("Resource")]
    [SerializeField] private Sprite originalPortraitSprite = null; // To reference the original sprite in case the style is set to "Original"

    private void Awake()
    {
        // Null if the GameObject has no UiTransitionComponent, in which case UiTransition returns
        // null.
        uiTransitionComponent = GetComponent<UiTransitionComponent>();
    }
    public void SetHighlight(bool active)
    {
        highlightBorder.gameObject.SetActive(active);
    }

    public void SetPortrait(Sprite portraitSprite)
    {
        portraitImage.sprite = portraitSprite;
    }

    public void SetFullName(string name)
    {
        if (speakerNameText != null) speakerNameText.SetText(name);
    }

    public void PlayEmoticon(string emoticon)
    {
        if (emoticonAnimator == null) { return; }
        // The string is used directly as the Animator trigger name, so it has an effect only if it
        // matches a trigger parameter.
        emoticonAnimator.SetTrigger(emoticon);
    }

    public void SetPortraitStyle(string style)
    {
        // Matching is case-insensitive; any other style leaves the highlight border's sprite
        // unchanged.
        if(style.ToLower() == "original")
        {
            highlightBorder.sprite = originalPortraitSprite;
        }
    }
}
