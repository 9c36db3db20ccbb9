using UnityEngine;

namespace ProceduralGeneration
{
    /// <summary>
    /// The border vertices of the eight tiles around a terrain tile; a side with no tile stays null.
    /// </summary>
    public class VerticesBorderData
    {
        public Vector3?[,] up;
        public Vector3?[,] down;
        public Vector3?[,] left;
        public Vector3?[,] right;
        public Vector3?[,] upLeft;
        public Vector3?[,] upRight;
        public Vector3?[,] downLeft;
        public Vector3?[,] downRight;
    }
}
