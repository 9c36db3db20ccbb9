/*
 * Holds the thresholds, density and scale factors that the tree generators read while placing
 * trees.
 */
using UnityEngine;

namespace ProceduralGeneration
{
    [CreateAssetMenu()]
    public class TreeSettings : ScriptableObject
    {
        /// <summary>
        /// Height limits are compared both with the red channel of the colour map and with the
        /// normalised terrain height, both on a 0–1 scale.
        /// </summary>
        [Range(0, 1)]
        public float minDrawTreeHeight = 0.05f;
        [Range(0, 1)]
        public float maxDrawTreeHeight = 0.5f;
        [Range(0, 1)]
        public float minDrawTreeMoisture = 0.05f;
        [Range(0, 1)]
        public float randomWeight = 0.5f;
        /// <summary>
        /// The number of placement attempts per qualifying cell.
        /// </summary>
        public int treeDensity = 2;
        /// <summary>
        /// Jitter radius in samples around the cell.
        /// </summary>
        public float treeDensityRadius = 1f;
        public float widthScale = 1f;
        public float heightScale = 1f;
    }
}
