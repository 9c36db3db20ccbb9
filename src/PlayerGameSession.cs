/*
 * Holds the player's in-progress game session in the save store: game mode, last location, rest
 * time, current objective, per-ship state for the flagship and two escort slots, fleet resources,
 * and spawned encounter timestamps. Load and LoadRuntime fill the store through the base class,
 * then InitLinkingObject copies its values into fields and notifies the storyline manager.
 * OnBeforeSave gathers live values from PlayerManager and writes them to the store. CreateDefault
 * wipes the store and writes a fresh session. The Get and Set helpers in between keep single
 * values in sync between fields and store.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class PlayerGameSession : BasePlayerSaveObject
{
    private readonly string GAMESESSION_DB_TABLE_NAME = "GameSession";
    private readonly string HOWTOPLAY_DB_TABLE_NAME = "HowToPlay";
    private readonly string STORYLINE_DB_TABLE_NAME = "Storyline";

    private readonly string GAMESESSION_DB_PLAYER_FLAGSHIP_ENTRY_NAME = "PlayerFlagshipState";
    private readonly string GAMESESSION_DB_PLAYER_FIRST_ESCORT_ENTRY_NAME = "PlayerFirstEscortState";
    private readonly string GAMESESSION_DB_PLAYER_SECOND_ESCORT_ENTRY_NAME = "PlayerSecondEscortState";
    private readonly string GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME = "PlayerFleetResourceState";

    private readonly string GAME_STATE_DB_ENTRY_NAME = "GameState";
    private readonly string LastRestTimeEntry = "LastRestTime";
    private readonly string CurrentObjectiveIDEntry = "CurrentObjectiveItemID";

    private int currentGameMode;
    /// <summary>
    /// InitLinkingObject falls back to 100000 when the entry is absent. CreateDefault sets -1, and
    /// OnBeforeSave writes -1 when the fleet has no location point.
    /// </summary>
    private int lastLocationId = 0;//default ship pointer
    private string currentObjectiveItemID = "";
    private long lastRestTime = 0;

    private AirshipGameSession[] playerAirshipGameSessions;
    private FleetResourceGameSession playerFleetResourceGameSession;

    /// <summary>
    /// Round-trip "O" format, paired with ParseExact and DateTimeStyles.RoundtripKind in the
    /// getters, so a DateTime written here reads back with the same ticks and Kind.
    /// </summary>
    private const string FMT = "O";

    /// <summary>
    /// Both dictionaries store encounter IDs as int strings and spawn times as "O" strings, because
    /// the store only persists string dictionaries. SetAndSaveSpawnedEncounter and the two getters
    /// convert in each direction.
    /// </summary>
    private Dictionary<string, string> spawnedRandomHostileDictString;
    private Dictionary<string, string> spawnedScriptedHostileDictString;

    public int CurrentGameMode
    {
        get { return currentGameMode; }
    }
    public int LastLocation
    {
        get { return lastLocationId; }
        set { lastLocationId = value; }
    }
    public AirshipGameSession[] PlayerAirshipGameSessions
    {
        get { return playerAirshipGameSessions; }
    }
    public FleetResourceGameSession PlayerFleetResourceGameSession
    {
        get { return playerFleetResourceGameSession; }
    }
    /// <summary>
    /// Saved state of one airship slot. PartsIntegrity maps each part's UUID string to its
    /// integrity as a string, and is filled by SetPlayerAirshipGameSession.
    /// </summary>
    public class AirshipGameSession
    {
        private Dictionary<string, string> partsIntegrity;
        private int shipPower;
        private int shipMorale;
        private int shipCrew;
        private int shipShield;

        public Dictionary<string, string> PartsIntegrity
        {
            get
            {
                return partsIntegrity;
            }

            set
            {
                partsIntegrity = value;
            }
        }
        public int ShipPower
        {
            get
            {
                return shipPower;
            }

            set
            {
                shipPower = value;
            }
        }
        public int ShipMorale
        {
            get
            {
                return shipMorale;
            }

            set
            {
                shipMorale = value;
            }
        }
        public int ShipCrew
        {
            get
            {
                return shipCrew;
            }

            set
            {
                shipCrew = value;
            }
        }
        public int ShipShield
        {
            get
            {
                return shipShield;
            }

            set
            {
                shipShield = value;
            }
        }
    }

    /// <summary>
    /// Fleet resources as read from the store during InitLinkingObject or CreateDefault.
    /// OnBeforeSave writes live fleet values straight to the store and does not update this object.
    /// </summary>
    public class FleetResourceGameSession
    {
        private int fleetAmmo;
        private int fleetFuel;
        private int fleetMaterial;

        public int FleetAmmo
        {
            get
            {
                return fleetAmmo;
            }

            set
            {
                fleetAmmo = value;
            }
        }
        public int FleetFuel
        {
            get
            {
                return fleetFuel;
            }

            set
            {
                fleetFuel = value;
            }
        }
        public int FleetMaterial
        {
            get
            {
                return fleetMaterial;
            }

            set
            {
                fleetMaterial = value;
            }
        }
    }

    /// <summary>
    /// The session fields are only populated after InitLinkingObject runs. It must run after the
    /// base load so it reads the freshly loaded store.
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
    /// Reads every session field from the store, passing a fallback where the call takes one. For
    /// example, GameMode falls back to TRAVEL. It then rebuilds the airship slots and fleet
    /// resources and tells the storyline manager the session is ready.
    /// </summary>
    public void InitLinkingObject()
    {
        currentGameMode = GetInt(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "GameMode", (int)AbstractGameModeController.GameMode.TRAVEL);

        lastLocationId = GetInt(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "LastLocationId", 100000);

        lastRestTime = GetLong(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, LastRestTimeEntry);

        currentObjectiveItemID = GetString(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, CurrentObjectiveIDEntry);

        // Slot index maps to entry name: 0 is the flagship, 1 the first escort, 2 the second
        // escort. SaveShipSessionToDataBase uses the same mapping, so the two switches must stay
        // identical.
        playerAirshipGameSessions = new AirshipGameSession[(int)Airship.AirshipType.LENGTH];
        for (int i = 0; i < (int)Airship.AirshipType.LENGTH; i++)
        {
            string tableName = "";

            switch (i)
            {
                case 0:
                    tableName = GAMESESSION_DB_PLAYER_FLAGSHIP_ENTRY_NAME;
                    break;
                case 1:
                    tableName = GAMESESSION_DB_PLAYER_FIRST_ESCORT_ENTRY_NAME;
                    break;
                case 2:
                    tableName = GAMESESSION_DB_PLAYER_SECOND_ESCORT_ENTRY_NAME;
                    break;
            }

            playerAirshipGameSessions[i] = new AirshipGameSession
            {
                PartsIntegrity = GetDictionaryString(GAMESESSION_DB_TABLE_NAME, tableName, "PartsIntegrity"),
                ShipPower = GetInt(GAMESESSION_DB_TABLE_NAME, tableName, "ShipPower", 0),
                ShipMorale = GetInt(GAMESESSION_DB_TABLE_NAME, tableName, "ShipMorale", 0),
                ShipCrew = GetInt(GAMESESSION_DB_TABLE_NAME, tableName, "ShipCrew", 0),
                ShipShield = GetInt(GAMESESSION_DB_TABLE_NAME, tableName, "ShipShield", 0),
            };
        }

        spawnedRandomHostileDictString = GetDictionaryString(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "SpawnedRandomHostile");
        spawnedScriptedHostileDictString = GetDictionaryString(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "SpawnedScriptedHostile");

        playerFleetResourceGameSession = new FleetResourceGameSession
        {
            FleetAmmo = GetInt(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetAmmo", 0),
            FleetFuel = GetInt(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetFuel", 0),
            FleetMaterial = GetInt(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetMaterial", 0)
        };

        // Runs last, so the storyline update sees a fully loaded session.
        StoryLineManager.Inst.UpdateStorylineDataOnSessionLoaded();
    }

    /// <summary>
    /// Refreshes the in-memory slots from the live fleet, then writes slots, fleet resources, game
    /// state, objective and rest time to the store.
    /// </summary>
    protected override void OnBeforeSave()
    {
        //Get player airship
        Airship playerAirship = PlayerManager.Inst.Airship.GetPlayerShip();
        // With no player ship, nothing in the session is written on this save.
        if (playerAirship == null)
        {
            return;
        }

        AbstractGameModeController.GameMode mode = AbstractGameModeController.GetCurrentGameMode();
        currentGameMode = (int)mode;

        // Null-conditional chain: a fleet without a location point stores -1.
        lastLocationId = PlayerManager.Inst.Airship.Location.LocationPoint?.LocationId ?? -1;

        //Setup the Player Flagship State
        SetPlayerAirshipGameSession(playerAirship, (int)Airship.AirshipType.FLAGSHIP);

        //The setup the two escort states
        List<AirshipPointer> escortShips = PlayerManager.Inst.Airship.GetEscortShipsPointer();

        // Escort i goes to slot i + 1, so the first escort pointer fills slot 1. A pointer whose
        // ship is null is skipped, and that slot keeps whatever it held before.
        for (int i = 0; i < escortShips.Count; i++)
        {
            Airship escortAirship = escortShips[i].GetShip();
            if (escortAirship != null)
            {
                SetPlayerAirshipGameSession(escortAirship, i + 1);
            }
        }

        //Save fleet Resource to session
        Setint(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetAmmo", PlayerManager.Inst.Airship.FleetResource.CurrentFleetAmmo);
        Setint(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetFuel", PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel);
        Setint(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetMaterial", PlayerManager.Inst.Airship.FleetResource.CurrentFleetMaterial);

        // Writes every slot, including any that were skipped above, from the in-memory array.
        SaveShipSessionToDataBase();
        SceneController.Inst.GetGameController<TravelController>().encounterManager.SetAndSaveSpawnedEncounter();

        Setint(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "GameMode", currentGameMode);
        Setint(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "LastLocationId", lastLocationId);

        SaveCurrentObjectiveItemUUID();
        SaveLastRestTime();

        //We dont do anythin special for storyline here because anything related are executed on every if theres any update. 
        //see StoryLineManager.Inst.UpdateStorylineDataOnChange

    }

    /// <summary>
    /// Resets the fields, clears the store, then writes defaults. Clear must come before the
    /// writes, or it would erase them.
    /// </summary>
    public override void CreateDefault()
    {
        currentGameMode = (int)AbstractGameModeController.GameMode.TRAVEL;
        lastLocationId = -1;

        this.playerAirshipGameSessions = new AirshipGameSession[(int)Airship.AirshipType.LENGTH];
        for (int i = 0; i < (int)Airship.AirshipType.LENGTH; i++)
        {
            // Every slot starts with an empty parts map and the same value for morale, crew,
            // shield and power.
            this.playerAirshipGameSessions[i] = new AirshipGameSession
            {
                PartsIntegrity = new Dictionary<string, string>(),

                ShipMorale = 200000000,
                ShipCrew = 200000000,

                ShipShield = 200000000,
                ShipPower = 200000000
            };
        }

        this.spawnedRandomHostileDictString = new Dictionary<string, string>();
        this.spawnedScriptedHostileDictString = new Dictionary<string, string>();

        //Clear the ingame session db
        this.Clear();

        //Save the default ingame session
        this.SaveShipSessionToDataBase();
        this.SaveSpawnedEncounter();

        //Save default fleet Resource to session
        Setint(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetAmmo", 200000000);
        Setint(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetFuel", 200000000);
        Setint(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetMaterial", 200000000);

        // Read back from the values just written, so each fleet resource equals 200000000.
        this.playerFleetResourceGameSession = new FleetResourceGameSession
        {
            FleetAmmo = GetInt(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetAmmo", 0),
            FleetFuel = GetInt(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetFuel", 0),
            FleetMaterial = GetInt(GAMESESSION_DB_TABLE_NAME, GAMESESSION_DB_PLAYER_FLEET_RESOURCE_ENTRY_NAME, "FleetMaterial", 0),
        };

        //Save the rest of the game state
        Setint(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "GameMode", currentGameMode);
        Setint(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "LastLocationId", lastLocationId);

        //.. related to storyline
        SetLong(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, LastRestTimeEntry, 0); //no rest
        SetAndSaveCurrentObjectiveItemUUID("");

        // Flags the session as changed so the defaults are persisted.
        SetDataChanged();

        // Storyline defaults are created after the session defaults are in place.
        StoryLineManager.Inst.CreateDefault();
    }

    /// <summary>
    /// Each page has its own entry, "HowToPlay_" plus the page name. A Progress of 1 marks it as
    /// unlocked.
    /// </summary>
    public void SaveUnlockPageProgress(string unlockPage)
    {
        Setint(HOWTOPLAY_DB_TABLE_NAME, "HowToPlay_" + unlockPage, "Progress", 1);
    }

    public int GetUnlockPageProgress(string unlockPage)
    {
        // Passes 0 as the fallback, so a page never saved reads as 0.
        return GetInt(HOWTOPLAY_DB_TABLE_NAME, "HowToPlay_" + unlockPage, "Progress", 0);
    }

    public void SetStorylineSaveData(StoryLineData data)
    {
        // The act ID serves as both the entry name and the value name, so each act occupies one
        // entry in the storyline table.
        SetStorylineSaveData(StoryLineManager.TableName, data.ActID, data.ActID, data);
    }

    public StoryLineData GetStoryLineProgressViaActID(string actID)
    {
        return GetStorylineSaveData(StoryLineManager.TableName, actID, actID);
    }

    /// <summary>
    /// Takes the tick count from ServerTime and keeps the field and the store in step.
    /// </summary>
    public void SaveLastRestTime()
    {
        this.lastRestTime = ServerTime.Inst.GetLastRestTimeTicks();
        SetLong(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, LastRestTimeEntry, this.lastRestTime);
    }

    public void SetAndSaveCurrentObjectiveItemUUID(string uuid)
    {
        this.currentObjectiveItemID = uuid;
        SaveCurrentObjectiveItemUUID();
    }

    private void SaveCurrentObjectiveItemUUID()
    {
        SetString(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, CurrentObjectiveIDEntry, this.currentObjectiveItemID);
    }


    /// <summary>
    /// Rereads the stored ticks and refreshes the cached field, which GetRestTime then returns.
    /// </summary>
    public long GetInitRestTime()
    {
        return this.lastRestTime =GetLong(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, LastRestTimeEntry);
    }

    public string GetCurrentObjectiveItemUUID()
    {
        return this.currentObjectiveItemID;
    }

    public long GetRestTime()
    {
        return this.lastRestTime;
    }

    /// <summary>
    /// Rebuilds one slot's in-memory state from a live airship, without writing to the store. The
    /// slot must already exist, which InitLinkingObject or CreateDefault ensures, and index must be
    /// below AirshipType.LENGTH.
    /// </summary>
    private void SetPlayerAirshipGameSession(Airship airship, int index)
    {
        // Cleared first so parts removed from the ship don't linger. Dictionary.Add below throws
        // if two parts share a UUID string.
        this.playerAirshipGameSessions[index].PartsIntegrity.Clear();

        //The get the integrity of all the modules in the player airship
        foreach (GenericPart part in airship.PartSystem.PartList)
        {
            this.playerAirshipGameSessions[index].PartsIntegrity.Add(part.UUID.ToString(), part.CurrentIntegrity.ToString());
        }

        //The get the current resource limit in the player airship
        this.playerAirshipGameSessions[index].ShipMorale = airship.ResourceSystem.GetCurrentMorale();
        this.playerAirshipGameSessions[index].ShipCrew = airship.ResourceSystem.GetCurrentCrew();

        this.playerAirshipGameSessions[index].ShipShield = airship.ResourceSystem.CurrentShieldIntegrity;
        this.playerAirshipGameSessions[index].ShipPower = airship.ResourceSystem.GetCurrentPower();
    }

    /// <summary>
    /// Persists every slot in the array to its entry, using the same index-to-entry mapping as
    /// InitLinkingObject.
    /// </summary>
    private void SaveShipSessionToDataBase()
    {
        for (int i = 0; i < (int)Airship.AirshipType.LENGTH; i++)
        {
            string tableName = "";

            switch (i)
            {
                case 0:
                    tableName = GAMESESSION_DB_PLAYER_FLAGSHIP_ENTRY_NAME;
                    break;
                case 1:
                    tableName = GAMESESSION_DB_PLAYER_FIRST_ESCORT_ENTRY_NAME;
                    break;
                case 2:
                    tableName = GAMESESSION_DB_PLAYER_SECOND_ESCORT_ENTRY_NAME;
                    break;
            }

            SetDictionaryString(GAMESESSION_DB_TABLE_NAME, tableName, "PartsIntegrity", playerAirshipGameSessions[i].PartsIntegrity);

            Setint(GAMESESSION_DB_TABLE_NAME, tableName, "ShipMorale", playerAirshipGameSessions[i].ShipMorale);
            Setint(GAMESESSION_DB_TABLE_NAME, tableName, "ShipCrew", playerAirshipGameSessions[i].ShipCrew);

            Setint(GAMESESSION_DB_TABLE_NAME, tableName, "ShipShield", playerAirshipGameSessions[i].ShipShield);
            Setint(GAMESESSION_DB_TABLE_NAME, tableName, "ShipPower", playerAirshipGameSessions[i].ShipPower);
        }
    }

    /// <summary>
    /// Replaces both string dictionaries wholesale and persists them. For example, encounter 5
    /// becomes key "5", with its spawn time as an "O" string.
    /// </summary>
    public void SetAndSaveSpawnedEncounter(Dictionary<int, DateTime> spawnedRandomHostile, Dictionary<int, DateTime> spawnedScriptedHostile)
    {
        spawnedRandomHostileDictString = new Dictionary<string, string>();
        foreach (int key in spawnedRandomHostile.Keys)
        {
            spawnedRandomHostileDictString.Add(key.ToString(), spawnedRandomHostile[key].ToString(FMT));
        }

        spawnedScriptedHostileDictString = new Dictionary<string, string>();
        foreach (int key in spawnedScriptedHostile.Keys)
        {
            spawnedScriptedHostileDictString.Add(key.ToString(), spawnedScriptedHostile[key].ToString(FMT));
        }

        SaveSpawnedEncounter();
    }

    /// <summary>
    /// Writes whichever dictionaries are current: empty ones after CreateDefault, converted ones
    /// after SetAndSaveSpawnedEncounter.
    /// </summary>
    private void SaveSpawnedEncounter()
    {
        SetDictionaryString(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "SpawnedRandomHostile", spawnedRandomHostileDictString);
        SetDictionaryString(GAMESESSION_DB_TABLE_NAME, GAME_STATE_DB_ENTRY_NAME, "SpawnedScriptedHostile", spawnedScriptedHostileDictString);
    }

    /// <summary>
    /// Builds a new dictionary on each call, so callers can modify it without touching the stored
    /// strings. int.Parse and ParseExact throw if a stored key or time is not in the expected form.
    /// </summary>
    public Dictionary<int, DateTime> GetSpawnedRandomHostile()
    {
        Dictionary<int, DateTime> spawnedRandomHostile = new Dictionary<int, DateTime>();
        foreach (string key in spawnedRandomHostileDictString.Keys)
        {
            spawnedRandomHostile.Add(int.Parse(key), DateTime.ParseExact(spawnedRandomHostileDictString[key], FMT, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
        }
        return spawnedRandomHostile;
    }

    /// <summary>
    /// Same conversion as GetSpawnedRandomHostile, applied to the scripted encounters.
    /// </summary>
    public Dictionary<int, DateTime> GetSpawnedScriptedHostile()
    {
        Dictionary<int, DateTime> spawnedScriptedHostile = new Dictionary<int, DateTime>();
        foreach (string key in spawnedScriptedHostileDictString.Keys)
        {
            spawnedScriptedHostile.Add(int.Parse(key), DateTime.ParseExact(spawnedScriptedHostileDictString[key], FMT, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
        }
        return spawnedScriptedHostile;
    }
}
