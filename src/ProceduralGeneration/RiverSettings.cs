/*
 * Inspector-tuned river parameters; both Vector2Int ranges are read with the int Random.Range,
 * which excludes the upper bound, and riverNodeColor is not serialized.
 */
using UnityEngine;

namespace ProceduralGeneration
{
    [System.Serializable]
    public class RiverSettings : System.Object
    {
        [Range(0, 25), Tooltip("The number of rivers")]
        public int riverMouthCount = 5;
        /// <summary>
        /// Strict: a river is drawn only with more Bezier segments than this.
        /// </summary>
        [Range(0, 20), Tooltip("Minimum nodes required for a river")]
        public int minRiverNodeThreshold = 4;
        [Tooltip("Length between two river nodes")]
        [Range(4, 20)] public int riverEdgeDistance = 6;
        [Range(0, 1f), Tooltip("Chance for the river branch to occur")]
        public float riverBranchPossibility = 0.8f;
        /// <summary>
        /// A segment is rejected when any sample sits this much above its new end.
        /// </summary>
        [Range(0, 1f), Tooltip("We allowed the river to climb within this height")]
        public float compromiseHeight = 0.01f;
        [Range(0, 1f), Tooltip("Height from the river surface to the riverbed")]
        public float riverBedDepth = 0.08f;

        [MinMaxInt(1, 20), Tooltip("Range of the number of river nodes")]
        public Vector2Int rangeRiverNode = new Vector2Int(4,9);
        [MinMaxInt(1, 10), Tooltip("The less curvature means the more straight river")]
        public Vector2Int rangeRiverCurvature = new Vector2Int(2, 5);

        [System.NonSerialized]
        public Color riverNodeColor = Color.red;



    }
}
