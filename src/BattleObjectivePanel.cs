/*
 * Runs the battle objective panel. It fills in the title, objective and optional parley text, and
 * plays the enter and exit transitions through the UI transition component, optionally after a
 * real-time delay. When the objective is cleared, it animates a fill stroke across it.
 */
using System.Collections;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class BattleObjectivePanel : MonoBehaviour
{
    [Header("Config")]
    [SerializeField] private AnimationCurve slashStrokeCurveTiming = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    [SerializeField] private float strokeDuration = 0.5f;

    [SerializeField] private UiTransitionComponent uiTransition;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI objectiveText;
    [SerializeField] private TextMeshProUGUI parleyText;

    [SerializeField] private Image objectiveClearedStroke;

    public void DelayAndPlayTransitionIn(float delay, System.Action transitionInCallback)
    {
        StartCoroutine(DelayPlayTransitionInCoroutine(delay, transitionInCallback));
    }
    private IEnumerator DelayPlayTransitionInCoroutine(float delay, System.Action transitionInCallback)
    {
        // Real-time wait, so the delay still elapses while the time scale is zero.
        yield return new WaitForSecondsRealtime(delay);
        PlayTransitionIn(transitionInCallback);
    }

    public void PlayTransitionIn(System.Action TransitionInCallback)
    {
        uiTransition.PlayTransitionIn(TransitionInCallback);
    }

    public void PlayTransitionOut()
    {
        uiTransition.PlayTransitionOut(null);
    }

    public void Reset()
    {
        uiTransition.PlayTransitionOut(null, true); //Instant out event if object is deactivate
        // The cleared stroke is also emptied, so the next slash starts from nothing.
        objectiveClearedStroke.fillAmount = 0f;
    }




    #region EXTERNAL FUNCTIONS - UI
    public void SetupText(string title, string objective, string parley)
    {
        titleText.SetText(title);
        objectiveText.SetText(objective);

        if (parleyText != null)
            parleyText.SetText(parley);
    }
    #endregion

    public void PlayObjectiveClearedSlash()
    {
        StartCoroutine(PlayObjectiveClearedSlashCoroutine());
    }

    /// <summary>
    /// The fill follows the curve over strokeDuration of unscaled time. The final assignment at
    /// curve time 1 makes the stroke end on the curve's end value, even when the last step passed t
    /// = 1.
    /// </summary>
    private IEnumerator PlayObjectiveClearedSlashCoroutine()
    {
        var t = 0f;

        objectiveClearedStroke.fillAmount = slashStrokeCurveTiming.Evaluate(0f);

        yield return null;
        while (t <= 1f)
        {
            t += Time.unscaledDeltaTime / strokeDuration;

            objectiveClearedStroke.fillAmount = slashStrokeCurveTiming.Evaluate(t);

            yield return null;
        }

        objectiveClearedStroke.fillAmount = slashStrokeCurveTiming.Evaluate(1f);
    }
}
