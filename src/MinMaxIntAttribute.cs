using UnityEngine;

/// <summary>
/// Inspector range for a Vector2Int field holding a min and a max.
/// </summary>
public class MinMaxIntAttribute : PropertyAttribute
{
    public int min;
    public int max;

    public MinMaxIntAttribute(int min, int max)
    {
        this.min = min;
        this.max = max;
    }
}
