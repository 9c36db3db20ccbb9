/*
 * Shows a per-second rate of the values fed through AddVal, as text refreshed every updateInterval
 * unscaled seconds while space is held and the debug canvas shows DPS. Instances register in a
 * static list so others can find them by key through GetInst. A custom instance shows the ratio of
 * two other instances' rates instead of its own. Pressing space calls Reset and StartUpdate on
 * every instance, and releasing it calls StopUpdate.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(TextMeshProUGUI))]
public class DpsDebug : MonoBehaviour
{
    [SerializeField]
    string key;
    [SerializeField]
    int decimalPlace;

    [Header("Custom")]
    [SerializeField]
    bool isCustom;
    [SerializeField]
    string numerator;
    [SerializeField]
    string denominator;
    DpsDebug cacheNumerator;
    DpsDebug cacheDenominator;

    [SerializeField]
    float updateInterval = 0.1f;

    TextMeshProUGUI text;
    /// <summary>
    /// Before the first Reset startTimeStamp is -1 and pendingVal starts at -1; Reset clears both
    /// sums.
    /// </summary>
    float startTimeStamp = -1f;
    float accumVal = -1f;
    float pendingVal = -1f;
    float decimalShift = -1f;
    float dps = -1f;

    bool isUpdate = false;

    float intervalCount = -1f;

    static List<DpsDebug> instList = new List<DpsDebug>();
    /// <summary>
    /// Returns null while the DPS group is hidden. Otherwise it returns the first registered
    /// instance whose key matches, so with duplicate keys the earliest one wins.
    /// </summary>
    public static DpsDebug GetInst(string inKey)
    {
        if (!DebugCanvas.inst.isShowingDps) return default;
        foreach (var inst in instList) 
        {
            if (inst.key == inKey)
                return inst;
        }
        return default;
    }

    private void Awake()
    {
        if (!instList.Contains(this)) instList.Add(this);
        CalcDecimalShift();
    }

    void OnValidate()
    {
        CalcDecimalShift();
    }

    void CalcDecimalShift()
    {
        // A decimalPlace of 2 gives 100, which is used to round the shown value to that many
        // decimals.
        decimalShift = Mathf.Pow(10, decimalPlace);
    }

    public void Reset()
    {
        accumVal = 0;
        pendingVal = 0;
        startTimeStamp = Time.time;
    }

    public void StartUpdate()
    {
        isUpdate = true;
        // The large start value makes the next LateUpdate refresh at once instead of waiting one
        // interval.
        intervalCount = 999f;
    }

    public void StopUpdate()
    {
        isUpdate = false;
    }

    public void AddVal(float val)
    {
        // Values wait here until the next refresh moves them into accumVal.
        pendingVal += val;
    }

    private void Update()
    {
        if (!DebugCanvas.inst.isShowingDps) return;

        if (Keyboard.current[Key.Space].wasPressedThisFrame)
        {
            Reset();
            StartUpdate();
        }
        if (Keyboard.current[Key.Space].wasReleasedThisFrame)
        {
            StopUpdate();
        }
    }

    private void LateUpdate()
    {
        if (!DebugCanvas.inst.isShowingDps) return;
        if (!isUpdate) return;

        intervalCount += Time.unscaledDeltaTime;
        if (intervalCount < updateInterval) return;
        intervalCount = 0f;

        accumVal += pendingVal;
        pendingVal = 0f;

        if (!text)
            text = GetComponent<TextMeshProUGUI>();

        if (isCustom)
        {
            if (!cacheNumerator) cacheNumerator = GetInst(numerator);
            if (!cacheDenominator) cacheDenominator = GetInst(denominator);
            // The cached references are filled only once GetInst finds both instances, and nothing
            // is shown until then. The ratio uses the sources' last computed dps values.
            if (cacheNumerator && cacheDenominator)
            {
                if (Mathf.Approximately(cacheDenominator.dps, 0f))
                {
                    dps = 0f;
                }
                else
                {
                    dps = cacheNumerator.dps / cacheDenominator.dps;
                }
                dps = Mathf.RoundToInt(dps * decimalShift) / decimalShift;
                text.SetText($"{key} : {dps}");
            }
        }
        else
        {
            // Elapsed time uses scaled Time.time, while refresh timing uses unscaled time. For
            // example, 50 accumulated over 2 seconds gives 25; with a decimalShift of 10, 25.37
            // rounds to 25.4.
            var diffSec = Time.time - startTimeStamp;
            if (Mathf.Approximately(diffSec, 0f))
            {
                dps = 0f;
            }
            else
            {
                dps = accumVal / diffSec;
            }
            dps = Mathf.RoundToInt(dps * decimalShift) / decimalShift;
            text.SetText($"{key} : {dps}");
        }
    }

}
