using UnityEngine;

/// <summary>
/// Inspector range for a Vector2 field holding a min and a max.
/// </summary>
public class MinMaxAttribute : PropertyAttribute
{
    public float min;
    public float max;

    public MinMaxAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
