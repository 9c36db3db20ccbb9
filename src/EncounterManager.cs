/*
 * Creates, places, tracks and removes encounter location objects around the player ship. Scripted
 * and random encounter rows come from the data managers and are filtered by the player's key items
 * and cargo. Scripted rows become EncounterLocationPoint objects directly. Random rows first
 * become EncounterRandomArea zones, and ProcessRandomEncounterBeat later picks encounters from the
 * zones the ship is inside. Hostile spawns get server-time cooldowns in two id maps that are
 * loaded from and saved to the game session. UpdateEncounter expires those cooldowns, reveals
 * queued hostiles one at a time and re-checks spawn hours whenever the hour changes; Awake must
 * run before InitEncounterLocations, and both before any update or spawn call.
 */
using Databox;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The current*Amount counters are reset and recounted only by CheckEncounterAmount, then raised by
/// each spawn within the same call, so later picks in that call see the new totals.
/// </summary>
public class EncounterManager : MonoBehaviour
{
    [SerializeField]
    [Header("Random encounter beat settings")]
    private int[] beatFrequencyPoint = new int[1];
    /// <summary>
    /// Per-beat budget ceiling: the beat draws an integer from minimumSpawnAmount up to this value
    /// inclusive, and ForceSpawnRandomEncounterAtMinimum uses it directly as its budget.
    /// </summary>
    [SerializeField]
    private int maximumSpawnAmount = 2;
    [SerializeField]
    private int minimumSpawnAmount;
    /// <summary>
    /// Each category's minimum and maximum act as two successive caps in
    /// ProcessRandomEncounterBeat, which first fills categories below their minimum and then up to
    /// their maximum from one shared budget.
    /// </summary>
    [SerializeField]
    [Header("Encounter population settings")]
    private int maximumPassiveEncounters = 3;
    [SerializeField]
    private int minimumPassiveEncounters = 1;
    [SerializeField]
    private int maximumHavestableEncounters = 5;
    [SerializeField]
    private int minimumHavestableEncounters = 2;
    /// <summary>
    /// Spawning reads the hostile limits through the overridew* copies rather than these fields, so
    /// StartDelayedSpawnRandomHostileEncounter can zero them for a while and UpdateEncounter can
    /// restore them from here.
    /// </summary>
    [SerializeField]
    private int maximumHostileEncounters = 1;
    [SerializeField]
    private int minimumHostileEncounters = 0;
    [SerializeField]
    private int maximumSpectacleEncounters = 6;
    [SerializeField]
    private int minimumSpectacleEncounters = 3;
    [SerializeField]
    [Header("Encounter scene settings")]
    private Transform locationContainer;
    [SerializeField]
    private LayerMask mask;

    /// <summary>
    /// Keyed by Encounterid, not by the 300000-offset Id stored on the area; ProcessRandomArea
    /// keeps one area per random row that passes the item gates.
    /// </summary>
    private Dictionary<int, EncounterRandomArea> randomEncounterAreas;
    private Dictionary<int, EncounterRandomArea> randomSpectacleAreas;

    /// <summary>
    /// Scripted maps are keyed by Encounterid when filled from data rows and by BaseId when looked
    /// up through a point, so the code relies on the two values matching.
    /// </summary>
    private Dictionary<int, EncounterLocationPoint> scriptedEncounterLocations;
    private Dictionary<int, EncounterLocationPoint> randomEncounterLocations;
    private Dictionary<int, EncounterLocationPoint> scriptedSpectacleLocations;
    private Dictionary<int, EncounterLocationPoint> randomSpectacleLocations;

    /// <summary>
    /// Expiry moments in Unity Time.time seconds rather than server time, set at spawn to now plus
    /// LengthOfStay times 60; for example, LengthOfStay 5 gives Time.time + 300.
    /// </summary>
    private Dictionary<int, float> randomEncountersExpiredTimes;
    private Dictionary<int, float> randomSpectaclesExpiredTimes;

    /// <summary>
    /// Scratch list for keys to remove, because a Dictionary cannot be changed while it is being
    /// enumerated; it is cleared after each use.
    /// </summary>
    private List<int> removingRandomLocation;

    /// <summary>
    /// Per-category counts of random encounters near the player; only meaningful after
    /// CheckEncounterAmount has run.
    /// </summary>
    private int currentHarvestEncountersAmount;
    private int currentHostileEncountersAmount;
    private int currentPassiveEncountersAmount;
    private int currentSpectacleEncountersAmount;

    /// <summary>
    /// Effective hostile caps used by the spawn passes; they are zero while the delayed-spawn timer
    /// is running and otherwise equal the serialized hostile limits.
    /// </summary>
    private int overridewMinimumHostileEncounters;
    private int overridewMaximumHostileEncounters;
    /// <summary>
    /// Seconds left before the hostile caps are restored, counted down by Time.deltaTime in
    /// UpdateEncounter.
    /// </summary>
    private float delayedSpawnRandomHostileEncounter;

    private const float PLAYER_SAFE_SPAWN_RADIANT = 1500f;
    /// <summary>
    /// Distance in scene units from the ship at which new random encounter points are placed.
    /// </summary>
    private const float RANDOM_SPAWN_RANGE = 4800f;

    #region Time
    /// <summary>
    /// Starts at 0, so the first hourly pass runs on the first update whose server hour is not 0;
    /// at hour 0 it waits until the hour changes.
    /// </summary>
    private int prevTimeHour;
    #endregion

    #region Properties
    /// <summary>
    /// The properties hand out the live dictionaries, so changes made by callers affect this
    /// manager directly; BattleRandomEncounters exposes the random areas, not location points.
    /// </summary>
    public Dictionary<int, EncounterLocationPoint> ScriptedEncounterLocations { get => scriptedEncounterLocations; set => scriptedEncounterLocations = value; }
    public Dictionary<int, EncounterLocationPoint> RandomEncounterLocations { get => randomEncounterLocations; set => randomEncounterLocations = value; }
    public Dictionary<int, EncounterLocationPoint> ScriptedSpectacleLocations { get => scriptedSpectacleLocations; set => scriptedSpectacleLocations = value; }
    public Dictionary<int, EncounterLocationPoint> RandomSpectacleLocations { get => randomSpectacleLocations; set => randomSpectacleLocations = value; }
    public Dictionary<int, EncounterRandomArea> BattleRandomEncounters { get => randomEncounterAreas; set => randomEncounterAreas = value; }
    #endregion

    #region Spawn Queue
    /// <summary>
    /// Hostile random points are created hidden and unavailable and placed here; UpdateEncounter
    /// reveals them from the front, at most one per 40 server minutes.
    /// </summary>
    private List<EncounterLocationPoint> hostileQueue;
    /// <summary>
    /// Server time of the last reveal from hostileQueue; the 40-minute gap is measured from it.
    /// </summary>
    private DateTime lastSpawnHostiletTime;
    /// <summary>
    /// Maps encounter id to the server time when its respawn cooldown ends; while an id is present,
    /// that encounter is not spawned again.
    /// </summary>
    private Dictionary<int, DateTime> spawnedRandomHostile;
    private Dictionary<int, DateTime> spawnedScriptedHostile;
    /// <summary>
    /// Guards the one-time load of the cooldown maps from the game session on the first
    /// InitEncounterLocations call.
    /// </summary>
    private bool firstInit;
    #endregion

