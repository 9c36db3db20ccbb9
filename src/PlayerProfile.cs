/*
 * Keeps the player's persistent profile: position, destination, port and warehouse IDs, tracked
 * items, ship slot indices, timing, game version and emblem. Every value is stored under one
 * table, "PlayerProfile", and one entry, "Profile", each with its own key name. Load and
 * LoadRuntime first run the base loader and then InitLinkingObject, which copies each stored key
 * into a private field. During play, the properties and the Add/Remove helpers change only those
 * fields. OnBeforeSave refreshes position, time and version and writes every field back under the
 * same keys, so a key renamed on one side only is lost on the next load. CreateDefault builds a
 * fresh profile and writes it the same way.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerProfile : BasePlayerSaveObject
{
    /// <summary>
    /// All reads and writes below use this table/entry pair. Only the third argument, the key,
    /// differs between values.
    /// </summary>
    private readonly string PROFILE_DB_TABLE_NAME = "PlayerProfile";
    private readonly string PROFILE_DB_ENTRY_NAME = "Profile";

    private WorldCoords lastCoords;
    /// <summary>
    /// Null means no destination. The nullable value is saved and loaded as-is under the
    /// "Destination" key.
    /// </summary>
    private WorldCoords? destination;
    private int desLocationId;
    private int savePortID;
    private int saveLastestWarehousePortID;
    private List<int> saveVisitedWarehousePortIDList;
    private List<int> saveTrackingPortIDList;
    private List<string> saveTrackedItemIDList;

    private List<string> blackListedGuidLocationIDList;
    private List<string> worldmapTrackingItemIDList;

    private int activeShipIndex;
    private int firstEscortShipIndex;
    private int secondEscortShipIndex;

    private long sessionTimestamp;

    private string gameVersion;

    private long totalPlayTime;

    private string emblemID;

    private Color emblemColor;

    public WorldCoords LastCoords { get { return lastCoords; } set { lastCoords = value; } }
    /// <summary>
    /// Copies the nullable exactly: a value is kept and null clears the destination, the same as a
    /// plain assignment.
    /// </summary>
    public WorldCoords? DestinationCoords { get { return destination; } set { if (value.HasValue) destination = value.Value; else destination = null; } }
    public int DestinationLocationId { get { return desLocationId; } set { desLocationId = value; } }
    public int ActiveShip { get { return activeShipIndex; } set { activeShipIndex = value; } }
    public int FirstEscortShipIndex { get { return firstEscortShipIndex; } set { firstEscortShipIndex = value; } }
    public int SecondEscortShipIndex { get { return secondEscortShipIndex; } set { secondEscortShipIndex = value; } }
    public int SavePortID { get { return savePortID; } set { savePortID = value; } }
    public int SaveLastestWarehousePortID { get { return saveLastestWarehousePortID; } set { saveLastestWarehousePortID = value; } }
    public List<int> SaveVisitedWarehousePortIDList { get { return saveVisitedWarehousePortIDList; } set { saveVisitedWarehousePortIDList = value; } }
    /// <summary>
    /// Read-only: callers change this list only through AddToTrackedItemIDList and
    /// RemoveTrackingItemIDFromList, and both create it first if it is null.
    /// </summary>
    public List<string> SaveTrackedItemIDList { get { return saveTrackedItemIDList; } }
    /// <summary>
    /// The getter builds an empty list when the field is null, even after the setter has stored
    /// null. The Add/Remove helpers for this list use the field directly, so they need it to be
    /// loaded first by InitLinkingObject or CreateDefault.
    /// </summary>
    public List<string> BlackListedGuidLocationIDList
    {
        get
        {
            if(blackListedGuidLocationIDList == null)
            {
                blackListedGuidLocationIDList = new List<string>();
            }
            return blackListedGuidLocationIDList;
        }
        set
        {
            blackListedGuidLocationIDList = value;
        }
    }
    public List<string> WorldmapTrackingItemIDList
    {
        get
        {
            if (worldmapTrackingItemIDList == null)
            {
                worldmapTrackingItemIDList = new List<string>();
            }
            return worldmapTrackingItemIDList;
        }
        set
        {
            worldmapTrackingItemIDList = value;
        }
    }
    public List<int> SaveTrackingPortIDList { get { return saveTrackingPortIDList; } set { saveTrackingPortIDList = value; } }
    public long SessionTimestamp { get { return sessionTimestamp; } set { sessionTimestamp = value; } }
    public long TotalPlayTime { get { return totalPlayTime; } set { totalPlayTime = value; } }
    public string EmblemID { get { return emblemID; } set { emblemID = value; } }
    public Color EmblemColor { get { return emblemColor; } set { emblemColor = value; } }
    public string GameVersion { get { return gameVersion; } set { gameVersion = value; } }


    /// <summary>
    /// The base load must finish before InitLinkingObject, because that method reads the data the
    /// base class has just loaded.
    /// </summary>
    public override void Load(string path)
    {
        base.Load(path);
        InitLinkingObject();
    }

    public override void LoadRuntime(string path, string refNameReal)
    {
        base.LoadRuntime(path, refNameReal);
        InitLinkingObject();
    }

    /// <summary>
    /// Replaces every field with its stored value. GetWorldCoords gives a nullable: "Destination"
    /// may stay null, but calling .Value on "WorldCoords" throws InvalidOperationException if that
    /// key has no value.
    /// </summary>
    public void InitLinkingObject()
    {
        lastCoords = GetWorldCoords(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "WorldCoords").Value;
        destination = GetWorldCoords(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "Destination");
        desLocationId = GetInt(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "DesLocationId");
        savePortID = GetInt(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SavePortID");
        saveLastestWarehousePortID = GetInt(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SaveLastestWarehousePortID");
        saveVisitedWarehousePortIDList = GetIntList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SaveVisitedWarehousePortIDList");
        saveTrackingPortIDList = GetIntList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SaveTrackingPortIDList");
        saveTrackedItemIDList = GetStringList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "saveTrackedItemIDList");
        blackListedGuidLocationIDList = GetStringList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "blackListedGuidLocationIDList");
        worldmapTrackingItemIDList = GetStringList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "worldmapTrackingItemIDList");
        activeShipIndex = GetInt(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "ActiveShipIndex");
        // Both escort indices pass -1 as the fallback argument, the same value CreateDefault
        // writes for them.
        firstEscortShipIndex = GetInt(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "FirstEscortShipIndex", -1);
        secondEscortShipIndex = GetInt(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SecondEscortShipIndex", -1);
        sessionTimestamp = GetLong(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SessionTimestamp");
        totalPlayTime = GetLong(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "TotalPlayTime");
        gameVersion = GetString(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "GameVersion");
        emblemID = GetString(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "EmblemID");
        List<float> colorList = GetFloatList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "EmblemColor");
        // The colour is stored as a float list. With fewer than three entries it falls back to
        // white. Otherwise the first three become RGB with alpha 1; for example [0.2, 0.4, 0.6]
        // gives Color(0.2, 0.4, 0.6, 1). Any fourth entry is ignored.
        if(colorList.Count < 3)
        {
            emblemColor = Color.white;
        }
        else
        {
            emblemColor = new Color(colorList[0], colorList[1], colorList[2]);
        }
    }

    /// <summary>
    /// Adds the ID only if it is absent, so the list stays free of duplicates. Contains scans the
    /// whole list on each call.
    /// </summary>
    public void AddVisitedWarehousePortIDToList(int portBaseID)
    {
        if(!saveVisitedWarehousePortIDList.Contains(portBaseID))
        {
            saveVisitedWarehousePortIDList.Add(portBaseID);
        }
    }

    /// <summary>
    /// Each ID goes through the single-ID overload, so repeats in the input collapse. For example,
    /// adding [3, 3, 5] to [0] gives [0, 3, 5].
    /// </summary>
    public void AddVisitedWarehousePortIDToList(List<int> portBaseIDs)
    {
        foreach (int portBaseID in portBaseIDs)
        {
            AddVisitedWarehousePortIDToList(portBaseID);
        }
    }
    
    public void AddTrackingPortIDToList(int portid)
    {
        if (!saveTrackingPortIDList.Contains(portid))
        {
            saveTrackingPortIDList.Add(portid);
        }
    }
    
    /// <summary>
    /// Creates the list when it is null, then adds the ID only if it is not already there.
    /// </summary>
    public void AddToTrackedItemIDList(string itemID)
    {
        if (saveTrackedItemIDList == null)
        {
            saveTrackedItemIDList = new List<string>();
        }
        if (!saveTrackedItemIDList.Contains(itemID))
        {
            saveTrackedItemIDList.Add(itemID);
        }
    }

    /// <summary>
    /// An ID already present is removed and then appended again, which moves it to the end. The
    /// list therefore stays in order of the latest add: adding "a" to [a, b, c] gives [b, c, a].
    /// </summary>
    public void AddToBlackListedGuidLocationIDList(string itemID)
    {
        if (!blackListedGuidLocationIDList.Contains(itemID))
        {
            blackListedGuidLocationIDList.Add(itemID);
        }
        else
        {
            RemoveFromBlackListedGuidLocationIDList(itemID);
            blackListedGuidLocationIDList.Add(itemID);
        }
    }

    /// <summary>
    /// Uses the same move-to-end rule as the blacklist: an existing ID is removed and re-appended,
    /// so the most recently added ID is always last.
    /// </summary>
    public void AddToWorldmapTrackingItemIDList(string itemID)
    {
        if (!worldmapTrackingItemIDList.Contains(itemID))
        {
            worldmapTrackingItemIDList.Add(itemID);
        }
        else
        {
            RemoveFromWorldmapTrackingItemIDList(itemID);
            worldmapTrackingItemIDList.Add(itemID);
        }
    }

    /// <summary>
    /// The Contains check makes a missing ID a no-op. Because adds keep the list unique,
    /// List.Remove (which removes only the first match) removes the only copy.
    /// </summary>
    public void RemoveTrackingPortIDToList(int portid)
    {
        if (saveTrackingPortIDList.Contains(portid))
        {
            saveTrackingPortIDList.Remove(portid);
        }
    }

    /// <summary>
    /// Creates the list when it is null, so removing from an unloaded profile leaves an empty list
    /// instead of throwing.
    /// </summary>
    public void RemoveTrackingItemIDFromList(string itemID)
    {
        if (saveTrackedItemIDList == null)
        {
            saveTrackedItemIDList = new List<string>();
        }
        if (saveTrackedItemIDList.Contains(itemID))
        {
            saveTrackedItemIDList.Remove(itemID);
        }
    }

    public void RemoveFromWorldmapTrackingItemIDList(string itemID)
    {
        if (worldmapTrackingItemIDList.Contains(itemID))
        {
            worldmapTrackingItemIDList.Remove(itemID);
        }
    }

    public void RemoveFromBlackListedGuidLocationIDList(string itemID)
    {
        if (blackListedGuidLocationIDList.Contains(itemID))
        {
            blackListedGuidLocationIDList.Remove(itemID);
        }
    }

    /// <summary>
    /// Without a player ship the method returns before any write, so the stored data keeps whatever
    /// it held before. Otherwise the ship's scene position is converted to world coordinates and
    /// the timestamps and version are refreshed first, so the writes that follow save these new
    /// values along with the other fields.
    /// </summary>
    protected override void OnBeforeSave()
    {
        if(PlayerManager.Inst.Airship.GetPlayerShip() == null)
        {
            return;
        }
        
        LastCoords = WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position());
        sessionTimestamp = ServerTime.Inst.GetSessionTimeTicks();
        totalPlayTime = ServerTime.Inst.GetPlayTime();
        gameVersion = Application.version;
        SetWorldCoords(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "WorldCoords", lastCoords);
        SetWorldCoords(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "Destination", destination);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "DesLocationId", desLocationId);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SavePortID", savePortID);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SaveLastestWarehousePortID", saveLastestWarehousePortID);
        SetIntList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SaveVisitedWarehousePortIDList", saveVisitedWarehousePortIDList);
        SetIntList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SaveTrackingPortIDList", saveTrackingPortIDList);
        SetStringList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "saveTrackedItemIDList", saveTrackedItemIDList);
        SetStringList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "blackListedGuidLocationIDList", blackListedGuidLocationIDList);
        SetStringList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "worldmapTrackingItemIDList", worldmapTrackingItemIDList);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "ActiveShipIndex", activeShipIndex);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "FirstEscortShipIndex", firstEscortShipIndex);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SecondEscortShipIndex", secondEscortShipIndex);
        SetLong(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SessionTimestamp", sessionTimestamp);
        SetLong(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "TotalPlayTime", totalPlayTime);
        SetString(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "GameVersion", gameVersion);
        SetString(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "EmblemID", emblemID);
        SetFloatList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "EmblemColor", ConvertColorToListFloat(emblemColor));
    }

    /// <summary>
    /// Refreshes and writes only the session timestamp, without the player-ship check or the other
    /// keys that OnBeforeSave covers.
    /// </summary>
    public void SaveSessionTimeStamp()
    {
        sessionTimestamp = ServerTime.Inst.GetSessionTimeTicks();
        SetLong(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SessionTimestamp", sessionTimestamp);
    }

    /// <summary>
    /// Sets starting values: no destination, savePortID -1, no escorts, and warehouse port 0 as
    /// both the latest and the only visited warehouse. Clear runs after these fields are assigned
    /// and before the writes, so every default is written after it. SetDataChanged is called last,
    /// once every key has been set.
    /// </summary>
    public override void CreateDefault()
    {
        lastCoords = new WorldCoords(new Vector2Int(60, -18), new Vector2Int(527, 574), new Vector2(39, 14));
        destination = null;
        desLocationId = -1;
        savePortID = -1;
        saveLastestWarehousePortID = 0;
        saveVisitedWarehousePortIDList = new List<int>() { 0 };
        saveTrackingPortIDList = new List<int>();
        saveTrackedItemIDList = new List<string>();
        blackListedGuidLocationIDList = new List<string>();
        worldmapTrackingItemIDList = new List<string>();
        activeShipIndex = 0;
        firstEscortShipIndex = -1;
        secondEscortShipIndex = -1;
        sessionTimestamp = 0;
        totalPlayTime = 0;
        emblemID = "CompanyEmblem_1";
        emblemColor = Color.white;
        gameVersion = Application.version;

        Clear();
        SetWorldCoords(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "WorldCoords", lastCoords);
        SetWorldCoords(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "Destination", destination);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "DesLocationId", desLocationId);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SavePortID", savePortID);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SaveLastestWarehousePortID", saveLastestWarehousePortID);
        SetIntList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SaveVisitedWarehousePortIDList", saveVisitedWarehousePortIDList);
        SetIntList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SaveTrackingPortIDList", saveTrackingPortIDList);
        SetStringList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "saveTrackedItemIDList", saveTrackedItemIDList);
        SetStringList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "blackListedGuidLocationIDList", blackListedGuidLocationIDList);
        SetStringList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "worldmapTrackingItemIDList", worldmapTrackingItemIDList);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "ActiveShipIndex", activeShipIndex);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "FirstEscortShipIndex", firstEscortShipIndex);
        Setint(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SecondEscortShipIndex", secondEscortShipIndex);
        SetLong(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "SessionTimestamp", sessionTimestamp);
        SetLong(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "TotalPlayTime", totalPlayTime);
        SetString(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "GameVersion", gameVersion);
        SetString(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "EmblemID", emblemID);
        SetFloatList(PROFILE_DB_TABLE_NAME, PROFILE_DB_ENTRY_NAME, "EmblemColor", ConvertColorToListFloat(emblemColor));
        SetDataChanged();
    }

    /// <summary>
    /// Saves only red, green and blue. Alpha is not stored, so a colour read back by
    /// InitLinkingObject always has alpha 1.
    /// </summary>
    private List<float> ConvertColorToListFloat(Color colorIn)
    {
        return new List<float>() {colorIn.r, colorIn.g, colorIn.b};
    }
}
