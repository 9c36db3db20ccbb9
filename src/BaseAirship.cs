/*
 * Base component for an airship that owns its rigidbody, a trigger box sized from the mesh bounds,
 * and a grid of deck cells that sizes its physics and colliders. Awake measures the mesh bounds
 * and caches the center of mass. InitShipGrid then loads the grid for the frame id, takes one
 * passed in, or builds an empty one from the bounds, and creates the master collider. Later
 * methods such as CreateColliderBlock, CreateShieldColliderCapsule, GetShipBoundarySize and
 * CalculateInertiaTensor read that collider. Part and shield colliders go into a child container
 * created on first use, and deck sizes and cell counts are cached in fields.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract partial class BaseAirship : MonoBehaviour
{
    /// <summary>
    /// Tensor and rotation set by CreateMasterCollide or CalculateInertiaTensor, then applied again
    /// by OnEnable and ResetRigidbody.
    /// </summary>
    private Vector3 cacheInertiaTensor;
    private Vector3 defaultCenterOfMass;
    [Header("Setup")]
    [SerializeField] private string prefabId;
    [SerializeField] private Transform shipModel;
    [SerializeField] private Transform shipOffsetRig;
    public AirshipAINavData navData { get; protected set; }
    [Header("Dont Touch")]
    [SerializeField] private float fixedInertiaTensor;
    
    private int frameId;
    private string shipName;
    private float scaleFactor;

    private Transform[] shipCornerPoints;
    private Bounds bounds;
    private Rigidbody shipRigidbody;
    private BoxCollider masterCollider;
    private Collider shipBodyCollider;
    private GameObject colliderContainer;

    
    /// <summary>
    /// Computed on first use and kept once nonzero; nothing here clears them.
    /// </summary>
    private int deckWidth;
    private int deckLength;
    /// <summary>
    /// Count of nonzero cells. Both deck getters zero it and refill it only while their own value
    /// is uncached, so GetGridCount counts again whenever it finds zero.
    /// </summary>
    private int allGridCount;
    private Quaternion cacheIntertiaTensorRotation;

    public float ScaleFactor => scaleFactor;
    protected ShipGridData shipGrid;
    
    protected Transform cacheTransform;

    public string PrefabId
    {
        get => prefabId;
        set => prefabId = value;
    }

    public Transform ShipModel
    {
        get => shipModel;
        set => shipModel = value;
    }

    public Transform ShipOffsetRig
    {
        get => shipOffsetRig;
        set => shipOffsetRig = value;
    }

    public int FrameId
    {
        get => frameId;
        set => frameId = value;
    }
    
    public BoxCollider MasterCollider => masterCollider;
    public Collider BodyCollider => shipBodyCollider;
    public Rigidbody ShipRigidbody => shipRigidbody;
    public string ShipName
    {
        get => shipName;
        set => shipName = value;
    }

    public Transform[] ShipCornerPoints
    {
        get => shipCornerPoints;
        set => shipCornerPoints = value;
    }
    
    public virtual void Awake()
    {
        // CalculateInertiaTensor multiplies and then divides by this, so it cancels apart from
        // float rounding.
        scaleFactor = 1000f;
        if (shipRigidbody == null)
        {
            shipRigidbody = transform.GetComponent<Rigidbody>();
        }

        shipBodyCollider = transform.GetComponent<Collider>();
        // Mesh bounds are made relative to the ship's position and their center is flattened to
        // height 0, so the master collider sits level with the transform.
        bounds = ModelHelper.RecursiveMeshBB(gameObject);
        bounds.center -= transform.position;
        bounds.center = new Vector3(bounds.center.x, 0, bounds.center.z);
        // shipOffsetRig must be assigned; its local position becomes the center of mass restored
        // by ResetRigidbody.
        defaultCenterOfMass = shipOffsetRig.localPosition;

        cacheTransform = transform;
    }


    /// <summary>
    /// Skipped on the first enable, because the master collider only exists after InitShipGrid.
    /// Later enables restore the cached tensor and clear motion.
    /// </summary>
    private void OnEnable()
    {
        if(masterCollider != null)
        {
            shipRigidbody.inertiaTensor = cacheInertiaTensor;
            shipRigidbody.inertiaTensorRotation = cacheIntertiaTensorRotation;
            ResetRigidbody();
        }
    }

    /// <summary>
    /// A passed grid wins. Otherwise the stored grid for frameId is loaded, and an empty one sized
    /// from the bounds is used if none is found. Awake must already have run, because the collider
    /// uses its bounds.
    /// </summary>
    public void InitShipGrid(int frameId,ShipGridData shipGridData = null)
    {
        this.frameId = frameId;
        
        if (shipGridData == null)
        {
            LoadShipGrid();
            if (shipGrid == null)
            {
                GenerateShipGrid();
            }
        }
        else
        {
            shipGrid = shipGridData;
        }
        
        CreateMasterCollide();
    }


    
    /// <summary>
    /// Same grid selection as InitShipGrid, but no master collider is built.
    /// </summary>
    public void InitOnlyShipGrid(int frameId,ShipGridData shipGridData = null)
    {
        this.frameId = frameId;
        
        if (shipGridData == null)
        {
            LoadShipGrid();
            if (shipGrid == null)
            {
                GenerateShipGrid();
                return;
            }
        }
        else
        {
            shipGrid = shipGridData;
        }
    }

    /// <summary>
    /// Only the first call does anything. It builds a trigger box from the bounds, fixes the
    /// tensor, and adds four corner markers at height 0. Order: 0 is min x and min z, 1 is max x
    /// and min z, 2 is min x and max z, 3 is max x and max z. The markers are placed in world space
    /// before being parented.
    /// </summary>
    public void CreateMasterCollide()
    {

        if (masterCollider == null)
        {
            masterCollider = gameObject.AddComponent<BoxCollider>();
            masterCollider.center = bounds.center;
            masterCollider.size = bounds.size;

            if(fixedInertiaTensor > 0)
            {
                cacheInertiaTensor = new Vector3(1, fixedInertiaTensor, 1);
                cacheIntertiaTensorRotation = Quaternion.identity;
            }
            else
            {
                shipRigidbody.ResetInertiaTensor();
                cacheInertiaTensor = shipRigidbody.inertiaTensor;
                // The X and Z components are forced to 1, so only the Y value comes from the
                // collider shape.
                cacheInertiaTensor.x = 1;
                cacheInertiaTensor.z = 1;
                cacheIntertiaTensorRotation = shipRigidbody.inertiaTensorRotation;
            }
            
            masterCollider.isTrigger = true;
            shipRigidbody.centerOfMass = defaultCenterOfMass;
            shipRigidbody.inertiaTensor = cacheInertiaTensor;
            shipRigidbody.inertiaTensorRotation = cacheIntertiaTensorRotation;
            
            GameObject cornerPointContainter = new GameObject()
            {
                name = "CornerPointContainter"
            };
            cornerPointContainter.transform.parent = transform;
            shipCornerPoints = new Transform[4];
            GameObject minLeft = new GameObject("minLeft");
            minLeft.transform.position = new Vector3(masterCollider.bounds.min.x,0,masterCollider.bounds.min.z); 
            minLeft.transform.parent = cornerPointContainter.transform;
            shipCornerPoints[0] = minLeft.transform;
            GameObject minRight = new GameObject("minRight");
            minRight.transform.position = new Vector3(masterCollider.bounds.max.x,0,masterCollider.bounds.min.z);
            minRight.transform.parent = cornerPointContainter.transform;
            shipCornerPoints[1] = minRight.transform;
            GameObject maxLeft = new GameObject("maxLeft");
            maxLeft.transform.position = new Vector3(masterCollider.bounds.min.x,0,masterCollider.bounds.max.z);
            maxLeft.transform.parent = cornerPointContainter.transform;
            shipCornerPoints[2] = maxLeft.transform;
            GameObject maxRight = new GameObject("MaxRight");
            maxRight.transform.position = new Vector3(masterCollider.bounds.max.x,0,masterCollider.bounds.max.z);
            maxRight.transform.parent = cornerPointContainter.transform;
            shipCornerPoints[3] = maxRight.transform;
        }
    }

    // Creates the inactive container that holds the ship's colliders, with its kinematic body and
    // its link to the navigation data.
    void CreateColliderContainer()
    {
        // The container starts inactive, so its colliders have no effect until something activates
        // it.
        colliderContainer = new GameObject() {name = "ColliderContainer"};
        colliderContainer.transform.parent = transform;
        colliderContainer.transform.localPosition = Vector3.zero;
        colliderContainer.gameObject.SetActive(false);
        
        Rigidbody rb = colliderContainer.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        rb.constraints = RigidbodyConstraints.FreezePositionY 
                   | RigidbodyConstraints.FreezeRotationX 
                   | RigidbodyConstraints.FreezeRotationZ;
        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        var airshipColliderContainer =  colliderContainer.AddComponent<AirshipColliderContainer>();
        airshipColliderContainer.SetAirship(this);

        
        if(navData)
            navData.SetColliderContainer(airshipColliderContainer);
    }

    /// <summary>
    /// Each grid cell spans 2 units, and the origin (-width, 0, -length) puts cell 0 at the near
    /// corner of the grid centered on the ship. For Bow with x=1, y=2, sizeX=2, sizeY=3: center is
    /// (-W+4, 0, -L+7) and size is (4, height, 6). Any other orientation value leaves both sizes
    /// zero.
    /// </summary>
    public BoxCollider CreateColliderBlock(int x, int y, int sizeX, int sizeY, OrientationTypes orientation)
    {

        if (colliderContainer == null)
        {
            CreateColliderContainer();
        }




        Vector3 size = masterCollider.size;

        Vector3 mainColliderPos = new Vector3(-GetShipWidth(), 0, -GetShipLength());
        BoxCollider container = colliderContainer.AddComponent<BoxCollider>();

        int tempSizeX = 0;
        int tempSizeY = 0;
        
        switch (orientation)
        {
            case OrientationTypes.Bow:
                tempSizeX = sizeX;
                tempSizeY = sizeY;    
                break;
            // Sizes swap, and the anchor row moves back so the block ends on the given row. For
            // Stern with x=3, y=4, sizeX=2, sizeY=1, the start becomes x=2, y=4.
            case OrientationTypes.Starboard:
                tempSizeX = sizeY;
                tempSizeY = sizeX;
                y -= (sizeX-1);
                break;
            case OrientationTypes.Stern:
                tempSizeX = sizeX;
                tempSizeY = sizeY;
                x -= (sizeX - 1);
                y -= (sizeY - 1);
                break;
            case OrientationTypes.Port:
                tempSizeX = sizeY;
                tempSizeY = sizeX;
                x -= (sizeY - 1);
                break;
        }

        var resultX = 2 * x + tempSizeX;
        var resultY = 2 * y + tempSizeY;
        container.center = mainColliderPos + new Vector3(resultX,0,resultY);
        container.size = new Vector3(2 * tempSizeX, size.y,2 *tempSizeY);

        return container;
    }

    /// <summary>
    /// The capsule lies along the longer horizontal side of the master collider. For a size of x=10
    /// and z=30 it runs along Z with radius 9 and height 34.
    /// </summary>
    public CapsuleCollider CreateShieldColliderCapsule()
    {

        if (colliderContainer == null)
        {
            CreateColliderContainer();
        }


        CapsuleCollider container = colliderContainer.AddComponent<CapsuleCollider>();
        container.center = new Vector3(masterCollider.center.x,0, masterCollider.center.z);
        if (masterCollider.size.z > masterCollider.size.x)
        {
            container.direction = 2;
            container.radius = (masterCollider.size.x/2) + 4;
            container.height = masterCollider.size.z + 4;
        }
        else
        {
            container.direction = 0;
            container.radius = (masterCollider.size.z/2) + 4;
            container.height = masterCollider.size.x    + 4;
        }


        return container;
    }

    /// <summary>
    /// Throws until a collider block or capsule has created the container.
    /// </summary>
    public int GetColliderLayer()
    {
        return  colliderContainer.layer;
    }

    public void SetColliderLayer(int layer)
    {
        colliderContainer.layer = layer;
    }

    public void DestroyCollider(Collider collider)
    {
        Destroy(collider);
    }

    private void LoadShipGrid()
    {
        shipGrid = ShipGridData.LoadShipGridData(frameId);
    }

    /// <summary>
    /// Uses one cell per 2 units, rounded up, so a bounds width of 9 gives 5 cells. Every cell is
    /// zero, so the deck getters fall back to the full grid size.
    /// </summary>
    private void GenerateShipGrid()
    {
        shipGrid = new ShipGridData();
        int width = Mathf.CeilToInt(bounds.size.x / 2);
        int length = Mathf.CeilToInt(bounds.size.z / 2);

        shipGrid.PartGrid = new int[width][];
        for (int i = 0; i < shipGrid.PartGrid.Length; i++)
        {
            shipGrid.PartGrid[i] = new int[length];
        }
    }

    /// <summary>
    /// The grid is indexed PartGrid[x][y]: the outer length is the width and the first column's
    /// length is the length. An empty outer array throws.
    /// </summary>
    public int GetShipLength()
    {
        if (shipGrid == null || shipGrid.PartGrid == null)
        {
            return 0;
        }

        return shipGrid.PartGrid[0].Length;
    }

    /// <summary>
    /// Largest number of nonzero cells in any single column. Gaps are not counted, so a column of
    /// [0,3,0,5] gives 2. Unlike the width getter, it has no null check on the grid.
    /// </summary>
    public int GetShipDeckLength()
    {
        allGridCount = 0;

        if (deckLength == 0)
        {
            var grid = new int[shipGrid.PartGrid[0].Length];
            var gridNoneZero = new int[0];
            for (int i = 0; i < shipGrid.PartGrid.Length; i++)
            {
                gridNoneZero = Array.FindAll(shipGrid.PartGrid[i], (typ => typ > 0));
                allGridCount += gridNoneZero.Length;
                if (deckLength < gridNoneZero.Length)
                {
                    deckLength = gridNoneZero.Length;
                }
            }
        }

        if (deckLength == 0)
        {
            return GetShipLength();
        }

        return deckLength;
    }

    public int GetShipWidth()
    {
        if (shipGrid == null || shipGrid.PartGrid == null)
        {
            return 0;
        }

        return shipGrid.PartGrid.Length;
    }

    /// <summary>
    /// For each row, copies that row's cells across all columns and counts the nonzero ones; every
    /// column must be at least as long as the first.
    /// </summary>
    public int GetShipDeckWidth()
    {
        allGridCount = 0;
        if (deckWidth == 0)
        {
            if (shipGrid == null || shipGrid.PartGrid == null)
            {
                return deckWidth;
            }
            var grid = new int[shipGrid.PartGrid.Length];
            var gridNoneZero = new int[0];
            int i = 0;
            for (int j = 0; j < shipGrid.PartGrid[0].Length; j++)
            {
                for (int k = 0; k < shipGrid.PartGrid.Length; k++)
                {
                    grid[k] = shipGrid.PartGrid[k][j];
                }
                gridNoneZero = Array.FindAll(grid, (typ => typ > 0));
                allGridCount += gridNoneZero.Length;
                if (deckWidth < gridNoneZero.Length)
                {
                    deckWidth = gridNoneZero.Length;
                }

                i ++;
            }  
        }

        if (deckWidth == 0)
        {
            return GetShipWidth();
        }

        return deckWidth;
    }

    /// <summary>
    /// Counts the empty rows at the high-y end. With length 6 and highest occupied row 3 it returns
    /// 2. A grid with no nonzero cell also returns 0.
    /// </summary>
    public int GetNoneGridFromTop()
    {
        for (int y = 0; y < shipGrid.PartGrid[0].Length; y++)
        {
            for (int x = shipGrid.PartGrid.Length - 1; x >= 0; x--)
            {
                if (shipGrid.PartGrid[x][shipGrid.PartGrid[0].Length - y - 1] > 0)
                {
                    return y;
                }
            }
        }
        
        return 0;
    }
    /// <summary>
    /// Index of the lowest row that holds a nonzero cell, or 0 if there is none.
    /// </summary>
    public int GetNoneGridFromBottom()
    {
        for (int y = 0; y < shipGrid.PartGrid[0].Length; y++)
        {
            for (int x = 0; x < shipGrid.PartGrid.Length; x++)
            {
                if (shipGrid.PartGrid[x][y] > 0)
                {
                    return y;
                }
            }
        }
        
        return 0;
    }

    public int GetGridCount()
    {
        if (allGridCount == 0)
        {
            var grid = new int[shipGrid.PartGrid[0].Length];
            var gridNoneZero = new int[0];
            for (int i = 0; i < shipGrid.PartGrid.Length; i++)
            {
                gridNoneZero = Array.FindAll(shipGrid.PartGrid[i], (typ => typ > 0));
                allGridCount += gridNoneZero.Length;
            }
        }

      
        return allGridCount;
    }


    public CollisionGridTypes GetCollisionGridTypeByPos(int x, int y)
    {
        return shipGrid.GetCollisionGrid(x,y);
    }




    public GridTypes GetPartGridTypeByPos(int x, int y)
    {
        return shipGrid.GetPartGrid(x, y);
    }

    
    
    public Vector3 Position()
    {
        return cacheTransform.position;
    }
    
    /// <summary>
    /// Only X and Z move; the current height is kept.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        pos.y = cacheTransform.position.y; //Set keep height
        cacheTransform.position = pos;
    }
    
    public Quaternion Rotation()
    {
        return cacheTransform.rotation;
    }

    
    public Vector3 GetShipBoundarySize()
    {
        return masterCollider.size;
    }

    /// <summary>
    /// With resetVelocity false, linear velocity is kept but spin is still cleared.
    /// </summary>
    public void ResetRigidbody(bool resetVelocity = true)
    {
        if (resetVelocity)
        {
            shipRigidbody.velocity = Vector3.zero;
        }

        shipRigidbody.angularVelocity = Vector3.zero;
        shipRigidbody.centerOfMass = defaultCenterOfMass;
        shipRigidbody.inertiaTensor = cacheInertiaTensor;
        shipRigidbody.inertiaTensorRotation = cacheIntertiaTensorRotation;
    }
    
    /// <summary>
    /// Solid-box formula, mass/12 times the sum of the squares of two extents. Extents are deck
    /// width and length doubled from cells to units, plus the master collider height doubled. Mass
    /// 12, width 5, length 10 and height 4 give (164, 500, 464). Mass is set even when the tensor
    /// is fixed.
    /// </summary>
    public void CalculateInertiaTensor(float mass)
    {
        shipRigidbody.mass = mass;

        if(fixedInertiaTensor > 0)
        {
            return;
        }

        cacheInertiaTensor = new Vector3(0.083333336f * ((float)mass * ScaleFactor) * (Mathf.Pow(masterCollider.size.y * 2, 2) + Mathf.Pow(GetShipDeckWidth() * 2, 2)) / ScaleFactor,
            0.083333336f * ((float)mass * ScaleFactor) * (Mathf.Pow(GetShipDeckLength() * 2, 2) + Mathf.Pow(GetShipDeckWidth() * 2, 2)) / ScaleFactor,
            0.083333336f * ((float)mass * ScaleFactor) * (Mathf.Pow(GetShipDeckLength() * 2, 2) + Mathf.Pow(masterCollider.size.y * 2, 2)) / ScaleFactor);


        cacheIntertiaTensorRotation = Quaternion.identity;


        shipRigidbody.inertiaTensor = cacheInertiaTensor;
        shipRigidbody.inertiaTensorRotation = cacheIntertiaTensorRotation;
    }
    
    
    /// <summary>
    /// Needs an existing grid object, because only its PartGrid is replaced.
    /// </summary>
    public void SetShipGrid(int[][] _shipGrid)
    {
        shipGrid.PartGrid = _shipGrid;
    }

    public ShipGridData GetShipGrid()
    {
        return shipGrid;
    }

    protected virtual void OnDestroy()
    {
        
    }
}
