/*
 * Each time the object is enabled, restores the light's original intensity, waits startFadeAt
 * seconds, then scales it by the curve over duration seconds; the default curve runs from 1 to 0,
 * so the light fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class FadeLight : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve curve = AnimationCurve.EaseInOut(0F, 1F, 1F, 0F);

    [SerializeField]
    private float duration = 0.5f;

    private Light light;

    private float cacheIntensity;

    [SerializeField]
    private float startFadeAt;
    void OnEnable()
    {
        // The intensity is captured only once, so re-enabling after a fade restarts from the
        // original value, not the faded one.
        if (light == null)
        {
            light = GetComponent<Light>();
            cacheIntensity = light.intensity;
        }

        light.intensity = cacheIntensity;
        StopAllCoroutines();
        StartCoroutine(FadeCoroutine());
    }    

    private IEnumerator FadeCoroutine()
    {
        yield return new WaitForSeconds(startFadeAt);
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / duration;
            t = Mathf.Min(t, 1);                
            light.intensity = cacheIntensity * curve.Evaluate(t);
            yield return null;
        }
    }
}
