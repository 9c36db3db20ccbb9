/*
 * Keeps a grid of square terrain tiles alive around the player's view, using a JSON geometry file
 * read once from StreamingAssets in Init. UpdateMap projects the screen onto a flat ground plane
 * to find the visible cells. It creates a pooled tile object for each new cell whose clipped
 * geometry is not empty, and it drops cells that have left the view. It then starts
 * ProcessTerrainGrids as a Thread Ninja coroutine. That coroutine switches between a background
 * thread and the Unity main thread to build each new tile's heightmap, carve water areas, stitch
 * edges to neighbours and pick a mesh detail level. Tiles are keyed by an int hash of their grid
 * index, and UpdateMap returns early while that task runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CielaSpike;
using Newtonsoft.Json;
using ProceduralGeneration;
using ProceduralGeneration.ShapeFilters;
using ProceduralGeneration.Noises;
using Unity.Mathematics;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Serializable so an array of these can be edited in the Inspector; each entry pairs a distance
/// threshold with the lod value CalculateTerrainLOD returns for it.
/// </summary>
[System.Serializable]
public struct LODInfo
{
    [Range(0, 4)]
    public int lod;
    public float visibleDstThreshold;
  
    /// <summary>
    /// Squared threshold, e.g. 300 gives 90000; CalculateTerrainLOD compares against the plain
    /// visibleDstThreshold instead.
    /// </summary>
    public float sqrVisibleDstThreshold
    {
        get
        {
            return visibleDstThreshold * visibleDstThreshold;
        }
    }
}
public class MapGeneratorManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake overwrites it.
    /// </summary>
    private static MapGeneratorManager inst;
    
    /// <summary>
    /// Every tile object ever created; entries are only added, and GetTerrainPool hands out the
    /// ones whose GameObject is inactive.
    /// </summary>
    private List<GeoTerrainGenerator> terrainPool = new List<GeoTerrainGenerator>();
    private List<int> gridDeleting = new List<int>();
    /// <summary>
    /// Keys of the cells found visible in the latest UpdateMap pass; RemoveMapGridOutSideArea
    /// removes any tile key missing here.
    /// </summary>
    private Dictionary<int, Vector2Int> currentScreenGrid = new Dictionary<int, Vector2Int>();
    /// <summary>
    /// AdjustToNeighborsGrid walks the neighbours in this order, so the right neighbour's corner
    /// value overwrites the up neighbour's, and left overwrites down.
    /// </summary>
    private Vector2Int[] directionVector =
    {
        Vector2Int.up,
        Vector2Int.right,
        Vector2Int.down,
        Vector2Int.left,
    };
    
    private Transform playerTransform;
    public int worldGridSize;
    public int groundHeight;
    public int resolution;
    public float updateInterval;
    public MapGenerator heigthMapGenerator;
    public LODInfo[] detailLevels;
    public int terrainBaseHeight;
    public float terrainMaxHeight;
    public MeshSettings meshSettings;
    public bool isDrawGizmo;
    
    public int waterPolygonSmoothingWindowSize;
    [Range(0.01f, 4f)]
    public float waterPolygonSmoothingSlope;
    [Range(0, 5)]
    public float waterPolygonEdgeRnd;
    
    private string geoJsonText;
    /// <summary>
    /// Scale of one heightmap cell, worldGridSize / resolution, e.g. 1000 / 100 = 10.
    /// </summary>
    private float gridSize;

    /// <summary>
    /// A null value is kept for a cell that was checked and had no geometry, so ContainsKey stops
    /// it from being checked again while it stays in view.
    /// </summary>
    private Dictionary<int, GeoTerrainGenerator> terrains;
    /// <summary>
    /// Gets entries only when isDrawGizmo is set, keyed like terrains.
    /// </summary>
    private Dictionary<int, VectorGeometries> vectorGeometries;
    private PlayerAirship playerAirship;
    private VectorGeometries worldGeometries;
    
    private Camera currentCamera;
    /// <summary>
    /// Z distance from the camera to the ground seen at the bottom screen edge, rounded up; set by
    /// EasyCameraParameterCalculate.
    /// </summary>
    private int cameraX;
    /// <summary>
    /// Z depth of ground between the bottom and top screen edges.
    /// </summary>
    private int terrainDistance;
    
    /// <summary>
    /// Last camera height and field of view; a change in either reruns the screen raycasts.
    /// </summary>
    private float lastCamY;
    private float lastCamFov;
    private bool isTestScene;
    private int removedCount;

    /// <summary>
    /// Thread Ninja task of the running ProcessTerrainGrids pass.
    /// </summary>
    private Task task;
    /// <summary>
    /// Per-tile intermediates carried across thread switches in ProcessTerrainGrids; they hold only
    /// the tile being built at the time.
    /// </summary>
    private Texture2D cacheHeightMap2D;
    private float[,] cacheHeightMap;
    private VectorGeometries cacheGeometries;
    private WaterGenerator cacheWaterGenerator;

    /// <summary>
    /// Start cell of the last full pass, compared to skip repeat work.
    /// </summary>
    private Vector2Int lastStartGridIndex;
    /// <summary>
    /// Horizontal plane at y = -groundHeight that screen rays are cast against.
    /// </summary>
    private Plane terrainHeightPlane;
    public static MapGeneratorManager Inst
    {
        get => inst;
        set => inst = value;
    }

    private void Awake()
    {
        Inst = this;
    }

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        // Without PlayerManager the ship is found by object name, and the map is refreshed on a
        // timer below.
        if (PlayerManager.Inst != null)
        {
            playerTransform = PlayerManager.Inst.Airship.GetPlayerShip().transform;
        }
        else
        {
            playerTransform = GameObject.Find("PlayerShip").transform;
            // testing in worldGenTest scene, 현재 scene 에 PlayerManager 가 없기 때문에 티 안남.
            currentCamera = Camera.main;
            isTestScene = true;
        }

        heigthMapGenerator.resolution = resolution + 1;
        heigthMapGenerator.resolution = resolution + 1;

        // The heightmap generator gets resolution + 1 samples across resolution cells.
        gridSize = worldGridSize / (float)resolution;


        terrains = new Dictionary<int, GeoTerrainGenerator>();
        vectorGeometries = new Dictionary<int, VectorGeometries>();
        // Plane through (0, -groundHeight, 0) facing up; CreateTerrainGenerator lowers tiles to
        // the same height.
        terrainHeightPlane.SetNormalAndPosition(Vector3.up, Vector3.down * groundHeight);
        if (isDrawGizmo)
        {
            gameObject.AddComponent<GizmoGenerator>();
        }
        
        // load geoJson from local
        string filePath = Application.streamingAssetsPath + "/TerrainData/VeridianRingCoastline.json";
        // If the file is missing, geoJsonText stays null and is still passed to VectorGeometries.
        if (File.Exists(filePath))
        {
            StreamReader sr = File.OpenText(filePath);
            if (sr != null)
            {
                string InputString = sr.ReadToEnd();
                sr.Close();
                geoJsonText = InputString;
            }
        }

        // load world geoJson
        worldGeometries = new VectorGeometries(geoJsonText, int.MaxValue, new Coord(0, 0));


        // The test scene polls UpdateMap every updateInterval seconds after a 0.5 s delay;
        // otherwise this file calls it only once, here.
        if (isTestScene)
        {
            InvokeRepeating(nameof(UpdateMap), 0.5f, updateInterval);
        }
        else
        {
            UpdateMap();
        }
    }

    /// <summary>
    /// Casts rays from the bottom-centre and top-centre of the screen onto the ground plane, and a
    /// ray that misses leaves its z at 0. Example: a bottom hit at z 120, a top hit at z 900 and
    /// the camera at z 20 give terrainDistance 780 and cameraX 100.
    /// </summary>
    private void EasyCameraParameterCalculate()
    {
        float backTerrainZ = 0;
        float frontTerrainZ = 0;
        Vector3 screenPos = new Vector3(Screen.width / 2, 0);
        Ray ray =CameraManager.Inst.GetRay(screenPos);
        if (terrainHeightPlane.Raycast(ray, out var intersectionDistance))
        {
            backTerrainZ = ray.GetPoint(intersectionDistance).z;
        }

        screenPos.y = Screen.height;
        ray = CameraManager.Inst.GetRay(screenPos);
        if (terrainHeightPlane.Raycast(ray, out intersectionDistance))
        {
            frontTerrainZ = ray.GetPoint(intersectionDistance).z;
        }
        
        terrainDistance = (int)Mathf.Abs(frontTerrainZ - backTerrainZ);
        cameraX = Mathf.CeilToInt(backTerrainZ - currentCamera.transform.position.z);
    }

    /// <summary>
    /// Measures the x span between the left and right screen edges
    /// at the screen height of worldPos.
    /// </summary>
    private int GetFrustumWidth(Vector3 worldPos)
    {
        //현재 camy 부터 하단 카메라 기준 ift..
        float leftEdgeX = 0;
        float rightEdgeX = 0;
        //middle
        Vector3 screenPos = new Vector3(0, CameraManager.Inst.GetWorldToScreenPoint(worldPos).y);
        Ray ray = CameraManager.Inst.GetRay(screenPos);
        // If a ray misses the plane, that edge stays at 0 and the width is measured from x 0.
        if (terrainHeightPlane.Raycast(ray, out var intersectionDistance))
        {
            leftEdgeX = ray.GetPoint(intersectionDistance).x;
        }

        screenPos.x = Screen.width;
        ray = CameraManager.Inst.GetRay(screenPos);
        if (terrainHeightPlane.Raycast(ray, out intersectionDistance))
        {
            rightEdgeX = ray.GetPoint(intersectionDistance).x;
        }
        return (int)Mathf.Abs(rightEdgeX - leftEdgeX);
    }
    

 
    /// <summary>
    /// Marks the grid tiles the camera sees, from the nearest terrain row in front of the player to
    /// the far edge of the view, creates the tiles not made yet, drops those gone out of view, then
    /// builds the new tiles' heightmaps and meshes. A pass still running is left to finish, and
    /// nothing is redone while the camera and the first row stay the same.
    /// </summary>
    public void UpdateMap()
    {
        // ProcessTerrainGrids enumerates terrains across thread switches, so the dictionary must
        // not change while the task runs; this early return keeps that.
        if (task != null && task.State == TaskState.Running)
        {
            return;
        }

        // CreateTerrainGenerator reads currentCamera, so it must be set before the grid loop.
        if (currentCamera == null)
        {
            currentCamera = Camera.main;
        }

        Vector3 camPos = currentCamera.transform.position;
        // Exact float comparison, and horizontal camera moves do not count. On the first call
        // lastCamFov is 0, so a camera with a positive field of view counts as changed and the
        // raycasts run.
        bool cameraChanged = camPos.y != lastCamY || currentCamera.fieldOfView != lastCamFov;
        if (cameraChanged)
        {
            EasyCameraParameterCalculate();
            lastCamY = camPos.y;
            lastCamFov = currentCamera.fieldOfView;
        }

        // Point on the ground plane at the nearest visible row, in line with the player's x.
        Vector3 nearPos = new Vector3(playerTransform.position.x, -groundHeight, camPos.z + cameraX);
        Vector2Int startGridIndex = GetGridIndex(nearPos);
        // The terrains.Count check lets the first pass run even when the start cell equals the
        // default (0, 0).
        if (!cameraChanged && startGridIndex == lastStartGridIndex && terrains.Count > 0)
        {
            return;
        }
        lastStartGridIndex = startGridIndex;

        // Integer division: terrainDistance 780 and worldGridSize 100 give rows 8, and the loop
        // covers z 0 to 8, which is nine rows. halfColumns uses the ground width at the far edge,
        // e.g. 1500 / 100 / 2 + 1 = 8, so x runs from -8 to 8.
        int rows = terrainDistance / worldGridSize + 1;
        int halfColumns = GetFrustumWidth(nearPos + Vector3.forward * terrainDistance) / worldGridSize / 2 + 1;

        currentScreenGrid.Clear();
        for (int z = 0; z <= rows; z++)
        {
            for (int x = -halfColumns; x <= halfColumns; x++)
            {
                Vector2Int location = new Vector2Int(startGridIndex.x + x, startGridIndex.y + z);
                // The cell centre is converted from world coordinates to a scene position, then
                // put on the ground plane so the visibility test uses the tiles' height.
                Vector3 gridPos = WorldOriginManager.GetScenePosFromWorldCoordsPrecise(new WorldCoords(new Vector3(worldGridSize * location.x, 0, worldGridSize * location.y)));
                gridPos.y = -groundHeight;
                // A skipped cell is not added to currentScreenGrid, so an existing tile there is
                // removed below.
                if (!IsGridOnCameraVisible(gridPos))
                {
                    continue;
                }

                int hashKey = GenerateVector2Hash(location);
                currentScreenGrid[hashKey] = location;
                if (!terrains.ContainsKey(hashKey))
                {
                    // A tile with no coastline in it stays null, and the later passes skip it.
                    terrains.Add(hashKey, CreateTerrainGenerator(location));
                }
            }
        }

        // Removal happens before the task starts, so the pass never builds tiles that have just
        // left the view.
        RemoveMapGridOutSideArea();
        // The stored Task is checked at the top of this method and cancelled on quit.
        this.StartCoroutineAsync(ProcessTerrainGrids(), out task);
    }

    /// <summary>
    /// The tile whose centre is nearest a scene position; tile (x, y) is centred on world
    /// position (worldGridSize * x, worldGridSize * y).
    /// </summary>
    private Vector2Int GetGridIndex(Vector3 scenePos)
    {
        Vector3 worldPos = WorldOriginManager.GetWorldPosFromWorldCoords(WorldOriginManager.GetWorldCoordsFromScenePos(scenePos));
        // Mathf.RoundToInt rounds halves to even: with worldGridSize 100, x 149 gives 1, 150 gives
        // 2 and 250 gives 2.
        return new Vector2Int(Mathf.RoundToInt(worldPos.x / worldGridSize), Mathf.RoundToInt(worldPos.z / worldGridSize));
    }

    private IEnumerator ProcessTerrainGrids()
    {
        // Thread Ninja starts the coroutine on a background thread, so this jump moves to the main
        // thread before the loop reads terrain objects.
        yield return Ninja.JumpToUnity;
            
        foreach (var terrainKV in terrains)
        {
            if (terrainKV.Value == null) continue;
            GeoTerrainGenerator terrain = terrainKV.Value;
                // Only tiles without heights are built, so a tile is built once while it keeps its
                // data.
                if (terrain.GetHeight() == null)
                {
                    Vector2Int location = terrain.location;
                    // 그리드 위치에 대한 offset 값 설정.
                    Vector2 offset = new Vector2(resolution * location.x, resolution * location.y);

                    // The noise offset lives in the shared heightmap generator, so it must be set
                    // for this tile before GetGenerateMap runs, and tiles must be built one at a
                    // time. Example: resolution 64 and location (2, -1) give an offset of (128,
                    // -64), which is stored as (-128, 64).
                    foreach (ShapeFilterLayer shapeFilterLayer in heigthMapGenerator.shapeSettings.shapeFilterLayers)
                    {
                        ((NoiseSettings) shapeFilterLayer.shapeFilterSettings).offset = -offset;
                    }
                    
                    //   자연 그리드 값을 토대로 지형 높이 계산
                    
                    Coord worldCoord = new Coord(worldGridSize * location.x, worldGridSize * location.y);
                    // Integer division runs before the cast: worldGridSize 1000 and resolution 100
                    // give 1000 / 101 = 9.
                    int vectorResolution = (int)math.round((float)(worldGridSize / (resolution + 1)));
                    // Same geometry call as in CreateTerrainGenerator, with half the tile size and
                    // the tile's world position.
                    cacheGeometries = new VectorGeometries(worldGeometries.GetGeometryCollections(), worldGridSize / 2, worldCoord,  vectorResolution);
                    
                    cacheWaterGenerator = new WaterGenerator(this, worldGridSize + vectorResolution,
                        worldGridSize + vectorResolution, resolution + 1, cacheGeometries.GetTransformedBbox(),
                        worldCoord, waterPolygonSmoothingWindowSize, waterPolygonSmoothingSlope, waterPolygonEdgeRnd);
                    
                    // The steps alternate: noise sampling and edge stitching run in the
                    // background, while water carving and texture work run on the main thread.
                    yield return Ninja.JumpBack; // 다시 background
                    
                    cacheHeightMap = heigthMapGenerator.GetGenerateMap();
                    
                    
                    yield return Ninja.JumpToUnity;
                    
                    cacheHeightMap = cacheWaterGenerator.MakeHeightmapForWaterAreas(cacheHeightMap, cacheGeometries);
                    
                    
                    yield return Ninja.JumpBack;
                    
                    // Neighbours finished earlier in this loop already have heights, so later
                    // tiles take their edges from earlier ones.
                    AdjustToNeighborsGrid(location, ref cacheHeightMap);
                    
                    
                    yield return Ninja.JumpToUnity;
                    
                    // The same texture is assigned as both the heightmap and the moisture map.
                    cacheHeightMap2D = ShapeFilterUtility.MapToTexture2D(cacheHeightMap);
                    
                    terrain.heightmap = cacheHeightMap2D;
                    terrain.SetHeight(cacheHeightMap);
                    terrain.SetHeightMap(cacheHeightMap2D);
                    terrain.SetMoistureMap(cacheHeightMap2D);
                }
        
        } // 완성된 그리드들 순회
            
        // 그리드에대한 데이터가 제대로 생성되었으면 이후 비동기 처리 해제.
        Vector3 camPos = currentCamera.transform.position;
        foreach (var terrainKV in terrains)
        {
            if (terrainKV.Value == null)continue;
            GeoTerrainGenerator terrain = terrainKV.Value;
                
                yield return Ninja.JumpToUnity;
                // Transform positions are read on the main thread, and the visibility check then
                // runs in the background.
                int lc = CalculateTerrainLOD(camPos, terrain.transform.position);
                yield return Ninja.JumpBack;

                // When TerrainVisibilityChanged returns true for the new LOD, neighbours are
                // notified in the background, the mesh is built on the main thread, and the
                // neighbours' coroutine is awaited before the next tile.
                if(terrain.TerrainVisibilityChanged(lc))
                {
                    terrain.NoticeNeabyToGenerateMeshData();
                    yield return Ninja.JumpToUnity;
                     terrain.GenerateTerrain(false);
                     yield return StartCoroutine(terrain.NoticeNeabyToGenerateMeshTerrain());
                }
                  
                    
        }
    }
    private void OnApplicationQuit()
    {
        if (task != null)
        {
            task.Cancel();
        }
    }

    /// <summary>
    /// The distance is plain, not squared. The last entry is never tested, so lod
    /// is at most Length - 1; an empty detailLevels throws.
    /// </summary>
    private int CalculateTerrainLOD(Vector3 camPos, Vector3 terrainPos)
    {
 
        var distance = Vector3.Distance(camPos, terrainPos);
        int lod = 0;
        // Example: thresholds 200, 400, 800 and a distance of 500 give index 2 after i = 0 and i =
        // 1; a distance of 1000 also gives 2. The returned value is that entry's lod field, not
        // the index.
        for (int i = 0; i < detailLevels.Length - 1; i++)
        {
            if (distance > detailLevels[i].visibleDstThreshold)
            { 
                lod = i + 1;
            }
        }
        return detailLevels[lod].lod;
    }
    
    private void RemoveMapGridOutSideArea()
    {
        gridDeleting.Clear();
        foreach (var terrainKV in terrains)
        {
            if (!currentScreenGrid.ContainsKey(terrainKV.Key))
            {
                // Null entries are only removed; real tiles are disabled first.
                if (terrainKV.Value != null)
                {
                    terrainKV.Value.Disable();
                }

                gridDeleting.Add(terrainKV.Key);
            }
        }
        //collection was modified; enumeration operation may not execute. 해결책
        foreach ( int key in gridDeleting)
        {
            removedCount++;
            terrains.Remove(key);            
            if (isDrawGizmo)
            {
                // vectorGeometries gets entries only when isDrawGizmo is set, so removal follows
                // the same flag.
                vectorGeometries.Remove(key);
            }
        }

        // The count carries across calls: 30 removals and then 25 more reach 55, which triggers
        // the unload and resets the count to 0.
        if (removedCount > 50)
        {
            Resources.UnloadUnusedAssets();
            removedCount = 0;
        }
    }

    private bool IsPosOnCameraVisible(Vector3 gridPos)
    {
        return CameraManager.Inst.IsWorldPointInsideCameraView(gridPos ,0);
    }

    private bool IsGridOnCameraVisible(Vector3 gridPos)
    {
        // Flat box one tile wide and deep, centred on the cell, with zero height.
        Bounds bound = new Bounds(gridPos,new Vector3(worldGridSize,0,worldGridSize));
        return CameraManager.Inst.IsBoundsInsideCameraView(bound, 200);
    }
     
    /// <summary>
    /// 지형 스포너 사이즈 업데이트
    /// </summary>
    private GeoTerrainGenerator CreateTerrainGenerator(Vector2Int location)
    {
        Vector3Int worldGridPos = new Vector3Int(worldGridSize * location.x, 0, worldGridSize * location.y);
        Coord worldCoord = new Coord(worldGridPos.x, worldGridPos.z);

        int vectorResolution = (int)math.round((float)(worldGridSize / (resolution + 1)));
        VectorGeometries geometries = new VectorGeometries(worldGeometries.GetGeometryCollections(), worldGridSize / 2, worldCoord, vectorResolution);
 
         // Returns null as soon as any clipped collection has neither line strings nor polygons,
         // so a tile is made only if every collection has one of them; with no collections at all,
         // a tile is made.
         foreach (var GeometryCollectionKv in geometries.GetGeometryCollections())
         {
             if (GeometryCollectionKv.Value.GetLineStrings().Count == 0 && GeometryCollectionKv.Value.GetPolygons().Count == 0)
             {
                 return null;
             }
         }
            
            // A pooled object may still carry another cell's state; its name, location, scale,
            // position, mesh settings and LOD are set below.
            GeoTerrainGenerator geoTerrainGenerator = GetTerrainPool();
            
            geoTerrainGenerator.name = "Grid X:" + location.x + "Y:" + location.y;
            geoTerrainGenerator.location = location;
            geoTerrainGenerator.transform.localScale = Vector3.one * gridSize;
            WorldCoords worldCoords = new WorldCoords(worldGridPos);
            geoTerrainGenerator.transform.localPosition =
                WorldOriginManager.GetScenePosFromWorldCoordsPrecise(worldCoords);
            // Lowered onto the ground plane used for the raycasts.
            geoTerrainGenerator.transform.localPosition -= Vector3.up * groundHeight;
            geoTerrainGenerator.meshSettings = meshSettings;
            // Needs currentCamera, which UpdateMap sets before calling this.
            geoTerrainGenerator.SetLOD(CalculateTerrainLOD(currentCamera.transform.position, geoTerrainGenerator.transform.position));
        
            if (isDrawGizmo)
            {
                //(Re)create vector geometries to match world origin
                vectorGeometries.Add(GenerateVector2Hash(location), geometries);
            }
            return geoTerrainGenerator;
    }
    
    /// <summary>
    /// Overwrites this map's border with the touching border of each edge neighbour that already
    /// has heights, and skips absent, null or unbuilt neighbours. The first index runs along grid x
    /// and the second along grid y. The up neighbour's column 0 becomes this map's last column, and
    /// the right neighbour's row 0 becomes its last row; down and left mirror that.
    /// </summary>
    private void AdjustToNeighborsGrid(Vector2Int location, ref float[,] height)
    { 
        int hashKey;
        float[,] neighborHeight;
        foreach (var grid in directionVector)
        {
              hashKey = GenerateVector2Hash(new Vector2Int(location.x+grid.x, location.y+grid.y));
              if (terrains.ContainsKey(hashKey) && terrains[hashKey]!=null)
              {
                  neighborHeight = terrains[hashKey].GetHeight();
                  if (neighborHeight != null)
                  {
                      var heightRow = height.GetLength(0);
                      var heightCol = height.GetLength(1);
                      if (grid == Vector2Int.up)
                      {
                          for (int i = 0; i < heightRow; i++)
                          {
                              height[i,heightCol-1] = neighborHeight[i, 0];
                          }
                      }
                      if (grid == Vector2Int.right)
                      {
                          for (int i = 0; i < heightCol; i++)
                          {
                              height[heightRow-1,i ] = neighborHeight[0, i];
                          }
                      }
                          
                      if (grid == Vector2Int.down)
                      {
                          for (int i = 0; i < heightRow; i++)
                          {
                              height[i,0 ] = neighborHeight[i, heightCol-1];
                          }
                      }
                      if (grid == Vector2Int.left)
                      {
                          for (int i = 0; i < heightCol; i++)
                          {
                              height[0,i] = neighborHeight[heightRow-1, i];
                          }
                      }

                  }
              }
        }
        
    }
    
    public int GetOffset()
    {
        // Tile size in world units.
        return worldGridSize;
    }

    public  float GetTerrainBaseHeight()
    {
        return terrainBaseHeight;
    }

    public float GetWaterHeight()
    {
        return 0;
    }

    public  float GetTerrainMaxHeight()
    {
        return terrainMaxHeight;
    }

    public Dictionary<int, VectorGeometries> GetGeometries()
    {
        return vectorGeometries;
    }

    public GeoTerrainGenerator GetGenerator(Vector2Int pos)
    {
        // Returns null both for cells not in terrains and for empty cells stored as null.
        int hashKey = GenerateVector2Hash(pos);
        if (terrains.ContainsKey(hashKey))
        {
            return terrains[hashKey];
        }

        return null;
    }
    /// <summary>
    /// 주변 그리드 반환
    /// </summary>
    public GeoTerrainGenerator[] GetNearby(Vector2Int gridIndex)
    {
        // The order is up, down, right, left, then up-left, up-right, down-left, down-right, and
        // slots with no tile are null.
        GeoTerrainGenerator[] nearby = new GeoTerrainGenerator[8];
        Vector2Int[] indices =
        {
            gridIndex + Vector2Int.up,
            gridIndex + Vector2Int.down,
            gridIndex + Vector2Int.right,
            gridIndex + Vector2Int.left,

            gridIndex + Vector2Int.up + Vector2Int.left,
            gridIndex + Vector2Int.up + Vector2Int.right,
            gridIndex + Vector2Int.down + Vector2Int.left,
            gridIndex + Vector2Int.down + Vector2Int.right
        };

        int current = 0;
        foreach (var idx in indices)
        {
            nearby[current] = GetGenerator(idx);
            current++;
        }

        return nearby;
    }

    /// <summary>
    /// 지형 그리드 오브젝트풀링
    /// </summary>
    private  GeoTerrainGenerator GetTerrainPool()
    {
        // Takes the first inactive pooled tile and activates it; a new one is made and added only
        // when none is inactive.
        foreach (var pool in terrainPool)
        {
            if (!pool.gameObject.activeInHierarchy)
            {
                pool.gameObject.SetActive(true);
                return pool;
            }
        }

        GeoTerrainGenerator geoTerrainGenerator = new GameObject().AddComponent<GeoTerrainGenerator>();
        geoTerrainGenerator.gameObject.AddComponent<MoveAbleObject>();
        geoTerrainGenerator.layerName =  LayerMask.LayerToName(this.gameObject.layer);
        geoTerrainGenerator.transform.parent = this.transform;
        terrainPool.Add(geoTerrainGenerator);
        return geoTerrainGenerator;
    }

    private int GenerateVector2Hash(Vector2Int vector2)
    {
        // unchecked lets the constant cast and the multiplications wrap instead of failing;
        // int.GetHashCode returns the value itself, so x and then y are XORed into a running
        // product.
        unchecked
        {
            int hash = (int)2166136261;
            hash = (hash * 16777619) ^ vector2.x.GetHashCode();
            hash = (hash * 16777619) ^ vector2.y.GetHashCode();
            return hash;
        }
    }
}
