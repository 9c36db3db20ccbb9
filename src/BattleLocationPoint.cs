/*
 * Puts an enemy or neutral fleet on the world map and drives it until the player starts a battle
 * with it. InitEncounterData reads the fleet's ships, parts and officers from the data managers to
 * work out speed, weapon potency and display strings. LoadStreamAssets spawns one Airship per ship
 * plus a matching patrol waypoint, and VisibleTrigger, SetVisibleRenderingEncounter and
 * UnLoaderTrigger show, hide or destroy them. Each PositionUpdate picks patrol, travel or pursuit
 * movement: it steers the spawned ships through waypoints when they are visible, and moves only
 * the cached transform when they are not. Reaching half the inner range calls Interaction, which
 * hands over to DoBattleInteaction to switch the travel controller to BATTLE mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameData;
using Officers = GameData.Officers;
using ShipParts = GameData.ShipParts;
using UnityEngine;
using UnityEngine.SceneManagement;

// #LOCATION_POINTS_OPTIMIZATION
/// <summary>
/// Like a <see cref="EncounterLocationPoint"/>, but with <b>Battle</b> data and presence-managed to reduce processing load
/// </summary>
public class BattleLocationPoint : EncounterLocationPoint
{
    // Battle Member
    public enum BattleStates
    {
        /// <summary>
        /// Interaction proceeds only from Available, and this class sets only Available and the
        /// three *Interacted values; the rest are stored here for other code to assign through
        /// BattleState.
        /// </summary>
        Available,
        BattleInteracted,
        TradeInteracted,
        ConversationInteracted,
        Victory,
        Retreat,
        Surrender,
        VictoryAsSurrender
    }

    /// <summary>
    /// Guards Interaction against firing again on every frame while the player stays within trigger
    /// distance.
    /// </summary>
    protected BattleStates currentBattleState;

    public BattleStates BattleState { get => currentBattleState; set => currentBattleState = value; }
    public List<Airship> RenderingEncounterFleets { get => renderingEncounterFleets; set => renderingEncounterFleets = value; }

    protected float FLEET_DISTANCE = 50f;

    /// <summary>
    /// Circumference of the patrol circle, whose radius is INTERACT_INNER_RANGE / 2, used to scale
    /// how far the patrol angle advances.
    /// </summary>
    private float partolArea;
    /// <summary>
    /// Current angle on the patrol circle, passed to Sin/Cos to place the patrol target around
    /// originScenePos.
    /// </summary>
    private float moveAngle;

    /// <summary>
    /// Holds one single-element waypoint array per spawned ship, index-aligned with
    /// renderingEncounterFleets; the Move methods index both lists with the same i.
    /// </summary>
    private List<CustomTransform[]> patrolWaypoints;

    protected List<Airship> renderingEncounterFleets;

    protected AirshipCruisingProcesserBase encounterCruisingProcesser;

    /// <summary>
    /// Holds the lowest MaxCruisingDriveFactor among the fleet's ships, so the slowest-accelerating
    /// ship sets the limit.
    /// </summary>
    float totalFleetLimitMaxAccelerateFactor;

    /// <summary>
    /// Set once the player danger arrow exists, so UpdatePlayerPosition creates it just once.
    /// </summary>
    bool isPlayerEndangerArrowCreated;
    bool isInPursuitPlayer;
    /// <summary>
    /// Set on the first InteractRangeTrigger and cleared by OutInteractRange, so the voyage pause
    /// and coroutine run once per entry into range.
    /// </summary>
    bool isInRange;

    [HideInInspector]
    public bool isPursueLimited;

    /// <summary>
    /// Turns the direction toward the player by +90 or -90 degrees about the up axis; chosen at
    /// random in InitEncounterData.
    /// </summary>
    private Quaternion randomRotationOffset;
    private float randomDistanceOffset;

    /// <summary>
    /// Sum of airframe fleet power over all ships, compared against the player's in AbleToFight.
    /// </summary>
    private float fleetPower;

    /// <summary>
    /// These two flags record which of the two pauses InteractRangeTrigger applied, so the
    /// coroutine undoes only that one.
    /// </summary>
    private bool pauseManualCruising;
    private bool pauseVoyage;

    private bool calculatedVisibleOffset;

    protected override void Awake()
    {
        base.Awake();

        renderingEncounterFleets = new List<Airship>();
        isPursueLimited = false;
        patrolWaypoints = new List<CustomTransform[]>();
        // Marks the point unavailable straight after base setup.
        locationAvailable = false;
    }

    /// <inheritdoc/>
    protected override void InitEncounterData()
    {
        base.InitEncounterData();

        // Example: an INTERACT_INNER_RANGE of 400 gives a radius of 200 and a partolArea of about
        // 1256.6.
        partolArea = INTERACT_INNER_RANGE / 2 * Mathf.PI * 2;

        renderingEncounterFleets.Clear();
        List<int> fleetShipIDs = FleetDataManager.Inst.GetShipsByID(EncounterData.Fleetid);

        // Adds each ship's airframe fleet power into fleetPower.
        foreach (int shipID in FleetDataManager.Inst.GetShipsByID(EncounterData.Fleetid))
        {
            ShipData shipData = AirshipManager.Inst.GetShipDataByShipId(shipID);
            fleetPower += AirframesManager.Inst.GetFleetPowerByID(shipData.FrameId);
        }


        // Calculating and storing ship and fleet stats
        float fleetPotency = 0.0f;
        for (int shipIndex = 0; shipIndex < fleetShipIDs.Count; shipIndex++)
        {
            // officers[0] is treated as the captain, so every ship needs at least one officer
            // entry.
            List<Officers.OfficerSaveData> officers = OfficerSaveNPCDataManager.Inst.GetOfficerSaveDataList(fleetShipIDs[shipIndex]);
            OfficersData leaderData = OfficersManager.Inst.GetOfficerData(officers[0].BaseID);
            ShipData shipData = AirshipManager.Inst.GetShipDataByShipId(fleetShipIDs[shipIndex]);
            List<ShipParts.PartSaveData> parts = ShipPartLayoutDataManager.Inst.GetShipPartLayout(fleetShipIDs[shipIndex]);
            long totalDrive = 0;

            float shipPotency = 0;
            int shipWeight = AirframesManager.Inst.GetMassByID(shipData.FrameId);
            // Starts from the airframe's factor; each engine then raises it by its own percentage
            // of the running value.
            float maxCruisingDriveFactor = AirframesManager.Inst.GetMaxCruisingDriveFactor(shipData.FrameId);

            foreach (var part in parts)
            {
                var partData = PartManager.Inst.GetPartData(part.Type, part.PartID);
                // Ship weight is the airframe mass plus the item weight of every installed part.
                shipWeight += GameItemManager.Inst.GetWeightByID(partData.Id);

                switch (part.Type)
                {
                    case PartTypes.Weapon:
                        shipPotency += CalculateWeaponPotency((WeaponPartData)partData);
                        break;
                    case PartTypes.Engine:
                        totalDrive += ((EnginePartData)partData).Propulsion;
                        // The increases compound. Example: a base of 100 with two engines of 10
                        // each gives 100 → 110 → 121.
                        maxCruisingDriveFactor += ((EnginePartData)partData).MaxCruisingDriveFactor * maxCruisingDriveFactor / 100f;
                        break;
                }
            }
            // Thrust efficiency is applied as a percentage and the result truncated to a long.
            // Example: 8000 drive at 90 gives 7200.
            totalDrive = (long)(totalDrive * AirframesManager.Inst.GetThrustEfficiencyByID(shipData.FrameId) / 100f);
            fleetPotency += shipPotency;

            // Example: a totalDrive of 7200, fixedDeltaTime 0.02 and weight 1000 give (9000 - 144)
            // / 1000 = 8.856.
            float tmpMoveSpeed = ((totalDrive / .8f) - (Time.fixedDeltaTime * totalDrive)) / shipWeight;
            // Keeps the slowest ship's speed; the zero test lets the first ship set it.
            if (tmpMoveSpeed < moveSpeed || moveSpeed == 0)
                moveSpeed = tmpMoveSpeed;

            // Same rule for the acceleration limit: the first ship sets it and lower values
            // replace it.
            if ((maxCruisingDriveFactor < totalFleetLimitMaxAccelerateFactor) || totalFleetLimitMaxAccelerateFactor == 0)
                totalFleetLimitMaxAccelerateFactor = maxCruisingDriveFactor;

            // Multiplied by 3.6 for display, so 8.856 shows as "32" after F0 formatting.
            float spd = tmpMoveSpeed * 3.6f;
            // The per-ship keys carry the ship index as a suffix, e.g. "shipName0", "shipName1",
            // so readers can look them up by index.
            cacheLocationData.Add("shipSpeed" + shipIndex, spd.ToString("F0"));
            cacheLocationData.Add("shipPotency" + shipIndex, shipPotency.ToString("F0"));
            cacheLocationData.Add("shipName" + shipIndex, shipData.GetShipName());
            cacheLocationData.Add("shipClass" + shipIndex, AirframesManager.Inst.GetAirframeclassByID(shipData.FrameId).ToString().Replace('_', ' '));
            cacheLocationData.Add("captainIcon" + shipIndex, leaderData.Visualid.ToString());
            cacheLocationData.Add("captainName" + shipIndex, leaderData.Fullname);
            cacheLocationData.Add("captainLevel" + shipIndex, LocalizationManager.Inst.GetLocalizedValue("encounter_leader_level") + " " + officers[0].CurrentLevel);
        }
        cacheLocationData.Add("overallPotency", fleetPotency.ToString());
        // Falls back to 15 when no ship yields a speed, e.g. an empty fleet.
        if (moveSpeed == 0)
            moveSpeed = 15f;

        if (hostility || guarded)
        {
            // Returning here also skips the random side offsets set at the end of this method.
            if (SceneController.Inst == null) return;

            var travelController = SceneController.Inst.GetGameController<TravelController>();
            // Draws a 500-unit ring in the hostile or guard colour and a fainter 1000-unit ring in
            // the stop-cruise colour.
            travelController.CreateRangeIndicatorForLocationPoint(this, 500f, hostility ? GlobalData.hostileUiColor : GlobalData.guardUiColor
                , 1f, 3f);
            travelController.CreateRangeIndicatorForLocationPoint(this, 1000f, hostility ? GlobalData.stopCruiseColor : GlobalData.stopCruiseColor
                , 0.2f, 100f);
        }

        calculatedVisibleOffset = false;

        // Random.Range(0, 2) on ints returns 0 or 1, which maps to -1 or +1 and so to a -90 or +90
        // degree turn.
        int lr = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
        float randomRotateAngle = 90 * lr;
        randomRotationOffset = Quaternion.AngleAxis(randomRotateAngle, Vector3.up);
        // Passive fleets aim for a point 750 to 1000 units to one side of the player (see
        // GetIdealTargetPointForPassiveEncounter).
        randomDistanceOffset = UnityEngine.Random.Range(750f, 1000f);
    }

    /// <summary>
    /// True when this fleet has at least 51% of the player's fleet power. Example: 60 against 100
    /// gives 60, which passes; 50 against 100 gives 50, which fails.
    /// </summary>
    bool AbleToFight()
    {
        return (fleetPower / PlayerManager.Inst.Airship.PlayerFleetPower) * 100 >= 51 ? true : false;
    }

    public override void Interaction(EncounterTypes type)
    {
        // The navigation debug switch disables all combat starts from this point.
        if (AINavManager.Inst.DebugCruisingVoidCombat) return;

        if (currentBattleState != BattleStates.Available) return;

        // Pauses the voyage only if it is not already paused or cancelled, and fetches
        // travelController on first use.
        if (!WorldMap.IsPauseOrCancelVoyage)
        {
            if (travelController == null)
            {
                travelController = SceneController.Inst.GetGameController<TravelController>();
            }
            PersistencePanel.Inst.worldmap.PauseVoyage();
        }

        if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising();
        }

        switch (type)
        {
            case EncounterTypes.BATTLE:
                currentBattleState = BattleStates.BattleInteracted;
                break;
            case EncounterTypes.TRADE:
                currentBattleState = BattleStates.TradeInteracted;
                break;
            case EncounterTypes.CONVERSATION:
                currentBattleState = BattleStates.ConversationInteracted;
                break;
        }

        // At a faster time scale it drops back to normal speed and delays the battle start by
        // ResumeTime; at 1x the battle starts immediately.
        if (Time.timeScale != 1f)
        {
            LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1);
            Invoke(nameof(DoBattleInteaction), LocalTimeManager.ResumeTime);
        }
        else
        {
            DoBattleInteaction();
        }
        // Turns local time off in both branches, including while the delayed call is still
        // pending.
        LocalTimeManager.SetTimeEnable(false);
    }

    /// <summary>
    /// Runs when the player enters the interaction range; only hostile or guarded encounters with
    /// data act on it.
    /// </summary>
    protected override void InteractRangeTrigger()
    {
        if (AINavManager.Inst.DebugCruisingVoidCombat) return;

        base.InteractRangeTrigger();

        if (encounterData != null && (hostility || guarded))
        {
            if (hostility || guarded)
            {
                // Interrupts the player's cruising; the coroutine started below resumes it after
                // one frame.
                if (!PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted)
                {
                    PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising();
                }
            }

            // Scripted encounters also cancel any started cruising outright.
            if (encounterData is ScriptedEncounterData)
            {
                if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
                {
                    PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising();
                }
            }

            if (!isInRange)
            {
                isInRange = true;

                // If the voyage was running it is paused; if it was already paused, manual
                // cruising is blocked instead when it was finished or counting down. The matching
                // flag tells the coroutine what to restore.
                if (!WorldMap.IsPauseOrCancelVoyage)
                {
                    PersistencePanel.Inst.worldmap.PauseVoyage();
                    pauseVoyage = true;
                }
                else
                {
                    if (AINavManager.Inst.FinishedCountdownManualCruising || AINavManager.Inst.AllowManualCruisingCountdown)
                    {
                        AINavManager.Inst.DisableAllowManualCruising();
                        pauseManualCruising = true;
                    }
                }

                StartCoroutine(AutoAllowCruisingAfterInInteractionRange());
            }
        }
    }

    /// <summary>
    /// Waits until the end of the frame, then undoes the interruption and whatever pause
    /// InteractRangeTrigger applied, and clears each flag so it is restored only once.
    /// </summary>
    IEnumerator AutoAllowCruisingAfterInInteractionRange()
    {
        yield return new WaitForEndOfFrame();

        PlayerManager.Inst.Airship.CruisingProcesser.ResumeCruisingAfterInterrupted();
        // Resuming can leave a cruise process running, so it is cancelled straight away.
        if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising();
        }

        if (pauseVoyage)
        {
            if (travelController == null)
            {
                travelController = SceneController.Inst.GetGameController<TravelController>();
            }

            PersistencePanel.Inst.worldmap.ResumeVoyage();

            pauseVoyage = false;
        }

        if (pauseManualCruising)
        {
            AINavManager.Inst.AllowManualCruising();

            pauseManualCruising = false;
        }
    }

    protected override void Start()
    {
        base.Start();
        // Every battle point starts in the Available state.
        ResetState();
    }

    public override void UpdatePlayerPosition(Vector3 playerShipPos)
    {
        if (isEditor) return;

        // Does nothing outside TRAVEL mode, so base position updates stop during battles and other
        // modes.
        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL) return;

        base.UpdatePlayerPosition(playerShipPos);
        if (!isPlayerEndangerArrowCreated)
        {
            if (encounterData != null)
            {
                if (hostility || guarded)
                {
                    // If the canvas does not exist yet, the flag stays false and the arrow is
                    // tried again on the next update.
                    if (ShipControllerCanvas.inst != null)
                    {
                        isPlayerEndangerArrowCreated = true;
                        ShipControllerCanvas.inst.CreatePlayerEndangerArrow(this);
                    }
                }
            }
        }
    }

    public override void ResetState()
    {
        currentBattleState = BattleStates.Available;
    }

    protected override void PositionUpdate(float distance)
    {
        // Hidden points neither move nor trigger.
        if (currentState == AbstractLocationPoint.LocationStates.HIDDEN) return;

        // Leaving the outer range clears isInRange, so a later re-entry pauses the voyage again.
        if (distance > INTERACT_OUTER_RANGE)
        {
            OutInteractRange();
        }

        if (hostility)
        {
            // distGap is how far the point has drifted from its origin, while distance is the
            // player's distance passed in.
            float distGap = Vector3.Distance(originScenePos, cacheTransform.position);
            if (distGap < pursueDistance)
            {
                // Random encounters pursue only when AbleToFight also holds; other hostile
                // encounters pursue whenever the player is within pursueRange and pursuit is not
                // limited.
                if (encounterData is RandomEncounterData)
                {
                    if (distance < pursueRange && !isPursueLimited && AbleToFight())
                        MovePursuitPlayerEncounter();
                    else
                    {
                        // Clears the limit once the fleet is back within INTERACT_INNER_RANGE of
                        // its origin, so pursuit can resume.
                        if (distGap < INTERACT_INNER_RANGE)
                            isPursueLimited = false;
                        MovePassiveStationaryPatrolEncounter();
                        isInPursuitPlayer = false;
                    }
                }
                else
                {
                    if (distance < pursueRange && !isPursueLimited)
                        MovePursuitPlayerEncounter();
                    else
                    {
                        if (distGap < INTERACT_INNER_RANGE)
                            isPursueLimited = false;
                        MovePassiveStationaryPatrolEncounter();
                        isInPursuitPlayer = false;
                    }
                }
            }
            else
            {
                // Too far from home: pursuit stays blocked and the patrol moves it back toward its
                // origin.
                isPursueLimited = true;
                MovePassiveStationaryPatrolEncounter();
            }

            // Half the inner range is the battle trigger distance. Example: an
            // INTERACT_INNER_RANGE of 400 starts battle at 200 units or closer.
            if (distance <= (INTERACT_INNER_RANGE / 2))
            {
                Interaction(EncounterTypes.BATTLE);
                return;
            }
        }
        else
        {
            // Non-hostile fleets travel unless stationary; only guarded ones can start a battle.
            if (!isStationary)
            {
                MovePassiveTravelingEncounter();
            }

            if (guarded && distance <= (INTERACT_INNER_RANGE / 2))
            {
                Interaction(EncounterTypes.BATTLE);
            }
        }
    }

    protected override void VisibleTrigger()
    {
        // can is false while LoadStreamAssets is running, so the ships are not touched until they
        // are fully set up.
        if (!can) return;

        foreach (Airship airship in renderingEncounterFleets)
        {
            if (airship != null && airship.gameObject != null)
            {
                airship.gameObject.SetActive(visible);
            }
        }

        // After toggling visibility it snaps every ship to the point's position and formation and
        // resets its speeds.
        SetEnableRenderingShip();
    }

    /// <summary>
    /// Destroys the spawned ships and clears both lists together, keeping ships and waypoints
    /// index-aligned.
    /// </summary>
    protected override void UnLoaderTrigger()
    {
        foreach (Airship airship in renderingEncounterFleets)
        {
            if (airship != null && airship.gameObject != null)
            {
                Destroy(airship.gameObject);
            }
        }
        renderingEncounterFleets.Clear();
        patrolWaypoints.Clear();
    }

    public override void SetVisibleRenderingEncounter(bool isVisible)
    {
        if (!can) return;

        foreach (Airship airship in renderingEncounterFleets)
        {
            if (airship != null && airship.gameObject != null)
            {
                // Evaluates to isVisible && visible: a ship is active only when the caller asks
                // for it and the point itself is visible.
                airship.gameObject.SetActive(isVisible ? isVisible == visible : isVisible);
            }
        }
    }

    /// <summary>
    /// Runs immediately or via Invoke from Interaction.
    /// </summary>
    void DoBattleInteaction()
    {
        // Aborts if the game is not in TRAVEL mode or a transition to another mode is already
        // queued. The state returns to Available unless the player is already at this point, so a
        // later trigger can try again.
        if (travelController.CurrentGameMode != AbstractGameModeController.GameMode.TRAVEL 
            || travelController.NextGameMode != AbstractGameModeController.GameMode.TRAVEL)
        {
            if (PlayerManager.Inst.Airship.Location.LocationPoint != this)
            {
                currentBattleState = BattleStates.Available;
            }
            return;
        }

        travelController.SetTransitionToGameMode(AbstractGameModeController.GameMode.BATTLE);
        travelController.TriggerTransitionOut();
        PersistencePanel.Inst.worldmap.PauseVoyage();

        // Records this point as the player's location, which the abort check above compares
        // against.
        PlayerManager.Inst.Airship.Location.LocationPoint = this;
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(null);

        // Saving is disabled from the start of the battle transition.
        PersistencePanel.Inst.InGameSideSettingsPanel.EnableSaveButton(false);
    }

    protected override IEnumerator LoadStreamAssets()
    {
        isAssetsLoading = true;

        // Keeps can false for the whole load so movement and visibility code skip the half-built
        // fleet.
        can = false;

        if (renderingEncounterFleets.Count != 0)
        {
            renderingEncounterFleets.Clear();
        }

        if (patrolWaypoints.Count != 0)
        {
            patrolWaypoints.Clear();
        }

        int count = FleetDataManager.Inst.GetShipsByID(encounterData.Fleetid).Count;

        Color? customFleetColor = FleetDataManager.Inst.GetFleetColorByID(encounterData.Fleetid);
        Color? customFleetColor2 = FleetDataManager.Inst.GetFleetColor2ByID(encounterData.Fleetid);
        int fleetEmblem = FleetDataManager.Inst.GetEmblemByID(encounterData.Fleetid);
        Color fleetEmblemColor = FleetDataManager.Inst.GetEmblemColorByID(encounterData.Fleetid);

        for (int i = 0; i < count; i++)
        {
            ShipData shipData = AirshipManager.Inst.GetShipDataByShipId(FleetDataManager.Inst.GetShipsByID(encounterData.Fleetid)[i]);

            // With a fleet colour override, the colours are set on a new ShipData built from the
            // manager's, not on the instance the manager returned.
            if (customFleetColor != null || customFleetColor2 != null)
            {
                shipData = new ShipData(shipData);

                if (customFleetColor != null)
                {
                    shipData.ShipColor1 = (Color)customFleetColor;
                }

                if (customFleetColor2 != null)
                {
                    shipData.ShipColor2 = (Color)customFleetColor2;
                }
            }

            Airship renderingShip = AirshipManager.Inst.InstantiateAirship(shipData
                                , fleetEmblemColor, IconSpriteManager.Inst.GetEmblemName(fleetEmblem));

            renderingShip.name = encounterData.Introducetext + "_" + i; // for debug
            renderingShip.ShipName = shipData.GetShipName(); // for debug
            renderingShip.transform.tag = "BlackFaction";
            // Ships spawn inactive; VisibleTrigger and SetVisibleRenderingEncounter activate them.
            renderingShip.gameObject.SetActive(false);
            renderingEncounterFleets.Add(renderingShip);

            // init default waypoint
            patrolWaypoints.Add(new CustomTransform[] { new CustomTransform() });

            if (i == 0)
                renderingEncounterFleets[i].navData.SetIsFlagShip(true);

            if (renderingShip.gameObject.GetComponent<MoveAbleObject>() == null)
            {
                renderingShip.gameObject.AddComponent<MoveAbleObject>();
            }

            // Looks up the fleet's ship ID list again by index i for this ship's ID.
            renderingShip.Init(shipData.FrameId, FleetDataManager.Inst.GetShipsByID(encounterData.Fleetid)[i]);
            renderingShip.SetColliderLayer(LayerMask.NameToLayer("BlackAirShip"));

            renderingShip.NavData.SetShipFaction(Faction.BlackFaction);
            renderingShip.NavData.SetIsPlayer(false);

            // Ship 0 was added on the first pass, so index 0 always exists here and every ship
            // points to it as flagship.
            renderingShip.StateController.SetFlagship(renderingEncounterFleets[0]);

            renderingShip.navData.SetIsFlagShip(i == 0);
        }

        if (encounterData.IsCruising)
        {
            if (encounterCruisingProcesser == null)
            {
                // The cruising processor is added once and reused on later loads.
                encounterCruisingProcesser = gameObject.AddComponent<AirshipCruisingProcesserBase>();
            }

            encounterCruisingProcesser.InitializeFleet(renderingEncounterFleets);
        }

        foreach (var airship in renderingEncounterFleets)
        {
            airship.StateController.SetupFleetShip(renderingEncounterFleets);
            // Waits until all ships exist, because each ship gets the full fleet list.
            airship.StateController.SetAirshipState(AirshipManager.Inst.directPatrolState);
        }

        isAssetsLoading = false;

        can = true;

        // All loading above happens in one frame; the single yield only ends the coroutine.
        yield return null;
    }

    /// <summary>
    /// Visible fleets patrol through waypoints; when hidden, only the cached transform moves around
    /// the same circle.
    /// </summary>
    protected virtual void MovePassiveStationaryPatrolEncounter()
    {
        // Distance to cover this frame. Example: a moveSpeed of 10 at 0.02 s per frame gives 0.2.
        float dis = moveSpeed * Time.deltaTime;

        if (visible && renderingEncounterFleets.Count > 0)
        {
            if (!can)
            {

                Debug.LogError(string.Format("encounter: {0} isAssetsLoaded is not loaded reject", encounterData.Encounterid).InColor(Color.red), gameObject);
                return;
            }

            for (int i = 0; i < patrolWaypoints.Count; i++)
            {
                if (i == 0)
                {
                    Vector3 position = Vector3.zero;
                    if (isStationary)
                    {
                        position = originScenePos;
                    }
                    else
                    {
                        // pass through check
                        if (Vector3.Distance(patrolWaypoints[0][0].position, renderingEncounterFleets[0].Position()) < 50)
                        {
                            // The angle advances only while the leader is within 50 units of its
                            // waypoint, so the target waits for it. Example: 0.2 * 10 / 1256.6 ≈
                            // 0.0016 per frame.
                            moveAngle += dis * 10 / (partolArea);
                        }

                        position = originScenePos + new Vector3(Mathf.Sin(moveAngle), 0, Mathf.Cos(moveAngle)) * (INTERACT_INNER_RANGE / 2);

                        if (Type == LocationType.RANDOM_ENCOUNTER)
                        {
                            var worldCoordPos = WorldOriginManager.GetWorldCoordsFromScenePos(position);
                            // check port close
                            if (travelController.portManager.IsNearestPortInRange(worldCoordPos, 2000))
                            {
                                var portPos = WorldOriginManager.GetScenePosFromWorldCoords(travelController.portManager.GetNearestPortByWorldCoords(worldCoordPos));
                                position = portPos + (position - portPos).normalized * 2000;
                            }
                        }
                    }
                    patrolWaypoints[0][0].position = position;
                }
                else
                {
                    // Followers take formation slots relative to the leader's current transform
                    // rather than the patrol circle.
                    Vector3 fleetFormationPos = GetFleetFormationPosition(renderingEncounterFleets[i], renderingEncounterFleets[0], i);

                    patrolWaypoints[i][0].position = renderingEncounterFleets[0].transform.position + fleetFormationPos;
                }

                if (renderingEncounterFleets[i] != null && renderingEncounterFleets[i].gameObject.activeInHierarchy)
                {
                    renderingEncounterFleets[i].StateController.ActionWaypoints = patrolWaypoints[i];
                }
            }

            if (encounterData.IsCruising)
            {
                // Stops any cruise that pursuit may have started.
                encounterCruisingProcesser.CancelCruising();
            }

            // The point follows the leader so that distance checks and world coordinates track the
            // visible fleet.
            worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(renderingEncounterFleets[0].Position());
            cacheTransform.SetPositionAndRotation(renderingEncounterFleets[0].Position(), Quaternion.identity);

        }
        else
        {

            // Hidden fleets advance by distance divided by the circle's circumference, without the
            // ×10 used for visible fleets.
            moveAngle += dis / (
                                (INTERACT_INNER_RANGE / 2) * Mathf.PI * 2
                                );

            Vector3 target = originScenePos + new Vector3(Mathf.Sin(moveAngle), 0, Mathf.Cos(moveAngle)) * (INTERACT_INNER_RANGE / 2);

            // MoveTowards caps the step at dis, so the transform never overshoots the target.
            cacheTransform.position = Vector3.MoveTowards(cacheTransform.position, target, dis);
            worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(cacheTransform.position);

        }
    }

    protected virtual void MovePassiveTravelingEncounter()
    {

        if (visible && renderingEncounterFleets.Count > 0)
        {
            if (!can)
                return;

            for (int i = 0; i < patrolWaypoints.Count; i++)
            {
                if (i == 0)
                {
                    // Stops the whole update if the leader has been destroyed.
                    if (renderingEncounterFleets[0] == null || renderingEncounterFleets[0].transform == null) return;

                    // A waypoint kept 1000 units ahead of the leader's own heading keeps it flying
                    // straight on.
                    patrolWaypoints[0][0].position = renderingEncounterFleets[0].Position() + renderingEncounterFleets[0].transform.forward * 1000f;
                    renderingEncounterFleets[0].StateController.ActionWaypoints = patrolWaypoints[0];

                    worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(renderingEncounterFleets[0].Position());
                    cacheTransform.SetPositionAndRotation(renderingEncounterFleets[0].Position(), Quaternion.identity);
                }
                else
                {
                    Vector3 fleetFormationPos = GetFleetFormationPosition(renderingEncounterFleets[i], renderingEncounterFleets[0], i);

                    patrolWaypoints[i][0].position = renderingEncounterFleets[0].transform.position + fleetFormationPos;
                    // Followers also copy the leader's rotation so the formation stays aligned.
                    patrolWaypoints[i][0].rotation = renderingEncounterFleets[0].transform.rotation;
                }

                if (renderingEncounterFleets[i] != null && renderingEncounterFleets[i].gameObject.activeInHierarchy)
                {
                    renderingEncounterFleets[i].StateController.ActionWaypoints = patrolWaypoints[i];
                }

            }

            worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(renderingEncounterFleets[0].Position());
            cacheTransform.SetPositionAndRotation(renderingEncounterFleets[0].Position(), Quaternion.identity);
        }
        else
        {
            // When hidden, the point moves along a direction taken from its origin, not its
            // current position, toward a spot beside the player.
            Vector3 dir = GetIdealTargetPointForPassiveEncounter(originScenePos
                , PlayerManager.Inst.Airship.GetPlayerShip().transform.position) - originScenePos;
            // Translate uses local space by default; the visible branches reset rotation to
            // identity, so the step matches world axes.
            cacheTransform.Translate(moveSpeed * Time.deltaTime * dir.normalized);
            worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(cacheTransform.position);
        }
    }

    protected void MovePursuitPlayerEncounter()
    {
        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();

        if (visible && renderingEncounterFleets.Count > 0)
        {
            if (!can)
                return;

            if (!isInPursuitPlayer)
            {
                isInPursuitPlayer = true;
            }

            for (int i = 0; i < patrolWaypoints.Count; i++)
            {
                Vector3 fleetFormationPos = GetFleetFormationPosition(renderingEncounterFleets[i], renderingEncounterFleets[0], i);
                if (i == 0)
                {
                    // The leader's waypoint is the player's current position, refreshed on each
                    // call.
                    patrolWaypoints[0][0].position = playerShip.Position();
                    renderingEncounterFleets[0].StateController.ActionWaypoints = patrolWaypoints[0];

                    worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(renderingEncounterFleets[0].Position());
                    cacheTransform.SetPositionAndRotation(renderingEncounterFleets[0].Position(), Quaternion.identity);
                }
                else
                {
                    patrolWaypoints[i][0].position = renderingEncounterFleets[0].transform.position + fleetFormationPos;
                }

                if (renderingEncounterFleets[i] != null && renderingEncounterFleets[i].gameObject.activeInHierarchy)
                {
                    renderingEncounterFleets[i].StateController.ActionWaypoints = patrolWaypoints[i];
                }

            }

            // Cruising fleets also enable and start their drive; patrol cancels it again.
            if (encounterData.IsCruising)
            {
                encounterCruisingProcesser.EnableAllowCruisingProcess(true);
                encounterCruisingProcesser.ProcessStartingDrive();
            }

            worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(renderingEncounterFleets[0].Position());
            cacheTransform.SetPositionAndRotation(renderingEncounterFleets[0].Position(), Quaternion.identity);
        }
        else
        {
            // The hidden fleet heads along the direction from its origin to the player, at the
            // fleet's moveSpeed.
            Vector3 dir = playerShip.Position() - originScenePos;
            cacheTransform.Translate(moveSpeed * Time.deltaTime * dir.normalized);
            worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(cacheTransform.position);
        }
    }

    protected void SetEnableRenderingShip()
    {
        if (!can)
            return;

        // Hostile fleets face the player, while passive ones face their chosen point beside the
        // player.
        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        for (int i = 0; i < renderingEncounterFleets.Count; i++)
        {
            Quaternion targetRot = Quaternion.identity;
            if (hostility)
            {
                targetRot = Quaternion.LookRotation((playerShip.transform.position) - cacheTransform.position);
            }
            else
            {
                targetRot = Quaternion.LookRotation(GetIdealTargetPointForPassiveEncounter(cacheTransform.position
                    , playerShip.transform.position) - cacheTransform.position);
            }

            Airship renderingFleet = renderingEncounterFleets[i];
            if (renderingFleet == null)
                continue;

            if (i == 0)
            {
                renderingFleet.transform.SetPositionAndRotation(cacheTransform.position, targetRot);
            }
            else
            {
                Vector3 fleetFormationPos = GetFleetFormationPosition(renderingEncounterFleets[i], renderingEncounterFleets[0], i);

                renderingFleet.transform.SetPositionAndRotation(cacheTransform.position + fleetFormationPos, targetRot);

            }
            // Example: a moveSpeed of 10 and a mass of 1000 give a forward speed of 10 * 1000 /
            // 1.23 ≈ 8130.
            renderingFleet.PerformanceSystem.SetForwardSpeed(moveSpeed * renderingFleet.ShipRigidbody.mass / 1.23f);
            float turnMultiplier = 5;
            // Turn speed is 30 times the inertia tensor's y component, divided by 1.23 and by
            // Rad2Deg.
            renderingFleet.PerformanceSystem.SetTurnSpeed(turnMultiplier * 6
                * renderingFleet.ShipRigidbody.inertiaTensor.y / 1.23f / Mathf.Rad2Deg);
            renderingFleet.PerformanceSystem.SetTotalMass(renderingFleet.ShipRigidbody.mass);

            renderingFleet.MovementSystem.SetToMaxSpeed();
        }
    }

    /// <summary>
    /// Gives a follower's offset from the flagship: half a unit backward plus one unit right for
    /// even indices or left for odd, all scaled by the follower's FleetFormationDistance. Example:
    /// a distance of 50 at index 1 gives 25 behind and 50 to the left. Returns zero if either ship
    /// is null.
    /// </summary>
    private Vector3 GetFleetFormationPosition(Airship airship, Airship flagShip, int posIndex)
    {
        if (flagShip == null || airship == null) return Vector3.zero;

        Transform flagShipTransform = flagShip.gameObject.transform;
        return ((-flagShipTransform.forward / 2) + (posIndex % 2 == 0 ? flagShipTransform.right : -flagShipTransform.right))
            * airship.StateController.FleetFormationDistance;
    }

    /// <summary>
    /// Rotates the unit direction from fromVector to toVector by ±90 degrees and puts a point that
    /// far from toVector. Example: the player due north with +90 gives a point 750 to 1000 units
    /// east of the player.
    /// </summary>
    private Vector3 GetIdealTargetPointForPassiveEncounter(Vector3 fromVector, Vector3 toVector)
    {
        Vector3 dir = Vector3.Normalize(toVector - fromVector);
        Vector3 randomOffset = randomRotationOffset * dir;
        var finalPos = toVector + (randomOffset * randomDistanceOffset);

        return finalPos;
    }

    /// <summary>
    /// A volley takes Shotpervolley × Cooldownbetweenshot plus Cooldownbetweenvolley, and
    /// projectileCount is the projectiles fired per volley over that period. Example: 2 shots, 0.5
    /// between shots and 1 between volleys give a period of 2; with 2 projectiles per shot that is
    /// 4 / 2 = 2.
    /// </summary>
    float CalculateWeaponPotency(WeaponPartData data)
    {
        var cycleTime = (data.Shotpervolley * data.Cooldownbetweenshot);
        var rateOfFire = data.Cooldownbetweenvolley + cycleTime;
        var projectileCount = (data.Projectilepershot * data.Shotpervolley) / rateOfFire;

        var potency = 0f;

        if (ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId) > 0)
        {
            // Example: a blast radius of 2 gives an area of about 12.57, so sqrt(6.28) / 2 ≈ 1.25;
            // with damage 10 the area of effect is about 12.5.
            var blastArea = Mathf.PI * ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId) * ProjectilesDataManager.Inst.GetBlastRadiusByID(data.ProjectileId);
            var areaOfEffect = ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) * (Mathf.Sqrt(blastArea / 2) / 2);
            // Averages the falloff factor with 1; a factor of 0 gives 0.5, so the example reaches
            // (10 + 6.27) × 2 ≈ 32.5.
            var falloffLeverage = Mathf.Lerp(1, ProjectilesDataManager.Inst.GetFalloffFactorByID(data.ProjectileId), 0.5f);
            potency = (ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) + (areaOfEffect * falloffLeverage)) * projectileCount;
        }
        else
        {
            // Without a blast radius, potency is damage times projectileCount: 10 × 2 = 20 in the
            // example.
            potency = ProjectilesDataManager.Inst.GetDamageByID(data.ProjectileId) * projectileCount;
        }

        return potency;
    }

    protected void OutInteractRange()
    {
        // Clearing isInRange lets InteractRangeTrigger pause the voyage again when the player next
        // enters range.
        if (isInRange)
        {
            isInRange = false;
        }
    }
}
