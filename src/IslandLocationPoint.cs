/*
 * Builds a procedural island from a top and a bottom terrain generator and places both meshes
 * under one new child object. LoadStreamAssets runs the map generators with seed and generates the
 * terrain itself unless isSeeded is set. It then waits for each mesh, offsets the child 760 down,
 * scales it by size and mirrors the bottom mesh. VisibleTrigger toggles that child and the surface
 * clone rendering, and UnLoaderTrigger destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using ProceduralGeneration;
using UnityEngine;

public class IslandLocationPoint : AbstractLocationPoint
{
	public MapGenerator mapGenerator;

	public MapGenerator colorNoiseMapGenerator;

	public TerrainGenerator terrainGenerator;

	public FoliageGenerator foliageGenerator;

	public GameObject vineGroup;

	public MapGenerator bottomMapGenerator;

	public TerrainGenerator bottomTerrainGenerator;

	public Material material;

	public SurfaceCloneDataHouse surfaceCloneData;

	public GameObject locationObject;

	public bool isSeeded;

	public int seed;

	private Vector3 size;

	public override LocationType Type => LocationType.ENVIRONMENT;

	public IslandLocationPoint()
	{
		size = new Vector3(2000f, 600f, 2000f);
	}

	public override void Interaction()
	{
	}

	protected override IEnumerator LoadStreamAssets()
	{
		isAssetsLoading = true;
		// The material is assigned before any generation so the generated mesh gets it.
		terrainGenerator.meshSettings.material = material;
		if (mapGenerator != null)
		{
			mapGenerator.Generate(seed);
		}
		if (colorNoiseMapGenerator != null)
		{
			colorNoiseMapGenerator.Generate(seed);
		}
		locationObject = new GameObject("Location Point Come from x : " + transform.position.x + " y : " + transform.position.z);
		locationObject.transform.parent = transform;
		if (!isSeeded)
		{
			// Each generator is waited on until it is no longer active and enabled.
			yield return terrainGenerator.Generate();
			yield return new WaitWhile(() => terrainGenerator.isActiveAndEnabled);
			renderingBound = ModelHelper.RecursiveMeshBB(terrainGenerator.meshObject);
			yield return bottomTerrainGenerator.Generate();
			yield return new WaitWhile(() => bottomTerrainGenerator.isActiveAndEnabled);
			renderingBound = ModelHelper.RecursiveMeshBB(bottomTerrainGenerator.meshObject);
			isAssetsLoading = false;
		}
		// In the seeded case nothing here starts generation, so this only waits for the mesh to
		// appear.
		yield return new WaitUntil(() => (bool)terrainGenerator.meshObject);
		terrainGenerator.meshObject.transform.SetParent(locationObject.transform, false);
		locationObject.transform.localPosition = new Vector3(0f, -760f, 0f);
		locationObject.transform.localScale = size;
		locationObject.SetActive(visible);
		yield return null;
		yield return new WaitUntil(() => (bool)bottomTerrainGenerator.meshObject);
		bottomTerrainGenerator.meshObject.transform.SetParent(locationObject.transform, false);
		// A y scale of -1 flips the bottom mesh so it sits mirrored below the top one.
		bottomTerrainGenerator.meshObject.transform.localScale = new Vector3(1f, -1f, 1f);
		yield return null;
		yield return new WaitWhile(() => bottomTerrainGenerator.isActiveAndEnabled || terrainGenerator.isActiveAndEnabled);
		// The rendering bound is taken from the bottom mesh once both generators have stopped.
		renderingBound = ModelHelper.RecursiveMeshBB(bottomTerrainGenerator.meshObject);
		isAssetsLoading = false;
	}

	protected override void UnLoaderTrigger()
	{
		if ((bool)locationObject)
		{
			UnityEngine.Object.Destroy(locationObject);
		}
	}

	protected override void VisibleTrigger()
	{
		if ((bool)locationObject)
		{
			locationObject.SetActive(visible);
		}
		surfaceCloneData.renderStats(visible ? 1 : 0);
	}

	private bool isTerrainLoaded()
	{
		return terrainGenerator.meshObject != null;
	}

	private bool isBottomTerrainLoaded()
	{
		return bottomTerrainGenerator.meshObject != null;
	}
}