    /// <summary>
    /// Scratch list of expired cooldown keys, shared by both expiry loops in UpdateEncounter and
    /// cleared after each.
    /// </summary>
    private List<int> removeEncounterKeyList;

    // -----------------------------------------------
    // Name	:	Awake (Unity Function)
    // 
    // Desc	:	Awake is called when the script instance is being loaded.
    // -----------------------------------------------	
    public void Awake()
    {
        scriptedEncounterLocations = new Dictionary<int, EncounterLocationPoint>();
        randomEncounterLocations = new Dictionary<int, EncounterLocationPoint>();
        scriptedSpectacleLocations = new Dictionary<int, EncounterLocationPoint>();
        randomSpectacleLocations = new Dictionary<int, EncounterLocationPoint>();

        randomEncounterAreas = new Dictionary<int, EncounterRandomArea>();
        randomSpectacleAreas = new Dictionary<int, EncounterRandomArea>();

        randomEncountersExpiredTimes = new Dictionary<int, float>();
        randomSpectaclesExpiredTimes = new Dictionary<int, float>();

        removingRandomLocation = new List<int>();
        removeEncounterKeyList = new List<int>();

        // Copies the configured hostile limits into the effective caps so beats can spawn hostiles
        // until a delay is started.
        overridewMinimumHostileEncounters = minimumHostileEncounters;
        overridewMaximumHostileEncounters = maximumHostileEncounters;

        // isEditor is set only when the active scene has this exact name; the rest of the class
        // branches on it.
        if (SceneManager.GetActiveScene().name == "UserShipEditorStandAlone")
        {
            isEditor = true;
        }

        // Outside the editor scene the queue and cooldown maps are created and the spawn clock
        // starts now, so the first queued hostile is revealed no sooner than 40 server minutes
        // later.
        if (!isEditor)
        {
            hostileQueue = new List<EncounterLocationPoint>();
            lastSpawnHostiletTime = ServerTime.Inst.GetEraDateTime();
            // These empty maps are replaced by the session's saved maps on the first
            // InitEncounterLocations call.
            spawnedRandomHostile = new Dictionary<int, DateTime>();
            spawnedScriptedHostile = new Dictionary<int, DateTime>();
        }
    }

    /// <summary>
    /// With isRefresh false, existing scripted encounters that have a scene-transition move
    /// condition are relocated; with true, newly created scripted encounters raise a notification
    /// instead. Random rows only become areas here, and actual random points come later from beats.
    /// </summary>
    public void InitEncounterLocations(bool isRefresh = false)
    {
        // Saved cooldowns are loaded only once, so later refreshes keep the in-memory maps,
        // including expiries already applied by UpdateEncounter.
        if (!firstInit)
        {
            spawnedRandomHostile = PlayerManager.Inst.GameSession.GetSpawnedRandomHostile();
            spawnedScriptedHostile = PlayerManager.Inst.GameSession.GetSpawnedScriptedHostile();
            firstInit = true;
        }
        // One inventory snapshot is taken and shared by all four passes, so every pass gates
        // against the same item state.
        List<PlayerData.Inventory.ItemSaveData> playerKeyitems = PlayerManager.Inst.Inventory.GetAllTreasuryItems();
        Dictionary<int, string> playerCargoitems = PlayerManager.Inst.Inventory.GetFleetCargoAndWarehouseItems();

        ProcessScriptedLocation(playerKeyitems, playerCargoitems,
            ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList, scriptedEncounterLocations, isRefresh);
        ProcessScriptedLocation(playerKeyitems, playerCargoitems,
            ScriptedEncounterDataManager.Inst.ScriptedSpectacleDataList, scriptedSpectacleLocations, isRefresh);

        ProcessRandomArea(playerKeyitems, playerCargoitems, RandomEncounterDataManager.Inst.RandomEncounterDataList, randomEncounterAreas);
        ProcessRandomArea(playerKeyitems, playerCargoitems, RandomEncounterDataManager.Inst.RandomSpectacleDataList, randomSpectacleAreas);
    }

    /// <summary>
    /// Editor setup skips item gates, cooldowns and spawn hours. Each row's location is placed at
    /// its fixed data Location, and random rows become location points directly instead of areas.
    /// </summary>
    public void InitEncounterLocationsInEditor()
    {
        ProcessLocationInEditor(ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList, scriptedEncounterLocations);
        ProcessLocationInEditor(ScriptedEncounterDataManager.Inst.ScriptedSpectacleDataList, scriptedSpectacleLocations);
        ProcessRandomEncounterInEditor(RandomEncounterDataManager.Inst.RandomEncounterDataList, randomEncounterLocations);
        ProcessRandomEncounterInEditor(RandomEncounterDataManager.Inst.RandomSpectacleDataList, randomSpectacleLocations);
    }

    /// <summary>
    /// Does nothing for an id that is not registered; otherwise the given point's encounter is
    /// destroyed and its entry removed.
    /// </summary>
    public void RemoveScriptedEncounter(EncounterLocationPoint scriptedLocation)
    {
        int id = scriptedLocation.BaseId;
        if (scriptedEncounterLocations.ContainsKey(id))
        {
            scriptedLocation.DestroyEncounter();
            scriptedEncounterLocations.Remove(id);
        }
    }

    /// <summary>
    /// Removes the point from the location map and its expiry together so the expiry loop never
    /// looks up a missing id; isDestroy false leaves the object alive for the caller.
    /// </summary>
    public void RemoveRandomEncounter(EncounterLocationPoint randomLocation, bool isDestroy = true)
    {
        int id = randomLocation.BaseId;
        if (randomEncounterLocations.ContainsKey(id))
        {
            randomEncounterLocations.Remove(id);
            randomEncountersExpiredTimes.Remove(id);
            if (isDestroy)
                randomLocation.DestroyEncounter();
        }
    }

    /// <summary>
    /// Starts the normal respawn cooldown: blocked until server time plus RespawnCooldown hours,
    /// e.g. a cooldown of 12 blocks the id for 12 hours. If an entry already exists it is not
    /// extended.
    /// </summary>
    public void AddSpawnedRandomHostileEncounter(EncounterLocationPoint randomLocation)
    {
        if (!spawnedRandomHostile.ContainsKey(randomLocation.BaseId))
        {
            DateTime time = ServerTime.Inst.GetEraDateTime();
            time = time.AddHours(randomLocation.EncounterData.RespawnCooldown);
            spawnedRandomHostile.Add(randomLocation.BaseId, time);
        }
    }

