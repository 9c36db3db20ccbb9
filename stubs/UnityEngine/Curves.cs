// Stand-in for UnityEngine's AnimationCurve/Keyframe (Hermite evaluation of key tangents) and Gradient with its keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent, inWeight, outWeight;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; inWeight = outWeight = 1f / 3f;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        public WrapMode preWrapMode = WrapMode.Clamp, postWrapMode = WrapMode.Clamp;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set { m_Keys = new List<Keyframe>(value ?? Array.Empty<Keyframe>()); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (m_Keys[i].time == key.time) return -1;
                if (m_Keys[i].time > key.time) { m_Keys.Insert(i, key); return i; }
            }
            m_Keys.Add(key);
            return m_Keys.Count - 1;
        }
        // A key added by time and value gets smooth tangents from its neighbours.
        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe(time, value));
            if (i >= 0) SmoothTangents(i);
            return i;
        }
        /// <summary>
        /// The weight argument is ignored here, so every weight gives the same tangent, whereas
        /// Unity uses it to shape the smoothed tangents.
        /// </summary>
        public void SmoothTangents(int index, float weight = 0f)
        {
            Keyframe k = m_Keys[index];
            bool hasPrev = index > 0, hasNext = index < m_Keys.Count - 1;
            float slope = 0f;
            if (hasPrev && hasNext) slope = (m_Keys[index + 1].value - m_Keys[index - 1].value) / (m_Keys[index + 1].time - m_Keys[index - 1].time);
            else if (hasPrev) slope = (k.value - m_Keys[index - 1].value) / (k.time - m_Keys[index - 1].time);
            else if (hasNext) slope = (m_Keys[index + 1].value - k.value) / (m_Keys[index + 1].time - k.time);
            k.inTangent = k.outTangent = slope;
            m_Keys[index] = k;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float t0 = m_Keys[0].time, t1 = m_Keys[n - 1].time, span = t1 - t0;
            if (time < t0) time = Wrap(time, t0, span, preWrapMode);
            else if (time > t1) time = Wrap(time, t0, span, postWrapMode);
            if (time <= t0) return m_Keys[0].value;
            if (time >= t1) return m_Keys[n - 1].value;
            int hi = 1;
            while (m_Keys[hi].time < time) hi++;
            Keyframe a = m_Keys[hi - 1], b = m_Keys[hi];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
        static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
            return time;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
    }

    public enum GradientMode { Blend = 0, Fixed = 1, PerceptualBlend = 2 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_ColorKeys.Clone(); set => m_ColorKeys = Sorted(value, k => k.time); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_AlphaKeys.Clone(); set => m_AlphaKeys = Sorted(value, k => k.time); }
        static T[] Sorted<T>(T[] keys, Func<T, float> time)
        {
            var copy = (T[])(keys ?? Array.Empty<T>()).Clone();
            Array.Sort(copy, (a, b) => time(a).CompareTo(time(b)));
            return copy;
        }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        public Color Evaluate(float time)
        {
            Color c = m_ColorKeys.Length == 0 ? Color.white : Sample(m_ColorKeys, time, k => k.time, k => (Vector4)k.color);
            c.a = m_AlphaKeys.Length == 0 ? 1f : Sample(m_AlphaKeys, time, k => k.time, k => new Vector4(k.alpha, 0, 0, 0)).x;
            return c;
        }
        Vector4 Sample<T>(T[] keys, float t, Func<T, float> time, Func<T, Vector4> val)
        {
            if (t <= time(keys[0])) return val(keys[0]);
            for (int i = 1; i < keys.Length; i++)
            {
                float t0 = time(keys[i - 1]), t1 = time(keys[i]);
                if (t > t1) continue;
                // PerceptualBlend falls through to the plain linear blend here, mixing colours
                // straight in RGB, whereas Unity blends that mode in a perceptual colour space.
                if (mode == GradientMode.Fixed || t1 <= t0) return val(keys[i]);
                return Vector4.Lerp(val(keys[i - 1]), val(keys[i]), (t - t0) / (t1 - t0));
            }
            return val(keys[keys.Length - 1]);
        }
    }
}
