/*
 * Bridges the per-pixel shape-filter call to a noise-specific overload. Settings are cast with as,
 * so a value that is not NoiseSettings arrives as null.
 */
using ProceduralGeneration.ShapeFilters;

namespace ProceduralGeneration.Noises
{
    public abstract class NoiseFilter : ShapeFilter
    {
        public abstract float Evaluate(float x, float y, int width, int height, NoiseSettings settings, int seed);
        
        public override float Evaluate(int x, int y, int width, int height, float[,] inputMap, ShapeFilterSettings settings, int seed)
        {
            var noiseSetting = settings as NoiseSettings;
            return Evaluate(x, y, width, height, noiseSetting, seed);
        }
    }
}
