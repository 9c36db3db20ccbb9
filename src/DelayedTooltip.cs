/*
 * Shows a tooltip canvas at the mouse after a short countdown, then pushes it back inside a
 * centered 16:9 area of the screen. Callers start the countdown with SetRender(true) or
 * StartDelayShow and cancel it with SetRender(false). Update runs the countdown. When it ends, the
 * pending callback fires once, the box is placed and shown, and CalculateHoverOnScreen clamps it
 * at the end of that frame.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Canvas))]
public class DelayedTooltip : MonoBehaviour
{
    /// <summary>
    /// Default countdown in seconds, used when overrideDelayDisplay is left at -1.
    /// </summary>
    private const float DELAY_DISPLAY_TIME = 0.1f;

    public Canvas canvas;
    public Vector2 offset;

    /// <summary>
    /// -1 selects the default delay, 0 shows the tooltip inside StartDelayShow itself, and any
    /// other value is the countdown in seconds.
    /// </summary>
    [SerializeField] private float overrideDelayDisplay = -1.0f;

    /// <summary>
    /// When true, the canvas's enabled flag is never changed here, so other code controls
    /// visibility; placement and clamping still run.
    /// </summary>
    [SerializeField] protected bool dontTouchCanvasVisibility;
    /// <summary>
    /// Box measured for screen clamping when set; the component's own RectTransform is still the
    /// one that gets moved.
    /// </summary>
    [SerializeField] protected RectTransform contentRectTransform;

    protected RectTransform rectTransform;
    /// <summary>
    /// Seconds left before showing; zero or below means idle, and SetRender(false) parks it at -1.
    /// </summary>
    protected float currentDelayDisplay;

    /// <summary>
    /// Handle of the running clamp coroutine, null when none runs, so a second clamp is not started
    /// on top of the first.
    /// </summary>
    protected Coroutine calculateHoverOnScreenCr;
    protected UnityAction onStartDisplay;

    protected virtual void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    protected virtual void Update()
    {
        if (currentDelayDisplay > 0.0f)
        {
            // Unscaled time keeps the countdown running when Time.timeScale is 0.
            currentDelayDisplay -= Time.unscaledDeltaTime;
            if (currentDelayDisplay <= 0.0f)
            {
                onStartDisplay?.Invoke();
                onStartDisplay = null;
                // Puts the pivot on the mouse in screen pixels, then shifts it by offset in the
                // parent's local units.
                rectTransform.position = Mouse.current.position.ReadValue();
                rectTransform.anchoredPosition += offset;
                if (!dontTouchCanvasVisibility)
                {
                    canvas.enabled = true;
                }

                // A pending clamp will re-measure at end of frame anyway, so only the layout is
                // rebuilt and no second coroutine starts.
                if (calculateHoverOnScreenCr == null)
                {
                    calculateHoverOnScreenCr = StartCoroutine(CalculateHoverOnScreen());
                }
                else
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
                }
            }
        }
    }

    /// <summary>
    /// The callback is stored in both branches, so passing none clears an earlier one; false also
    /// cancels any countdown so a pending show never happens.
    /// </summary>
    public void SetRender(bool active, UnityAction startDisplayCallback = null)
    {
        onStartDisplay = startDisplayCallback;
        if (active)
        {
            StartDelayShow();
        }
        else
        {
            if (!dontTouchCanvasVisibility)
            {
                canvas.enabled = false;
            }
            currentDelayDisplay = -1.0f;
        }
    }

    public void StartDelayShow()
    {
        if (overrideDelayDisplay != -1.0f)
        {
            currentDelayDisplay = overrideDelayDisplay;
            // A zero override shows at once; currentDelayDisplay stays 0, so Update does not show
            // it again.
            if (currentDelayDisplay == 0.0f)
            {
                onStartDisplay?.Invoke();
                onStartDisplay = null;
                rectTransform.position = Mouse.current.position.ReadValue();
                rectTransform.anchoredPosition += offset;
                if (!dontTouchCanvasVisibility)
                {
                    canvas.enabled = true;
                }
                if (calculateHoverOnScreenCr == null)
                {
                    calculateHoverOnScreenCr = StartCoroutine(CalculateHoverOnScreen());
                }
            }
        }
        else
        {
            currentDelayDisplay = DELAY_DISPLAY_TIME;
        }
        
    }

    protected IEnumerator CalculateHoverOnScreen()
    {
        // Waiting for end of frame and rebuilding the layout makes the rect size current before it
        // is measured.
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        // calculate whether it will beyond device screen
        const float TARGET_ASPECT_RATIO = 16f / 9f;
        float currentRatio = (float)Screen.width / (float)Screen.height;
        float minYScreen = 0;
        float maxXScreen = Screen.width;
        // Only the bottom and right edges are limited. At 2560x1080 the band is 1080*16/9 = 1920
        // wide, so maxXScreen = (2560-1920)*0.5+1920 = 2240. At 1440x1080 it is 1440/(16/9) = 810
        // tall, so minYScreen = (1080-810)*0.5 = 135.
        if (currentRatio >= TARGET_ASPECT_RATIO)
        {
            // have displayable area on left & right side of screen
            float xLen = Screen.height * TARGET_ASPECT_RATIO;
            maxXScreen = (Screen.width - xLen) * 0.5f + xLen;
        }
        else
        {
            // have displayable area on top & bot side of screen
            float yLen = Screen.width / TARGET_ASPECT_RATIO;
            minYScreen = (Screen.height - yLen) * 0.5f;
        }

        RectTransform _rt = contentRectTransform != null ? contentRectTransform : rectTransform;

        // bottom side of screen
        float bottomSide = _rt.position.y - _rt.rect.height * _rt.lossyScale.y;
        // The formula treats the box's position as its top edge; if the bottom falls below
        // minYScreen, the whole tooltip rises by the shortfall.
        if (bottomSide < minYScreen)
        {
            rectTransform.position = rectTransform.position - new Vector3(0, bottomSide - minYScreen);
        }

        // right side of screen
        float rightSide = _rt.position.x + _rt.rect.width * _rt.lossyScale.x;
        // Same for the right edge, with position as the left edge: any overflow moves the tooltip
        // left by that amount.
        if (rightSide > maxXScreen)
        {
            rectTransform.position = rectTransform.position - new Vector3(rightSide - maxXScreen, 0);
        }

        // Clearing the handle lets the next show start a fresh clamp.
        calculateHoverOnScreenCr = null;
    }

}
