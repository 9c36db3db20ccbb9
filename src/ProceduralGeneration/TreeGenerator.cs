/*
 * Scatters trees on a hidden Unity Terrain whose heights come from the red channel of a square
 * colour array. Setting a map stores it and, with autoUpdate on, regenerates. A run derives the
 * colour array from the heightmap if needed and creates the terrain once. It then resizes the
 * terrain, writes its heights and restarts a time-sliced coroutine that places TreeInstances cell
 * by cell. Subclasses decide which cells get trees, their colour and their prototype index by
 * overriding three virtual methods.
 */
using System.Collections;
using UnityEngine;

namespace ProceduralGeneration
{
    public abstract class TreeGenerator : MonoBehaviour
    {
        public Texture2D heightMap;
        public TerrainData originalTerrainData;
        public Material terrainMaterial;
        public Transform container;
        public float terrainHeight;
        public string layerName;

        public TreeSettings treeSettings;
        public bool autoUpdate;

        protected Terrain terrain;
        protected TerrainCollider terrainCollider;
        protected TerrainData terrainData;
        protected Vector3 terrainSize = Vector3.one;
        protected Color[] colorMap;
        protected int resolution;
        /// <summary>
        /// Kept so that a new run can stop a tree scatter still in progress before starting
        /// another.
        /// </summary>
        private Coroutine treesRoutine;

        protected TreeGenerator() { }

        public void SetResolution(int resolution)
        {
            this.resolution = resolution;
        }

        public void SetHeightMap(Texture2D heightMap)
        {
            this.heightMap = heightMap;
            if (autoUpdate) Generate();
        }

        public void SetColorMap(Color[] colorMap)
        {
            this.colorMap = colorMap;
            if (autoUpdate) Generate();
        }

        public void Generate()
        {
            StartCoroutine(DoGenerate());
        }

        private IEnumerator DoGenerate()
        {
            if (heightMap == null && colorMap == null) yield break;

            // An existing colour array takes precedence; the heightmap is converted only when none
            // has been set.
            if (heightMap != null && colorMap == null)
            {
                colorMap = heightMap.GetPixels();
            }

            if (terrain == null)
            {
                CreateTerrain();
            }

            UpdateTerrain();
            SetHeights();
            // Stopping first prevents two coroutines from adding trees to the same terrain.
            if (treesRoutine != null) StopCoroutine(treesRoutine);
            treesRoutine = StartCoroutine(GenerateTrees());
            terrain.Flush();
        }

        protected void CreateTerrain()
        {
            GameObject generatedTerrain = new GameObject("Tree Terrain");
            if (!string.IsNullOrEmpty(layerName)) gameObject.layer = Mathf.Max(LayerMask.NameToLayer(layerName), 0);
            generatedTerrain.transform.parent = container != null ? container : transform;

            terrain = generatedTerrain.AddComponent<Terrain>();
            terrainCollider = generatedTerrain.AddComponent<TerrainCollider>();
            // Instantiating a copy lets resizing and height writes leave the original TerrainData
            // asset untouched.
            terrainData = Instantiate(originalTerrainData);
            terrain.terrainData = terrainData;
            terrainCollider.terrainData = terrainData;
            terrain.materialTemplate = terrainMaterial;
            // The terrain surface is not drawn; it exists to hold the heights, the trees and the
            // collider.
            terrain.drawHeightmap = false;
        }

        protected void UpdateTerrain()
        {
            terrainData.heightmapResolution = resolution;
            // One terrain unit per sample in x and z, with terrainHeight as the vertical extent,
            // all scaled by terrainSize.
            terrainData.size = Vector3.Scale(new Vector3(resolution, terrainHeight, resolution), terrainSize);
            // Centres the terrain on its parent, for example at −64 in x and z for resolution 128.
            terrain.transform.localPosition = new Vector3(-resolution * 0.5f, 0f, -resolution * 0.5f);
            terrain.transform.localEulerAngles = Vector3.zero;
        }

        protected void SetHeights()
        {
            // TerrainData.SetHeights expects [row, column], that is [z, x], hence heights[y, x].
            // colorMap must hold at least resolution² entries.
            float[,] heights = new float[resolution, resolution];
            int colorMapIndex = 0;
            for (int y = 0; y < resolution; y++)
            {
                for (int x = 0; x < resolution; x++)
                {
                    heights[y, x] = colorMap[colorMapIndex].r;
                    colorMapIndex++;
                }
            }
            terrainData.SetHeights(0, 0, heights);
        }

        protected IEnumerator GenerateTrees()
        {
            if (treeSettings == null) yield break;

            // Removes the trees of any previous run before placing new ones.
            terrainData.treeInstances = new TreeInstance[] { };

            float previousTime = Time.realtimeSinceStartup;
            for (int y = 0; y < resolution; y++)
            {
                for (int x = 0; x < resolution; x++)
                {
                    GenerateTreeAtPosition(x, y, resolution);
                    // Time slicing: the coroutine yields once 0.02 s of real time has passed since
                    // the last yield, so one frame spends about 20 ms on placement.
                    if (Time.realtimeSinceStartup - previousTime >= 0.02f)
                    {
                        previousTime = Time.realtimeSinceStartup;
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// For a valid cell, this makes treeDensity attempts at random offsets within
        /// treeDensityRadius samples. Each position is divided by resolution into the 0–1 terrain
        /// space that TreeInstance uses.
        /// </summary>
        protected void GenerateTreeAtPosition(int x, int y, int resolution)
        {
            if (!IsValidPosition(x, y, resolution)) return;

            for (int i = 0; i < treeSettings.treeDensity; i++)
            {
                Vector3 position = (new Vector3(x, 0f, y) + Random.insideUnitSphere * treeSettings.treeDensityRadius) / resolution;
                // GetHeight returns world units, so dividing by the terrain's y size gives a 0–1
                // value comparable with the settings. For example, 20 / 100 = 0.2 lies within the
                // default 0.05–0.5 range.
                float height = terrainData.GetHeight(Mathf.RoundToInt(position.x * resolution), Mathf.RoundToInt(position.z * resolution)) / terrainData.size.y;
                if (height < treeSettings.minDrawTreeHeight || height > treeSettings.maxDrawTreeHeight) continue;

                TreeInstance treeInstance = new TreeInstance
                {
                    prototypeIndex = GetTreePrototypeIndex(x, y, resolution),
                    position = position,
                    rotation = Random.Range(0f, Mathf.PI * 2),
                    heightScale = Random.Range(0.1f, 0.25f) * treeSettings.heightScale,
                    widthScale = Random.Range(0.1f, 0.25f) * treeSettings.widthScale,
                    color = GetTreeColor(x, y, resolution),
                    lightmapColor = Color.white
                };
                terrain.AddTreeInstance(treeInstance);
            }
        }

        /// <summary>
        /// A cell qualifies when its red value lies within the height range and a random draw falls
        /// below randomWeight, so randomWeight acts as the chance that a qualifying cell is kept.
        /// </summary>
        protected virtual bool IsValidPosition(int x, int y, int resolution)
        {
            float mapValue = colorMap[y * resolution + x].r;
            return mapValue >= treeSettings.minDrawTreeHeight && mapValue <= treeSettings.maxDrawTreeHeight && Random.value < treeSettings.randomWeight;
        }

        protected virtual Color GetTreeColor(int x, int y, int resolution)
        {
            // Slight random darkening between 80% and 100% of white.
            return Color.white * Random.Range(0.8f, 1f);
        }

        protected virtual int GetTreePrototypeIndex(int x, int y, int resolution)
        {
            return 0;
        }
    }
}