    /// <summary>
    /// Restarts a 300-second window in which both hostile caps are zero, so beats spawn no
    /// hostiles; UpdateEncounter restores the caps when the window runs out.
    /// </summary>
    public void StartDelayedSpawnRandomHostileEncounter()
    {
        delayedSpawnRandomHostileEncounter = 300;
        // override hostile encounter to zero
        overridewMinimumHostileEncounters = 0;
        overridewMaximumHostileEncounters = 0;
    }

    /// <summary>
    /// Retreat cooldown is a fixed 30 server minutes instead of RespawnCooldown; as elsewhere, an
    /// existing entry is kept as it is.
    /// </summary>
    public void AddSpawnedRandomHostileEncounterWhenRetreat(EncounterLocationPoint randomLocation)
    {
        if (!spawnedRandomHostile.ContainsKey(randomLocation.BaseId))
        {
            DateTime time = ServerTime.Inst.GetEraDateTime();
            time = time.AddMinutes(30f);
            spawnedRandomHostile.Add(randomLocation.BaseId, time);
        }
    }

    /// <summary>
    /// Scripted counterpart of the cooldown start; when the entry expires, UpdateEncounter runs a
    /// refresh pass that can create the encounter again.
    /// </summary>
    public void AddSpawnedScriptedHostileEncounter(EncounterLocationPoint scriptedLocation)
    {
        if (!spawnedScriptedHostile.ContainsKey(scriptedLocation.BaseId))
        {
            DateTime time = ServerTime.Inst.GetEraDateTime();
            time = time.AddHours(scriptedLocation.EncounterData.RespawnCooldown);
            spawnedScriptedHostile.Add(scriptedLocation.BaseId, time);
        }
    }

    /// <summary>
    /// Fixed 30-minute scripted cooldown after a retreat, added only if no cooldown is already
    /// recorded.
    /// </summary>
    public void AddSpawnedScriptedHostileEncounterWhenRetreat(EncounterLocationPoint scriptedLocation)
    {
        if (!spawnedScriptedHostile.ContainsKey(scriptedLocation.BaseId))
        {
            DateTime time = ServerTime.Inst.GetEraDateTime();
            time = time.AddMinutes(30f);
            spawnedScriptedHostile.Add(scriptedLocation.BaseId, time);
        }
    }

    /// <summary>
    /// Same removal as RemoveRandomEncounter, but for the spectacle map and its expiry times.
    /// </summary>
    public void RemoveRandomSpectacle(EncounterLocationPoint randomLocation, bool isDestroy = true)
    {
        int id = randomLocation.BaseId;
        if (randomSpectacleLocations.ContainsKey(id))
        {
            randomSpectacleLocations.Remove(id);
            randomSpectaclesExpiredTimes.Remove(id);
            if (isDestroy)
                randomLocation.DestroyEncounter();
        }
    }

