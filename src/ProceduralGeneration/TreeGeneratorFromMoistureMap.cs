/*
 * Adds a moisture condition to the base tree scatter: a cell also needs enough moisture, and tree
 * colour follows the moisture value. The moisture array is read with the same y * resolution + x
 * indexing as the colour map, so it must cover resolution² entries.
 */
using UnityEngine;

namespace ProceduralGeneration
{
    public class TreeGeneratorFromMoistureMap : TreeGenerator
    {
        public Texture2D moistureMap;
        protected Color[] moistureColorMap;

        public void SetMoistureMap(Texture2D moistureMap)
        {
            this.moistureMap = moistureMap;
            moistureColorMap = moistureMap.GetPixels();
            if (autoUpdate) Generate();
        }

        public void SetMoistureColorMap(Color[] moistureColorMap)
        {
            // Unlike SetMoistureMap, this only stores the array and does not trigger generation.
            this.moistureColorMap = moistureColorMap;
        }

        protected override bool IsValidPosition(int x, int y, int resolution)
        {
            float moistValue = moistureColorMap[y * resolution + x].r;
            return base.IsValidPosition(x, y, resolution) && moistValue >= treeSettings.minDrawTreeMoisture;
        }

        protected override Color GetTreeColor(int x, int y, int resolution)
        {
            float moistValue = moistureColorMap[y * resolution + x].r;
            // A moisture of 0.5 scales the base colour by a random factor between 0.3 and 0.7.
            return base.GetTreeColor(x, y, resolution) * Random.Range(moistValue - 0.2f, moistValue + 0.2f);
        }
    }
}
