using UnityEngine;

namespace ProceduralGeneration
{
    /// <summary>
    /// Where to start searching a neighbour tile's border vertices, and the offset that moves a
    /// position found there into this tile's coordinates.
    /// </summary>
    public class NeabyCheckData
    {
        public Vector2Int startIndex;
        public Vector3?[,] vertices;
        public Vector3 posOffsets;
    }
}
