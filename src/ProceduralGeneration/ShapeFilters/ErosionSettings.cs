/*
 * Droplet erosion parameters that ErosionFilter copies into the compute shader.
 * numErosionIterations also sizes the start-cell list and the group count, and erosionBrushRadius
 * sets both the brush size and the border width.
 */
using UnityEngine;

namespace ProceduralGeneration.ShapeFilters
{
    public class ErosionSettings : ShapeFilterSettings
    {
        public int numErosionIterations = 50000;
        public int erosionBrushRadius = 3;
        public int maxLifetime = 30;
        public float sedimentCapacityFactor = 3;
        public float minSedimentCapacity = .01f;
        public float depositSpeed = 0.3f;
        public float erodeSpeed = 0.3f;
        public float evaporateSpeed = .01f;
        public float gravity = 4;
        public float startSpeed = 1;
        public float startWater = 1;
        [Range(0, 1)]
        public float inertia = 0.3f;
    }
}
