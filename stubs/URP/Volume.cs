// Stand-in for the render pipeline's volume framework and URP's post-process overrides, renderer features and pipeline asset: plain holders of their settings; nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public abstract class VolumeParameter
    {
        public bool overrideState;
    }

    [Serializable]
    public class VolumeParameter<T> : VolumeParameter
    {
        [SerializeField] protected T m_Value;
        public VolumeParameter(T value = default, bool overrideState = false) { m_Value = value; this.overrideState = overrideState; }
        public virtual T value { get => m_Value; set => m_Value = value; }
        public void Override(T x) { overrideState = true; value = x; }
        public static implicit operator T(VolumeParameter<T> prop) => prop.m_Value;
    }

    [Serializable]
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    [Serializable]
    public class MinFloatParameter : FloatParameter
    {
        public float min;
        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState) { this.min = min; }
        public override float value { get => m_Value; set => m_Value = Mathf.Max(value, min); }
    }

    [Serializable]
    public class ClampedFloatParameter : FloatParameter
    {
        public float min;
        public float max;
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState) { this.min = min; this.max = max; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }

    [Serializable]
    public class Vector4Parameter : VolumeParameter<Vector4>
    {
        public Vector4Parameter(Vector4 value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
                if (c is T t) { component = t; return true; }
            component = null;
            return false;
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;
        [NonSerialized] VolumeProfile m_InternalProfile;
        public VolumeProfile profile
        {
            get
            {
                // The copy holds the same component objects as sharedProfile, so editing it also
                // edits the shared asset, while Unity clones each component. With no sharedProfile
                // this stub returns null, where Unity makes an empty profile.
                if (m_InternalProfile == null && sharedProfile != null)
                {
                    m_InternalProfile = ScriptableObject.CreateInstance<VolumeProfile>();
                    m_InternalProfile.components.AddRange(sharedProfile.components);
                }
                return m_InternalProfile;
            }
            set => m_InternalProfile = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{

    public sealed class DepthOfField : VolumeComponent
    {
        public MinFloatParameter focusDistance = new MinFloatParameter(10f, 0.1f);
        public ClampedFloatParameter aperture = new ClampedFloatParameter(5.6f, 1f, 32f);
        public ClampedFloatParameter focalLength = new ClampedFloatParameter(50f, 1f, 300f);
    }

    public sealed class LiftGammaGain : VolumeComponent
    {
        public Vector4Parameter gamma = new Vector4Parameter(new Vector4(1f, 1f, 1f, 0f));
    }

    public class ScriptableRendererFeature : ScriptableObject
    {
        [SerializeField] bool m_Active = true;
        public void SetActive(bool active) => m_Active = active;
    }

    public class UniversalRenderPipelineAsset : ScriptableObject
    {
        float m_RenderScale = 1f;
        public float renderScale { get => m_RenderScale; set => m_RenderScale = Mathf.Clamp(value, 0.1f, 2f); }
    }
}
