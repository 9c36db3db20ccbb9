using UnityEngine;

namespace ProceduralGeneration.ShapeFilters
{
    /// <summary>
    /// Base for every heightmap filter. Evaluate is the per-cell CPU path, and Compute is the GPU
    /// path that returns a buffer the caller must release.
    /// </summary>
    public abstract class ShapeFilter
    {
        public abstract float Evaluate(int x, int y, int width, int height, float[,] inputMap, ShapeFilterSettings settings, int seed);
        public abstract ComputeBuffer Compute(int resolution, ComputeBuffer input, ShapeFilterSettings settings, int seed);
        /// <summary>
        /// Runs Evaluate over every cell. The map is indexed [x, y], so dimension 0 is the width.
        /// </summary>
        public float[,] GenerateMap(float[,] inputMap, ShapeFilterSettings settings, int seed)
        {
            // Get the resolution of the input map
            int width = inputMap.GetLength(0);
            int height = inputMap.GetLength(1);

            // Initialize the output map
            float[,] additiveMap = new float[width, height];

            // Initialize minimum and maximum values
            float minValue = float.MaxValue;
            float maxValue = float.MinValue;

            // Loop through each pixel in the map
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Evaluate the filter for the current pixel
                    float value = Evaluate(x, y, width, height, inputMap, settings, seed);
                    additiveMap[x, y] = value;

                    // Update the minimum and maximum values
                    minValue = Mathf.Min(minValue, value);
                    maxValue = Mathf.Max(maxValue, value);
                }
            }

            return additiveMap;
        }
    }
}
