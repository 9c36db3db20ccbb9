/*
 * Maps a NoiseFilterType to a filter, its ScriptableObject settings, or the settings type. The
 * three switches must stay in step so each filter gets settings it can cast. None yields null from
 * all three, and any other value throws.
 */
using UnityEngine;

namespace ProceduralGeneration.Noises
{
    public static class NoiseFilterFactory
    {
        /// <summary>
        /// Returns a new filter instance on each call, so callers never share a filter object.
        /// </summary>
        public static NoiseFilter CreateNoiseFilter(NoiseFilterType type)
        {
            switch (type)
            {
                case NoiseFilterType.PerlinNoise:
                    return new PerlinNoiseFilter();
                case NoiseFilterType.RidgeNoise:
                    return new RidgeNoiseFilter();
                case NoiseFilterType.None:
                    return null;
                default:
                    throw new System.Exception();
            }
        }
        /// <summary>
        /// Settings are created through ScriptableObject.CreateInstance. PerlinNoise gets base
        /// NoiseSettings, while RidgeNoise gets the derived RidgeNoiseSettings that its filter
        /// casts to.
        /// </summary>
        public static NoiseSettings CreateNoiseFilterSettings(NoiseFilterType type)
        {
            switch (type)
            {
                case NoiseFilterType.PerlinNoise:
                    return ScriptableObject.CreateInstance<NoiseSettings>();
                case NoiseFilterType.RidgeNoise:
                    return ScriptableObject.CreateInstance<RidgeNoiseSettings>();
                case NoiseFilterType.None:
                    return null;
                default:
                    throw new System.Exception();
            }
        }

        public static System.Type GetNoiseFilterSettingsType(NoiseFilterType type)
        {
            switch (type)
            {
                case NoiseFilterType.PerlinNoise:
                    return typeof(NoiseSettings);
                case NoiseFilterType.RidgeNoise:
                    return typeof(RidgeNoiseSettings);
                case NoiseFilterType.None:
                    return null;
                default:
                    throw new System.Exception();
            }
        }
    }
}
