/*
 * Builds terrain as a grid of sub-meshes, each covering at most 100 by 100 height samples, from a
 * heightmap texture, a colour array or three float grids. Each Generate overload turns its input
 * into three sampler functions (height, water and lake at x, y) and passes them to the core
 * coroutine. That coroutine builds one tile per frame. It samples the tile on the main thread and
 * hands the mesh data to a thread-pool worker. The worker queues a callback, and Update drains
 * that queue on the main thread to create the actual Mesh. When every tile's filter has a mesh,
 * Update raises terrainGenerated once and disables itself; the texture setters cache maps so that
 * current and later tiles both receive them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Rendering;

namespace ProceduralGeneration
{
    [ExecuteInEditMode]
    public class TerrainGenerator : MonoBehaviour
    {
        /// <summary>
        /// Tile edge length in samples, used to split the map into tiles. For example, a width of
        /// 250 gives 3 columns and a height of 120 gives 2 rows.
        /// </summary>
        public const int maxSubMeshSize = 100;

        /// <summary>
        /// When false, Update does nothing and the parameterless Generate returns at once, so
        /// queued mesh callbacks stay pending.
        /// </summary>
        [SerializeField] private bool IsEnable = true;
        
        [HideInInspector] public GameObject meshObject;
        public Texture2D heightmap;
        public Texture2D moistureMap;
        public Texture2D heightmapMask;
        public Texture2D portMask;
        public TerrainPart terrainPart;
        public MeshSettings meshSettings;
        public string layerName;
        public int resolution;
        public string uniqueName;
        public SurfaceCloneDataHouse surfaceScript;
        public bool hasWater;
        public Material waterMaterial;
        


        
        /// <summary>
        /// Set only by the float-grid overload of Generate. GetHeight returns this grid, and a
        /// later parameterless Generate can reuse it.
        /// </summary>
        private float[,] heights;
        private float[,] waters;
        private float[,] lakes;
        
        /// <summary>
        /// Indexed y * columnCount + x. A slot is filled as soon as its tile object exists, but its
        /// sharedMesh stays empty until the queued callback runs.
        /// </summary>
        public MeshFilter[] meshFilters;
        public MeshRenderer[] meshRenderers;

        /// <summary>
        /// One colour per sample in row-major order (index y * width + x). Red is height, green is
        /// water and blue is lake.
        /// </summary>
        private Color[] heightmapArray;
        /// <summary>
        /// When present, a mask channel at zero or below forces the matching height, water or lake
        /// value to zero.
        /// </summary>
        private Color[] heightmapMaskArray;
        private Texture cacheBaseColorMap;
        private Texture cacheSplatmap;
        private Texture2D cacheHeightMap;
        //Cache for the moisture map
        private Texture2D cacheMoistureMap;

        //Cache for the lake map
        private Texture2D cacheLakeMap;
        
        //Cache for the river map
        private Texture2D cacheRiverMap;

        /// <summary>
        /// Shared between thread-pool workers, which enqueue, and Update on the main thread, which
        /// dequeues. Every access locks on the queue itself.
        /// </summary>
        private readonly Queue<System.Action> mainThreadCallbackQueue = new Queue<System.Action>();
        /// <summary>
        /// Raised with the complete meshFilters array once all tiles have meshes.
        /// </summary>
        public TerrainEvent terrainGenerated = new TerrainEvent();
        
        
        //obtain the containing gameobject, must be outside of current chunk
        private GameObject islandLocationPoint;
        
        //mesh data location
        private float islandX;
        private float islandY;

        private void Awake()
        {
            
        }

        private void Update()
        {
            if (!IsEnable) return;
            
            // The callback is invoked outside the lock, so building a mesh does not block workers
            // that are trying to enqueue their own results.
            while (true)
            {
                // Dequeue runs under the same lock that workers take when enqueuing.
                System.Action callback;
                lock (mainThreadCallbackQueue)
                {
                    if (mainThreadCallbackQueue.Count == 0) break;
                    callback = mainThreadCallbackQueue.Dequeue();
                }
                callback.Invoke();
            }

            // Generation counts as finished only when every slot holds a filter with a mesh. An
            // empty array also satisfies All, so a zero-size map completes at once.
            if (meshFilters != null && meshFilters.All(m => m != null && m.sharedMesh != null))
            {
                terrainGenerated.Invoke(meshFilters);
                // Disabling stops these checks and prevents a second terrainGenerated; the core
                // Generate sets enabled back to true.
                enabled = false; 
            }
        }

        public void SetResolution(int resolution)
        {
            this.resolution = resolution;
        }
        
        /// <summary>
        /// These overloads start the coroutine and return immediately. Completion is signalled
        /// through terrainGenerated, not by the return.
        /// </summary>
        public void GenerateTerrain()
        {
            StartCoroutine(Generate());
        }
        
        public void GenerateTerrain(float[,] heights, float[,] waters, float[,] lakes)
        {
            StartCoroutine(Generate(heights, waters, lakes));
        }

        public void GenerateTerrain(Texture2D heightmap)
        {
            StartCoroutine(Generate(heightmap));
        }

        public void GenerateTerrain(Color[] colorMap)
        {
            StartCoroutine(Generate(colorMap));
        }

        /// <summary>
        /// Picks the input in this order: a heightmap texture, then stored float grids (all three
        /// needed), then a stored colour array. Only after the tiles exist is the heightmap pushed
        /// to their renderers and the data house, followed by the moisture map if one is set.
        /// </summary>
        public IEnumerator Generate()
        {
            if (!IsEnable) yield break;
            
            if (heightmap != null)
            {
                yield return Generate(heightmap, heightmapMask);
                SetHeightMap(heightmap);
            }
            else if (heights != null && waters != null && lakes != null)
            {
                yield return Generate(heights, waters, lakes);
            }
            else if (heightmapArray != null)
            {
                yield return Generate(heightmapArray);
            }
            if (moistureMap != null)
            {
                SetMoistureMap(moistureMap);
            }
        }

        /// <summary>
        /// The mask is converted to a pixel array here, so the sampling lambdas can read it by
        /// index without touching the texture.
        /// </summary>
        public IEnumerator Generate(Texture2D heightmap, Texture2D heightmapMask)
        {
            this.heightmapMask = heightmapMask;
            if (heightmapMask != null)
            {
                heightmapMaskArray = heightmapMask.GetPixels();
            }
            yield return Generate(heightmap);
        }
        
        /// <summary>
        /// GetPixels returns rows one after another, so the sample at (x, y) sits at index y *
        /// width + x.
        /// </summary>
        public IEnumerator Generate(Texture2D heightmap)
        {
            this.heightmap = heightmap;
            heightmapArray = heightmap.GetPixels();

            int width = heightmap.width;
            int height = heightmap.height;

            yield return Generate(width, height, 
                                  (x, y) => GetHeightFromTexture2D(y * width + x, true),
                                  (x, y) => GetWaterFromTexture2D(y * width + x, true),
                                  (x, y) => GetLakeFromTexture2D(y * width + x, true));
        }
        /// <summary>
        /// The array is read as a square grid of resolution by resolution, so resolution has to be
        /// set first and the array must hold at least resolution² colours.
        /// </summary>
        public IEnumerator Generate(Color[] colorMap)
        {
            heightmapArray = colorMap;
            yield return Generate(resolution, resolution,
                                  (x, y) => GetHeightFromTexture2D(y * resolution + x, true),
                                  (x, y) => GetWaterFromTexture2D(y * resolution + x, true),        
                                  (x, y) => GetLakeFromTexture2D(y * resolution + x, true));
        }

        /// <summary>
        /// Masking applies only when a mask array exists and covers index i; a sample beyond the
        /// mask's length is read unmasked. For example, a mask pixel with r = 0 yields height 0
        /// whatever the heightmap holds.
        /// </summary>
        private float GetHeightFromTexture2D(int i, bool mask)
        {
            if (mask && heightmapMaskArray != null && i < heightmapMaskArray.Length &&
                heightmapMaskArray[i].r <= 0)
            {
                return 0f;
            }

            return heightmapArray[i].r;
        }
        
        /// <summary>
        /// Same rule as the height lookup, but both the mask test and the value use the green
        /// channel.
        /// </summary>
        private float GetWaterFromTexture2D(int i, bool mask)
        {
            if (mask && heightmapMaskArray != null && i < heightmapMaskArray.Length &&
                heightmapMaskArray[i].g <= 0)
            {
                return 0f;
            }

            return heightmapArray[i].g;
        }

        /// <summary>
        /// Same rule again, using the blue channel.
        /// </summary>
        private float GetLakeFromTexture2D(int i, bool mask)
        {
            if (mask && heightmapMaskArray != null && i < heightmapMaskArray.Length &&
                heightmapMaskArray[i].b <= 0)
            {
                return 0f;
            }

            return heightmapArray[i].b;
        }

        /// <summary>
        /// Dimension 0 of the grid is x (width) and dimension 1 is y (height), which matches the
        /// [x, y] indexing in the lambdas.
        /// </summary>
        public IEnumerator Generate(float[,] heights, float[,] waters, float[,] lakes)
        {
            if (heights == null || waters == null)
            {
                yield break;
            }

            this.heights = heights;
            this.waters = waters;
            this.lakes = lakes;
            yield return Generate(heights.GetLength(0), heights.GetLength(1),
                                  (x, y) => heights[x, y],
                                  (x, y) => waters[x, y],
                                  (x, y) => lakes[x, y]);
        }
        
        /// <summary>
        /// Core coroutine that every input path ends in. It replaces the previous mesh object,
        /// resets the callback queue, and creates one tile per frame in row-major order.
        /// </summary>
        public IEnumerator Generate(int width, int height, 
                                    System.Func<int, int, float> getHeight, System.Func<int, int, float> getWater, System.Func<int, int, float> getLake)
        {
            if (meshObject != null)
            {
                // Destroy is deferred and only allowed in play mode; in edit mode DestroyImmediate
                // is needed.
                if (Application.isPlaying) Destroy(meshObject.gameObject);
                else DestroyImmediate(meshObject.gameObject);
            }

            lock (mainThreadCallbackQueue)
            {
                // Drops callbacks from an earlier run that have not yet been drained, so they do
                // not build meshes into the new run.
                mainThreadCallbackQueue.Clear();
            }

            // Re-enables Update, which a previous completion may have switched off, so the queue
            // is drained again.
            enabled = true;
            
            //obtain the containing gameobject, must be outside of current chunk
            islandLocationPoint = transform.parent.parent.gameObject;
            islandX = islandLocationPoint.transform.position.x;
            islandY = islandLocationPoint.transform.position.z;

            // The tuple formats as "(x, y)", so islands at different positions get different
            // object names.
            string name = $"Generated {terrainPart.ToString()} {(islandX, islandY)}";
            //pulls the mesh if it has already been created during the current runtime 
            if (meshObject == null && islandLocationPoint.transform.Find(name) != null)
            {
                meshObject = islandLocationPoint.transform.Find(name).gameObject;
            }
            else
            {
                //parent the mesh to the chunk so the chunk can be better managed
                meshObject = new GameObject();
                meshObject.isStatic = true;
                meshObject.name = name;
                meshObject.transform.SetParent(transform,false);
            }

            // For example, width 250 and height 120 give columnCount 3 and rowCount 2, so 6 tiles
            // and arrays of length 6.
            int rowCount = Mathf.CeilToInt(height / (float)maxSubMeshSize);
            int columnCount = Mathf.CeilToInt(width / (float)maxSubMeshSize);
            meshFilters = new MeshFilter[columnCount * rowCount];
            meshRenderers = new MeshRenderer[columnCount * rowCount];

            //cleanup the data house before updating with new instances
            if (surfaceScript != null)
            {
                if (surfaceScript.canopies != null && surfaceScript.canopies.Count > 0)
                {
                    surfaceScript.canopies.Clear();
                }

                if (surfaceScript.waters != null && surfaceScript.waters.Count > 0)
                {
                    surfaceScript.waters.Clear();
                }
            }
            
            // y runs over rowCount, which comes from height, and x over columnCount, which comes
            // from width.
            for (int y = 0; y < rowCount; y++)
            {
                for (int x = 0; x < columnCount; x++)
                {
                    //the callback hands back the mesh filter and renderer of the sub mesh
                    GenerateSubMesh(width, height, getHeight, getWater, getLake, rowCount, columnCount, x, y,
                                    (meshFilter, meshRenderer) =>
                                    {
                                        // onComplete runs synchronously inside GenerateSubMesh, so
                                        // x and y still hold this tile's values when the lambda
                                        // reads them.
                                        int index = y * columnCount + x;
                                        meshFilters[index] = meshFilter;
                                        meshRenderers[index] = meshRenderer;
                                    });
                    // Yields one frame per tile, which spreads the main-thread sampling across
                    // frames.
                    yield return null;
                }
            }
        }
        
        /// <summary>
        /// Builds one tile. It samples its area, marks the samples on shared edges as border,
        /// creates or reuses the tile object and material, and queues the mesh build on the thread
        /// pool. onComplete receives the filter and renderer before the mesh exists.
        /// </summary>
        private void GenerateSubMesh(int width, int height, System.Func<int, int, float> getHeight, System.Func<int, int, float> getWater, System.Func<int, int, float> getLake, int rowCount, int columnCount, int x, int y, System.Action<MeshFilter, MeshRenderer> onComplete)
        {
            // Every tile after the first starts one sample earlier and reaches up to two samples
            // past its 100. For width 250: tile 0 covers samples 0–101, tile 1 covers 99–201
            // (offset 99, size 103), and tile 2 covers 199–249 (size clipped to 51).
            int xOffset = maxSubMeshSize * x - (x > 0 ? 1 : 0);
            int yOffset = maxSubMeshSize * y - (y > 0 ? 1 : 0);
            int xSize = Mathf.Min(maxSubMeshSize + 2 + (x > 0 ? 1 : 0), width - xOffset);
            int ySize = Mathf.Min(maxSubMeshSize + 2 + (y > 0 ? 1 : 0), height - yOffset);

            // Local grids are indexed [i, j], with i along x and j along y, in tile-relative
            // coordinates.
            float[,] heights = new float[xSize, ySize];
            float[,] waters = new float[xSize, ySize];
            float[,] lakes = new float[xSize, ySize];
            int[,] indices = new int[xSize, ySize];

            int vertexIndex = 0;
            int borderVertexIndex = -1;

            // Sampling runs here on the main thread, so the worker only receives these finished
            // arrays.
            for (int j = 0; j < ySize; j++)
            {
                for (int i = 0; i < xSize; i++)
                {
                    // The samplers take map coordinates, so the tile offset is added to each local
                    // index.
                    heights[i, j] = getHeight(xOffset + i,yOffset + j);
                    waters[i, j] = getWater(xOffset + i, yOffset + j);
                    lakes[i, j] = getLake(xOffset + i, yOffset + j);
                
                    // Samples on an edge shared with a neighbour tile get descending negative
                    // indices from -1, which mark border vertices. All other samples get ascending
                    // mesh indices, starting at 0.
                    indices[i, j] = (x > 0 && i == 0) || (x < columnCount - 1 && i == xSize - 1) || (y > 0 && j == 0) || (y < rowCount - 1 && j == ySize - 1) ? borderVertexIndex-- : vertexIndex++;
                }
            }
            
            // The tile's share of the whole map, including its border samples. For width 250, tile
            // x = 1 gives xMin 99/250 = 0.396 and width 103/250 = 0.412.
            Rect uvRect = new Rect((float) xOffset / width, (float) yOffset / height, (float) xSize / width, (float) ySize / height);
            //the mesh name contains the island x and y offset to keep the meshes of different islands apart
            string nameOfMesh = $"{terrainPart.ToString()} Mesh ({x},{y}) ({islandX}, {islandY})" + " of " + uniqueName;
            
            //if the start of the game have already have this particular subMesh existed, pull the components
            MeshFilter meshFilter;
            MeshRenderer meshRenderer;
            GameObject subMeshObject;
            // An object already carrying this exact name under the island point is reused together
            // with its components instead of being duplicated.
            if (islandLocationPoint.transform.Find(nameOfMesh) != null)
            {
                subMeshObject = islandLocationPoint.transform.Find(nameOfMesh).gameObject;
                meshFilter = subMeshObject.GetComponent<MeshFilter>();
                meshRenderer = subMeshObject.GetComponent<MeshRenderer>();
            }
            else
            {
                subMeshObject = new GameObject(nameOfMesh);
                meshFilter = subMeshObject.AddComponent<MeshFilter>();
                meshRenderer = subMeshObject.AddComponent<MeshRenderer>();
            }
            // Each tile gets its own copy of the settings material, so per-tile textures do not
            // change the shared asset.
            meshRenderer.material = new Material(meshSettings.material);
            if (portMask != null)
            {
                meshRenderer.material.SetTexture("PortMaskTex",portMask);
            }

            //add island surface if it's top
            if (terrainPart.ToString() == "TopTerrain" && surfaceScript != null && hasWater)
            {
                IslandSurfaceClone islandSurfaceClone = subMeshObject.GetComponent<IslandSurfaceClone>();
                if (islandSurfaceClone == null)
                {
                    subMeshObject.AddComponent<IslandSurfaceClone>();
                    islandSurfaceClone = subMeshObject.GetComponent<IslandSurfaceClone>();
                }

                islandSurfaceClone.SpawnSurfaceClone(surfaceScript,waterMaterial);
            }
            // Textures cached by earlier setter calls are applied here, so tiles created after
            // those calls still receive them.
            if (cacheBaseColorMap != null)
            {
                SetTextureSingleByType(TextureType.BaseMap, meshRenderer);
            }
            if (cacheHeightMap != null)
            {
                SetTextureSingleByType(TextureType.HeightMap, meshRenderer);
            }
            //Textures into the shader
            if (cacheMoistureMap != null)
            {
                SetTextureSingleByType(TextureType.MoistureMap, meshRenderer);
            }
            if (cacheSplatmap != null)
            {
                SetTextureSingleByType(TextureType.SplatMap, meshRenderer);
            }
            //Sets the lake map into the shader
            if (cacheLakeMap != null)
            {
                SetTextureSingleByType(TextureType.LakeMap, meshRenderer);
            }
            //Sets the river map into the shader
            if (cacheRiverMap != null)
            {
                SetTextureSingleByType(TextureType.RiverMap, meshRenderer);
            }

            if (!string.IsNullOrEmpty(layerName))
            {
                // NameToLayer returns -1 for an unknown name, which Max turns into layer 0.
                subMeshObject.layer = Mathf.Max(LayerMask.NameToLayer(layerName), 0);
            }
            
            //A reference to this game object since the map generation is outside of this chunk
            if (meshObject != null)
            {
                subMeshObject.transform.SetParent(meshObject.transform, false);
                // Centres the whole map on the parent. For width 250, tile x = 1 sits at (99 −
                // 124.5) / meshSettings.resolution along x.
                subMeshObject.transform.localPosition = new Vector3((xOffset - (width - 1) * 0.5f) / meshSettings.resolution, 0f, (yOffset - (height - 1) * 0.5f) / meshSettings.resolution);
            }
            
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;

            // The vertex count is the number of non-border vertices; -borderVertexIndex - 1
            // recovers the count of negative-indexed vertices, e.g. -6 gives 5.
            MeshData meshData = new MeshData(heights, waters, lakes, terrainPart.ToString(), meshSettings, uvRect, indices, vertexIndex, -borderVertexIndex - 1, 1);
            // GenerateData runs on a pool thread. Its completion only enqueues work, because the
            // Mesh must be created and assigned through Unity's API on the main thread during
            // Update.
            ThreadPool.QueueUserWorkItem((obj) => 
                                             meshData.GenerateData(() =>
                                                                       {
                                                                           lock (mainThreadCallbackQueue)
                                                                           {
                                                                               mainThreadCallbackQueue.Enqueue(() =>
                                                                               {
                                                                                   // Guards against a tile object that was destroyed,
                                                                                   // for example by a new generation, before its
                                                                                   // callback ran.
                                                                                   if (meshFilter != null)
                                                                                   {
                                                                                       Mesh generatedMesh = meshData.GenerateMesh();
                                                                                       meshFilter.sharedMesh = generatedMesh;
                                                                                       //If mesh gives zero triangles, it's an empty mesh
                                                                                       if (generatedMesh.triangles.Count() == 0)
                                                                                       {
                                                                                           subMeshObject.SetActive(false);
                                                                                       }
                                                                                       else
                                                                                       {
                                                                                           //add surface cloning only if the mesh has triangles
                                                                                           if (terrainPart.ToString() == "TopTerrain")
                                                                                           {
                                                                                               IslandSurfaceClone islandSurfaceClone =
                                                                                                   subMeshObject.GetComponent<IslandSurfaceClone>();
                                                                                               if (islandSurfaceClone)
                                                                                               {
                                                                                                   // Play mode passes meshFilter.mesh, which Unity
                                                                                                   // hands out as a per-object instance; edit mode
                                                                                                   // passes sharedMesh.
                                                                                                   if (Application
                                                                                                           .isPlaying)
                                                                                                   {
                                                                                                       islandSurfaceClone
                                                                                                           .SurfaceCloneShape(
                                                                                                               meshFilter
                                                                                                                   .mesh);
                                                                                                   }
                                                                                                   else
                                                                                                   {
                                                                                                       islandSurfaceClone
                                                                                                           .SurfaceCloneShape(
                                                                                                               meshFilter
                                                                                                                   .sharedMesh);
                                                                                                   }
                                                                                               }
                                                                                           }
                                                                                       }
                                                                                   }
                                                                               });
                                                                           }
                                                                       }));

            // The slot is filled now, before the mesh exists; Update's completion check waits
            // until sharedMesh is set.
            onComplete?.Invoke(meshFilter, meshRenderer);
        }

        enum TextureType { BaseMap, HeightMap, MoistureMap, SplatMap, LakeMap, RiverMap}

        /// <summary>
        /// Caches the texture and pushes it to the existing renderers. meshRenderers is not checked
        /// for null here, so a generation must have allocated it first.
        /// </summary>
        public void SetTexture(Texture texture)
        {
            cacheBaseColorMap = texture;
            foreach (var meshRenderer in meshRenderers)
            {
                SetTextureSingleByType(TextureType.BaseMap, meshRenderer);
            }
        }

        /// <summary>
        /// Besides the renderers, the new heightmap is handed to the surface data house.
        /// </summary>
        public void SetHeightMap(Texture2D texture)
        {
            cacheHeightMap = texture;
            foreach (var meshRenderer in meshRenderers)
            {
                SetTextureSingleByType(TextureType.HeightMap, meshRenderer);
            }

            //update the data house when we have a new one
            if (surfaceScript != null)
            {
                surfaceScript.IslandMapSetup(texture);
            }
        }
        /// <summary>
        /// The null check lets this be called before any generation; the cached map is then applied
        /// when tiles are created.
        /// </summary>
        public void SetMoistureMap(Texture2D texture)
        {
            cacheMoistureMap = texture;
            if (meshRenderers != null)
            {
                foreach (var meshRenderer in meshRenderers)
                {
                    SetTextureSingleByType(TextureType.MoistureMap, meshRenderer);
                }
            }
        }

        /// <summary>
        /// Like SetTexture, this iterates meshRenderers without a null check.
        /// </summary>
        public void SetSplatmap(Texture texture)
        {
            cacheSplatmap = texture;
            foreach (var meshRenderer in meshRenderers)
            {
                SetTextureSingleByType(TextureType.SplatMap, meshRenderer);
            }
        }
        
        //Sets the lake map texture
        public void SetLakeMap(Texture2D texture)
        {
            cacheLakeMap = texture;
            if (meshRenderers != null)
            {
                foreach (var meshRenderer in meshRenderers)
                {
                    SetTextureSingleByType(TextureType.LakeMap, meshRenderer);
                }
            }
            
            //update the data house when we have a new one
            if (surfaceScript != null)
            {
                surfaceScript.LakeMapSetup(texture);
            }
        }

        //Sets the river map texture and calls the river map setup
        public void SetRiverMap(Texture2D texture)
        {
            cacheRiverMap = texture;
            if (meshRenderers != null)
            {
                foreach (var meshRenderer in meshRenderers)
                {
                    SetTextureSingleByType(TextureType.RiverMap, meshRenderer);
                }
            }

            //update the data house when we have a new one
            if (surfaceScript != null)
            {
                surfaceScript.RiverMapSetup(texture);
            }
        }

        /// <summary>
        /// Only forwards the value; no renderer or mesh state changes here.
        /// </summary>
        public void SetLakeHeight(float lakeHeight)
        {
            if (surfaceScript != null)
            {
                surfaceScript.LakeHeightSetup(lakeHeight);
            }
        }

        public float[,] GetHeight()
        {
            return heights;
        }

        /// <summary>
        /// Maps each type to its shader property and cached texture. Renderer slots that are still
        /// empty are skipped, as are textures with zero width or height.
        /// </summary>
        private void SetTextureSingleByType(TextureType type, MeshRenderer meshRenderer)
        {
            if (meshRenderer == null) return;

            
            Texture texture = new Texture2D(0,0);
            
            string nameOfMap = string.Empty;
            switch (type)
            {
                case TextureType.BaseMap:
                    nameOfMap = "_BaseColorMap";
                    texture = cacheBaseColorMap;
                    break;
                case TextureType.HeightMap:
                    nameOfMap = "_HeightMap";
                    texture = cacheHeightMap;
                    break;
                
                case TextureType.MoistureMap:
                    nameOfMap = "_MoistureMap";
                    texture = cacheMoistureMap;
                    break;
                case TextureType.SplatMap:
                    nameOfMap = "_Splatmap";
                    texture = cacheSplatmap;
                    break;
                
                case TextureType.LakeMap:
                    nameOfMap = "_LakeMap";
                    texture = cacheLakeMap;
                    break;
                
                case TextureType.RiverMap:
                    nameOfMap = "_RiverMap";
                    texture = cacheRiverMap;
                    break;
            }

            if (texture.width != 0 && texture.height != 0)
            {
                // Edit mode writes sharedMaterial, which avoids Unity creating material instances
                // outside play mode.
                if (Application.isPlaying)
                {
                    meshRenderer.material.SetTexture(nameOfMap, texture);
                }
                else
                {
                    meshRenderer.sharedMaterial.SetTexture(nameOfMap, texture);
                }
            }
        }
    }
}
