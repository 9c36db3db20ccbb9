/*
 * Gathers an island's maps, lighting and scale values in one component and pushes them each frame
 * into the material property blocks of registered water renderers. Other components feed it
 * through the setup methods and by adding renderers to its lists. Start seeds Unity's global
 * random generator, draws three displacements and registers the component with the CloudStack
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurfaceCloneDataHouse : MonoBehaviour
{
    public List<Texture2D> portLocation = new List<Texture2D>();
    public List<Texture2D> portColor = new List<Texture2D>();
    public List<Canopy> canopies = new List<Canopy>();
    public List<Renderer> waters = new List<Renderer>();
    public List<Renderer> vines = new List<Renderer>();
    public Texture2D storedIslandMap;
    public Texture2D storedRiverMap;
    public Texture2D storedLakeMap;
    public Texture2D portLocationMap;
    public float timeOfDay;
    public Color lightColor;
    public float darkness;
    public float islandScale;
    public float lakeHeight;
    private MaterialPropertyBlock waterPropBlock;
    private MaterialPropertyBlock vinePropBlock;
    private int surfaceCloneRender;

    public ProceduralGeneration.FoliageGenerator SeedSource;
    public int Seed;
    public bool isManuallySeeded;
    private float displacement01;
    private float displacement02;
    private float displacement03;

    void Awake()
    {
        // The blocks are created in Awake so they exist before the first Update.
        waterPropBlock = new MaterialPropertyBlock();
        vinePropBlock = new MaterialPropertyBlock();
    }

    void Start()
    {
        // Seed priority is the manual Seed, then the generator's seed, then a fixed 64. This
        // reseeds the global generator that other scripts also draw from.
        if (isManuallySeeded)
        {
            Random.InitState(Seed);
        }
        else if(SeedSource != null)
        {
            Random.InitState(SeedSource.Seed);
        }
        else
        {
            Random.InitState(64);
        }

        displacement01 = Random.Range(-10.0f, 10.0f);
        displacement02 = Random.Range(-10.0f, 10.0f);
        displacement03 = Random.Range(-10.0f, 10.0f);

        CloudStack.CldStackInstance.DatahouseCollection(this);
    }

    public void IslandMapSetup(Texture2D islandHeighMap)
    {
        // Only the first non-null map is kept and later calls are ignored, unlike the river and
        // lake setups, which overwrite.
        if(storedIslandMap == null)
        {
            storedIslandMap = islandHeighMap;
        }
    }

    public void RiverMapSetup(Texture2D islandRiverMap)
    {
        storedRiverMap = islandRiverMap;
    }

    public void LakeMapSetup(Texture2D islandLakeMap)
    {
        storedLakeMap = islandLakeMap;
    }
    public void LakeHeightSetup(float lakeSurfaceHeight)
    {
        lakeHeight = lakeSurfaceHeight;
    }

    public Texture2D RequestIslandMap()
    {
        return storedIslandMap;
    }

    public void renderStats(int renderSwitch)
    {
        surfaceCloneRender = renderSwitch;
    }

    public void Update()
    {
        for (int i = 0; i < waters.Count; i++)
        {
            if(waters[i] != null)
            {
                // Reading the current block first keeps properties that other scripts set on this
                // renderer. Null entries, including destroyed renderers, are skipped.
                waters[i].GetPropertyBlock(waterPropBlock);
                waterPropBlock.SetTexture("_IslandMap", storedIslandMap);
                waterPropBlock.SetFloat("_ObjectSize", islandScale);
                waterPropBlock.SetColor("_LightColor", lightColor);
                waterPropBlock.SetFloat("_Darkness", darkness);
                waterPropBlock.SetFloat("_TimeOfDay", timeOfDay);
                waters[i].SetPropertyBlock(waterPropBlock);
            }
        }
    }
}
