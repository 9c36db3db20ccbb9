/*
 * Octave parameters shared by the CPU and GPU noise paths. The inspector limits octaves to 1–8 and
 * persistence to 0–1.
 */
using ProceduralGeneration.ShapeFilters;
using UnityEngine;

namespace ProceduralGeneration.Noises
{
    public class NoiseSettings : ShapeFilterSettings
    {
        [Range(1, 8)]
        public int octaves = 1;
        public float strength = 1;
        public float baseRoughness = 1;
        public float roughness = 2;
        [Range(0f, 1f)]
        public float persistence = .5f;
        public Vector2 offset;
        public float minValue;
    }
}
