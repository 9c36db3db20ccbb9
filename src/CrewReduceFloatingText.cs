/*
 * Shows a floating crew count in one of two modes: Remaining, a count clamped at zero with a crew
 * sprite and an extra shield sprite when the caller flags a protected hit, or Reduction, a bare
 * number. Init picks the format strings from the serialized type, and SetStartCrew sets both the
 * shown and the target value. Each ReduceCrewAndResetDuration call lowers the target and runs
 * UpdateText. UpdateText either writes the text at once or restarts a count-rolling coroutine, and
 * it also restarts a scale-pulse coroutine. Both coroutines step with unscaled time, so they keep
 * running when the time scale is zero.
 */
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// ใช้แสดง Crew ที่ลดลง และ สถานที่ถูก Defend
/// (ไม่ได้ออกแบบให้ใช้แสดง number อย่างอื่น)
/// </summary>
public class CrewReduceFloatingText : BaseFloatingText
{
    /// <summary>
    /// Selects the format strings in Init and the manager list that RemoveFromParentList removes
    /// this text from.
    /// </summary>
    public enum TextType
    {
        Remaining,
        Reduction
    }
    
    /// <summary>
    /// Seconds the count takes to roll from the shown value to the target. Zero makes UpdateText
    /// write the text at once, so the coroutine never divides by zero.
    /// </summary>
    [SerializeField, Header("Setup")]
    private float rollingDamageDuration;
    
    [SerializeField]
    private AnimationCurve rollingDamageCurve;
    
    /// <summary>
    /// Seconds for the scale pulse; zero skips the pulse and leaves the scale as it is.
    /// </summary>
    [SerializeField]
    private float scalingTextDuration;
    
    [SerializeField]
    private AnimationCurve scalingTextCurve;
    
    // คิดดูแล้วว่าให้ใช้กับ crew ล้วน ๆ
    [SerializeField]
    private TextType type;
    
    /// <summary>
    /// Value currently on screen, which the rolling coroutine moves toward
    /// targetTotalCrewRemaining.
    /// </summary>
    [SerializeField, Header("Debug")]
    private int currentTotalCrewRemaining;
    
    [SerializeField]
    private int targetTotalCrewRemaining;

    // Format gonna be different. Because it's share the look but display different data
    private string format; // higher priority
    /// <summary>
    /// Used instead of format when isTriggerProtectedCrew is true; in Remaining mode it appends the
    /// shield sprite after the number.
    /// </summary>
    private string format_protected; // lower priority
    
    private Coroutine rollingTextCr;
    
    private Coroutine scalingTextCr;
    
    public override void Init(RectTransform inScreenSpaceRt, FloatingTextManager inParentUi, Transform inOwnerTransform, Vector3 inOffset)
    {
        base.Init(inScreenSpaceRt, inParentUi, inOwnerTransform, inOffset);
        // Both formats must be set here before SetStartCrew or a reduction writes text, since
        // every text update reads them.
        switch (type)
        {
            case TextType.Remaining:
                format = "<sprite name=\"Crew_Outlined\"> {0}";
                format_protected = "<sprite name=\"Crew_Outlined\"> {0} <sprite name=\"Shield_Outlined\">"; // แสดงไอคอน Shield เพิ่ม
                break;
            case TextType.Reduction:
                format = "{0}";
                format_protected = "{0}";
                break;
        }
    }

    public void SetStartCrew(int inStartCrew, bool isTriggerProtectedCrew = false)
    {
        // Current and target are set together so the first display does not roll from an older
        // value.
        currentTotalCrewRemaining = inStartCrew;
        targetTotalCrewRemaining = inStartCrew;
        UpdateText(isTriggerProtectedCrew);
    }

    protected override void RemoveFromParentList()
    {
        base.RemoveFromParentList();
        // Reduction and Remaining texts sit in separate manager lists, so the removal must match
        // the type.
        if (type == TextType.Reduction)
        {
            parentUi.crewReductionFloatingTextList.Remove(this);
            return;
        }
        parentUi.crewRemainingFloatingTextList.Remove(this);
    }

    public void ReduceCrewAndResetDuration(int additionReduction, bool isTriggerProtectedCrew = false)
    {
        // Zeroing the inherited life while moving the target lets one text keep gathering later
        // hits as a running value.
        life = 0;
        targetTotalCrewRemaining -= additionReduction;
        if (type == TextType.Remaining)
        {
            // Only Remaining is clamped: from 12, reducing by 5 and then 9 gives 7 and then 0. A
            // Reduction text started at 0 and reduced by 5 shows -5.
            targetTotalCrewRemaining = Mathf.Max(0, targetTotalCrewRemaining);
        }
        UpdateText(isTriggerProtectedCrew);
    }

    private void UpdateText(bool isTriggerProtectedCrew)
    {
        if (Mathf.Approximately(rollingDamageDuration, 0))
        {
            currentTotalCrewRemaining = targetTotalCrewRemaining;
            text.SetText(string.Format(isTriggerProtectedCrew ? format_protected : format, currentTotalCrewRemaining.ToString()));
        }
        else
        {
            // Stopping the old roll and starting a new one from currentTotalCrewRemaining lets a
            // fresh reduction continue from the number already shown.
            if (rollingTextCr != null)
            {
                StopCoroutine(rollingTextCr);
            }
            rollingTextCr = StartCoroutine(RollingTextCoroutine(isTriggerProtectedCrew));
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

    private IEnumerator RollingTextCoroutine(bool isTriggerProtectedCrew)
    {
        float t = 0;
        
        // First Update
        text.SetText(string.Format(isTriggerProtectedCrew ? format_protected : format, currentTotalCrewRemaining.ToString()));
        yield return null;
        
        // Loop while
        while (t <= 1)
        {
            t += Time.unscaledDeltaTime / rollingDamageDuration;
            // Each frame lerps from the already-moved current value and rounds up. For example,
            // current 10, target 4 and curve 0.5 give 7, while current 5, target 4 and curve 0.3
            // give 4.7, shown as 5.
            currentTotalCrewRemaining = Mathf.CeilToInt(Mathf.Lerp(currentTotalCrewRemaining, targetTotalCrewRemaining, rollingDamageCurve.Evaluate(t)));
            text.SetText(string.Format(isTriggerProtectedCrew ? format_protected : format, currentTotalCrewRemaining.ToString()));
            yield return null;
        }
        
        // Final Update
        currentTotalCrewRemaining = targetTotalCrewRemaining;
        text.SetText(string.Format(isTriggerProtectedCrew ? format_protected : format, currentTotalCrewRemaining.ToString()));
        rollingTextCr = null;
    }
    
    private IEnumerator ScalingTextCoroutine()
    {
        float t = 0;
        
        // First Update
        rt.localScale = Vector3.one * scalingTextCurve.Evaluate(0);
        yield return null;
        
        // Loop while
        while (t <= 1)
        {
            t += Time.unscaledDeltaTime / scalingTextDuration;
            rt.localScale = Vector3.one * scalingTextCurve.Evaluate(t);
            yield return null;
        }
        
        // Final Update
        rt.localScale = Vector3.one * scalingTextCurve.Evaluate(1);
        scalingTextCr = null;
    }
}
