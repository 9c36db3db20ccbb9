/*
 * Base for all filter settings; it holds the compute shader that each GPU path dispatches.
 */
using UnityEngine;

namespace ProceduralGeneration.ShapeFilters
{
    public abstract class ShapeFilterSettings : ScriptableObject
    {
        public ComputeShader computeShader;
    }
}
