/*
 * Shows a speech bubble that types out a message. SetSpeech and SetPermanenceSpeech stop any
 * pending coroutines, set the typing component's finish callback and start a coroutine that waits,
 * sizes the text, plays the bubble in and starts typing. For timed speech the state goes Waiting,
 * Typing, Completed, then None; the permanent variant returns to None once typing ends and never
 * hides. SkipSpeech, which the button also calls, finishes typing early in the Typing state and
 * closes the bubble in the Completed state.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

public class SpeechBubbleComponent : MonoBehaviour
{
    public enum ESpeechBubbleState
    {
        None,
        Waiting,
        Typing,
        Completed
    }

    [SerializeField]
    private TextMeshProUGUI messageText;

    [SerializeField]
    private TextTypingComponent textTyping;

    [SerializeField]
    private UiTransitionComponent uiTransition;

    [SerializeField]
    private LayoutElement textLayoutElem;

    [SerializeField]
    private RectTransform rebuildLayoutRoot;

    [SerializeField]
    private Button btn;

    [SerializeField]
    private Image btnRaycast;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Image clickToAdvanceIcon;

    [Header("Parameter")]
    [SerializeField]
    private float maxWidth = -1f;

    private Coroutine delaySetSpeechCr;
    private Coroutine delayStopSpeechCr;
    /// <summary>
    /// Read by the finish callback when typing ends, so the duration from the latest SetSpeech call
    /// is the one that applies.
    /// </summary>
    private float cacheShowDuration;
    private ESpeechBubbleState state;
    private LocalizeStringEvent messageStringEvent;

    public UiTransitionComponent UiTransition
    {
        get { return uiTransition; }
    }

    public TextMeshProUGUI MessageText
    {
        get { return messageText; }
        set { messageText = value; }
    }

    protected virtual void Awake()
    {
        if (messageStringEvent == null)
        {
            // Looked up once; nothing else in this class assigns it.
            messageStringEvent = messageText.GetComponent<LocalizeStringEvent>();
        }
    }

    private void Start()
    {
        if (btn != null)
        {
            btn.onClick.AddListener(OnBtnClicked);
        }
    }

    private void OnBtnClicked()
    {
        SkipSpeech();
    }

    public void SetSpeech(string msg, float showDuration = -1f, float timeWaitBetweenChar = -1f, float startDelay = -1f, float textDelay = -1f)
    {
        if (delaySetSpeechCr != null)
        {
            StopCoroutine(delaySetSpeechCr);
        }
        if (delayStopSpeechCr != null)
        {
            StopCoroutine(delayStopSpeechCr);
        }

        // The default -1 becomes 5 seconds; any other value, including 0, is passed on as given.
        if (showDuration == -1f)
        {
            showDuration = 5f;
        }
        cacheShowDuration = showDuration;

        state = ESpeechBubbleState.Waiting;
        // The callback clears itself so it fires once, then starts the timed hide; with
        // showDuration 5, the finished text stays visible for 5 s.
        textTyping.OnFinishCallback = () =>
        {
            textTyping.OnFinishCallback = null;
            delayStopSpeechCr = StartCoroutine(DelayStopSpeechBubbleCoroutine(cacheShowDuration));
        };
        delaySetSpeechCr = StartCoroutine(DelaySetSpeechCoroutine(msg, timeWaitBetweenChar, startDelay, textDelay));
    }

    public void SetPermanenceSpeech(string msg, float timeWaitBetweenChar = -1f, float startDelay = -1f, float textDelay = -1f)
    {
        if (delaySetSpeechCr != null)
        {
            StopCoroutine(delaySetSpeechCr);
        }
        if (delayStopSpeechCr != null)
        {
            StopCoroutine(delayStopSpeechCr);
        }

        state = ESpeechBubbleState.Waiting;
        textTyping.OnFinishCallback = () =>
        {
            textTyping.OnFinishCallback = null;
            // Returning to None means SkipSpeech no longer acts, so a permanent bubble stays up.
            state = ESpeechBubbleState.None;
        };
        delaySetSpeechCr = StartCoroutine(DelaySetSpeechCoroutine(msg, timeWaitBetweenChar, startDelay, textDelay));
    }

    public void SkipSpeech()
    {
        if (state == ESpeechBubbleState.Typing)
        {
            if (delaySetSpeechCr != null)
            {
                StopCoroutine(delaySetSpeechCr);
            }
            // The set coroutine is stopped first so it cannot start typing after the text has been
            // forced complete.
            textTyping.ForceCompleteText();
        }
        else if (state == ESpeechBubbleState.Completed)
        {
            // The hide timer is cancelled and the bubble closes at once.
            if (delayStopSpeechCr != null)
            {
                StopCoroutine(delayStopSpeechCr);
            }
            StopSpeechBubble();
        }
    }

    public void SetAlpha(float alpha)
    {
        if (messageText != null)
        {
            messageText.alpha = alpha;
        }
    }

    private IEnumerator DelaySetSpeechCoroutine(string text, float timeWaitBetweenChar = -1f, float startDelay = -1f, float textDelay = -1f)
    {
        // These delays use real time, so they still run when the time scale is 0; the hold in
        // DelayStopSpeechBubbleCoroutine uses scaled time.
        if (startDelay > 0f)
        {
            yield return new WaitForSecondsRealtime(startDelay);
        }

        state = ESpeechBubbleState.Typing;

        if (btn != null)
        {
            btn.interactable = true;
            btnRaycast.raycastTarget = true;
        }

        if (clickToAdvanceIcon != null)
        {
            clickToAdvanceIcon.enabled = false;
        }

        // The full text is set and the layout rebuilt before measuring; the text is hidden
        // afterwards so typing can reveal it.
        messageText.SetText(text, true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(rebuildLayoutRoot);

        Vector2 preferredSize = messageText.GetPreferredValues(text);
        // For example, with maxWidth 300 and a preferred width of 420, the width is fixed at 300
        // and the text wraps; with a preferred width of 200, -1 leaves the layout free.
        if (maxWidth != -1f && preferredSize.x > maxWidth)
        {
            textLayoutElem.preferredWidth = maxWidth;
        }
        else
        {
            textLayoutElem.preferredWidth = -1f;
        }

        textTyping.HideText();
        uiTransition.PlayTransitionIn(null, true);

        if (textDelay > 0f)
        {
            yield return new WaitForSecondsRealtime(textDelay);
        }

        textTyping.StartTextTyping(timeWaitBetweenChar);
    }

    private IEnumerator DelayStopSpeechBubbleCoroutine(float showDuration)
    {
        // The state is set to Completed before the wait, so SkipSpeech can close the bubble during
        // the hold.
        state = ESpeechBubbleState.Completed;
        yield return new WaitForSeconds(showDuration);
        StopSpeechBubble();
    }

    private void StopSpeechBubble()
    {
        uiTransition.PlayTransitionOut(null, false);
        textTyping.HideText();
        delayStopSpeechCr = null;
        // Clearing the callback stops a forced close from later starting a hide timer.
        textTyping.OnFinishCallback = null;
        state = ESpeechBubbleState.None;

        if (btn != null)
        {
            btn.interactable = false;
            btnRaycast.raycastTarget = false;
        }
    }

    public ESpeechBubbleState GetState()
    {
        return state;
    }

    public void ShowClickToAdvance(bool show)
    {
        if (clickToAdvanceIcon != null)
        {
            clickToAdvanceIcon.enabled = show;
        }
    }
}