    /// <summary>
    /// Walks every scripted row: rows that fail their gates lose any existing location, new
    /// eligible rows are created, and existing ones may be moved.
    /// </summary>
    private void ProcessScriptedLocation(List<PlayerData.Inventory.ItemSaveData> playerKeyitems, Dictionary<int, string> playerCargoitems,
        List<ScriptedEncounterData> scriptedData, Dictionary<int, EncounterLocationPoint> scriptedLocations, bool isRefresh = false)
    {
        foreach (ScriptedEncounterData encounterData in scriptedData)
        {
            // Gating applies only when at least one condition list is set. Then the encounter
            // needs a non-empty Keyitem, Keyitem1 or Keyitem2 to match (all three empty pass),
            // and Cargoitem must match as well.
            if (encounterData.Keyitem.Count > 0 || encounterData.Keyitem1.Count > 0 || encounterData.Keyitem2.Count > 0 || encounterData.Cargoitem.Count > 0)
            {
                // Keyitem is checked as an OR branch only when Keyitem1 or Keyitem2 is set.
                // Example: Keyitem empty, Keyitem1 = [A], Cargoitem empty. A player without A
                // fails all three checks and the row is removed; a player holding A passes through
                // Keyitem1.
                if (!((IsEncounterMatchKeyItem(playerKeyitems, encounterData.Keyitem, encounterData.Keyitem1.Count > 0 || encounterData.Keyitem2.Count > 0) ||
                    IsEncounterMatchKeyItem(playerKeyitems, encounterData.Keyitem1, true) ||
                    IsEncounterMatchKeyItem(playerKeyitems, encounterData.Keyitem2, true)) &&
                    IsEncounterMatchCargoItem(playerCargoitems, encounterData.Cargoitem)))
                {
                    // Failing the gate removes an encounter that already exists, so losing a
                    // required item takes it out of the world on the next pass.
                    if (scriptedLocations.ContainsKey(encounterData.Encounterid))
                    {
                        scriptedLocations[encounterData.Encounterid].DestroyEncounter();
                        scriptedLocations.Remove(encounterData.Encounterid);
                    }
                    continue;
                }
            }

            // Obsolete rows are never created, and a new location also waits until the id is off
            // cooldown and the current server hour is inside its TimeSpawn window.
            if (!scriptedLocations.ContainsKey(encounterData.Encounterid) && !encounterData.IsObsolete)
            {
                if (!spawnedScriptedHostile.ContainsKey(encounterData.Encounterid) && IsTimeToSpawn(encounterData.TimeSpawn))
                {
                    EncounterLocationPoint location = CreateEncounterLocation(encounterData);
                    scriptedLocations.Add(encounterData.Encounterid, location);

                    // Notifications appear only on refresh passes, so the initial load populates
                    // the world silently.
                    if (isRefresh)
                        GUINotificationManager.Inst.AddLocationNotification(location.LocationId.ToString());
                }
            }
            else
            {
                // Relocation on scene transition happens only on a full init, so refresh passes
                // never move existing encounters. An obsolete row that was never created has none.
                if (!isRefresh && scriptedLocations.ContainsKey(encounterData.Encounterid))
                {
                    // ResetState runs before the move, so the encounter starts fresh at its new
                    // position.
                    EncounterLocationPoint encounter = scriptedLocations[encounterData.Encounterid];
                    foreach (MoveConditions condition in encounterData.MOVECONDITIONS)
                    {
                        if (condition == MoveConditions.SceneTransition)
                        {
                            encounter.ResetState();
                            MoveEncounterToRandomProximityRange(encounter);
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// No gating in the editor: every non-obsolete row not yet present gets a point at its fixed
    /// Location.
    /// </summary>
    public void ProcessLocationInEditor(List<ScriptedEncounterData> scriptedData, Dictionary<int, EncounterLocationPoint> scriptedLocations)
    {
        foreach (ScriptedEncounterData encounterData in scriptedData)
        {
            if (!scriptedLocations.ContainsKey(encounterData.Encounterid) && !encounterData.IsObsolete)
            {
                EncounterLocationPoint location = CreateEncounterLocationInEditor(encounterData);
                scriptedLocations.Add(encounterData.Encounterid, location);
            }
        }
    }

    /// <summary>
    /// Uses the same item gate as scripted rows; a failing row loses its area object, and cooldowns
    /// and spawn hours are checked later, when a beat spawns from the area.
    /// </summary>
    private void ProcessRandomArea(List<PlayerData.Inventory.ItemSaveData> playerKeyitems, Dictionary<int, string> playerCargoitems,
        List<RandomEncounterData> randomdataList, Dictionary<int, EncounterRandomArea> randomAreas)
    {
        foreach (RandomEncounterData encounterData in randomdataList)
        {
            if (encounterData.Keyitem.Count > 0 || encounterData.Keyitem1.Count > 0 || encounterData.Keyitem2.Count > 0 || encounterData.Cargoitem.Count > 0)
            {
                if (!((IsEncounterMatchKeyItem(playerKeyitems, encounterData.Keyitem, encounterData.Keyitem1.Count > 0 || encounterData.Keyitem2.Count > 0) ||
                    IsEncounterMatchKeyItem(playerKeyitems, encounterData.Keyitem1, true) ||
                    IsEncounterMatchKeyItem(playerKeyitems, encounterData.Keyitem2, true)) &&
                    IsEncounterMatchCargoItem(playerCargoitems, encounterData.Cargoitem)))
                {
                    if (randomAreas.ContainsKey(encounterData.Encounterid))
                    {
                        Destroy(randomAreas[encounterData.Encounterid].gameObject);
                        randomAreas.Remove(encounterData.Encounterid);
                    }
                    continue;
                }
            }

            // Obsolete rows get no area; an area that already exists is kept unchanged.
            if (!randomAreas.ContainsKey(encounterData.Encounterid) && !encounterData.IsObsolete)
            {
                EncounterRandomArea location = SpawnRandomEncounterObject(encounterData);
                randomAreas.Add(encounterData.Encounterid, location);
            }
        }
    }

    /// <summary>
    /// Random rows become location points directly in the editor, positioned at their data
    /// Location, with no area step.
    /// </summary>
    public void ProcessRandomEncounterInEditor(List<RandomEncounterData> randomdataList, Dictionary<int, EncounterLocationPoint> randomLocation)
    {
        foreach (RandomEncounterData encounterData in randomdataList)
        {
            if (!randomLocation.ContainsKey(encounterData.Encounterid) && !encounterData.IsObsolete)
            {
                EncounterLocationPoint location = CreateEncounterLocationInEditor(encounterData);
                randomLocation.Add(encounterData.Encounterid, location);
            }
        }
    }

    private bool IsEncounterMatchKeyItem(List<PlayerData.Inventory.ItemSaveData> playerKeys, List<string> encounterKeys, bool isOrCondition = false)
    {
        // An empty list must fail where other key lists are set, or the OR in the callers would
        // always pass; an empty list with none beside it passes.
        if (isOrCondition && encounterKeys.Count == 0)
        {
            return false;
        }

        // Every entry must hold, joined with AND; an entry starting with "!" requires the player
        // not to have that id. Example: [A, !B] passes only with A held and B absent. An empty
        // list with isOrCondition false returns true.
        bool checkKeyPass = true;
        foreach (string keyItemId in encounterKeys)
        {
            int keyIndex = 0;
            if (keyItemId.StartsWith("!"))
            {
                string keyitemName = keyItemId;
                keyitemName = keyitemName.Remove(0, 1);
                // FindIndex returns -1 when no treasury item has this id.
                keyIndex = playerKeys.FindIndex(0, i => i.Id == keyitemName);
                checkKeyPass &= keyIndex == -1;
            }
            else
            {
                keyIndex = playerKeys.FindIndex(0, i => i.Id == keyItemId);
                checkKeyPass &= keyIndex != -1;
            }
        }
        return checkKeyPass;
    }

    /// <summary>
    /// Works like the key item check, but matches the dictionary's values (item ids) and ignores
    /// its keys; an empty list returns true.
    /// </summary>
    private bool IsEncounterMatchCargoItem(Dictionary<int, string> playerCargo, List<string> encounterKeys)
    {
        bool checkKeyPass = true;
        foreach (string keyItemId in encounterKeys)
        {
            if (keyItemId.StartsWith("!"))
            {
                string keyitemName = keyItemId; 
                keyitemName = keyitemName.Remove(0, 1);
                // ContainsValue scans every cargo and warehouse entry.
                bool checkResult = playerCargo.ContainsValue(keyitemName);
                checkKeyPass &= !checkResult;
            }
            else
            {
                bool checkResult = playerCargo.ContainsValue(keyItemId);
                checkKeyPass &= checkResult;
            }
        }
        return checkKeyPass;
    }

    /// <summary>
    /// Builds the object, picks the point component, fills its text and data, then assigns an id
    /// offset and a position by location type.
    /// </summary>
    public EncounterLocationPoint CreateEncounterLocation(BaseEncounterData encounterData)
    {
        GameObject inst = new GameObject();
        inst.transform.SetParent(locationContainer, false);
        inst.layer = (int)Layer.Location;
        inst.AddComponent<BoxCollider>();
        inst.AddComponent<MoveAbleObject>();
        inst.name = encounterData.Introducetext;
        // Harvestid is checked first, so a row with both harvest and fleet ids gets the
        // harvestable component.
        if (encounterData.Harvestid != -1)
        {
            inst.AddComponent<HarvestableLocationPoint>();
        }
        else if (encounterData.Fleetid != -1 || encounterData.Merchantid != -1)
        {
            inst.AddComponent<BattleLocationPoint>();
        }

        // Picks up whichever point component was just added, through its EncounterLocationPoint
        // base.
        EncounterLocationPoint location = inst.GetComponent<EncounterLocationPoint>();
        location.LocationName = encounterData.Introducetext;
        location.LocationDescription = encounterData.Descriptiontext;
        location.EncounterData = encounterData;

        if (location.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
        {
            // Random ids are offset by 300000 and scripted ids by 200000;
            // CreateRandomEncounterLocationByID subtracts the same 300000 to find the area again.
            location.LocationId = 300000 + encounterData.Encounterid;

            // Non-hostile random points are placed at RANDOM_SPAWN_RANGE around the ship.
            if (!location.Hostility)
            {
                location.SetWorldCoordOriginPosition(GetWorldCoordRandomAroundPlayer(RANDOM_SPAWN_RANGE));
            }
            else
            {
                // Hostile points are moved further out until no port is within 2000 of them: the
                // first try is at 4800, then 5100, 5400, and so on, growing by 300 each retry.
                TravelController travelController = SceneController.Inst.GetGameController<TravelController>();
                WorldCoords randomGenerate = GetWorldCoordRandomAroundPlayer(RANDOM_SPAWN_RANGE);
                float radiant = 300f;
                while (travelController.portManager.IsNearestPortInRange(randomGenerate, 2000f))
                {
                    randomGenerate = GetWorldCoordRandomAroundPlayer(RANDOM_SPAWN_RANGE + radiant);
                    radiant += 300f;
                }
                location.SetWorldCoordOriginPosition(randomGenerate);
            }
        }
        if (location.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
        {
            location.LocationId = 200000 + encounterData.Encounterid;
            // Scripted points are placed from their data Location and proximity range, with a
            // fallback near the player.
            MoveEncounterToRandomProximityRange(location);
        }
        return location;
    }

    /// <summary>
    /// Editor variant with no MoveAbleObject and no randomness: both location types use the row's
    /// fixed Location.
    /// </summary>
    public EncounterLocationPoint CreateEncounterLocationInEditor(BaseEncounterData encounterData)
    {
        GameObject inst = new GameObject();
        inst.transform.SetParent(locationContainer, false);
        inst.layer = (int)Layer.Location;
        inst.AddComponent<BoxCollider>();
        inst.name = encounterData.Introducetext;
        if (encounterData.Harvestid != -1)
        {
            inst.AddComponent<HarvestableLocationPoint>();
        }
        else if (encounterData.Fleetid != -1 || encounterData.Merchantid != -1)
        {
            inst.AddComponent<BattleLocationPoint>();
        }

        EncounterLocationPoint location = inst.GetComponent<EncounterLocationPoint>();
        location.LocationName = encounterData.Introducetext;
        location.LocationDescription = encounterData.Descriptiontext;
        location.EncounterData = encounterData;
        if (location.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
        {
            location.LocationId = 300000 + encounterData.Encounterid;
            location.SetWorldCoordOriginPosition(new WorldCoords(encounterData.Location));
        }
        if (location.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
        {
            location.LocationId = 200000 + encounterData.Encounterid;
            location.SetWorldCoordOriginPosition(new WorldCoords(encounterData.Location));
        }
        return location;
    }

    /// <summary>
    /// Turns a 300000-offset location id back into an Encounterid. It returns null when no area
    /// exists, and throws from Dictionary.Add if a location for that id is already registered.
    /// Unlike beat spawns, it neither queues hostiles nor changes counts.
    /// </summary>
    public EncounterLocationPoint CreateRandomEncounterLocationByID(int locationId)
    {
        int id = locationId - 300000;
        if (randomEncounterAreas.ContainsKey(id))
        {
            EncounterLocationPoint location = CreateEncounterLocation(randomEncounterAreas[id].EncounterData);
            randomEncounterLocations.Add(id, location);
            // Expiry is Time.time plus LengthOfStay minutes converted to seconds.
            randomEncountersExpiredTimes.Add(id, Time.time + (((RandomEncounterData)location.EncounterData).LengthOfStay * 60f));
            return location;
        }
        return null;
    }

    /// <summary>
    /// Creates the trigger area for one random row at the row's fixed Location, converted from
    /// world coordinates to a scene position.
    /// </summary>
    private EncounterRandomArea SpawnRandomEncounterObject(RandomEncounterData encounterData)
    {
        GameObject inst = new GameObject();
        inst.transform.SetParent(transform, false);
        inst.layer = (int)Layer.Location;
        inst.AddComponent<BoxCollider>();
        inst.AddComponent<MoveAbleObject>();
        inst.name = encounterData.Introducetext + "_Random_Object_" + encounterData.Encounterid.ToString();
        inst.transform.position = WorldOriginManager.GetScenePosFromWorldCoords(new WorldCoords(encounterData.Location));
        EncounterRandomArea randomArea = inst.AddComponent<EncounterRandomArea>();
        // Area Id uses the same 300000 offset as random location ids.
        randomArea.Id = 300000 + encounterData.Encounterid;
        randomArea.EncounterData = encounterData;
        return randomArea;
    }

    /// <summary>
    /// Only scripted data is moved; other data leaves the point untouched. With a Location and a
    /// Proximityrange of 500, each axis gets an offset between -500 and 500. If that spot lands
    /// within half the interact range of the ship, or the row has no Location, the point falls back
    /// to a random spot near the player.
    /// </summary>
    public void MoveEncounterToRandomProximityRange(EncounterLocationPoint encounterLocation)
    {
        if (encounterLocation.EncounterData is ScriptedEncounterData)
        {
            ScriptedEncounterData scriptedData = (ScriptedEncounterData)encounterLocation.EncounterData;
            bool isRetry = false;

            if (scriptedData.Location.Count != 0)
            {
                WorldCoords newPos = new WorldCoords(scriptedData.Location);
                if (scriptedData.Proximityrange > 0)
                {
                    newPos = newPos + new Vector2(UnityEngine.Random.Range(-scriptedData.Proximityrange, scriptedData.Proximityrange),
                                 UnityEngine.Random.Range(-scriptedData.Proximityrange, scriptedData.Proximityrange));

                    // Distance is measured in scene space, after converting the candidate world
                    // coordinate to a scene position.
                    if (Vector3.Distance(WorldOriginManager.GetScenePosFromWorldCoords(newPos), PlayerManager.Inst.Airship.GetPlayerShip().Position()) <=
                        encounterLocation.InteractRange / 2)
                    {
                        isRetry = true;
                    }
                    else
                    {
                        encounterLocation.SetWorldCoordOriginPosition(newPos);
                    }
                }
                else
                {
                    // A Proximityrange of 0 or less places the encounter exactly at its data
                    // Location, with no check against the player's distance.
                    encounterLocation.SetWorldCoordOriginPosition(newPos);
                }
            }
            else
            {
                isRetry = true;
            }

            if (isRetry)
            {
                // The fallback distance is just past half the interact range; for example,
                // InteractRange 200 gives 110 units from the ship.
                encounterLocation.SetWorldCoordOriginPosition(
                    GetWorldCoordRandomAroundPlayer(encounterLocation.InteractRange / 2f + 10));
            }
        }
    }

    /// <summary>
    /// Runs once per frame-style tick, since it subtracts Time.deltaTime. It reveals queued
    /// hostiles, expires both cooldown maps, re-checks spawn hours when the hour changes and runs
    /// the hostile-delay countdown.
    /// </summary>
    public void UpdateEncounter()
    {
        if (hostileQueue.Count > 0)
        {
            TimeSpan timeLater = ServerTime.Inst.GetEraDateTime() - lastSpawnHostiletTime;
            // At most the head of the queue is handled per call, and only 40 server minutes after
            // the last reveal. A head outside its spawn hours is still dropped, stays hidden and
            // unavailable, and does not reset the clock.
            if (timeLater.TotalMinutes >= 40)
            {
                // check time spawn condition
                if (IsTimeToSpawn(hostileQueue[0].EncounterData.TimeSpawn))
                {
                    hostileQueue[0].IsLocationAvailable = true;
                    // In battle mode the point becomes available but stays invisible.
                    if (SceneController.Inst.GetGameController<TravelController>().CurrentGameMode != AbstractGameModeController.GameMode.BATTLE)
                        hostileQueue[0].SetVisibleRenderingEncounter(true);

                    lastSpawnHostiletTime = ServerTime.Inst.GetEraDateTime();
                }
                hostileQueue.RemoveAt(0);
            }
        }

        if (spawnedRandomHostile.Count > 0)
        {
            // Expired keys are collected first and removed afterwards, because removing during
            // enumeration would throw.
            foreach (int key in spawnedRandomHostile.Keys)
            {
                if (ServerTime.Inst.GetEraDateTime() >= spawnedRandomHostile[key])
                {
                    removeEncounterKeyList.Add(key);
                }
            }
            if (removeEncounterKeyList.Count > 0)
            {
                for (int i = removeEncounterKeyList.Count - 1; i >= 0; i--)
                {
                    spawnedRandomHostile.Remove(removeEncounterKeyList[i]);
                }
                removeEncounterKeyList.Clear();
            }
        }

        if (spawnedScriptedHostile.Count > 0)
        {
            bool isNeedRespawn = false;
            foreach (int key in spawnedScriptedHostile.Keys)
            {
                if (ServerTime.Inst.GetEraDateTime() >= spawnedScriptedHostile[key])
                {
                    isNeedRespawn = true;
                    removeEncounterKeyList.Add(key);
                }
            }
            if (removeEncounterKeyList.Count > 0)
            {
                for (int i = removeEncounterKeyList.Count - 1; i >= 0; i--)
                {
                    spawnedScriptedHostile.Remove(removeEncounterKeyList[i]);
                }
                removeEncounterKeyList.Clear();
            }

            // An expired scripted cooldown triggers a refresh pass so the encounter can be
            // recreated, with a notification.
            if (isNeedRespawn == true)
            {
                List<PlayerData.Inventory.ItemSaveData> playerKeyitems = PlayerManager.Inst.Inventory.GetAllTreasuryItems();
                Dictionary<int, string> playerCargoitems = PlayerManager.Inst.Inventory.GetFleetCargoAndWarehouseItems();

                ProcessScriptedLocation(playerKeyitems, playerCargoitems, 
                    ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList, scriptedEncounterLocations, true);
            }
        }

        // Hour changes are detected by comparison, so a jump of several hours still triggers only
        // one pass.
        int currentHour = ServerTime.Inst.GetEraDateTime().Hour;
        if (currentHour != prevTimeHour)
        {
            prevTimeHour = currentHour;
            ProcessEncounterByTime();
            CheckSpawnWhaleSpotting();
        }

        if (delayedSpawnRandomHostileEncounter > 0)
        {
            delayedSpawnRandomHostileEncounter -= Time.deltaTime;
            // Once the countdown crosses zero, the caps are restored from the serialized limits,
            // and the outer check keeps this from running again.
            if (delayedSpawnRandomHostileEncounter <= 0)
            {
                overridewMinimumHostileEncounters = minimumHostileEncounters;
                overridewMaximumHostileEncounters = maximumHostileEncounters;
            }
        }
    }

    /// <summary>
    /// Counts what is already near the player, draws a budget, fills categories below their
    /// minimum, then up to their maximum, and spends any remaining budget on spectacle areas.
    /// </summary>
    public void ProcessRandomEncounterBeat(Vector3 playerPos, Dictionary<Collider, AbstractLocationPoint> locationsInArea)
    {
        CheckEncounterAmount(locationsInArea);

        // Integer Random.Range excludes its upper bound, so the +1 makes the maximum reachable;
        // minimum 0 and maximum 2 give 0, 1 or 2.
        int amountToSpawn = UnityEngine.Random.Range(minimumSpawnAmount, maximumSpawnAmount + 1);

        // important! : first priority is minimum encounter types

        // first try to spawn encounter with less than min
        SpawnEncounterAsExpectedAmount(playerPos, ref amountToSpawn,
            overridewMinimumHostileEncounters, minimumPassiveEncounters, minimumHavestableEncounters, minimumSpectacleEncounters);
        // then try to spawn encounter with less than max
        SpawnEncounterAsExpectedAmount(playerPos, ref amountToSpawn,
            overridewMaximumHostileEncounters, maximumPassiveEncounters, maximumHavestableEncounters, maximumSpectacleEncounters);

        // special spawn spectacle
        if (amountToSpawn > 0)
        {
            // Spectacle areas are drawn only if budget remains and the spectacle count is still
            // below its maximum.
            if (currentSpectacleEncountersAmount < maximumSpectacleEncounters)
            {
                SpawnSpectacleAsMaximumAmount(playerPos, ref amountToSpawn);
            }
        }
    }

    // remove all hostile random encounters
    public void ClearHostileRandomEncounter()
    {
        // Hostility is read from each location point, and removal happens after enumeration ends;
        // cooldown entries are left in place, so these ids stay blocked.
        foreach (var encounter in randomEncounterLocations)
        {
            if (encounter.Value.Hostility == true)
            {
                removingRandomLocation.Add(encounter.Key);
            }
        }

        if (removingRandomLocation.Count > 0)
        {
            foreach (int id in removingRandomLocation)
            {
                var location = randomEncounterLocations[id];
                RemoveRandomEncounter(location);
            }
            removingRandomLocation.Clear();
        }
    }

    // spawn at minimum if there is no encounter around
    public void ForceSpawnRandomEncounterAtMinimum(Vector3 playerPos, Dictionary<Collider, AbstractLocationPoint> locationsInArea)
    {
        // Acts only when no random encounter of any category is counted near the player; it then
        // uses the full maximumSpawnAmount budget with the minimum caps only.
        CheckEncounterAmount(locationsInArea);

        if (currentHarvestEncountersAmount == 0 &&
            currentHostileEncountersAmount == 0 &&
            currentPassiveEncountersAmount == 0 &&
            currentSpectacleEncountersAmount == 0)
        {
            int amountToSpawn = maximumSpawnAmount;

            SpawnEncounterAsExpectedAmount(playerPos, ref amountToSpawn,
            overridewMinimumHostileEncounters, minimumPassiveEncounters, minimumHavestableEncounters, minimumSpectacleEncounters);
        }
    }

    // spawn harvestable encounters up to the minimum amount
    public void ForceSpawnHarvestableEncounter(Vector3 playerPos)
    {
        // The iteration count is fixed by the harvest count on entry: current 0 and minimum 2 give
        // two attempts. Each attempt collects harvest rows whose area holds the ship and that are
        // neither spawned nor on cooldown, ignoring spawn hours, and places the pick 2500 from the
        // ship.
        List<RandomEncounterData> randomEncounterInRange = new List<RandomEncounterData>();
        // loop for harvestable amount
        for (int i = currentHarvestEncountersAmount; i < minimumHavestableEncounters; i++)
        {
            foreach (var encounterArea in randomEncounterAreas)
            {
                EncounterRandomArea area = encounterArea.Value;
                RandomEncounterData encounterData = area.EncounterData;
                //only harvest
                if (encounterData.Harvestid != -1)
                {
                    area.UpdatePlayerPosition(playerPos);
                    if (area.IsPlayerShipEnter &&
                        !randomEncounterLocations.ContainsKey(encounterData.Encounterid) &&
                        !spawnedRandomHostile.ContainsKey(encounterData.Encounterid))
                    {
                        randomEncounterInRange.Add(encounterData);
                    }
                }
            }
            if (randomEncounterInRange.Count > 0)
            {
                RandomSpawnRandomEncounter(randomEncounterInRange).SetWorldCoordOriginPosition(GetWorldCoordRandomAroundPlayer(2500f));
            }
            randomEncounterInRange.Clear();
        }
    }

    public WorldCoords GetWorldCoordRandomAroundPlayer(float radiant) {

        // Picks ahead of or behind the ship with equal chance, then turns that direction about the
        // vertical axis by an integer angle from -120 to 120 degrees.
        int forwardOrBackword = UnityEngine.Random.Range(0, 2);
        int angle = UnityEngine.Random.Range(-120, 121);
        Vector3 generateDir = PlayerManager.Inst.Airship.GetPlayerShip().transform.forward;
        if (forwardOrBackword > 0)
            generateDir *= -1f;

        generateDir = Quaternion.Euler(0f, angle, 0f) * generateDir;
        Vector3 generatePos = PlayerManager.Inst.Airship.GetPlayerShip().Position() + generateDir * radiant;
        // The candidate scene position is converted to world coordinates for the landmass check.
        WorldCoords sceneCoord = WorldOriginManager.GetWorldCoordsFromScenePos(generatePos);

        // keep within the warning boundary of the nearest landmass
        WorldCoords? nearestLandmass = LandscapeManager.Inst.GetNearestAllLandmassByWorldCoords(sceneCoord);
        // A point farther than PLAYER_WARNING_BOUNDARY from the nearest landmass is recomputed
        // through WorldMap.CalculateMovementVector, using the island as origin and a distance of
        // the boundary minus 1.
        if (WorldCoords.Distance(sceneCoord, nearestLandmass.Value) > StreamingIslandLocationPoint.PLAYER_WARNING_BOUNDARY)
        {
            Vector3 islandPos = WorldOriginManager.GetScenePosFromWorldCoords(nearestLandmass.Value);
            Vector3? movePos = WorldMap.CalculateMovementVector(islandPos, generatePos, islandPos, StreamingIslandLocationPoint.PLAYER_WARNING_BOUNDARY - 1f);
            sceneCoord = WorldOriginManager.GetWorldCoordsFromScenePos(movePos.Value);
        }
        return sceneCoord;
    }

    private EncounterLocationPoint RandomSpawnRandomEncounter(List<RandomEncounterData> randomEncounterInRange)
    {
        // Uniform pick over the candidates; duplicates are not possible because candidates come
        // from dictionary entries that are each checked once per attempt.
        int selectedIndex = UnityEngine.Random.Range(0, randomEncounterInRange.Count);
        EncounterLocationPoint locationPoint = CreateEncounterLocation(randomEncounterInRange[selectedIndex]);
        randomEncounterLocations.Add(locationPoint.BaseId, locationPoint);
        // Registers the point and its Time.time expiry under BaseId, the key the spawn checks test
        // through Encounterid.
        randomEncountersExpiredTimes.Add(locationPoint.BaseId, Time.time + (((RandomEncounterData)locationPoint.EncounterData).LengthOfStay * 60f));

        // update spawned amount
        if (locationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE))
        {
            // has hostility flag
            if (locationPoint.Hostility)
            {
                locationPoint.IsLocationAvailable = false;
                locationPoint.SetVisibleRenderingEncounter(false);
                hostileQueue.Add(locationPoint);
            }
            else
            {
                currentPassiveEncountersAmount++;
            }
        }
        // The flags are checked independently, so a point with several flags raises several
        // counts.
        if (locationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.HARVEST))
        {
            currentHarvestEncountersAmount++;
        }
        if (locationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.SPECTACLES))
        {
            currentSpectacleEncountersAmount++;
        }

        return locationPoint;
    }
    /// <summary>
    /// Spectacle counterpart: it registers in the spectacle maps and raises only the spectacle
    /// count, with no queue or cooldown handling.
    /// </summary>
    private EncounterLocationPoint RandomSpawnRandomSpectacle(List<RandomEncounterData> randomSpectacleInRange)
    {
        int selectedIndex = UnityEngine.Random.Range(0, randomSpectacleInRange.Count);
        EncounterLocationPoint locationPoint = CreateEncounterLocation(randomSpectacleInRange[selectedIndex]);
        randomSpectacleLocations.Add(locationPoint.BaseId, locationPoint);
        randomSpectaclesExpiredTimes.Add(locationPoint.BaseId, Time.time + (((RandomEncounterData)locationPoint.EncounterData).LengthOfStay * 60f));

        // update spectacle amount
        if (locationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.SPECTACLES))
        {
            currentSpectacleEncountersAmount++;
        }
        return locationPoint;
    }

    /// <summary>
    /// Recounts from scratch from the player's area snapshot; only RANDOM_ENCOUNTER points are
    /// counted, and a point counts once for each flag it carries.
    /// </summary>
    private void CheckEncounterAmount(Dictionary<Collider, AbstractLocationPoint> locationsInArea)
    {
        currentHarvestEncountersAmount = 0;
        currentHostileEncountersAmount = 0;
        currentPassiveEncountersAmount = 0;
        currentSpectacleEncountersAmount = 0;

        foreach (KeyValuePair<Collider, AbstractLocationPoint> location in locationsInArea)
        {
            if (location.Value.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
            {
                EncounterLocationPoint randomLocation = location.Value as EncounterLocationPoint;
                if (randomLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE))
                {
                    if (randomLocation.Hostility)
                        currentHostileEncountersAmount++;
                    else
                        currentPassiveEncountersAmount++;
                }
                if (randomLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.HARVEST))
                {
                    currentHarvestEncountersAmount++;
                }
                if (randomLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.SPECTACLES))
                {
                    currentSpectacleEncountersAmount++;
                }
            }
        }
    }

    /// <summary>
    /// Each attempt rebuilds the candidate list from all areas and spawns one random pick. The
    /// budget is reduced only by successful attempts, so a failed attempt costs nothing: a budget
    /// of 2 with one success leaves 1 for the next pass.
    /// </summary>
    private void SpawnEncounterAsExpectedAmount(Vector3 playerPos, ref int amountToSpawn, int hostileAmount, int passiveAmount, int havestableAmount, int spectacleAmount)
    {
        List<RandomEncounterData> randomEncounterInRange = new List<RandomEncounterData>();
        int spawnedDone = 0;
        for (int i = 0; i < amountToSpawn; i++)
        {
            foreach (var encounterArea in randomEncounterAreas)
            {
                EncounterRandomArea area = encounterArea.Value;
                RandomEncounterData encounterData = area.EncounterData;
                // Fleet rows are capped by the row's own Hostility flag; rows with neither a fleet
                // id nor a harvest id skip every cap.
                if (encounterData.Fleetid != -1)
                {
                    if (encounterData.Hostility == true)
                    {
                        if (currentHostileEncountersAmount >= hostileAmount)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (currentPassiveEncountersAmount >= passiveAmount)
                        {
                            continue;
                        }
                    }
                }

                if (encounterData.Harvestid != -1)
                {
                    // Harvest rows with a Lootlist count against the harvest cap; those without
                    // one count against the spectacle cap.
                    if (encounterData.Lootlist != -1)
                    {
                        if (currentHarvestEncountersAmount >= havestableAmount)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (currentSpectacleEncountersAmount >= spectacleAmount)
                        {
                            continue;
                        }
                    }
                }

                // The area must learn the ship position before IsPlayerShipEnter is read.
                area.UpdatePlayerPosition(playerPos);
                if (area.IsPlayerShipEnter &&
                    !randomEncounterLocations.ContainsKey(encounterData.Encounterid) &&
                    !spawnedRandomHostile.ContainsKey(encounterData.Encounterid) &&
                    IsTimeToSpawn(encounterData.TimeSpawn))
                {
                    randomEncounterInRange.Add(encounterData);
                }
            }
            if (randomEncounterInRange.Count > 0)
            {
                RandomSpawnRandomEncounter(randomEncounterInRange);
                spawnedDone++;
            }
            randomEncounterInRange.Clear();
        }
        amountToSpawn -= spawnedDone;
    }

    // special spawn spectacle
    private void SpawnSpectacleAsMaximumAmount(Vector3 playerPos, ref int amountToSpawn)
    {
        List<RandomEncounterData> randomSpectacleInRange = new List<RandomEncounterData>();
        int spawnedDone = 0;
        for (int i = 0; i < amountToSpawn; i++)
        {
            foreach (var encounterArea in randomSpectacleAreas)
            {
                EncounterRandomArea area = encounterArea.Value;
                RandomEncounterData encounterData = area.EncounterData;
                if (currentSpectacleEncountersAmount >= maximumSpectacleEncounters)
                {
                    return;
                }
                area.UpdatePlayerPosition(playerPos);
                if (area.IsPlayerShipEnter &&
                    !randomSpectacleLocations.ContainsKey(encounterData.Encounterid))
                    randomSpectacleInRange.Add(encounterData);
            }
            if (randomSpectacleInRange.Count > 0)
            {
                RandomSpawnRandomSpectacle(randomSpectacleInRange);
                spawnedDone++;
            }
            randomSpectacleInRange.Clear();
        }
        amountToSpawn -= spawnedDone;
    }

    /// <summary>
    /// Removes random encounters and spectacles whose Time.time expiry has passed; the two loops
    /// share one scratch list, which is cleared between them.
    /// </summary>
    private void ProcessRandomEncounterExpired()
    {
        float time = Time.time;
        foreach (var encounter in randomEncountersExpiredTimes)
        {
            if (time > encounter.Value)
            {
                removingRandomLocation.Add(encounter.Key);
            }
        }

        if (removingRandomLocation.Count > 0)
        {
            foreach (int id in removingRandomLocation)
            {
                // Keys come from the expiry map, which is removed in step with the location map,
                // so the lookup finds the point.
                var location = randomEncounterLocations[id];
                RemoveRandomEncounter(location);
            }
            removingRandomLocation.Clear();
        }

        foreach (var spectacle in randomSpectaclesExpiredTimes)
        {
            if (time > spectacle.Value)
            {
                removingRandomLocation.Add(spectacle.Key);
            }
        }

        if (removingRandomLocation.Count > 0)
        {
            foreach (int id in removingRandomLocation)
            {
                var location = randomSpectacleLocations[id];
                RemoveRandomSpectacle(location);
            }
            removingRandomLocation.Clear();
        }
    }

    /// <summary>
    /// Hourly pass: scripted and random points are shown and made available only within their spawn
    /// hours.
    /// </summary>
    private void ProcessEncounterByTime()
    {
        foreach (KeyValuePair<int, EncounterLocationPoint> scriptedLocation in scriptedEncounterLocations)
        {
            bool isValidTime = IsTimeToSpawn(scriptedLocation.Value.EncounterData.TimeSpawn);
            scriptedLocation.Value.IsLocationAvailable = isValidTime;
            scriptedLocation.Value.SetVisibleRenderingEncounter(isValidTime);
        }

        foreach (KeyValuePair<int, EncounterLocationPoint> randomLocation in randomEncounterLocations)
        {
            // Queued hostiles are skipped so that only the queue reveals them.
            if (!hostileQueue.Contains(randomLocation.Value))
            {
                bool isValidTime = IsTimeToSpawn(randomLocation.Value.EncounterData.TimeSpawn);
                randomLocation.Value.IsLocationAvailable = isValidTime;
                randomLocation.Value.SetVisibleRenderingEncounter(isValidTime);
            }
        }
    }

    /// <summary>
    /// Fewer than two entries means any hour. Otherwise it is a start-inclusive, end-exclusive hour
    /// window that wraps past midnight when the end is not after the start: [22, 4] covers 22, 23
    /// and 0 to 3, and [5, 5] takes the wrap branch and covers every hour.
    /// </summary>
    public bool IsTimeToSpawn(List<int> timeSpawn)
    {
        // all time anytime
        if (timeSpawn.Count < 2)
        {
            return true;
        }
        else
        {
            int currentTime = ServerTime.Inst.GetEraDateTime().Hour;
            if (timeSpawn[1] > timeSpawn[0])
            {
                return currentTime >= timeSpawn[0] && currentTime < timeSpawn[1];
            }
            else
            {
                return currentTime >= timeSpawn[0] || currentTime < timeSpawn[1];
            }
        }
    }

    /// <summary>
    /// Set in Awake from the active scene name; when true, the hostile queue and cooldown maps are
    /// not created there.
    /// </summary>
    private bool isEditor;

    private void CheckSpawnWhaleSpotting()
    {
        float whaleSpottingBonus = 0;
        // Sums every global percent bonus from officers for this performance type.
        List<float> whaleSpottingValue = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.WhaleSpotting, ModTypes.Percent);
        for (int i = 0; i < whaleSpottingValue.Count; i++)
            whaleSpottingBonus += whaleSpottingValue[i];
        // check if have bonus
        int rand = UnityEngine.Random.Range(1, 100);
        if(whaleSpottingBonus > 0 && rand <= whaleSpottingBonus)
        {
            ScriptedEncounterData whaleEncounterData = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList[80];
            // Only one instance at a time: nothing is created while its Encounterid is registered,
            // and item gates and cooldowns are not applied.
            if (whaleEncounterData != null && !scriptedEncounterLocations.ContainsKey(whaleEncounterData.Encounterid))
            {
                EncounterLocationPoint location = CreateEncounterLocation(whaleEncounterData);
                
                // Replaces the position CreateEncounterLocation gave it with a random spot 2500
                // from the ship.
                location.SetWorldCoordOriginPosition(GetWorldCoordRandomAroundPlayer(2500f));
                this.ScriptedEncounterLocations.Add(whaleEncounterData.Encounterid, location);
            }
        }
    }

    /// <summary>
    /// Saves both cooldown maps to the session, the counterpart of the one-time load in
    /// InitEncounterLocations.
    /// </summary>
    public void SetAndSaveSpawnedEncounter()
    {
        PlayerManager.Inst.GameSession.SetAndSaveSpawnedEncounter(spawnedRandomHostile, spawnedScriptedHostile);
    }
}
