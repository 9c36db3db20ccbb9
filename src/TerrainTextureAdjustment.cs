/*
 * Pushes the terrain scale, two random displacements and an optional port map into the property
 * blocks of the terrain generator's mesh renderers every frame.
 */
using System.Linq;
using UnityEngine;

public class TerrainTextureAdjustment : MonoBehaviour
{
    public ProceduralGeneration.TerrainGenerator terrainSource;
    public Texture2D portLocTexture;
    private MaterialPropertyBlock terrainPropBlock;
    public float terrainScale;

    public int seed; 
    private float displacement01;
    private float displacement02;

    void Start()
    {
        terrainPropBlock = new MaterialPropertyBlock();

        seed = 64;
    }

    public void displacemantSetup(int seedInput)
    {
        seed = seedInput;
        // The displacements come from the global generator's current state, not from seedInput,
        // and they stay zero until this method runs.
        displacement01 = Random.Range(-10.0f, 10.0f);
        displacement02 = Random.Range(-10.0f, 10.0f);
    }

    void Update()
    {
        for (int i = 0; i < terrainSource.meshRenderers.Count(); i++)
        {
            if (terrainSource.meshRenderers[i] != null)
            {
                terrainSource.meshRenderers[i].GetPropertyBlock(terrainPropBlock);
                terrainPropBlock.SetFloat("_ObjectSize", terrainScale);
                terrainPropBlock.SetFloat("_Displacement01", displacement01);
                terrainPropBlock.SetFloat("_Displacement02", displacement02);
                // Without a port texture, the block keeps whatever _PortMap the renderer already
                // had.
                if (portLocTexture != null)
                {
                    terrainPropBlock.SetTexture("_PortMap", portLocTexture);
                }
                terrainSource.meshRenderers[i].SetPropertyBlock(terrainPropBlock);
            }
        }
    }
}
