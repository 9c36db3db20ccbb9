/*
 * Runs the travel game mode: each frame it moves with the player ship, refreshes encounters,
 * streams the port and battle scenes in or out, picks the travel music and watches the world
 * boundary. Start adds a trigger volume on this object, and OnTriggerEnter and OnTriggerExit use
 * it to fill locationsInArea and keep the port and battle counters that UpdateStreamingScene
 * reads. TransitionTransitionIn restores ship, map and encounter state according to the mode being
 * left, and updates currentGameMode only near its end. TransitionTransitionOut locks input and
 * waits until the next mode's controller exists before switching scene. Boundary changes run
 * dialog coroutines, held one at a time in voidZoneSequenceCr, that steer the ship back.
 */
using Narrative;
using QuestSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TravelController : AbstractGameModeController
{
    /// <summary>
    /// A hostile encounter closer than this distance counts toward the hostile track in
    /// CheckAndPlayTravelBGM.
    /// </summary>
    private const float HOSTILE_BGM_INNER_RADIANT = 2500f;
    /// <summary>
    /// 2600 units, 100 beyond the inner radius; it is only tested for encounters already inside the
    /// inner radius.
    /// </summary>
    private const float HOSTILE_BGM_OUTER_RADIANT = HOSTILE_BGM_INNER_RADIANT + 100f;

    /// <summary>
    /// Used as the sweep capsule's height in Start, which sets the radius to 10000 + 200 = 10200.
    /// </summary>
    private const float observationRange = 10000;

    /// <summary>
    /// Both timestamps start 30 seconds in the past, so the first priming or activation line passes
    /// the more-than-30-seconds check in ShowCruisingPrimingDrive and ShowCruisingDriveActivated.
    /// </summary>
    private DateTime lastDrivePrimingSpeakTimestamp = DateTime.Now.AddSeconds(-30);
    private DateTime lastDriveActivateSpeakTimestamp = DateTime.Now.AddSeconds(-30);

    [Header("--TravelController--")]
    public float playerSwipeRange;
    public LayerMask mask;

    /// <summary>
    /// GetLocationById searches this manager's scripted and random encounter dictionaries after the
    /// ports.
    /// </summary>
    public EncounterManager encounterManager;
    public PortManager portManager;

    /// <summary>
    /// Receives locationsInArea every frame from UpdateController, except during the travel intro.
    /// </summary>
    [SerializeField]
    [Header("GUI")]
    private TravelLocationHeaderPanel travelLocationHeaderPanel;

    public ExteriorTravelInfoPanel ExteriorTravelInfoPanel
    {
        get { return exteriorTravelInfoPanel; }
    }

    public TravelLocationHeaderPanel TravelLocationHeaderPanel
    {
        get { return travelLocationHeaderPanel; }
    }

    public ParentNotifyableUI PlayerPanelNotification => playerPanelNotification;

    [SerializeField]
    private GameObject locationPointsContainer;
    [SerializeField]
    private ParentNotifyableUI playerPanelNotification;
    [SerializeField]
    private UiTransitionComponent contextSensitiveNavigationMap;
    [SerializeField]
    private ExteriorTravelInfoPanel exteriorTravelInfoPanel;
    [SerializeField]
    private TravelFleetPanel travelFleetPanel;

    [Header("Range indicator")]
    [SerializeField]
    public TravelRangeIndicator travelRangeIndicatorPrefab;

    public override string ControllerName
    {
        get
        {
            return GameMode.TRAVEL.ToString();
        }
    }

    public GameObject LocationPointsContainer { get { return locationPointsContainer; } }

    /// <summary>
    /// Trigger volume built once in Start; it moves with the ship because UpdateController moves
    /// this object.
    /// </summary>
    private CapsuleCollider playerSweepArea;
    /// <summary>
    /// Keyed by collider so a trigger exit finds its entry directly and TriggerLocationPointExit
    /// can remove one by LocationCollider; streaming island points are never added.
    /// </summary>
    private Dictionary<Collider, AbstractLocationPoint> locationsInArea;

    /// <summary>
    /// Number of ports and encounters now inside the sweep; UpdateStreamingScene keeps the matching
    /// streaming scene loaded while a count is above zero.
    /// </summary>
    private int currentPortCount = 0;
    private int currentBattleCount = 0;
    private bool isInitialized = false;
    /// <summary>
    /// Set by SetTravelIntro and cleared by WarpToSilberblum; while set, header and encounter
    /// updates are skipped, global input is not re-enabled on transition in, and no autosave runs.
    /// </summary>
    private bool isTravelIntro = false;
    /// <summary>
    /// True once TransitionTransitionIn has restored state and false again at the end of
    /// TransitionTransitionOut; boundary checks run only while it is true.
    /// </summary>
    private bool isTransitionedIn = false;
    public int CurrentPortCount { get => currentPortCount; set => currentPortCount = value; }
    public int CurrentBattleCount { get => currentBattleCount; set => currentBattleCount = value; }
    public bool IsInitialized { get => isInitialized; set => isInitialized = value; }
    /// <summary>
    /// Starts at Maximum, so a first reading of InArea or Warning triggers no boundary sequence;
    /// returning from battle resets it to InArea.
    /// </summary>
    private StreamingIslandLocationPoint.PlayerBoundaryStates currentPlayerBoundaryState = StreamingIslandLocationPoint.PlayerBoundaryStates.Maximum;
    /// <summary>
    /// Holds at most one running boundary coroutine; each new one stops the previous, and each
    /// coroutine clears the field when it finishes.
    /// </summary>
    private Coroutine voidZoneSequenceCr;

    public StreamingIslandLocationPoint.PlayerBoundaryStates CurrentPlayerBoundaryState { get => currentPlayerBoundaryState; set => currentPlayerBoundaryState = value; }

    /// <summary>
    /// Set by OnApplicationQuit so OnDestroy skips DeInitWorldmapAndMinimap during shutdown.
    /// </summary>
    private bool isQuittingApplication = false;
    public TravelFleetPanel TravelFleetPanel
    {
        get { return travelFleetPanel; }
    }
    protected override void Start()
    {
        base.Start();
        // The collider and body are added only once, even if Start runs on an object that already
        // built them.
        if (playerSweepArea == null)
        {
            playerSweepArea = gameObject.AddComponent<CapsuleCollider>();
            playerSweepArea.height = observationRange;
            // Radius 10200 is more than half the height 10000, so Unity treats the capsule as a
            // sphere of radius 10200 around the ship.
            playerSweepArea.radius = playerSweepArea.height + 200f;
            playerSweepArea.isTrigger = true;
            // Unity sends trigger messages only when a Rigidbody is involved; a kinematic,
            // gravity-free body lets the sweep report overlaps without being pushed by physics.
            Rigidbody playerSweepBody = gameObject.AddComponent<Rigidbody>();
            playerSweepBody.useGravity = false;
            playerSweepBody.isKinematic = true;
            playerSweepBody.interpolation = RigidbodyInterpolation.Interpolate;
        }
        // Created here, so the trigger handlers and UpdateController depend on Start having run.
        locationsInArea = new Dictionary<Collider, AbstractLocationPoint>();
        portManager.InitPortLocation();
        PersistencePanel.Inst.InitWorldmapAndMinimap();

        isInitialized = true;
    }

    public override void UpdateController()
    {
        base.UpdateController();

        // move travel controller along with player
        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        // Recentres the sweep volume on the ship every frame, so the set of location points in
        // range follows the player.
        this.transform.position = playerShip.Position();

        WorldOriginManager.Inst.UpdateWorldOrigin();

        // During the travel intro no header update or encounter processing happens, so no new
        // encounters appear while the scripted intro plays.
        if (!isTravelIntro) 
        {
            travelLocationHeaderPanel.UpdateLocationInArea(locationsInArea);
            encounterManager.UpdateEncounter();
        }
        // Streaming and music updates run before the game-mode check, so they keep working while a
        // transition is still in progress.
        UpdateStreamingScene();

        UpdateTravelBGM();

        // Everything below runs only while travel is the active mode.
        if (AbstractGameModeController.currentGameMode != GameMode.TRAVEL)
            return;
        if (isTransitionedIn)
        {
            UpdatePlayerTravelBoundary();
        }

        // The navigation map prompt is withdrawn whenever a popup is open, a destination is set,
        // the player steers manually or a mode change is pending.
        if (PersistencePanel.Inst.GetFirstPopup() != null
            || playerShip.StateController.GetDestinationPos() != null
            || playerShip.StateController.GetManualDirection() != Vector3.zero
            || nextGamemode != GameMode.TRAVEL)
        {
            if (PersistencePanel.Inst.ContextSensitivePanel.CurrentContextType == ContextSensitivePanel.ContextTypes.NavigationMap)
                PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.NavigationMap);
            return;
        }

        // With the ship idle and no other context prompt shown, offer the navigation map and
        // register PlayOpenNavigationGuide to show or hide its guide.
        if (PersistencePanel.Inst.ContextSensitivePanel.CurrentContextType == ContextSensitivePanel.ContextTypes.None)
        {
            PersistencePanel.Inst.ContextSensitivePanel.TriggerContextSensitiveEvent(ContextSensitivePanel.ContextTypes.NavigationMap);
            PersistencePanel.Inst.ContextSensitivePanel.SetContextSensitiveCallback(PlayOpenNavigationGuide);
        }
    }

    protected override IEnumerator TransitionTransitionOut()
    {
        // Only the controller in the active scene transitions; a travel scene loaded additively
        // does nothing here.
        if (this.gameObject.scene != SceneManager.GetActiveScene())
            yield break;

        // Time scale, settings button, input, free camera, ship indicator, popups, scene UI, music
        // and lens flares are all switched off before the scene changes.
        LocalTimeManager.SetTimeScaleForTravelAndPortTransitionOut();
        PersistencePanel.Inst.SetInteractableSettingButton(false);
        InputSystemManager.Inst.SetGlobalInputControl(false);
        PlayerManager.Inst.Input.SetShipControlEnable(false);
        AAFreeCamera.SetAllowFreeCamMode(false);
        PlayerManager.Inst.Airship.LocationIndicator.ShowIndicator(false);
        PersistencePanel.Inst.CloseAllPopups();
        SceneCanvasPlayTransitionOut();
        StopBGM();
        TimeOfDay.Inst.SetLightHouseLenFlares(false);
        exteriorTravelInfoPanel.CancelCurrentSetup();

        // Going to port: play the ship's exit animation, then poll once a second until the port
        // controller is loaded, and only then clear the hostile random encounters.
        if (nextGamemode == GameMode.PORT)
        {
            SceneController.Inst.ShowLoadingIndicator(null);
            yield return PlayerManager.Inst.Airship.PlayerAnimation.TravelTransitionOut(false);
            while (SceneController.Inst.GetGameController<PortController>() == null)
                yield return new WaitForSeconds(1f);
            encounterManager.ClearHostileRandomEncounter();
        }
        else if (nextGamemode == GameMode.BATTLE)
        {
            // Going to battle: wait half a second, then poll once a second until the battle
            // controller exists.
            yield return new WaitForSeconds(0.5f);
            while (SceneController.Inst.GetGameController<BattleController>() == null)
                yield return new WaitForSeconds(1f);

            // Hides every scripted encounter with a fleet, except the one the player is engaging,
            // so it is not drawn during battle; TransitionTransitionIn shows them again.
            foreach (KeyValuePair<int, EncounterLocationPoint> locationPoint in encounterManager.ScriptedEncounterLocations)
            {
                if (locationPoint.Value.EncounterData.Fleetid != -1 && PlayerManager.Inst.Airship.Location.LocationPoint != locationPoint.Value)
                    locationPoint.Value.SetVisibleRenderingEncounter(false);
            }

            foreach (KeyValuePair<int, EncounterLocationPoint> locationPoint in encounterManager.RandomEncounterLocations)
            {
                if (locationPoint.Value.EncounterData.Fleetid != -1 && PlayerManager.Inst.Airship.Location.LocationPoint != locationPoint.Value)
                    locationPoint.Value.SetVisibleRenderingEncounter(false);
            }

            AkSoundEngine.PostEvent("Play_Transit_Enter_Battle", CameraManager.Inst.MainCamera.gameObject);
        }

        // The scene switch comes last, after the waits above, so the next controller already
        // exists when the scene changes.
        SetEnableSceneObjects(false);
        sceneController.TransistionAndSwitchScene(nextGamemode.ToString());
        isTransitionedIn = false;
    }

    /// <summary>
    /// Ends the travel intro: under a loading screen and a two-second pause it places the ship at
    /// the port with location ID 100000, makes that port the destination, records the ship's
    /// location as warehouse slot 0, and transitions to port mode.
    /// </summary>
    public IEnumerator WarpToSilberblum()
    {
        SceneController.Inst.ShowLoadingScreen(null);
        StopBGM();
        yield return new WaitForSeconds(2);
        PortLocationPoint silberblumPort = portManager.GetPortByLocationID(100000);
        PlayerManager.Inst.Airship.GoToLocation(silberblumPort);
        PlayerManager.Inst.Airship.Location.LocationPoint = silberblumPort;
        PlayerManager.Inst.Profile.DestinationLocationId = silberblumPort.LocationId;
        // The ship's stored location becomes a warehouse entry with index 0, and SetDataChanged
        // marks the airship data as modified.
        PlayerManager.Inst.Airship.CurrentShipDetailData().Location = new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, 0);
        PlayerManager.Inst.Airship.SetDataChanged();
        
        SetTransitionToGameMode(GameMode.PORT);
        TriggerTransitionOut();
        SceneController.Inst.RemoveLoadingScreen();
        // Clearing the intro flag here restores the normal header, encounter and autosave
        // behaviour for later visits.
        isTravelIntro = false;
    }

    protected override IEnumerator TransitionTransitionIn()
    {
        if (this.gameObject.scene != SceneManager.GetActiveScene())
            yield break;
        
        // Both maps and the speed panel switch to travel display before locations and quest
        // markers are processed into them.
        PersistencePanel.Inst.worldmap.SwitchDisplayMode(BaseMap.EMode.Travel);
        PersistencePanel.Inst.minimap.SwitchDisplayMode(BaseMap.EMode.Travel);
        PersistencePanel.Inst.SpeedControlPanel.SwitchGameMode(GameMode.TRAVEL);
        RefreshOfficerNotification();
        // Must run while Airship.Location.LocationPoint still holds the point the ship came from;
        // it is cleared further down.
        ProcessLocationInWorldMap();
        ProcessQuestGuideInWorldMap();
        PersistencePanel.Inst.worldmap.ProcessAllItemMarkers();
        // currentGameMode still holds the mode being left; it becomes TRAVEL only near the end of
        // this coroutine.
        if (AbstractGameModeController.currentGameMode == GameMode.MAINMENU)
        {
            RefreshEncounterLocation();
            WorldMap.FetchVoyageData();
        }
        AkSoundEngine.SetState(SoundManager.MAIN_AUDIO_STATE, SoundManager.MainAudioState.Travel);
        AkSoundEngine.PostEvent("Play_Amb_Travel_Cruise", CameraManager.Inst.MainCamera.gameObject);
        SetEnableSceneObjects(true);
        TimeOfDay.Inst.SetLightHouseLenFlares(true);
        
        // Quick interaction stays off until three real-time seconds after the transition finishes.
        travelLocationHeaderPanel.allowQuickInteraction = false;

        if (currentGameMode == GameMode.PORT)
        {
            yield return PlayerManager.Inst.Airship.PlayerAnimation.TravelTransitionIn();
        }

        else if (currentGameMode == GameMode.BATTLE)
        {
            // StartCoroutine runs DisplayEndConversation up to its first yield at once, so it
            // reads the ship's location point before that point is cleared below.
            if (PlayerManager.Inst.Airship.Location.LocationPoint != null && PlayerManager.Inst.Airship.Location.LocationPoint is EncounterLocationPoint)
            {
                StartCoroutine(this.DisplayEndConversation());
            }

            // Re-shows encounters hidden on the way into battle, but only those whose spawn time
            // has come and not the one just fought.
            foreach (KeyValuePair<int, EncounterLocationPoint> locationPoint in encounterManager.ScriptedEncounterLocations)
            {
                if (PlayerManager.Inst.Airship.Location.LocationPoint != locationPoint.Value && encounterManager.IsTimeToSpawn(locationPoint.Value.EncounterData.TimeSpawn))
                    locationPoint.Value.SetVisibleRenderingEncounter(true);
            }

            foreach (KeyValuePair<int, EncounterLocationPoint> locationPoint in encounterManager.RandomEncounterLocations)
            {
                if (PlayerManager.Inst.Airship.Location.LocationPoint != locationPoint.Value && encounterManager.IsTimeToSpawn(locationPoint.Value.EncounterData.TimeSpawn))
                    locationPoint.Value.SetVisibleRenderingEncounter(true);
            }
            // The ship comes back from battle inside the play area, so the boundary state starts
            // as InArea and no sequence fires on the next check.
            currentPlayerBoundaryState = StreamingIslandLocationPoint.PlayerBoundaryStates.InArea;
        }
        else if (currentGameMode == GameMode.MAINMENU)
        {
            // LastLocation of -1 means no saved location point. If the ID matches no known point,
            // a random encounter is recreated from it and placed at a random spot around the
            // player within its interact range; otherwise the known point is moved to the saved
            // coordinates.
            if (PlayerManager.Inst.GameSession.LastLocation != -1)
            {
                PlayerManager.Inst.Airship.Location.LocationPoint = GetLocationById(PlayerManager.Inst.GameSession.LastLocation);
                if (PlayerManager.Inst.Airship.Location.LocationPoint == null)
                {
                    EncounterLocationPoint erl = encounterManager.CreateRandomEncounterLocationByID(PlayerManager.Inst.GameSession.LastLocation);
                    erl.SetWorldCoordOriginPosition(encounterManager.GetWorldCoordRandomAroundPlayer(erl.InteractRange));
                    PlayerManager.Inst.Airship.Location.LocationPoint = erl;
                }
                else
                {
                    PlayerManager.Inst.Airship.Location.LocationPoint.SetWorldCoordOriginPosition(PlayerManager.Inst.Profile.LastCoords);
                }
            }

            // A saved encounter destination is moved back to the saved destination coordinates;
            // ports keep their own position.
            if (PlayerManager.Inst.Profile.DestinationLocationId != -1)
            {
                AbstractLocationPoint destination = GetLocationById(PlayerManager.Inst.Profile.DestinationLocationId);
                if (destination != null && destination is EncounterLocationPoint)
                {
                    destination.SetWorldCoordOriginPosition(PlayerManager.Inst.Profile.DestinationCoords.Value);
                }
            }

            // Resumes a saved voyage: the ship is sent to the destination, turned toward the
            // destination's scene position, set to full speed and put in the cruise state.
            if (PlayerManager.Inst.Profile.DestinationCoords != null)
            {
                WorldCoords destinationCoords = PlayerManager.Inst.Profile.DestinationCoords.Value;
                PlayerManager.Inst.Airship.Location.GotoDestinationPoint(destinationCoords);

                Quaternion lookAtPortRotation = Quaternion.LookRotation(WorldOriginManager.GetScenePosFromWorldCoords(destinationCoords), Vector3.up);

                PlayerManager.Inst.Airship.GetPlayerShip().MovementSystem.SetRotation(lookAtPortRotation);
                PlayerManager.Inst.Airship.GetPlayerShip().MovementSystem.SetToMaxSpeed();
                PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetAirshipState(AirshipManager.Inst.cruiseState);
            }
        }

        CheckAndPlayTravelBGM();

        playerPanelNotification.TriggerNotifyChild();
        SceneCanvasPlayTransitionIn();
        LocalTimeManager.SetTimeEnable(true);
        PersistencePanel.Inst.SetInteractableSettingButton(true);

        // During the intro the scripted sequence keeps global input off.
        if (!isTravelIntro)
            InputSystemManager.Inst.SetGlobalInputControl(true);

        AAFreeCamera.SetAllowFreeCamMode(true);
        PlayerManager.Inst.Input.SetShipControlEnable(true);
        PlayerManager.Inst.Airship.LocationIndicator.ShowIndicator(true);
        // The ship is no longer at any location point once travel has resumed; everything above
        // that needed the previous point has already read it.
        PlayerManager.Inst.Airship.Location.LocationPoint = null;

        // When the voyage was paused for harvesting, it is resumed only if it was paused or
        // cancelled, manual cruising countdown is off, autopilot is on and a destination is still
        // set; the harvesting pause flag is cleared in every case.
        if (WorldMap.IsPauseOnHarvesting)
        {
            if (WorldMap.IsPauseOrCancelVoyage)
            {
                if (!AINavManager.Inst.AllowManualCruisingCountdown && ShipControllerCanvas.inst.IsAutoPilotMode)
                {
                    if (PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetDestinationPos().HasValue || PlayerManager.Inst.Profile.DestinationCoords.HasValue)
                    {
                        PersistencePanel.Inst.worldmap.ResumeVoyage();
                    }

                    exteriorTravelInfoPanel.EnableExteriorTravelInfo(true);
                }
            }
            PersistencePanel.Inst.worldmap.SetPauseVoyageOnHarvesting(false);
        }
        else
        {
            // Without a manual cruising countdown the voyage continues directly; with one, a
            // pending destination is shown paused in the exterior travel panel.
            if (!AINavManager.Inst.AllowManualCruisingCountdown)
            {
                PlayerManager.Inst.Airship.Location.ContinueShipVoyage();
            }
            else if (PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetDestinationPos().HasValue || PlayerManager.Inst.Profile.DestinationCoords.HasValue)
            {
                // A destination ID above -1 is shown as that location; if the ID matches no point,
                // the saved coordinates are shown instead, or nothing if there are none.
                if (PlayerManager.Inst.Profile.DestinationLocationId > -1)
                {
                    AbstractLocationPoint abstractLocationPoint = GetLocationById(PlayerManager.Inst.Profile.DestinationLocationId);
                    if (abstractLocationPoint != null)
                    {
                        exteriorTravelInfoPanel.SetupPointOfInterest(abstractLocationPoint);
                        exteriorTravelInfoPanel.PauseVoyage();
                        exteriorTravelInfoPanel.EnableExteriorTravelInfo(true);
                    }
                    else if (PlayerManager.Inst.Profile.DestinationCoords.HasValue)
                    {
                        exteriorTravelInfoPanel.SetupCustomWorldCoords(PlayerManager.Inst.Profile.DestinationCoords.Value);
                        exteriorTravelInfoPanel.PauseVoyage();
                        exteriorTravelInfoPanel.EnableExteriorTravelInfo(true);
                    }
                }
                else if (PlayerManager.Inst.Profile.DestinationCoords.HasValue)
                {
                    exteriorTravelInfoPanel.SetupCustomWorldCoords(PlayerManager.Inst.Profile.DestinationCoords.Value);
                    exteriorTravelInfoPanel.PauseVoyage();
                    exteriorTravelInfoPanel.EnableExteriorTravelInfo(true);
                }
            }
        }

        PlayerManager.Inst.Airship.FleetResource.FetchAllFleetResources();

        // The previous mode is kept before currentGameMode is overwritten, so the autosave
        // decision can still see it.
        var lastGameMode = currentGameMode;
        currentGameMode = GameMode.TRAVEL;
        switch (lastGameMode)
        {
            case GameMode.TITLESCREEN:
            case GameMode.MAINMENU:
                break;
            default:
                // Autosave runs when returning from port or battle, but not after loading from the
                // title screen or main menu, nor during the intro.
                if (!isTravelIntro)
                    PlayerManager.Inst.TriggerAutoSave();
                break;
        }
        isTransitionedIn = true;
        // Real-time wait, so a paused or scaled game clock does not delay re-enabling quick
        // interaction.
        yield return new WaitForSecondsRealtime(3);
        travelLocationHeaderPanel.allowQuickInteraction = true;
    }

    /// <summary>
    /// Skipped entirely, including the base transition, while a dramatic narrative is playing.
    /// </summary>
    public override void SceneCanvasPlayTransitionIn()
    {
        if (NarrativeManager.Inst.IsPlayDramatic)
            return;

        base.SceneCanvasPlayTransitionIn();
        travelFleetPanel.Init();
        travelLocationHeaderPanel.PlayTransitionIn();
        PersistencePanel.Inst.MessagePanel.PlayTransitionIn();
        PersistencePanel.Inst.OfficerTabsPanel.PlayTransitionIn();
        PersistencePanel.Inst.minimap.MainUiTransition.PlayTransitionIn(null, false);
    }

    /// <summary>
    /// Officer tabs are hidden only when heading to port; message panel, minimap and fleet panel
    /// are hidden for any next mode.
    /// </summary>
    public override void SceneCanvasPlayTransitionOut()
    {
        base.SceneCanvasPlayTransitionOut();
        travelLocationHeaderPanel.PlayAllTransitionOut();
        travelFleetPanel.DeInit();
        if (AAFreeCamera.travelCamera != null)
            AAFreeCamera.travelCamera.CheckAndStopCurrentBinocularLookAtCoroutine();
        PersistencePanel.Inst.MessagePanel.PlayTransitionOut();
        // Only a port transition hides the officer tabs, so they stay visible into battle.
        if (nextGamemode == GameMode.PORT)
            PersistencePanel.Inst.OfficerTabsPanel.PlayTransitionOut();
        PersistencePanel.Inst.minimap.MainUiTransition.PlayTransitionOut(null, false);
    }

    /// <summary>
    /// Picks the closing conversation for the encounter the ship just left, by battle result for
    /// battle points and the end conversation otherwise, and stops local time until the
    /// conversation is done.
    /// </summary>
    private IEnumerator DisplayEndConversation()
    {
        // The caller checks that the location point is an EncounterLocationPoint, so this cast is
        // not null there.
        EncounterLocationPoint endLP = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;
        string endConvidWin;
        if (endLP is BattleLocationPoint battleLP)
        {
            switch (battleLP.BattleState)
            {
                // Victory shares the default branch, so any state not listed below also plays the
                // end conversation.
                case BattleLocationPoint.BattleStates.Victory:
                default:
                    endConvidWin = endLP.EncounterData.EndConversations;
                    if (!string.IsNullOrEmpty(endConvidWin))
                    {
                        // The dialog situation is chosen by the encounter data's type; data that
                        // is neither scripted nor random shows nothing.
                        if (endLP.EncounterData is ScriptedEncounterData)
                            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.ScriptedEncounterEnd, endConvidWin);
                        if (endLP.EncounterData is RandomEncounterData)
                            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.RandomEncounterEnd, endConvidWin);
                    }
                    break;
                case BattleLocationPoint.BattleStates.Retreat:
                    // A retreat puts the battle point back to Available before the retreat
                    // conversation is shown.
                    battleLP.BattleState = BattleLocationPoint.BattleStates.Available;
                    endConvidWin = endLP.EncounterData.RetreatConversations;
                    if (!string.IsNullOrEmpty(endConvidWin))
                    {
                        if (endLP.EncounterData is ScriptedEncounterData)
                            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.ScriptedEncounterRetreated, endConvidWin);
                        if (endLP.EncounterData is RandomEncounterData)
                            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.RandomEncounterRetreated, endConvidWin);
                    }
                    break;
                case BattleLocationPoint.BattleStates.Surrender:
                    endConvidWin = endLP.EncounterData.DefeatedSurrenderConversations;
                    if (!string.IsNullOrEmpty(endConvidWin))
                    {
                        if (endLP.EncounterData is ScriptedEncounterData)
                            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.ScriptedEncounterDefeatSurrender, endConvidWin);
                        if (endLP.EncounterData is RandomEncounterData)
                            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.RandomEncounterDefeatSurrender, endConvidWin);
                    }
                    break;
                case BattleLocationPoint.BattleStates.VictoryAsSurrender:
                    endConvidWin = endLP.EncounterData.VictorySurrenderConversations;
                    if (!string.IsNullOrEmpty(endConvidWin))
                    {
                        if (endLP.EncounterData is ScriptedEncounterData)
                            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.ScriptedEncounterVictorySurrender, endConvidWin);
                        if (endLP.EncounterData is RandomEncounterData)
                            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.RandomEncounterVictorySurrender, endConvidWin);
                    }
                    break;
            }
        }
        else
        {
            endConvidWin = endLP.EncounterData.EndConversations;
            if (!string.IsNullOrEmpty(endConvidWin))
            {
                if (endLP.EncounterData is ScriptedEncounterData)
                    NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.ScriptedEncounterEnd, endConvidWin);
                if (endLP.EncounterData is RandomEncounterData)
                    NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.RandomEncounterEnd, endConvidWin);
            }
        }
        // Time is stopped only when a conversation ID was found, and the intro warp to port starts
        // only after that conversation finishes.
        if (!string.IsNullOrEmpty(endConvidWin))
        {
            LocalTimeManager.SetTimeEnable(false);
            yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());

            if (isTravelIntro)
                StartCoroutine(WarpToSilberblum());

        }
        // Local time is turned back on in every case, including when no conversation was found.
        LocalTimeManager.SetTimeEnable(true);
    }

    /// <summary>
    /// Before the scene changes, pending header actions are cleared and the player ship and every
    /// escort that still exists are set to idle.
    /// </summary>
    public override void BeforeSceneTransition()
    {
        travelLocationHeaderPanel.ForceClearActionGroup();
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetAirshipState(AirshipManager.Inst.idleState);
        foreach (AirshipPointer ship in PlayerManager.Inst.Airship.GetEscortShipsPointer())
        {
            Airship air = ship.GetShip();
            if (air != null)
                air.StateController.SetAirshipState(AirshipManager.Inst.idleState);
        }
    }

    /// <summary>
    /// After the scene changes, the transition-in starts, the player ship cruises, and escorts that
    /// exist take the escort cruise state.
    /// </summary>
    public override void AfterSceneTransition()
    {
        TriggerTransitionIn();
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetAirshipState(AirshipManager.Inst.cruiseState);
        foreach (AirshipPointer ship in PlayerManager.Inst.Airship.GetEscortShipsPointer())
        {
            if (ship.GetShip() != null)
                ship.GetShip().StateController.SetAirshipState(AirshipManager.Inst.escortCruiseState);
        }
    }

    /// <summary>
    /// Linear search of ports, then scripted encounters, then random encounters; the first matching
    /// LocationId wins, so a port shadows an encounter with the same ID. Returns null when nothing
    /// matches.
    /// </summary>
    public AbstractLocationPoint GetLocationById(int locationId)
    {
        foreach (var keypair in portManager.PortLocationPoints)
        {
            if (keypair.Value.LocationId == locationId)
            {
                return keypair.Value;
            }
        }

        foreach (var keypair in encounterManager.ScriptedEncounterLocations)
        {
            if (keypair.Value.LocationId == locationId)
            {
                return keypair.Value;
            }
        }

        foreach (var keypair in encounterManager.RandomEncounterLocations)
        {
            if (keypair.Value.LocationId == locationId)
            {
                return keypair.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Called once per game minute of local time.
    /// </summary>
    public override void TriggerTimeMinute(int minute)
    {
        // Fuel consumption
        if (PlayerManager.Inst.Airship.CruisingProcesser.AllowFuelConsumption)
            PlayerManager.Inst.Airship.CruisingProcesser.ProcessAirshipCruisingFuelConsumption(false);

        // Generate random encounter every 3 minutes
        if ((minute % 3) == 0)
            encounterManager.ProcessRandomEncounterBeat(this.transform.position, locationsInArea);

        // Checked every minute, independent of the three-minute encounter beat.
        PlayerManager.Inst.Airship.UpdateShipTransferArrived();
    }

    /// <summary>
    /// A collider already tracked is ignored, so a repeated enter does not count a point twice.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!locationsInArea.ContainsKey(other))
        {
            AbstractLocationPoint locationPoint = other.GetComponent<AbstractLocationPoint>();
            // Only location points count, and streaming islands are left to the boundary logic.
            if (locationPoint == null || locationPoint is StreamingIslandLocationPoint)
                return;
            locationsInArea.Add(other, locationPoint);

            switch (locationPoint.Type)
            {
                case AbstractLocationPoint.LocationType.PORT:
                    ++currentPortCount;
                    break;
                case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                    ++currentBattleCount;
                    break;
            }
            // The point is told the ship is in range before the world map refresh for its type.
            locationPoint.TriggerAirShipInRange();
            UpdateChangeLocationInArea(locationPoint.Type);
        }
    }

    /// <summary>
    /// A collider not in range, for example one already dropped by TriggerLocationPointExit, is
    /// ignored, so the counters are not lowered twice.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (!locationsInArea.ContainsKey(other))
            return;
        // Same filter as OnTriggerEnter, so only colliders it counted are handled here.
        AbstractLocationPoint locationPoint = other.GetComponent<AbstractLocationPoint>();
        if (locationPoint == null || locationPoint is StreamingIslandLocationPoint)
            return;

        locationPoint.TriggerAirShipOutRange();
        locationsInArea.Remove(other);
        switch (locationPoint.Type)
        {
            case AbstractLocationPoint.LocationType.PORT:
                --currentPortCount;
                break;
            case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
            case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                {
                    // A random encounter that leaves range and is not already being destroyed is
                    // removed: through RemoveRandomEncounter if it is listed as a random
                    // encounter, otherwise through RemoveRandomSpectacle.
                    if (locationPoint.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER && !locationPoint.IsDestroying)
                    {
                        EncounterLocationPoint point = locationPoint as EncounterLocationPoint;
                        if (encounterManager.RandomEncounterLocations.ContainsValue(point))
                        {
                            encounterManager.RemoveRandomEncounter(point, true);
                        }
                        else
                        {
                            encounterManager.RemoveRandomSpectacle(point, true);
                        }                        
                    }
                    --currentBattleCount;
                    break;
                }
        }
        UpdateChangeLocationInArea(locationPoint.Type);
    }

    /// <summary>
    /// Loads the PORT streaming scene while any port is in range and the BATTLE scene while any
    /// encounter is, unloading each when its count reaches zero. The IsSceneLoaded checks keep the
    /// per-frame call from requesting a load or unload again. Example: one port enters, the count
    /// goes 0 to 1 and PORT loads; it leaves, the count returns to 0 and PORT unloads.
    /// </summary>
    private void UpdateStreamingScene()
    {
        if (currentPortCount > 0)
        {
            if (!SceneController.Inst.IsSceneLoaded("PORT"))
            {
                SceneController.Inst.LoadStreamingScene("PORT");
            }
        }
        else
        {
            if (SceneController.Inst.IsSceneLoaded("PORT"))
            {
                SceneController.Inst.UnLoadStreamingScene("PORT");
            }
        }

        if (currentBattleCount > 0)
        {
            if (!SceneController.Inst.IsSceneLoaded("BATTLE"))
            {
                SceneController.Inst.LoadStreamingScene("BATTLE");
            }
        }
        else
        {
            if (SceneController.Inst.IsSceneLoaded("BATTLE"))
            {
                SceneController.Inst.UnLoadStreamingScene("BATTLE");
            }
        }
    }

    /// <summary>
    /// Full rebuild, used when arriving from the main menu: ports and encounters are reinitialised
    /// with true and every world map and indicator layer is repopulated.
    /// </summary>
    public void RefreshEncounterLocation()
    {
        portManager.InitPortLocation();
        encounterManager.InitEncounterLocations(true);
        PersistencePanel.Inst.worldmap.ProcessPortLocation(portManager.PortLocationPoints);
        PersistencePanel.Inst.worldmap.ProcessAllItemMarkers();
        PlayerManager.Inst.Airship.LocationIndicator.ProcessPortLocation(portManager.PortLocationPoints);

        UpdateScriptedEncounterLocationToWorldMap();
        UpdateRandomEncounterLocationToWorldMap();
    }

    /// <summary>
    /// After returning from port or battle, the encounter the ship sat at is retired. A Victory,
    /// Surrender or VictoryAsSurrender result adds it to the spawned hostile list, a Retreat uses
    /// the retreat variant, and the point is then removed from the active encounters. Locations are
    /// then reinitialised, minimum random and harvestable encounters are forced near this object's
    /// position, and the maps are refreshed.
    /// </summary>
    public void ProcessLocationInWorldMap()
    {
        if (PlayerManager.Inst.Airship.Location.LocationPoint != null)
        {
            EncounterLocationPoint encounterLocationPoint = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;
            if (encounterLocationPoint != null)
            {
                if (encounterLocationPoint.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
                {
                    BattleLocationPoint battlePoint = PlayerManager.Inst.Airship.Location.LocationPoint as BattleLocationPoint;
                    if (battlePoint != null)
                    {
                        if (battlePoint.BattleState == BattleLocationPoint.BattleStates.Victory ||
                            battlePoint.BattleState == BattleLocationPoint.BattleStates.Surrender ||
                            battlePoint.BattleState == BattleLocationPoint.BattleStates.VictoryAsSurrender)
                        {
                            encounterManager.AddSpawnedScriptedHostileEncounter(encounterLocationPoint);
                        }
                        else if (battlePoint.BattleState == BattleLocationPoint.BattleStates.Retreat)
                        {
                            encounterManager.AddSpawnedScriptedHostileEncounterWhenRetreat(encounterLocationPoint);
                        }
                    }
                    encounterManager.RemoveScriptedEncounter(encounterLocationPoint);
                }
                else if (encounterLocationPoint.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
                {
                    BattleLocationPoint battlePoint = PlayerManager.Inst.Airship.Location.LocationPoint as BattleLocationPoint;
                    if (battlePoint != null)
                    {
                        if (battlePoint.BattleState == BattleLocationPoint.BattleStates.Victory ||
                            battlePoint.BattleState == BattleLocationPoint.BattleStates.Surrender ||
                            battlePoint.BattleState == BattleLocationPoint.BattleStates.VictoryAsSurrender)
                        {
                            encounterManager.AddSpawnedRandomHostileEncounter(encounterLocationPoint);
                        }
                        else if (battlePoint.BattleState == BattleLocationPoint.BattleStates.Retreat)
                        {
                            encounterManager.AddSpawnedRandomHostileEncounterWhenRetreat(encounterLocationPoint);
                        }
                    }
                    encounterManager.RemoveRandomEncounter(encounterLocationPoint, true);
                    // A random encounter that was just removed also schedules a delayed hostile
                    // respawn.
                    encounterManager.StartDelayedSpawnRandomHostileEncounter();
                }
            }
        }
        encounterManager.InitEncounterLocations(false);
        portManager.InitPortLocation();
        encounterManager.ForceSpawnRandomEncounterAtMinimum(transform.position, locationsInArea);
        encounterManager.ForceSpawnHarvestableEncounter(transform.position);
        PersistencePanel.Inst.worldmap.ProcessPortLocation(portManager.PortLocationPoints);
        PlayerManager.Inst.Airship.LocationIndicator.ProcessPortLocation(portManager.PortLocationPoints);

        UpdateScriptedEncounterLocationToWorldMap();
        UpdateRandomEncounterLocationToWorldMap();

        PersistencePanel.Inst.worldmap.ProcessAllItemMarkers();
    }

    public void RefreshPortLocation()
    {
        portManager.InitPortLocation();
        PersistencePanel.Inst.worldmap.ProcessPortLocation(portManager.PortLocationPoints);
    }

    /// <summary>
    /// Builds a map from each saved quest line ID to its current quest for the world map's quest
    /// markers. Dictionary.Add throws if two saves share a QuestLineID.
    /// </summary>
    public void ProcessQuestGuideInWorldMap()
    {
        Dictionary<string, QuestList.Quest> questMarkerInfo = new Dictionary<string, QuestList.Quest>();
        foreach (QuestSaveData questSaveData in PlayerManager.Inst.Quests.GetAllPlayerQuestSave())
        {
            QuestList.Quest quest = QuestManager.Inst.GetQuestListByID(questSaveData.QuestLineID).GetQuest(questSaveData.CurrentQuest);
            questMarkerInfo.Add(questSaveData.QuestLineID, quest);
        }
        PersistencePanel.Inst.worldmap.ProcessQuestMarker(questMarkerInfo);
    }

    /// <summary>
    /// Only scripted encounters currently inside the sweep are sent to the world map and location
    /// indicator; random encounters are sent in full by the method below.
    /// </summary>
    private void UpdateScriptedEncounterLocationToWorldMap()
    {
        Dictionary<int, EncounterLocationPoint> validLocationPoint = new Dictionary<int, EncounterLocationPoint>();
        foreach (KeyValuePair<int, EncounterLocationPoint> locationPoint in encounterManager.ScriptedEncounterLocations)
        {
            if (this.locationsInArea.ContainsValue(locationPoint.Value))
            {
                validLocationPoint.Add(locationPoint.Key, locationPoint.Value);
            }
        }
        PersistencePanel.Inst.worldmap.ProcessScriptedEncounterLocation(validLocationPoint);
        PlayerManager.Inst.Airship.LocationIndicator.ProcessScriptedEncounterLocation(validLocationPoint);
    }

    private void UpdateRandomEncounterLocationToWorldMap()
    {
        PersistencePanel.Inst.worldmap.ProcessRandomEncounterLocation(encounterManager.RandomEncounterLocations);
        PlayerManager.Inst.Airship.LocationIndicator.ProcessRandomEncounterLocation(encounterManager.RandomEncounterLocations);
    }



    /// <summary>
    /// Refreshes the map layer for the type that changed; ports trigger no refresh.
    /// </summary>
    private void UpdateChangeLocationInArea(AbstractLocationPoint.LocationType location)
    {
        switch (location)
        {
            case AbstractLocationPoint.LocationType.PORT:
                break;
            case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                UpdateScriptedEncounterLocationToWorldMap();
                break;
            case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                UpdateRandomEncounterLocationToWorldMap();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Removes a point from the in-range set without a trigger exit. After this OnTriggerExit finds
    /// no entry and does nothing, so the counters drop only once. If the point has no
    /// LocationCollider, the counter drops but the entry stays.
    /// </summary>
    public void TriggerLocationPointExit(AbstractLocationPoint locationPoint)
    {
        if (!locationsInArea.ContainsValue(locationPoint))
            return;
        switch (locationPoint.Type)
        {
            case AbstractLocationPoint.LocationType.PORT:
                --currentPortCount;
                break;
            case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
            case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                --currentBattleCount;
                break;
        }
        Collider other = locationPoint.LocationCollider;
        if (other != null)
            locationsInArea.Remove(other);
    }

    /// <summary>
    /// Moves a harvestable from the active encounters to the spawned hostile lists: a scripted one
    /// is removed by BaseId from the scripted dictionary, a random one through
    /// RemoveRandomEncounter with false.
    /// </summary>
    public void SetInactivedHarvestLocation(HarvestableLocationPoint harvestable)
    {
        if (harvestable.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
        {
            encounterManager.ScriptedEncounterLocations.Remove(harvestable.BaseId);
            encounterManager.AddSpawnedScriptedHostileEncounter(harvestable);
        }
        else if (harvestable.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
        {
            encounterManager.RemoveRandomEncounter(harvestable, false);
            encounterManager.AddSpawnedRandomHostileEncounter(harvestable);
        }
    }

    // GUI method
    public void OpenShipInformation()
    {
        PersistencePanel.Inst.OpenPlayerShipInformation();
    }

    public void OpenShipRoster()
    {
        PersistencePanel.Inst.OpenShipRoster();
    }

    public void OpenOfficerCarrer()
    {
        PersistencePanel.Inst.OpenOfficerCareer("");
    }

    public void OpenTeasuary()
    {
        PersistencePanel.Inst.OpenTeasuary();
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("111");
    }

    public void OpenShipCargo()
    {
        PersistencePanel.Inst.OpenShipCargo(-1, -1);
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("111");
    }

    /// <summary>
    /// Toggles the world map popup: closes it if it is the front popup, otherwise opens it and adds
    /// the first-time help notice.
    /// </summary>
    public void ToggleMiniMap()
    {
        var frontPopup = PersistencePanel.Inst.GetFirstPopup();
        if (frontPopup == PersistencePanel.Inst.worldmap)
        {
            PersistencePanel.Inst.CloseCurrentPopup();
        }
        else
        {
            PersistencePanel.Inst.worldmap.OpenPopup();
            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("211");
        }
    }

    public void SetTravelIntro()
    {
        isTravelIntro = true;
    }

    /// <summary>
    /// Picks the travel track: 1 when any hostile encounter with a known distance (not -1) is
    /// within 2500, else 0. If track 1 is already playing and such an encounter exists, it returns
    /// without a call. Example: currentBGM 0, hostile at 2000 gives qnty 1 and PlayBGM(1); once it
    /// drifts to 2600 nothing counts and PlayBGM(0) runs.
    /// </summary>
    private void CheckAndPlayTravelBGM()
    {
        // No track change during a cinematic sequence.
        if (TimelineManager.Inst.isInCinematicSequence)
            return;

        int qnty = 0;
        foreach (var location in locationsInArea)
        {
            EncounterLocationPoint encounterLocationPoint = location.Value as EncounterLocationPoint;
            if (encounterLocationPoint != null && encounterLocationPoint.PlayerDistance != -1 && encounterLocationPoint.Hostility)
            {
                if (encounterLocationPoint.PlayerDistance < HOSTILE_BGM_INNER_RADIANT)
                {
                    if (currentBGM == 0)
                        ++qnty;
                    else if (encounterLocationPoint.PlayerDistance < HOSTILE_BGM_OUTER_RADIANT)
                    {
                        if (currentBGM == 1)
                            return;
                        ++qnty;
                    }
                }
            }
        }

        if (qnty == 0)
            PlayBGM(0);
        else
            PlayBGM(1);
    }

    /// <summary>
    /// While currentBGM is -1 no track is chosen each frame; CheckAndPlayTravelBGM in
    /// TransitionTransitionIn picks the first one.
    /// </summary>
    private void UpdateTravelBGM()
    {
        if (currentBGM == -1)
            return;
        CheckAndPlayTravelBGM();
    }

    /// <summary>
    /// Acts only when the ship's boundary state changes, and records the new state in every case.
    /// Enforce back to InArea or Warning finishes the auto-return; InArea to Warning plays the
    /// warning; Warning to Enforce starts auto-return only under manual control; reaching Maximum
    /// starts it from any state. Example: InArea, Warning, Enforce under manual control gives a
    /// warning and then an auto-return; the next Warning reading restores control.
    /// </summary>
    private void UpdatePlayerTravelBoundary()
    {
        // Without a LandscapeManager instance no boundary check happens and the recorded state
        // stays unchanged.
        if (LandscapeManager.Inst != null)
        {
            StreamingIslandLocationPoint.PlayerBoundaryStates playerBoundaryState = LandscapeManager.Inst.GetPlayerShipBoundaryState();
            if (currentPlayerBoundaryState != playerBoundaryState)
            {
                switch (playerBoundaryState)
                {
                    case StreamingIslandLocationPoint.PlayerBoundaryStates.InArea:
                        if (currentPlayerBoundaryState == StreamingIslandLocationPoint.PlayerBoundaryStates.Enforce)
                        {
                            if (voidZoneSequenceCr != null)
                                StopCoroutine(voidZoneSequenceCr);
                            voidZoneSequenceCr = StartCoroutine(FinishedAutoReturnSequence());
                        }
                        break;
                    case StreamingIslandLocationPoint.PlayerBoundaryStates.Warning:
                        if (currentPlayerBoundaryState == StreamingIslandLocationPoint.PlayerBoundaryStates.Enforce)
                        {
                            if (voidZoneSequenceCr != null)
                                StopCoroutine(voidZoneSequenceCr);
                            voidZoneSequenceCr = StartCoroutine(FinishedAutoReturnSequence());
                        }
                        else if (currentPlayerBoundaryState == StreamingIslandLocationPoint.PlayerBoundaryStates.InArea)
                        {
                            StartWarningSequence();
                        }
                        break;
                    case StreamingIslandLocationPoint.PlayerBoundaryStates.Enforce:
                        if (currentPlayerBoundaryState == StreamingIslandLocationPoint.PlayerBoundaryStates.Warning)
                        {
                            if (PlayerManager.Inst.Input.IsManualControl())
                            {
                                if (voidZoneSequenceCr != null)
                                {
                                    StopCoroutine(voidZoneSequenceCr);
                                }
                                voidZoneSequenceCr = StartCoroutine(StartAutoReturnSequence());
                            }
                        }
                        break;
                    case StreamingIslandLocationPoint.PlayerBoundaryStates.Maximum:
                        if (voidZoneSequenceCr != null)
                            StopCoroutine(voidZoneSequenceCr);
                        voidZoneSequenceCr = StartCoroutine(StartAutoReturnSequence());
                        break;
                }
                currentPlayerBoundaryState = playerBoundaryState;
            }
        }
    }

    private void StartWarningSequence()
    {
        NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.Other, "boundary_warning");
    }

    /// <summary>
    /// Waits for any conversation, plays the returning line and waits again, then takes control
    /// away and sends the ship to a point derived from the nearest landmass and
    /// PLAYER_RETURN_BOUNDARY - 1, resuming the voyage through the world map.
    /// </summary>
    private IEnumerator StartAutoReturnSequence()
    {
        yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());
        NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.Other, "boundary_returning");
        yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());

        // Ship control stays off until FinishedAutoReturnSequence turns it back on.
        PlayerManager.Inst.Input.SetShipControlEnable(false);
        Vector3 playerShipPos = PlayerManager.Inst.Airship.GetPlayerShip().Position();
        WorldCoords playerShipWorldCoord = WorldOriginManager.GetWorldCoordsFromScenePos(playerShipPos);
        WorldCoords? nearestLandmass = LandscapeManager.Inst.GetNearestAllLandmassByWorldCoords(playerShipWorldCoord);
        Vector3 nearestLandmassScenePos = WorldOriginManager.GetScenePosFromWorldCoords(nearestLandmass.Value);
        Vector3? returningCoord = WorldMap.CalculateMovementVector(nearestLandmassScenePos, playerShipPos, nearestLandmassScenePos, StreamingIslandLocationPoint.PLAYER_RETURN_BOUNDARY - 1);
        PlayerManager.Inst.Airship.Location.GotoDestinationPoint(WorldOriginManager.GetWorldCoordsFromScenePos(returningCoord.Value));

        WorldMap.FetchVoyageData();
        PersistencePanel.Inst.worldmap.ResumeVoyage();
        voidZoneSequenceCr = null;
    }

    /// <summary>
    /// Plays the back-to-safety line and returns ship control once it is done.
    /// </summary>
    private IEnumerator FinishedAutoReturnSequence()
    {
        NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.Other, "boundary_backsafety");
        yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());
        PlayerManager.Inst.Input.SetShipControlEnable(true);
        voidZoneSequenceCr = null;
    }

    /// <summary>
    /// Speaks the priming line only when no conversation is running and more than 30 seconds have
    /// passed since it was last spoken; a skipped call does not reset the timer. Example: spoken at
    /// 0 s, a call at 20 s is skipped, one at 31 s speaks.
    /// </summary>
    public void ShowCruisingPrimingDrive()
    {
        if (NarrativeManager.Inst.IsConversationDone())
        {
            long elapsedTicks = DateTime.Now.Ticks - lastDrivePrimingSpeakTimestamp.Ticks;
            TimeSpan elapsedSpan = new TimeSpan(elapsedTicks);
            if (elapsedSpan.TotalSeconds > 30)
            {
                NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.Other, AirshipCruisingProcesser.PrimingDriveDialog);
                lastDrivePrimingSpeakTimestamp = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Same 30-second throttle as the priming line, but the drive effect plays on every call,
    /// whether or not the line is spoken.
    /// </summary>
    public void ShowCruisingDriveActivated()
    {
        if (NarrativeManager.Inst.IsConversationDone())
        {
            long elapsedTicks = DateTime.Now.Ticks - lastDriveActivateSpeakTimestamp.Ticks;
            TimeSpan elapsedSpan = new TimeSpan(elapsedTicks);
            if (elapsedSpan.TotalSeconds > 30)
            {
                NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.Other, AirshipCruisingProcesser.DriveActivatedDialog);
                lastDriveActivateSpeakTimestamp = DateTime.Now;
            }
        }
        PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.CruiseDriveActivate();
    }

    public void ShowCruisingDriveDeactivated()
    {
        PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.CruiseDriveDeactivate();
    }

    /// <summary>
    /// No throttle: the fuel line is shown whenever no conversation is running.
    /// </summary>
    public void ShowFuelDried()
    {
        if (NarrativeManager.Inst.IsConversationDone())
        {
            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.Other, AirshipCruisingProcesser.FuelDriedDialog);
        }
    }

    /// <summary>
    /// Context panel callback: shows or hides the navigation guide, and unregisters itself when
    /// hiding.
    /// </summary>
    private void PlayOpenNavigationGuide(bool isShow)
    {
        if (isShow)
        {
            contextSensitiveNavigationMap.PlayTransitionIn(null, false);
        }
        else
        {
            contextSensitiveNavigationMap.PlayTransitionOut(null, false);
            PersistencePanel.Inst.ContextSensitivePanel.SetContextSensitiveCallback(null);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (!isQuittingApplication)
            PersistencePanel.Inst.DeInitWorldmapAndMinimap();
    }

    private void OnApplicationQuit()
    {
        isQuittingApplication = true;
    }

    /// <summary>
    /// Returns null for a radius of about zero, so callers must allow for no indicator. Otherwise
    /// the indicator is parented to the location point at local origin with no rotation, so it
    /// moves with the point.
    /// </summary>
    public TravelRangeIndicator CreateRangeIndicatorForLocationPoint(AbstractLocationPoint locationPoint, float radius, Color color, float lineWidth = 1f, float noiseTiling = 3f)
    {
        if (Mathf.Approximately(0, radius))
        {
            return null;
        }

        TravelRangeIndicator rangeIndicator = GameObject.Instantiate(travelRangeIndicatorPrefab, locationPoint.transform);
        rangeIndicator.transform.localPosition = Vector3.zero;
        rangeIndicator.transform.localRotation = Quaternion.identity;
        rangeIndicator.Setup(locationPoint, radius, color, lineWidth, noiseTiling);

        return rangeIndicator;
    }

    /// <summary>
    /// Refreshes the player panel's own notification first, then its children.
    /// </summary>
    public override void RefreshOfficerNotification()
    {
        playerPanelNotification.TriggerDisplayNotify(null);
        playerPanelNotification.TriggerNotifyChild();
    }

    /// <summary>
    /// Plays only while this is the active controller and free camera mode is allowed, which
    /// TransitionTransitionOut turns off, and not while the player holds the Silberblum invitation
    /// item.
    /// </summary>
    public void RequestPlayMinimapPopSfx()
    {
        if (SceneController.Inst.GetCurrentActiveController() == this && AAFreeCamera.GetAllowFreeCamMode())
        {
            if (!TimelineManager.Inst.HasSilberblumInvitationItem())
                AkSoundEngine.PostEvent("Play_GUI_Minimap_Encounter_Popup", CameraManager.Inst.MainCamera.gameObject);
        }
    }

    /// <summary>
    /// Same conditions as the minimap popup sound.
    /// </summary>
    public void RequestPlayHostileAlertSfx()
    {
        if (SceneController.Inst.GetCurrentActiveController() == this && AAFreeCamera.GetAllowFreeCamMode())
        {
            if (!TimelineManager.Inst.HasSilberblumInvitationItem())
                AkSoundEngine.PostEvent("Play_GUI_Hostile_Alert", CameraManager.Inst.MainCamera.gameObject);
        }
    }
}
