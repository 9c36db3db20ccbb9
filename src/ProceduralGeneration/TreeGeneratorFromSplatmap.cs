/*
 * Picks a tree prototype from a splatmap: the first channel above zero, in the order r, g, b, a,
 * selects prototype 0–3. Cells with no such channel, or an index beyond the terrain's prototypes,
 * get no trees.
 */
using UnityEngine;

namespace ProceduralGeneration
{
    public class TreeGeneratorFromSplatmap : TreeGenerator
    {
        public Texture2D splatmap;

        public void SetSplatmap(Texture2D splatmap)
        {
            this.splatmap = splatmap;
            if (autoUpdate) Generate();
        }

        protected override bool IsValidPosition(int x, int y, int resolution)
        {
            int prototypeIndex = GetTreePrototypeIndex(x, y, resolution);
            // Index −1 means no channel was set. Requiring an index within treePrototypes also
            // rules out channels that have no matching prototype.
            return base.IsValidPosition(x, y, resolution) && prototypeIndex > -1 && prototypeIndex < terrainData.treePrototypes.Length;

        }

        protected override int GetTreePrototypeIndex(int x, int y, int resolution)
        {
            int prototypeIndex = -1;
            // The splatmap is sampled bilinearly at the cell's normalised position, so its size
            // need not match resolution.
            Color cell = splatmap.GetPixelBilinear((float)x / resolution, (float)y / resolution);
            prototypeIndex = cell.r > 0 ? 0 : cell.g > 0 ? 1 : cell.b > 0 ? 2 : cell.a > 0 ? 3 : prototypeIndex;
            return prototypeIndex;
        }
    }
}
