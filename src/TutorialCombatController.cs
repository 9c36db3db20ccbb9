/*
 * Runs the combat tutorial as a game mode. On transition in, and only when its own scene is the
 * active one, it locks all whitelisted combat UI, resets server time and lesson data, and switches
 * to the battle camera and combat audio. It then removes the loading screen, waits a frame and
 * starts the lesson, passing itself as the argument. Public methods build the player airship, add
 * officers, spawn enemy ships and toggle UI access and glow by flag. AddPlayerOfficer, and the
 * player-ship steps inside SpawnEnemyShip, need a player ship to exist first. Leaving goes through
 * TransitionToMainMenuSequence, which loads the main menu and then triggers this controller's
 * transition out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using GameData.Officers;
using Narrative;

public class TutorialCombatController : BaseTutorialController {

    /// <summary>
    /// The enum name doubles as the scene name passed to SetSceneActive and UnLoadStreamingScene.
    /// </summary>
    public override string ControllerName => AbstractGameModeController.GameMode.TUTORIAL_COMBAT.ToString();
    [Header("GUI")]
    [SerializeField] BattleUiController battleUi;

    /// <summary>
    /// Raised after an enemy information panel is opened; it is skipped when no listener is
    /// attached.
    /// </summary>
    public UnityAction onOpenEnemyInfoPanel;

	private Airship playerAirship = null;
	
	/// <summary>
	/// Stays null until the first SpawnEnemyShip call, so EnemyAirships can return null before any
	/// enemy exists.
	/// </summary>
	private List<Airship> enemyAirships = null;
	
	public List<Airship> EnemyAirships { get { return enemyAirships; } }
	
	/// <summary>
	/// The setter only replaces the reference; none of the setup done in SpawnPlayerAirship is
	/// applied.
	/// </summary>
	public Airship PlayerAirship { 
		get { return playerAirship; }
		set { playerAirship = value; }
	}

    protected override IEnumerator TransitionTransitionOut() {
        // Undoes the tutorial restrictions set on the way in: both movement directions are allowed
        // again, tutorial UI mode is turned off, the load/save button is re-enabled and the
        // settings close callback is cleared. Only then is this tutorial scene unloaded.
        PlayerManager.Inst.Input.IsAllowBackward = true;
        PlayerManager.Inst.Input.IsAllowForward = true;
        PersistencePanel.Inst.SetEnableUIForTutorial(false);
        PersistencePanel.Inst.InGameSideSettingsPanel.SetEnableLoadSaveBtn(true);
        PersistencePanel.Inst.InGameSideSettingsPanel.SetOnCloseCallback(null);
        sceneController.UnLoadStreamingScene(ControllerName);
        yield break;
    }
    protected override IEnumerator TransitionTransitionIn() {
        // Should only start the tutorial if this tutorial scene is currently active
        if (this.gameObject.scene != SceneManager.GetActiveScene()) {
            yield break;
        }

        PersistencePanel.Inst.EnableQuestLogButton(false);
        PersistencePanel.Inst.SetEnableUIForTutorial(true);
        PersistencePanel.Inst.SpeedControlPanel.SwitchGameMode(AbstractGameModeController.GameMode.TUTORIAL_COMBAT);
        PersistencePanel.Inst.InGameSideSettingsPanel.SetEnableLoadSaveBtn(false);
        // Closing the in-game settings panel runs SetupWhitelistKeyFromCurrentTutorialStep.
        PersistencePanel.Inst.InGameSideSettingsPanel.SetOnCloseCallback(SetupWhitelistKeyFromCurrentTutorialStep);
        // All is ~0, so every HasFlag test passes: every whitelisted control starts
        // non-interactable and every glow starts off.
        SetUIWhiteList(Combat_UI_Flag.All, false);
        SetUIGlow(Combat_UI_Flag.All, false);

        ServerTime.Inst.ResetTime();
        ServerTime.Inst.Init(0, 0);

        currentLesson.ResetData();

        CameraManager.Inst.SwitchModeCamera(AbstractGameModeController.GameMode.BATTLE);
        CameraManager.Inst.GetCurrentCamera().SetUpdateMode(AbstractCamera.UPDATE_MODE.FixedUpdate);

        AbstractGameModeController.currentGameMode = AbstractGameModeController.GameMode.TUTORIAL_COMBAT;

        AkSoundEngine.SetState(SoundManager.MAIN_AUDIO_STATE, SoundManager.MainAudioState.Combat);
        PlayBGM(0);
        AkSoundEngine.SetSwitch("Battle_Intensity", "sw1", CameraManager.Inst.MainCamera.gameObject);

        sceneController.RemoveLoadingScreen();
        // Waits one frame after the loading screen is removed before the lesson starts.
        yield return 0;
        StartShipTutorial();
    }

    public override void BeforeSceneTransition() {}

    public override void AfterSceneTransition() {
        // The scene must be made active before TriggerTransitionIn, because TransitionTransitionIn
        // returns immediately when this object's scene is not the active scene.
        SceneController.Inst.SetSceneActive(ControllerName);
        TriggerTransitionIn();
        AbstractGameModeController.currentGameMode = AbstractGameModeController.GameMode.TUTORIAL_COMBAT;
    }

    public void SpawnPlayerAirship(int shipId, string shipName, Vector3 pos, Vector3 rotation) {
        // Builds the player ship from the ship data and part layout for shipId and parents it
        // under this controller. It is marked as white faction by tag, layer and nav data. It is
        // then registered with the player manager, fleet resource, battle UI and input so the
        // player can control it.
        ShipData data = AirshipManager.Inst.GetShipDataByShipId(shipId);
        List<GameData.ShipParts.PartSaveData> parts = ShipPartLayoutDataManager.Inst.GetShipPartLayout(shipId);

        playerAirship = AirshipManager.Inst.InstantiateAirship(data);
        // Material variant, tint colours and the profile emblem are applied only when the airship
        // has a material component.
        if (playerAirship.airshipMaterial != null) {
            // Init all values and set default colors
            AirshipMaterialVariationData materialVariantData = Resources.Load<AirshipMaterialVariationData>(@"AirshipMaterialVariant/" + AirframesManager.Inst.GetPrefabsidByID(data.FrameId));
            playerAirship.airshipMaterial.InitMaterialVariantInstance(materialVariantData, AirframesManager.Inst.GetMaterialByID(data.FrameId), true);

            playerAirship.airshipMaterial.SetTint1Color(data.ShipColor1);
            playerAirship.airshipMaterial.SetTint2Color(data.ShipColor2);
            playerAirship.airshipMaterial.SetEmblemTex(IconSpriteManager.Inst.GetEmblemTexture(PlayerManager.Inst.Profile.EmblemID), PlayerManager.Inst.Profile.EmblemColor);
        }

        playerAirship.name = "PlayerAirshipTutorial";
        playerAirship.transform.parent = transform;
        playerAirship.transform.gameObject.tag = "WhiteFaction";
        // A non-empty shipName is used as a localization key; an empty one falls back to the
        // localized frame name from the ship data.
        playerAirship.ShipName = shipName != string.Empty ? LocalizationManager.Inst.GetLocalizedValue(shipName) : LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(data.FrameId));
        playerAirship.transform.SetPositionAndRotation(pos, Quaternion.Euler(rotation));

        // The ship starts with no officers; AddPlayerOfficer adds them afterwards.
        playerAirship.Init(data.FrameId, parts, new List<OfficerSaveData>());

        playerAirship.SetColliderLayer(LayerMask.NameToLayer("WhiteAirShip"));

        playerAirship.NavData.SetShipFaction(Faction.WhiteFaction);
        playerAirship.NavData.SetIsInBattle(true);

        playerAirship.PerformanceSystem.SetupCurrentPerformance();
        // Setup player value and recovery speed
        PlayerManager.Inst.Airship.FleetResource.InitializeFleet(new List<Airship>() { playerAirship });
        // The fleet was just built from this single ship, and its current values are forced to
        // their maximum before the resource is shared with the ship.
        PlayerManager.Inst.Airship.FleetResource.ForceApplyFleetCurrentValuesToMax(playerAirship);

        // Use 1 sharedResourceValue for both ally and player fleet
        playerAirship.ResourceSystem.SetFleetResource(PlayerManager.Inst.Airship.FleetResource);

        if (playerAirship.AirshipEffect != null) {
            playerAirship.AirshipEffect.Init(playerAirship.PartSystem.Parts);
        }

        // Setup some state of the player airship
        playerAirship.StateController.SetupFiringChain(new PluggableAI.FiringChainTypes[] { PluggableAI.FiringChainTypes.All, PluggableAI.FiringChainTypes.All, PluggableAI.FiringChainTypes.All, PluggableAI.FiringChainTypes.All });
        playerAirship.StateController.InitBattleOfficerActiveState();
        playerAirship.StateController.SetManualTurnEnable(true);
        playerAirship.StateController.SetManualDirectionEnable(true);
		playerAirship.StateController.SetAirshipState(AirshipManager.Inst.idleState);
		
		playerAirship.ShipAnimation.SetActiveInActiveValueOverDuration(1.0f, 0.0f);

        PlayerManager.Inst.Airship.GetPlayerShipPointer().SetShip(playerAirship);
        playerAirship.StateController.SetFlagship(playerAirship);

		playerAirship.controlMode = AirshipControlMode.Player;

        PlayerManager.Inst.Airship.InitShipIndicatorAndManaDust();

        // Init UI
        PersistencePanel.Inst.InitPlayerAirshipData(data);
        AAFreeCamera.UpdateCurrentPlayerShipFocusTarget();

        playerAirship.ResourceSystem.UpdateResource(0);
        battleUi.SetupPlayerShip(playerAirship, false);
        battleUi.SetupAllyShip(null, false);

        FloatingTextManager.inst.CreateTargetingIndicators(playerAirship);
        // The ship got the idle state above and is switched to the battle state here, through the
        // ship PlayerManager reports, after the UI is set up.
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetAirshipState(AirshipManager.Inst.battleState);
		PlayerManager.Inst.Airship.GetPlayerShip().StateController.InitBattleOfficerActiveState();
        PlayerManager.Inst.Airship.GetPlayerShip().AirshipEffect.EnableShieldSound(true);
		PlayerManager.Inst.Airship.ShipIndicator.ShowIndicator(true);
		FiringArcManager.inst.ShowFiringArc(true);

		PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetActiveInActiveValueOverDuration(1.0f, 0.0f);

        // Player Pointer will be the main pointer to receive input
        PlayerManager.Inst.Input.SetupAirshipPointer(PlayerManager.Inst.Airship.GetPlayerShipPointer());
        PlayerManager.Inst.Input.SetDefaultAction();
        PlayerManager.Inst.Input.SetShipControlEnable(true);
    }

    public void AddPlayerOfficer(int officerID, int level) {
        // Requires SpawnPlayerAirship to have run, since playerAirship is null before that. The
        // officer is built with a fixed UUID of -1 and the given base ID and level.
        var officerToAdd = new OfficerSaveData {
            BaseID = officerID,
            CurrentLevel = level,
            UUID = "-1"
        };
        playerAirship.OfficerSkillSystem.AssignShipOfficer(officerToAdd);
        // After the new officer is assigned, the full officer list is reassigned to the command
        // parts and the officer tabs are rebuilt.
        playerAirship.PartSystem.AssignOfficersToCommand(playerAirship.OfficerSkillSystem.Officers);
        PersistencePanel.Inst.OfficerTabsPanel.Init();
    }

    public void SpawnEnemyShip(int shipId, Vector3 pos, Vector3 rotation) {
        // Each call adds one enemy to the shared list and then hands the whole list to the
        // player's state controller and the battle UI; on the second call, for example, both
        // receive a list of two ships. The player ship must already be registered with
        // PlayerManager.
        if (enemyAirships == null) {
			enemyAirships = new List<Airship>();
		}

        ShipData data = AirshipManager.Inst.GetShipDataByShipId(shipId);

        Airship enemyAirship = AirshipManager.Inst.InstantiateAirship(data);

        enemyAirship.name = "DummyShip";
        enemyAirship.ShipName = data.GetShipName();

        enemyAirship.transform.gameObject.tag = "BlackFaction";
        enemyAirship.gameObject.AddComponent<MoveAbleObject>();
        enemyAirship.Init(data.FrameId, shipId);

        enemyAirship.SetColliderLayer(LayerMask.NameToLayer("BlackAirShip"));

        enemyAirship.NavData.SetShipFaction(Faction.BlackFaction);
		enemyAirship.NavData.SetIsPlayer(false);
		enemyAirship.NavData.SetIsInBattle(true);

        enemyAirship.transform.SetPositionAndRotation(pos, Quaternion.Euler(rotation));

        enemyAirship.ResourceSystem.ForceResetResource();
        
        enemyAirship.NavData.SetIsInBattle(true);

        enemyAirships.Add(enemyAirship);
        FloatingTextManager.inst.AddAirship(enemyAirship);
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetupEnemyShip(enemyAirships);
        enemyAirship.StateController.SetFlagship(enemyAirship);

        // Set up enemy target indicators
        battleUi.SetupEnemyShip(enemyAirships, false);
    }

    private void StartShipTutorial() {
        // Plays the battle start sound, resets which sinking reasons the kill feed has reported,
        // and plays the UI transitions. It then starts the lesson and schedules the free camera
        // one second later.
        AkSoundEngine.PostEvent("Play_Transit_Start_Battle", CameraManager.Inst.MainCamera.gameObject);

        KillFeedManager.inst.ResetAlreadyReportedShipSinkReason();
        battleUi.PlayTransitionIn();
        PersistencePanel.Inst.PlayTransitionIn();
        SceneCanvasPlayTransitionIn();

        currentLesson.StartTutorial(this);
        StartCoroutine(DelayFocusCameraToPlayerShip());
    }

    private IEnumerator DelayFocusCameraToPlayerShip() {
        // After one second the free camera is allowed and switched on, and battle intensity moves
        // from sw1, set on transition in, to sw2.
        yield return new WaitForSeconds(1f);
        AAFreeCamera.SetAllowFreeCamMode(true);
        CameraManager.Inst.GetCurrentCamera().SwitchToFreeCamMode();
        AkSoundEngine.SetSwitch("Battle_Intensity", "sw2", CameraManager.Inst.MainCamera.gameObject);
    }

    public void ShowEnemyShipInformation(ShipBattlePanel panel) {
        // Panels without a bound airship are ignored, and the callback is not raised for them.
        if (panel.BindedAirship == null) {
            return;
        }
        
        PersistencePanel.Inst.OpenEnemyShipInformation(panel.BindedAirship);
        onOpenEnemyInfoPanel?.Invoke();
    }
        
    public void ShowPlayerShipInformation() {
        PersistencePanel.Inst.OpenPlayerShipInformation();
    }

    protected override IEnumerator TransitionToMainMenuSequence() {
        // Leaves the tutorial for the main menu. Time scale goes back to X1, controls and the free
        // camera are turned off, the loading screen and out-transitions are shown, and sounds are
        // stopped. One second later come the summary panel with the tutorial-complete text,
        // unloading of game scenes, a player reset and loading of the main menu overlay.
        PlayerManager.Inst.Officers.CheckAllOfficerChapterRegister(null);

        // Transition game to main menu
        LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, true);
        AbstractGameModeController currentActiveController = SceneController.Inst.GetCurrentActiveController();
        currentActiveController.SetTransitionToGameMode(AbstractGameModeController.GameMode.MAINMENU);

        PlayerManager.Inst.Input.SetShipControlEnable(false);
        AAFreeCamera.SetAllowFreeCamMode(false);
        SceneController.Inst.ShowLoadingScreen();
        SceneController.Inst.GetCurrentActiveController().SceneCanvasPlayTransitionOut();
        PersistencePanel.Inst.EnemyOfficerTabsPanel.PlayTransitionOut();
        PersistencePanel.Inst.FullScreenVFX.ResetFullScreenVFX();
        AkSoundEngine.StopAll(CameraManager.Inst.MainCamera.gameObject);

        // Autosave runs only when the active controller's mode is none of BATTLE, PVP and
        // TUTORIAL_COMBAT; for those modes both officer tab panels end their battle instead.
        if (currentActiveController.CurrentGameMode != AbstractGameModeController.GameMode.BATTLE && 
            currentActiveController.CurrentGameMode != AbstractGameModeController.GameMode.PVP && currentActiveController.CurrentGameMode != AbstractGameModeController.GameMode.TUTORIAL_COMBAT) {
            PlayerManager.Inst.TriggerAutoSave();
        } else {
            PersistencePanel.Inst.OfficerTabsPanel.EndBattle();
            PersistencePanel.Inst.EnemyOfficerTabsPanel.EndBattle();
        }

        yield return new WaitForSeconds(1f);

        PersistencePanel.Inst.DisplayBattleSummaryPanel(true, null, 0f, LocalizationManager.Inst.GetLocalizedValue("tutorial_complete"));

        SceneController.Inst.UnloadAllGameScene();
        PlayerManager.Inst.ResetPlayer();
        SceneController.Inst.LoadSceneOverlay(AbstractGameModeController.GameMode.MAINMENU.ToString());

        PersistencePanel.Inst.PlayTransitionOut();

        if (NarrativeManager.Inst) {
            NarrativeManager.Inst.ClearDialogueQueueOnDeathLoadMainMenu();
        }

        MainMenuController mainMenu;
        // Polls once per frame until a controller registered under the main menu name exists and
        // is a MainMenuController.
        while ((mainMenu = SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.MAINMENU.ToString()) as MainMenuController) == null) {
            yield return null;
        }
        // The tutorials list is opened only when leaving from the combat tutorial mode.
        if(currentActiveController.CurrentGameMode == AbstractGameModeController.GameMode.TUTORIAL_COMBAT) {
            mainMenu.OpenTutorials();
        }
        
        PersistencePanel.Inst.PlayTransitionOut();
        InputSystemManager.Inst.SetAllMapping(true);
        mainMenu.AfterSceneTransition();

        // One second later this controller's transition out is triggered and the loading screen is
        // removed.
        yield return new WaitForSeconds(1);
        TriggerTransitionOut();
        SceneController.Inst.RemoveLoadingScreen();
    }

    /// <summary>
    /// Bit flags selecting combat UI elements, combined with |; for example, Settings | EnemyInfo
    /// is 1 | 4 = 5. All is ~0, with every bit set, so it matches every element.
    /// </summary>
    [System.Flags]
    public enum Combat_UI_Flag {
        None = 0,
        All = ~0,
        Settings = 1 << 0,
        PlayerInfo = 1 << 1,
        EnemyInfo = 1 << 2,
        TimeControl = 1 << 3,
        FiringArc = 1 << 4,
        FiringPresets = 1 << 5,
        EnemySelection = 1 << 6,
    }

    public void SetUIWhiteList(Combat_UI_Flag uiflag, bool enable) {
        // Each set flag toggles the interactability of its element, while elements whose flags are
        // clear keep their current state. TimeControl switches time control through
        // LocalTimeManager.
        if (uiflag.HasFlag(Combat_UI_Flag.Settings)) {
            PersistencePanel.Inst.SetInteractableSettingButton(enable);
        }
        if (uiflag.HasFlag(Combat_UI_Flag.PlayerInfo)) {
            battleUi.SetInteractPlayerInfoPanel(enable);
        }
        if (uiflag.HasFlag(Combat_UI_Flag.EnemyInfo)) {
            battleUi.SetInteractEnemyInfoPanel(enable);
        }
        if (uiflag.HasFlag(Combat_UI_Flag.TimeControl)) {
            LocalTimeManager.SetTimeEnable(enable);
        }
        if (uiflag.HasFlag(Combat_UI_Flag.FiringArc)) {
            battleUi.SetInteractPlayerInfoFiringChains(enable);
        }
        if (uiflag.HasFlag(Combat_UI_Flag.FiringPresets)) {
            battleUi.SetInteractPlayerInfoFiringPresets(enable);
        }
        if (uiflag.HasFlag(Combat_UI_Flag.EnemySelection)) {
            battleUi.SetInteractEnemySelections(enable);
        }
    }
    public void SetUIGlow(Combat_UI_Flag uiflag, bool enable) {
        // Only TimeControl and EnemyInfo have glow effects; any other bits are ignored.
        if (uiflag.HasFlag(Combat_UI_Flag.TimeControl)) {
            PersistencePanel.Inst.SetPauseButtonGlowForTutorial(enable);
        }
        if (uiflag.HasFlag(Combat_UI_Flag.EnemyInfo)) {
            battleUi.SetEnemyInfoButtonGlowForTutorial(enable);
        }
    }
}
