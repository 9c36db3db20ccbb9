/*
 * Drives a single feed entry: it sets its icon, background and text, then on its own timer fades
 * in, waits, tells the manager to drop it, and fades out before destroying itself. Position and
 * background changes are animated by coroutines using unscaled time, so they keep running while
 * the time scale is paused or slowed. MoveTo and Flash restart their animation when called again.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KillFeedMessage : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Image bg;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private UiTransitionComponent uiTransition;

    /// <summary>
    /// Stored so the timer can tell the manager which list to remove this entry from.
    /// </summary>
    [HideInInspector]
    public KillFeedManager.Side faction;

    private AnimationCurve moveCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    private AnimationCurve flashCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    private float moveDuration = .2f;
    private float flashDuration = 1f;

    private RectTransform thisRect;
    private Coroutine moveCr;
    private Coroutine flashCr;

    /// <summary>
    /// Must run before MoveTo, because it caches thisRect, which the move coroutine reads. The
    /// object is activated first because coroutines cannot start on an inactive GameObject. This
    /// overload leaves the icon's color as set on the template.
    /// </summary>
    public void InitMessage(Sprite iconSpr, string txt, Color bgCol, KillFeedManager.Side faction)
    {
        thisRect = GetComponent<RectTransform>();

        icon.sprite = iconSpr;
        bg.color = bgCol;
        text.SetText(txt);

        gameObject.SetActive(true);

        this.faction = faction;
        StartCoroutine(TimerCoroutine());
    }

    public void InitMessage(Sprite iconSpr, string txt, Color bgCol, KillFeedManager.Side faction, Color iconColor)
    {
        thisRect = GetComponent<RectTransform>();

        icon.sprite = iconSpr;
        icon.color = iconColor;
        bg.color = bgCol;
        text.SetText(txt);

        gameObject.SetActive(true);

        this.faction = faction;
        StartCoroutine(TimerCoroutine());
    }

    public void Flash()
    {
        if (flashCr != null)
            StopCoroutine(flashCr);

        flashCr = StartCoroutine(FlashCoroutine());
    }

    IEnumerator FlashCoroutine()
    {
        float t = 0f;
        Color startBgCol = Color.white;
        // The color set by InitMessage is the color the flash fades back to.
        Color targetBgCol = bg.color;

        bg.color = startBgCol;

        yield return null;      //Wait 1 frame, so the initial bg col get applied.

        while (t < 1f)
        {
            // With flashDuration 1, t reaches 1 after one second of real time; the last step can
            // overshoot, so the color is set exactly after the loop.
            t += Time.unscaledDeltaTime / flashDuration;
            bg.color = Color.Lerp(startBgCol, targetBgCol, flashCurve.Evaluate(t));
            yield return null;
        }

        bg.color = targetBgCol;
        flashCr = null;
    }

    IEnumerator TimerCoroutine()
    {
        //A very small duration before we start transitioning in, allow the message object to initialize itself properly
        yield return new WaitForSecondsRealtime(.1f);

        uiTransition.PlayTransitionIn(null, true);

        // The entry stays about 5.1 seconds before removal starts, plus the out transition.
        yield return new WaitForSecondsRealtime(5f);

        // Removing the entry before the out transition lets the others slide into the gap while
        // this one fades.
        KillFeedManager.inst.RemoveMessageFromList(this, faction);

        uiTransition.PlayTransitionOut(() => Destroy(gameObject), true);
    }

    public void MoveTo(float targetY)
    {
        if (moveCr != null)
            StopCoroutine(moveCr);

        moveCr = StartCoroutine(MoveToCoroutine(targetY));
    }

    IEnumerator MoveToCoroutine(float targetY)
    {
        float t = 0f;
        // Only Y changes; X is kept from the current position.
        var targetPos = thisRect.anchoredPosition;
        float startY = targetPos.y;

        yield return null;      //Wait 1 frame, so the initial text stuffs get applied.

        while (t < 1f)
        {
            t += Time.unscaledDeltaTime / moveDuration;
            targetPos.y = Mathf.Lerp(startY, targetY, moveCurve.Evaluate(t));
            thisRect.anchoredPosition = targetPos;
            yield return null;
        }
        targetPos.y = targetY;
        thisRect.anchoredPosition = targetPos;

        moveCr = null;
    }

    private void OnDestroy()
    {
        if (moveCr != null)
            StopCoroutine(moveCr);

        if (flashCr != null)
            StopCoroutine(flashCr);
    }
}
