/*
 * Loads the "landscape" data ref. In Awake it turns each green-belt entry's Location list into a
 * WorldCoords, caches it per landscape id, and groups ids by the shard that WorldCoords reports.
 * Position and shard lookups then come from these caches, while prefab name, load radius and
 * rotation are read from the data on each call. There is no reload here, so the caches reflect the
 * data as it stood at Awake.
 */
using System.Collections.Generic;
using Databox;
using UnityEngine;

public class LandscapeDataManager : MonoBehaviour
{
    private readonly string refName = "landscape";

    private const string GREEN_BELT_TABLE_NAME = "GreenBeltData";

    public static LandscapeDataManager Inst;

    /// <summary>
    /// Filled only in Awake; Dictionary.Add throws on a repeated key, so each landscape id can be
    /// added once.
    /// </summary>
    private Dictionary<string, WorldCoords> landscapeWorldCoords;
    /// <summary>
    /// Maps a shard coordinate to the landscape ids inside it, in entry-list order.
    /// </summary>
    private Dictionary<Vector2, List<string>> shardLandscapes;

    private const string LOCATION_NAME = "Location";
    private const string PREFAB_NAME = "PrefabName";
    private const string LOAD_RADIUS_NAME = "LoadRadius";
    private const string ROTATION_NAME = "Rotation";

    protected void Awake()
    {
        // Loading comes first because the loop below reads the entry list and each location from
        // this ref.
        GameDataCenter.Inst.Load(refName);
        Inst = this;
        landscapeWorldCoords = new Dictionary<string, WorldCoords>();
        shardLandscapes = new Dictionary<Vector2, List<string>>();
        foreach (string landscapeID in GetLandscapeIDList())
        {
            WorldCoords coord = new WorldCoords(GetLocation(landscapeID));
            // A shard's list is created on its first id; two landscapes whose coords fall in the
            // same shard end up in one list of two ids.
            if (!shardLandscapes.ContainsKey(coord.currentShard))
                shardLandscapes[coord.currentShard] = new List<string>();

            shardLandscapes[coord.currentShard].Add(landscapeID);
            landscapeWorldCoords.Add(landscapeID, coord);
        }
    }

    public ICollection<string> GetLandscapeIDList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, GREEN_BELT_TABLE_NAME);
    }

    public List<float> GetLocation(string landscapeID)
    {
        return GameDataCenter.Inst.GetFloatList(refName, landscapeID, GREEN_BELT_TABLE_NAME, LOCATION_NAME);
    }

    /// <summary>
    /// An unknown id yields a new default WorldCoords rather than an exception.
    /// </summary>
    public WorldCoords GetWorldCoords(string landscapeID)
    {
        if (landscapeWorldCoords.ContainsKey(landscapeID))
            return landscapeWorldCoords[landscapeID];

        return new WorldCoords();
    }

    /// <summary>
    /// Returns the cached list itself, so a caller that changes it changes later results; an
    /// unknown shard gets a fresh empty list.
    /// </summary>
    public List<string> GetShardLandscapeIDs(Vector2 shard)
    {
        if (shardLandscapes.ContainsKey(shard))
            return shardLandscapes[shard];

        return new List<string>();
    }

    public string GetPrefabName(string landscapeID)
    {
        return GameDataCenter.Inst.GetString(refName, landscapeID, GREEN_BELT_TABLE_NAME, PREFAB_NAME, "");
    }

    public int GetLoadRadius(string landscapeID)
    {
        return GameDataCenter.Inst.GetInt(refName, landscapeID, GREEN_BELT_TABLE_NAME, LOAD_RADIUS_NAME, 0);
    }

    public float GetRotation(string landscapeID)
    {
        return GameDataCenter.Inst.GetFloat(refName, landscapeID, GREEN_BELT_TABLE_NAME, ROTATION_NAME);
    }
}
