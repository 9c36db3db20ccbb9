/*
 * Bundles the river working image, the coast pixel list and the indices of the coast pixels chosen
 * as mouths; RiverGenerator mutates and passes along one instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ProceduralGeneration
{
    public class IslandData
    {
        public Color[,] outImage;
        public List<Pixel> contourPixels;
        public List<int> riverMouthIndex;

        public IslandData(Color[,] outImage, List<Pixel> contourPixels, List<int> riverMouthIndex)
        {
            this.outImage = outImage;
            this.contourPixels = contourPixels;
            this.riverMouthIndex = riverMouthIndex;
        }
    }
}
