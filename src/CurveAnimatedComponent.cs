/*
 * Runs a coroutine that, each frame over a duration in unscaled seconds, passes a callback a value
 * eased by the curve from a start value to an end value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurveAnimatedComponent : MonoBehaviour
{
    [SerializeField]
    AnimationCurve curve = AnimationCurve.Linear(0,0,1,1);
    public Coroutine StartAnimation(float startValue, float endValue, float duration, System.Action<float> action)
    {
        return StartCoroutine(StartAnimationCoroutine(startValue, endValue, duration, action));
    }

    IEnumerator StartAnimationCoroutine(float startValue, float endValue, float duration, System.Action<float> action)
    {
        float currentValue = startValue;
        float time = 0.0f;
        while (time < 1)
        {
            currentValue = Mathf.Lerp(startValue, endValue, curve.Evaluate(time));
            action?.Invoke(currentValue);
            // Progress is normalized to 0 to 1 with unscaled time, so it advances even when
            // Time.timeScale is 0; with duration 2, progress reaches 0.5 after one second.
            time += Time.unscaledDeltaTime / duration;
            yield return null;
        }
        // The loop stops before progress reaches 1, so the exact end value is sent last.
        action?.Invoke(endValue);
    }
}
