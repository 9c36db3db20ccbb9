/*
 * Builds one terrain tile's mesh from a heights grid, dropping vertices by level of detail and
 * matching its edges to neighbouring tiles so the seams line up. A caller supplies heights through
 * SetHeight and textures through the Set* methods, then either sets reGenerate (checked in Update,
 * which also runs in the editor) or calls TerrainVisibilityChanged followed by GenerateTerrain.
 * GenerateMeshData picks which grid points become vertices, fetches the eight neighbours from
 * MapGeneratorManager and passes their border vertices into MeshData. The Generate coroutine
 * creates the child renderer on first use, reapplies cached textures and uploads the mesh.
 */
using System.Collections;
using UnityEngine;

namespace ProceduralGeneration
{
    [ExecuteInEditMode]
    public class GeoTerrainGenerator : MonoBehaviour
    {
        /// <summary>
        /// Inspector trigger: Update clears it and runs GenerateTerrain without force, so mesh data
        /// that already exists is reused.
        /// </summary>
        public bool reGenerate = false;
        public Texture2D heightmap;
        public Texture2D moistureMap;
        public Texture2D heightmapMask;
        public MeshSettings meshSettings;
        /// <summary>
        /// Grid coordinate of this tile, passed to MapGeneratorManager.GetNearby to look up
        /// neighbours.
        /// </summary>
        [HideInInspector]
        public Vector2Int location;
        public string layerName;

        /// <summary>
        /// Created on the first Generate; while it is null, meshFilter and meshRenderer do not
        /// exist yet.
        /// </summary>
        private GameObject meshObject;
        private float[,] heights;
        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;
        private MeshData meshData;
        
        /// <summary>
        /// Neighbour tiles indexed by BorderType and refreshed on every GenerateMeshData; a slot is
        /// null where no tile exists.
        /// </summary>
        private GeoTerrainGenerator[] nearbyTerrains = new GeoTerrainGenerator[0];
        
        /// <summary>
        /// Textures are kept here so they can be applied once the renderer exists, even if they
        /// were set before it was created.
        /// </summary>
        private Texture cacheBaseColorMap;
        private Texture cacheSplatmap;
        private Texture2D cacheHeightMap;
        private Texture2D cacheMoistureMap;
        
        /// <summary>
        /// -1 means no LOD has been assigned: neighbours ignore a tile at -1 when matching edges,
        /// and the increment calculation treats it as full detail (increment 1).
        /// </summary>
        private int currentLOD = -1;
        /// <summary>
        /// Makes the first TerrainVisibilityChanged after creation or Disable rebuild even when the
        /// LOD is unchanged; GenerateMesh clears it.
        /// </summary>
        private bool isFirstTime = true;

        /// <summary>
        /// Values are used directly as indices into the array from GetNearby, so this order must
        /// match that array's slot order.
        /// </summary>
        private enum BorderType
        {
            Top,
            Bottom,
            Right,
            Left,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        private enum TextureType
        {
            BaseMap,
            HeightMap,
            MoistureMap,
            SplatMap
        }

        private void Update()
        {
            if(reGenerate)
            {
                reGenerate = false;
                GenerateTerrain();
            }
        }

        /// <summary>
        /// Runs as a coroutine on this MonoBehaviour, so the object must be active; force rebuilds
        /// the mesh data even when some already exists.
        /// </summary>
        public void GenerateTerrain(bool force = false)
        {
            StartCoroutine(Generate(force));
        }

        public void GenerateMeshData()
        {
            if (heights == null)
            {
                Debug.LogWarning("No heights array.", this.gameObject);
                return;
            }

            GenerateMeshData(heights.GetLength(0), heights.GetLength(1));
        }
        
        private IEnumerator Generate(bool force)
        {
            if (heights == null)
            {
                Debug.LogWarning("No heights array.", this.gameObject);
                yield break;
            }

            // Width is the first dimension of heights and height is the second.
            yield return Generate(heights.GetLength(0), heights.GetLength(1), force);
        }
        
