/*
 * Adds the octave-to-octave weight factor that the ridge filter requires.
 */
using UnityEngine;

namespace ProceduralGeneration.Noises
{
    public class RidgeNoiseSettings : NoiseSettings
    {
        public float weightMultiplier = .8f;
    }
}
