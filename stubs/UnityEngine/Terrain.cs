// Stand-in for UnityEngine's terrain types (Terrain, TerrainData, TerrainCollider, trees): a kept heightmap and tree list; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale, heightScale, rotation;
        public Color32 color, lightmapColor;
        public int prototypeIndex;
    }

    public sealed class TreePrototype
    {
    }

    public sealed class TerrainData : Object
    {
        int m_Resolution = 33;
        float[,] m_Heights = new float[33, 33];
        public Vector3 size = new Vector3(1000f, 600f, 1000f);
        public TreeInstance[] treeInstances = new TreeInstance[0];
        public TreePrototype[] treePrototypes = new TreePrototype[0];
        public int heightmapResolution
        {
            get => m_Resolution;
            // Any value of at least 1 is kept as given, while Unity clamps the resolution to 33
            // through 4097 and rounds it to a power of two plus one.
            set { m_Resolution = Math.Max(1, value); m_Heights = new float[m_Resolution, m_Resolution]; }
        }
        // Heights are 0..1, indexed [y, x]; GetHeight answers in world units.
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    if (yBase + y < m_Resolution && xBase + x < m_Resolution) m_Heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }
        public float GetHeight(int x, int y) => m_Heights[Math.Clamp(y, 0, m_Resolution - 1), Math.Clamp(x, 0, m_Resolution - 1)] * size.y;
    }

    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public Material materialTemplate;
        public bool drawHeightmap = true;
        public void Flush() { }
        public void AddTreeInstance(TreeInstance instance)
        {
            if (terrainData == null) return;
            var list = new List<TreeInstance>(terrainData.treeInstances) { instance };
            terrainData.treeInstances = list.ToArray();
        }
    }

    public sealed class TerrainCollider : Collider
    {
        public TerrainData terrainData;
    }
}
