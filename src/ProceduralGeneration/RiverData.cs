/*
 * Holds the final white-on-black river image and the gray expansion mask that stops rivers
 * overlapping.
 */
using UnityEngine;

namespace ProceduralGeneration
{
    public class RiverData
    {
        public Color[,] riverImage;
        public Color[,] riverExpansion; 

        public RiverData(Color[,] riverExpansion)
        {
            this.riverExpansion = riverExpansion;
        }
    }
}
