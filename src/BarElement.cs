/*
 * Displays one integer stat as up to three layered horizontal bars plus a count label and a
 * per-second refill label. In the Regular, Curve and Simplified styles, the setters resize the
 * bars at once. The slider's own fill is a trailing bar: it jumps up to the bar it follows but
 * drains down to it after a delay. In the ShipEditor style, the setters only record start and
 * target values, and Update eases the displayed values toward them each frame while tinting the
 * label. SetupBarElementStyle should run before the value setters, because each setter branches on
 * the stored style, which defaults to Regular.
 */
using System.Collections;
using System.Globalization;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

[RequireComponent(typeof(Slider))]
public class BarElement : MonoBehaviour
{
    public enum EBarElementStyle
    {
        Regular,
        ShipEditor,
        Curve,
        Simplified
    }

    /// <summary>
    /// Chooses which bar the slider's fill trails behind, and so whose decrease starts the delayed
    /// drain.
    /// </summary>
    public enum ERedBarFollowTarget
    {
        Lv1Bar,
        Lv2Bar
    }

    #region Serialize Field
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] TextMeshProUGUI refillText;
    [SerializeField] Slider slideController;
    [SerializeField] RectTransform fillArea;
    [SerializeField] RectTransform lv1FillBar; // Or smaller bar
    [SerializeField] RectTransform lv2FillBar; // Or green bar
    [Header("For Curve")]
    [SerializeField] Image mainBarImg;
    [SerializeField] Image lv2Image; // Or green bar

    /// <summary>
    /// Maps rolling progress (0 at the start value, 1 at the target) to how far the label colour
    /// has faded back to its normal colour.
    /// </summary>
    [SerializeField] AnimationCurve rollingColorFalloff = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Header("For ShipEditor")]
    [SerializeField] GameObject previewBarBg;

    [Header("Parameter")]
    [SerializeField] string customTextForZeroValue = "";
    [SerializeField] ERedBarFollowTarget redBarFollowTarget = ERedBarFollowTarget.Lv2Bar;

    #endregion Serialize Field

    #region private var

    EBarElementStyle style;
    /// <summary>
    /// Fraction of the slider's full range drained per unscaled second, so a full bar drains in
    /// five seconds after the delay.
    /// </summary>
    const float barFollowRate = 0.2f;
    const float barFollowStartDelay = 0.5f;
    /// <summary>
    /// Non-null while a drain is pending or running; checked so that only one drain runs at a time.
    /// </summary>
    Coroutine barFollowRoutine;
    Color increaseRollingColor = Color.green;
    Color decreaseRollingColor = Color.red;

    #endregion private var

    Canvas canvas;
    /// <summary>
    /// Cached max minus min of the slider, so the drain speed scales with the bar's range rather
    /// than being a fixed amount.
    /// </summary>
    float slideControllerValueRange = 0;
    /// <summary>
    /// Starts at -1 until a setter runs; SetupSliderValue clamps this old value to the new max.
    /// </summary>
    int currentMainValue = -1; //value of Bar1
    int currentLV2Value = -1; //value of Bar2
    int maxValue = -1;
    int currentRefillValue = -1;
    int textCurrentValue = int.MinValue; // Text of Bar1
    int textRefillValue = int.MinValue;
    StringBuilder sb = new StringBuilder(50);
    RectTransform refillRect;

    #region Variables For ShipEditor

    /// <summary>
    /// Targets are where Update eases the ShipEditor values toward; start values record where that
    /// easing began, for the colour progress.
    /// </summary>
    int shipEditor_mainTargetVal = -1;
    int shipEditor_lv2TargetVal = -1;
    int shipEditor_refillTargetVal = -1;
    int shipEditor_mainStartVal = -1;
    int shipEditor_lv2StartVal = -1;
    int shipEditor_refillStartVal = -1;

    #endregion Variables For ShipEditor
    
    void Awake()
    {
        // The Canvas is looked up on this same object, so SetCanvasActive only works if one is
        // attached there.
        canvas = GetComponent<Canvas>();
    }

    void Start()
    {
        refillRect = refillText.GetComponent<RectTransform>();
        // Sibling order sets draw order within the parent: index 1 puts the trailing fill above
        // the first sibling, and index 0 puts it behind all of them.
        if (redBarFollowTarget == ERedBarFollowTarget.Lv1Bar)
        {
            slideController.fillRect.transform.SetSiblingIndex(1);
        }
        else
        {
            slideController.fillRect.transform.SetSiblingIndex(0);
        }
    }

    /// <summary>
    /// Toggles only rendering; the object and its coroutines and Update keep running.
    /// </summary>
    public void SetCanvasActive(bool active)
    {
        canvas.enabled = active;
    }

    /// <summary>
    /// Use when Total value changed
    /// </summary>
    public void SetupSliderValue(int max, int refill)
    {
        // Resets the slider to 0 before reapplying the values, so the following setters see the
        // slider below their value and snap it up instead of draining.
        if (style == EBarElementStyle.Regular || style == EBarElementStyle.Curve || style == EBarElementStyle.Simplified)
        {
            // set main
            this.maxValue = max;
            SetRefilValue(refill);

            slideController.maxValue = maxValue;
            slideController.value = 0;
            slideControllerValueRange = slideController.maxValue - slideController.minValue;
            UpdateText();

            // update lv2varBar
            {
                // Re-clamps the stored lv2 value to the new max and resizes the bar against it;
                // e.g. lv2 = 80 and a new max of 50 gives 50 and a full-width bar.
                SetLv2Value(Mathf.Min(currentLV2Value, maxValue), false);
            }

            // Set lv1 ValueBar Third to prot bar only lv2Bar is red bar !!
            {
                SetMainValue(Mathf.Min(currentMainValue, maxValue), true);
            }
        }
        else
        {
            // ShipEditor keeps only the new max here; Update and ForceUpdateBarLength use it to
            // scale the bars.
            this.maxValue = max;
            SetRefilValue(refill);
        }
    }

    public void SetupBarElementStyle(EBarElementStyle in_style)
    {
        style = in_style;
        // The slider fill, which is the trailing bar, is hidden in ShipEditor, which never drains.
        slideController.fillRect.gameObject.SetActive(style == EBarElementStyle.Regular || style == EBarElementStyle.Curve || style == EBarElementStyle.Simplified);
        refillText.gameObject.SetActive(style != EBarElementStyle.Simplified);
        UpdateText();
        UpdateRefillText();
    }

    public void SetRefilValue(int refill)
    {
        // Simplified drops refill values entirely, while ShipEditor animates toward them in
        // Update.
        if (style == EBarElementStyle.Regular || style == EBarElementStyle.Curve)
        {
            currentRefillValue = refill;
            UpdateRefillText();
        }
        else if (style != EBarElementStyle.Simplified)
        {
            shipEditor_refillStartVal = currentRefillValue;
            shipEditor_refillTargetVal = refill;
        }
    }

    public void SetLv2Value(int value, bool isSetFinalValue = false)
    {
        if (style == EBarElementStyle.Regular || style == EBarElementStyle.Curve || style == EBarElementStyle.Simplified)
        {
            if (lv2FillBar == null) return;

            // Values above max are cut to max; negative values pass through, but the bar width is
            // still clamped to zero.
            currentLV2Value = Mathf.Min(maxValue, value);
            // Bar length is the value's fraction of max, e.g. 30 of 120 gives 0.25 of the fill
            // area's width; with max 0 the bar is empty.
            float lv2length = maxValue > 0 ? (float)currentLV2Value / (float)maxValue : 0;
            lv2length = Mathf.Clamp01(lv2length);

            if (style == EBarElementStyle.Regular || style == EBarElementStyle.Simplified)
            {
                lv2FillBar.sizeDelta = new Vector2(fillArea.rect.width * lv2length, lv2FillBar.sizeDelta.y);
            }
            else if (style == EBarElementStyle.Curve)
            {
                lv2Image.fillAmount = lv2length;
            }

            if (redBarFollowTarget == ERedBarFollowTarget.Lv2Bar)
            {
                // Decrease case: the trailing bar stays put and a drain coroutine is queued to
                // lower it after the delay. Example: max 100, slider at 80, new value 50: after
                // 0.5 s it drains 20 units per second, so about 1.5 s more.
                if (slideController.value > currentLV2Value && barFollowRoutine == null)
                {
                    barFollowRoutine = StartCoroutine(BarFollowCoroutine());
                }

                // Increase case, or when the caller asks for the final value: cancel any drain and
                // snap the trailing bar to the new value.
                if (slideController.value < currentLV2Value || isSetFinalValue)
                {
                    if (barFollowRoutine != null)
                    {
                        StopCoroutine(barFollowRoutine);
                        barFollowRoutine = null;
                    }

                    slideController.value = currentLV2Value;
                }
            }
        }
        else
        {
            shipEditor_lv2StartVal = currentLV2Value;
            shipEditor_lv2TargetVal = Mathf.Min(maxValue, value);
        }
    }

    public void SetMainValue(int value, bool isSetFinalValue = false)
    {
        if (style == EBarElementStyle.Regular || style == EBarElementStyle.Curve || style == EBarElementStyle.Simplified)
        {
            // The label is refreshed before the lv1FillBar null check, so it still updates when no
            // lv1 bar is assigned.
            currentMainValue = Mathf.Min(maxValue, value);
            UpdateText();

            if (lv1FillBar == null) return;

            float lv1length = maxValue > 0 ? (float)currentMainValue / (float)maxValue : 0;
            lv1length = Mathf.Clamp01(lv1length);

            if (style == EBarElementStyle.Regular || style == EBarElementStyle.Simplified)
            {
                lv1FillBar.sizeDelta = new Vector2(fillArea.rect.width * lv1length, lv1FillBar.sizeDelta.y);
            }
            else if (style == EBarElementStyle.Curve)
            {
                mainBarImg.fillAmount = lv1length;
            }

            // Same trailing-bar rules as SetLv2Value, applied only when the slider follows this
            // bar instead.
            if (redBarFollowTarget == ERedBarFollowTarget.Lv1Bar)
            {
                if (slideController.value > currentMainValue && barFollowRoutine == null)
                {
                    barFollowRoutine = StartCoroutine(BarFollowCoroutine());
                }

                if (slideController.value < currentMainValue || isSetFinalValue)
                {
                    if (barFollowRoutine != null)
                    {
                        StopCoroutine(barFollowRoutine);
                        barFollowRoutine = null;
                    }

                    slideController.value = currentMainValue;
                }
            }
        }
        else
        {
            shipEditor_mainStartVal = currentMainValue;
            shipEditor_mainTargetVal = Mathf.Min(maxValue, value);
        }
    }


    /// <summary>
    /// Allow to setup text anywhere instead fillArea Slider
    /// </summary>
    void UpdateText()
    {
        sb.Clear();
        // Example: with customTextForZeroValue set and maxValue 0, the label shows that text
        // instead of "0/0".
        if (!string.IsNullOrEmpty(customTextForZeroValue) && maxValue <= 0)
        {
            sb.Append(customTextForZeroValue);
        }
        else
        {
            // "N0" with the invariant culture groups thousands with commas, e.g. 12345 becomes
            // "12,345"; Regular and Curve then add "/max", giving e.g. "1,200/5,000".
            sb.Append(currentMainValue.ToString("N0", CultureInfo.InvariantCulture));
            if (style == EBarElementStyle.Regular || style == EBarElementStyle.Curve)
            {
                sb.Append('/');
                sb.Append(maxValue.ToString("N0", CultureInfo.InvariantCulture));
            }
        }

        // Skips SetText when the string is unchanged, which avoids a text mesh rebuild on every
        // call.
        if (sb.ToString() != text.text)
        {
            text.SetText(sb.ToString());
        }
    }

    void UpdateRefillText()
    {
        string newString = "";
        sb.Clear();
        // A zero refill leaves the string empty, which hides the label below.
        if (currentRefillValue != 0)
        {
            if (currentRefillValue > 0)
            {
                // Uses TextMesh Pro style tags, e.g. +5 becomes a green "(+5/" + localized seconds
                // unit + ")"; negatives get no extra sign because N0 already adds "-".
                sb.Append("<style=\"lawngreen\">(+");
            }
            else
            {
                sb.Append("<style=\"tomato\">(");
            }

            sb.Append(currentRefillValue.ToString("N0", CultureInfo.InvariantCulture));
            sb.Append('/');
            sb.Append(LocalizationManager.Inst.GetLocalizedValue("metric_sec"));
            sb.Append(")</style>");

            newString = sb.ToString();
        }

        if (newString != refillText.text)
        {
            // The label is shown only when there is text and the style isn't Simplified.
            refillText.gameObject.SetActive(newString != "" && style != EBarElementStyle.Simplified);
            refillText.SetText(newString);
        }
        // Marks layout for rebuild on every call so that parent layout groups re-fit the changed
        // label width.
        LayoutRebuilder.MarkLayoutForRebuild(refillRect);
    }

    IEnumerator BarFollowCoroutine()
    {
        // ShipEditor has no trailing bar, so the routine ends at once.
        if (style == EBarElementStyle.ShipEditor) yield break;

        yield return new WaitForSeconds(barFollowStartDelay);
        // The target is read after the delay, so value changes made during the wait are picked up.
        float targetValue = redBarFollowTarget == ERedBarFollowTarget.Lv1Bar ? currentMainValue : currentLV2Value;
        while (slideController.value > targetValue)
        {
            // Lowers the trailing bar each frame by range × 0.2 × unscaled delta time, so the
            // drain runs even when time scale is zero; the line after the loop snaps away any
            // overshoot.
            slideController.value -= slideControllerValueRange * barFollowRate * Time.unscaledDeltaTime;
            yield return null;
        }
        slideController.value = targetValue;
        barFollowRoutine = null;
    }

    void Update()
    {
        // Per-frame easing applies only to ShipEditor; the other styles update immediately in
        // their setters.
        if (style == EBarElementStyle.Regular || style == EBarElementStyle.Curve || style == EBarElementStyle.Simplified)
        {
            return;
        }

        if (currentMainValue != shipEditor_mainTargetVal)
        {
            currentMainValue = CalculateNextLerpValue(currentMainValue, shipEditor_mainTargetVal);
            // Tints the label from its highlight colour back to white as the value nears its
            // target.
            text.color = GetTextRollingColor(currentMainValue, shipEditor_mainStartVal, shipEditor_mainTargetVal, Color.white);

            float lv1length = maxValue > 0 ? (float)currentMainValue / (float)maxValue : 0;
            lv1length = Mathf.Clamp01(lv1length);
            lv1FillBar.sizeDelta = new Vector2(fillArea.rect.width * lv1length, lv1FillBar.sizeDelta.y);
            UpdateText();
        }

        if (currentLV2Value != shipEditor_lv2TargetVal)
        {
            currentLV2Value = CalculateNextLerpValue(currentLV2Value, shipEditor_lv2TargetVal);
            float lv2length = maxValue > 0 ? (float)currentLV2Value / (float)maxValue : 0;
            lv2length = Mathf.Clamp01(lv2length);
            lv2FillBar.sizeDelta = new Vector2(fillArea.rect.width * lv2length, lv2FillBar.sizeDelta.y);
        }

        if (currentRefillValue != shipEditor_refillTargetVal)
        {
            // Refill eases at rate 2 instead of the default 5, so it settles more slowly; its tint
            // uses the main value's progress.
            currentRefillValue = CalculateNextLerpValue(currentRefillValue, shipEditor_refillTargetVal, 2.0f);
            refillText.color = GetTextRollingColor(currentMainValue, shipEditor_mainStartVal, shipEditor_mainTargetVal, GlobalData.GetColorPalette(EColorPalette.lawngreen));
            UpdateRefillText();
        }
    }

    public void PreviewValue(int newValue)
    {
        // Every style returns when the value is unchanged; only ShipEditor goes on to show the
        // preview.
        if (currentMainValue == newValue) return;

        if (style == EBarElementStyle.Regular || style == EBarElementStyle.Curve || style == EBarElementStyle.Simplified) { return; }

        previewBarBg.SetActive(true);
        // A preview above the current max becomes the new max, so the existing bars shrink
        // proportionally; the preview value is not written to any bar.
        if (newValue > maxValue)
        {
            SetupSliderValue(newValue, shipEditor_refillTargetVal);
        }

        ForceUpdateBarLength();
    }

    public void CancelPreview()
    {
        if (style == EBarElementStyle.Regular || style == EBarElementStyle.Curve || style == EBarElementStyle.Simplified) { return; }

        previewBarBg.SetActive(false);
    }

    int CalculateNextLerpValue(int current, int target, float followingRate = 5f)
    {
        int deltaVal = 0;
        int returnVal = 0;
        if (target > current)
        {
            // Moves a set fraction of the remaining gap per frame, rounded away from zero so each
            // step is at least 1 and the target is always reached. Example: 0 to 100 at dt 0.016
            // and rate 5 steps by 8; with a gap of 3 the step is still 1.
            deltaVal = Mathf.CeilToInt((target - current) * Time.unscaledDeltaTime * followingRate);
            returnVal = Mathf.Min(current + deltaVal, target);
        }
        else
        {
            // Falling case: the step is negative and floored, and Max keeps it from overshooting
            // below the target; e.g. 100 to 0 at dt 0.016 steps to 92.
            deltaVal = Mathf.FloorToInt((target - current) * Time.unscaledDeltaTime * followingRate);
            returnVal = Mathf.Max(current + deltaVal, target);
        }
        return returnVal;
    }

    private Color GetTextRollingColor(int current, int start, int target, Color originalColor)
    {
        // Avoids a division by zero when nothing is animating.
        if (start == target)
        {
            return originalColor;
        }
        // Green is used when rising and red when falling; a tie never reaches here.
        Color targetColor = start <= target ? increaseRollingColor : decreaseRollingColor;
        float t = Mathf.Clamp01((float)(current - start) / (float)(target - start));
        // t = 0 gives the full highlight colour and t = 1 the original; e.g. from 0 to 100 at 50,
        // the default curve gives 0.5, which is halfway between them.
        return Color.Lerp(targetColor, originalColor, rollingColorFalloff.Evaluate(t));
    }

    public void ForceUpdateBarLength()
    {
        //lv1 bar update
        {
            float lv1length = maxValue > 0 ? (float)currentMainValue / (float)maxValue : 0;
            lv1length = Mathf.Clamp01(lv1length);

            // ShipEditor shares the width-based sizing of Regular, since it has no curve images.
            if (style == EBarElementStyle.Regular || style == EBarElementStyle.ShipEditor || style == EBarElementStyle.Simplified)
                lv1FillBar.sizeDelta = new Vector2(fillArea.rect.width * lv1length, lv1FillBar.sizeDelta.y);
            else if (style == EBarElementStyle.Curve)
                mainBarImg.fillAmount = lv1length;
        }

        //lv2 bar update
        {
            float lv2length = maxValue > 0 ? (float)currentLV2Value / (float)maxValue : 0;
            lv2length = Mathf.Clamp01(lv2length);
            if (style == EBarElementStyle.Regular || style == EBarElementStyle.ShipEditor || style == EBarElementStyle.Simplified)
                lv2FillBar.sizeDelta = new Vector2(fillArea.rect.width * lv2length, lv2FillBar.sizeDelta.y);
            else if (style == EBarElementStyle.Curve)
                lv2Image.fillAmount = lv2length;
        }
    }
}
