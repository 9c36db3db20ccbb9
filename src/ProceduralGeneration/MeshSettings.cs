/*
 * Serializable bundle of mesh-building options edited in the Unity Inspector; resolution is
 * limited to 1 to 4 there, and terrainHeight defaults to 1.
 */
using System;
using UnityEngine;

namespace ProceduralGeneration
{
    [Serializable]
    public class MeshSettings
    {
        public const int numSupportedLODs = 5;
        public Material material;
        public bool removeGround;
        public bool smoothenEdges;
        public SmoothenYMode smoothenYMode;
        public int smoothenYRange;
        public bool mirroring;
        public bool fastNormal;
        public float mirroringheightScale;

        public float terrainHeight = 1;

        [Range(1, 4)] public int resolution = 1;
    }
}
