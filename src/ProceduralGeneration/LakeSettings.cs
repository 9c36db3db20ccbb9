/*
 * Inspector settings read by LakeGenerator: the height cut-off for lake candidates, the grey level
 * that lakebeds are set to, and the slope ring width in pixels.
 */
using UnityEngine;

namespace ProceduralGeneration
{
    [System.Serializable]
    public class LakeSettings
    {
        [Range(0f, 1f)]
        [Tooltip("Height from the lake surface to the lowest point of top island")]
        public float lakeHeightThreshold = 0.14f;
        [Range(0f, 1f)]
        [Tooltip("Height from the lake surface to the lakebed")]
        public float lakeBedDepth = 0.06f;
        [Range(0, 15)]
        [Tooltip("The number of pixels between the lake slope")]
        public int lakeSlopeWidth = 2;
    }
}
