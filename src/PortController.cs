/*
 * Runs the port game mode, from arrival to departure. On transition in, it finds the port island
 * prefab in a cache keyed by stream-asset name, or loads it and then waits for it. It places the
 * island under the current location, restores time and audio, and runs arrival conversations. It
 * then builds one building button and one facility panel for each facility type the port has a
 * table for. Facility buttons appear when inventory item conditions are met, and a click runs the
 * facility's enter connection and then its departure connection. Leaving needs every ship's cargo
 * and the port warehouse to be within capacity, and transition out hides or destroys the island
 * before switching to travel.
 */
using System.Collections;
using System.Collections.Generic;
using AK.Wwise;
using GameData.ShipParts;
using Narrative;
using PlayerData;
using Inventory = PlayerData.Inventory;
using Projectiles;
using QuestSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Game-mode controller for ports. It fills the base class's transition hooks and per-frame update,
/// and it keeps the island cache, the building button/panel pairs and the current port's facility
/// data that all the methods below share.
/// </summary>
public class PortController : AbstractGameModeController
{
    /// <summary>
    /// When true, islands must already be in the ports cache: transition in skips loading, and
    /// transition out only moves the island away and hides it. When false, transition in loads the
    /// prefab and transition out destroys it.
    /// </summary>
    [SerializeField]
    [Header("Setting")]
    private bool isStreamload;

    [SerializeField]
    [Header("GUI")]
    private TextMeshProUGUI portNameTxt;
    [SerializeField]
    private Image portIcon;
    [SerializeField]
    private WarningPanel warningPanel;
    [SerializeField]
    private RectTransform actionPanel;
    [SerializeField]
    private FacilityQuestPanel facilityQuestPanel;
    [SerializeField]
    private SupplyStationPanel supplyStationPanel;
    [SerializeField]
    private Transform facilitiesBuildingContainer;
    [SerializeField]
    private ActionButton buildingButtonTemplate;
    [SerializeField]
    private GameObject leavePortRowObj;
    [SerializeField]
    private GameObject leavePortButtonObj;
    [SerializeField]
    private GameObject overCapacityButtonObj;
    [SerializeField]
    private GameObject leavePortGuideGameObject;
    [SerializeField]
    private UiTransitionComponent leavePortTransitionComp;
    [SerializeField]
    private Button supplyStationQuickAccessButton;
    [SerializeField]
    private Transform subMenusContainer;
    [SerializeField]
    private FacilityPanel facilitiePanelTemplate;
    [SerializeField]
    private IconSpriteGroup facilitieIconGroup;
    [SerializeField]
    private ParentNotifyableUI portNotification;
    [SerializeField]
    private ParentNotifyableUI playerPanelNotification;
    [SerializeField]
    private TravelFleetPanel travelFleetPanel;

    /// <summary>
    /// Exposed so other code can reach the player-panel notification root that
    /// RefreshOfficerNotification and InitFacilityBuildingPanel trigger.
    /// </summary>
    public ParentNotifyableUI PlayerPanelNotification
    {
        get { return playerPanelNotification; }
    }
    /// <summary>
    /// Cache of instantiated islands keyed by the stream-asset name from GetStreamAssetsNameByID.
    /// In the shown code only LoadStreamAssets adds to it. Entries sit at y = -100000 with
    /// rendering off until RenderPort moves them under the location.
    /// </summary>
    private Dictionary<string, PortIsland> ports = new Dictionary<string, PortIsland>();

    public SupplyStationPanel SupplyStationPanel {get { return supplyStationPanel; }}
    /// <summary>
    /// Pairs each building button with its facility panel. InitFacilityBuildingPanel rebuilds it,
    /// ClearFactiliesPanel destroys and empties it, and the transitions and RefreshFacilityBuilding
    /// walk it.
    /// </summary>
    Dictionary<ActionButton, FacilityPanel> facilityBuildingDict = new Dictionary<ActionButton, FacilityPanel>();

    /// <summary>
    /// Set for the length of one LoadStreamAssets run. A second load requested while it is true
    /// returns at once without loading anything, and RenderPort waits until it is false.
    /// </summary>
    private bool isAssetsLoading;

    /// <summary>
    /// Set at the start of transition in from the airship's location point. Almost every later step
    /// reads its PortID, BaseId or LocationId, so the location must be a PortLocationPoint.
    /// </summary>
    private PortLocationPoint currentPortLocation;
    public PortLocationPoint CurrentPortLocation { get { return currentPortLocation; } }
    /// <summary>
    /// Set by a data-driven facility button just before its interaction coroutine starts. The Quest
    /// connection hands it to the quest panel as the parent button, and it is set back to null once
    /// the interaction ends.
    /// </summary>
    private FacilityButton currentOpenFacility;
    private UiTransitionComponent[] permanentUITransition;

    /// <summary>
    /// Filled only when the Warehouse building adds its storage facility. Building clicks reload
    /// its upgrade rows, and UpgradeWarehouseStorage updates it after an upgrade.
    /// </summary>
    private FacilityButton warehouseButton;
    /// <summary>
    /// Filled only when the Dock building adds the hangar. Building clicks refresh its capacity
    /// text, and UpgradeShipHangar updates it after an upgrade.
    /// </summary>
    private FacilityButton hangarButton;
    /// <summary>
    /// The current port's facility tables, taken from the location during transition in. Building
    /// creation, facility processing, upgrades and the warehouse capacity check all read it.
    /// </summary>
    private Facilities.PortFacilities portFacilities;
    public Facilities.PortFacilities PortFacilities { get { return portFacilities; } }

    /// <summary>
    /// Static flag shared across controllers. In the code shown here it is only cleared, in
    /// SceneCanvasPlayTransitionOut.
    /// </summary>
    public static bool IsInteractingPortLocation;

    public Dictionary<int, bool> LogisticQuestNotiDict = new Dictionary<int, bool>();


    /// <summary>
    /// Returns the PORT game-mode enum value as a string, so the name always matches that enum
    /// member.
    /// </summary>
    public override string ControllerName
    {
        get { return GameMode.PORT.ToString(); }
    }

    public TravelFleetPanel TravelFleetPanel { get { return travelFleetPanel; } }
    public bool IsStreamload { get { return isStreamload; } }

