/*
 * Drives a shader-based UI bar and its number label by easing displayed values toward targets
 * every frame. Callers set targets through SetBarMaxValue and SetBarValue. Update moves the max,
 * primary, secondary and refill values toward those targets with GetNextTweenValue and computes a
 * delayed red trailing value. It packs the fractions into barValue, hands them to SetBarMaterial,
 * and then has UpdateText rebuild the label. The material is copied per instance by whichever of
 * Start, SetSecondaryBarColor or SetBarMaterial runs first, and ForceFinish snaps everything to
 * its targets; timing uses unscaled delta time, so the animation ignores time scale.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class UiBar : MonoBehaviour
{
    /// <summary>
    /// When set, Update sends one fifth of each frame's step in the displayed max to the shader's
    /// _MaxValueChanging; otherwise that property receives 0.
    /// </summary>
    [SerializeField, Header("Config")] protected bool playMaxValueChangingAnimation;

    [SerializeField, Header("Config Red Bar")]
    protected bool showRedBlinkBar = true;

    /// <summary>
    /// Chooses whether the red bar trails the primary or the secondary value and swaps which of
    /// barValue's y and z slots holds red; the shader flag is written only in InitBarMaterial, so
    /// changing this after the material exists does not update it.
    /// </summary>
    [SerializeField] protected bool isRedBlinkFollowPrimaryVal;

    [SerializeField, Header("Config Refill Text")]
    protected bool showRefillText;

    [SerializeField] protected bool separateRefillText;
    [SerializeField] protected bool colorRefillTextBasedOnSign;
    [SerializeField] protected bool hideRefillValueSign;
    /// <summary>
    /// {0} receives the rounded primary value and {1} the signed refill, so primary 42.6 with
    /// refill 5 gives "43 (+5)".
    /// </summary>
    [SerializeField] protected string refillTextFormat = "{0} ({1})";

    [Header("Config Max Value Text")]
    [SerializeField]
    protected bool showMaxValueText;

    [Header("Setup")]
    [SerializeField]
    protected Image bar;

    [SerializeField] protected TextMeshProUGUI text;
    [SerializeField] protected TextMeshProUGUI refillText;

    /// <summary>
    /// Multiplied by unscaled delta time to form the fraction of the remaining gap that
    /// GetNextTweenValue closes each frame.
    /// </summary>
    private float elementFollowRate = 5f;
    /// <summary>
    /// Fraction of the max value the red bar drains per second after its hold, so with max 100 it
    /// loses 10 per second.
    /// </summary>
    private float redBlinkFollowRate = 0.1f;

    private Color positiveRefillColor = new(0.47f, 0.94f, 0.07f);
    private Color negativeRefillColor = new(1f, 0.05f, 0.05f);

    private Material mat;
    /// <summary>
    /// x is the primary fraction of max; y and z hold the secondary and red fractions, in an order
    /// set by isRedBlinkFollowPrimaryVal.
    /// </summary>
    private Vector3 barValue;
    private Vector3 cacheBarValue;
    /// <summary>
    /// Last primary (x), max (y) and refill (z) written to the label; entries of -1 force a
    /// rewrite.
    /// </summary>
    private Vector3 cacheLastTextValue;
    private float maxBarTargetValue;
    private float maxBarCurrentValue;
    private float primaryBarTargetValue;
    private float primaryBarCurrentValue;
    private float secondaryBarTargetValue;
    private float secondaryBarCurrentValue;
    private float redBarTargetValue;
    private float redBarCurrentValue;
    /// <summary>
    /// Seconds left before the red bar starts draining; reset to 1 whenever its target is not below
    /// it.
    /// </summary>
    private float redBarHoldDuration;
    private int refillTargetValue;
    private float refillCurrentValue;
    private int barValueProperty;
    private int maxValueChaningProperty;
    private int redFollowPrimaryProperty;
    private int secondaryColorProperty;
    private float cacheMaxValueChanging;
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    System.Text.StringBuilder sb2 = new System.Text.StringBuilder();

    private string tmpStr;

    private void InitBarMaterial()
    {
        // Copies the assigned material so the property writes below affect only this bar instance.
        mat = new Material(bar.material);
        bar.material = mat;
        secondaryColorProperty = Shader.PropertyToID("_SecondaryColor");
        barValueProperty = Shader.PropertyToID("_BarVal");
        maxValueChaningProperty = Shader.PropertyToID("_MaxValueChanging");
        redFollowPrimaryProperty = Shader.PropertyToID("_RedFollowPrimary");
        
        mat.SetFloat(redFollowPrimaryProperty, isRedBlinkFollowPrimaryVal ? 1 : 0);
        // The secondary colour starts fully transparent until SetSecondaryBarColor supplies one.
        mat.SetColor(secondaryColorProperty, new Color(1, 1, 1, 0));
        // Seeds the cache from the material so SetBarMaterial skips rewriting an unchanged vector.
        cacheBarValue = mat.GetVector(barValueProperty);
    }

    private void Start()
    {
        cacheLastTextValue = default;
        // SetBarMaterial and SetSecondaryBarColor also create the material if it is missing, so
        // this only makes sure it exists from here.
        if (mat == null)
        {
            InitBarMaterial();
        }
    }

    public void SetBarMaxValue(float in_maxValue)
    {
        // Only records the target; Update eases the displayed max toward it.
        maxBarTargetValue = in_maxValue;
    }

    private void SetBarMaxValue_Internal(float in_maxValue)
    {
        // Both the old and new max are clamped to at least 1, so the ratio never divides by zero;
        // a max going from 100 to 200 halves each stored fraction.
        float originalMaxValue = Mathf.Max(1, maxBarCurrentValue);
        maxBarCurrentValue = Mathf.Max(1, in_maxValue);
        float ratio = (float)originalMaxValue / maxBarCurrentValue;
        barValue *= ratio;
    }

    public void SetBarText(string str)
    {
        // Text written here is replaced by UpdateText the next time the tracked primary, max or
        // refill value changes.
        if (text.text != str)
        {
            text.SetText(str);
        }
    }

    public void SetBarValue(float primaryVal, float secondaryVal = 0, int in_refillVal = 0)
    {
        // Keeps the divisor used for the fractions in Update at least 1.
        maxBarCurrentValue = Mathf.Max(1, maxBarCurrentValue);
        primaryBarTargetValue = primaryVal;
        secondaryBarTargetValue = secondaryVal;
        refillTargetValue = in_refillVal;
    }

    public void ForceFinish()
    {
        maxBarCurrentValue = maxBarTargetValue;
        primaryBarCurrentValue = primaryBarTargetValue;
        secondaryBarCurrentValue = secondaryBarTargetValue;
        refillCurrentValue = refillTargetValue;
        // With red zeroed, the next Update sees a target not below it and snaps red up to it, so
        // no trailing segment shows.
        redBarTargetValue = redBarCurrentValue = 0;
        // Makes UpdateText rewrite the label on the next frame.
        cacheLastTextValue.x = -1;
        cacheLastTextValue.y = -1;
        cacheLastTextValue.z = -1;
    }

    public void SetSecondaryBarColor(Color col)
    {
        if (mat == null)
        {
            InitBarMaterial();
        }

        mat.SetColor(secondaryColorProperty, col);
    }

    private void Update()
    {
        maxBarCurrentValue = Mathf.Max(1, maxBarCurrentValue);
        // At 60 fps this is about 0.083, so each step covers roughly a twelfth of the remaining
        // gap.
        float followRate = Time.unscaledDeltaTime * elementFollowRate;

        float nextMaxBarVal = GetNextTweenValue(maxBarCurrentValue, maxBarTargetValue, followRate);
        float nextMaxValueChanging = 0;
        if (maxBarCurrentValue != nextMaxBarVal)
        {
            if (playMaxValueChangingAnimation)
            {
                nextMaxValueChanging = (nextMaxBarVal - maxBarCurrentValue) / 5f;
            }

            // Rescales barValue for the new max; its entries are then recomputed below from the
            // current values.
            SetBarMaxValue_Internal(nextMaxBarVal);
        }

        primaryBarCurrentValue = GetNextTweenValue(primaryBarCurrentValue, primaryBarTargetValue, followRate);
        barValue.x = primaryBarCurrentValue / maxBarCurrentValue;

        secondaryBarCurrentValue = GetNextTweenValue(secondaryBarCurrentValue, secondaryBarTargetValue, followRate);

        if (isRedBlinkFollowPrimaryVal)
        {
            barValue.z = secondaryBarCurrentValue / maxBarCurrentValue;
        }
        else
        {
            barValue.y = secondaryBarCurrentValue / maxBarCurrentValue;
        }

        refillCurrentValue = GetNextTweenValue(refillCurrentValue, refillTargetValue, followRate);

        if (!showRedBlinkBar)
        {
            // With the red bar off, its value is reset and its slot zeroed.
            redBarCurrentValue = 0;
            if (isRedBlinkFollowPrimaryVal)
            {
                barValue.y = 0;
            }
            else
            {
                barValue.z = 0;
            }
        }
        else
        {
            if (isRedBlinkFollowPrimaryVal)
            {
                redBarTargetValue = primaryBarCurrentValue;
            }
            else
            {
                redBarTargetValue = secondaryBarCurrentValue;
            }

            // A falling target lets the hold count down; a steady or rising one resets the hold to
            // one second and snaps red to the target.
            if (redBarTargetValue < redBarCurrentValue)
            {
                redBarHoldDuration = Mathf.Max(0, redBarHoldDuration - Time.unscaledDeltaTime);
            }
            else
            {
                redBarHoldDuration = 1f;
                redBarCurrentValue = redBarTargetValue;
            }

            // After the hold, red is clamped to max, drains by max × rate × dt, and stops at its
            // target; max 100, red 80 and target 50 take 3 seconds to meet.
            if (Mathf.Approximately(redBarHoldDuration, 0f))
            {
                redBarCurrentValue = Mathf.Min(redBarCurrentValue, maxBarCurrentValue);
                redBarCurrentValue -= maxBarCurrentValue * redBlinkFollowRate * Time.unscaledDeltaTime;
                redBarCurrentValue = Mathf.Max(redBarTargetValue, redBarCurrentValue);
            }

            if (isRedBlinkFollowPrimaryVal)
            {
                barValue.y = redBarCurrentValue / maxBarCurrentValue;
            }
            else
            {
                barValue.z = redBarCurrentValue / maxBarCurrentValue;
            }
        }

        SetBarMaterial(barValue, nextMaxValueChanging);
        UpdateText();
    }

    private float GetNextTweenValue(float current, float target, float rate)
    {
        // Gaps under 0.1 snap to the target; larger gaps move by gap × rate but at least 0.1
        // toward it. For example, 0 toward 100 at rate 0.08 moves 8, while 99.8 toward 100 would
        // move 0.016, which is raised to 0.1 and gives 99.9.
        float param = 0.1f;
        if (Mathf.Abs(target - current) < param)
        {
            return target;
        }

        float next = (target - current) * rate;
        if (target > current)
        {
            next = Mathf.Max(param, next);
        }
        else
        {
            next = Mathf.Min(-param, next);
        }

        return current + next;
    }

    private void SetBarMaterial(Vector3 newValue, float maxValueChanging)
    {
        if (mat == null)
        {
            InitBarMaterial();
        }

        // Skips material writes when the vector and the max-change value match the last ones sent.
        if (newValue.x == cacheBarValue.x && newValue.y == cacheBarValue.y && newValue.z == cacheBarValue.z &&
            maxValueChanging == cacheMaxValueChanging)
        {
            return;
        }

        mat.SetVector(barValueProperty, newValue);
        mat.SetFloat(maxValueChaningProperty, maxValueChanging);
        cacheBarValue = newValue;
        cacheMaxValueChanging = maxValueChanging;
    }

    private void UpdateText()
    {
        // With the max shown, a change in max also triggers a rebuild; otherwise only the primary
        // and refill values are compared.
        if (showMaxValueText)
        {
            if (cacheLastTextValue.x == primaryBarCurrentValue && cacheLastTextValue.y == maxBarCurrentValue &&
                cacheLastTextValue.z == refillCurrentValue)
            {
                return;
            }

            cacheLastTextValue.x = primaryBarCurrentValue;
            cacheLastTextValue.y = maxBarCurrentValue;
            cacheLastTextValue.z = refillCurrentValue;
        }
        else
        {
            if (cacheLastTextValue.x == primaryBarCurrentValue && cacheLastTextValue.z == refillCurrentValue)
            {
                return;
            }

            cacheLastTextValue.x = primaryBarCurrentValue;
            cacheLastTextValue.z = refillCurrentValue;
        }

        // The cache has already been updated, even when there is no label to write.
        if (text != null)
        {
            sb.Clear();
            int primaryVal = Mathf.RoundToInt(primaryBarCurrentValue);
            sb.Append(primaryVal.ToString());

            if (!showRefillText)
            {
                if (showMaxValueText)
                {
                    sb.Append('/');
                    sb.Append(Mathf.RoundToInt(maxBarCurrentValue).ToString());
                }

                tmpStr = sb.ToString();
                if (text.text != tmpStr)
                {
                    text.SetText(tmpStr);
                }
            }
            else
            {
                if (!separateRefillText)
                {
                    sb2.Clear();
                    int refillVal = Mathf.RoundToInt(refillCurrentValue);
                    // A non-negative refill gets an explicit '+', zero included; negatives carry
                    // their own '-', so hideRefillValueSign only drops the plus.
                    if (!hideRefillValueSign && refillVal >= 0)
                    {
                        sb2.Append("+" + refillVal);
                    }
                    else
                    {
                        sb2.Append(refillVal);
                    }

                    tmpStr = string.Format(refillTextFormat, sb.ToString(), sb2.ToString());
                    if (text.text != tmpStr)
                    {
                        text.SetText(tmpStr);
                    }
                }
                else
                {
                    // In separate mode the primary number goes to text and the signed refill goes
                    // to refillText.
                    sb2.Clear();
                    int refillVal = Mathf.RoundToInt(refillCurrentValue);
                    if (!hideRefillValueSign && refillVal >= 0)
                    {
                        sb2.Append("+" + refillVal);
                    }
                    else
                    {
                        sb2.Append(refillVal);
                    }

                    tmpStr = sb.ToString();
                    if (text.text != tmpStr)
                    {
                        text.SetText(tmpStr);
                    }

                    tmpStr = sb2.ToString();
                    if (refillText.text != tmpStr)
                    {
                        refillText.SetText(tmpStr);
                    }

                    if (colorRefillTextBasedOnSign)
                    {
                        // Zero counts as negative here, so "+0" gets the negative colour.
                        refillText.color = (refillVal > 0) ? positiveRefillColor : negativeRefillColor;
                    }
                }
            }
        }
    }

    public void PreviewValue(int newValue) { }
    public void CancelPreview() { }
    public void ForceUpdateBarLength() { }

    /// <summary>
    /// Returns the Image whose material is replaced by a per-instance copy once the material is
    /// initialised.
    /// </summary>
    public Image GetBarImageComponent()
    {
        return bar;
    }
}
