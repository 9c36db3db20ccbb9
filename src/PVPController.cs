/*
 * Runs a networked PVP match in a streamed scene. On transition in, it spawns the local player's
 * networked airship, projectile and fighter objects through the Fusion runner and builds the
 * chosen map. It then waits in stages until every non-despawned player reports the same init
 * state, and starts the battle after a countdown. Players removed by the network stay in the
 * player list but are also recorded as despawned, and every all-players check skips them. Leaving,
 * whether because everyone chose play again or because the connection dropped, runs one coroutine
 * that tears down the battle and loads the PVP menu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using Multiplayer.FusionHelpers;
using Projectiles;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PVPController : AbstractGameModeController
{
	[Header("Fusion")]
	[SerializeField]
	private PVPAirship _playerPrefab;
	[SerializeField]
	private PVPProjectiles _playerProjectilesPrefab;
	[SerializeField]
	private PVPFighters _playerFightersPrefab;
	[Header("GUI")]
	[SerializeField]
	private BattleObjectivePanel battleObjectivePanel;
	[SerializeField]
	private WarningExtraPanel countdownPanel;
	private const string START_BATTLE_TEXT = "pvp_matchstartin";
	[Header("MAP")]
	[SerializeField]
	private PVPMap[] map;
	private PVPAirship localPlayerPVP;
	private PVPProjectiles[] localProjectile;
	private PVPFighters localFighters;
	/// <summary>
	/// Airships whose players left mid-session. They remain in pvpPlayers, and this list is emptied
	/// only once their network objects are despawned.
	/// </summary>
	private List<PVPAirship> despawnedPlayers = new List<PVPAirship>();
	/// <summary>
	/// Kept in ascending PlayerID order by AddPlayer. The GetPVPAirship lookups also drop null or
	/// destroyed entries from it.
	/// </summary>
	private List<PVPAirship> pvpPlayers = new List<PVPAirship>();
	private FusionLauncher.ConnectionStatus fusionStatus;
	private FusionLauncher launcher;
	/// <summary>
	/// Team and slot come from SetPlayerTeamAndSlot and must be set before transition in, because
	/// the spawn callback in InitFusionLauncher copies them into the airship.
	/// </summary>
	private int currentTeam;
	private int currentSlot;
	private PVPMap currentPVPMap;
	/// <summary>
	/// Must be set through SetPVPSetting before InitMap runs, since its mapId indexes the map
	/// array.
	/// </summary>
	private PVPGameSettings currentSettings;

	public FusionLauncher.ConnectionStatus FusionStatus
	{
		get
		{
			return fusionStatus;
		}
		set
		{
			fusionStatus = value;
		}
	}

	public List<PVPAirship> PvpPlayers
	{
		get
		{
			return pvpPlayers;
		}
		set
		{
			pvpPlayers = value;
		}
	}

	public PVPAirship LocalPlayer
	{
		get
		{
			return localPlayerPVP;
		}
		set
		{
			localPlayerPVP = value;
		}
	}

	public PVPProjectiles[] PlayerProjectile
	{
		get
		{
			return localProjectile;
		}
		set
		{
			localProjectile = value;
		}
	}

	public PVPFighters PlayerFighters
	{
		get
		{
			return localFighters;
		}
		set
		{
			localFighters = value;
		}
	}

	public List<PVPAirship> DespawnedPlayers
	{
		get
		{
			return despawnedPlayers;
		}
		set
		{
			despawnedPlayers = value;
		}
	}

	public override string ControllerName
	{
		get
		{
			return GameMode.PVP.ToString();
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	public override void UpdateController()
	{
		base.UpdateController();
		// The battle manager is only ticked once this controller has switched the current mode to
		// PVP.
		if (currentGameMode != GameMode.PVP)
		{
			return;
		}
		if (PVPBattleManager.inst != null)
		{
			PVPBattleManager.inst.UpdateBattleManager();
		}
	}

	protected override IEnumerator TransitionTransitionOut()
	{
		sceneController.UnLoadStreamingScene("PVP");
		yield break;
	}

	protected override IEnumerator TransitionTransitionIn()
	{
		// Only proceeds when this controller's scene is the active one; AfterSceneTransition makes
		// it active before triggering the transition.
		if (gameObject.scene != SceneManager.GetActiveScene())
		{
			yield break;
		}
		// Local time is disabled and server time zeroed for the match; TransitionToPVPMenuSequence
		// re-enables and resets both.
		LocalTimeManager.SetTimeEnable(false);
		ServerTime.Inst.Init(0L, 0L);
		InitFusionLauncher();
		InitMap();
		// Staged handshake: wait until all players are Spawned, build the local ship, wait for
		// CreateAirship, pause briefly, then send ship parts over RPC. The Finished wait passes
		// only once the local state is Finished too, which CheckGuestShipAreInit sets only when
		// every guest's parts have arrived.
		yield return new WaitUntil(() => CheckAllPlayerState(PVPAirship.PVPAirshipInitStates.Spawned));
		localPlayerPVP.SpawnAirshipObject();
		yield return new WaitUntil(() => CheckAllPlayerState(PVPAirship.PVPAirshipInitStates.CreateAirship));
		yield return new WaitForSecondsRealtime(0.5f);
		yield return StartCoroutine(localPlayerPVP.SendShipPartsRPCData());
		CheckGuestShipAreInit();
		yield return new WaitUntil(() => CheckAllPlayerState(PVPAirship.PVPAirshipInitStates.Finished));
		PVPBattleManager.inst.InitBattleAirships(PvpPlayers);
		currentGameMode = GameMode.PVP;
		AkSoundEngine.SetState(SoundManager.MAIN_AUDIO_STATE, SoundManager.MainAudioState.Combat);
		PlayBGM(0);
		AkSoundEngine.SetSwitch("Battle_Intensity", "sw1", CameraManager.Inst.MainCamera.gameObject);
		PersistencePanel.Inst.SetInteractableSettingButton(true);
		sceneController.RemoveLoadingScreen();
		// Counts down using scaled frame time. Ceiling rounding shows 5 on the first frame (for
		// example 4.98 rounds up to 5) and then 4 through 1. The loop ends once the time drops
		// below zero.
		float countdownTime = 5f;
		while (countdownTime >= 0f)
		{
			countdownPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue(START_BATTLE_TEXT), Mathf.CeilToInt(countdownTime).ToString(), 1f);
			countdownTime -= Time.deltaTime;
			yield return null;
		}
		countdownPanel.HidePanel();
		StartShipsBattle();
	}

	public override void BeforeSceneTransition()
	{
	}

	public override void AfterSceneTransition()
	{
		SceneController.Inst.SetSceneActive(GameMode.PVP.ToString());
		TriggerTransitionIn();
		currentGameMode = GameMode.PVP;
	}

	public void ShowPlayerEnemyShipInformation()
	{
		PersistencePanel.Inst.OpenPlayerShipInformation();
	}

	public void ShowPlayerShipInformation()
	{
		PersistencePanel.Inst.OpenPlayerShipInformation();
	}

	public void ShowEnemyShipInformation(ShipBattlePanel panel)
	{
		if (panel.BindedAirship == null)
		{
			return;
		}
		PersistencePanel.Inst.OpenEnemyShipInformation(panel.BindedAirship);
	}

	/// <summary>
	/// Begins combat and the UI transitions, and hands the camera to the player one second later.
	/// </summary>
	private void StartShipsBattle()
	{
		AkSoundEngine.PostEvent("Play_Transit_Start_Battle", CameraManager.Inst.MainCamera.gameObject);
		PVPBattleManager.inst.StartShipsBattle();
		PersistencePanel.Inst.PlayTransitionIn();
		SceneCanvasPlayTransitionIn();
		StartCoroutine(DelayFocusCameraToPlayerShip());
	}

	private IEnumerator DelayFocusCameraToPlayerShip()
	{
		// This is a scaled-time wait, so free camera and input only switch on after one second of
		// game time.
		yield return new WaitForSeconds(1f);
		AAFreeCamera.SetAllowFreeCamMode(true);
		CameraManager.Inst.GetCurrentCamera().SwitchToFreeCamMode();
		InputSystemManager.Inst.SetInternalCameraControl(true);
	}

	public void PlayBattleObjectiveClearedSlash()
	{
		battleObjectivePanel.PlayObjectiveClearedSlash();
	}

	public void PlayBattleObjectiveTransitionOut()
	{
		battleObjectivePanel.PlayTransitionOut();
	}

	/// <summary>
	/// Turns off battle systems, camera, input and UI, and shows the loading screen. It then
	/// reloads the PVP menu scene and hands control to the menu controller. If the session is still
	/// connected, it first waits for every remaining player to reach the menu, then despawns the
	/// leavers and finally its own airship.
	/// </summary>
	private IEnumerator TransitionToPVPMenuSequence()
	{
		SceneController.Inst.GetCurrentActiveController().SetTransitionToGameMode(GameMode.PVPMenu);
		if (PVPBattleManager.inst != null)
		{
			PVPBattleManager.inst.SetLeaveBattle();
		}
		BulletPoolManager.Inst.ForceDeactivateAllProjectiles();
		CameraManager.Inst.GetCurrentCamera().enabled = false;
		AAFreeCamera.SetAllowFreeCamMode(false);
		if (PlayerManager.Inst.Airship.GetPlayerShip() != null)
		{
			FiringArcManager.inst.ShowFiringArc(false);
		}
		InputSystemManager.Inst.SetInternalCameraControl(false);
		SceneController.Inst.ShowLoadingScreen(null);
		PersistencePanel.Inst.CloseAllShipInformationPopups();
		SceneController.Inst.GetCurrentActiveController().SceneCanvasPlayTransitionOut();
		PersistencePanel.Inst.EnemyOfficerTabsPanel.PlayTransitionOut();
		PersistencePanel.Inst.PlayTransitionOut();
		PersistencePanel.Inst.ContextSensitivePanel.CancelCurrentTriggerEvent();
		PVPBattleManager.inst.BattleUiTransitionOut();
		PersistencePanel.Inst.FullScreenVFX.ResetFullScreenVFX();
		AkSoundEngine.StopAll(CameraManager.Inst.MainCamera.gameObject);
		// Restores normal speed when paused, so the scaled one-second wait below is not stalled by
		// a zero time scale.
		if (Time.timeScale == 0f)
		{
			LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, true);
		}
		LocalTimeManager.SetTimeEnable(true);
		yield return new WaitForSeconds(1f);
		ServerTime.Inst.ResetTime();
		SceneController.Inst.UnloadAllGameScene(false);
		string menuSceneName = GameMode.PVPMenu.ToString();
		SceneController.Inst.LoadStreamingScene(menuSceneName);
		PVPMenuController pvpMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
		// The menu scene loads asynchronously, so its controller is polled once per frame until it
		// registers.
		while (pvpMenuController == null)
		{
			yield return null;
			pvpMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
		}
		// The local player is marked loaded, and despawning waits until every other remaining
		// player is loaded as well.
		if (fusionStatus == FusionLauncher.ConnectionStatus.Connected)
		{
			currentGameMode = GameMode.PVP;
			localPlayerPVP.IsLoaded = true;
			yield return new WaitUntil(() => IsAllLoaded());
			yield return new WaitForSecondsRealtime(1f);
			DespawnedAllDespawnedPlayers();
			localPlayerPVP.Runner.Despawn(localPlayerPVP.Object, false);
			yield return null;
		}
		SceneController.Inst.RemoveLoadingScreen();
		yield return new WaitForSecondsRealtime(1f);
		TriggerTransitionOut();
		pvpMenuController.AfterSceneTransition();
	}

	public void OnAllPlayAgain()
	{
		if (PVPBattleManager.inst != null)
		{
			PVPBattleManager.inst.BattleResultPanel.ClosePopup();
		}
		StartCoroutine(TransitionToPVPMenuSequence());
	}

	/// <summary>
	/// Guests are all players except the local one and the despawned ones. For example, 4 players
	/// with 1 despawned gives 3 - 1 = 2 expected guests. The progress message is logged, and the
	/// last five loading messages are shown on the loading screen.
	/// </summary>
	public void CheckGuestShipAreInit()
	{
		bool allInit = true;
		int receivedCount = 0;
		foreach (PVPAirship player in pvpPlayers)
		{
			if (player != localPlayerPVP && !despawnedPlayers.Contains(player))
			{
				if (!player.IsInitRPCPart)
				{
					allInit = false;
				}
				else
				{
					receivedCount++;
				}
			}
		}
		int guestCount = pvpPlayers.Count - despawnedPlayers.Count - 1;
		Debug.Log(string.Format("Recieved ship data {0} of {1}", receivedCount, guestCount));
		MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.PVPLoading, string.Format(LocalizationManager.Inst.GetLocalizedValue("pvp_loading_screen_recieved"), receivedCount, guestCount));
		SceneController.Inst.SetLoadingScreenText(MessageSystem.GetInstance().GetLastMessagesLog(5, MessageSystem.MessageType.PVPLoading, true));
		// Only the local state is advanced; each other client does the same for itself.
		if (allInit)
		{
			localPlayerPVP.pvpInitState = PVPAirship.PVPAirshipInitStates.Finished;
		}
	}

	public void SetPlayerTeamAndSlot(int team, int slot)
	{
		currentTeam = team;
		currentSlot = slot;
	}

	public void SetPVPSetting(PVPGameSettings pvpSettings)
	{
		currentSettings = pvpSettings;
	}

	public int GetPlayerTeam()
	{
		return currentTeam;
	}

	public int GetPlayerSlot()
	{
		return currentSlot;
	}

	/// <summary>
	/// Inserts before the first player with a greater ID, so equal IDs go after existing ones. For
	/// example, adding 4 to [1,3,5] gives insertIndex 2 and [1,3,4,5].
	/// </summary>
	public void AddPlayer(PVPAirship player)
	{
		Debug.Log("Player " + player.PlayerID.ToString() + " Added");
		int insertIndex = pvpPlayers.Count;
		for (int i = 0; i < pvpPlayers.Count; i++)
		{
			if (pvpPlayers[i].PlayerID > player.PlayerID)
			{
				insertIndex = i;
				break;
			}
		}
		pvpPlayers.Insert(insertIndex, player);
	}

	public void RemovePlayer(PVPAirship player)
	{
		if (player == null || !pvpPlayers.Contains(player))
		{
			return;
		}
		pvpPlayers.Remove(player);
	}

	public PVPAirship GetPVPAirship(PlayerRef playerRef)
	{
		// Walks backwards so that RemoveAt on null or destroyed entries does not skip the next
		// element. It matches on the network object's input authority.
		for (int i = pvpPlayers.Count - 1; i >= 0; i--)
		{
			if (pvpPlayers[i] == null || pvpPlayers[i].Object == null)
			{
				pvpPlayers.RemoveAt(i);
				Debug.Log("Removing null player");
			}
			else if (pvpPlayers[i].Object.InputAuthority == playerRef)
			{
				return pvpPlayers[i];
			}
		}
		return null;
	}

	public PVPAirship GetPVPAirship(Airship airship)
	{
		// Same pruning walk as above, matched on the wrapped Airship.
		for (int i = pvpPlayers.Count - 1; i >= 0; i--)
		{
			if (pvpPlayers[i] == null || pvpPlayers[i].Object == null)
			{
				pvpPlayers.RemoveAt(i);
				Debug.Log("Removing null player");
			}
			else if (pvpPlayers[i].Airship == airship)
			{
				return pvpPlayers[i];
			}
		}
		return null;
	}

	public void ShutdownSession()
	{
		// Shuts down only a runner that exists and is not already shut down.
		if (localPlayerPVP.Runner != null && !localPlayerPVP.Runner.IsShutdown)
		{
			localPlayerPVP.Runner.Shutdown(true, ShutdownReason.Ok, false);
		}
	}

	public void PlayAgain()
	{
		localPlayerPVP.RPC_ChangePlayAgain(true);
	}

	/// <summary>
	/// When everyone is ready, the full count is shown and the return to the menu starts. Otherwise
	/// ready players are counted, excluding despawned ones, against the number of remaining
	/// players.
	/// </summary>
	public void CheckPlayerAllPlayAgain()
	{
		if (IsAllPlayAgain())
		{
			PVPBattleManager.inst.UpdatePlayAgainText(PvpPlayers.Count, PvpPlayers.Count - despawnedPlayers.Count);
			OnAllPlayAgain();
			return;
		}
		List<PVPAirship> playAgainPlayers = PvpPlayers.FindAll(player => player.IsPlayagain && !despawnedPlayers.Contains(player));
		PVPBattleManager.inst.UpdatePlayAgainText(playAgainPlayers.Count, PvpPlayers.Count - despawnedPlayers.Count);
	}

	public void AddDespawnedAirship(PVPAirship player)
	{
		despawnedPlayers.Add(player);
	}

	/// <summary>
	/// For each leaver, first despawns the projectiles and fighters owned by its input authority,
	/// then its airship object.
	/// </summary>
	private void DespawnedAllDespawnedPlayers()
	{
		foreach (PVPAirship player in despawnedPlayers)
		{
			((NetworkBulletPoolManager)BulletPoolManager.Inst).DespawnPlayerPVPProjectilesAndFighters(player.Object.InputAuthority);
			localPlayerPVP.Runner.Despawn(player.Object, false);
		}
		despawnedPlayers.Clear();
	}

	private void OnConnectionStatusUpdate(NetworkRunner runner, FusionLauncher.ConnectionStatus status, string reason)
	{
		// The Unity null check catches callbacks that arrive after this component is destroyed.
		if (!this)
		{
			return;
		}
		// Only a change into Disconnected or Failed shuts down the launcher and returns to the
		// menu, so a repeated status does not start the sequence twice.
		if (status != fusionStatus)
		{
			if (status == FusionLauncher.ConnectionStatus.Disconnected || status == FusionLauncher.ConnectionStatus.Failed)
			{
				launcher.Shutdown();
				StartCoroutine(TransitionToPVPMenuSequence());
			}
		}
		fusionStatus = status;
	}

	private void InitMap()
	{
		// The map prefab is chosen by mapId and placed at the origin with no rotation and unit
		// scale.
		currentPVPMap = Instantiate(map[(int)currentSettings.mapId]);
		currentPVPMap.transform.SetPositionAndRotation(Vector3.zero, Quaternion.Euler(Vector3.zero));
		currentPVPMap.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Registers connection and despawn callbacks on the scene's launcher, then spawns this
	/// player's airship, two projectile objects and one fighter object, all with the local player
	/// as input authority. The bullet pool is set up last with the same runner.
	/// </summary>
	private void InitFusionLauncher()
	{
		launcher = FindObjectOfType<FusionLauncher>();
		launcher.ConnectionCallback = OnConnectionStatusUpdate;
		launcher.DespawnPlayerCallback = OnDespawnPlayer;
		fusionStatus = launcher.Status;
		PlayerRef localPlayerRef = launcher.Runner.LocalPlayer;
		localPlayerPVP = launcher.Runner.Spawn(_playerPrefab, Vector3.zero, Quaternion.identity, localPlayerRef, (runner, networkObject) =>
		{
			PVPAirship airship = networkObject.gameObject.GetComponent<PVPAirship>();
			// Team and slot are written only on the instance this client controls.
			if (networkObject.HasInputAuthority)
			{
				airship.InitData(currentTeam, currentSlot);
			}
		}, null, true);
		localProjectile = new PVPProjectiles[2];
		for (int i = 0; i < localProjectile.Length; i++)
		{
			localProjectile[i] = launcher.Runner.Spawn(_playerProjectilesPrefab, Vector3.zero, Quaternion.identity, localPlayerRef, null, null, true);
		}
		localFighters = launcher.Runner.Spawn(_playerFightersPrefab, Vector3.zero, Quaternion.identity, localPlayerRef, null, null, true);
		((NetworkBulletPoolManager)BulletPoolManager.Inst).SetupNetwork(launcher.Runner, localPlayerRef);
	}

	/// <summary>
	/// The leaver is recorded as despawned rather than removed from pvpPlayers, so the staged waits
	/// and play-again checks skip it.
	/// </summary>
	private void OnDespawnPlayer(NetworkRunner runner, PlayerRef playerref)
	{
		Debug.Log(string.Format("Despawning Player {0}", playerref));
		PVPAirship airship = GetPVPAirship(playerref);
		if (airship != null)
		{
			MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.PVPLoading, string.Format(LocalizationManager.Inst.GetLocalizedValue("pvp_loading_screen_despawnplayer"), playerref));
			AddDespawnedAirship(airship);
			airship.TriggerDespawn();
		}
	}

	private bool CheckAllPlayerState(PVPAirship.PVPAirshipInitStates state)
	{
		// An empty list returns false, so a wait cannot pass before any player is added. Despawned
		// players count as already in the requested state.
		return PvpPlayers.Count > 0 && pvpPlayers.All(player => despawnedPlayers.Contains(player) || player.pvpInitState == state);
	}

	private bool IsAllPlayAgain()
	{
		return PvpPlayers.Count > 0 && PvpPlayers.All(player => despawnedPlayers.Contains(player) || player.IsPlayagain);
	}

	private bool IsAllLoaded()
	{
		return PvpPlayers.Count > 0 && PvpPlayers.All(player => despawnedPlayers.Contains(player) || player.IsLoaded);
	}

	public Vector3 GetSpawnPosition(int faction, int team)
	{
		if (currentPVPMap != null)
		{
			return currentPVPMap.FactionSpawnPoints[faction].GetSpawnPositionFromTeam(team, 0).position;
		}
		// Fallback when no map exists: 12 slots spaced 30° apart on a circle of radius 200, with
		// faction 1 offset by 6 slots. For example, faction 1 and team 2 give slot 7, an angle of
		// 210° and roughly (-173.2, 0, -100). Faction 0 and team 0 gives -1, which wraps to slot
		// 11.
		int slotCount = 12;
		float angleStep = 6.2831855f / slotCount;
		float radius = 200f;
		int slotIndex = team - 1 + faction * 6;
		if (slotIndex < 0)
		{
			slotIndex += slotCount;
		}
		float angle = angleStep * slotIndex;
		return new Vector3(radius * Mathf.Cos(angle), 0f, radius * Mathf.Sin(angle));
	}

	public Quaternion GetSpawnRotation(int faction, int team)
	{
		if (currentPVPMap != null)
		{
			return currentPVPMap.FactionSpawnPoints[faction].GetSpawnPositionFromTeam(team, 0).rotation;
		}
		// The fallback facing is a yaw of 270° for faction 0 and 90° for any other faction.
		if (faction == 0)
		{
			return Quaternion.Euler(0f, 270f, 0f);
		}
		return Quaternion.Euler(0f, 90f, 0f);
	}
}
