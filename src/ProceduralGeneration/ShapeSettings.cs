/*
 * ScriptableObject asset, creatable from the Assets menu, holding an array of shape filter layers.
 */
using UnityEngine;

namespace ProceduralGeneration
{
    [CreateAssetMenu()]
    public class ShapeSettings : ScriptableObject
    {
        public ShapeFilterLayer[] shapeFilterLayers;

    }
}
