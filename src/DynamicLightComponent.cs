/*
 * Dims the lights under the listed parents with the time of day. Each light's intensity at Start
 * is kept as its full value. On every TimeOfDay lighting callback, each light is set to that full
 * value scaled by TimeOfDay.Inst.cityLightValue.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicLightComponent : MonoBehaviour
{
    public class DynamicLightObject
    {
        public Light light;
        public float defaultIntensity;
        public DynamicLightObject(Light light)
        {
            this.light = light;
            this.defaultIntensity = light.intensity;
        }
        public void AdjustLight(float t)
        {
            // Mathf.Lerp clamps t to the range 0 to 1. For a light that started at 2, a
            // cityLightValue of 0.5 gives 1, and any value above 1 gives 2.
            light.intensity = Mathf.Lerp(0, defaultIntensity, t);
        }
    }

    [SerializeField]
    GameObject[] lightsParent;

    List<DynamicLightObject> lightObjList = new List<DynamicLightObject>();

    private void Start()
    {
        foreach (var lightParent in lightsParent)
        {
            var lightArr = lightParent.GetComponentsInChildren<Light>();
            foreach(var light in lightArr)
            {            
                lightObjList.Add(new DynamicLightObject(light));
            }
        }

        // The lights are collected either way, but the component subscribes only when TimeOfDay
        // exists at Start.
        if (TimeOfDay.Inst == null)
            return;

        TimeOfDay.Inst.OnUpdateLightingCallback += UpdateLights;
    }

    public void UpdateLights(float timeOfDay)
    {
        if (TimeOfDay.Inst == null)
            return;

        foreach(var lightObj in lightObjList)
        {
            lightObj.AdjustLight(TimeOfDay.Inst.cityLightValue);
        }
    }

    private void OnDestroy()
    {
        if (TimeOfDay.Inst == null)
            return;

        TimeOfDay.Inst.OnUpdateLightingCallback -= UpdateLights;
    }
}
