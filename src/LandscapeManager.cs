/*
 * Keeps a loader object for every island landscape in the block of shards around the player's ship
 * and drops the ones outside it. Every third frame Update turns the ship's scene position into
 * world coordinates. When the shard changes, CreateLandscapeOnCurrentShard creates the missing
 * loaders for the surrounding 3x3 shards and then removes every other loader. The loaders are held
 * in islandLocationPoints, keyed by landscape ID, and the boundary and nearest-landmass queries
 * read from it. Start creates that dictionary, so the queries need Start to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LandscapeManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds whichever instance woke most recently.
    /// </summary>
    public static LandscapeManager Inst;

    /// <summary>
    /// The prefab name is appended to this prefix to name each loader object.
    /// </summary>
    private const string LOCATION_OBJECT_NAME = "Streaming_Location_";
    /// <summary>
    /// Parent of every loader, so SetLandmassActive shows or hides all of them at once.
    /// </summary>
    [SerializeField] private Transform container = default;
    private Dictionary<string, StreamingIslandLocationPoint> islandLocationPoints = default;
    public Dictionary<string, StreamingIslandLocationPoint> IslandLocationPoints { get => islandLocationPoints; set => islandLocationPoints = value; }
    /// <summary>
    /// Start seeds this with (0.1, 0.1), so the first check in Update differs from any whole-number
    /// shard and starts the first build.
    /// </summary>
    private Vector2 currentShard;
    private void Awake()
    {
        Inst = this;
    }
    private void Start()
    {
        islandLocationPoints = new Dictionary<string, StreamingIslandLocationPoint>();
        currentShard = new Vector2(0.1f, 0.1f);
    }
    private void Update()
    {
        // Runs only on frames divisible by 3: frame 300 runs, while frames 301 and 302 return
        // early.
        if (Time.frameCount % 3 != 0) return;

        WorldCoords playerWorldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position());
        // Loaders are rebuilt only when the ship has entered a different shard, not on every
        // check.
        if (currentShard != playerWorldCoords.currentShard)
        {
            currentShard = playerWorldCoords.currentShard;
            CreateLandscapeOnCurrentShard();
        }
    }
    public void SetLandmassActive(bool isActive)
    {
        container.gameObject.SetActive(isActive);
    }
    /// <summary>
    /// Returns true as soon as any loaded point reports the player inside its boundary, and false
    /// when no points are loaded.
    /// </summary>
    public bool IsPlayerShipInLandMassBoundaryArea()
    {
        foreach (KeyValuePair<string, StreamingIslandLocationPoint> pair in islandLocationPoints)
        {
            if (pair.Value.IsPlayerInBoundary()) return true;
        }
        return false;
    }
    /// <summary>
    /// Returns InArea at once if any point reports it. Otherwise it returns the lowest state in
    /// enum order across all points. It starts from Maximum, so an empty dictionary returns
    /// Maximum.
    /// </summary>
    public StreamingIslandLocationPoint.PlayerBoundaryStates GetPlayerShipBoundaryState()
    {
        StreamingIslandLocationPoint.PlayerBoundaryStates playerBoundaryState = StreamingIslandLocationPoint.PlayerBoundaryStates.Maximum;
        foreach (KeyValuePair<string, StreamingIslandLocationPoint> pair in islandLocationPoints)
        {
            StreamingIslandLocationPoint islandLocationPoint = pair.Value;
            // have both → has nearest boundary
            if (islandLocationPoint.BoundaryState == StreamingIslandLocationPoint.PlayerBoundaryStates.InArea) 
            {
                return islandLocationPoint.BoundaryState;
            }
            // choose lower BoundaryState
            if (islandLocationPoint.BoundaryState < playerBoundaryState)
            {
                playerBoundaryState = islandLocationPoint.BoundaryState;
            }
        }
        // return final
        return playerBoundaryState;
    }

    /// <summary>
    /// Reads the landscape data rather than the loaded points, so it also finds islands that have
    /// no loader. It returns null when the nine shards around the coordinates hold no IDs, and on a
    /// tie the first one found wins, because the comparison is strict.
    /// </summary>
    public WorldCoords? GetNearestAllLandmassByWorldCoords(WorldCoords worldCoords)
    {
        float dist = float.PositiveInfinity;
        float shortestDist;
        WorldCoords? nearestLocationWorldCoords = null;
        Vector2 shard = new Vector2();

        // The int casts truncate, so a shard of (4, 7) scans x from 3 to 5 and y from 6 to 8.
        for (int i = (int)worldCoords.currentShard.x - 1; i <= (int)worldCoords.currentShard.x + 1; i++)
        {
            for (int j = (int)worldCoords.currentShard.y - 1; j <= (int)worldCoords.currentShard.y + 1; j++)
            {
                shard.x = i;
                shard.y = j;
                IEnumerable<string> shardlLandmasses = LandscapeDataManager.Inst.GetShardLandscapeIDs(shard);
                foreach (string locationId in shardlLandmasses)
                {
                    WorldCoords locationWorldCoords = LandscapeDataManager.Inst.GetWorldCoords(locationId);
                    shortestDist = WorldCoords.Distance(locationWorldCoords, worldCoords);

                    if (shortestDist < dist)
                    {
                        dist = shortestDist;
                        nearestLocationWorldCoords = locationWorldCoords;
                    }
                }
            }
        }
        return nearestLocationWorldCoords;
    }

    /// <summary>
    /// Considers only the loaded points and returns null when none are loaded.
    /// </summary>
    public StreamingIslandLocationPoint GetNearestLandmassByWorldCoords(WorldCoords worldCoords)
    {
        float dist = float.PositiveInfinity;
        float shortestDist;
        StreamingIslandLocationPoint nearestLocation = null;

        foreach (KeyValuePair<string, StreamingIslandLocationPoint> pair in islandLocationPoints)
        {
            StreamingIslandLocationPoint locationPoint = pair.Value;
            shortestDist = WorldCoords.Distance(locationPoint.WorldCoords, worldCoords);

            if (shortestDist < dist)
            {
                dist = shortestDist;
                nearestLocation = locationPoint;
            }
        }
        return nearestLocation;
    }

    /// <summary>
    /// Creates a loader for every known landscape ID and skips any ID that already has one.
    /// </summary>
    private void CreateAllLandscape()
    {
        foreach (string landscapeID in LandscapeDataManager.Inst.GetLandscapeIDList())
        {
            if (!islandLocationPoints.ContainsKey(landscapeID))
                CreateIslandLocationPoint(landscapeID);
        }
    }

    /// <summary>
    /// With currentShard at (4, 7) this visits nine shards, x from 3 to 5 and y from 6 to 8, and
    /// collects every ID it finds into the keep list.
    /// </summary>
    private void CreateLandscapeOnCurrentShard()
    {
        Vector2 neighborShard = new Vector2();
        List<string> shardLandscape = new List<string>();

        for (int i = (int)currentShard.x - 1; i <= (int)currentShard.x + 1; i++)
        {
            neighborShard.x = i;
            for (int j = (int)currentShard.y - 1; j <= (int)currentShard.y + 1; j++)
            {
                neighborShard.y = j;
                IEnumerable<string> shardlLandmasses = LandscapeDataManager.Inst.GetShardLandscapeIDs(neighborShard);
                foreach (string landscapeID in shardlLandmasses)
                {
                    // The guard stops Dictionary.Add in CreateIslandLocationPoint from throwing on
                    // an existing key, so an ID listed in two shards gets only one loader.
                    if (!islandLocationPoints.ContainsKey(landscapeID))
                        CreateIslandLocationPoint(landscapeID);

                    shardLandscape.Add(landscapeID);
                }
            }
        }
        // Removal has to wait until all nine shards have been collected; otherwise loaders
        // belonging to later neighbours would be dropped.
        RemoveLandscapeFromOutCurrentShard(shardLandscape);
    }
    /// <summary>
    /// Keys are gathered first because removing entries while enumerating a Dictionary throws
    /// InvalidOperationException.
    /// </summary>
    private void RemoveLandscapeFromOutCurrentShard(List<string> shardLandscape)
    {
        List<string> removeKeyList = new List<string>();
        foreach (KeyValuePair<string, StreamingIslandLocationPoint> pair in islandLocationPoints)
        {
            if (!shardLandscape.Contains(pair.Key))
                removeKeyList.Add(pair.Key);
        }
        foreach (string key in removeKeyList)
        {
            // The point's encounter is destroyed before the dictionary lets go of its reference.
            islandLocationPoints[key].DestroyEncounter();
            islandLocationPoints.Remove(key);
        }
        removeKeyList.Clear();
    }
    /// <summary>
    /// Each loader gets a capsule collider sized to the load radius and a MoveAbleObject so it
    /// registers for world-origin moves. It also gets a StreamingIslandLocationPoint that carries
    /// the world coordinates and prefab name.
    /// </summary>
    private void CreateIslandLocationPoint(string landscapeID)
    {
        string landscapePrefabName = LandscapeDataManager.Inst.GetPrefabName(landscapeID);
        WorldCoords landscapeWorldCoords = LandscapeDataManager.Inst.GetWorldCoords(landscapeID);
        int loadRadius = LandscapeDataManager.Inst.GetLoadRadius(landscapeID);

        // The loader sits on the location layer, where the travel sweep trigger finds location
        // points.
        GameObject landscapeLoaderObj = new GameObject()
        {
            layer = (int)Layer.Location,
            name = LOCATION_OBJECT_NAME + landscapePrefabName,
        };

        CapsuleCollider cc = landscapeLoaderObj.AddComponent<CapsuleCollider>();
        cc.radius = (float)loadRadius;
        landscapeLoaderObj.AddComponent<MoveAbleObject>();

        StreamingIslandLocationPoint locationPoint = landscapeLoaderObj.AddComponent<StreamingIslandLocationPoint>();
        locationPoint.SetWorldCoordOriginPosition(landscapeWorldCoords);
        locationPoint.prefabName = landscapePrefabName;
        // With worldPositionStays set to false, the loader keeps its local transform relative to
        // container.
        locationPoint.transform.SetParent(container, false);

        // Add throws on a duplicate ID, so both callers check ContainsKey first.
        islandLocationPoints.Add(landscapeID, locationPoint);
    }
}
