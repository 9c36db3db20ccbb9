/*
 * Draws a partial ring gauge from five stacked radial-fill images, and InitArc caps every layer at
 * the arc fraction. SetupIntegrityValue must run before any value update, because both value
 * methods divide by the stored maximum and show zero fill when it is zero or less.
 * UpdateCurrentValue moves the lv1 layer at once and records a target for the red layer. Update
 * then eases the red layer toward that target in one-second passes separated by two-second waits,
 * all in unscaled time, so a drop shows as a trailing red band.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircularBarElement : MonoBehaviour
{
    [SerializeField] Image mainArc;
    [SerializeField] Image bgBar;
    [SerializeField] Image redFillBar;
    [SerializeField] Image lv1FillBar;
    [SerializeField] Image lv2FillBar;

    int maxValue;
    int repairValue;

    float time;
    float lerpTime;
    float currentValue;
    float lerpValue;
    float maxFilled;

    void Update()
    {
        // lerpTime counts down from 1 to 0, so Lerp starts at the red fill captured when the pass
        // began and ends at currentValue.
        lerpTime -= Time.unscaledDeltaTime;
        if (lerpTime >= 0)
        {
            this.redFillBar.fillAmount = Mathf.Lerp(currentValue, lerpValue, lerpTime);
        }
        else
        {
            // The wait timer only runs between passes. Both timers start at zero, so the first
            // frame starts a pass straight away.
            time -= Time.unscaledDeltaTime;
            if (time <= 0)
            {
                this.time = 2f;
                this.lerpTime = 1;
                this.lerpValue = this.redFillBar.fillAmount;
            }

        }
    }

    public void InitArc(int maxArc)
    {
        // The rotation is half the arc in degrees; for example, a 180-degree arc gives a z
        // rotation of 90 and a fill of 0.5.
        mainArc.rectTransform.localEulerAngles = new Vector3(0, 0, maxArc / 2f);

        maxFilled = maxArc / 360f;
        mainArc.fillAmount = maxFilled;
        bgBar.fillAmount = maxFilled;
        redFillBar.fillAmount = maxFilled;
        lv1FillBar.fillAmount = maxFilled;
        lv2FillBar.fillAmount = maxFilled;
    }

    public void SetupIntegrityValue(int max,int repair = 0)
    {
        maxValue = max;
        repairValue = repair;
    }

    public void SetLv2Value(int value)
    {
        if (lv2FillBar == null)
        {
            return;
        }

        // Example: max 200, value 50 and maxFilled 0.5 give a ratio of 0.25 and a fill of 0.125.
        float fillRatio = maxValue > 0 ? (float)value / (float)maxValue : 0;
        this.lv2FillBar.fillAmount = maxFilled * fillRatio;

    }

    public void UpdateCurrentValue(int value, bool isForceUpdate = false)
    {
        float fillRatio = maxValue > 0 ? (float)value / (float)maxValue : 0;
        // currentValue is stored even when lv1FillBar is missing, so the red layer still has a
        // target.
        this.currentValue = maxFilled * fillRatio;

        if (lv1FillBar == null)
        {
            return;
        }
        this.lv1FillBar.fillAmount = maxFilled * fillRatio;

        // A forced update snaps the red layer too, so no trailing band is shown.
        if (isForceUpdate)
        {
            this.redFillBar.fillAmount = maxFilled * fillRatio;
        }
    }

    public void SetColor(Color color)
    {
        mainArc.color = color;
    }
    
}
