/*
 * Runs the game-over screen and the return to play. Initialize wires the buttons, and ShowGameOver
 * hides the in-game HUD and shows the panel. A load, from a chosen slot through LoadGame or from
 * the latest slot through LoadAutoSave, tears down the current session, loads player data and runs
 * TransitionToGamePlay. That coroutine streams in the travel scene and waits for its controller.
 * It then runs StartGameAtPort or StartGameAtBattle for the saved mode before removing the loading
 * screen and restoring the HUD.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Narrative;

public class GameOverManager : MonoBehaviour
{
	[SerializeField]
	private SaveLoadPanel loadGamePanel;
	[SerializeField]
	private UiTransitionComponent gameOverPanel;
	[SerializeField]
	private UiTransitionComponent exitConfirmPanel;

	[Header("Buttons")]
	[SerializeField]
	private Button loadAutoSave;
	[SerializeField]
	private Button loadGame;
	[SerializeField]
	private Button mainMenu;
	[SerializeField]
	private Button gotoMenu;
	[SerializeField]
	private Button exitConfirm;

	/// <summary>
	/// Handle of the slot-load coroutine started by LoadGame; it is never set back to null, so
	/// after the first slot load every later LoadGame stops all coroutines on this component first.
	/// </summary>
	private Coroutine transitioningToGameplay;

	/// <summary>
	/// Each call adds another listener to every button, so this must run once per instance.
	/// </summary>
	public void Initialize()
    {
        loadAutoSave.onClick.AddListener(() => LoadAutoSave());

        loadGame.onClick.AddListener(() => loadGamePanel.OpenPopup());  //show save slot

        mainMenu.onClick.AddListener(() => ShowExitConfirmPanel());    // show popup exit confirmation

        exitConfirm.onClick.AddListener(() =>
        {
            HideExitConfirmPanel();
        });

        // Shows the loading screen before hiding both panels, then lets PersistencePanel carry out
        // the move to the main menu.
        gotoMenu.onClick.AddListener(() =>
        {
            SceneController.Inst.ShowLoadingScreen(null);
            HideExitConfirmPanel();
            HideGameOver();
            PersistencePanel.Inst.TransitionToMainMenuOnDeath(null);
        });
    }

	public void ShowGameOver()
    {
		// The HUD plays out and save slot data is refreshed before the game-over panel appears.
		PersistencePanel.Inst.PlayTransitionOut();

		loadGamePanel.InitSaveSlotData();
		gameOverPanel.PlayTransitionIn();
	}

	public void LoadGame(string slot, UnityEngine.Events.UnityAction callback)
	{
        if (transitioningToGameplay != null)
            StopAllCoroutines();

        transitioningToGameplay = StartCoroutine(OnClickLoadGame(slot, callback));
    }

    private IEnumerator OnClickLoadGame(string slot, UnityEngine.Events.UnityAction callback)
    {
        // Input is disabled and the current scenes cleared and unloaded before LoadAllPlayerData
        // fills the reset player with the slot's data.
        if (NarrativeManager.Inst != null)
            NarrativeManager.Inst.ClearDialogueQueueOnDeathLoadMainMenu();

        PersistencePanel.Inst.InGameSideSettingsPanel.ClosePopup();
        InputSystemManager.Inst.SetGlobalInputControl(false);

        PersistencePanel.Inst.ClearSceneOnDeath();

        PlayerManager.Inst.ResetPlayer();

        SceneController.Inst.UnloadAllGameScene(true);
        MessageSystem.GetInstance().ClearMessage();

        loadGamePanel.ClosePopup();

        PlayerManager.Inst.LoadAllPlayerData(slot);

        HideGameOver();

        // The callback runs only after the whole transition into gameplay has finished.
        yield return StartCoroutine(TransitionToGamePlay());

        callback?.Invoke();
    }

	private void ShowExitConfirmPanel()
    {
        exitConfirmPanel.PlayTransitionIn();
	}

    private void HideExitConfirmPanel()
    {
        exitConfirmPanel.PlayTransitionOut();
	}

    private void HideGameOver()
    {
        gameOverPanel.PlayTransitionOut();
	}

    /// <summary>
    /// Runs the same teardown as OnClickLoadGame but is not tracked; a later LoadGame stops it
    /// only when a tracked load is also running.
    /// </summary>
    private void LoadAutoSave()
    {
        if (NarrativeManager.Inst != null)
            NarrativeManager.Inst.ClearDialogueQueueOnDeathLoadMainMenu();
        
        PersistencePanel.Inst.InGameSideSettingsPanel.ClosePopup();
		InputSystemManager.Inst.SetGlobalInputControl(false);

		PersistencePanel.Inst.ClearSceneOnDeath();

		PlayerManager.Inst.ResetPlayer();

		SceneController.Inst.UnloadAllGameScene(true);

		// Unlike OnClickLoadGame, this path does not clear the MessageSystem, and it takes the
		// slot name from the save panel's latest slot.
		string lastest = loadGamePanel.GetLastestSaveSlot();
		
		PlayerManager.Inst.LoadAllPlayerData(lastest);

		HideGameOver();
        
		StartCoroutine(TransitionToGamePlay());
	}

	private IEnumerator TransitionToGamePlay()
    {
		PersistencePanel.Inst.EnableQuestLogButton(true);
		PersistencePanel.Inst.InGameSideSettingsPanel.EnableSaveButton(true);

		SceneController.Inst.ShowLoadingScreen(null);
		// Real-time waits here and below hold even when timeScale is zero.
		yield return new WaitForSecondsRealtime(1f);

		PlayerManager.Inst.InitPlayerInGameData();
		SceneController.Inst.LoadStreamingScene(AbstractGameModeController.GameMode.TRAVEL.ToString());

		TravelController travelController;

		// Polls once per frame until the streamed travel scene has registered a TravelController.
		while (true)
		{
			travelController = SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.TRAVEL.ToString()) as TravelController;

			if (travelController == null)
			{
				yield return null;
			}
			else
			{
				break;
			}
		}

		if(PlayerManager.Inst.GameSession.LastLocation == 200060)
        {
            travelController.SetTravelIntro();
		}
	
		// The travel controller must finish initializing before cameras switch and the mode
		// coroutines read its locations.
		yield return new WaitUntil(() => travelController.IsInitialized);

		CameraManager.Inst.SwitchModeCamera(AbstractGameModeController.GameMode.TRAVEL);
		CameraManager.Inst.GetCurrentCamera().SetUpdateMode(AbstractCamera.UPDATE_MODE.FixedUpdate);
		SceneController.Inst.SetSceneActive(AbstractGameModeController.GameMode.TRAVEL.ToString());

		//Tracking ShowVisitedPortMerchant
		ItemTrackingManager.Inst.TrackingPlayerVisitedPortMerchant();

		// PORT and BATTLE each run their own setup coroutine to completion; other saved modes
		// continue straight on from the travel scene.
		AbstractGameModeController.GameMode startGameMode = (AbstractGameModeController.GameMode)PlayerManager.Inst.GameSession.CurrentGameMode;

		switch (startGameMode)
		{
			case AbstractGameModeController.GameMode.PORT:
				yield return StartCoroutine(StartGameAtPort());
				break;
			case AbstractGameModeController.GameMode.BATTLE:
				yield return StartCoroutine(StartGameAtBattle());
				break;
		}

		// Ship state is -1 for title screen, port and main menu, 1 for travel and battle, and
		// stays 0 for any other mode.
		float activeStatusShip = 0;
		switch (startGameMode)
		{
			case AbstractGameModeController.GameMode.TITLESCREEN:
			case AbstractGameModeController.GameMode.PORT:
			case AbstractGameModeController.GameMode.MAINMENU:
				activeStatusShip = -1;
				break;
			case AbstractGameModeController.GameMode.TRAVEL:
			case AbstractGameModeController.GameMode.BATTLE:
				activeStatusShip = 1;
				break;
		}

		PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetActiveInActiveValueOverDuration(activeStatusShip, 0);
		yield return new WaitForSecondsRealtime(0.5f);

		AkSoundEngine.PostEvent("Stop_Welcome", CameraManager.Inst.MainCamera.gameObject);
		PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetEngineSoundState(true);		
		yield return new WaitForSecondsRealtime(1f);

		SceneController.Inst.RemoveLoadingScreen();
		SoundManager.Inst.PlayGUISfx(SfxEnum.Play_Transit_Start_Game);

		yield return new WaitForSecondsRealtime(1f);

		HideGameOver();

		PersistencePanel.Inst.PlayTransitionIn();

		// The active controller is read before the extra port wait, and it is the one told to
		// transition into the saved mode.
		var current = SceneController.Inst.GetCurrentActiveController();
		if (startGameMode == AbstractGameModeController.GameMode.PORT)
		{
			yield return new WaitForSecondsRealtime(1f);
		}

		ObjectivePanel.Inst.ShowCurrentObjectiveOnLoad();

		current.SetTransitionToGameMode(startGameMode);
		current.AfterSceneTransition();
	}

	private IEnumerator StartGameAtPort()
    {
        CameraManager.Inst.SetEnableEnvironment(false);

        var travel = SceneController.Inst.GetGameController<TravelController>();

        // GetLocationById below resolves the saved location through the travel controller, so it
        // must be initialized first.
        yield return new WaitUntil(() => travel.IsInitialized);

		//move ship to lastest port
		PlayerManager.Inst.Airship.Location.LocationPoint = travel.GetLocationById(PlayerManager.Inst.GameSession.LastLocation);

		// Checks once per real-time second until the port scene's controller exists.
		while (SceneController.Inst.GetGameController<PortController>() == null)
		{
			yield return new WaitForSecondsRealtime(1f);
		}

		var portData = (PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint);

		PlayerManager.Inst.Airship.GetPlayerShip().MovementSystem.SetRotation(portData.DockPoint.rotation);
		PlayerManager.Inst.Airship.PlayerAnimation.transform.position = portData.DockPoint.position;

		SceneController.Inst.SetSceneActive(AbstractGameModeController.GameMode.PORT.ToString());

        // Wait until port scene is ready to proceed
		bool isLoadPortFinished = false;
        // Relies on the SetSceneActive call above having made the port controller the current
        // active one.
        PortController portController = SceneController.Inst.GetCurrentActiveController() as PortController;
        string portStreamingPath = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portData.PortID);

        // Streaming starts only if the controller has not begun it. Rendering always starts, and
        // its callback signals completion through isLoadPortFinished.
        if (!portController.IsStreamload)
            portController.StartLoadStreamAssets(portStreamingPath);

        portController.StartRenderPort(portStreamingPath, () => {
            // Move ship to port directly when it's position is at 0,0
            PortIsland portIslandData = portController.GetPortIsLandDataFromDict(portStreamingPath);

            if (portIslandData)
            {
                // The ship takes the island's x and z, with height 0.
                PlayerManager.Inst.Airship.GetPlayerShip().transform.localPosition = new Vector3(portIslandData.transform.position.x, 0, portIslandData.transform.position.z);
            }
            else
            {
                Debug.LogError(string.Format("{0} StartGameAtPort can't get {1} from port island from port controller dict", this.GetType(), portStreamingPath).InColor(Color.red));
            }

            isLoadPortFinished = true;
		});

		while (!isLoadPortFinished)
		{
            yield return null;
		}

		CameraManager.Inst.SwitchModeCamera(AbstractGameModeController.GameMode.PORT);

        yield break;
	}

	private IEnumerator StartGameAtBattle()
    {
        CameraManager.Inst.SetEnableEnvironment(false);

        TravelController travel = SceneController.Inst.GetGameController<TravelController>();
        yield return new WaitUntil(() => travel.IsInitialized);

        travel.encounterManager.InitEncounterLocations(false);

        PlayerManager.Inst.Airship.Location.LocationPoint = travel.GetLocationById(PlayerManager.Inst.GameSession.LastLocation);

		// A saved id with no existing location is rebuilt from the id. For 300005, 300005 % 300000
		// = 5 picks random encounter entry 5. For 200005, the first test fails (200005 % 300000 =
		// 200005), and 200005 % 200000 = 5 picks scripted encounter entry 5.
		if (PlayerManager.Inst.Airship.Location.LocationPoint == null)
		{
			if(PlayerManager.Inst.GameSession.LastLocation % 300000 < 100000)
            {
				RandomEncounterData data = RandomEncounterDataManager.Inst.RandomEncounterDataList[(PlayerManager.Inst.GameSession.LastLocation - 300000)];

				EncounterLocationPoint encounterLocation = travel.encounterManager.CreateEncounterLocation(data);
                // Adding only when the BaseId is absent avoids the duplicate-key exception of
                // Dictionary.Add.
                if(!travel.encounterManager.RandomEncounterLocations.ContainsKey(encounterLocation.BaseId))
                {
					travel.encounterManager.RandomEncounterLocations.Add(encounterLocation.BaseId, encounterLocation);
				}
                
				// The encounter is placed at a world point from GetWorldCoordRandomAroundPlayer,
				// given its interaction range.
				encounterLocation.SetWorldCoordOriginPosition(travel.encounterManager.GetWorldCoordRandomAroundPlayer(encounterLocation.InteractRange));
				PlayerManager.Inst.Airship.Location.LocationPoint = encounterLocation;
			}
			else if(PlayerManager.Inst.GameSession.LastLocation % 200000 < 100000)
            {
				ScriptedEncounterData data = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList[(PlayerManager.Inst.GameSession.LastLocation - 200000)];

				EncounterLocationPoint encounterLocation = travel.encounterManager.CreateEncounterLocation(data);
				if (!travel.encounterManager.ScriptedEncounterLocations.ContainsKey(encounterLocation.BaseId))
				{
					travel.encounterManager.ScriptedEncounterLocations.Add(encounterLocation.BaseId, encounterLocation);
				}

				encounterLocation.SetWorldCoordOriginPosition(travel.encounterManager.GetWorldCoordRandomAroundPlayer(encounterLocation.InteractRange));
				PlayerManager.Inst.Airship.Location.LocationPoint = encounterLocation;
			}
		}
		else
		{
			// A location that already exists is likewise repositioned around the player.
			PlayerManager.Inst.Airship.Location.LocationPoint.SetWorldCoordOriginPosition(travel.encounterManager.GetWorldCoordRandomAroundPlayer(PlayerManager.Inst.Airship.Location.LocationPoint.InteractRange));
		}

		while (SceneController.Inst.GetGameController<BattleController>() == null)
		{
			yield return new WaitForSecondsRealtime(1f);
		}

        var location = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;

		// Battle points start a conversation or a battle according to their encounter type; other
		// encounter points use their default interaction.
		if (location is BattleLocationPoint battlePoint)
        {
			if (battlePoint.EncounterType == EncounterLocationPoint.EncounterTypes.CONVERSATION)
			{
				battlePoint.Interaction(EncounterLocationPoint.EncounterTypes.CONVERSATION);
			}
			else
			{
				battlePoint.Interaction(EncounterLocationPoint.EncounterTypes.BATTLE);
			}
		}
        else
        {
			location.Interaction();
		}

		// The battle scene and camera are activated only after the interaction has started.
		SceneController.Inst.SetSceneActive(AbstractGameModeController.GameMode.BATTLE.ToString());
		CameraManager.Inst.SwitchModeCamera(AbstractGameModeController.GameMode.BATTLE);
	}
}
