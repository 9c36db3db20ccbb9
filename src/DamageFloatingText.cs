/*
 * Shows an accumulating damage number on a floating text. SetDamage sets a target, and
 * AddDamageAndResetDuration adds to it while zeroing the inherited life. Both calls go through
 * UpdateText, which either writes the number at once or restarts a coroutine that rolls the shown
 * value toward the target. UpdateText also restarts a scale pulse, and that pulse is multiplied by
 * baseScale from SetBaseScale.
 */
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// ใช้แสดง Damage ที่เกิดขึ้น
/// (ไม่ได้ออกแบบให้ใช้แสดง number อย่างอื่น)
/// </summary>
public class DamageFloatingText : BaseFloatingText
{
    /// <summary>
    /// Composite format string whose {0} placeholder receives the damage as text.
    /// </summary>
    [SerializeField, Header("Setup")]
    private string format;
    
    [SerializeField]
    private float rollingDamageDuration;
    
    [SerializeField]
    private AnimationCurve rollingDamageCurve;
    
    [SerializeField]
    private float scalingTextDuration;
    
    [SerializeField]
    private AnimationCurve scalingTextCurve;
    
    [SerializeField, Header("Debug")]
    private int currentDamage;
    
    [SerializeField]
    private int targetDamage;
    
    private Coroutine rollingTextCr;
    
    private Coroutine scalingTextCr;

    /// <summary>
    /// Starts at 0, and every pulse step multiplies by it, so SetBaseScale must be called before a
    /// pulse runs or the text shrinks to nothing.
    /// </summary>
    private float baseScale;
    
    public void SetDamage(int inTargetDamage)
    {
        // Only the target changes. currentDamage keeps its old value, which is 0 on a fresh text,
        // so with a nonzero roll duration the number counts up from there.
        targetDamage = inTargetDamage;
        UpdateText();
    }

    protected override void RemoveFromParentList()
    {
        base.RemoveFromParentList();
        parentUi.damageFloatingTextList.Remove(this);
    }

    public void AddDamageAndResetDuration(int additionDamage)
    {
        life = 0;
        // Hits add up, so SetDamage(10) followed by AddDamageAndResetDuration(7) rolls to 17.
        targetDamage += additionDamage;
        UpdateText();
    }

    public void SetBaseScale(float baseScale)
    {
        this.baseScale = baseScale;
    }
    
    private void UpdateText()
    {
        if (Mathf.Approximately(rollingDamageDuration, 0))
        {
            currentDamage = targetDamage;
            text.SetText(string.Format(format, currentDamage.ToString()));
        }
        else
        {
            if (rollingTextCr != null)
            {
                StopCoroutine(rollingTextCr);
            }
            // Restarting from currentDamage lets added damage continue counting from the number
            // already shown.
            rollingTextCr = StartCoroutine(RollingTextCoroutine());
        }
        if (!Mathf.Approximately(scalingTextDuration, 0))
        {
            if (scalingTextCr != null)
            {
                StopCoroutine(scalingTextCr);
            }
            scalingTextCr = StartCoroutine(ScalingTextCoroutine());
        }
    }

    private IEnumerator RollingTextCoroutine()
    {
        float t = 0;
        
        // First Update
        text.SetText(string.Format(format, currentDamage.ToString()));
        yield return null;
        
        // Loop while
        while (t <= 1)
        {
            t += Time.unscaledDeltaTime / rollingDamageDuration;
            // Each frame lerps from the moved current value and rounds up. For example, current 0,
            // target 10 and curve 0.25 give 2.5, shown as 3.
            currentDamage = Mathf.CeilToInt(Mathf.Lerp(currentDamage, targetDamage, rollingDamageCurve.Evaluate(t)));
            text.SetText(string.Format(format, currentDamage.ToString()));
            yield return null;
        }
        
        // Final Update
        currentDamage = targetDamage;
        text.SetText(string.Format(format, currentDamage.ToString()));
        rollingTextCr = null;
    }
    
    private IEnumerator ScalingTextCoroutine()
    {
        float t = 0;
        
        // First Update
        rt.localScale = Vector3.one * scalingTextCurve.Evaluate(0) * baseScale;
        yield return null;
        
        // Loop while
        while (t <= 1)
        {
            t += Time.unscaledDeltaTime / scalingTextDuration;
            rt.localScale = Vector3.one * scalingTextCurve.Evaluate(t) * baseScale;
            yield return null;
        }
        
        // Final Update
        rt.localScale = Vector3.one * scalingTextCurve.Evaluate(1) * baseScale;
        scalingTextCr = null;
    }
}
