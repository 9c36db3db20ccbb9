/*
 * Holds a canopy layer's textures, mesh and shading settings and connects it to the scene through
 * SpawnTrigger. That call caches its own renderer, filter and transform and creates a fresh
 * property block. It then hands itself to the scene's CanopyCameraObject, which calls back
 * canopyCameraSetup with its camera. Finally it registers with the CloudStack singleton and caches
 * shader property IDs.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class Canopy : MonoBehaviour
{
    public int renderStat;
    // texture settings
    public Texture2D canopyIslandMap;
    public Texture2D canopyRiverMap;
    public Texture2D canopyLakeMap;
    public Texture2D canopyPortMap;
    public MeshRenderer canopyRenderer;
    public MeshFilter canopyFilter;
    MaterialPropertyBlock canopyPropBlock;
    public Material canopyMaterial;

    // canopy main settings
    public int layer;
    public int stackSize;
    public float canopyHeight;
    public float canopyScale;
    public Color lightColor;
    public float darkness;
    public float canopyDisplacement01;
    public float canopyDisplacement02;
    public float canopyDisplacement03;


    // variables needed for mesh, movement, and rendering
    public Mesh quadMesh;
    float layerOffset;
    Transform canopyTransform;
    Matrix4x4 matrix;



    float subtract;



    public Camera RenderCamera;

    CanopyCameraObject canopyMasterCam;
    CloudStack cloudStack;



    int IslandPropID;
    int RiverPropID;
    int LakePropID;
    int PortLocPropID;
    int PortColorPropID;
    int SubtractPropID;
    int DataStored;
    /// <summary>
    /// Must run before anything reads RenderCamera or the cached property IDs. It needs a
    /// CanopyCameraObject in the scene and a non-null CloudStack.CldStackInstance, or the calls
    /// below throw on null.
    /// </summary>
    public void SpawnTrigger()
    {
        canopyRenderer = gameObject.GetComponent<MeshRenderer>();
        canopyFilter = gameObject.GetComponent<MeshFilter>();
        canopyTransform = gameObject.transform;
        canopyPropBlock = new MaterialPropertyBlock();
        canopyMasterCam = GameObject.FindObjectOfType<CanopyCameraObject>();
        canopyMasterCam.CanopySignal(gameObject);
        CloudStack.CldStackInstance.CanopyCollection(gameObject.GetComponent<Canopy>());

        // Property IDs are looked up once here, so later shader calls can pass ints instead of
        // hashing strings each time.
        IslandPropID = Shader.PropertyToID("_IslandMap");
        RiverPropID = Shader.PropertyToID("_RiverMap");
        LakePropID = Shader.PropertyToID("_LakeMap");
        SubtractPropID = Shader.PropertyToID("_Subtract");
        PortLocPropID = Shader.PropertyToID("_PortLocation");
        DataStored = 1;
    }

    public void canopyCameraSetup(Camera canopyCamera)
    {
        RenderCamera = canopyCamera;
    }

    public void CanopyUpdate()
    {
    }

}
