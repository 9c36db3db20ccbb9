/*
 * Runs one battle encounter from setup to teardown. It gathers the player's flagship and escorts
 * and the enemy fleet, either reusing ships already placed at the encounter or creating new ones,
 * and binds them to the boarding, ramming, situation and AI helpers. While the state is GamePlay,
 * it checks for an end condition every third frame. When a side is down, surrendered or retreated,
 * one of three coroutines settles ship states, loot, captures and resources.
 * BattleConclusionSequence then chains the result panels, and TransitionToTravelSequence
 * dismantles the battle. The player and enemy ship lists share indices with their BattleRecordData
 * lists and with the per-ship loot and balloon lists, so all of them must be rebuilt together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Narrative;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Singleton-style battle coordinator; outside code reaches it through the static inst field and
/// drives it by calling InitBattleAirships or InitConversationAirships, then StartShipsBattle, then
/// UpdateBattleManager repeatedly.
/// </summary>
public class GameManager : MonoBehaviour {
  // Serialized fields
  [HeaderAttribute("GUI")]
  [SerializeField] private VictoryAndKeyItemPanel victoryAndKeyItemPanel = default;
  [SerializeField] private InGameBattleResultPanel inGameBattleResultPanel = default;
  [SerializeField] private ShipCapturePanel shipCapturePanel = default;
  [SerializeField] private SurrenderChangePanel surrenderChangePanel = default;
  /// <summary>
  /// Opened in view-only cargo mode after a player escape in which at least one escort went down.
  /// </summary>
  [SerializeField] private InventoryPanelV2 cargoManageOnRetreatPanel = default;
  /// <summary>
  /// Receives either the pre-rolled lootItems (SkipBattleToResult) or the accumulated
  /// battleLootItems (BattleConclusionSequence).
  /// </summary>
  [SerializeField] private SpoilOfWar.SpoilOfWarPanel spoilOfWarPanel = default;
  [SerializeField] private BoardingActionUI boardingActionUI = default;
  [SerializeField] private BattleUiController battleUi = default;
  /// <summary>
  /// Serves two purposes: it is the radius of the random spawn offset for new enemies, and it is
  /// the distance to which pre-placed active enemies farther away are pulled in.
  /// </summary>
  [SerializeField] private float spawnDistance = default;
  /// <summary>
  /// Parented to the player flagship during battle and sized to escortSurvivalDistance;
  /// CheckBattleResult reparents it to this object and hides it once the battle ends.
  /// </summary>
  [SerializeField] private RetreatRangeIndicator retreatRangeIndicator = default;
  [SerializeField] private BattleTurnBackPanel turnBackPanel = default;
  [SerializeField] private BattleRetreatStatusPanel retreatStatusPanel = default;
  
  [HeaderAttribute("Data")]
  [SerializeField] private List<PluggableAI.State> aiGoalStates = new List<PluggableAI.State>();
  
  [HeaderAttribute("Objects")]
  [SerializeField]
  public BalloonLoot[] balloonPrefabs;

  /// <summary>
  /// Set only by the first instance to run Awake; later instances leave it pointing at the first.
  /// </summary>
  public static GameManager inst;

  public List<Airship> EnemyAirships {
    get { return enemyAirships; }
  }

  public BattleUiController BattleUi {
    get => battleUi;
    set => battleUi = value;
  }

  /// <summary>
  /// True while the result or surrender coroutines run, and reset to false by StartShipsBattle and
  /// TransitionToTravel.
  /// </summary>
  public bool IsPlayingBattleResultProcess { get; private set; }

  // const values
  const int UPDATE_INTERVAL = 3;

  /// <summary>
  /// Base share of crew lost in battle that RecoveryShipResource returns; each ship's
  /// TotalCrewRecoveryRate is added, and the sum is capped at 1.
  /// </summary>
  private static float CREW_RECOVERY_RATE = .5f;


  /// <summary>
  /// Built only by InitAirShipFaction, keyed by every Faction enum value and filled by matching
  /// GameObject tags; IsOneFactionLeft iterates it, so it must exist before battle checks run.
  /// </summary>
  private Dictionary<Faction, List<Airship>> factionShips;
  /// <summary>
  /// Index 0 is always the player's own ship; escorts follow in escort-pointer order, with null
  /// ships skipped. Index i here matches playerShipBattleRecords[i].
  /// </summary>
  public List<Airship> playerAirships;
  private List<Airship> enemyAirships;
  /// <summary>
  /// Gates UpdateBattleManager: only GamePlay runs AI, boarding and result checks, and
  /// CheckBattleResult switches to GameResult so the end sequence starts only once.
  /// </summary>
  private GAME_STATE currentState;
  /// <summary>
  /// Parallel to enemyAirships: one EnemyAIManager is added per enemy ship in the same loop
  /// iteration.
  /// </summary>
  private List<EnemyAIManager> enemyAIList;
  private BattleSituationManager situationManager;
  private BoardingActionManager boardingAction;
  private RammingCollision rammingCollision;
  /// <summary>
  /// Holds the last time at which no enemy was retreating, so Time.time minus this value is how
  /// long enemies have been continuously retreating.
  /// </summary>
  private float retreatTimer = 0;

  /// <summary>
  /// The names are sent as strings to the sound engine's Battle_Intensity switch, so they must
  /// match the switch values defined there. sw1 is set at init, sw2 at battle start, sw3 and sw4 as
  /// integrity drops, and sw5 on any result.
  /// </summary>
  private enum BGM_SWITCH {
    sw1,
    sw2,
    sw3,
    sw4,
    sw5
  }

  private BGM_SWITCH currentBGMswitch;


  /// <summary>
  /// Rolled from the encounter loot list, at enemy init or in SkipBattleToResult, before any
  /// fighting.
  /// </summary>
  private List<string> lootItems;
  /// <summary>
  /// One inner list per enemy ship, filled round-robin by SplitLootItemToShip; inner list i feeds
  /// balloons and battle loot for enemyAirships[i].
  /// </summary>
  private List<List<string>> lootItemsInShip;
  /// <summary>
  /// Loot the player actually receives; it starts empty each battle and grows from defeated enemies
  /// and officer-trait rolls.
  /// </summary>
  private List<string> battleLootItems;
  /// <summary>
  /// Per enemy ship flag, indexed like enemyAirships, that stops balloons spawning more than once
  /// for the same wreck.
  /// </summary>
  private List<bool> balloonState;
  private List<BalloonLoot> currentBalloons;

  /// <summary>
  /// Crew count per player ship at StartShipsBattle; RecoveryShipResource looks up every ship that
  /// is not down, so each such ship needs an entry.
  /// </summary>
  private Dictionary<Airship, int> startingShipCrewDict;
  /// <summary>
  /// One pool shared by all enemy ships through SetFleetResource; it is also used for proportional
  /// supply shares and capture setup.
  /// </summary>
  private FleetResource enemyFleetResource;
  private Array cacheFaction;

  /// <summary>
  /// Range from the player flagship, in world units, beyond which an escort is out of reach, the
  /// player counts as retreated, and a retreating enemy can escape.
  /// </summary>
  private int escortSurvivalDistance = 1000;
  /// <summary>
  /// Sentinel starting value for the nearest-enemy search; if it is unchanged, no enemy was
  /// measured and the distance warnings are skipped.
  /// </summary>
  private float maxNearestDistance = 999999;

  // Battle Summary
  private int playerBeginBattleFuel = 0;
  /// <summary>
  /// Morale is taken from the flagship alone, while fuel, ammo and material come from the player
  /// fleet pool; all four are set in InitPlayerAirship.
  /// </summary>
  private int playerBeginBattleMorale = 0;
  private int playerBeginBattleAmmo = 0;
  private int playerBeginBattleMaterial = 0;
  private List<BattleRecordData> playerShipBattleRecords;
  private List<BattleRecordData> enemyShipBattleRecords;

  private bool isScriptedEncounter = false;
  /// <summary>
  /// Stored by InitBattleAirships from its id argument.
  /// </summary>
  private int currentBattleEncounterID = 0;

  /// <summary>
  /// Handle of the most recently started balloon coroutine, kept so TransitionToTravelSequence can
  /// stop it before clearing balloons.
  /// </summary>
  private Coroutine spawnBalloonCr = null;

  /// <summary>
  /// Keeps the first instance as inst and caches the Faction enum values once, so the faction loops
  /// do not call Enum.GetValues on every check.
  /// </summary>
  void Awake() {
    if (inst == null) {
      inst = this;
    }

    cacheFaction = Enum.GetValues(typeof(Faction));
    currentState = GAME_STATE.Initialize;
  }

  // Start is called before the first frame update
  void Start() {
    startingShipCrewDict = new Dictionary<Airship, int>();
    situationManager = new BattleSituationManager();
    boardingAction = new BoardingActionManager(boardingActionUI);
    rammingCollision = new RammingCollision();
    enemyAIList = new List<EnemyAIManager>();
    enemyAirships = new List<Airship>();
    aiGoalStates = AIManager.inst.GetAIBehavior();
  }

  // -- Set Shortcut Function ------------------------------------
  public List<Airship> GetShipByFaction(Faction faction) {
    // Returns the stored list itself, not a copy, so callers that change it change the faction
    // map. A faction with no entry logs an error and returns null.
    if (factionShips.ContainsKey(faction)) {
      return factionShips[faction];
    }

    Debug.LogError("No any ship in faction : " + faction.ToString());
    return null;
  }

  /// <summary>
  /// Sets up a fight. The player side is built before the enemies because enemy spawn positions and
  /// facing are measured from playerAirships[0]. The faction map is built last so both lists are
  /// already filled. The method ends in the Conversation state, waiting for StartShipsBattle.
  /// </summary>
  public void
      InitBattleAirships(bool isScriptedEncounterIn, int id)
  {
    isScriptedEncounter = isScriptedEncounterIn;
    currentState = GAME_STATE.Initialize;
    currentBGMswitch = BGM_SWITCH.sw1;
    situationManager.InitBattleSituation();
    InitPlayerAirship(true);
    InitEnemyAirships(true);
    InitAirShipFaction();
    currentState = GAME_STATE.Conversation;
    currentBattleEncounterID = id;
  }

  /// <summary>
  /// Sets up ships for a conversation only. Passing false skips the boarding, ramming, AI and
  /// faction wiring, and both sides are put straight into battleState.
  /// </summary>
  public void InitConversationAirships() {
    currentState = GAME_STATE.Initialize;
    InitPlayerAirship(false);
    InitEnemyAirships(false);
    currentState = GAME_STATE.Conversation;
  }

  /// <summary>
  /// Builds only the player side without battle wiring; no enemy list or faction map is created.
  /// </summary>
  public void InitHarvestable() {
    InitPlayerAirship(false);
  }

  /// <summary>
  /// Switches from conversation to combat. It records starting crew, sets battle AI states and
  /// officer skills for every ship, assigns opening targets, starts the battle conditions, and
  /// shows the battle UI. It must follow one of the Init methods because it reads playerAirships
  /// and enemyAirships as they left them.
  /// </summary>
  public void StartShipsBattle() {
    IsPlayingBattleResultProcess = false;
    SetBGMSwitch(BGM_SWITCH.sw2);
    currentState = GAME_STATE.GamePlay;
    // Emptied before the player ship and escorts are added, so the Add calls below cannot meet a
    // key left over from an earlier battle.
    startingShipCrewDict.Clear();
    LocalTimeManager.SetTimeEnable(true);
    PersistencePanel.Inst.MessagePanel.PlayTransitionIn();

    var playerAirship = PlayerManager.Inst.Airship.GetPlayerShip();
    playerAirship.PartSystem.SetDeployAllRiderBay(PlayerManager.Inst.Airship.CurrentShipDetailData().DeployFighter);
    playerAirship.StateController.SetAirshipState(AirshipManager.Inst.battleState);
    playerAirship.StateController.InitBattleOfficerActiveState();
    PlayerManager.Inst.Input.SetDefaultAction();
    startingShipCrewDict.Add(playerAirship, playerAirship.ResourceSystem.GetCurrentCrew());

    // unset in battle from the prev. battle with vip 
    PlayerManager.Inst.Airship.GetPlayerShip().navData.SetIsInBattle(true);

    // Starts at 1 so the flagship, which was configured above, is skipped; only escorts get the
    // generated skill state and escort command.
    for (int i = 1; i < playerAirships.Count; ++i) {
      startingShipCrewDict.Add(playerAirships[i], playerAirships[i].ResourceSystem.GetCurrentCrew());
      playerAirships[i].StateController.SetAirshipState(AirshipManager.Inst.battleState);
      playerAirships[i].PartSystem.SetDeployAllRiderBay(PlayerManager.Inst.Airship.GetPlayerFleetShipDetailDataByID(playerAirships[i].GetShipDetailID()).DeployFighter);

      //When an ally Ship use a skill, this will be replace. (In BattleOfficerActiveState.ActiveOfficerSkill())
      var escortSkillState = ScriptableObject.CreateInstance<PluggableAI.State>();
      escortSkillState.name = "EscortSkillsStates";
      playerAirships[i].StateController.SetCurrentState(escortSkillState);
      playerAirships[i].StateController.InitBattleOfficerActiveState();
      playerAirships[i].StateController.UnsetFlag(PluggableAI.BattleOfficerActiveStates
                                                             .VIP); // unset vip from the prev. battle
      // Maps the list slot to a profile escort index. Slot 1 takes the first escort index but
      // falls back to the second when the first is -1. For example, with first -1 and second 4,
      // slot 1 uses 4. Slot 2 always uses the second index.
      var escortShipId = 0;
      if (i == 1) {
        escortShipId = PlayerManager.Inst.Profile.FirstEscortShipIndex;
        if (escortShipId == -1) {
          escortShipId = PlayerManager.Inst.Profile.SecondEscortShipIndex;
        }
      }
      else if (i == 2) {
        escortShipId = PlayerManager.Inst.Profile.SecondEscortShipIndex;
      }

      var escortCommandId = PlayerManager.Inst.Airship.GetShipEscortCommandId(escortShipId);
      // A command id of 0 is replaced with skill id 388 before activation.
      if (escortCommandId == 0) escortCommandId = 388;
      // Every escort gets skill 1, its escort command skill and skill 274, each activated with
      // false as the second argument.
      playerAirships[i].OfficerSkillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill(1), false);
      playerAirships[i].OfficerSkillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill(escortCommandId),
                                                         false);
      playerAirships[i].OfficerSkillSystem.ActivateSkill(
          OfficerSkillManager.Inst.GetActiveSkill(274), false);

      playerAirships[i].navData.SetIsInBattle(true);
    }

    // Only the first three enemies get an opening target. Enemy 0 engages the player flagship.
    // Enemy 1 engages the third player ship if there is one, else the flagship. Enemy 2 engages
    // the second player ship if there is one, else the flagship. Later enemies keep whatever
    // target their AI chooses.
    var fleetIndex = 0;
    foreach (Airship enemyAirship in enemyAirships) {
      // Enemy rider bays are topped up and set to deploy; unlike the player side, this does not
      // depend on ship detail data.
      enemyAirship.PartSystem.FullFillAllRiderBay();
      enemyAirship.PartSystem.SetDeployAllRiderBay(true);
      enemyAirship.StateController.SetAirshipState(AirshipManager.Inst.battleState);

      var enemySkilLState = ScriptableObject.CreateInstance<PluggableAI.State>();

      enemySkilLState.name = "EnemySkillsStates";
      enemyAirship.StateController.SetCurrentState(enemySkilLState);

      enemyAirship.StateController.InitBattleOfficerActiveState();
      enemyAirship.StateController.UnsetFlag(PluggableAI.BattleOfficerActiveStates.VIP); // unset vip from the prev. battle
      enemyAirship.OfficerSkillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill(1), false);
      enemyAirship.OfficerSkillSystem.ActivateSkill(
          OfficerSkillManager.Inst.GetActiveSkill(272), false);
      enemyAirship.OfficerSkillSystem.ActivateSkill(
          OfficerSkillManager.Inst.GetActiveSkill(274), false);

      switch (fleetIndex) {
        case 0:
          enemyAirship.StateController.SetEngagedTarget(playerAirships[0]);
          break;
        case 1:
          enemyAirship.StateController.SetEngagedTarget(playerAirships.Count > 2 ? playerAirships[2] : playerAirships[0]);
          break;
        case 2:
          enemyAirship.StateController.SetEngagedTarget(playerAirships.Count > 1 ? playerAirships[1] : playerAirships[0]);
          break;
      }

      fleetIndex++;
      enemyAirship.navData.SetIsInBattle(true);
    }

    // Assumes the player's current location is an EncounterLocationPoint; its EncounterData
    // supplies the surrender permission and the battle conditions below.
    var encounterData = (PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint).EncounterData;

    if (PersistencePanel.Inst != null) {
      bool isSurrenderSkill = encounterData.Surrenderallow;
      PersistencePanel.Inst.OfficerTabsPanel.InitSkillButtons(true, isSurrenderSkill);

      // The enemy officer skill buttons are created only when the time-of-day debug flag for
      // showing enemy skills is on.
      if (TimeOfDay.Inst.IsDebugShowEnemySkills()) {
        PersistencePanel.Inst.EnemyOfficerTabsPanel.InitSkillButtons(false, isSurrenderSkill);
      }
    }

    situationManager.InitBattleCondition(encounterData);

    // Each enemy AI is started only after its ship's battle state, skills and target are set
    // above.
    foreach (var ai in enemyAIList) {
      ai.InitStartBattle();
    }

    PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.EnableShieldSound(true);
    PlayerManager.Inst.Airship.ShipIndicator.ShowIndicator(true);
    FiringArcManager.inst.ShowFiringArc(true);
    KillFeedManager.inst.ResetAlreadyReportedShipSinkReason();
    PlayerManager.Inst.Airship.AddActiveShipStatisticCount(PlayerAirship.StatisticTypes.Battle);

    // Hides the travel info panel only when a TravelController is present in the scene.
    var travelGameController = SceneController.Inst.GetGameController<TravelController>();
    if (travelGameController != null) {
      travelGameController.ExteriorTravelInfoPanel.EnableExteriorTravelInfo(false);
    }
    
    

    battleUi.PlayTransitionIn();
  }

  /// <summary>
  /// Ends an encounter without fighting. It tears down UI with isBattle false and moves to
  /// GameResult. If the encounter has a loot list (anything other than -1), it rolls loot, applies
  /// key items and opens the spoils panel with the pre-rolled lootItems; otherwise it goes straight
  /// to travel.
  /// </summary>
  public void SkipBattleToResult() {
    CleanupUiFromBattleScene(false);
    currentState = GAME_STATE.GameResult;
    AkSoundEngine.PostEvent("Play_Transit_Victory_Minor", CameraManager.Inst.MainCamera.gameObject);

    var eLoc = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;
    if (eLoc.EncounterData.Lootlist != -1) {
      ProcessLootItem();
      ProcessKeyItem();

      SpoilOfWarSequence(LocalizationManager.Inst.GetLocalizedValue(eLoc.LocationName));
    }
    else {
      TransitionToTravel();
    }
  }

  /// <summary>
  /// The speech queue advances in every state, so dialogue still plays during conversation and
  /// result phases; AI, boarding and result checks run only in GamePlay.
  /// </summary>
  public void UpdateBattleManager() {
    situationManager.UpdateSpeechQueue();

    if (currentState != GAME_STATE.GamePlay) { return; }

    foreach (var ai in enemyAIList) {
      ai.UpdateAIState();
    }

    boardingAction.UpdateBoarding();

    // For example, frames 300 and 303 run CheckBattleResult and frames 301 and 302 do not. Once a
    // result is found, the state leaves GamePlay and the check stops.
    if (Time.frameCount % UPDATE_INTERVAL == 0) {
      CheckBattleResult();
    }
  }

  // -- Cheat Section --
  public void RemovePlayerCrew() {
    // Removes 99999 crew from each ship, an amount meant to empty any ship; the enemy version
    // below works the same way.
    foreach (var airship in playerAirships) { airship.ResourceSystem.RemoveCrew(99999, false); }
  }

  public void RemoveEnemyCrew() {
    foreach (var airship in enemyAirships) { airship.ResourceSystem.RemoveCrew(99999, false); }
  }

  public void DestroyPlayerShip() {
    // Starts sinking on every ship on the side; the next result check then sees them go down.
    foreach (var airship in playerAirships) { airship.AirshipSink.StartSinking(); }
  }

  public void DestroyEnemyShip() {
    foreach (var airship in enemyAirships) { airship.AirshipSink.StartSinking(); }
  }

  public void PlayerSurrender() {
    // Only the flagship flag is set; IsShipSurrender checks index 0, so this is enough to end the
    // battle as a player surrender when the encounter allows it.
    playerAirships[0].StateController.IsSurrender = true;
  }

  public void PlayerRetreat() {
    playerAirships[0].StateController.IsRetreated = true;
  }

  public void RepairEnemyShip() {
    foreach (var airship in enemyAirships) { airship.PartSystem.RepairAllParts(); }
  }

  public void EnemyUnableTargeting() {
    // The names refer to enemies, but these toggles change targetability on the player's own
    // ships' parts.
    foreach (var airship in playerAirships) { airship.PartSystem.SetAllPartsEnableTargeting(false); }
  }

  public void EnemyCanTargeting() {
    foreach (var airship in playerAirships) { airship.PartSystem.SetAllPartsEnableTargeting(true); }
  }

  // -- Init Battle Section --
  private void InitEnemyAirships(bool isbattle) {
    // Reads the fleet from the location as a BattleLocationPoint; every fleet lookup below uses
    // the same Fleetid, and shipCount comes from the fleet's ship id list.
    var currentLocation = PlayerManager.Inst.Airship.Location.LocationPoint as BattleLocationPoint;
    var shipCount = FleetDataManager.Inst.GetShipsByID(currentLocation.EncounterData.Fleetid).Count;

    // All per-battle enemy containers are reset here, so their indices line up with the loop index
    // i.
    enemyAirships.Clear();
    enemyAIList.Clear();
    enemyFleetResource = new FleetResource();
    enemyShipBattleRecords = new List<BattleRecordData>();

    var shipCapturablePercentList =
        FleetDataManager.Inst.GetShipsCapturablePercentByID(currentLocation.EncounterData.Fleetid);
    var shipIsCapsizedList = FleetDataManager.Inst.GetShipsIsCapsizedByID(currentLocation.EncounterData.Fleetid);
    var fleetColor = FleetDataManager.Inst.GetFleetColorByID(currentLocation.EncounterData.Fleetid);
    var fleetColor2 = FleetDataManager.Inst.GetFleetColor2ByID(currentLocation.EncounterData.Fleetid);
    var emblem = FleetDataManager.Inst.GetEmblemByID(currentLocation.EncounterData.Fleetid);
    var emblemColor = FleetDataManager.Inst.GetEmblemColorByID(currentLocation.EncounterData.Fleetid);

    // For each fleet slot, it either reuses a ship already placed at the location (same index) or
    // creates a new one, then applies battle wiring and appends the ship, its record and its AI in
    // the same order.
    for (var i = 0; i < shipCount; i++) {
      Airship enemyShip;
      var aiManager = new EnemyAIManager(PlayerManager.Inst.Airship.BattleState.remainState);

      if (i < currentLocation.RenderingEncounterFleets.Count) {
        enemyShip = currentLocation.RenderingEncounterFleets[i];

        // A placed ship that is inactive is switched on and positioned like a new ship, because
        // its old position is not kept.
        if (!enemyShip.gameObject.activeInHierarchy) {
          enemyShip.gameObject.SetActive(true);

          // Followers are placed in a line from the first enemy: ship i sits i times 100 units
          // along the first ship's negative right axis, so i = 2 is 200 units to its left. The
          // first ship gets a random point at spawnDistance near the player's heading.
          if (enemyAirships.Count > 0 && i != 0) {
            enemyShip.transform.position =
                enemyAirships[0].transform.position - enemyAirships[0].transform.right * (i * 100);
          }
          else {
            enemyShip.transform.position = playerAirships[0].Position() +
                                           GetRandomEnemySpawnPoint(playerAirships[0].Rotation());
          }
        }
        else {
          // An active placed ship farther than spawnDistance is moved along its own bearing to
          // exactly spawnDistance and turned to face the player. For example, with spawnDistance
          // 500, a ship 800 away ends up 500 away in the same direction. Nearer ships are left
          // where they are.
          if (Vector3.Distance(enemyShip.transform.position, playerAirships[0].Position()) > spawnDistance) {
            enemyShip.transform.SetPositionAndRotation(
                playerAirships[0].Position() +
                (enemyShip.transform.position - playerAirships[0].Position()).normalized * spawnDistance,
                Quaternion.LookRotation(playerAirships[0].transform.position - enemyShip.transform.position,
                                        Vector3.up));
          }
        }
      }
      else {
        //Init new gameobject if there is no pre-placed enemy.

        var shipData =
            AirshipManager.Inst.GetShipDataByShipId(FleetDataManager.Inst.GetShipsByID(
                                                           currentLocation.EncounterData.Fleetid)[i]);

        // When the fleet defines either colour, a new ShipData is built from the looked-up one and
        // only the defined colour or colours are overridden on it.
        if (fleetColor != null || fleetColor2 != null) {
          shipData = new ShipData(shipData);
          if (fleetColor != null) {
            shipData.ShipColor1 = (Color) fleetColor;
          }

          if (fleetColor2 != null) {
            shipData.ShipColor2 = (Color) fleetColor2;
          }
        }

        enemyShip = AirshipManager.Inst.InstantiateAirship(
            shipData, emblemColor, IconSpriteManager.Inst.GetEmblemName(emblem));
        // The GameObject name joins the encounter intro text and the slot index; ShipName takes
        // the display name from the ship data.
        enemyShip.name = currentLocation.EncounterData.Introducetext + "_" + i;
        enemyShip.ShipName = shipData.GetShipName();
        // The BlackFaction tag is what InitAirShipFaction matches to put this ship in the enemy
        // faction list.
        enemyShip.transform.tag = Faction.BlackFaction.ToString();
        enemyShip.gameObject.AddComponent<MoveAbleObject>();

        if (enemyAirships.Count > 0 && i != 0) {
          enemyShip.transform.position =
              enemyAirships[0].transform.position - enemyAirships[0].transform.right * (i * 100);
        }
        else {
          enemyShip.transform.position = playerAirships[0].Position() + GetRandomEnemySpawnPoint(playerAirships[0].Rotation());
        }
        
        // New ships always face the player flagship horizontally, using Vector3.up as the up axis.
        enemyShip.transform.rotation =
            Quaternion.LookRotation(playerAirships[0].transform.position - enemyShip.transform.position,
                                    Vector3.up);

        enemyShip.Init(shipData.FrameId, FleetDataManager.Inst.GetShipsByID(currentLocation.EncounterData.Fleetid)[i]);

        // The BlackAirShip layer and the BlackFaction faction on navData mark the ship as hostile
        // for collisions and navigation.
        enemyShip.SetColliderLayer(LayerMask.NameToLayer("BlackAirShip"));
        enemyShip.NavData.SetShipFaction(Faction.BlackFaction);
        enemyShip.NavData.SetIsPlayer(false);
      }

      // For a battle, the ship starts in the orbit-conversation state with a four-slot all-types
      // firing chain and is registered with the floating text, boarding, situation and ramming
      // helpers before its AI is set up.
      if (isbattle) {
        enemyShip.StateController.SetAirshipState(AirshipManager.Inst.orbitConversationState);
        enemyShip.StateController.SetupFiringChain(new[] {PluggableAI.FiringChainTypes.All, PluggableAI.FiringChainTypes.All, PluggableAI.FiringChainTypes.All, PluggableAI.FiringChainTypes.All});
        enemyShip.AirshipEffect.EnableShieldSound(true);
        enemyShip.SetGodMode(DebugConsoleManager.Inst.IsEnemyGodMode);
        enemyShip.controlMode = AirshipControlMode.EnemyAI;
        enemyShip.ResourceSystem.SetFleetResource(enemyFleetResource);
        enemyShip.ShipRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        FloatingTextManager.inst.AddAirship(enemyShip, false);
        boardingAction.AddHostileAirship(enemyShip);
        situationManager.BindingHostileAirship(enemyShip);
        rammingCollision.BindingAirship(enemyShip);
        // Picks the goal state whose name equals the fleet's AI type for slot i; FirstOrDefault
        // gives null when no state has that name.
        var aiGoalState =aiGoalStates.FirstOrDefault(a => a.name == FleetDataManager.Inst.GetAITypeByID(currentLocation.EncounterData.Fleetid)[i]);
          aiManager.SetupCurrentAIState(
              enemyShip,aiGoalState);
      }
      else {
        enemyShip.StateController.SetAirshipState(AirshipManager.Inst.battleState);
      }

      var record = new BattleRecordData();
      record.shipID = FleetDataManager.Inst.GetShipsByID(currentLocation.EncounterData.Fleetid)[i];

      // Missing capture data becomes -1, and CalculateShipCaptured never captures a ship whose
      // capturedPercent is negative.
      if (i < shipCapturablePercentList.Count) {
        record.capturedPercent = shipCapturablePercentList[i];
      }
      else {
        record.capturedPercent = -1;
      }

      // Missing capsize data defaults to true, and IsOneFactionLeft plays sink effects and spawns
      // balloons only for enemies marked capsized.
      if (i < shipIsCapsizedList.Count) {
        record.isCapsized = shipIsCapsizedList[i];
      }
      else {
        record.isCapsized = true;
      }

      // crewOnStart for enemies is the crew capacity, whereas player records use the current crew
      // count.
      record.crewOnStart = enemyShip.PerformanceSystem.CurrentCrewCapacity;
      enemyShipBattleRecords.Add(record);

      enemyAirships.Add(enemyShip);
      AAFreeCamera.AddFocusTarget(enemyShip.transform);
      enemyAIList.Add(aiManager);
    }


    // Loot is rolled before the fight and spread across the ships now, so each wreck knows which
    // items its balloons and rewards carry.
    ProcessLootItem();
    SplitLootItemToShip(enemyAirships.Count);
    // The first enemy is treated as the flagship: it drives the narrative officers, the enemy
    // pointer panel and the surrender and retreat checks.
    var flagShip = enemyAirships[0];
    var flagshipPointer = new AirshipPointer(flagShip);
    NarrativeManager.Inst.SetupEnemyShip(flagShip.OfficerSkillSystem.Officers);
    PersistencePanel.Inst.SetupEnemyAirshipPointer(flagshipPointer);
    PersistencePanel.Inst.InitEnemyAirshipData();
    battleUi.SetupEnemyShip(enemyAirships, false);
    // Every enemy, the first included, gets the flagship reference and has its flagship flag on
    // navData cleared.
    foreach (var enemyShip in enemyAirships) {
      enemyShip.StateController.SetFlagship(flagShip);
      enemyShip.navData.SetIsFlagShip(false);
    }

    // The shared pool is initialised from the ships just added and then filled to maximum, so
    // fleet supplies start full.
    enemyFleetResource.InitializeFleet(enemyAirships, null);
    enemyFleetResource.ForceApplyFleetCurrentValuesToMax(null);
  }

  /// <summary>
  /// Rebuilds playerAirships and the player battle records from the player fleet. With isBattle it
  /// also applies battle physics, state, helper bindings, UI, targeting preset and the retreat
  /// indicator. In every case it records starting crew and fleet resources for the summary.
  /// </summary>
  private void InitPlayerAirship(bool isBattle) {
    playerShipBattleRecords = new List<BattleRecordData>();
    // The player ship always goes first, which is what every playerAirships[0] lookup in the
    // battle code relies on.
    playerAirships = new List<Airship> {PlayerManager.Inst.Airship.GetPlayerShip()};
    var otherPlayerAirships = new List<Airship>();
    foreach (var pointer in PlayerManager.Inst.Airship.GetEscortShipsPointer()) {
      var ship = pointer.GetShip();

      if (ship == null) { continue; }

      playerAirships.Add(ship);
      otherPlayerAirships.Add(ship);

      if (isBattle) {
        // An escort keeps any firing chain it already has; only escorts without one get the
        // default four-slot chain.
        if (ship.StateController.GetCurrentFiringChain() == null) {
          ship.StateController.SetupFiringChain(new[] {PluggableAI.FiringChainTypes.All, PluggableAI.FiringChainTypes.All, PluggableAI.FiringChainTypes.All, PluggableAI.FiringChainTypes.All});
        }

        ship.AirshipEffect.EnableShieldSound(true);
        ship.SetGodMode(DebugConsoleManager.Inst.IsPlayerGodMode);
      }
    }

    if (isBattle) {
      foreach (var airship in playerAirships) {
        airship.ShipRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        airship.StateController.SetAirshipState(AirshipManager.Inst.orbitConversationState);
        // Only the player's own ship is flagged as the player when registering for boarding;
        // escorts join the player side as non-player ships.
        var isPlayer = airship == PlayerManager.Inst.Airship.GetPlayerShip();
        boardingAction.AddPlayerSideAirship(airship, isPlayer);
        rammingCollision.BindingAirship(airship);
      }

      battleUi.SetupPlayerShip(PlayerManager.Inst.Airship.GetPlayerShipPointer().GetShip(), false);
      battleUi.SetupAllyShip(otherPlayerAirships, false);

      // The flagship's firing chain comes from the saved targeting preset selected in its ship
      // detail data, not from the default chain.
      var targetingPresetIndex = PlayerManager.Inst.Airship.CurrentShipDetailData().SelectingPresetIndex;
      var targetingPreset = PlayerManager.Inst.Airship.GetPreset(targetingPresetIndex);

      playerAirships[0].StateController.SetupFiringChain(targetingPreset);
      FloatingTextManager.inst.CreateTargetingIndicators(playerAirships[0]);
      situationManager.BindingPlayerAirship(playerAirships[0]);

      // The indicator follows the flagship and shows the escortSurvivalDistance radius in white.
      retreatRangeIndicator.gameObject.transform.SetParent(playerAirships[0].transform);
      retreatRangeIndicator.Setup(escortSurvivalDistance, Color.white);

      PersistencePanel.Inst.SetupShipInformationPopup(PlayerManager.Inst.Airship.GetPlayerShipPointer(),
                                                      PlayerManager.Inst.Airship.CurrentShipData());
    }
    else {
      playerAirships[0].StateController.SetAirshipState(AirshipManager.Inst.battleState);
    }

    // One record per player ship, in the same order as playerAirships, so record i always
    // describes ship i.
    foreach (var airship in playerAirships) {
      var record = new BattleRecordData();
      record.crewOnStart = airship.ResourceSystem.GetCurrentCrew();
      playerShipBattleRecords.Add(record);
    }

    // Snapshots taken for the result panel, which compares them with the values after the battle.
    playerBeginBattleFuel = PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel;
    playerBeginBattleMorale = playerAirships[0].ResourceSystem.GetCurrentMorale();
    playerBeginBattleAmmo = PlayerManager.Inst.Airship.FleetResource.CurrentFleetAmmo;
    playerBeginBattleMaterial = PlayerManager.Inst.Airship.FleetResource.CurrentFleetMaterial;
  }

  /// <summary>
  /// Builds factionShips by matching each ship's tag to the Faction name; every enum value gets a
  /// list even when no ship matches. It then gives each side the other side as enemies, gives
  /// enemies their own fleet list, and creates team indicators for each enemy and for escorts only
  /// (i &gt; 0).
  /// </summary>
  private void InitAirShipFaction() {
    factionShips = new Dictionary<Faction, List<Airship>>();
    foreach (Faction cacheF in cacheFaction) {
      if (!factionShips.ContainsKey(cacheF)) {
        factionShips.Add(cacheF, new List<Airship>());
      }

      var tagF = cacheF.ToString();
      for (int i = 0; i < enemyAirships.Count; i++) {
        if (enemyAirships[i].gameObject.CompareTag(tagF)) {
          factionShips[cacheF].Add(enemyAirships[i]);
        }
      }

      for (int i = 0; i < playerAirships.Count; i++) {
        if (playerAirships[i].gameObject.CompareTag(tagF)) {
          factionShips[cacheF].Add(playerAirships[i]);
        }
      }
    }

    for (int i = 0; i < enemyAirships.Count; i++) {
      var airShip = enemyAirships[i];
      airShip.StateController.SetupEnemyShip(playerAirships);
      airShip.StateController.SetupFleetShip(enemyAirships);
      FloatingTextManager.inst.CreateTeamIndicator(airShip, false, i);
    }

    for (int i = 0; i < playerAirships.Count; i++) {
      var airShip = playerAirships[i];
      airShip.StateController.SetupEnemyShip(enemyAirships);

      if (i > 0) {
        FloatingTextManager.inst.CreateTeamIndicator(airShip, true, i);
      }
    }
  }

  /// <summary>
  /// Runs the distance-based retreat and escort updates first, because they can set IsRetreated
  /// before this same check looks for an ending. The result branch runs only once, since it moves
  /// the state to GameResult.
  /// </summary>
  private void CheckBattleResult() {
    UpdateShipRetreat();
    UpdatePlayerEscortOutOfReach();
    if (IsOneFactionLeft() == true) {
      // Victory here means only that the player flagship is not down; escorts do not count.
      var isPlayerVictory = !(playerAirships[0].IsShipDown() == true);
      currentState = GAME_STATE.GameResult;
      retreatRangeIndicator.gameObject.transform.SetParent(this.transform);
      retreatRangeIndicator.SetVisible(false);

      if (retreatStatusPanel.IsPanelActive()) {
        retreatStatusPanel.ClosePanel();
      }

      // Surrender takes priority over retreat. A surrender in an encounter that does not allow it
      // is treated as an ordinary result, and the surrender coroutine is told whether the player
      // was the one surrendering.
      if (IsShipSurrender()) {
        if (((PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint)).EncounterData
            .Surrenderallow == true) {
          StartCoroutine(StartSurrenderSequence(playerAirships[0].StateController.IsSurrender));
        }
        else {
          StartCoroutine(StartResultSequence(isPlayerVictory));
        }
      }
      else if (IsShipRetreat()) {
        StartCoroutine(StartRetreatSequence(playerAirships[0].StateController.IsRetreated));
      }
      else {
        StartCoroutine(StartResultSequence(isPlayerVictory));
      }

      boardingAction.ForceStopBoardingVfx();
    }
  }

  /// <summary>
  /// Returns true at once if the player flagship is down. Otherwise it counts, for each faction,
  /// the ships that are not down, and returns true on the first faction with none left. A faction
  /// whose list is empty also gives a count of zero. The loop also refreshes down status, plays
  /// sink effects, spawns balloons and raises the music intensity.
  /// </summary>
  private bool IsOneFactionLeft() {
    if (playerAirships[0].IsShipDown()) { return true; }

    foreach (Faction cacheF in cacheFaction) {
      int remainFleetCount = 0;
      foreach (Airship airship in factionShips[cacheF]) {
        airship.UpdateShipDown();

        // Player ships are looked up first; otherwise the enemy index is used, because enemy
        // records and balloonState are indexed like enemyAirships.
        int playerIndex = playerAirships.IndexOf(airship);
        if (playerIndex == -1) {
          playerIndex = enemyAirships.IndexOf(airship);

          if (enemyShipBattleRecords[playerIndex].isCapsized)
          {
            // if enemy is not capsized, sinking fx will play when surrender or retreat
            airship.CheckToPlaySinkFX();
            // Balloons spawn only once per capsizing enemy, and not for ships that retreated or
            // surrendered; SpawnBalloonsSequence sets balloonState immediately so later checks
            // skip that ship.
            if (airship.IsShipDown() && balloonState[playerIndex] == false &&
                !airship.StateController.IsRetreated && !airship.StateController.IsSurrender) {
              spawnBalloonCr = StartCoroutine(SpawnBalloonsSequence(playerIndex));
            }
          }
        }
        else {
          airship.CheckToPlaySinkFX();
        }

        switch (currentBGMswitch) {
          case BGM_SWITCH.sw2:
            // The music steps up at most one level per ship check: from sw2 when any ship's
            // integrity falls to half its total hit points or less, then from sw3 at 30 percent.
            // For example, 200 of 500 (0.4) moves sw2 to sw3 but not on to sw4.
            if ((float) airship.ResourceSystem.AllPartIntegrity / airship.PerformanceSystem.GetTotalHitPoint() <=
                0.5f)
            {
              SetBGMSwitch(BGM_SWITCH.sw3);
            }

            break;
          case BGM_SWITCH.sw3:
            if ((float) airship.ResourceSystem.AllPartIntegrity / airship.PerformanceSystem.GetTotalHitPoint() <= 0.3f
            )
            {
              SetBGMSwitch(BGM_SWITCH.sw4);
            }

            break;
        }

        if ((airship.IsShipDown() == false)) {
          remainFleetCount++;
        }
      }

      if (remainFleetCount == 0) {
        return true; //one faction left 
      }
    }

    return false;
  }

  /// <summary>
  /// Fails silently unless IsCanActivateIntimidate allows it. The chance is the sum of officers'
  /// percent bonuses, and a roll from 0 to 100 above it fails. With bonuses 10 and 15 the chance is
  /// 25, so a roll of 30 does nothing. On success, every enemy that is not down is marked as
  /// surrendering.
  /// </summary>
  public void OnIntimidateActionActive() {
    if (IsCanActivateIntimidate() == false) { return; }

    float chance = 0;
    var intimidatePerformanceBonusList =
        PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.IntimidateChance,
                                                            ModTypes.Percent);

    for (int i = 0; i < intimidatePerformanceBonusList.Count; i++) {
      chance += intimidatePerformanceBonusList[i];
    }

    if (UnityEngine.Random.Range(0f, 100f) > chance) { return; }

    foreach (var enemyShip in enemyAirships) {
      if (enemyShip.IsShipDown()) {
        continue; // down already can't intimidate.
      }

      enemyShip.StateController.IsSurrender = true;
    }
  }

  /// <summary>
  /// Allows intimidation only when enemy total part integrity is at most 30 percent of the player
  /// side's and the enemy's usable weapon potency is at most half of the player's. For example,
  /// integrity 250 against 1000 passes, but potency 45 against 80 fails because the limit is 40.
  /// Destroyed or rebooting weapons are not counted.
  /// </summary>
  public bool IsCanActivateIntimidate() {
    float playerRemainWeaponPotency = 0;
    foreach (var airship in playerAirships) {
      float remainWeaponOneShipPotency = 0;
      foreach (var part in airship.PartSystem.GetWeaponParts()) {
        if (part.IsDestroyedOrReboot() == false) {
          remainWeaponOneShipPotency += part.GetPotency();
        }
      }

      playerRemainWeaponPotency += remainWeaponOneShipPotency;
    }

    float allPlayerMaxHP = 0;
    foreach (var airship in playerAirships) {
      allPlayerMaxHP += airship.ResourceSystem.AllPartIntegrity;
    }

    float enemyRemainWeaponPotency = 0;
    foreach (var airship in enemyAirships) {
      float remainWeaponOneShipPotency = 0;
      foreach (var part in airship.PartSystem.GetWeaponParts()) {
        if (part.IsDestroyedOrReboot() == false) {
          remainWeaponOneShipPotency += part.GetPotency();
        }
      }

      enemyRemainWeaponPotency += remainWeaponOneShipPotency;
    }

    float enemyMaxHP = 0;
    foreach (var airship in enemyAirships) {
      enemyMaxHP += airship.ResourceSystem.AllPartIntegrity;
    }

    if (enemyMaxHP > allPlayerMaxHP * 0.3f || enemyRemainWeaponPotency > playerRemainWeaponPotency * 0.5f) return false;

    return true;
  }

  /// <summary>
  /// Plays the victory or defeat sting based on the flagship alone, then shows the summary panel
  /// for 3 seconds with onHideGameResult run when it hides.
  /// </summary>
  private void ShowGameResultText(UnityAction onHideGameResult) {
    if (playerAirships[0].IsShipDown() == false) {
      AkSoundEngine.PostEvent("Play_Transit_Victory_Minor", CameraManager.Inst.MainCamera.gameObject);
    }
    else {
      AkSoundEngine.PostEvent("Play_Transit_Defeated", CameraManager.Inst.MainCamera.gameObject);
    }

    PersistencePanel.Inst.DisplayBattleSummaryPanel(!playerAirships[0].IsShipDown(), onHideGameResult, 3f, "");
  }

  /// <summary>
  /// Measures each enemy from the player flagship, marks any enemy at 950 or more as reaching the
  /// battle border, and keeps the nearest distance. It then updates warnings and retreat flags,
  /// which differ for scripted and normal encounters, and handles enemy escape.
  /// </summary>
  private void UpdateShipRetreat() {
    var nearestShipDistance = maxNearestDistance;
    foreach (var enemyShip in enemyAirships) {
      var distance = Vector3.Distance(playerAirships[0].Position(), enemyShip.Position());
      enemyShip.navData.IsReachingBattleBorder = distance >= 950f;

      if (distance < nearestShipDistance) {
        nearestShipDistance = distance;
      }
    }

    // display some warning (if scripted battle -> dangerous area, if previous battle -> retreat warning)
    if (isScriptedEncounter) {
      // In a scripted encounter, the nearest enemy being 800 or more away only shows a turn-back
      // panel; the player is never marked retreated here.
      if (nearestShipDistance != maxNearestDistance) {
        if (nearestShipDistance >= 800) {
          if (!turnBackPanel.IsPanelActive()) {
            turnBackPanel.OpenPanel();
          }
        }
        else {
          if (turnBackPanel.IsPanelActive()) {
            turnBackPanel.ClosePanel();
          }
        }
      }
    }
    else {
      // Normal encounters have three bands. Under 800 the retreat panel closes. Above
      // escortSurvivalDistance the flagship is marked retreated. In between the panel counts down
      // the remaining distance as 200 minus the distance past 800, so 870 shows 130.
      if (nearestShipDistance != maxNearestDistance) {
        if (nearestShipDistance < 800) {
          if (retreatStatusPanel.IsPanelActive()) {
            retreatStatusPanel.ClosePanel();
          }
        }
        else if (nearestShipDistance > escortSurvivalDistance) {
          playerAirships[0].StateController.IsRetreated = true;
          if (retreatStatusPanel.IsPanelActive()) {
            retreatStatusPanel.ClosePanel();
          }
        }
        else if (nearestShipDistance >= 800) {
          if (!retreatStatusPanel.IsPanelActive()) {
            retreatStatusPanel.OpenPanel();
          }

          int outOfRangeIn = Mathf.FloorToInt(200f - (nearestShipDistance - 800f));
          retreatStatusPanel.SetTimeText(outOfRangeIn + " " +
                                         LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter"));
        }
      }

      // check if enemy is retreating
      bool isRetreating = false;
      // A retreating enemy escapes only when it is beyond escortSurvivalDistance and enemies have
      // been retreating for more than 30 seconds in a row; meanwhile its team indicator shows the
      // retreat status.
      foreach (var enemyShip in enemyAirships) {
        if (enemyShip.StateController.IsRetreating) {
          // check if enemy passed retreat line
          if (Vector3.Distance(playerAirships[0].Position(), enemyShip.Position()) > escortSurvivalDistance &&
              Time.time - retreatTimer > 30f) {
            enemyShip.StateController.IsRetreated = true;
          }

          isRetreating = true;
          FloatingTextManager.inst.EditTeamIndicatorStatus(enemyShip, TeamIndicatorPrefab.EStatus.EnemyRetreat);
        }
        else {
          FloatingTextManager.inst.EditTeamIndicatorStatus(enemyShip, TeamIndicatorPrefab.EStatus.None);
        }
      }

      // Because the timer resets whenever no enemy is retreating, a single frame without a
      // retreating enemy restarts the 30-second count.
      if (!isRetreating) {
        //if no ships is retreating reset retreatTimer
        retreatTimer = Time.time;
      }
    }
  }

  /// <summary>
  /// With escorts present, it marks each escort at 950 or more from the flagship as reaching the
  /// border and sets its record's isOutOfReach beyond escortSurvivalDistance. The flag is
  /// recomputed on every check, so BattleConclusionSequence sees each escort's last state.
  /// </summary>
  private void UpdatePlayerEscortOutOfReach() {
    if (playerAirships.Count <= 1) { return; }

    for (int i = 1; i < playerAirships.Count; i++) {
      var distanceFromPlayer = Vector3.Distance(playerAirships[0].Position(), playerAirships[i].Position());

      playerAirships[i].navData.IsReachingBattleBorder = distanceFromPlayer >= 950f;

      // display escort warning
      if (distanceFromPlayer > escortSurvivalDistance) {
        playerShipBattleRecords[i].isOutOfReach = true;
        FloatingTextManager.inst.EditTeamIndicatorStatus(playerAirships[i],
                                                         TeamIndicatorPrefab.EStatus.AllyOutOfReach);
      }
      else {
        playerShipBattleRecords[i].isOutOfReach = false;
        FloatingTextManager.inst.EditTeamIndicatorStatus(playerAirships[i], TeamIndicatorPrefab.EStatus.None);
      }
    }
  }

  // -- Check Result Section

  private bool IsShipSurrender() {
    // Only the two flagships are checked; intimidation marks every standing enemy, so it reaches
    // index 0 whenever that ship is not down.
    if (playerAirships[0].StateController.IsSurrender || enemyAirships[0].StateController.IsSurrender) { return true; }

    return false;
  }

  private bool IsShipRetreat() {
    if (playerAirships[0].StateController.IsRetreated || enemyAirships[0].StateController.IsRetreated) { return true; }

    return false;
  }

  /// <summary>
  /// Shared close callback for the spoils, surrender-charge and retreat cargo panels, so every
  /// result path ends by resetting escort navigation and entering travel.
  /// </summary>
  private void OnCloseSpoilOfWarPanel() {
    PlayerManager.Inst.Airship.SetupEscortPosition();
    PlayerManager.Inst.Airship.ResetPlayerFleetNav();
    TransitionToTravel();
    ObjectivePanel.Inst.ShowObjectivePanel();
  }

  /// <summary>
  /// Ends the result phase, marks inventory and quest data changed, and starts the teardown
  /// coroutine.
  /// </summary>
  private void TransitionToTravel() // This func name is not correct.
  {
    IsPlayingBattleResultProcess = false;
    PlayerManager.Inst.Inventory.SetDataChanged();
    PlayerManager.Inst.Quests.SetDataChanged();
    StartCoroutine(TransitionToTravelSequence());
  }

  /// <summary>
  /// Handles the win or lose outcome. It freezes battle UI and input, sets the location state,
  /// gives rewards on victory, then after the narrative, settles ship states and loot and plays
  /// sinking effects. Last it shows the summary, with a key-item panel when the victory carries
  /// visible rewards.
  /// </summary>
  private IEnumerator StartResultSequence(bool isPlayerVictory) {
    //Result 
    LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, false);
    // Set before any yield, so outside code sees the result process as running for the whole
    // sequence.
    IsPlayingBattleResultProcess = true;

    CleanupUiFromBattleScene();

    PersistencePanel.Inst.ContextSensitivePanel.CancelCurrentTriggerEvent();
    PersistencePanel.Inst.MessagePanel.PlayTransitionOut();
    PersistencePanel.Inst.CloseAllShipInformationPopups();
    InputSystemManager.Inst.SetGlobalInputControl(false);
    BulletPoolManager.Inst.ForceDeactivateAllProjectiles();
    AAFreeCamera.SetAllowFreeCamMode(false);

    // sw5 is the end-of-battle music level used by all three result sequences.
    SetBGMSwitch(BGM_SWITCH.sw5);

    LocalTimeManager.SetTimeEnable(false);
    LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, true);

    var currentLocation = PlayerManager.Inst.Airship.Location.LocationPoint as BattleLocationPoint;

    // On victory the location is marked Victory, win and kill statistics go up, officers gain
    // experience, key rewards are granted and crew recovers. A defeat only counts a capsize.
    if (isPlayerVictory) {
      if (currentLocation != null) {
        currentLocation.BattleState = BattleLocationPoint.BattleStates.Victory;
      }

      PlayerManager.Inst.Airship.AddActiveShipStatisticCount(PlayerAirship.StatisticTypes.Win);
      PlayerManager.Inst.Airship.AddActiveShipStatisticCount(PlayerAirship.StatisticTypes.Kill);

      situationManager.OnHostileLose();
      AddOfficerEXP();
      ProcessKeyItem();

      RecoveryShipResource();
      PlayBattleObjectiveClearedSlash();
    }
    else {
      // round to Available when defeat
      if (currentLocation != null) {
        currentLocation.BattleState = BattleLocationPoint.BattleStates.Available;
      }

      PlayerManager.Inst.Airship.AddActiveShipStatisticCount(PlayerAirship.StatisticTypes.Capsize);
    }

    PlayerManager.Inst.Airship.ShipIndicator.ShowIndicator(false);
    FiringArcManager.inst.ShowFiringArc(false);
    PlayerManager.Inst.Input.SetShipControlEnable(false);
    AAFreeCamera.SetAllowFreeCamMode(false);
    situationManager.ClearRemainingSpeech();

    if (playerAirships[0].IsShipDown()) {
      NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.Other, "onShip_Destroyed");
    }

    // Waits 3 seconds, then until the narrative reports its conversation done, so the
    // destroyed-ship line can finish before the ships sink.
    yield return new WaitForSeconds(3f);
    yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());

    // Must run before DeactivateAllShip, which clears the surrender and retreat flags that
    // ProcessShipState reads, and before ProcessBattleLootItem, which filters on the states it
    // sets.
    ProcessShipState();

    if (isPlayerVictory) {
      ProcessBattleLootItem();
    }

    DeactivateAllShip();
    PlayDecayAndTurnOffTrail(isPlayerVictory);
    PlayExplosion(isPlayerVictory);
    PlayShipSinking();
    PlayBattleObjectiveTransitionOut();

    yield return new WaitForSeconds(1f);

    AkSoundEngine.PostEvent("Play_Amb_Travel_Cruise", CameraManager.Inst.MainCamera.gameObject);

    // The single & evaluates IsContainKeyItem even on defeat; the key-item panel opens only when
    // both sides are true.
    if (IsContainKeyItem() & isPlayerVictory) {
      ShowBattleSummaryAndKeyItem(currentLocation.EncounterData.Rewardlist, true,
                                  () => { BattleConclusionSequence(BattleResultState.Victory); });
    }
    else {
      // When there is no key-item panel, the result text shows and its hide callback opens game
      // over if the flagship is down. A victory moves to the conclusion panels after 3 more
      // seconds.
      ShowGameResultText(() => {
        if (playerAirships[0].IsShipDown()) {
          PersistencePanel.Inst.GameOverManager.ShowGameOver();
          PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_THE_MOTHER_OCEAN");
        }
      });
      yield return new WaitForSeconds(3f);

      if (isPlayerVictory) {
        BattleConclusionSequence(BattleResultState.Victory);
      }
    }

    // Resumes cruising that the battle interrupted, if any.
    if (PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted) {
      PlayerManager.Inst.Airship.CruisingProcesser.ResumeCruisingAfterInterrupted();
    }
  }

  /// <summary>
  /// SkipBattleToResult passes false because no battle UI, boarding or indicators were set up in
  /// that path; the shared panels and travel indicator are reset either way.
  /// </summary>
  public void CleanupUiFromBattleScene(bool isBattle = true) {
    GlobalUiVisibilityManager.inst?.SetGlobalUiVisibility(true);
    PersistencePanel.Inst.OfficerTabsPanel.EndBattle();
    PersistencePanel.Inst.EnemyOfficerTabsPanel.EndBattle();
    ShipControllerCanvas.inst.SwitchModeDisplayGUIIndicator(AbstractGameModeController.GameMode.TRAVEL);
    if (isBattle) {
      NarrativeManager.Inst.DialogueHitArea.EnableHitAreaImage(true);
      battleUi.PlayTransitionOutAndUnregisterEvent();
      battleUi.UnbindPlayerShip();
      boardingAction.HideBoarding();
      FloatingTextManager.inst.ClearTeamIndicator();
      FloatingTextManager.inst.ClearTargetingIndicators();
    }
  }

  /// <summary>
  /// The argument is the player flagship's retreated flag, so true means the player left and false
  /// means an enemy flagship escaped. The location becomes Retreat, ship states are settled, and
  /// then the result depends on who left.
  /// </summary>
  private IEnumerator StartRetreatSequence(bool isPlayerIsRetreating) {
    LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, false);

    CleanupUiFromBattleScene();

    PersistencePanel.Inst.MessagePanel.PlayTransitionOut();
    PersistencePanel.Inst.CloseAllShipInformationPopups();
    InputSystemManager.Inst.SetGlobalInputControl(false);
    BulletPoolManager.Inst.ForceDeactivateAllProjectiles();
    AAFreeCamera.SetAllowFreeCamMode(false);

    SetBGMSwitch(BGM_SWITCH.sw5);

    LocalTimeManager.SetTimeEnable(false);
    PlayerManager.Inst.Input.SetShipControlEnable(false);
    AkSoundEngine.PostEvent("Play_Amb_Travel_Cruise", CameraManager.Inst.MainCamera.gameObject);

    AkSoundEngine.PostEvent("Play_Transit_Retreat", CameraManager.Inst.MainCamera.gameObject);

    // Set here as well as in CheckBattleResult, so the state is GameResult whichever caller
    // started this sequence.
    currentState = GAME_STATE.GameResult;
    (PlayerManager.Inst.Airship.Location.LocationPoint as BattleLocationPoint).BattleState =
        BattleLocationPoint.BattleStates.Retreat;

    // If the player flagship is still flagged as retreating, a Retreat statistic is counted;
    // otherwise the objective-cleared slash plays.
    if (playerAirships[0].StateController.IsRetreating) {
      PlayerManager.Inst.Airship.AddActiveShipStatisticCount(PlayerAirship.StatisticTypes.Retreat);
    }
    else {
      PlayBattleObjectiveClearedSlash();
    }

    // Order matters: recovery and ProcessShipState read the retreat and surrender flags before
    // DeactivateAllShip clears them.
    RecoveryShipResource();
    ProcessShipState();
    DeactivateAllShip();

    if (isPlayerIsRetreating) {
      PersistencePanel.Inst.DisplayBattleSummaryPanel(false, null, 3f, LocalizationManager.Inst.GetLocalizedValue("battle_summary_retreat"));
    }
    else {
      PersistencePanel.Inst.DisplayBattleSummaryPanel(true, null, 3f, "");
    }

    PlayerManager.Inst.Airship.ShipIndicator.ShowIndicator(false);
    FiringArcManager.inst.ShowFiringArc(false);
    situationManager.ClearRemainingSpeech();

    yield return new WaitForSeconds(3f);

    PlayBattleObjectiveTransitionOut();

    yield return new WaitForSeconds(1f);

    // When the player escaped, losing any escort leads to the PlayerEscape conclusion with its
    // cargo panel; otherwise the game goes straight to travel.
    if (isPlayerIsRetreating) {
      bool isAnyEscortCapsize = false;

      foreach (var escortship in playerAirships) {
        if (escortship == playerAirships[0]) { continue; }

        if (escortship.IsShipDown()) {
          isAnyEscortCapsize = true;
        }
      }

      if (isAnyEscortCapsize) {
        BattleConclusionSequence(BattleResultState.PlayerEscape);
      }
      else {
        TransitionToTravel();
      }

      PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_TUCK_THE_TAIL");
    }
    else {
      // On an enemy escape, loot is granted only if at least one enemy record ended Surrendered or
      // Capsized.
      if (enemyShipBattleRecords.Any(x => (x.shipState == BattleResultShipState.Surrendered) ||
                                          (x.shipState == BattleResultShipState.Capsized))) {
        ProcessBattleLootItem();
      }

      BattleConclusionSequence(BattleResultState.EnemyEscape);
    }
  }

  /// <summary>
  /// The argument is the player flagship's surrender flag, so false means the enemy side
  /// surrendered. It settles states, grants either victory rewards or surrender items, and then
  /// shows the matching panels.
  /// </summary>
  private IEnumerator StartSurrenderSequence(bool isPlayerSurrender) {
    LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, false);
    IsPlayingBattleResultProcess = true;

    CleanupUiFromBattleScene();

    PersistencePanel.Inst.MessagePanel.PlayTransitionOut();

    PersistencePanel.Inst.CloseAllShipInformationPopups();
    InputSystemManager.Inst.SetGlobalInputControl(false);
    BulletPoolManager.Inst.ForceDeactivateAllProjectiles();
    SetBGMSwitch(BGM_SWITCH.sw5);

    LocalTimeManager.SetTimeEnable(false);

    AkSoundEngine.PostEvent("Play_Amb_Travel_Cruise", CameraManager.Inst.MainCamera.gameObject);

    AkSoundEngine.PostEvent("Play_Transit_Retreat", CameraManager.Inst.MainCamera.gameObject);

    currentState = GAME_STATE.GameResult;

    var currentLocation = PlayerManager.Inst.Airship.Location.LocationPoint as BattleLocationPoint;

    // An enemy surrender counts as a win: VictoryAsSurrender location state, officer experience,
    // key items, crew recovery and, after ship states are set, battle loot.
    if (!isPlayerSurrender) {
      currentLocation.BattleState = BattleLocationPoint.BattleStates.VictoryAsSurrender;

      PlayerManager.Inst.Airship.AddActiveShipStatisticCount(PlayerAirship.StatisticTypes.Win);
      AddOfficerEXP();
      ProcessKeyItem();
      RecoveryShipResource();
      PlayBattleObjectiveClearedSlash();
    }
    else {
      // A player surrender applies the encounter's surrender item list and counts as a Retreat
      // statistic.
      ProcessSurrenderItem();
      currentLocation.BattleState = BattleLocationPoint.BattleStates.Surrender;
      PlayerManager.Inst.Airship.AddActiveShipStatisticCount(PlayerAirship.StatisticTypes.Retreat);
    }

    ProcessShipState();

    if (!isPlayerSurrender) {
      ProcessBattleLootItem();
    }

    PlayerManager.Inst.Airship.ShipIndicator.ShowIndicator(false);
    FiringArcManager.inst.ShowFiringArc(false);
    PlayerManager.Inst.Input.SetShipControlEnable(false);
    AAFreeCamera.SetAllowFreeCamMode(false);

    DeactivateAllShip();

    yield return new WaitForSeconds(3f);

    PlayBattleObjectiveTransitionOut();

    situationManager.ClearRemainingSpeech();

    // Victory with visible key rewards shows the reward panel; a player surrender with visible
    // surrender items shows those instead (single &, so both sides are evaluated). All other cases
    // show the plain summary, then conclude after 3 seconds.
    if (IsContainKeyItem() && !isPlayerSurrender) {
      ShowBattleSummaryAndKeyItem(currentLocation.EncounterData.Rewardlist,
                                  true,
                                  () => { BattleConclusionSequence(BattleResultState.Victory); });
    }
    else if (IsContainSurrenderItem() & isPlayerSurrender) {
      ShowBattleSummaryAndKeyItem(currentLocation.EncounterData.SurrenderItemReward, false,
                                  () => {
                                    BattleConclusionSequence(BattleResultState.PlayerSurrender);
                                    // After a surrender the player parts become targetable again,
                                    // and a flagship left with no crew gets 10 crew.
                                    playerAirships[0].PartSystem.SetAllPartsEnableTargeting(true);

                                    // If player try to use this surrender skill to get some item,
                                    // they may trigger the skill by low crew condition.
                                    if (playerAirships[0].ResourceSystem.GetCurrentCrew() <= 0) {
                                      playerAirships[0].ResourceSystem.AddCrew(10); //get enough crew to recover
                                    }
                                  });
    }
    else {
      if (!isPlayerSurrender) {
        PersistencePanel.Inst.DisplayBattleSummaryPanel(true, null, 3f, "");
      }
      else {
        PersistencePanel.Inst.DisplayBattleSummaryPanel(false, null, 3f, LocalizationManager.Inst.GetLocalizedValue("battle_summary_surrender"));
      }

      yield return new WaitForSeconds(3f);

      if (!isPlayerSurrender) {
        BattleConclusionSequence(BattleResultState.Victory);
      }
      else {
        BattleConclusionSequence(BattleResultState.PlayerSurrender);
        playerAirships[0].PartSystem.SetAllPartsEnableTargeting(true);
        
        // If player try to use this surrender skill to get some item,
        // they may trigger the skill by low crew condition.
        if (playerAirships[0].ResourceSystem.GetCurrentCrew() <= 0) {
          playerAirships[0].ResourceSystem.AddCrew(10); //get enough crew to recover
        }
      }
    }
  }

  /// <summary>
  /// Puts every ship on both sides into idle, clears the retreat and surrender flags, stops shield
  /// sounds and returns to discrete collision detection, undoing the continuous mode set for
  /// battle.
  /// </summary>
  private void DeactivateAllShip() {
    foreach (var airship in playerAirships) {
      airship.OfficerSkillSystem.DeactivateAllCurrentSkills();
      airship.StateController.SetAirshipState(AirshipManager.Inst.idleState);
      airship.StateController.IsRetreating = false;
      airship.StateController.IsSurrender = false;
      airship.StateController.IsRetreated = false;
      airship.ShipRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
      airship.AirshipEffect.StopAllShieldVfxSounds();
    }

    foreach (var airship in enemyAirships) {
      airship.OfficerSkillSystem.DeactivateAllCurrentSkills();
      airship.StateController.SetAirshipState(AirshipManager.Inst.idleState);
      airship.StateController.IsRetreating = false;
      airship.StateController.IsSurrender = false;
      airship.StateController.IsRetreated = false;
      airship.ShipRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
      airship.AirshipEffect.StopAllShieldVfxSounds();
    }
  }

  /// <summary>
  /// Harvest encounters read their min, max, duplication and item list from the harvest loot
  /// tables; all others use the normal tables.
  /// </summary>
  private void ProcessLootItem() {
    var eLoc = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;
    lootItems = GetRandomItemFromLootList(eLoc.EncounterData.Lootlist,
                                          eLoc.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes
                                                                                          .HARVEST));
  }

  /// <summary>
  /// Resets the loot, balloon and per-ship containers and deals lootItems round-robin. With 5 items
  /// and 2 ships, ship 0 gets items 0, 2 and 4 and ship 1 gets items 1 and 3.
  /// </summary>
  private void SplitLootItemToShip(int fleetSize) {
    battleLootItems = new List<string>();
    lootItemsInShip = new List<List<string>>();
    currentBalloons = new List<BalloonLoot>();
    balloonState = new List<bool>();

    for (int i = 0; i < fleetSize; i++) {
      var shipItem = new List<string>();
      lootItemsInShip.Add(shipItem);
      balloonState.Add(false);
    }

    for (int i = 0; i < lootItems.Count; i++) {
      lootItemsInShip[i % fleetSize].Add(lootItems[i]);
    }
  }

  /// <summary>
  /// Adds each enemy's share when its record ended Surrendered or Capsized; the index works because
  /// records and lootItemsInShip both follow enemyAirships. Officer-trait loot is added after that.
  /// </summary>
  private void ProcessBattleLootItem() {
    for (int i = 0; i < enemyShipBattleRecords.Count; i++) {
      // Current design: if this ship capsize, or ships surrender -> gain loot.
      if (enemyShipBattleRecords[i].shipState == BattleResultShipState.Surrendered ||
          enemyShipBattleRecords[i].shipState == BattleResultShipState.Capsized) {
        battleLootItems.AddRange(lootItemsInShip[i]);
      }
    }

    ProcessSpecialLootFromOfficerTrait();
  }

  private void ProcessSpecialLootFromOfficerTrait() {
    int specialLootCount = 1;
    // Builds enum names like SpecialLoot1; if the enum has no such member, TryParse fails and that
    // tier is skipped. The loot list used is 9000 plus the tier, so SpecialLoot1 draws from list
    // 9001.
    for (int i = 1; i <= specialLootCount; i++) {
      if (Enum.TryParse("SpecialLoot" + i, out PerformanceTypes lootEnum)) {
        var specialLootChanceBonusList = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(
            lootEnum, ModTypes.Percent);

        for (int j = 0; j < specialLootChanceBonusList.Count; j++) {
          // The list in this data line are loot chance, for example,
          //"0|0|0|0|10|0|0", the 5th number is chance, means 10%, others is 0%.
          if (UnityEngine.Random.Range(0f, 100f) <= specialLootChanceBonusList[j]) {
            int lootlistNum = 9000 + i;
            var lootItem = GetRandomItemFromLootList(lootlistNum, false);
            battleLootItems.AddRange(lootItem);
          }
        }
      }
    }

    // Liquor bonus entries each roll independently against loot list 9999.
    var liquorSpecialLootBonusList = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(
        PerformanceTypes.LiquorLoot, ModTypes.Percent);

    for (int j = 0; j < liquorSpecialLootBonusList.Count; j++) {
      if (UnityEngine.Random.Range(0f, 100f) <= liquorSpecialLootBonusList[j]) {
        int lootlistNum = 9999;
        var lootItem = GetRandomItemFromLootList(lootlistNum, false);
        battleLootItems.AddRange(lootItem);
      }
    }

    int valuableSpecialLootCount = 2;
    // Two valuable tiers, drawn from lists 9999 plus the tier: ValuableLoot1 uses 10000 and
    // ValuableLoot2 uses 10001.
    for (int i = 1; i <= valuableSpecialLootCount; i++) {
      if (Enum.TryParse("ValuableLoot" + i, out PerformanceTypes lootEnum)) {
        var specialLootChanceBonusList = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(
            lootEnum, ModTypes.Percent);

        for (int j = 0; j < specialLootChanceBonusList.Count; j++) {
          // The list in this data line are loot chance, for example,
          //"0|0|0|0|10|0|0", the 5th number is chance, means 10%, others is 0%.)
          if (UnityEngine.Random.Range(0f, 100f) <= specialLootChanceBonusList[j]) {
            int lootlistNum = 9999 + i;
            var lootItem = GetRandomItemFromLootList(lootlistNum, false);
            battleLootItems.AddRange(lootItem);
          }
        }
      }
    }
  }

  /// <summary>
  /// Removes each cargo item of the active ship, notifies and posts a removal message, yielding one
  /// frame per item; inventory is marked changed only after the last item.
  /// </summary>
  private IEnumerator CargoItemLost() {
    var itemLoseWhenRetreat = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip);
    foreach (var item in itemLoseWhenRetreat) {
      PlayerManager.Inst.Inventory.RemoveItemByUUID(item.Key);
      GUINotificationManager.Inst.RemoveItemNotify(item.Value);

      string itemName = GameItemManager.Inst.GetShortnameByID(item.Value);
      string strContent =
          string.Format(LocalizationManager.Inst.GetLocalizedValue("item_remove"),
                        LocalizationManager.Inst.GetLocalizedValue(itemName));
      MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.Trading, strContent);
      yield return 0;
    }

    PlayerManager.Inst.Inventory.SetDataChanged();
  }

  #region Balloon Loot

  /// <summary>
  /// Marks the wreck before spawning so IsOneFactionLeft does not start a second run, then spawns
  /// at most 10 balloons whose prefab depends on item rarity. Each waits a random 0.25 to 0.5
  /// seconds before the next.
  /// </summary>
  private IEnumerator SpawnBalloonsSequence( int shipIndex) {
    balloonState[shipIndex] = true;

    Vector3 spawnPos = Vector3.zero;
    Quaternion spawnRot = Quaternion.identity;

    // fix about scale of balloon loot spawn, also spawn limit.
    int spawnMax = Mathf.Min(lootItemsInShip[shipIndex].Count, 10);

    for (int i = 0; i < spawnMax; ++i) {
      var item = lootItemsInShip[shipIndex][i];
      var rarity = GameItemManager.Inst.GetRarityByID(item);
      var balloonPrefabType = balloonPrefabs[(int) rarity];
      var balloon = Instantiate(balloonPrefabType);

      // Each balloon is placed at the ship's current transform while the ship is still in the
      // list; otherwise it reuses the last position, which starts at the origin.
      if (shipIndex < enemyAirships.Count && enemyAirships[shipIndex] != null) {
        spawnPos = enemyAirships[shipIndex].transform.position;
        spawnRot = enemyAirships[shipIndex].transform.rotation;
      }

      balloon.transform.SetPositionAndRotation(spawnPos, spawnRot);
      balloon.PlaySpawn();
      currentBalloons.Add(balloon);

      var waitTime = new WaitForSeconds(UnityEngine.Random.Range(.25f, .5f));
      yield return waitTime;
    }

    spawnBalloonCr = null;
  }

  #endregion Balloon Loot

  /// <summary>
  /// Opens the spoils panel with the encounter name and the pre-rolled lootItems, not
  /// battleLootItems.
  /// </summary>
  private void SpoilOfWarSequence(string opponentName) {
    spoilOfWarPanel.OpenPanel(playerAirships[0].ShipName, opponentName, lootItems);
    // After Spoil of war panel, go to travel state.
    spoilOfWarPanel.SetClosePopupCallback(OnCloseSpoilOfWarPanel);
  }

  /// <summary>
  /// Clears the in-battle flags, turns surrendered enemies' stores and escort losses into player
  /// supply changes on victory or enemy escape, fills crew space, and builds the summary records.
  /// It then wires the result panel's Next button to the follow-up panel for the outcome.
  /// </summary>
  private void BattleConclusionSequence(BattleResultState battleResultState) {
    Debug.Log("BattleConclusionSequence : " + battleResultState);
    PlayerManager.Inst.Airship.GetPlayerShip().navData.SetIsInBattle(false);

    // unset in battle from the prev. battle with vip
    foreach (var airship in playerAirships) {
      if (airship != null) {
        airship.navData.SetIsInBattle(false);
      }
    }

    foreach (var airship in enemyAirships) {
      if (airship != null) {
        airship.navData.SetIsInBattle(false);
      }
    }

    if (battleResultState == BattleResultState.Victory || battleResultState == BattleResultState.EnemyEscape) {
      SuppliesRequisition enemySupplies = new SuppliesRequisition();
      // Base percentage of a surrendered ship's share given to the player; officer bonuses add to
      // it for fuel, ammo and material only.
      float suppliesBaseValue = 5;

      float bonusFuelPercent = 0;
      var bonusFuelPerformanceBonusList =
          PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.VictoryFuel,
                                                              ModTypes.Percent);
      for (int i = 0; i < bonusFuelPerformanceBonusList.Count; i++) {
        bonusFuelPercent += bonusFuelPerformanceBonusList[i];
      }

      float bonusAmmoPercent = 0;
      var bonusAmmoPerformanceBonusList =
          PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.VictoryAmmo,
                                                              ModTypes.Percent);
      for (int i = 0; i < bonusAmmoPerformanceBonusList.Count; i++) {
        bonusAmmoPercent += bonusAmmoPerformanceBonusList[i];
      }

      float bonusMaterialPercent = 0;
      var bonusMaterialPerformanceBonusList =
          PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.VictoryMaterial,
                                                              ModTypes.Percent);
      for (int i = 0; i < bonusMaterialPerformanceBonusList.Count; i++) {
        bonusMaterialPercent += bonusMaterialPerformanceBonusList[i];
      }

      // Only Surrendered records yield supplies; captured, capsized and escaped ships give none.
      for (int i = 0; i < enemyShipBattleRecords.Count; i++) {
        if (enemyShipBattleRecords[i].shipState == BattleResultShipState.Surrendered) {
          // Each ship's share of the fleet crew follows its share of the fleet crew capacity, so a
          // ship with 40 of 100 capacity takes 40 percent of the current fleet crew.
          int crewAmount = (int) ((float) enemyAirships[i].PerformanceSystem.TotalCrewCapacity /
                           enemyFleetResource.TotalFleetCrewCapacity *
                           enemyFleetResource.CurrentFleetCrew);
          // Crew yields the base 5 percent with no bonus; a share of 40 gives round(40 × 5 / 100)
          // = 2.
          enemySupplies.crew += Mathf.RoundToInt(crewAmount * suppliesBaseValue / 100);

          // Same proportional share as the crew: storage 50 over capacity 200 takes a quarter of
          // the fleet's fuel.
          int fuel = (int) ((float) enemyAirships[i].PerformanceSystem.TotalFuelStorage /
                     enemyFleetResource.CurrentFleetFuelCapacity *
                     enemyFleetResource.CurrentFleetFuel);
          // Fuel uses the base plus the VictoryFuel bonus, so with a 10 percent bonus a share of
          // 80 gives round(80 × 15 / 100) = 12.
          enemySupplies.fuel += Mathf.RoundToInt(fuel * (suppliesBaseValue + bonusFuelPercent) / 100);

          // Morale takes 5 percent of the surrendered ship's own morale rather than a fleet share,
          // with no bonus.
          enemySupplies.morale +=
              Mathf.RoundToInt(enemyAirships[i].ResourceSystem.GetCurrentMorale() * suppliesBaseValue / 100);

          // Ammo share follows this ship's current ammo storage over the fleet ammo capacity.
          int ammo = (int) ((float) enemyAirships[i].PerformanceSystem.CurrentAmmoStorage /
                     enemyFleetResource.CurrentFleetAmmoCapacity *
                     enemyFleetResource.CurrentFleetAmmo);
          enemySupplies.ammo += Mathf.RoundToInt(ammo * (suppliesBaseValue + bonusAmmoPercent) / 100);

          // Material share follows the same proportion of this ship's storage to the fleet
          // capacity.
          int material = (int) ((float) enemyAirships[i].PerformanceSystem.TotalMaterialStorage /
                         enemyFleetResource.CurrentFleetMaterialCapacity *
                         enemyFleetResource.CurrentFleetMaterial);

          enemySupplies.material += Mathf.RoundToInt(material *
                                                     (suppliesBaseValue + bonusMaterialPercent) / 100);
        }
      }

      FleetResource playerFleetResource = PlayerManager.Inst.Airship.FleetResource;
      // subtract supply when ally is out of reach
      for (int i = 0; i < playerAirships.Count; i++) {
        // An escort that ended out of reach costs the fleet 30 percent of that ship's proportional
        // share of fuel, ammo and material.
        if (playerShipBattleRecords[i].isOutOfReach) {
          float missingSupplyBase = -30;
          // The ship's share of the fleet's storage capacity; with base -30, a ship holding 100 of
          // 300 fuel capacity and 120 current fuel gives 100 / 300 * 120 * -30 / 100 = -12.
          var fuelShortage = Mathf.RoundToInt(
              (float) playerAirships[i].PerformanceSystem.TotalFuelStorage /
              playerFleetResource.CurrentFleetFuelCapacity * playerFleetResource.CurrentFleetFuel *
              missingSupplyBase / 100);
          var ammoShortage = Mathf.RoundToInt((float) playerAirships[i].PerformanceSystem.CurrentAmmoStorage /
                                              playerFleetResource.CurrentFleetAmmoCapacity *
                                              playerFleetResource.CurrentFleetAmmo * missingSupplyBase /
                                              100);
          var materialShortage = Mathf.RoundToInt(
              (float) playerAirships[i].PerformanceSystem.TotalMaterialStorage /
              playerFleetResource.CurrentFleetMaterialCapacity * playerFleetResource.CurrentFleetMaterial *
              missingSupplyBase / 100);
          // The shortages are negative and applied through the Add methods before the enemy
          // supplies are added below.
          playerFleetResource.AddFuel(fuelShortage);
          playerFleetResource.AddAmmo(ammoShortage);
          playerFleetResource.AddMaterial(materialShortage);
        }
      }

      // Fuel, ammo and material go to the fleet pool, while morale goes to the player ship only.
      Airship player_Airship = PlayerManager.Inst.Airship.GetPlayerShip();
      playerFleetResource.AddFuel(enemySupplies.fuel);
      player_Airship.ResourceSystem.AddMorale(
          enemySupplies.morale); //flagship need to be changed if we have many flagship
      playerFleetResource.AddAmmo(enemySupplies.ammo);
      playerFleetResource.AddMaterial(enemySupplies.material);

      // Free crew space per player ship, in playerAirships order, used to share out the joining
      // crew.
      var crewSpaceList = new List<int>();
      foreach (var playerShip in playerAirships) {
        int shipMaxSpace = playerShip.PerformanceSystem.TotalCrewCapacity -
                           playerShip.ResourceSystem.GetCurrentCrew();
        crewSpaceList.Add(shipMaxSpace);
      }

      // Starts from the surrendered crew and adds each JoiningCrew amount bonus, truncated to int.
      int growedCrew = enemySupplies.crew;
      var bonusCrewPerformanceBonusList =
          PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.JoiningCrew,
                                                              ModTypes.Amount);
      for (int i = 0; i < bonusCrewPerformanceBonusList.Count; i++) {
        growedCrew += (int) bonusCrewPerformanceBonusList[i];
      }

      for (int i = 0; i < crewSpaceList.Count; i++) {
        // Fills ships in list order: with space [5, 20, 10] and 12 crew, the flagship gets 5, the
        // first escort gets 7, and the third gets none because the else branch uses up the rest.
        if (growedCrew >= crewSpaceList[i]) {
          // Slots 1 and 2 add crew through escort pointers 0 and 1, checking each for null,
          // instead of through playerAirships; slots past 2 receive none.
          if (i == 0)
            PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.AddCrew(crewSpaceList[i]);
          else if (i == 1 && PlayerManager.Inst.Airship.GetEscortShipsPointer()[0] != null &&
                   PlayerManager.Inst.Airship.GetEscortShipsPointer()[0].GetShip() != null)
            PlayerManager.Inst.Airship.GetEscortShipsPointer()[0].GetShip().ResourceSystem.AddCrew(crewSpaceList[i]);
          else if (i == 2 && PlayerManager.Inst.Airship.GetEscortShipsPointer()[1] != null &&
                   PlayerManager.Inst.Airship.GetEscortShipsPointer()[1].GetShip() != null)
            PlayerManager.Inst.Airship.GetEscortShipsPointer()[1].GetShip().ResourceSystem.AddCrew(crewSpaceList[i]);
          growedCrew -= crewSpaceList[i];
        }
        else {
          if (i == 0)
            PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.AddCrew(growedCrew);
          else if (i == 1 && PlayerManager.Inst.Airship.GetEscortShipsPointer()[0] != null &&
                   PlayerManager.Inst.Airship.GetEscortShipsPointer()[0].GetShip() != null)
            PlayerManager.Inst.Airship.GetEscortShipsPointer()[0].GetShip().ResourceSystem.AddCrew(growedCrew);
          else if (i == 2 && PlayerManager.Inst.Airship.GetEscortShipsPointer()[1] != null &&
                   PlayerManager.Inst.Airship.GetEscortShipsPointer()[1].GetShip() != null)
            PlayerManager.Inst.Airship.GetEscortShipsPointer()[1].GetShip().ResourceSystem.AddCrew(growedCrew);
          growedCrew = 0;
        }
      }
    }

    // Data for display battle summary
    var playerRecords = new Dictionary<Airship, BattleRecordData>();
    // Both summary dictionaries are keyed by ship and rely on records sharing indices with their
    // ship lists.
    for (int i = 0; i < playerAirships.Count; i++) {
      playerRecords.Add(playerAirships[i], playerShipBattleRecords[i]);
    }

    var enemyRecords = new Dictionary<Airship, BattleRecordData>();
    for (int i = 0; i < enemyAirships.Count; i++) {
      enemyRecords.Add(enemyAirships[i], enemyShipBattleRecords[i]);

      // Each destroyed enemy counts once toward the destroy_ship achievement.
      if (enemyAirships[i].IsShipDestroyed()) {
        PlayerManager.Inst.achievements.CheckPlayerAchievementByType("destroy_ship", AchievementType.Action_Count,
                                                                     false);
      }
    }

    // The panel compares the starting snapshots from InitPlayerAirship with the current values.
    inGameBattleResultPanel.Setup(battleResultState, playerRecords, enemyRecords, playerBeginBattleFuel,
                                  playerBeginBattleMorale, playerBeginBattleAmmo, playerBeginBattleMaterial);
    inGameBattleResultPanel.OpenPanel();

    // after summary panel, open Ship capture panel(if has captured ship) or Spoil of war 
    if (battleResultState == BattleResultState.Victory || battleResultState == BattleResultState.EnemyEscape) {
      //If capture ships, open Ship Capture Panel first
      if (IsCapturedShips()) {
        // When a ship was captured, the chain is result, capture panel, spoils panel; listeners
        // are cleared first so handlers from earlier battles do not stack.
        inGameBattleResultPanel.NextButton.onClick.RemoveAllListeners();
        inGameBattleResultPanel.NextButton.onClick.AddListener(() => {
          inGameBattleResultPanel.ClosePanel();
          shipCapturePanel.OpenPanel();
        });

        shipCapturePanel.Setup(enemyRecords, enemyFleetResource);

        shipCapturePanel.NextButton.onClick.RemoveAllListeners();
        shipCapturePanel.NextButton.onClick.AddListener(() => {
          shipCapturePanel.ClosePanel();
          spoilOfWarPanel.OpenPanel(playerAirships[0].ShipName, enemyAirships[0].ShipName, battleLootItems);

          // After Spoil of war panel, go to travel state.
          spoilOfWarPanel.SetClosePopupCallback(OnCloseSpoilOfWarPanel);
        });
      }
      else {
        inGameBattleResultPanel.NextButton.onClick.RemoveAllListeners();
        inGameBattleResultPanel.NextButton.onClick.AddListener(() => {
          inGameBattleResultPanel.ClosePanel();
          // With no battle loot, the game goes straight to the close callback. If the first enemy
          // escaped, a fleet label key replaces its ship name as the opponent.
          if (battleLootItems.Count > 0) {
            if (enemyShipBattleRecords[0].shipState == BattleResultShipState.Escaped) {
              spoilOfWarPanel.OpenPanel(playerAirships[0].ShipName, "battleconclude_enemysfleet", battleLootItems);
              spoilOfWarPanel.SetClosePopupCallback(
                  OnCloseSpoilOfWarPanel); // After Spoil of war panel, go to travel state.
            }
            else {
              spoilOfWarPanel.OpenPanel(playerAirships[0].ShipName, enemyAirships[0].ShipName, battleLootItems);
              spoilOfWarPanel.SetClosePopupCallback(
                  OnCloseSpoilOfWarPanel); // After Spoil of war panel, go to travel state.
            }
          }
          else {
            OnCloseSpoilOfWarPanel();
          }
        });
      }
    }
    else if (battleResultState == BattleResultState.PlayerSurrender) {
      // A player surrender leads to the surrender charge panel, using the encounter's
      // SurrenderChargeCost.
      inGameBattleResultPanel.NextButton.onClick.RemoveAllListeners();
      inGameBattleResultPanel.NextButton.onClick.AddListener(() => {
        inGameBattleResultPanel.ClosePanel();
        var location = (PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint);
        surrenderChangePanel.OpenPanel(location.EncounterData.SurrenderChargeCost);
        surrenderChangePanel.SetClosePopupCallback(OnCloseSpoilOfWarPanel);
      });
    }
    else if (battleResultState == BattleResultState.PlayerEscape) {
      // A player escape leads to a view-only cargo screen filtered to all cargo before travel.
      inGameBattleResultPanel.NextButton.onClick.RemoveAllListeners();
      inGameBattleResultPanel.NextButton.onClick.AddListener(() => {
        inGameBattleResultPanel.ClosePanel();
        cargoManageOnRetreatPanel.GenerateInventoryItems();
        cargoManageOnRetreatPanel.SetPanelType(InventoryPanelState.ViewOnly);
        cargoManageOnRetreatPanel.OnSwitchFilter(MerchantPlayerOfferSubFilter.Cargo_All);
        cargoManageOnRetreatPanel.PlayTransitionIn();
        cargoManageOnRetreatPanel.SetClosePopupCallback(OnCloseSpoilOfWarPanel);
      });
    }
  }

  /// <summary>
  /// Player records are set by priority: destroyed, then surrendered, then retreated, else normal.
  /// For enemies after a player surrender the same mapping is used. Otherwise, surrendered enemies
  /// and enemies still fighting both go through the capture roll with Surrendered as the fallback,
  /// so standing enemies count as surrendered for loot and supplies unless captured.
  /// </summary>
  private void ProcessShipState() {
    for (int i = 0; i < playerAirships.Count; i++) {
      if (playerAirships[i].IsShipDestroyed()) {
        playerShipBattleRecords[i].shipState = BattleResultShipState.Capsized;
      }
      else if (playerAirships[i].StateController.IsSurrender) {
        playerShipBattleRecords[i].shipState = BattleResultShipState.Surrendered;
      }
      else if (playerAirships[i].StateController.IsRetreated) {
        playerShipBattleRecords[i].shipState = BattleResultShipState.Escaped;
      }
      else {
        playerShipBattleRecords[i].shipState = BattleResultShipState.Normal;
      }

      playerShipBattleRecords[i].crewOnEnd = playerAirships[i].ResourceSystem.GetCurrentCrew();
      playerShipBattleRecords[i].crewCapacity = playerAirships[i].PerformanceSystem.TotalCrewCapacity;
    }

    for (int i = 0; i < enemyAirships.Count; i++) {
      if (playerAirships[0].StateController.IsSurrender) {
        if (enemyAirships[i].IsShipDestroyed()) {
          enemyShipBattleRecords[i].shipState = BattleResultShipState.Capsized;
        }
        else if (enemyAirships[i].StateController.IsSurrender) {
          enemyShipBattleRecords[i].shipState = BattleResultShipState.Surrendered;
        }
        else if (enemyAirships[i].StateController.IsRetreated) {
          enemyShipBattleRecords[i].shipState = BattleResultShipState.Escaped;
        }
        else {
          enemyShipBattleRecords[i].shipState = BattleResultShipState.Normal;
        }
      }
      else {
        if (enemyAirships[i].IsShipDestroyed()) {
          enemyShipBattleRecords[i].shipState = BattleResultShipState.Capsized;
        }
        else if (enemyAirships[i].StateController.IsSurrender) {
          CalculateShipCaptured(i, BattleResultShipState.Surrendered);
        }
        else if (enemyAirships[i].StateController.IsRetreated) {
          enemyShipBattleRecords[i].shipState = BattleResultShipState.Escaped;
        }
        else {
          CalculateShipCaptured(i, BattleResultShipState.Surrendered);
        }
      }

      enemyShipBattleRecords[i].crewOnEnd = enemyAirships[i].ResourceSystem.GetCurrentCrew();
      enemyShipBattleRecords[i].crewCapacity = enemyAirships[i].PerformanceSystem.TotalCrewCapacity;
    }
  }

  /// <summary>
  /// Capture is certain when the ship has capture data (percent 0 or more) and no crew left.
  /// Otherwise Random.Range(1, 100) gives an integer from 1 to 99 that must not exceed percent plus
  /// officer bonus. For example, 30 plus 10 captures on rolls of 40 or less. A negative percent
  /// never captures.
  /// </summary>
  private void CalculateShipCaptured(int enemyShipIndex, BattleResultShipState defaultState) {
    if (enemyShipBattleRecords[enemyShipIndex].capturedPercent >= 0 &&
        enemyAirships[enemyShipIndex].ResourceSystem.GetCurrentCrew() <= 0)
    {
      enemyShipBattleRecords[enemyShipIndex].shipState = BattleResultShipState.Captured;
      PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_IT_S_COMMANDEERING");
    }
    else {
      float captureBonus = 0;
      var captureBonusPerformanceBonusList =
          PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.ShipCaptureChance, ModTypes.Percent);
      for (int i = 0; i < captureBonusPerformanceBonusList.Count; i++) {
        captureBonus += captureBonusPerformanceBonusList[i];
      }

      int captureChance = UnityEngine.Random.Range(1, 100);
      if (enemyShipBattleRecords[enemyShipIndex].capturedPercent >= 0 &&
          captureChance <= enemyShipBattleRecords[enemyShipIndex].capturedPercent + captureBonus) {
        enemyShipBattleRecords[enemyShipIndex].shipState = BattleResultShipState.Captured;
        PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_IT_S_COMMANDEERING");
      }
      else {
        enemyShipBattleRecords[enemyShipIndex].shipState = defaultState;
      }
    }
  }

  /// <summary>
  /// True if any enemy record ended Captured; it decides whether the capture panel goes into the
  /// conclusion chain.
  /// </summary>
  private bool IsCapturedShips() {
    for (int i = 0; i < enemyShipBattleRecords.Count; i++) {
      if (enemyShipBattleRecords[i].shipState == BattleResultShipState.Captured) {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Saves the flagship's firing chain to the preset, removes leftover balloons, fades or resets
  /// the flagship, unbinds helpers, and asks the battle controller to move to travel. Enemies are
  /// handled by the location's battle state, and escorts that are down are destroyed.
  /// </summary>
  private IEnumerator TransitionToTravelSequence() {
    PersistencePanel.Inst.EnemyOfficerTabsPanel.PlayTransitionOut();

    // Update Player Airship resources.
    PlayerAirship player_Airship = PlayerManager.Inst.Airship;
    player_Airship.SetFiringChainPresetData(player_Airship.CurrentShipDetailData().SelectingPresetIndex,
                                            playerAirships[0].StateController.GetCurrentFiringChain());
    player_Airship.SetDataChanged();

    // stop spawn balloon and cargo instanciate
    if (spawnBalloonCr != null) {
      StopCoroutine(spawnBalloonCr);
      spawnBalloonCr = null;
    }
    

    if (currentBalloons != null && currentBalloons.Count > 0) {
      foreach (var balloon in currentBalloons) { balloon.PlayDestroy(); }

      bool isAliveBalloon = false;
      foreach (var balloon in currentBalloons) {
        // Unity's overloaded equality makes a destroyed balloon compare equal to null, so this
        // finds balloons that are still alive after PlayDestroy.
        if (balloon != null) { isAliveBalloon = true; }
      }

      if (isAliveBalloon) {
        // destroy others if still remain one
        yield return new WaitForSeconds(1f);
      }

      currentBalloons.Clear();
    }

    // if player ship is destroyed fade into black screen.
    if (playerAirships[0].IsShipDestroyed()) {
      // A destroyed flagship fades to the game-over screen; one that is only down is reset so it
      // can keep travelling.
      PersistencePanel.Inst.FullScreenVFX.GameOverFade();
      yield return new WaitForSeconds(1f);
    }
    else if (playerAirships[0].IsShipDown()) {
      playerAirships[0].ResetShipDown();
    }

    // Reset is in battle flag of spawn Airship.
    situationManager.UnBindingAllAirship();
    rammingCollision.UnBindingAllAirship();
    boardingAction.ClearAllAirship();

    var gameController = SceneController.Inst.GetGameController(
                              AbstractGameModeController.GameMode.BATTLE.ToString());
    gameController.SetTransitionToGameMode(AbstractGameModeController.GameMode.TRAVEL);

    var currentLocation = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;
    var asBattle = currentLocation as BattleLocationPoint;

    // enemy airship cleanup
    if (asBattle != null) {
      // Clear current battle encounter.

      if (asBattle.BattleState == BattleLocationPoint.BattleStates.ConversationInteracted ||
          asBattle.BattleState == BattleLocationPoint.BattleStates.TradeInteracted) {
        // After a conversation or trade, enemies go back to direct patrol and the location resets,
        // so the encounter stays in the world.
        foreach (var enemyShip in enemyAirships) {
          enemyShip.StateController.SetAirshipState(AirshipManager.Inst.directPatrolState);
        }

        asBattle.ResetState();
      }
      else if (asBattle.BattleState == BattleLocationPoint.BattleStates.Surrender ||
               asBattle.BattleState == BattleLocationPoint.BattleStates.VictoryAsSurrender) {
        // After either surrender outcome, enemies are repaired, their resources reset and put in
        // the surrendered state, and they stay in the scene while the location drops them from its
        // rendered fleet.
        asBattle.RenderingEncounterFleets.Clear();

        foreach (var enemyShip in enemyAirships) {
          enemyShip.PartSystem.RepairAllParts();
          enemyShip.ResourceSystem.ForceResetResource();
          enemyShip.StateController.SetAirshipState(AirshipManager.Inst.surrenderedState);
          enemyShip.ResetShipDown();
        }
      }
      else {
        // Every other outcome destroys the enemy GameObjects and empties the location's rendered
        // fleet.
        foreach (var enemyShip in enemyAirships) {
          Destroy(enemyShip.gameObject);
        }

        asBattle.RenderingEncounterFleets.Clear();
      }

      enemyAirships.Clear();
      FloatingTextManager.inst.RemoveAllEnemiesAirship();
    }
    else {
      // A non-battle encounter is a harvest point at most, which is made inactive after use.
      var harvestable = currentLocation as HarvestableLocationPoint;

      if (harvestable != null) {
        harvestable.SetHarvestInactive();
      }
    }

    // set escort airship down ready for destroy.
    foreach (var escortShip in playerAirships) {
      // Escorts that ended the battle down are removed from the player's fleet data and destroyed;
      // the flagship is skipped because it was handled above.
      if (escortShip == playerAirships[0]) { continue; }

      if (escortShip.IsShipDown()) {
        PlayerManager.Inst.Airship.DestroyEscortAirship(escortShip);
        Destroy(escortShip.gameObject);
      }
    }

    PersistencePanel.Inst.EnemyOfficerTabsPanel.ClearOfficerTrays();

    gameController.TriggerTransitionOut();
  }

  /// <summary>
  /// Plays explosions for enemies that are down and still active, and for any player ship that is
  /// down; the camera shakes only on defeat.
  /// </summary>
  private void PlayExplosion(bool isVictory) {
    foreach (var enemy in enemyAirships) {
      if (enemy.IsShipDown() && enemy.gameObject.activeInHierarchy == true) {
        enemy.AirshipSink.StartPlayExplosion();
      }
    }

    foreach (var player in playerAirships) {
      if (player.IsShipDown()) {
        player.AirshipSink.StartPlayExplosion();
      }
    }

    if (isVictory == false) { CameraManager.Inst.ShakeCamera(AbstractCamera.CameraShakeType.BaseShake, 1f); }
  }

  /// <summary>
  /// Decay effects and trail shutdown apply only to the losing side: enemies on victory, the
  /// player's ships otherwise.
  /// </summary>
  private void PlayDecayAndTurnOffTrail(bool isVictory) {
    if (isVictory == true) {
      foreach (var enemy in enemyAirships) {
        enemy.AirshipSink.StartPlayDecay();
        enemy.AirshipEffect.TrailTurnOff();
      }
    }
    else {
      foreach (var player in playerAirships) {
        player.AirshipSink.StartPlayDecay();
        player.AirshipEffect.TrailTurnOff();
      }
    }
  }

  /// <summary>
  /// Starts sinking for every down ship whose sink effect is not already playing, so ships that
  /// began sinking during the battle are not restarted.
  /// </summary>
  private void PlayShipSinking() {
    foreach (var enemy in enemyAirships) {
      if (enemy.IsShipDown() && enemy.AirshipSink.IsPlaying() == false) { enemy.AirshipSink.StartSinking(); }
    }

    foreach (var player in playerAirships) {
      if (player.IsShipDown() && player.AirshipSink.IsPlaying() == false) {
        player.AirshipSink.StartSinking();
      }
    }
  }

  /// <summary>
  /// Each officer on every player ship gets one point through IncreaseOfficerPoint. When the
  /// returned level differs from the officer's current level, its skills are re-initialised and a
  /// level-up message is posted.
  /// </summary>
  private void AddOfficerEXP() {
    foreach (var airship in playerAirships) {
      foreach (var officer in airship.OfficerSkillSystem.Officers) {
        OfficersData officerData = OfficersManager.Inst.GetOfficerData(officer.BaseID);
        int newLevel = PlayerManager.Inst.Officers.IncreaseOfficerPoint(officer.UUID, 1, 1);
        string strContent = string.Format(LocalizationManager.Inst.GetLocalizedValue("officer_earnexp_message"),
                                          LocalizationManager.Inst.GetLocalizedValue(officerData.Name), 1);
        MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.System, strContent);

        if (officer.CurrentLevel != newLevel) {
          officer.InitOfficerSkill(newLevel);
          string strContentLevel = string.Format(LocalizationManager.Inst.GetLocalizedValue("officer_levelmessage"),
                                                 LocalizationManager.Inst.GetLocalizedValue(officerData.Name),
                                                 newLevel);
          MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.System, strContentLevel);
        }
      }
    }

    PlayerManager.Inst.Officers.SetDataChanged();
  }

  /// <summary>
  /// Applies each entry of the encounter's Rewardlist through RemoveOrAddKeyItem.
  /// </summary>
  private void ProcessKeyItem() {
    var eLoc = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;
    foreach (var item in eLoc.EncounterData.Rewardlist) { RemoveOrAddKeyItem(eLoc, item); }
  }

  /// <summary>
  /// Same as ProcessKeyItem but for the surrender reward list.
  /// </summary>
  private void ProcessSurrenderItem() {
    var eLoc = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;

    foreach (var item in eLoc.EncounterData.SurrenderItemReward) { RemoveOrAddKeyItem(eLoc, item); }
  }

  /// <summary>
  /// A leading ! removes the item named after it, so !abc removes abc. Any other id is always added
  /// to the Treasury and counted for quests. The treasury notification appears only the first time
  /// the item is received, and the chat message only when the item is not hidden.
  /// </summary>
  private void RemoveOrAddKeyItem(EncounterLocationPoint currentLocation, string itemId) {
    if (itemId.StartsWith("!")) {
      var removalItem = itemId.Remove(0, 1);
      PlayerManager.Inst.Inventory.RemoveKeyItemByID(removalItem);
      GUINotificationManager.Inst.RemoveItemNotify(removalItem);
      KillFeedManager.inst.BroadcastKeyItemRemoveMessage(removalItem);
    }
    else {
      var item = itemId;

      if (!PlayerManager.Inst.Inventory.IsItemRecieved(item) &&
          (GameItemManager.Inst.GetItemData(item).Visibility != GameData.Item.ItemVisibility.Hidden)) {
        GUINotificationManager.Inst.AddTeasuryNotify(item,
                                                     string.Format("{0} ProcessKeyItem currentLocation: {1}",
                                                                   GetType(),
                                                                   currentLocation));
      }

      PlayerManager.Inst.Inventory.Add(item, PlayerData.Inventory.LOCATION_TYPES.Treasury);
      PlayerManager.Inst.Quests.UpdateProgressQuestItem(item);

      KillFeedManager.inst.BroadcastKeyItemObtainMessage(itemId);

      if (GameItemManager.Inst.GetItemData(item).Visibility != GameData.Item.ItemVisibility.Hidden) {
        var itemName = LocalizationManager.Inst.GetLocalizedValue(GameItemManager.Inst.GetShortnameByID(itemId));
        var strContent =
            string.Format(LocalizationManager.Inst.GetLocalizedValue("killfeed_keyitem_obtain"), itemName);
        MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.System, strContent);
      }
    }
  }

  /// <summary>
  /// True when any reward entry is visible, including ! entries whose target item is visible.
  /// </summary>
  private bool IsContainKeyItem() {
    var eLoc = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;

    if (eLoc.EncounterData.Rewardlist.Count <= 0) { return false; }

    foreach (var item in eLoc.EncounterData.Rewardlist) {
      if (IsItemVisible(item)) { return true; }
    }

    return false;
  }

  /// <summary>
  /// Same test as IsContainKeyItem, applied to the surrender reward list.
  /// </summary>
  private bool IsContainSurrenderItem() {
    var eLoc = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;

    if (eLoc.EncounterData.SurrenderItemReward.Count <= 0) { return false; }

    foreach (var item in eLoc.EncounterData.SurrenderItemReward) {
      if (IsItemVisible(item)) { return true; }
    }

    return false;
  }

  /// <summary>
  /// For a ! entry, visibility is judged on the named item with the ! stripped; an entry is visible
  /// unless its item data is Hidden.
  /// </summary>
  private bool IsItemVisible(string itemId) {
    // The ! mean remove item, but, is it necessary? they dont have text..
    if (itemId.StartsWith("!")) {
      var itemName = itemId.Remove(0, 1);
      if (GameItemManager.Inst.GetItemData(itemName).Visibility != GameData.Item.ItemVisibility.Hidden) {
        return true;
      }
    }
    else if (GameItemManager.Inst.GetItemData(itemId).Visibility != GameData.Item.ItemVisibility.Hidden) {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Sorts rewards for the panel: visible ! entries go into the key-item list by their stripped id,
  /// other visible entries into the normal list, and hidden ones are dropped.
  /// </summary>
  private void ShowBattleSummaryAndKeyItem(List<string> reward, bool isVictory, UnityAction onHidePanel) {
    List<string> displayedItemName = new List<string>();
    List<string> displayedKeyItemName = new List<string>();
    var _ = PlayerManager.Inst.Airship.Location.LocationPoint;

    foreach (var item in reward) {
      // if this is key item remove-tag -> no display
      // if this is normal item -> display as normal item
      // if this is key item -> display as key item

      if (item.StartsWith("!")) {
        var removalItem = item.Remove(0, 1);
        if (GameItemManager.Inst.GetItemData(removalItem).Visibility != GameData.Item.ItemVisibility.Hidden) {
          displayedKeyItemName.Add(removalItem);
        }
      }
      else if (GameItemManager.Inst.GetItemData(item).Visibility != GameData.Item.ItemVisibility.Hidden) {
        displayedItemName.Add(item);
      }
    }

    victoryAndKeyItemPanel.ShowPanel(isVictory, displayedItemName, displayedKeyItemName, onHidePanel);
  }

  /// <summary>
  /// Returns part of the crew each surviving player ship lost. For example, starting at 50, now 30,
  /// with a ship rate of 0.2, the ship gets back int(20 × 0.7) = 14. Afterwards, any ship below 10
  /// percent of capacity has SetCrew called with 0.1.
  /// </summary>
  private void RecoveryShipResource() {
    foreach (var playerAirship in playerAirships) {
      if (!playerAirship.IsShipDown()) {
        int lostCrew = startingShipCrewDict[playerAirship] - playerAirship.ResourceSystem.GetCurrentCrew();
        var recoveryCrewRate = System.Math.Min(
            CREW_RECOVERY_RATE + playerAirship.PerformanceSystem.TotalCrewRecoveryRate, 1);
        if (lostCrew > 0) {
          playerAirship.ResourceSystem.AddCrew((int) (lostCrew * recoveryCrewRate));
        }

        if ((float) playerAirship.ResourceSystem.GetCurrentCrew() / playerAirship.PerformanceSystem.TotalCrewCapacity <
            0.1f) {
          // if sum of player's ships crew less than 10% -> set crew to 10% for room for forfeit ship
          playerAirship.ResourceSystem.SetCrew(0.1f, true);
        }
      }
    }
  }

  /// <summary>
  /// Stores the level so IsOneFactionLeft can step it up, and sends the enum name to the sound
  /// engine as the switch value.
  /// </summary>
  private void SetBGMSwitch(BGM_SWITCH bgmSwitch) {
    currentBGMswitch = bgmSwitch;
    AkSoundEngine.SetSwitch("Battle_Intensity", currentBGMswitch.ToString(), CameraManager.Inst.MainCamera.gameObject);
  }

  // return a list of random loot as declare.
  private List<string> GetRandomItemFromLootList(int lootListIndex, bool isHarvest) {
    // Rolls a count from min to max inclusive; the +1 is needed because the int Random.Range
    // excludes its upper bound. Each pick is rerolled while it is an empty entry or already
    // appears duplication times. With duplication 2, a third copy of an id is rerolled.
    int minSize = isHarvest
                      ? LootListDataManager.Inst.GetHarvestLootMinSizeByID(lootListIndex)
                      : LootListDataManager.Inst.GetLootMinSizeByID(lootListIndex);
    int maxSize = isHarvest
                      ? LootListDataManager.Inst.GetHarvestLootMaxSizeByID(lootListIndex)
                      : LootListDataManager.Inst.GetLootMaxSizeByID(lootListIndex);
    int duplication = isHarvest
                          ? LootListDataManager.Inst.GetHarvestDuplicationByID(lootListIndex)
                          : LootListDataManager.Inst.GetDuplicationByID(lootListIndex);
    List<string> itemsList = isHarvest
                                 ? LootListDataManager.Inst.GetHarvestItemListByID(lootListIndex)
                                 : LootListDataManager.Inst.GetItemListByID(lootListIndex);
    int itemTotalRoll = UnityEngine.Random.Range(minSize, maxSize + 1);
    List<string> resultSum = new List<string>();
    for (int j = 0; j < itemTotalRoll; ++j) {
      string ranItemId;
      bool isReroll = false;
      do {
        isReroll = false;
        ranItemId = itemsList[UnityEngine.Random.Range(0, itemsList.Count)];

        if (ranItemId == string.Empty) {
          //  If get nothing, reroll...
          isReroll = true;
        }
        else if (resultSum.Contains(ranItemId)) {
          var itemAmount = resultSum.Where(s => s == ranItemId).Count();

          // according to duplication
          if (duplication <= itemAmount) { isReroll = true; }
        }
      }
      while (isReroll);

      resultSum.Add(ranItemId);
    }

    return resultSum;
  }

  /// <summary>
  /// Returns an offset of length spawnDistance on the horizontal plane, within about 45 degrees of
  /// the player's heading. The int Random.Range gives -45 to 44 degrees, and sin and cos of the yaw
  /// give the X and Z parts. At yaw 0 and offset 0 the result is straight ahead on +Z.
  /// </summary>
  private Vector3 GetRandomEnemySpawnPoint(Quaternion playerRotation) {
    float posX = 0;
    int randomAngle = UnityEngine.Random.Range(-45, 45);
    posX = Mathf.Sin(Mathf.Deg2Rad * (playerRotation.eulerAngles.y + randomAngle));
    float posZ = Mathf.Cos(Mathf.Deg2Rad * (playerRotation.eulerAngles.y + randomAngle));
    return new Vector3(posX, 0, posZ).normalized * spawnDistance;
  }

  /// <summary>
  /// Lets outside code read the phase, for example to tell combat from the result phase.
  /// </summary>
  public GAME_STATE GetCurrentGameState() {
    return currentState;
  }

  /// <summary>
  /// Moves to TryLoadOut, which leaves GamePlay and so stops AI and result checks in
  /// UpdateBattleManager.
  /// </summary>
  public void SetStateToTryLoadOut() {
    currentState = GAME_STATE.TryLoadOut;
  }

  /// <summary>
  /// Returns the live list, which TransitionToTravelSequence empties at teardown.
  /// </summary>
  public List<Airship> GetEnemyShips() {
    return enemyAirships;
  }

  /// <summary>
  /// Returns null instead of throwing when the index is at or past the end or the list has not been
  /// created.
  /// </summary>
  public Airship GetEnemyShip(int index) {
    if (enemyAirships != null && enemyAirships.Count > index) { return enemyAirships[index]; }

    return null;
  }

  /// <summary>
  /// Assumes the BATTLE game controller is a BattleController; the cast is needed to reach the
  /// slash animation.
  /// </summary>
  void PlayBattleObjectiveClearedSlash() {
    var gameController =
        (BattleController) SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.BATTLE.ToString());
    gameController.PlayBattleObjectiveClearedSlash();
  }

  void PlayBattleObjectiveTransitionOut() {
    var gameController =
        (BattleController) SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.BATTLE.ToString());
    gameController.PlayBattleObjectiveTransitionOut();
  }

  /// <summary>
  /// Credits damage dealt to the firing ship's record and damage received to the target's, looking
  /// in the player list first and then the enemy list; ships in neither list are ignored.
  /// </summary>
  public void AddDamageRecord(Airship firing, Airship taking, int damage) {
    int firingPlayerIndex = playerAirships.IndexOf(firing);
    if (firingPlayerIndex == -1) {
      int firingEnemyIndex = enemyAirships.IndexOf(firing);
      if (firingEnemyIndex != -1) {
        enemyShipBattleRecords[firingEnemyIndex].damageDealt += damage;
      }
    }
    else {
      playerShipBattleRecords[firingPlayerIndex].damageDealt += damage;
    }

    int takingPlayerIndex = playerAirships.IndexOf(taking);
    if (takingPlayerIndex == -1) {
      int takingEnemyIndex = enemyAirships.IndexOf(taking);
      if (takingEnemyIndex != -1) {
        enemyShipBattleRecords[takingEnemyIndex].damageRecieved += damage;
      }
    }
    else if (takingPlayerIndex != -1) {
      playerShipBattleRecords[takingPlayerIndex].damageRecieved += damage;
    }
  }

  /// <summary>
  /// Looks in the player list first and otherwise adds to the enemy record at the index found
  /// there; material usage below works the same way.
  /// </summary>
  public void AddAmmoUsedRecord(Airship user, int amount) {
    int index = playerAirships.IndexOf(user);
    if (index == -1) {
      index = enemyAirships.IndexOf(user);
      enemyShipBattleRecords[index].ammoUsed += amount;
    }
    else {
      playerShipBattleRecords[index].ammoUsed += amount;
    }
  }

  public void AddMaterialUsedRecord(Airship user, int amount) {
    int index = playerAirships.IndexOf(user);
    if (index == -1) {
      index = enemyAirships.IndexOf(user);
      enemyShipBattleRecords[index].materialUsed += amount;
    }
    else {
      playerShipBattleRecords[index].materialUsed += amount;
    }
  }
}
