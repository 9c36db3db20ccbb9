// Stand-in for Unity.Mathematics' math class: the scalar helpers src calls (remap, clamp, round).
using System;
#pragma warning disable CS8981

namespace Unity.Mathematics
{
    public static class math
    {
        public static float remap(float a, float b, float c, float d, float x) => c + (x - a) / (b - a) * (d - c);
        public static float clamp(float x, float a, float b) => MathF.Max(a, MathF.Min(b, x));
        public static float round(float x) => MathF.Round(x, MidpointRounding.ToEven);
    }
}
