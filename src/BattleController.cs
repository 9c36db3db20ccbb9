/*
 * Runs the battle game mode: it sets up an encounter when the mode is entered, updates it each
 * frame, and tears it down on exit. TransitionTransitionIn reads the player airship's location
 * point into currentEncounterLocation and sets up ships for a battle, trade, conversation or
 * harvestable encounter. It then waits for the start conversation, and OnConversationEnd either
 * starts the fight or skips to the result. Later methods read currentEncounterLocation, so they
 * depend on transition-in having set it. TransitionTransitionOut restores the physics step,
 * disables input, waits for the ship's exit animation, switches scene and re-enables the location
 * point.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Narrative;

public class BattleController : AbstractGameModeController
{
	[Header("GUI")]
	[SerializeField]
	BattleObjectivePanel battleObjectivePanel;

	/// <summary>
	/// Number of waypoints on the battle orbit ring; with 40 the angle step is 2π/40 ≈ 0.157 rad,
	/// or 9 degrees.
	/// </summary>
	private int orbitVertexCount = 40;

	EncounterLocationPoint currentEncounterLocation;
	/// <summary>
	/// Null when the player's location point is not an encounter point.
	/// </summary>
	public EncounterLocationPoint CurrentEncounterLo { get { return currentEncounterLocation; } }

	/// <summary>
	/// Set true only by the callback that runs after the battle objective panel's delayed intro,
	/// and set false again on transition out.
	/// </summary>
	public bool BattleUIIsFinishedTransition { get; private set; }

	public override string ControllerName
	{
		get
		{
			return GameMode.BATTLE.ToString();
		}
	}

    /// <summary>
    /// While any popup is open or a switch to another mode is pending, the fire-weapon and
    /// battle-movement prompts are cancelled every frame.
    /// </summary>
    public override void UpdateController()
    {
        base.UpdateController();
        WorldOriginManager.Inst.UpdateWorldOrigin();
        GameManager.inst.UpdateBattleManager();

        if (PersistencePanel.Inst.GetFirstPopup() != null || AbstractGameModeController.nextGamemode != AbstractGameModeController.GameMode.BATTLE)
        {
            if (PersistencePanel.Inst.ContextSensitivePanel.CurrentContextType == ContextSensitivePanel.ContextTypes.FireWeapon)
            {
                PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.FireWeapon);
            }

            if (PersistencePanel.Inst.ContextSensitivePanel.CurrentContextType == ContextSensitivePanel.ContextTypes.BattleMovement)
            {
                PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.BattleMovement);
            }
        }
    }

    protected override IEnumerator TransitionTransitionOut()
	{
		// Only the controller in the active scene runs the exit sequence; any other copy stops
		// here.
		if(gameObject.scene != SceneManager.GetActiveScene())
		{
			yield break;
		}

        // Restores 50 physics steps per second after the 100 per second set on transition in.
        Time.fixedDeltaTime = 0.02f;

		AAFreeCamera.SetAllowFreeCamMode(false);

		PlayerManager.Inst.Input.SetShipControlEnable(false);
		InputSystemManager.Inst.SetGlobalInputControl(false);
		StopBGM();

		PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.FireWeapon);
		PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.BattleMovement);

        // The scene switch waits until the ship's exit animation has finished.
        yield return StartCoroutine(PlayerManager.Inst.Airship.PlayerAnimation.BattleTransitionOut());
        BattleUIIsFinishedTransition = false;
        // The scene to load is named by the next game mode's enum name.
        sceneController.TransistionAndSwitchScene(nextGamemode.ToString());
        PersistencePanel.Inst.InGameSideSettingsPanel.EnableSaveButton(true);

        // Undoes the disabling done on transition in.
        if (currentEncounterLocation != null)
		{
			currentEncounterLocation.enabled = true;
		}
    }

    protected override IEnumerator TransitionTransitionIn()
    {
		if (gameObject.scene != SceneManager.GetActiveScene())
		{
			yield break;
		}

		// The previous mode must be saved before it is overwritten, because the switch below
		// branches on it.
		GameMode prevGameMode = currentGameMode;
		currentGameMode = GameMode.BATTLE;
		PersistencePanel.Inst.SpeedControlPanel.SwitchGameMode(GameMode.BATTLE);

        // Doubles the physics rate to 100 steps per second while in battle.
        Time.fixedDeltaTime = 0.01f;
		if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
		{
			PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising(true);
		}
        PlayerManager.Inst.Airship.CruisingProcesser.ResetInterrupt();
        PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();

		// Entering from the title screen or main menu skips the intro animation, the origin move
		// and the autosave; entering from any other mode runs all three.
		switch (prevGameMode)
		{
			case GameMode.TITLESCREEN:
				break;
			case GameMode.MAINMENU:
				break;
			default:
                // Started without yield, so the setup below runs while the animation plays.
                StartCoroutine(PlayerManager.Inst.Airship.PlayerAnimation.BattleTransitionIn());

                WorldOriginManager.Inst.ForceMovePosition();
                PlayerManager.Inst.TriggerAutoSave();
                break;
		}
		
		AkSoundEngine.SetState(SoundManager.MAIN_AUDIO_STATE, SoundManager.MainAudioState.Combat);

		// The cast gives null for any other kind of location point, and that case falls through to
		// the harvestable branch.
		currentEncounterLocation = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;
		if (currentEncounterLocation != null)
		{
			currentEncounterLocation.enabled = false;
		}
		transform.position = PlayerManager.Inst.Airship.GetPlayerShip().Position();

		// EncounterType is tested as flags, so any value that contains the BATTLE or TRADE bit
		// takes this branch.
		if (currentEncounterLocation != null
			&& (currentEncounterLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE)
				|| currentEncounterLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE)))
		{
			bool isScripted = currentEncounterLocation.EncounterData is ScriptedEncounterData;
			GameManager.inst.InitBattleAirships(isScripted, currentEncounterLocation.EncounterData.Encounterid);		
			
			// Must follow InitBattleAirships, because the ring is built from the first enemy ship.
			CreateBattleOrbitWayPoints();

			if (PersistencePanel.Inst != null)
			{
				PersistencePanel.Inst.EnemyOfficerTabsPanel.PlayTransitionIn();
			}

            yield return new WaitForSeconds(1.5f);

            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("224");
            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("223");
			PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("222");
            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("221");

            // During a cinematic, battle music is not started; the flag is cleared instead, so the
            // next entry starts music as normal.
            if (!TimelineManager.Inst.isInCinematicSequence)
			{
				this.PlayBGM(currentEncounterLocation.EncounterData.Battlemusic);
				AkSoundEngine.SetSwitch("Battle_Intensity", "sw1", CameraManager.Inst.MainCamera.gameObject);
			}
			else
			{
				TimelineManager.Inst.isInCinematicSequence = false;
			}
		}
		else if (currentEncounterLocation != null && currentEncounterLocation.EncounterType == EncounterLocationPoint.EncounterTypes.CONVERSATION)
		{
			GameManager.inst.InitConversationAirships();
			
			if (PersistencePanel.Inst != null)
			{
				PersistencePanel.Inst.EnemyOfficerTabsPanel.PlayTransitionIn();
			}

			yield return new WaitForSeconds(1.5f);

			//Conversation and Scripted encounters stick with the music from the traveling phase			
		}
		else
        {
			GameManager.inst.InitHarvestable();
        }

		PersistencePanel.Inst.SetInteractableSettingButton(true);
		TimeOfDay.Inst.SetLightHouseLenFlares(false);
        // Start conversation
        yield return StartCoroutine(StartConversationSequenceCoroutine());
        OnConversationEnd();
    }

	/// <summary>
	/// Puts the player ship into the idle state and clears its destination before the scene
	/// changes.
	/// </summary>
	public override void BeforeSceneTransition()
    {
		//Player control
		PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetAirshipState(AirshipManager.Inst.idleState);
		PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(null);

	}

	/// <summary>
	/// Idles the player ship again, then starts the transition-in sequence.
	/// </summary>
	public override void AfterSceneTransition()
	{
		//null player control
		PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetAirshipState(AirshipManager.Inst.idleState);

		TriggerTransitionIn();
	}

	public void ShowPlayerShipInformation()
	{
		PersistencePanel.Inst.OpenPlayerShipInformation();
	}

	/// <summary>
	/// Panels with no bound airship are ignored.
	/// </summary>
	public void ShowEnemyShipInformation(ShipBattlePanel panel)
	{
		if (panel.BindedAirship == null)
		{
			return;
		}
		PersistencePanel.Inst.OpenEnemyShipInformation(panel.BindedAirship);
	}

    #region Encounter

    IEnumerator StartConversationSequenceCoroutine()
    {
		AAFreeCamera.SetAllowFreeCamMode(false);

		// An empty id shows no conversation, but the wait below still runs.
		string encounterId = currentEncounterLocation.EncounterData.StartConversations;
        if (encounterId != "")
        {
			// The two type checks are independent, so encounter data of neither type shows no
			// conversation.
			if (currentEncounterLocation.EncounterData is ScriptedEncounterData)
			{
				NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.ScriptedEncounterStart, currentEncounterLocation.EncounterData.StartConversations);
			}
			if (currentEncounterLocation.EncounterData is RandomEncounterData)
			{
				NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.RandomEncounterStart, currentEncounterLocation.EncounterData.StartConversations);
			}
        }

        yield return StartCoroutine(NarrativeManager.Inst.WaitUntilConversationDone());
    }

    /// <summary>
    /// BattleInteracted starts the fight and ConversationInteracted skips to the result.
    /// TradeInteracted and any other state do nothing here. Harvestable points always skip to the
    /// result.
    /// </summary>
    void OnConversationEnd()
    {
		BattleLocationPoint battleLocationPoint = currentEncounterLocation as BattleLocationPoint;
		if(battleLocationPoint != null)
        {
			NarrativeManager.Inst.DialogueHitArea.EnableHitAreaImage(false);

			switch (battleLocationPoint.BattleState)
			{
				case BattleLocationPoint.BattleStates.ConversationInteracted:
					SkipBattleToResult();
					break;
				case BattleLocationPoint.BattleStates.BattleInteracted:
					StartShipsBattle();
					break;
				case BattleLocationPoint.BattleStates.TradeInteracted:
					break;
				default:
					break;
			}
		}
        else if(currentEncounterLocation is HarvestableLocationPoint)
        {
			SkipBattleToResult();
        }
	}

	/// <summary>
	/// Builds a flat ring of waypoints in the XZ plane, centred halfway between the first enemy and
	/// the player, with a radius of half their distance, so the ring passes through both ships'
	/// positions. For example, with the enemy at (0,0,0) and the player at (100,0,0), the centre is
	/// (50,0,0) and the radius is 50. Point 0 lands at (100,0,0) and point 10, at angle π/2, at
	/// (50,0,50). The enemy list must hold at least one ship.
	/// </summary>
	private void CreateBattleOrbitWayPoints()
	{
		Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
		List<Airship> enemyShips = GameManager.inst.GetEnemyShips();
		Vector3 centerPosition = Vector3.Lerp(enemyShips[0].transform.position, playerShip.transform.position, 0.5f);
		float angleOffset = 2.0f*Mathf.PI / (float)orbitVertexCount;
		float radius = Vector3.Distance(enemyShips[0].transform.position, playerShip.transform.position) * 0.5f;
		float currentAngle = 0;

		CustomTransform[] positions = new CustomTransform[orbitVertexCount];
		for (int i = 0; i < orbitVertexCount; i++)
		{
			positions[i] = new CustomTransform();
			Vector3 offset = new Vector3(radius * Mathf.Cos(currentAngle), 0, radius * Mathf.Sin(currentAngle));
			// Every waypoint is rounded to whole-number coordinates.
			Vector3 position = Vector3Int.RoundToInt(centerPosition + offset); 
			positions[i].position = position;
			currentAngle += angleOffset;
		}
		// The player ship and all enemy ships are given the same array.
		playerShip.StateController.ActionWaypoints = positions;

		foreach (Airship ship in enemyShips)
        {
			ship.StateController.ActionWaypoints = positions;
		}
	}

	void StartShipsBattle()
	{
		AkSoundEngine.PostEvent("Stop_Amb_Travel_Cruise", CameraManager.Inst.MainCamera.gameObject);
		AkSoundEngine.PostEvent("Play_Transit_Start_Battle", CameraManager.Inst.MainCamera.gameObject);

		GameManager.inst.StartShipsBattle();

		PersistencePanel.Inst.DisplayPreBattleNotificationText(LocalizationManager.Inst.GetLocalizedValue(
			currentEncounterLocation.EncounterData.Introducetext),
			LocalizationManager.Inst.GetLocalizedValue("battle_objective_eliminate"), 3f);

		battleObjectivePanel.Reset();
		
		// When surrender is allowed, the third line fills the parley-cost format string with the
		// gold-styled SurrenderChargeCost.
		if (currentEncounterLocation.EncounterData.Surrenderallow)
		{
			battleObjectivePanel.SetupText(string.Format("<style=gold>{0}</style>", LocalizationManager.Inst.GetLocalizedValue(currentEncounterLocation.EncounterData.Introducetext)),
				LocalizationManager.Inst.GetLocalizedValue("battle_objective_eliminate"),
				string.Format(LocalizationManager.Inst.GetLocalizedValue("battle_opponents_parley_amount"),"<style=gold>"+ currentEncounterLocation.EncounterData.SurrenderChargeCost.ToString()+"</style>"));
		}
		else
		{
			battleObjectivePanel.SetupText(string.Format("<style=gold>{0}</style>", LocalizationManager.Inst.GetLocalizedValue(currentEncounterLocation.EncounterData.Introducetext)),
				LocalizationManager.Inst.GetLocalizedValue("battle_objective_eliminate"),
				LocalizationManager.Inst.GetLocalizedValue("battle_opponents_not_parley"));
		}
		// If the general objective panel is showing, it is hidden first and the battle panel's
		// delayed intro starts in the hide callback.
		if (ObjectivePanel.Inst.IsShowing)
		{
			ObjectivePanel.Inst.HideObjectivePanel(() => {
				battleObjectivePanel.DelayAndPlayTransitionIn(3f, () => { BattleUIIsFinishedTransition = true; });
			});
		}
		else
		{
			battleObjectivePanel.DelayAndPlayTransitionIn(3f, () => { BattleUIIsFinishedTransition = true; });
		}
		SceneCanvasPlayTransitionIn();

		// Turns back on the ship and global input that transition out turned off.
		PlayerManager.Inst.Input.SetShipControlEnable(true);
		InputSystemManager.Inst.SetGlobalInputControl(true);

		StartCoroutine(DelayFocusCameraToPlayerShip());
		// When a battle-start conversation exists, it is shown and the method returns, so the
		// movement prompt and input hooks below are not set up.
		if (currentEncounterLocation.EncounterData.BattleStartConversations != "")
		{
			NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.BattleStart,
			currentEncounterLocation.EncounterData.BattleStartConversations);
			return;
		}
		
		PersistencePanel.Inst.ContextSensitivePanel.TriggerContextSensitiveEvent(ContextSensitivePanel.ContextTypes.BattleMovement);

		// The same handler is attached to four movement inputs, so whichever fires first dismisses
		// the prompt.
		InputSystemManager.Inst.onForward += CancelBattleMovementTriggerEvent;
		InputSystemManager.Inst.onStrafing += CancelBattleMovementTriggerEvent;
		InputSystemManager.Inst.onTurnDirection += CancelBattleMovementTriggerEvent;
		InputSystemManager.Inst.onCruiseTowards += CancelBattleMovementTriggerEvent;
    }

    /// <summary>
    /// Cancels the movement prompt and detaches from all four inputs, so it runs at most once per
    /// subscription.
    /// </summary>
    void CancelBattleMovementTriggerEvent(InputValue value)
    {
        PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.BattleMovement);
        InputSystemManager.Inst.onForward -= CancelBattleMovementTriggerEvent;
        InputSystemManager.Inst.onStrafing -= CancelBattleMovementTriggerEvent;
        InputSystemManager.Inst.onTurnDirection -= CancelBattleMovementTriggerEvent;
        InputSystemManager.Inst.onCruiseTowards -= CancelBattleMovementTriggerEvent;
    }

    void SkipBattleToResult()
	{
		AkSoundEngine.PostEvent("Stop_Amb_Travel_Cruise", CameraManager.Inst.MainCamera.gameObject);

		SceneCanvasPlayTransitionIn();

		GameManager.inst.SkipBattleToResult();
	}

	/// <summary>
	/// After one second, re-enables the free camera that StartConversationSequenceCoroutine
	/// disabled and switches the current camera to it.
	/// </summary>
	IEnumerator DelayFocusCameraToPlayerShip()
	{ 
		yield return new WaitForSeconds(1f);
		AAFreeCamera.SetAllowFreeCamMode(true);
		CameraManager.Inst.GetCurrentCamera().SwitchToFreeCamMode();
	}

    #endregion

    public void PlayBattleObjectiveClearedSlash()
	{
		battleObjectivePanel.PlayObjectiveClearedSlash();
	}

	public void PlayBattleObjectiveTransitionOut()
    {
		battleObjectivePanel.PlayTransitionOut();
	}

}