        private IEnumerator Generate(int width, int height, bool force)
        {
            // Without force, data from an earlier GenerateMeshData call (for example one made by
            // TerrainVisibilityChanged) is used as it is.
            if (force || meshData == null)
            {
                GenerateMeshData(width, height);
            }

            if (meshObject == null)
            {
                meshObject = new GameObject();
                meshObject.isStatic = true;
                meshObject.name = "Generated Terrains";
                meshObject.transform.SetParent(transform, false);
            
                GameObject meshChild = new GameObject();
                meshChild.name = "Mesh";
                meshFilter = meshChild.AddComponent<MeshFilter>();
                meshRenderer = meshChild.AddComponent<MeshRenderer>();
                // A copy of the settings material, so texture assignments made for this tile never
                // change the shared asset.
                meshRenderer.material = new Material(meshSettings.material);
                
                //set layer
                if (!string.IsNullOrEmpty(layerName))
                {
                    // NameToLayer returns -1 for an unknown name, and Max turns that into layer 0.
                    meshChild.layer = Mathf.Max(LayerMask.NameToLayer(layerName), 0);
                }

                meshChild.transform.SetParent(meshObject.transform, false);
                // Centres the grid on the parent: with width 257 and resolution 4, the x offset is
                // -256 * 0.5 / 4 = -32.
                meshChild.transform.localPosition = new Vector3(-(width - 1) * 0.5f / meshSettings.resolution, 0,
                    -(height - 1) * 0.5f / meshSettings.resolution);

                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }

            // Reapplies textures that were cached while no renderer existed.
            if (cacheBaseColorMap != null)
            {
                SetTextureSingleByType(TextureType.BaseMap, meshRenderer);
            }
            
            if (cacheHeightMap != null)
            {
                SetTextureSingleByType(TextureType.HeightMap, meshRenderer);
            }
            
            if (cacheMoistureMap != null)
            {
                SetTextureSingleByType(TextureType.MoistureMap, meshRenderer);
            }
            
            if (cacheSplatmap != null)
            {
                SetTextureSingleByType(TextureType.SplatMap, meshRenderer);
            }
            
            // Needs both meshData and meshFilter, which the steps above have ensured.
            GenerateMesh();
            
            yield return null;
        }

        private void GenerateMeshData(int width, int height)
        {
            // For each grid point, holds its vertex index, or int.MinValue when the point is
            // dropped.
            var meshVertices = new int[width, height];
            var actualVerticesCount = 0;
            var skipVerticesCount = -1; //-1 because of 0 index
            
            // An increment of 1 keeps every point; an increment of 4 keeps every fourth point
            // along each axis.
            var meshSimplificationIncrement = CalculateMeshSimplificationIncrement(width - 1, currentLOD);
            
            // get nearbyTerrains
            //0: top, 1: bottom, 2: right, 3: left, 4: topLeft, 5: topRight, 6: bottomLeft, 7: bottomRight
            nearbyTerrains = MapGeneratorManager.Inst.GetNearby(location);
            
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // True anywhere inside a band, as wide as the increment, along any of the four
                    // edges.
                    bool isRemovedVertex = ((y >= 0 && y < meshSimplificationIncrement)
                                                  || (y > height - 1 - meshSimplificationIncrement && y < height)
                                                  || (x >= 0 && x < meshSimplificationIncrement)
                                                  || (x > width - 1 - meshSimplificationIncrement && x < width));
                    
                    // True for points that are off the increment grid on either axis; those points
                    // are dropped.
                    var fromInBorderIncrement = (x % meshSimplificationIncrement != 0 || y % meshSimplificationIncrement != 0);
                    
                    // find nearby area with line of sight
                    if (isRemovedVertex && !fromInBorderIncrement)
                    {
                        // Corners count as Bottom when y is 0 and as Left when x is 0; every
                        // remaining case, including the top edge, uses Top.
                        var borderType = y == 0 ? BorderType.Bottom :
                                    x == 0 ? BorderType.Left :
                                    x == width - 1 ? BorderType.Right :
                                    y == height - 1 ? BorderType.Top : BorderType.Top;
                        if(nearbyTerrains[(int)borderType] != null)
                        {
                            var nearbyTerrain = nearbyTerrains[(int)borderType];
                            // Only a neighbour with an assigned, coarser LOD changes the rule:
                            // this edge then drops points that are off the neighbour's grid, so
                            // both sides share the same vertices. Example with width 129: own LOD
                            // 1 gives increment 2 and neighbour LOD 2 gives increment 4, so bottom
                            // point x=2 is kept normally but dropped here.
                            if(nearbyTerrain.GetCurrentLOD() != -1 && nearbyTerrain.GetCurrentLOD() > currentLOD)
                            {
                                // The neighbour's increment is computed from this tile's width,
                                // not from the neighbour's own width.
                                int nearbyTerrainMeshSimplificationIncrement = CalculateMeshSimplificationIncrement(width - 1, nearbyTerrain.GetCurrentLOD());            
                                fromInBorderIncrement = (x % nearbyTerrainMeshSimplificationIncrement != 0 || y % nearbyTerrainMeshSimplificationIncrement != 0);
                            }
                        }
                    }

                    // Kept points get consecutive indices in scan order, with y as the outer loop
                    // and x as the inner loop.
                    meshVertices[x, y] = fromInBorderIncrement ? int.MinValue : actualVerticesCount++;
                }
            }

