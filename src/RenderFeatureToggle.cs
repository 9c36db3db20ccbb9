/*
 * Serializable entry holding a key, a URP renderer feature and its enabled flag.
 */
using System;
using UnityEngine.Rendering.Universal;

[Serializable]
public struct RenderFeatureToggle
{
    public string key;
    public ScriptableRendererFeature feature;
    public bool isEnabled;
}