    /// <summary>
    /// Leaves the port in a fixed order: departure dialogs, then locking input and time, then UI
    /// out, then the take-off animation, then hiding the island, and finally switching to TRAVEL.
    /// The island is only hidden after the animation, so the ship never takes off over empty space.
    /// </summary>
    protected override IEnumerator TransitionTransitionOut()
    {
        // Only runs when this controller's scene is the active scene. Otherwise the coroutine ends
        // without any transition work.
        if (gameObject.scene != SceneManager.GetActiveScene())
        {
            yield break;
        }
        // Departure conversations play before the loading indicator appears and before input is
        // disabled, so the player can still go through the dialog.
        yield return StartCoroutine(TriggerDepartureConversation());

        SceneController.Inst.ShowLoadingIndicator();

        PlayerManager.Inst.Airship.Location.ResetVoyageDestination();

        PersistencePanel.Inst.InGameSideSettingsPanel.EnableSaveButton(true);

        // Time scale is set for the transition, and settings and global input are disabled, so the
        // player can't open menus or act while the scene changes.
        LocalTimeManager.SetTimeScaleForTravelAndPortTransitionOut();
        PersistencePanel.Inst.SetInteractableSettingButton(false);
        InputSystemManager.Inst.SetGlobalInputControl(false);

        SceneCanvasPlayTransitionOut();
        // ClearFactiliesPanel waits one transition interval before destroying the buttons, so the
        // PlayTransitionOut calls just above have time to animate.
        StartCoroutine(ClearFactiliesPanel());
        StopBGM();

        // Wwise event that stops the port ambience on the main camera. Its matching Play event is
        // posted during transition in.
        AkSoundEngine.PostEvent("Stop_Amb_Town_Port", CameraManager.Inst.MainCamera.gameObject);

        SetTransitionToGameMode(GameMode.TRAVEL);
        // Waits for the airship's port take-off animation to finish before the island is hidden or
        // destroyed below.
        yield return PlayerManager.Inst.Airship.PlayerAnimation.PortTransitionOut();

        // In streamload mode the island stays cached, parked far below the world with rendering
        // off, so the next visit reuses it. Otherwise it is destroyed and removed from the cache.
        if (isStreamload)
        {
            // Indexes the cache directly, so in streamload mode the island for this port must
            // already be in ports.
            PortIsland port = ports[PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID)];
            port.transform.position = new Vector3(0, -100000, 0);
            SetEnableSceneObjects(false);
            port.SetRenderEnable(false);
        }
        else
        {
            UnLoadStreamAssets(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID));
            SetEnableSceneObjects(false);
        }

        // Forces a garbage collection right after the island may have been destroyed, before the
        // travel scene is loaded.
        System.GC.Collect();
        // RenderPort switched the landmass off when it showed the island, so it is switched back
        // on for travel.
        LandscapeManager.Inst.SetLandmassActive(true);
        sceneController.TransistionAndSwitchScene(GameMode.TRAVEL.ToString());

        // setting up travel mode
        PlayerManager.Inst.Airship.CurrentShipDetailData().Location = new Inventory.ItemLocation(Inventory.LOCATION_TYPES.WorldMap);
        // The ship's location has just been set to the world map. Marking the data as changed lets
        // persistence pick up the new location.
        PlayerManager.Inst.Airship.SetDataChanged();


        // UpdateController keeps a TakeOff prompt showing while in port. It is cancelled here so
        // the prompt doesn't carry over into travel.
        if (PersistencePanel.Inst.ContextSensitivePanel.CurrentContextType == ContextSensitivePanel.ContextTypes.TakeOff)
        {
            PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.TakeOff);
        }
        PlayerManager.Inst.Airship.GetPlayerShip().navData.Reset(PlayerManager.Inst.Airship.GetPlayerShip());

        SceneController.Inst.RemoveLoadingIndicator();
    }
    /// <summary>
    /// Enters the port. It sets the UI, maps and world state first, pauses time, and makes sure the
    /// island is loaded. It then places the island (and the ship, through a callback), and last
    /// runs the arrival steps. The arrival steps depend on which mode the player came from and on
    /// whether the ship was destroyed.
    /// </summary>
    protected override IEnumerator TransitionTransitionIn()
    {
        if (gameObject.scene != SceneManager.GetActiveScene())
        {
            yield break;
        }

        // Refreshes officer notifications before the rest of setup. RefreshOfficerNotification is
        // defined below.
        RefreshOfficerNotification();

        // Any cruise still running is cancelled, and its interrupt flags are reset, so arriving in
        // port ends the voyage state.
        if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising(true);
        }

        PlayerManager.Inst.Airship.CruisingProcesser.ResetInterrupt();
        PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();

        PersistencePanel.Inst.InGameSideSettingsPanel.EnableSaveButton(true);

        // Later steps dereference this value without a null check, so the airship's location point
        // must be a PortLocationPoint.
        currentPortLocation = PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint;

        // The localized short port name is wrapped in the "medalliongold" TextMeshPro style tag.
        portNameTxt.SetText("<style=\"medalliongold\">" + LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(currentPortLocation.BaseId)) + "</style>");
        portIcon.sprite = IconSpriteManager.Inst.GetMapIcon(currentPortLocation);

        // The port notification key is the location id. Building button notifications are added
        // under it as children in InitFacilityBuildingPanel.
        portNotification.SetNotifyKey(currentPortLocation.LocationId.ToString());

        portFacilities = currentPortLocation.Facilities;
        SetEnableSceneObjects(true);

        TravelController travelController = SceneController.Inst.GetGameController<TravelController>();
        travelController.ExteriorTravelInfoPanel.EnableExteriorTravelInfo(false);


        // world map data
        PersistencePanel.Inst.worldmap.SwitchDisplayMode(BaseMap.EMode.Port);
        // The world map and minimap both switch to port display before the location, quest-guide
        // and item-marker processing below.
        PersistencePanel.Inst.minimap.SwitchDisplayMode(BaseMap.EMode.Port);

        // speed control
        PersistencePanel.Inst.SpeedControlPanel.SwitchGameMode(GameMode.PORT);

        // Location and quest-guide processing reuse the travel controller, since it owns the
        // world-map logic.
        travelController.ProcessLocationInWorldMap();
        travelController.ProcessQuestGuideInWorldMap();
        PersistencePanel.Inst.worldmap.ProcessAllItemMarkers();


        // When arriving straight from the main menu, encounter locations and voyage data are
        // fetched first, because no travel session has set them up.
        if (AbstractGameModeController.currentGameMode == GameMode.MAINMENU)
        {
            travelController.RefreshEncounterLocation();
            WorldMap.FetchVoyageData();
        }

        PersistencePanel.Inst.worldmap.ForceUpdateCall();
        PersistencePanel.Inst.minimap.ForceUpdateCall();


        // The previous mode is captured before currentGameMode is set to PORT further down. It
        // decides whether the ship is moved, which arrival branch runs, and how long the music is
        // delayed.
        GameMode lastGameMode = currentGameMode;

        // Checked once here. It chooses the game-over notification, the airship reset and the ship
        // placement in the callback below.
        bool isGameOver = PlayerManager.Inst.Airship.GetPlayerShip().IsShipDestroyed();
        string steamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID);

        // The timeline is paused and time is stopped while the island loads. The callback passed
        // to RenderPort restores both.
        TimelineManager.Inst.PauseTimeline();
        LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X0, false);
        LocalTimeManager.SetTimeEnable(false);

        // Only non-streamload mode loads here. In streamload mode, RenderPort waits for a cached
        // island that must be put there by other code.
        if (!isStreamload)
        {
            yield return StartCoroutine(LoadStreamAssets(steamAssetsName));
        }

        // Runs inside RenderPort after the island has been moved but before its rendering is
        // turned on. On a normal arrival it snaps the ship to the island's x and z at height 0.
        // After a title screen, main menu or game over, the ship's position is left as it is. It
        // also restores time and clears the loading indicator.
        UnityAction transitionInAction = delegate
        {
            if (lastGameMode != GameMode.TITLESCREEN && lastGameMode != GameMode.MAINMENU && !isGameOver)
            {
                PortIsland port = ports[steamAssetsName];
                PlayerManager.Inst.Airship.GetPlayerShip().transform.localPosition = new Vector3(
                    port.transform.position.x,
                    0,
                    port.transform.position.z);
            }

            LocalTimeManager.ToLastTimeScale(false);
            LocalTimeManager.SetTimeEnable(true);

            TimelineManager.Inst.ResumeTimeline();

            SceneController.Inst.RemoveLoadingIndicator();
        };

        yield return StartCoroutine(RenderPort(steamAssetsName, transitionInAction));

        // Wwise state and events switch the audio to town: port ambience starts and the travel
        // cruise ambience stops.
        AkSoundEngine.SetState(SoundManager.MAIN_AUDIO_STATE, SoundManager.MainAudioState.Town);

        AkSoundEngine.PostEvent("Play_Amb_Town_Port", CameraManager.Inst.MainCamera.gameObject);
        AkSoundEngine.PostEvent("Stop_Amb_Travel_Cruise", CameraManager.Inst.MainCamera.gameObject);

        // Coming from the title screen or main menu, there is no arrival animation, morale refill
        // or autosave, and the music starts after a 3-second real-time delay.
        if (lastGameMode == GameMode.TITLESCREEN || lastGameMode == GameMode.MAINMENU)
        {
            currentGameMode = GameMode.PORT;
            StartCoroutine(StartPlayPortBGM(3));
            yield return StartCoroutine(TriggerArrivalConversation());

            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("012");
            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("011");

            SceneCanvasPlayTransitionIn();
            StartCoroutine(InitFacilityBuildingPanel());
            LocalTimeManager.SetTimeEnable(true);
            PersistencePanel.Inst.SetInteractableSettingButton(true);
            InputSystemManager.Inst.SetGlobalInputControl(true);
            AAFreeCamera.SetAllowFreeCamMode(true);
        }
        else
        {
            // Game over: the notification text is hard-coded, the officer trays are re-enabled,
            // and the airship is destroyed and replaced by the default one before the arrival
            // animation.
            if (isGameOver)
            {
                PersistencePanel.Inst.DisplayNotificationText("1 day passed. You have lost your airship and it's cargo.", 3f);
                PersistencePanel.Inst.OfficerTabsPanel.EnableAllOfficerTray();
                PlayerManager.Inst.Airship.DestroyAndResetToDefautAirship();
            }
            else
            {
                // A normal arrival refills morale and shows the localized location name, with its
                // short description in the "grey" style.
                PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.ReFillMorale();
                PersistencePanel.Inst.DisplayNotificationText(LocalizationManager.Inst.GetLocalizedValue(currentPortLocation.LocationName), "<style=\"grey\">" + LocalizationManager.Inst.GetLocalizedValue(currentPortLocation.ShortDescription) + "</style>", 3f);
            }

            // Waits for the arrival animation. In the game-over case, the location banner and the
            // fade-out of the game-over effect come only after it.
            yield return PlayerManager.Inst.Airship.PlayerAnimation.PortTransitionIn();

            if (isGameOver)
            {
                PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetEngineSoundState(true);
                PersistencePanel.Inst.DisplayNotificationText(LocalizationManager.Inst.GetLocalizedValue(currentPortLocation.LocationName), "<style=\"grey\">" + LocalizationManager.Inst.GetLocalizedValue(currentPortLocation.ShortDescription) + "</style>", 3f);
                PersistencePanel.Inst.FullScreenVFX.GameOverFade(false);
            }
            // Mode becomes PORT before the port id is saved and autosave is triggered, so the save
            // is written with the player already in port.
            currentGameMode = GameMode.PORT;
            PlayerManager.Inst.Airship.Location.ResetVoyageDestination();

            PlayerManager.Inst.Profile.SavePortID = currentPortLocation.LocationId;
            PlayerManager.Inst.TriggerAutoSave();

            // Both arrival branches end with the same steps. The only difference is that here the
            // music has no delay.
            StartCoroutine(StartPlayPortBGM());
            yield return StartCoroutine(TriggerArrivalConversation());

            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("012");
            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("011");

            SceneCanvasPlayTransitionIn();
            StartCoroutine(InitFacilityBuildingPanel());
            LocalTimeManager.SetTimeEnable(true);
            PersistencePanel.Inst.SetInteractableSettingButton(true);
            InputSystemManager.Inst.SetGlobalInputControl(true);
            AAFreeCamera.SetAllowFreeCamMode(true);
        }
    }

    /// <summary>
    /// Called every game minute while in port. It only asks the airship manager to update ship
    /// transfers that have arrived.
    /// </summary>
    public override void TriggerTimeMinute(int minute)
    {
        PlayerManager.Inst.Airship.UpdateShipTransferArrived();
    }

    /// <summary>
    /// Plays in the building buttons and shared panels and starts the travel fleet panel.
    /// IsReadyToleave is called for its side effect of showing either the leave button or the
    /// over-capacity button; its return value is ignored.
    /// </summary>
    public override void SceneCanvasPlayTransitionIn()
    {
        base.SceneCanvasPlayTransitionIn();
        foreach (KeyValuePair<ActionButton, FacilityPanel> kvPair in facilityBuildingDict)
        {
            kvPair.Key.PlayTransitionIn();
        }

        travelFleetPanel.Init();

        IsReadyToleave();
        SetActiveAndTransitionLeaveportRow();
        PersistencePanel.Inst.MessagePanel.PlayTransitionIn();
        PersistencePanel.Inst.OfficerTabsPanel.PlayTransitionIn();
        PersistencePanel.Inst.minimap.MainUiTransition.PlayTransitionIn();
    }
    public void SetActiveAndTransitionLeaveportRow()
    {
        leavePortRowObj.SetActive(true);
        leavePortTransitionComp.PlayTransitionIn();
    }
    /// <summary>
    /// Plays the port UI out. The leave-port row is deactivated only in the transition's completion
    /// callback, so it animates out before it disappears. The static interaction flag is also
    /// cleared.
    /// </summary>
    public override void SceneCanvasPlayTransitionOut()
    {
        foreach (KeyValuePair<ActionButton, FacilityPanel> kvPair in facilityBuildingDict)
        {
            kvPair.Key.PlayTransitionOut();
        }
        leavePortTransitionComp.PlayTransitionOut(()
        => leavePortRowObj.SetActive(false)
        );
        base.SceneCanvasPlayTransitionOut();

        travelFleetPanel.DeInit();
        PersistencePanel.Inst.MessagePanel.PlayTransitionOut();
        PersistencePanel.Inst.OfficerTabsPanel.PlayTransitionOut();
        PersistencePanel.Inst.minimap.MainUiTransition.PlayTransitionOut();
        IsInteractingPortLocation = false;
    }
    /// <summary>
    /// Same as SceneCanvasPlayTransitionOut, except that the message panel is left in place and
    /// IsInteractingPortLocation is not cleared.
    /// </summary>
    public void SceneCanvasPlayTransitionOutForTimeJump()
    {
        foreach (KeyValuePair<ActionButton, FacilityPanel> kvPair in facilityBuildingDict)
        {
            kvPair.Key.PlayTransitionOut();
        }
        leavePortTransitionComp.PlayTransitionOut(()
        => leavePortRowObj.SetActive(false)
        );
        base.SceneCanvasPlayTransitionOut();

        travelFleetPanel.DeInit();
        PersistencePanel.Inst.OfficerTabsPanel.PlayTransitionOut();
        PersistencePanel.Inst.minimap.MainUiTransition.PlayTransitionOut();
    }
    /// <summary>
    /// Runs every frame, only in PORT mode. While any popup is open or a mode change is pending, a
    /// showing TakeOff prompt is cancelled. Once neither holds and no prompt is showing, the
    /// TakeOff prompt is raised again with PlayTakeOffGuide as its callback.
    /// </summary>
    public override void UpdateController()
    {
        if (currentGameMode != GameMode.PORT)
        {
            return;
        }

        if (PersistencePanel.Inst.GetFirstPopup() != null
            || nextGamemode != GameMode.PORT)
        {
            if (PersistencePanel.Inst.ContextSensitivePanel.CurrentContextType == ContextSensitivePanel.ContextTypes.TakeOff)
            {
                PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.TakeOff);
            }
            return;
        }
        if (PersistencePanel.Inst.ContextSensitivePanel.CurrentContextType == ContextSensitivePanel.ContextTypes.None)
        {
            PersistencePanel.Inst.ContextSensitivePanel.TriggerContextSensitiveEvent(ContextSensitivePanel.ContextTypes.TakeOff);
            PersistencePanel.Inst.ContextSensitivePanel.SetContextSensitiveCallback(PlayTakeOffGuide);
        }
    }
    /// <summary>
    /// Fire-and-forget wrapper so other code can show a cached island without running its own
    /// coroutine.
    /// </summary>
    public void StartRenderPort(string streamingPath, UnityEngine.Events.UnityAction onFinishedRenderPort = null)
    {
        StartCoroutine(RenderPort(streamingPath, onFinishedRenderPort));
    }

    /// <summary>
    /// Fire-and-forget wrapper around LoadStreamAssets. The same busy and already-cached early
    /// exits apply.
    /// </summary>
    public void StartLoadStreamAssets(string streamingPath)
    {
        StartCoroutine(LoadStreamAssets(streamingPath));
    }

    public override void BeforeSceneTransition()
    {
    }

    /// <summary>
    /// Each scene switch into this controller starts the port transition in.
    /// </summary>
    public override void AfterSceneTransition()
    {
        TriggerTransitionIn();
    }

    /// <summary>
    /// Loads and caches one island prefab. The busy flag is set before the cache check, and it is
    /// also cleared on that early return, so a cache hit never leaves the flag stuck on.
    /// </summary>
    protected IEnumerator LoadStreamAssets(string streamingPath)
    {
        if (isAssetsLoading)
        {
            yield break;
        }

        isAssetsLoading = true;
        if (ports.ContainsKey(streamingPath))
        {
            isAssetsLoading = false;
            yield break;
        }

        // Resource path built from the name. For example, a stream-asset name of "Alpha" loads
        // "Ports/PF_PortAsset_Alpha" from a Resources folder.
        ResourceRequest resourceRequest = Resources.LoadAsync("Ports/PF_PortAsset_" + streamingPath, typeof(GameObject));

        // Polls once per frame until the async load finishes. The loaded asset is then cast to
        // GameObject, so the prefab must exist at that path.
        while (!resourceRequest.isDone)
        {
            yield return 0;
        }

        // The island is parented under this controller, so it shares the controller's scene.
        PortIsland port = Instantiate((GameObject)resourceRequest.asset, transform).GetComponent<PortIsland>();


        // Parked far below the world with rendering off. RenderPort later moves it into place and
        // shows it.
        port.transform.position = new Vector3(0, -100000, 0);
        port.SetRenderEnable(false);
        LandscapeManager.Inst.SetLandmassActive(true);
        ports.Add(streamingPath, port);

        isAssetsLoading = false;
    }
    /// <summary>
    /// Waits one frame at a time until no load is running and the island is cached. If that path is
    /// never loaded, this coroutine keeps waiting. It then moves the island under the current
    /// location point.
    /// </summary>
    private IEnumerator RenderPort(string streamingPath, UnityEngine.Events.UnityAction onFinishedRenderPort)
    {
        while (isAssetsLoading || !ports.ContainsKey(streamingPath))
        {
            yield return 0;
        }

        Vector3 tempPos = PlayerManager.Inst.Airship.Location.LocationPoint.transform.position;
        // For example, a location point at (120, 35, -80) puts the island at (120, -400, -80).
        tempPos.y = -400;
        PortIsland port = ports[streamingPath];

        port.transform.position = tempPos;

        // The optional callback runs before rendering is turned on and the landmass is switched
        // off. Transition in uses it to place the ship and restore time.
        onFinishedRenderPort?.Invoke();
        port.SetRenderEnable(true);
        LandscapeManager.Inst.SetLandmassActive(false);
    }

    /// <summary>
    /// Destroys the cached island and releases unused resources. A name that isn't cached does
    /// nothing.
    /// </summary>
    public void UnLoadStreamAssets(string streamingPath)
    {
        if (ports.ContainsKey(streamingPath))
        {
            Destroy(ports[streamingPath].gameObject);
            ports.Remove(streamingPath);
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// WaitForSecondsRealtime is used so that the delay still runs while the game time scale is
    /// stopped. Music is skipped if a switch to TRAVEL was requested during the wait.
    /// </summary>
    IEnumerator StartPlayPortBGM(float timer = 0)
    {
        yield return new WaitForSecondsRealtime(timer);
        if (nextGamemode != GameMode.TRAVEL)
        {
            PlayBGM(PortsTravelDataManager.Inst.GetPortMusicByID(currentPortLocation.PortID));
        }
    }

    /// <summary>
    /// ArrivalItemConditions and ArrivalConvarsations are parallel arrays matched by index. Every
    /// entry with a non-empty conversation and a met item condition plays in order. Each
    /// conversation finishes before the next check, and facility buildings are refreshed after each
    /// one.
    /// </summary>
    IEnumerator TriggerArrivalConversation()
    {
        PortLocationPoint currentLocationPoint = (PlayerManager.Inst.Airship.Location.LocationPoint) as PortLocationPoint;

        for (int i = 0; i < currentLocationPoint.ArrivalItemConditions.Length; i++)
        {

            if (currentLocationPoint.ArrivalConvarsations[i] != ""
            && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(currentLocationPoint.ArrivalItemConditions[i]))
            {
                NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.PortArrival, currentLocationPoint.ArrivalConvarsations[i]);

                yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());
                // A conversation can change the inventory that facility conditions read, so the
                // buildings are reprocessed after each one.
                RefreshFacilityBuilding();

            }
        }
    }

    /// <summary>
    /// Same as the arrival loop, but it uses the departure arrays and doesn't refresh buildings
    /// afterwards.
    /// </summary>
    IEnumerator TriggerDepartureConversation()
    {
        PortLocationPoint currentLocationPoint = (PlayerManager.Inst.Airship.Location.LocationPoint) as PortLocationPoint;

        for (int i = 0; i < currentLocationPoint.DepartureItemConditions.Length; i++)
        {
            if (currentLocationPoint.DepartureConvarsations[i] != ""
            && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(currentLocationPoint.DepartureItemConditions[i]))
            {
                NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.PortDeparture, currentLocationPoint.DepartureConvarsations[i]);

                yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());
            }
        }
    }

    /// <summary>
    /// Builds the building buttons and panels one facility type at a time, in FacilityTypes enum
    /// order. Each shown building waits one transition interval, so buttons appear one after
    /// another.
    /// </summary>
    IEnumerator InitFacilityBuildingPanel()
    {
        // Hidden until ProcessFacilitiesPanel finds an active facility with a SupplyStation
        // arrival connection.
        supplyStationQuickAccessButton.gameObject.SetActive(false);
        WaitForSeconds wait = new WaitForSeconds(transitionInterval);
        facilityBuildingDict = new Dictionary<ActionButton, FacilityPanel>();

        // Every value of FacilityTypes is tried, but a building is only made when the port's
        // facilities have a table named after that value.
        var allBuildingType = (Facilities.FacilityTypes[])System.Enum.GetValues(typeof(Facilities.FacilityTypes));


        foreach (var buildingType in allBuildingType)
        {
            string buildingName = buildingType.ToString();

            if (portFacilities.IsHasBuildingTable(buildingName))
            {
                var cloneButton = Instantiate(buildingButtonTemplate, facilitiesBuildingContainer).GetComponent<ActionButton>();
                cloneButton.gameObject.SetActive(true);
                cloneButton.name = buildingName + "Button";

                // Default icon. The switch below replaces it for most types; CommunityPlaza sets
                // the same one again.
                Sprite buildingTypeIcon = facilitieIconGroup.GetSpriteByName("CBuilding");
                switch (buildingType)
                {
                    case Facilities.FacilityTypes.Dock:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_dock_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_dock"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("Dock");
                        break;
                    case Facilities.FacilityTypes.Shipyard:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_shipyard_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_shipyard"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("Hangar");
                        break;
                    case Facilities.FacilityTypes.Warehouse:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_warehouse_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_warehouse"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("Warehouse-Office");
                        break;
                    case Facilities.FacilityTypes.Agrosciences:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_agrosciences_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_agrosciences"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("Agrosciences");
                        break;
                    case Facilities.FacilityTypes.Forestry:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_forestry_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_forestry"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("Forestry");
                        break;
                    case Facilities.FacilityTypes.Geosciences:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_geosciences_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_geosciences"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("Geosciences");
                        break;
                    case Facilities.FacilityTypes.Manufactories:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_manufactories_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_manufactories"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("Manufactories");
                        break;
                    case Facilities.FacilityTypes.Governance:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_governance_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_governance"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("Governance");
                        break;
                    case Facilities.FacilityTypes.CommunityPlaza:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_communityPlaza_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_communityPlaza"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("CBuilding");
                        break;
                    case Facilities.FacilityTypes.AteliersRow:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_ateliersRow_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_ateliersRow"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("AteliersRow");
                        break;
                    case Facilities.FacilityTypes.Aqueduct:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_aqueduct_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_aqueduct"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("Aqueduct");
                        break;
                    case Facilities.FacilityTypes.AecerlianConsulate:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_aecerlianconsulate_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_aecerlianconsulate"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("AecerlianConsulate");
                        break;
                    case Facilities.FacilityTypes.FleetAdmiralty:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_fleetadmiralty_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_fleetadmiralty"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("FleetAdmiralty");
                        break;
                    case Facilities.FacilityTypes.ProjectGreenerPasture:
                        cloneButton.SetText(LocalizationManager.Inst.GetLocalizedValue("port_district_projectgreenerpasture_header"), "", LocalizationManager.Inst.GetLocalizedValue("port_district_projectgreenerpasture"));
                        buildingTypeIcon = facilitieIconGroup.GetSpriteByName("ProjectGreenerPasture");
                        break;
                }
                cloneButton.SetIcon(buildingTypeIcon);

                // The clone's notify UI is registered under the port notification, with the
                // facility type name as its key. If the template has no ParentNotifyableUI, this
                // step is skipped.
                var cloneButtonNotifyableUI = cloneButton.GetComponent<ParentNotifyableUI>();

                if (cloneButtonNotifyableUI != null)
                {
                    portNotification.AddChildNotifyUI(cloneButtonNotifyableUI);
                    cloneButtonNotifyableUI.SetNotifyKey(buildingType.ToString());
                }

                // Each building gets its own panel. For example, Dock gives the object name
                // "DockPanel" and the header key "facility_attribute_Dock", together with the
                // location name.
                var clonePanel = Instantiate(facilitiePanelTemplate, subMenusContainer).GetComponent<FacilityPanel>();
                clonePanel.gameObject.SetActive(true);
                clonePanel.name = buildingName + "Panel";
                clonePanel.SetFacilityType(buildingType);
                clonePanel.SetHeaderText("facility_attribute_" + buildingName, PlayerManager.Inst.Airship.Location.LocationPoint.LocationName);
                clonePanel.SetHeaderIcon(buildingTypeIcon);

                // Each click opens the panel and clears the building's child notification. It
                // reloads the warehouse and hangar upgrade rows, and rebuilds the hangar capacity
                // text, because holdings may have changed since the panel was built.
                cloneButton.AddOnClickListener(() =>
                {
                    clonePanel.OpenPopup();
                    cloneButtonNotifyableUI.TriggerNotifyChild();
                    if (warehouseButton != null)
                    {
                        warehouseButton.ReloadUpgradeResourceRowList();
                    }
                    if (hangarButton != null)
                    {
                        hangarButton.ReloadUpgradeResourceRowList();
                        string steamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID);

                        string hangarSpaceCapacity = "";
                        int hangarSpace = FacilitiesExtension.GetHangarSpace(
                                    steamAssetsName, PlayerManager.Inst.Airship.Location.LocationPoint.BaseId,
                                    portFacilities, out int hangarCapacity
                                );
                        // Capacity text is only shown when the hangar has capacity. For example,
                        // space 2, capacity 5 and one escort assigned gives " (2/5)" followed by
                        // "(2)" in the gold style.
                        if (hangarCapacity > 0)
                        {
                            hangarSpaceCapacity = " (" + hangarSpace.ToString() + "/" + hangarCapacity.ToString() + ")";
                            // Counts the active ship plus each escort slot that isn't -1. An index
                            // of -1 means no escort in that slot.
                            int shipExceed = 1;
                            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                            {
                                shipExceed++;
                            }
                            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                            {
                                shipExceed++;
                            }
                            hangarSpaceCapacity += string.Format(" <style=\"gold\">({0})</style>", shipExceed);
                        }

                        hangarButton.SetButtonShortDescText("Gen_fac_hangar_shortdes", hangarSpaceCapacity);
                    }

                    // Refreshes the panel's upgrade buttons after the reloads above.
                    clonePanel.UpdateUpgradableButtons();
                });

                // Registered before the type-specific facilities are added, so later refreshes and
                // transitions include this building.
                facilityBuildingDict.Add(cloneButton, clonePanel);

                // Each building first adds its data-driven facilities through
                // ProcessFacilitiesPanel. Dock also adds the hangar when active, Shipyard always
                // adds the construction bay, and Warehouse adds the storage when active.
                switch (buildingType)
                {
                    case Facilities.FacilityTypes.Dock:
                        ProcessFacilitiesPanel(buildingType, clonePanel, cloneButtonNotifyableUI);

                        if (portFacilities.hangarData.IsFacilityActive)
                        {
                            string steamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID);
                            // The hangar's current upgrade level for this port, passed to the
                            // button's upgrade section together with UpgradeShipHangar.
                            int upgradeTime = PlayerManager.Inst.PortFacilities.GetHangarUpgradeTime(steamAssetsName);
                            string hangarSpaceCapacity = "";
                            int hangarSpace = FacilitiesExtension.GetHangarSpace(
                                        steamAssetsName, PlayerManager.Inst.Airship.Location.LocationPoint.BaseId,
                                        portFacilities, out int hangarCapacity
                                    );
                            if (hangarCapacity > 0)
                            {
                                hangarSpaceCapacity = " (" + hangarSpace.ToString() + "/" + hangarCapacity.ToString() + ")";
                                int shipExceed = 1;
                                if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                                {
                                    shipExceed++;
                                }
                                if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                                {
                                    shipExceed++;
                                }
                                hangarSpaceCapacity += string.Format(" <style=\"gold\">({0})</style>", shipExceed);
                            }

                            // The hangar button is stored in the field so that building clicks and
                            // UpgradeShipHangar can reach it.
                            hangarButton = clonePanel.AddFacility(
                            "Hangar",
                            LocalizationManager.Inst.GetLocalizedValue("hangar_header"),
                            LocalizationManager.Inst.GetLocalizedValue("Gen_fac_hangar_shortdes"),
                            LocalizationManager.Inst.GetLocalizedValue("Gen_fac_hangar_fulldes"),
                            facilitieIconGroup.GetSpriteByName("Hangar"),
                            delegate
                            {
                                OpenShipHangar();
                                clonePanel.ClosePopup();
                            },
                            -1, hangarSpaceCapacity
                            );
                            hangarButton.SetButtonBGSprite(GetFacilityBGSpriteByType("Hangar"));
                            hangarButton.SetUpgradableSection(upgradeTime, portFacilities.hangarData, UpgradeShipHangar);
                        }
                        break;
                    case Facilities.FacilityTypes.Shipyard:
                        ProcessFacilitiesPanel(buildingType, clonePanel, cloneButtonNotifyableUI);
                        // Construction bay has no data condition: every port with a Shipyard
                        // building gets it. Choosing it enters the ship editor and closes the
                        // panel.
                        clonePanel.AddFacility(
                            "ConstructionBay",
                            LocalizationManager.Inst.GetLocalizedValue("constructionbay_header"),
                            LocalizationManager.Inst.GetLocalizedValue("Gen_fac_conbay_shortdes"),
                            LocalizationManager.Inst.GetLocalizedValue("Gen_fac_conbay_fulldes"),
                            facilitieIconGroup.GetSpriteByName("Conbay"),
                            delegate
                            {
                                OpenEditor();
                                clonePanel.ClosePopup();
                            },
                            -1, ""
                        ).SetButtonBGSprite(GetFacilityBGSpriteByType("ConstructionBay"));
                        break;
                    case Facilities.FacilityTypes.Warehouse:
                        ProcessFacilitiesPanel(buildingType, clonePanel, cloneButtonNotifyableUI);

                        // Warehouse storage is added only when the port's warehouse data is
                        // active. Its notify UI is registered under the building and also as the
                        // storage panel's root notification.
                        if (portFacilities.warehouseData.IsFacilityActive)
                        {
                            warehouseButton = clonePanel.AddFacility(
                                "WarehouseStorage",
                                LocalizationManager.Inst.GetLocalizedValue("warehousestorage_header"),
                                LocalizationManager.Inst.GetLocalizedValue("Gen_fac_warehouse_shortdes"),
                                LocalizationManager.Inst.GetLocalizedValue("Gen_fac_warehouse_fulldes"),
                                facilitieIconGroup.GetSpriteByName("Warehouse"),
                                delegate
                                {
                                    OpenWarehouseStorage();
                                    clonePanel.ClosePopup();
                                },
                                -1, ""
                            );
                            warehouseButton.SetButtonBGSprite(GetFacilityBGSpriteByType("Warehouse"));
                            warehouseButton.NotifyableUI.SetNotifyKey("WarehouseStorage");
                            cloneButtonNotifyableUI.AddChildNotifyUI(warehouseButton.NotifyableUI);
                            PersistencePanel.Inst.WarehouseStoragePanel.SetupRootNotification(warehouseButton.NotifyableUI);

                            string steamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID);
                            int upgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(steamAssetsName);
                            // A saved level below the table's StartLevel is raised to StartLevel
                            // and written back, so the upgrade section never starts below the
                            // start level.
                            if (upgradeTime < portFacilities.warehouseData.StartLevel)
                            {
                                PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(steamAssetsName, portFacilities.warehouseData.StartLevel);
                                upgradeTime = portFacilities.warehouseData.StartLevel;
                            }

                            warehouseButton.SetUpgradableSection(upgradeTime, portFacilities.warehouseData, UpgradeWarehouseStorage);
                        }
                        break;
                    case Facilities.FacilityTypes.Agrosciences:
                    case Facilities.FacilityTypes.Forestry:
                    case Facilities.FacilityTypes.Geosciences:
                    case Facilities.FacilityTypes.Manufactories:
                    case Facilities.FacilityTypes.Governance:
                    case Facilities.FacilityTypes.CommunityPlaza:
                    case Facilities.FacilityTypes.AteliersRow:
                    case Facilities.FacilityTypes.Aqueduct:
                    case Facilities.FacilityTypes.AecerlianConsulate:
                    case Facilities.FacilityTypes.FleetAdmiralty:
                    case Facilities.FacilityTypes.ProjectGreenerPasture:
                        ProcessFacilitiesPanel(buildingType, clonePanel, cloneButtonNotifyableUI);
                        break;
                }

                // A building with no facilities after processing stays in the dictionary but is
                // hidden, and it doesn't add a wait.
                if (clonePanel.FacilityCount() <= 0)
                {
                    cloneButton.gameObject.SetActive(false);
                }
                else
                {
                    cloneButton.PlayTransitionIn();
                    clonePanel.SortingFacilitiesButton();
                    yield return wait;
                }
            }
        }
        // Keeps the leave-port row after all building buttons in the container's layout order.
        leavePortRowObj.transform.SetAsLastSibling();
        yield return wait;
        // Notifications are triggered only after every child notify UI has been registered above.
        portNotification.TriggerNotifyChild();
        playerPanelNotification.TriggerNotifyChild();
    }

    /// <summary>
    /// Rebuilds one building's facility list from data, and is called both at setup and on refresh.
    /// A facility is active when it has no arrival or departure conditions, or when any one of them
    /// is met. Met conditions whose connection is a Quest also register quest notifications.
    /// </summary>
    private void ProcessFacilitiesPanel(Facilities.FacilityTypes facilityType, FacilityPanel panel, ParentNotifyableUI buildingNotifyUI)
    {
        List<int> currentFacilitiesList = portFacilities.GetFacilitiesList(facilityType.ToString());
        // The panel keeps the list even when it is null. In that case the loop is skipped and no
        // facility is added or removed.
        panel.currentFacilitiesList = currentFacilitiesList;
        if ((currentFacilitiesList != null))
        {
            foreach (var facilityId in currentFacilitiesList)
            {
                // check condition
                var data = portFacilities.GetFacilityDataByIndex(facilityId);
                if (data != null)
                {
                    bool isActiveFacility = false;
                    if (data.Arrivalitemconditions.Count == 0 && data.Departureitemconditions.Count == 0)
                    {
                        isActiveFacility = true;
                    }
                    else
                    {
                        // Every arrival and departure condition is checked with no early exit, so
                        // each met Quest connection gets its own CheckAvailableFacilityQuest call.
                        for (int i = 0; i < data.Arrivalitemconditions.Count; i++)
                        {
                            if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(data.Arrivalitemconditions[i]))
                            {
                                isActiveFacility = true;
                                if (data.Arrivalconnectiontypes[i] == Facilities.FacilityConnectionTypes.Quest)
                                {
                                    CheckAvailableFacilityQuest(data.Arrivalconnectionids[i], facilityType, facilityId);
                                }
                            }
                        }
                        for (int i = 0; i < data.Departureitemconditions.Count; i++)
                        {
                            if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(data.Departureitemconditions[i]))
                            {
                                isActiveFacility = true;
                                if (data.Departureconnectiontypes[i] == Facilities.FacilityConnectionTypes.Quest)
                                {
                                    CheckAvailableFacilityQuest(data.Departureconnectionids[i], facilityType, facilityId);
                                }
                            }
                        }
                    }
                    // Looks up an existing button so that a refresh reuses it instead of adding a
                    // duplicate, or removes it if the facility has become inactive.
                    var facilButton = panel.GetFacilityByID(facilityId);

                    if (isActiveFacility)
                    {
                        string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID);
                        for (int i = 0; i < data.Arrivalconnectiontypes.Count; i++)
                        {
                            // For each active facility with a SupplyStation arrival connection,
                            // the quick-access button's listeners are replaced. When several
                            // qualify, the last one processed is the one the button opens.
                            if (data.Arrivalconnectiontypes[i] == Facilities.FacilityConnectionTypes.SupplyStation)
                            {
                                supplyStationQuickAccessButton.gameObject.SetActive(true);
                                supplyStationQuickAccessButton.onClick.RemoveAllListeners();
                                supplyStationQuickAccessButton.onClick.AddListener(() =>
                                {
                                    StartCoroutine(OnInteractFacility(data, currentPortLocation.PortID, portName, facilityId));
                                });
                            }
                        }
                        //create new ui

                        if (facilButton == null)
                        {
                            // The click stores the pressed button in currentOpenFacility before
                            // starting the enter/departure interaction.
                            FacilityButton newFacilitieButton = panel.AddFacility(
                            data,
                            facilitieIconGroup.GetSpriteByName(data.IconName),
                            (FacilityButton button) =>
                            {
                                currentOpenFacility = button;
                                StartCoroutine(OnInteractFacility(data, currentPortLocation.PortID, portName, facilityId));
                            },
                            facilityId
                            );

                            newFacilitieButton.SetButtonBGSprite(GetFacilityBGSprite(data.ButtonSpriteName));

                            buildingNotifyUI.AddChildNotifyUI(newFacilitieButton.NotifyableUI);


                            // A facility is upgradable only if its upgrade table has at least one
                            // value. The saved level is raised to StartLevel, and written back,
                            // when lower.
                            UpgradableFacilityData upgradableFacilityData = portFacilities.GetUpgradableFacilityDataByIndex(facilityId);

                            if (upgradableFacilityData.UpgradedValue.Count > 0)
                            {
                                int upgradeTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portName, facilityId);
                                if (upgradeTime < upgradableFacilityData.StartLevel)
                                {
                                    PlayerManager.Inst.PortFacilities.SetUpgradableFacilityUpgradeTime(
                                        portName, facilityId, upgradableFacilityData.StartLevel);
                                    upgradeTime = upgradableFacilityData.StartLevel;
                                }
                                // Upgrade handler. It reads the level again on each press, builds
                                // a requirement string from that level's items, and spends the
                                // items only if all are held. Then it advances the level and
                                // refreshes the button. Achievements are checked with the level
                                // from before the upgrade.
                                newFacilitieButton.SetUpgradableSection(upgradeTime, upgradableFacilityData, () =>
                                {
                                    UpgradableFacilityData thisUpgradableData = portFacilities.GetUpgradableFacilityDataByIndex(facilityId);

                                    int upgradeTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portName, facilityId);
                                    if (upgradeTime < thisUpgradableData.StartLevel)
                                    {
                                        PlayerManager.Inst.PortFacilities.SetUpgradableFacilityUpgradeTime(
                                            portName, facilityId, thisUpgradableData.StartLevel);
                                        upgradeTime = thisUpgradableData.StartLevel;
                                    }
                                    string resourceRequireds = "";
                                    // Builds "id>=amount" terms joined by "|". For example, items
                                    // A×3 and B×1 give "A>=3|B>=1" once the trailing "|" is
                                    // removed. This level's item list must be non-empty, because
                                    // Remove would be called at index -1 on an empty string.
                                    for (int requireForOne = 0; requireForOne < thisUpgradableData.ExpansionItemID[upgradeTime].Count; requireForOne++)
                                    {
                                        resourceRequireds += thisUpgradableData.ExpansionItemID[upgradeTime][requireForOne] + ">=" + thisUpgradableData.ExpansionItemAmount[upgradeTime][requireForOne].ToString() + "|";
                                    }
                                    resourceRequireds = resourceRequireds.Remove(resourceRequireds.Length - 1, 1);
                                    if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(
                                            resourceRequireds
                                        ))
                                    {
                                        for (int amount = 0; amount < thisUpgradableData.ExpansionItemID[upgradeTime].Count; amount++)
                                        {
                                            PlayerManager.Inst.Inventory.RemoveItemFromCargo(
                                            thisUpgradableData.ExpansionItemID[upgradeTime][amount],
                                            thisUpgradableData.ExpansionItemAmount[upgradeTime][amount]);
                                        }

                                        PlayerManager.Inst.PortFacilities.UpdateUpgradableFacilityUpgradeTime(portName, facilityId);
                                        PlayerManager.Inst.Inventory.SetDataChanged();
                                        PlayerManager.Inst.PortFacilities.SetDataChanged();
                                        // The currency display is refreshed because spent
                                        // requirement items may include currency.
                                        PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));

                                        int currentUpgradeTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portName, facilityId);
                                        newFacilitieButton.UpdateUpgradeResourceRowList(currentUpgradeTime, thisUpgradableData);
                                        newFacilitieButton.ReloadUpgradeTime(currentUpgradeTime);
                                        CheckBuildFactoryAchievements(upgradeTime, data);

                                        PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_SMALL_BUSINESS"); // More Achievement
                                        AkSoundEngine.PostEvent("Play_Shipyard_Install_Weapon_Big", CameraManager.Inst.MainCamera.gameObject);
                                    }
                                    else
                                    {
                                        Debug.LogWarning("Item required not enough.");
                                    }
                                });
                                //factory hack
                                if ((data.Arrivalconnectiontypes.Count > 0)
                                &&
                                (
                                    data.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory)
                                ))
                                {
                                    var requiredChecker = new FacilityRequiredChecker(() =>
                                    {
                                        string assetName = portName;
                                        int warehouseUpgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(assetName);
                                        if (warehouseUpgradeTime < portFacilities.warehouseData.StartLevel)
                                        {
                                            PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(assetName, portFacilities.warehouseData.StartLevel);
                                            warehouseUpgradeTime = portFacilities.warehouseData.StartLevel;
                                        }
                                        return warehouseUpgradeTime > 0;
                                    });

                                    newFacilitieButton.SetupRequiredSection(LocalizationManager.Inst.GetLocalizedValue("facility_warehouserequire"), requiredChecker);
                                }
                                panel.AddUpgradableButton(newFacilitieButton);
                            }
                        }

                    }
                    else
                    {
                        if (facilButton != null)
                        {
                            // A facility whose conditions are no longer met loses its existing
                            // button. An inactive facility with no button is left as it is.
                            panel.RemoveFacility(facilButton);
                        }
                    }
                }


            }
        }
    }

    /// <summary>
    /// Gives a production achievement only on the first build, when the level before the upgrade is
    /// 0. The factory type is taken from the connection id at the first Factory entry of the
    /// arrival types. The listed types with no achievement just break.
    /// </summary>
    private void CheckBuildFactoryAchievements(int upgradeTime, FacilityData data)
    {
        if (upgradeTime == 0 && data.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory))
        {
            switch (ProductionFacilityDataManager.Inst.GetFactoryTypeByID(
                data.Arrivalconnectionids[data.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Factory)]))
            {
                case FactoryType.Library:
                case FactoryType.Distillery:
                case FactoryType.Laboratory:
                case FactoryType.SawMill:
                case FactoryType.PrintingHouse:
                case FactoryType.Enchanters:
                case FactoryType.ShipyardM:
                    break;

                case FactoryType.Mine:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_MINER");// More Achievement
                    break;
                case FactoryType.Quarry:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_QUARRYMAN");// More Achievement
                    break;
                case FactoryType.LumberCamp:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_FORESTER");// More Achievement
                    break;
                case FactoryType.HuntingCamp:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_CAMPER");// More Achievement
                    break;
                case FactoryType.Pasture:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_PASTURE");// More Achievement
                    break;
                case FactoryType.WaterPlant:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_FISHERMAN");// More Achievement
                    break;
                case FactoryType.Plantation:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_FARMER");// More Achievement
                    break;
                case FactoryType.Masonry:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_MASON");// More Achievement
                    break;
                case FactoryType.Foundry:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_FOUNDER");// More Achievement
                    break;
                case FactoryType.Carpenter:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_CARPENTER");// More Achievement
                    break;
                case FactoryType.Blacksmith:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_SMITH");// More Achievement
                    break;
                case FactoryType.Butcher:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_BUTCHER");// More Achievement
                    break;
                case FactoryType.Farm:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_GROWER");// More Achievement
                    break;
                case FactoryType.Tanner:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_LEATHERMAN");// More Achievement
                    break;
                case FactoryType.GrindMill:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_GRINDER");// More Achievement
                    break;
                case FactoryType.Metalwork:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_SMELTHER");// More Achievement
                    break;
                case FactoryType.Workshop:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_ENGINEER");// More Achievement
                    break;
                case FactoryType.Chemist:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_ALCHEMIST");// More Achievement
                    break;
                case FactoryType.Jeweler:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_JEWELER");// More Achievement
                    break;
                case FactoryType.Weaver:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_FABRICATOR");// More Achievement
                    break;
                case FactoryType.Baker:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_COOK");// More Achievement
                    break;
                case FactoryType.HeavyFactory:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_INDUSTRIALIST");// More Achievement
                    break;
                case FactoryType.Architects:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_DRAUGHTMAN");// More Achievement
                    break;
                case FactoryType.Packager:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_RETIALER");// More Achievement
                    break;
                case FactoryType.Manawork:
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_GOOD_ENCHANTER");// More Achievement
                    break;
            }
        }
    }

    /// <summary>
    /// Loads the background named by the facility data. An empty name, or a sprite that isn't
    /// found, falls back to the default background.
    /// </summary>
    public Sprite GetFacilityBGSprite(string spriteName)
    {
        if (!string.IsNullOrEmpty(spriteName))
        {
            var bgSprite = Resources.Load<Sprite>("FacilityBGImage/T_UI_Facility_" + spriteName);
            if (bgSprite != null)
            {
                return bgSprite;
            }
        }
        return Resources.Load<Sprite>("FacilityBGImage/T_UI_Facility_Default");
    }

    /// <summary>
    /// Like GetFacilityBGSprite but with no empty check. An empty type loads the bare
    /// "T_UI_Facility_" path and falls back to the default if nothing is found there.
    /// </summary>
    public Sprite GetFacilityBGSpriteByType(string facilityType)
    {
        Sprite bgSprite = Resources.Load<Sprite>("FacilityBGImage/T_UI_Facility_" + facilityType);

        if (bgSprite == null)
        {
            bgSprite = Resources.Load<Sprite>("FacilityBGImage/T_UI_Facility_Default");
        }

        return bgSprite;
    }

    /// <summary>
    /// Enter and departure connections run one after the other, each waiting for its panel or
    /// dialog to close. currentOpenFacility is cleared afterwards.
    /// </summary>
    IEnumerator OnInteractFacility(FacilityData data, int portID, string portName, int facilityId)
    {
        yield return StartCoroutine(OnFacilityEnter(data, portID, portName, facilityId));
        yield return StartCoroutine(OnFacilityDeparture(data));
        currentOpenFacility = null;
    }
    IEnumerator OnFacilityEnter(FacilityData data, int portID, string portName, int facilityId)
    {
        // Only the first non-empty arrival condition that is met runs its connection. The loop
        // breaks after that, so later met conditions are ignored.
        for (int i = 0; i < data.Arrivalitemconditions.Count; i++)
        {
            if (data.Arrivalitemconditions[i] != ""
            && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(data.Arrivalitemconditions[i]))
            {
                yield return StartCoroutine(ProceedFacilityConnection(data.Arrivalconnectiontypes[i], data.Arrivalconnectionids[i], portID, portName, facilityId));
                break;
            }
        }

    }
    /// <summary>
    /// Mirrors OnFacilityEnter with the departure arrays. Port id, name and facility id are left at
    /// their defaults, so a Factory departure connection gets -1 and "".
    /// </summary>
    IEnumerator OnFacilityDeparture(FacilityData data)
    {
        for (int i = 0; i < data.Departureitemconditions.Count; i++)
        {
            if (data.Departureitemconditions[i] != ""
            && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(data.Departureitemconditions[i]))
            {
                yield return StartCoroutine(ProceedFacilityConnection(data.Departureconnectiontypes[i], data.Departureconnectionids[i]));
                break;
            }
        }
    }

    /// <summary>
    /// The connection id means something different for each type: a dialog id, a quest line id, a
    /// merchant id, a factory id or a supply station id. Every type except SupplyStation waits
    /// until its panel or conversation closes.
    /// </summary>
    IEnumerator ProceedFacilityConnection(Facilities.FacilityConnectionTypes type, string connectionids, int portID = -1, string portName = "", int facilityId = -1)
    {
        switch (type)
        {
            case Facilities.FacilityConnectionTypes.Dialog:
                NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.Facilities, connectionids); //connectionids = DialogueID
                yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());
                //GUI changed when the dialog is done
                RefreshFacilityBuilding();
                break;
            case Facilities.FacilityConnectionTypes.Quest:
                // Uses currentOpenFacility, which is null when the interaction began from the
                // supply-station quick-access button.
                OpenQuestFacility(connectionids, currentOpenFacility);
                yield return new WaitUntil(() => !facilityQuestPanel.IsPanelActive());
                break;

            case Facilities.FacilityConnectionTypes.Merchant:
                OpenMerchantPanel(connectionids);
                yield return new WaitUntil(() => !PersistencePanel.Inst.IsMerchantPanelActive());
                break;

            case Facilities.FacilityConnectionTypes.Factory:
                OpenFactoryPanel(connectionids, portID, portName, facilityId);
                yield return new WaitUntil(() => !PersistencePanel.Inst.IsFactoryPanelActive());
                break;

            case Facilities.FacilityConnectionTypes.SupplyStation:
                // Returns straight after opening, so the departure connection runs while the
                // supply popup is still open.
                supplyStationPanel.OpenPopup(connectionids);
                break;
        }
    }

    /// <summary>
    /// Close all panel facility panel of this port
    /// </summary>
    IEnumerator ClearFactiliesPanel()
    {

        // Waits one transition interval so the buttons' out transitions can play before both the
        // panels and the buttons are destroyed.
        yield return new WaitForSeconds(transitionInterval);

        foreach (var btnPanel in facilityBuildingDict)
        {
            Destroy(btnPanel.Value.gameObject);
            Destroy(btnPanel.Key.gameObject);
        }
        facilityBuildingDict.Clear();
    }

    /// <summary>
    /// Registers quest notifications for a facility quest line. A line with no save gets a new save
    /// entry, a notification key path of location id, facility type and facility id, a
    /// notification, and a demand check. An existing line gets a notification only when at least
    /// one current demand is met.
    /// </summary>
    private void CheckAvailableFacilityQuest(string questLineID, Facilities.FacilityTypes facilityType, int facilityId)
    {
        var saveData = PlayerManager.Inst.Quests.GetQuestSaveByID(questLineID);
        var questList = QuestManager.Inst.GetQuestListByID(questLineID);

        void SetupQuestNotification(QuestSaveData saveData, QuestList questList)
        {
            // The key path [location id, facility type, facility id] matches the keys set on the
            // port and building notify UIs, so the quest notice shows on the right building and
            // port.
            PlayerManager.Inst.Quests.SetQuestNotificationKey(questList.QuestLineID, new List<string>()
            {
                currentPortLocation.LocationId.ToString(), facilityType.ToString(), facilityId.ToString()
            });
            GUINotificationManager.Inst.AddFacilityQuestNotify(currentPortLocation.LocationId.ToString(), facilityType, facilityId.ToString(),
             saveData.QuestLineID, saveData.CurrentQuest);
            CheckQuestItemDemands(questList, saveData.CurrentQuest);
            PlayerManager.Inst.Quests.SetDataChanged();
        }

        // Finds the quest whose QuestID, parsed as an int, equals the saved current quest, so
        // QuestIDs must be numeric. Each met demand adds 1 to that item's quest progress. Checking
        // stops at the first unmet demand, and the result is true if any demand was met.
        bool CheckQuestItemDemands(QuestList questList, int currentSaveID)
        {
            bool eitherItemEnough = false;
            var itemInTreasury = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Treasury));
            var itemInShipCargo = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip);
            bool demandsStillEnough = true;
            for (int i = 0; i < questList.QuestCount(); i++)
            {
                var quest = questList.GetQuest(i);
                if (int.Parse(quest.QuestID) == currentSaveID)
                {
                    foreach (var item in quest.Demands)
                    {
                        var itemData = GameItemManager.Inst.GetItemData(item.Key);
                        // Currency demands compare the required amount with the held currency
                        // total.
                        if (itemData.Type == GameData.Item.ItemTypes.Currency)
                        {
                            if (item.Value <= PlayerManager.Inst.Inventory.GetCurrency(item.Key))
                            {
                                PlayerManager.Inst.Quests.UpdateProgressQuestItem(item.Key, 1);
                                eitherItemEnough = true;
                            }
                            else
                            {
                                demandsStillEnough = false;
                            }
                        }
                        else if (itemData.Type == GameData.Item.ItemTypes.KeyItem)
                        {
                            // Key items are counted in treasury entries whose value is the item
                            // id, one per entry. For example, a demand of 2 with two such entries
                            // is met on the second entry. If the key item is missing from the
                            // treasury entirely, the check returns false at once, even when an
                            // earlier demand was met.
                            if (itemInTreasury.ContainsValue(item.Key))
                            {
                                int itemCount = 0;
                                foreach (var treasuryItem in itemInTreasury)
                                {
                                    if (treasuryItem.Value == item.Key)
                                    {
                                        itemCount++;
                                    }
                                    if (itemCount >= item.Value)
                                    {
                                        PlayerManager.Inst.Quests.UpdateProgressQuestItem(item.Key, 1);
                                        eitherItemEnough = true;
                                        break;
                                    }
                                }
                                if (itemCount < item.Value)
                                {
                                    demandsStillEnough = false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // Other items are counted the same way in the active ship's cargo. If
                            // the item is missing from cargo, the demand is simply not counted: it
                            // neither returns false nor stops the loop.
                            if (itemInShipCargo.ContainsValue(item.Key))
                            {
                                int itemCount = 0;
                                foreach (var cargoItem in itemInShipCargo)
                                {
                                    if (cargoItem.Value == item.Key)
                                    {
                                        itemCount++;
                                    }
                                    if (itemCount >= item.Value)
                                    {
                                        PlayerManager.Inst.Quests.UpdateProgressQuestItem(item.Key, 1);
                                        eitherItemEnough = true;
                                        break;
                                    }
                                }
                                if (itemCount < item.Value)
                                {
                                    demandsStillEnough = false;
                                }
                            }
                        }
                        if (!demandsStillEnough)
                        {
                            break;
                        }
                    }
                }
            }
            return eitherItemEnough;
        }

        if (saveData == null)
        {
            saveData = PlayerManager.Inst.Quests.AddNewQuestLineData(questList);
            SetupQuestNotification(saveData, questList);
        }
        else if (CheckQuestItemDemands(questList, saveData.CurrentQuest))
        {
            GUINotificationManager.Inst.AddFacilityQuestNotify(currentPortLocation.LocationId.ToString(), facilityType, facilityId.ToString(),
             saveData.QuestLineID, saveData.CurrentQuest);
        }
    }

    /// <summary>
    /// Callback from the context panel's TakeOff prompt. Hiding also unregisters the callback, and
    /// UpdateController registers it again the next time it raises the prompt.
    /// </summary>
    private void PlayTakeOffGuide(bool isShow)
    {
        if (!isShow)
        {
            PersistencePanel.Inst.ContextSensitivePanel.SetContextSensitiveCallback(null);
            leavePortGuideGameObject.SetActive(false);
        }
        else
        {
            leavePortGuideGameObject.SetActive(true);
        }
    }

    /// <summary>
    /// IsReadyToleave also toggles the leave and over-capacity buttons, so a refused leave leaves
    /// the over-capacity button showing.
    /// </summary>
    public void LeavePort()
    {
        if (IsReadyToleave())
        {
            TriggerTransitionOut();
        }
    }

    /// <summary>
    /// Checks each available ship's cargo against its capacity, then the port warehouse against its
    /// level capacity. Any overflow makes the result false. The result also chooses which of the
    /// leave and over-capacity buttons is shown.
    /// </summary>
    public bool IsReadyToleave()
    {
        bool isReadyToLeave = true;
        int currentCargoCapacity = 0;
        int shipCargoCount = 0;

        var airShips = PlayerManager.Inst.Airship.AllAvailableShips();
        for (int i = 0; i < airShips.Count; i++)
        {
            // The ship's index in AllShipsData is the same kind of index that the profile uses for
            // the active and escort ships.
            int shipID = PlayerManager.Inst.Airship.AllShipsData().IndexOf(airShips[i]);
            // Active and escort ships are checked as one fleet: their cargo entries are merged and
            // compared with the combined capacity. This fleet check runs again for each of them
            // and gives the same result each time.
            if (shipID == PlayerManager.Inst.Profile.ActiveShip ||
                shipID == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
                shipID == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                Dictionary<int, string> dict = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip);
                if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                {
                    foreach (var item in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex))
                    {
                        // Entries are merged by key, so an escort entry with the same key as one
                        // already in the dictionary replaces it.
                        dict[item.Key] = item.Value;
                    }
                }
                if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                {
                    foreach (var item in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex))
                    {
                        dict[item.Key] = item.Value;
                    }
                }
                shipCargoCount = InventoryExtension.GetSortedItemsDataDictSize(dict, false);
                // The active ship's capacity comes from its performance system. Escort capacities
                // are summed by hand from frame cargo plus the cargo space of Storage and
                // Protection parts.
                currentCargoCapacity = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();
                if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                {
                    List<PartSaveData> firstEscortShipPartsSaveData = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex, false);
                    int firstEscortCargoCapacity = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                    foreach (PartSaveData item in firstEscortShipPartsSaveData)
                    {
                        BasePartData data = PartManager.Inst.GetPartData(item.Type, item.PartID);
                        if (item.Type == PartTypes.Storage)
                        {
                            firstEscortCargoCapacity += ((StoragePartData)data).CargoSpace;
                        }
                        else if (item.Type == PartTypes.Protection)
                        {
                            firstEscortCargoCapacity += ((ProtectionPartData)data).CargoSpace;
                        }
                    }
                    currentCargoCapacity += firstEscortCargoCapacity;
                }
                if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                {
                    List<PartSaveData> secondEscortShipPartsSaveData = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex, false);
                    int secondEscortCargoCapacity = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                    foreach (PartSaveData item in secondEscortShipPartsSaveData)
                    {
                        BasePartData data = PartManager.Inst.GetPartData(item.Type, item.PartID);
                        if (item.Type == PartTypes.Storage)
                        {
                            secondEscortCargoCapacity += ((StoragePartData)data).CargoSpace;
                        }
                        else if (item.Type == PartTypes.Protection)
                        {
                            secondEscortCargoCapacity += ((ProtectionPartData)data).CargoSpace;
                        }
                    }
                    currentCargoCapacity += secondEscortCargoCapacity;
                }
            }
            else
            {
                // A ship outside the fleet is checked alone, against its frame cargo plus its
                // Storage and Protection part cargo.
                shipCargoCount = InventoryExtension.GetSortedItemsDataDictSize(PlayerManager.Inst.Inventory.GetShipCargoItems(shipID), false);
                List<PartSaveData> shipPartsSaveData = PlayerManager.Inst.Airship.GetShipPart(shipID, false);

                currentCargoCapacity = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[shipID].FrameId);
                foreach (PartSaveData item in shipPartsSaveData)
                {
                    BasePartData data = PartManager.Inst.GetPartData(item.Type, item.PartID);
                    if (item.Type == PartTypes.Storage)
                    {
                        currentCargoCapacity += ((StoragePartData)data).CargoSpace;
                    }
                    else if (item.Type == PartTypes.Protection)
                    {
                        currentCargoCapacity += ((ProtectionPartData)data).CargoSpace;
                    }
                }
            }

            if (shipCargoCount > currentCargoCapacity)
            {
                isReadyToLeave = false;
            }
        }

        int warehouseStorageCount = InventoryExtension.GetSortedItemsDataDictSize(
            PlayerManager.Inst.Inventory.GetItemInLocationAsDict(
                new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Warehouse, currentPortLocation.PortID)
                ));

        var steamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID);
        int warehouseUpgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(steamAssetsName);
        // The warehouse level is raised to StartLevel and saved, the same as in the other
        // warehouse paths, so this check may write data.
        if (warehouseUpgradeTime < portFacilities.warehouseData.StartLevel)
        {
            PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(steamAssetsName, portFacilities.warehouseData.StartLevel);
            warehouseUpgradeTime = portFacilities.warehouseData.StartLevel;
        }
        int warehouseCapaicty = 0;
        if (warehouseUpgradeTime > 0)
        {
            // Level L uses UpgradedValue[L-1]. For example, level 2 allows UpgradedValue[1] items,
            // and level 0 allows none, so any stored item at level 0 blocks leaving.
            warehouseCapaicty = portFacilities.warehouseData.UpgradedValue[warehouseUpgradeTime - 1];
        }

        if (warehouseStorageCount > warehouseCapaicty)
        {
            isReadyToLeave = false;
        }

        leavePortButtonObj.SetActive(isReadyToLeave);

        overCapacityButtonObj.SetActive(!isReadyToLeave);

        return isReadyToLeave;
    }

    /// <summary>
    /// Hides the port UI and every cached island, then switches the mode and camera to BATTLE with
    /// camera control on. BackToShipyard switches them back.
    /// </summary>
    public void SetupSceneToTestDrive()
    {
        PersistencePanel.Inst.PlayTransitionOut();
        SceneCanvasPlayTransitionOut();
        foreach (KeyValuePair<string, PortIsland> port in ports)
        {
            port.Value.gameObject.SetActive(false);
        }
        currentGameMode = GameMode.BATTLE;
        CameraManager.Inst.SwitchModeCamera(GameMode.BATTLE);
        AAFreeCamera.SetAllowFreeCamMode(true);
        InputSystemManager.Inst.SetInternalCameraControl(true);
    }

    /// <summary>
    /// Shows the UI and islands again and returns the mode and camera to PORT.
    /// </summary>
    public void BackToShipyard()
    {
        PersistencePanel.Inst.PlayTransitionIn();
        SceneCanvasPlayTransitionIn();
        foreach (KeyValuePair<string, PortIsland> port in ports)
        {
            port.Value.gameObject.SetActive(true);
        }
        currentGameMode = GameMode.PORT;
        CameraManager.Inst.SwitchModeCamera(GameMode.PORT);
        AAFreeCamera.SetAllowFreeCamMode(true);
    }

    /// <summary>
    /// Stops time at the X1 scale and disables camera, settings and general input before the editor
    /// overlay loads. The overlay scene is loaded only while this scene is active, but the warning
    /// and the how-to-play notices are shown either way.
    /// </summary>
    public void OpenEditor()
    {
        LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1);
        LocalTimeManager.SetTimeEnable(false);

        InputSystemManager.Inst.SetInternalCameraControl(false);
        PersistencePanel.Inst.SetInteractableSettingButton(false);
        InputSystemManager.Inst.SetInternalGeneralControl(false);

        warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_enteringtheshipyard"));
        if (gameObject.scene == SceneManager.GetActiveScene())
        {
            sceneController.LoadSceneOverlay("Shipyard");
            AkSoundEngine.PostEvent("Play_Transit_Enter_Shipyard", CameraManager.Inst.MainCamera.gameObject);
        }

        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("023");
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("022");
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("021");
    }

    public void OpenShipInformation()
    {
        PersistencePanel.Inst.OpenPlayerShipInformation();
    }

    public void OpenTeasuary()
    {
        PersistencePanel.Inst.OpenTeasuary();
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("111");

    }

    public void OpenShipCargo()
    {
        PersistencePanel.Inst.OpenShipCargo();
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("111");

    }

    public void OpenShipHangar()
    {
        AkSoundEngine.PostEvent("Play_Transit_Enter_Dock", CameraManager.Inst.MainCamera.gameObject);
        PersistencePanel.Inst.OpenShipRoster();
    }

    /// <summary>
    /// Hangar upgrade, following the same steps as the data-driven upgrade handler: raise the level
    /// to StartLevel, build the "id&gt;=amount|..." requirement from the current level, and spend
    /// the items only if all are held. Then advance and refresh. hangarButton must already have
    /// been created by the Dock building.
    /// </summary>
    public void UpgradeShipHangar()
    {
        var steamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID);
        int upgradeTime = PlayerManager.Inst.PortFacilities.GetHangarUpgradeTime(steamAssetsName);
        if (upgradeTime < portFacilities.hangarData.StartLevel)
        {
            PlayerManager.Inst.PortFacilities.SetHangarUpgradeTime(steamAssetsName, portFacilities.hangarData.StartLevel);
            upgradeTime = portFacilities.hangarData.StartLevel;
        }
        string resourceRequireds = "";
        // ExpansionItemID is indexed by the current level, so this level needs an entry with at
        // least one item.
        for (int requireForOne = 0; requireForOne < portFacilities.hangarData.ExpansionItemID[upgradeTime].Count; requireForOne++)
        {
            resourceRequireds += portFacilities.hangarData.ExpansionItemID[upgradeTime][requireForOne] + ">=" + portFacilities.hangarData.ExpansionItemAmount[upgradeTime][requireForOne].ToString() + "|";
        }
        resourceRequireds = resourceRequireds.Remove(resourceRequireds.Length - 1, 1);

        if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(
                resourceRequireds
            ))
        {
            for (int amount = 0; amount < portFacilities.hangarData.ExpansionItemID[upgradeTime].Count; amount++)
            {
                PlayerManager.Inst.Inventory.RemoveItemFromCargo(
                portFacilities.hangarData.ExpansionItemID[upgradeTime][amount],
                portFacilities.hangarData.ExpansionItemAmount[upgradeTime][amount]);
            }

            PlayerManager.Inst.PortFacilities.UpdateHangarUpgradeTime(steamAssetsName);

            PlayerManager.Inst.Inventory.SetDataChanged();
            PlayerManager.Inst.PortFacilities.SetDataChanged();

            PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));
            int currentUpgradeTime = PlayerManager.Inst.PortFacilities.GetHangarUpgradeTime(steamAssetsName);
            hangarButton.UpdateUpgradeResourceRowList(currentUpgradeTime, portFacilities.hangarData);
            hangarButton.ReloadUpgradeTime(currentUpgradeTime);

            AkSoundEngine.PostEvent("Play_Shipyard_Install_Weapon_Big", CameraManager.Inst.MainCamera.gameObject);
        }
        else
        {
            Debug.LogWarning("Item required not enough.");
        }
    }

    public void OpenOfficerCarrer()
    {
        PersistencePanel.Inst.OpenOfficerCareer("");
    }

    /// <summary>
    /// Sets up the shared quest panel with the port, the parent button and the quest line before
    /// opening it. ProceedFacilityConnection waits until the panel is no longer active.
    /// </summary>
    public void OpenQuestFacility(string questLineID, FacilityButton facilityButton)
    {
        facilityQuestPanel.SetPortRef(currentPortLocation);
        facilityQuestPanel.SetButtonParent(facilityButton);
        facilityQuestPanel.SetupQuestLineID(questLineID);
        facilityQuestPanel.OpenPopup();
    }

    public void OpenWarehouseStorage()
    {
        AkSoundEngine.PostEvent("Play_Transit_Enter_Dock", CameraManager.Inst.MainCamera.gameObject);
        // Opens the ship cargo view with both arguments set to -1.
        PersistencePanel.Inst.OpenShipCargo(-1, -1);
        PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("111");
    }

    public void OpenMerchantPanel(string merchantID)
    {
        PersistencePanel.Inst.OpenMerchantPanel(merchantID, false, currentPortLocation.PortID);
    }

    public void OpenFactoryPanel(string factoryID, int portID, string portName, int facilityId)
    {
        PersistencePanel.Inst.OpenFactoryPanel(factoryID, portID, portName, facilityId);
    }

    /// <summary>
    /// Warehouse storage upgrade, following the same pattern as UpgradeShipHangar. The achievement
    /// fires when the level before the upgrade is the last index of UpgradedValue. For example,
    /// with 4 values, upgrading from level 3 to level 4 gives the largest capacity,
    /// UpgradedValue[3].
    /// </summary>
    public void UpgradeWarehouseStorage()
    {
        var steamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortLocation.PortID);
        int upgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(steamAssetsName);
        if (upgradeTime < portFacilities.warehouseData.StartLevel)
        {
            PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(steamAssetsName, portFacilities.warehouseData.StartLevel);
            upgradeTime = portFacilities.warehouseData.StartLevel;
        }
        string resourceRequireds = "";
        for (int requireForOne = 0; requireForOne < portFacilities.warehouseData.ExpansionItemID[upgradeTime].Count; requireForOne++)
        {
            resourceRequireds += portFacilities.warehouseData.ExpansionItemID[upgradeTime][requireForOne] + ">=" + portFacilities.warehouseData.ExpansionItemAmount[upgradeTime][requireForOne].ToString() + "|";
        }
        resourceRequireds = resourceRequireds.Remove(resourceRequireds.Length - 1, 1);

        if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(
                resourceRequireds
            ))
        {
            for (int amount = 0; amount < portFacilities.warehouseData.ExpansionItemID[upgradeTime].Count; amount++)
            {
                PlayerManager.Inst.Inventory.RemoveItemFromCargo(
                portFacilities.warehouseData.ExpansionItemID[upgradeTime][amount],
                portFacilities.warehouseData.ExpansionItemAmount[upgradeTime][amount]);
            }

            PlayerManager.Inst.PortFacilities.UpdateWarehouseStorageUpgradeTime(steamAssetsName);

            PlayerManager.Inst.Inventory.SetDataChanged();
            PlayerManager.Inst.PortFacilities.SetDataChanged();

            PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));
            int currentUpgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(steamAssetsName);
            warehouseButton.UpdateUpgradeResourceRowList(currentUpgradeTime, portFacilities.warehouseData);
            warehouseButton.ReloadUpgradeTime(currentUpgradeTime);
            // Compared against the level before UpdateWarehouseStorageUpgradeTime advanced it.
            if (upgradeTime == portFacilities.warehouseData.UpgradedValue.Count - 1)
            {
                PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_WE_NEED_SPACE");// More Achievement
            }
            AkSoundEngine.PostEvent("Play_Shipyard_Install_Weapon_Big", CameraManager.Inst.MainCamera.gameObject);
        }
        else
        {
            Debug.LogWarning("Item required not enough.");
        }
    }
    /// <summary>
    /// Reloads the facilities of every building from current data and hides buildings without facilities.
    /// </summary>
    public void RefreshFacilityBuilding()
    {
        // Hidden first, so that ProcessFacilitiesPanel shows it again only if a supply station
        // facility is still active.
        supplyStationQuickAccessButton.gameObject.SetActive(false);
        foreach (var btnPanel in facilityBuildingDict)
        {
            FacilityPanel panel = btnPanel.Value;
            var buttonNotifyableUI = btnPanel.Key.GetComponent<ParentNotifyableUI>();
            // A building button without a ParentNotifyableUI is not reprocessed, but its
            // visibility is still set from its panel's current facility count.
            if (buttonNotifyableUI != null)
            {
                ProcessFacilitiesPanel(panel.CurrentFacilityType, panel, buttonNotifyableUI);
            }
            btnPanel.Key.gameObject.SetActive(panel.FacilityCount() > 0);
        }

        //sorting
        foreach (var btnPanel in facilityBuildingDict)
        {
            btnPanel.Value.SortingFacilitiesButton();
        }
    }

    /// <summary>
    /// Shows the player-panel notification and passes the trigger down to its children.
    /// </summary>
    public override void RefreshOfficerNotification()
    {
        playerPanelNotification.TriggerDisplayNotify();
        playerPanelNotification.TriggerNotifyChild();
    }

    public PortIsland GetPortIsLandDataFromDict(string portid){
        PortIsland preloadPort;
        // Returns null when no island with that stream-asset name is cached.
        ports.TryGetValue(portid, out preloadPort);
        return preloadPort;
    }
}
