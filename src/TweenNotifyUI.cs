using UnityEngine;

/// <summary>
/// Pulses a notification badge so it draws the eye. It uses unscaled time, so it keeps
/// pulsing while the game is paused.
/// </summary>
public class TweenNotifyUI : MonoBehaviour
{
    private float pulseDuration = 0.6f;
    private float pulseScale = 1.2f;
    private Vector3 baseScale;
    private float timer;
    private bool isAnimating;

    public void SetupAnimation()
    {
        baseScale = transform.localScale;
        timer = 0f;
        isAnimating = true;
    }

    void Update()
    {
        if (!isAnimating)
            return;

        // One pulse grows and shrinks back over pulseDuration, e.g. 0.6s up to 1.2 times and down.
        timer += Time.unscaledDeltaTime;
        float t = Mathf.PingPong(timer * 2f / pulseDuration, 1f);
        transform.localScale = baseScale * Mathf.Lerp(1f, pulseScale, t);
    }
}