            var uvRect = new Rect(0, 0, 1, 1);
            // meshData is assigned before the neighbours are queried. A neighbour that builds its
            // own data on demand and asks this tile for border data gets this instance instead of
            // re-entering this method.
            meshData = new MeshData(heights, null, null, "GeoTerrain", meshSettings, uvRect, meshVertices, actualVerticesCount, -skipVerticesCount - 1, meshSimplificationIncrement);

            // Missing neighbours leave their field null through the null-conditional calls.
            var nearbyVerticesBorderData = new VerticesBorderData
            {
                up = nearbyTerrains[(int)BorderType.Top]?.GetVerticesBorderData(),
                down = nearbyTerrains[(int)BorderType.Bottom]?.GetVerticesBorderData(),
                left = nearbyTerrains[(int)BorderType.Left]?.GetVerticesBorderData(),
                right = nearbyTerrains[(int)BorderType.Right]?.GetVerticesBorderData(),
                upLeft = nearbyTerrains[(int)BorderType.TopLeft]?.GetVerticesBorderData(),
                upRight = nearbyTerrains[(int)BorderType.TopRight]?.GetVerticesBorderData(),
                downLeft = nearbyTerrains[(int)BorderType.BottomLeft]?.GetVerticesBorderData(),
                downRight = nearbyTerrains[(int)BorderType.BottomRight]?.GetVerticesBorderData()
            };
            
            meshData.SetNeabyVertices(nearbyVerticesBorderData);
            // Called only after the neighbours' border vertices have been passed in.
            meshData.GenerateData();
        }

        private void GenerateMesh()
        {
            var mesh = meshData.GenerateMesh();
            meshFilter.sharedMesh = mesh;
            // Once this is cleared, a later TerrainVisibilityChanged with the same LOD does
            // nothing.
            isFirstTime = false;
        }

        /// <summary>
        /// Builds this tile's mesh data on demand when a neighbour asks for it first; heights must
        /// already be set.
        /// </summary>
        public Vector3?[,] GetVerticesBorderData()
        {
            if (meshData == null)
            {
                GenerateMeshData(heights.GetLength(0), heights.GetLength(1));
            }

            return meshData.verticesBorderData;
        }

        /// <summary>
        /// Each Set* method caches its texture and applies it at once only if the renderer exists;
        /// otherwise Generate applies it later.
        /// </summary>
        public void SetTexture(Texture texture)
        {
            cacheBaseColorMap = texture;
            if(meshRenderer == null) return;
            SetTextureSingleByType(TextureType.BaseMap, meshRenderer);
        }
        
        public void SetHeightMap(Texture2D texture)
        {
            cacheHeightMap = texture;
            if(meshRenderer == null) return;
            SetTextureSingleByType(TextureType.HeightMap, meshRenderer);
        }
        
        public void SetMoistureMap(Texture2D texture)
        {
            cacheMoistureMap = texture;
            if(meshRenderer == null) return;
            SetTextureSingleByType(TextureType.MoistureMap, meshRenderer);
        }
        
