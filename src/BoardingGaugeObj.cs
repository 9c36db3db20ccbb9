/*
 * Boarding gauge placed at the midpoint of two airships' collider centres. It shows a fill ratio
 * plus either the localized boarding label, when the airships are close enough, or the remaining
 * distance in meters. A shake animation loops while the gauge is full. Init must run before
 * SetOpacity and before Update does anything, because it looks up the CanvasGroup and stores both
 * airships.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoardingGaugeObj : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField] private UiTransitionComponent uiTransition;
    [SerializeField] private RectTransform rt;
    [SerializeField] private Image boardingGauge;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Animation skullShakeAnim;

    private bool isInit = false;
    private RectTransform parentCanvasRt;
    private BoardingActionUI parentUi;

    private Airship ownerAirshipA;
    private Airship ownerAirshipB;

    private CanvasGroup canvasGroup;
    string boardingStr = "combat_floating_boarding";

    public void Init(RectTransform inParentCanvasRt, BoardingActionUI inParentUi, Airship inOwnerAirshipA, Airship inOwnerAirshipB)
    {
        isInit = true;
        parentCanvasRt = inParentCanvasRt;
        parentUi = inParentUi;
        ownerAirshipA = inOwnerAirshipA;
        ownerAirshipB = inOwnerAirshipB;
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Display()
    {
        uiTransition.PlayTransitionIn(null, false);
    }

    public void Hide()
    {
        uiTransition.PlayTransitionOut(null, false);
    }

    public bool IsDisplaying()
    {
        return uiTransition.transitionState == UiTransitionState.In;
    }

    public void SetOpacity(float opacity)
    {
        canvasGroup.alpha = opacity;
    }

    /// <summary>
    /// Threshold = BOARDING_DISTANCE + the larger boarding range of the two airships. For example,
    /// with BOARDING_DISTANCE 100, ranges 10 and 20, and a distance of 130, the difference is 130 -
    /// 120 = 10, so the label reads 10 plus the localized meter suffix. At a distance of 120 or
    /// less it shows the boarding label.
    /// </summary>
    public void UpdateBoardingGaugeIndicator(float timeRatio)
    {
        boardingGauge.fillAmount = timeRatio;

        var reqireRange = Mathf.Max(ownerAirshipA.PerformanceSystem.GetCurrentBoardingRange(), ownerAirshipB.PerformanceSystem.GetCurrentBoardingRange());

        float distance = ownerAirshipA.StateController.GetTargetDistance(ownerAirshipB);

        float difference = distance - (BoardingActionManager.BOARDING_DISTANCE + reqireRange);
        if (difference <= 0)
        {
            if (text.text != boardingStr)
                text.SetText(LocalizationManager.Inst.GetLocalizedValue(boardingStr));
        }
        else
        {
            // RoundToInt rounds halves to the nearest even number, so 2.5 shows as 2.
            string str = Mathf.RoundToInt(difference) + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter");
            if (text.text != str)
            {
                text.SetText(str);
            }
        }
    }

    private void Update()
    {
        if (!isInit)
        {
            return;
        }

        if (ownerAirshipA == null || ownerAirshipB == null)
        {
            return;
        }

        var canvasPos = BaseFloatingText.WorldToCanvasPosition(parentCanvasRt, CameraManager.Inst.MainCamera, (ownerAirshipA.MasterCollider.bounds.center + ownerAirshipB.MasterCollider.bounds.center) / 2);
        rt.anchoredPosition = canvasPos;

        // Approximately absorbs float error in the fill value. The isPlaying check restarts the
        // shake each time it finishes, for as long as the gauge stays full.
        if (Mathf.Approximately(boardingGauge.fillAmount, 1.0f) && !skullShakeAnim.isPlaying)
        {
            skullShakeAnim.Play();
        }
    }

}
