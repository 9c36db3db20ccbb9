/*
 * Holds one sky, reflection and shadow setup as an asset; SetupEnvironmentLighting copies it into
 * the global RenderSettings, replacing whatever the active scene had, and switches the main camera
 * to draw the skybox.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Environment Setting")]
public class EnvironmentSetting : ScriptableObject
{
    public Material skyboxMaterial;

    public Cubemap reflectionCubeMap;

    public float reflectionIntensity;

    [ColorUsage(false, true)]
    public Color realtimeShadowColor;

    public void SetupEnvironmentLighting()
    {
        // Camera.main is null when no camera is tagged MainCamera; the lighting is still applied.
        if (Camera.main != null)
        {
            Camera.main.clearFlags = CameraClearFlags.Skybox;
        }

        RenderSettings.skybox = skyboxMaterial;
        RenderSettings.subtractiveShadowColor = realtimeShadowColor;

        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;

        RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
        RenderSettings.customReflection = reflectionCubeMap;
        RenderSettings.reflectionIntensity = reflectionIntensity;
        RenderSettings.reflectionBounces = 1;
        RenderSettings.fog = false;
    }
}
