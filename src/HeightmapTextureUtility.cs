/*
 * Shared height values for black (0) and white (1).
 */
using UnityEngine;

public static class HeightmapTextureUtility
{
    public static float blackColor = 0f;
    public static float whiteColor = 1f;
}
