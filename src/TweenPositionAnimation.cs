/*
 * Tweens a local position, but progress comes from the public timer field, which this code only
 * resets to 0: whatever writes timer drives the curve, sampled each LateUpdate.
 */
using System.Collections;
using UnityEngine;

public partial class TweenPositionAnimation : MonoBehaviour
{
    public float timer;
    public AnimationCurve curve;
    public Vector3 from;
    public Vector3 to;

    Transform target;
    bool isTweening;

    void LateUpdate()
    {
        ProcessTween();
    }

    void ProcessTween()
    {
        if (!isTweening)
            return;

        // The timer is used directly as the curve input, not divided by a duration.
        var timeElapsed = curve.Evaluate(timer);
        target.localPosition = Vector3.Lerp(from, to, timeElapsed);

        // The only end condition: the coroutine waits until the position reaches to.
        if (Mathf.Approximately((target.localPosition - to).sqrMagnitude, 0))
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
        // Applies the first step at once; with the timer reset to 0 that is the curve's start
        // value.
        ProcessTween();
        while (isTweening)
            yield return null;

        enabled = false;
    }

    void Reset()
    {
        StopAllCoroutines();
        isTweening = false;
        timer = 0;
        enabled = false;
    }
}
