/*
 * Rotates this transform in world space between two Euler angles over time seconds, slerping along
 * a curve, while the coroutine waits until Update finishes.
 */
using System.Collections;
using UnityEngine;

public partial class TweenRotation : MonoBehaviour
{
    Vector3 from;
    Vector3 to;
    public float time;
    public AnimationCurve curve;

    bool isTweening;
    float timer;

    void Update()
    {
        if (!isTweening)
            return;

        var timeElapsed = curve.Evaluate(timer / time);

        transform.rotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), timeElapsed);
        timer += Time.deltaTime;

        // eulerAngles reads back in 0–360, so a target like (0, -90, 0) reads as (0, 270, 0) and
        // never matches; the curve reaching 1 then ends the tween.
        if (Mathf.Approximately((transform.eulerAngles - to).sqrMagnitude, 0))
        {
            transform.eulerAngles = to;
            isTweening = false;
            return;
        }

        if (timeElapsed == 1f)
        {
            transform.eulerAngles = to;
            isTweening = false;
            return;
        }
    }

    public IEnumerator Tween(Vector3 from, Vector3 to)
    {
        this.from = from;
        this.to = to;

        yield return Tween();
    }

    public IEnumerator Tween()
    {
        Reset();
        isTweening = true;
        enabled = true;
        // Applies the first step at once.
        Update();

        while (isTweening) yield return null;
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
