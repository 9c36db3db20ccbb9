/*
 * Drives a UiBar by hand: sets its maximum at start and rolls random values on each Space press.
 * OnValidate reapplies inspector edits, and the bar finishes at once when instant is set.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class TestUiBar : MonoBehaviour
{

    [SerializeField] private UiBar bar;
    [Range(0, 1000)]
    [SerializeField] private float max;
    [Range(0, 1000)]
    [SerializeField] private float val1;
    [Range(0, 1000)]
    [SerializeField] private float val2;
    [Range(-1000, 1000)]
    [SerializeField] private int refill;
    [SerializeField] private Color secondaryCol;
    [SerializeField] private bool instant;

    private float cacheMax;
    // Start is called before the first frame update
    void Start()
    {
        bar.SetBarMaxValue(max);
    }

    // Update is called once per frame
    void Update()
    {
        Shader.SetGlobalFloat("_UnscaledTime", Time.unscaledTime);
        if (Keyboard.current[Key.Space].wasPressedThisFrame) {
            // Integer Range excludes its upper bound, so val1 and val2 land in 0 to 999 and refill
            // in -1000 to 999.
            val1 = Random.Range(0, 1000);
            val2 = Random.Range(0, 1000);
            refill = Random.Range(-1000, 1000);
            bar.SetBarValue(val1,val2,refill);
            if (instant) bar.ForceFinish();
        }
    }

    void OnValidate()
    {
        // cacheMax keeps its default of 0, so this block runs for any nonzero max.
        if (max != cacheMax) {
            bar.SetBarMaxValue(max);
            bar.SetBarValue(val1, val2, refill);
            if (instant) bar.ForceFinish();
            bar.SetSecondaryBarColor(secondaryCol);
        }
    }
}
