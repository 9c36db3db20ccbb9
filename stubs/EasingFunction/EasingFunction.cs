// Stand-in for the EasingFunction script: easing curves from start to end by a 0..1 value.
using System;

public static class EasingFunction
{
    public static float EaseOutExpo(float start, float end, float value)
    {
        end -= start;
        return end * (float)(1 - Math.Pow(2, -10 * value)) + start;
    }
}
