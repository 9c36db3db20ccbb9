/*
 * Streams procedurally placed islands around the player's airship. Every two seconds, if the
 * ship's position has changed, it walks a square grid of cells around the ship and creates an
 * island at cells that are local Perlin-noise maxima. Islands in the ring between playerRadius and
 * playerOuterRadius are destroyed. islandDictionary caches each evaluated cell, with null for
 * empty ones, so a cell is decided once while it stays in range. Cells near existing location
 * points are skipped, and each island's prefab and seed come from its cell's WorldCoords.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class IslandsSpawner : MonoBehaviour
{
    /// <summary>
    /// Keyed by world cell; a null value marks a cell already judged empty.
    /// </summary>
    private readonly Dictionary<Vector2Int, IslandLocationPoint> islandDictionary =
        new Dictionary<Vector2Int, IslandLocationPoint>();

    /// <summary>
    /// Noise space size; the scan centre (50, 50) in UpdateIslands is its middle.
    /// </summary>
    private const int noiseTexSize = 100;
    public TravelController travelController;
    public IslandLocationPoint[] islandPrefabs;
    public Transform[] fixedInterestPoints;
    public float fixedInterestPointRadius;
    [Range(1, 20)] public int playerRadius;
    [Range(1, 20)] public int playerOuterRadius;
    [Range(1, 20)] public int islandRadius;
    [Range(1, 100)] public float scale;

    private int offsetX;
    private int offsetY;
    /// <summary>
    /// Compared exactly with the new position, so any movement triggers a full rescan.
    /// </summary>
    private Vector3 lastPlayerPos;


    private void Awake()
    {
        if (travelController == null) travelController = FindObjectOfType<TravelController>();
        lastPlayerPos = Vector3Int.zero;
    }

    private void Start()
    {
        StartCoroutine(UpdateIslands());
    }

    private IEnumerator UpdateIslands()
    {
        while (true)
        {
            var playerWorldCoords =
                WorldOriginManager.GetWorldPosFromWorldCoordsInKM(
                    WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip()
                        .Position()));
            if (lastPlayerPos == playerWorldCoords)
            {
                yield return new WaitForSeconds(2);
                continue;
            }

            lastPlayerPos = playerWorldCoords;
            // The cast truncates toward zero, e.g. 12.7 gives cell offset 12 and -3.4 gives -3.
            offsetX = (int)playerWorldCoords.x;
            offsetY = (int)playerWorldCoords.z;

            // x counts down while i counts up, so x = 50 - i and islandPos.x = offsetX + 50 - i;
            // GetNoise then samples (i - offsetX) = 50 - islandPos.x, so a cell's noise depends
            // only on the cell, not on where the player stands. y and j work the same way.
            var centerX = 50;
            var centerY = 50;

            var y = playerOuterRadius;
            for (var j = centerY - playerOuterRadius; j <= centerY + playerOuterRadius; j++)
            {
                var x = playerOuterRadius;
                for (var i = centerX - playerOuterRadius; i <= centerX + playerOuterRadius; i++)
                {
                    var islandPos = new Vector2Int(x + offsetX, y + offsetY);
                    // Cells outside playerRadius but inside playerOuterRadius lose their island
                    // and cache entry.
                    if (j < centerY - playerRadius || j > centerY + playerRadius || i < centerX - playerRadius ||
                        i > centerX + playerRadius)
                    {
                        if (islandDictionary.ContainsKey(islandPos))
                        {
                            var island = islandDictionary[islandPos];
                            if (island != null)
                                Destroy(island.gameObject);
                            islandDictionary.Remove(islandPos);
                        }

                        x--;
                        continue;
                    }

                    // Cells near location points are not cached, so they are checked again on
                    // every pass.
                    if (islandDictionary.ContainsKey(islandPos) || IsInFixedInterestPointRange(islandPos.x, islandPos.y))
                    {
                        x--;
                        continue;
                    }

                    if (HasValidNoise(i, j))
                    {
                        // Each cell spans 1000 coordinate units, e.g. cell (3, -2) becomes (3000,
                        // -2000).
                        var coords = new WorldCoords
                        {
                            currentCoordinate = new Vector2(islandPos.x * 1000, islandPos.y * 1000)
                        };
                        coords.ValidateTilePosition();
                        var island = CreateIsland(coords);
                        islandDictionary.Add(islandPos, island);
                    }
                    else
                    {
                        // Caches the empty result so the noise search is not repeated for this
                        // cell.
                        islandDictionary.Add(islandPos, null);
                    }

                    x--;
                }

                y--;
            }

            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Each container child is converted into the same position space as the cell, and squared
    /// distances are compared against the squared radius.
    /// </summary>
    private bool IsInFixedInterestPointRange(float x, float y)
    {
        var eventZonePos = new Vector3(x, 0, y);
        for (var i = 0; i < travelController.LocationPointsContainer.transform.childCount; i++)
        {
            var eventZonePost =
                WorldOriginManager.GetWorldPosFromWorldCoordsInKM(WorldOriginManager.GetWorldCoordsFromScenePos(
                    travelController.LocationPointsContainer.transform.GetChild(i).position));
            if (Vector3.SqrMagnitude(eventZonePos - eventZonePost) <= fixedInterestPointRadius * fixedInterestPointRadius
               )
                return true;
        }

        return false;
    }

    /// <summary>
    /// With islandRadius 2 the window holds 25 samples. It returns true only if this cell is the
    /// first strictly highest sample, so an equal value found earlier wins; if every sample is 0
    /// the cell keeps itself and returns true.
    /// </summary>
    private bool HasValidNoise(int x, int y)
    {
        float maxNoise = 0;
        var maxI = x;
        var maxJ = y;

        for (var j = y - islandRadius; j <= y + islandRadius; j++)
        {
            for (var i = x - islandRadius; i <= x + islandRadius; i++)
            {
                var noise = GetNoise(i, j);
                if (noise <= maxNoise)
                    continue;
                maxNoise = noise;
                maxI = i;
                maxJ = j;
            }
        }

        return x == maxI && y == maxJ;
    }

    /// <summary>
    /// Example with scale 10 and x - offsetX = 30: 30 / 100 * 10 = 3.0 is passed to
    /// Mathf.PerlinNoise.
    /// </summary>
    private float GetNoise(float x, float y)
    {
        var xCoord = (x - offsetX) / noiseTexSize * scale;
        var yCoord = (y - offsetY) / noiseTexSize * scale;
        return Mathf.PerlinNoise(xCoord, yCoord);
    }

    private IslandLocationPoint CreateIsland(WorldCoords islandCoords)
    {
        var seed = islandCoords.GenerateSeed();
        // The absolute seed modulo the prefab count picks the prefab, e.g. seed -7 with 3 prefabs
        // gives index 1.
        var island = Instantiate(islandPrefabs[Math.Abs(seed) % islandPrefabs.Length]);
        island.seed = seed;
        island.transform.parent = transform;
        // Parented under the spawner, then placed at its world coordinates, which also sets its
        // origin.
        island.SetWorldCoordOriginPosition(islandCoords);

        return island;
    }
}
