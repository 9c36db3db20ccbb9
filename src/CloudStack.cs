/*
 * Keeps one persistent cloud controller that draws a stack of close-up cloud quads above a
 * transition transform while a transition is active. Awake makes the first instance the static
 * instance and destroys the game objects of later ones. Start gives the close-up material to the
 * transition renderer and subscribes to the time-of-day lighting callback, which only stores the
 * hour. CloudUpdate is public and does nothing unless isTransition is true and a transition
 * renderer is set. Otherwise each call writes transition blend values and issues immediate draws
 * for one frame, so it must be called every frame the clouds should show.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CloudStack : MonoBehaviour
{
    public static CloudStack _cldstkinstance;

    public static CloudStack CldStackInstance
    {
        get
        {
            return _cldstkinstance;
        }
    }

    public int stackSize;

    public float cloudHeight;
    public AnimationCurve cloudLayerFade;
    public AnimationCurve cloudLayerMultiplier;
    public Mesh quadMesh;
    public Material cloudCloseUpMaterialSource;

    Material cloudCloseUpMaterial;

    float layerOffset;

    [HideInInspector]
    public List<Canopy> canopies = new List<Canopy>();

    [HideInInspector]
    public List<SurfaceCloneDataHouse> dataHouse = new List<SurfaceCloneDataHouse>();

    public Transform cameraHeightOffset;
    float cameratotalXUVOffset;
    float cameratotalYUVOffset;
    public int layer;
    public Camera cloudCamera;
    MaterialPropertyBlock cloudPropBlock;
    public MeshRenderer transitionCloudRenderer;
    public Transform transitionCloudTransform;
    Matrix4x4 matrix;
    Vector3 startPosition;

    public AnimationCurve DarknessCurve;
    public AnimationCurve BrightnessCurve;
    public AnimationCurve RimlightCurve;
    public Gradient LightColor;
    public float RimlightOffset;
    [Range(0, 24)]
    public float timeOfDay;
    float CurveTime;

    public bool isTransition;
    public float TransitionTransparency;
    public float TransitionAdd;

    MaterialPropertyBlock fogPropBlock;
    public Renderer FakeFogRenderer;
    public Gradient FogColor;
    public Gradient HaloColor;
    public float HaloTransparency;
    float HaloFadeVelocity;
    public Renderer BattleHorizontalFogRenderer;
    public Gradient BattleHorizontalFogColor;

    [Header("Directional Light")]
    public Light DirectionalLight;
    public AnimationCurve LightIntensity;
    public AnimationCurve LightTemperature;
    public AnimationCurve DirectionalLightX;
    public AnimationCurve DirectionalLightY;
    public AnimationCurve ShadowStrength;

    [Header("Environment Lighting")]
    public Gradient EnvironmentSkyColor;
    public Gradient EnvironmentEquatorColor;
    public Gradient EnvironmentGroundColor;

    void Awake()
    {
        // A later instance destroys its own game object, but it still creates the property blocks
        // below because Destroy takes effect only after the current update.
        if (_cldstkinstance != null && _cldstkinstance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            if (_cldstkinstance == null)
            {
                _cldstkinstance = this;
                DontDestroyOnLoad(this.gameObject);
            }
        }

        cloudPropBlock = new MaterialPropertyBlock();
        fogPropBlock = new MaterialPropertyBlock();
    }

    // Start is called before the first frame update
    void Start()
    {
        // The source material is assigned rather than a new one, so the drawn quads and the
        // transition renderer are given the same material.
        cloudCloseUpMaterial = cloudCloseUpMaterialSource;

        if (transitionCloudRenderer != null)
        {
            transitionCloudRenderer.material = cloudCloseUpMaterial;
        }

        // TimeOfDay.Inst must already exist when Start runs, and nothing here detaches the
        // handler.
        TimeOfDay.Inst.OnUpdateLightingCallback += TimeOfDayCallback;
    }

    public void CanopyCollection(Canopy canopyObject)
    {
        // There is no duplicate check, so registering the same canopy or data house twice stores
        // it twice.
        canopies.Add(canopyObject);
    }

    public void DatahouseCollection(SurfaceCloneDataHouse dataHouseObject)
    {
        dataHouse.Add(dataHouseObject);
    }

    void TimeOfDayCallback(float time)
    {
        timeOfDay = time;
    }

    public void CloudUpdate()
    {
        if (isTransition)
        {
            if (transitionCloudRenderer != null)
            {
                // With cloudHeight 6 and stackSize 3 this gives 1, and quads are spaced a third of
                // it apart; with stackSize 0 the loop draws nothing.
                layerOffset = cloudHeight / (stackSize * 2f);

                transitionCloudRenderer.GetPropertyBlock(cloudPropBlock);
                cloudPropBlock.SetFloat("_AddTransition", TransitionAdd);
                cloudPropBlock.SetFloat("_MultiplyTransition", TransitionTransparency);

                startPosition = transitionCloudTransform.position;
                // The renderer receives the block before the per-layer floats are written, so it
                // gets only the two transition values on top of what it already held.
                transitionCloudRenderer.SetPropertyBlock(cloudPropBlock);
                
                // Three quads per stack step: stackSize 3 draws 9 quads at 0, 1/3 … 8/3 above the
                // start, and samples the curves at a/6, from 0 to about 1.33, so curve values past
                // time 1 shape the top third.
                for (int a = 0; a < stackSize * 3; a++)
                {
                    cloudPropBlock.SetFloat("_Subtract",
                        cloudLayerFade.Evaluate(Mathf.Ceil(a) / Mathf.Ceil(stackSize * 2)));
                    cloudPropBlock.SetFloat("_layerMultiplier",
                        cloudLayerMultiplier.Evaluate(Mathf.Ceil(a) / Mathf.Ceil(stackSize * 2)));

                    // Position comes from the transition transform, while rotation and scale come
                    // from this object's own transform.
                    matrix = Matrix4x4.TRS(startPosition + (Vector3.up * (layerOffset / 3) * a), this.transform.rotation, transform.localScale);

                    // Drawn only for cloudCamera, on the configured layer, with the block holding
                    // this layer's fade and multiplier.
                    Graphics.DrawMesh(quadMesh, matrix, cloudCloseUpMaterial, layer, cloudCamera, 0, cloudPropBlock);
                }
            }
        }
    }

    public void CloudCameraOffset(float xUVOffset, float yUVOffset)
    {

    }
}
