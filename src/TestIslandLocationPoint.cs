/*
 * Builds a procedural island when it starts. It generates height and moisture maps from one seed
 * and scales itself up. It then waits for the top and bottom terrain generators to expose their
 * mesh objects and parents each one under its generator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Rendering;

[RequireComponent(typeof(Collider))]
public partial class TestIslandLocationPoint : MonoBehaviour
{
    protected bool visible;

    public ProceduralGeneration.MapGenerator heightMapGenerator;
    public ProceduralGeneration.MapGenerator moistureMapGenerator;
	public ProceduralGeneration.TerrainGenerator terrainGenerator;

    public ProceduralGeneration.MapGenerator bottomHeightMapGenerator;
    public ProceduralGeneration.TerrainGenerator bottomTerrainGenerator;
	public Material material;

    protected bool isAssetsLoading = false;

    public int seed;

    private Vector3 size;

    public TestIslandLocationPoint()
    {
		size = new Vector3(15, 15, 15);
    }
    /// <summary>
    /// A new load is started only while isAssetsLoading is not set.
    /// </summary>
    protected virtual void Start () 
	{
        if (!isAssetsLoading)
        {
            StartCoroutine(LoadStreamAssets());
        }
    }
    protected IEnumerator LoadStreamAssets()
    {
        isAssetsLoading = true;
        
        terrainGenerator.meshSettings.material = material;
        heightMapGenerator.Generate(seed);
        moistureMapGenerator.Generate(seed);
        
        transform.localScale = size;
        // Polled once per frame until the top terrain's mesh object exists.
        yield return new WaitUntil(() =>
        {
           return terrainGenerator.meshObject != null; 
        });
        // Passing false for worldPositionStays keeps the mesh's local position, rotation and scale
        // relative to the new parent.
        terrainGenerator.meshObject.transform.SetParent(terrainGenerator.transform, false);
        yield return null;
        yield return new WaitUntil(() =>
        {
            return bottomTerrainGenerator.meshObject != null;
        });
        bottomTerrainGenerator.meshObject.transform.SetParent(bottomTerrainGenerator.transform, false);
        yield return null;
        // Cleared only after both meshes have been parented.
        isAssetsLoading = false;
    }
}