        public void SetSplatmap(Texture texture)
        {
            cacheSplatmap = texture;
            if(meshRenderer == null) return;
            SetTextureSingleByType(TextureType.SplatMap, meshRenderer);
        }

        /// <summary>
        /// Rebuilds the mesh data for the new LOD but does not upload a mesh. Returns false, doing
        /// nothing, when the LOD is unchanged and a mesh has already been built.
        /// </summary>
        public bool TerrainVisibilityChanged(int lod)
        {
            if (currentLOD == lod && !isFirstTime)
            {
                return false;
            }
            currentLOD = lod;
            GenerateMeshData();

            return true;
        }

        public void Disable()
        {
            // Resetting to -1 stops neighbours from matching their edges to this tile; meshData is
            // left as it is.
            currentLOD = -1;
            heights = null;
            isFirstTime = true;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Has each neighbour rebuild its data so its edges follow this tile's current LOD. Uses
        /// the neighbour list from this tile's last GenerateMeshData.
        /// </summary>
        public void NoticeNeabyToGenerateMeshData()
        {
            foreach (var neabyTerrain in nearbyTerrains)
            {
                if (neabyTerrain != null)
                {
                    neabyTerrain.GenerateMeshData();
                }
            }
        }

        /// <summary>
        /// Starts one neighbour's GenerateTerrain per frame and also yields for empty slots; force
        /// is false, so neighbours reuse their existing mesh data.
        /// </summary>
        public IEnumerator NoticeNeabyToGenerateMeshTerrain()
        {
            foreach (var neabyTerrain in nearbyTerrains)
            {
                if (neabyTerrain != null)
                {
                    neabyTerrain.GenerateTerrain();
                }

                yield return null;
            }
        }

        #region Setter and Getter

        public float[,] GetHeight()
        {
            return heights;
        }

        public void SetHeight(float[,] newHeights)
        {
            this.heights = newHeights;
        }

        public int GetCurrentLOD()
        {
            return currentLOD;
        }

        public void SetLOD(int lod)
        {
            this.currentLOD = lod;
        }

        private void SetTextureSingleByType(TextureType type, MeshRenderer meshRenderer)
        {
            if(meshRenderer == null)
            {
                return;
            }

            // A 0×0 placeholder that every enum case replaces with the matching cached field.
            Texture cacheTexture = new Texture2D(0, 0);
            string propertyName = string.Empty;
            switch (type)
            {
                case TextureType.BaseMap:
                    propertyName = "_BaseColorMap";
                    cacheTexture = cacheBaseColorMap;
                    break;
                case TextureType.HeightMap:
                    propertyName = "_HeightMap";
                    cacheTexture = cacheHeightMap;
                    break;
                case TextureType.MoistureMap:
                    propertyName = "_MoistureMap";
                    cacheTexture = cacheMoistureMap;
                    break;
                case TextureType.SplatMap:
                    propertyName = "_Splatmap";
                    cacheTexture = cacheSplatmap;
                    break;
            }

            if (cacheTexture.width == 0 || cacheTexture.height == 0)
            {
                return; // early exit if the texture is empty
            }

            // In play mode .material gives this renderer its own instance; in the editor
            // sharedMaterial is used, which is already the per-tile copy made when the renderer
            // was created.
            if (Application.isPlaying)
            {
                meshRenderer.material.SetTexture(propertyName, cacheTexture);    
            }
            else
            {
                meshRenderer.sharedMaterial.SetTexture(propertyName, cacheTexture);
            }
            
        }
        #endregion
        
        /// <summary>
        /// Starts at levelOfDetail * 2 (or 1 for an LOD of 0 or below) and lowers the LOD until the
        /// increment divides length, ending at increment 1 at worst. Example: length 128 with LOD 3
        /// tries 6, which fails, then 4, which divides 128.
        /// </summary>
        private int CalculateMeshSimplificationIncrement(int length, int levelOfDetail)
        {
            var meshSimplificationIncrement = 0;

            do
            {
                meshSimplificationIncrement = levelOfDetail <= 0 ? 1 : levelOfDetail * 2;
                levelOfDetail--; //for lod cant be 0
            }
            while (length % meshSimplificationIncrement != 0);

            return meshSimplificationIncrement;
        }
    }
}
