/*
 * Moves a transform's local position between two points over time seconds shaped by a curve; a
 * Tween coroutine enables the component, Update steps it and the coroutine waits until it ends.
 */
using System.Collections;
using UnityEngine;

public partial class TweenPosition : MonoBehaviour
{
    Vector3 from;
    Vector3 to;
    public float time;
    public AnimationCurve curve;

    Transform target;
    bool isTweening;
    float timer;

    void Update()
    {
        ProcessTween();
    }

    void ProcessTween()
    {
        if (!isTweening)
            return;

        // The timer is sampled before it advances, so the first step evaluates the curve at 0.
        var timeElapsed = curve.Evaluate(timer / time);

        target.localPosition = Vector3.Lerp(from, to, timeElapsed);
        timer += Time.smoothDeltaTime;

        // Ends when the position reaches to or the curve value equals exactly 1; otherwise
        // stepping continues.
        if (Mathf.Approximately((target.localPosition - to).sqrMagnitude, 0))
        {
            target.localPosition = to;
            isTweening = false;
            return;
        }

        if (timeElapsed == 1f)
        {
            target.localPosition = to;
            isTweening = false;
            return;
        }
    }

    public IEnumerator Tween(Vector3 from, Vector3 to)
    {
        target = transform;
        this.from = from;
        this.to = to;

        yield return Tween();
    }

    public IEnumerator Tween(Transform tf, Vector3 from, Vector3 to)
    {
        target = tf;
        this.from = from;
        this.to = to;

        yield return Tween();
    }

    public IEnumerator Tween()
    {
        Reset();
        isTweening = true;
        enabled = true;
        ProcessTween();

        while (isTweening) yield return null;
        enabled = false;
    }

    /// <summary>
    /// Resets the timer and disables the component so Update does nothing until Tween re-enables
    /// it.
    /// </summary>
    void Reset()
    {
        StopAllCoroutines();
        isTweening = false;
        timer = 0;
        enabled = false;
    }
}
