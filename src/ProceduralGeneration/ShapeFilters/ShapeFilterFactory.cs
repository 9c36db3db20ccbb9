/*
 * Maps a ShapeFilterType to a filter, its ScriptableObject settings, or the settings type. The
 * three switches share the same cases and must stay in step, because each filter's Evaluate and
 * Compute cast settings to the type paired here. There is no None case, so any unlisted value
 * throws.
 */
using ProceduralGeneration.Noises;
using UnityEngine;

namespace ProceduralGeneration.ShapeFilters
{
    public static class ShapeFilterFactory
    {
        /// <summary>
        /// The noise types return the same classes as NoiseFilterFactory, so both factories build
        /// interchangeable filters.
        /// </summary>
        public static ShapeFilter CreateShapeFilter(ShapeFilterType type)
        {
            switch (type)
            {
                case ShapeFilterType.PerlinNoise:
                    return new PerlinNoiseFilter();
                case ShapeFilterType.RidgeNoise:
                    return new RidgeNoiseFilter();
                case ShapeFilterType.Island:
                    return new IslandFilter();
                case ShapeFilterType.Distance:
                    return new DistanceFilter();
                case ShapeFilterType.Erosion:
                    return new ErosionFilter();
                default:
                    throw new System.Exception();
            }
        }
        
        /// <summary>
        /// Settings come from ScriptableObject.CreateInstance. PerlinNoise gets base NoiseSettings,
        /// which RidgeNoiseFilter would reject, so RidgeNoise needs its own case.
        /// </summary>
        public static ShapeFilterSettings CreateShapeFilterSettings(ShapeFilterType type)
        {
            switch (type)
            {
                case ShapeFilterType.PerlinNoise:
                    return ScriptableObject.CreateInstance<NoiseSettings>();
                case ShapeFilterType.RidgeNoise:
                    return ScriptableObject.CreateInstance<RidgeNoiseSettings>();
                case ShapeFilterType.Island:
                    return ScriptableObject.CreateInstance<IslandFilterSettings>();
                case ShapeFilterType.Distance:
                    return ScriptableObject.CreateInstance<DistanceFilterSettings>();
                case ShapeFilterType.Erosion:
                    return ScriptableObject.CreateInstance<ErosionSettings>();
                default:
                    throw new System.Exception();
            }
        }

        /// <summary>
        /// Matches the type that CreateShapeFilterSettings builds for each value.
        /// </summary>
        public static System.Type GetShapeFilterSettingsType(ShapeFilterType type)
        {
            switch (type)
            {
                case ShapeFilterType.PerlinNoise:
                    return typeof(NoiseSettings);
                case ShapeFilterType.RidgeNoise:
                    return typeof(RidgeNoiseSettings);
                case ShapeFilterType.Island:
                    return typeof(IslandFilterSettings);
                case ShapeFilterType.Distance:
                    return typeof(DistanceFilterSettings);
                case ShapeFilterType.Erosion:
                    return typeof(ErosionSettings);
                default:
                    throw new System.Exception();
            }
        }
    }
}
