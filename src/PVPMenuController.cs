/*
 * Runs the PVP menu scene: it creates or joins a shared-mode Fusion session, keeps the lobby
 * player list, and moves everyone into the PVP scene once all of them are ready. CreateGameMatch
 * or OnJoinGameButton starts the launcher. Connection callbacks then switch the menu panels, and
 * spawn callbacks create the networked lobby objects. CheckPlayerAllReady leads to OnAllReady and
 * the TransitionToPVP coroutine, which waits until every player in pvpPlayers has loaded before
 * despawning the local lobby object. The fields fusionStatus, launcher, currentPlayerPVP and
 * pvpPlayers are shared across all these paths.
 */
using Fusion;
using Multiplayer.FusionHelpers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ConnectionStatus = Multiplayer.FusionHelpers.FusionLauncher.ConnectionStatus;

public class PVPMenuController : AbstractGameModeController
{
    [Header("Fusion")]
    [SerializeField] private PVPPlayerLobby playerLobbyPrefab;
    [Header("GUI")]
    [SerializeField] private TMP_InputField matchCodeText = null;
    [SerializeField] private TMP_Text noSessionText = null;
    [SerializeField] private PVPMenuCanvas pvpMenuPanel;
    public PVPMenuCanvas PVPMenuPanel { get => pvpMenuPanel; set => pvpMenuPanel = value; }
    [SerializeField]
    private Canvas backgroundCanvas;
    [SerializeField]
    private Button joinRoomButton;
    [SerializeField]
    private LoadoutManagement loadoutManagement;

    /// <summary>
    /// Last status handled by OnConnectionStatusUpdate. A repeat of the same status is ignored, and
    /// CreateGameMatch reads this to choose between reusing the session and launching a new one.
    /// </summary>
    private ConnectionStatus fusionStatus;

    private FusionLauncher launcher = null;
    /// <summary>
    /// The local networked lobby object, set by CheckLobbySession and OnSpawnPlayer.
    /// TransitionToPVP marks it loaded and later despawns it.
    /// </summary>
    private PVPPlayerLobby currentPlayerPVP = null;

    private string currentRoomCode;
    /// <summary>
    /// Passed to the lobby panel's OnJoinedMatch so it can tell whether the local player created
    /// the room or joined it.
    /// </summary>
    private bool isCreateRoom;

    /// <summary>
    /// AddPlayer keeps this list sorted by ascending PlayerID. Get removes destroyed entries from
    /// it as a side effect.
    /// </summary>
    private List<PVPPlayerLobby> pvpPlayers = new List<PVPPlayerLobby>();
    public List<PVPPlayerLobby> PvpPlayers { get => pvpPlayers; set => pvpPlayers = value; }
    public PVPPlayerLobby PlayerPVP => currentPlayerPVP;

    private PVPGameSettings currentGameSettings;
    public PVPGameSettings GameSettings { get => currentGameSettings; set => currentGameSettings = value; }

    private bool isInTransition = false;
    public bool IsInTransition => isInTransition;

    [SerializeField] private MatchLobbyPanel matchLobbyPanel;
    public MatchLobbyPanel MatchLobbyPanel => matchLobbyPanel;
    public override string ControllerName => GameMode.PVPMenu.ToString();

    /// <summary>
    /// Each member's integer value is its budget amount; unlimited uses -1 instead of an amount.
    /// </summary>
    public enum PVP_SHIP_BUDGET
    {
        Low = 50000,
        Medium = 100000,
        High = 200000,
        unlimited = -1
    }

    [SerializeField]
    public PVP_GAME_MODE CurrentPVPMode;

    /// <summary>
    /// The join button stays disabled until OnInputMatchCode sees exactly six characters, which is
    /// the default length GenerateRoomCode produces.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        matchCodeText.onSelect.AddListener(OnSelectMatchCode);
        matchCodeText.onValueChanged.AddListener(OnInputMatchCode);
        joinRoomButton.interactable = false;
    }

    public override void BeforeSceneTransition()
    { }

    public override void AfterSceneTransition()
    {
        SceneController.Inst.SetSceneActive(GameMode.PVPMenu.ToString());
        TriggerTransitionIn();
        currentGameMode = GameMode.PVPMenu;
    }

    /// <summary>
    /// Does nothing unless this controller's scene is the active one. When currentGameMode is PVP,
    /// CheckLobbySession reattaches to the launcher that is still running.
    /// </summary>
    protected override IEnumerator TransitionTransitionIn()
    {
        if (this.gameObject.scene != SceneManager.GetActiveScene())
            yield break;
        PersistencePanel.Inst.PlayTransitionOut();
        AAFreeCamera.SetAllowFreeCamMode(false);
        InputSystemManager.Inst.SetGlobalInputControl(true);
        pvpMenuPanel.OpenPopup();
        if (currentGameMode == GameMode.PVP)
        {
            CheckLobbySession();
        }
        yield break;
    }
    protected override IEnumerator TransitionTransitionOut()
    {
        // Scene objects must finish being destroyed and one more frame must pass before the
        // streaming scene is unloaded.
        yield return StartCoroutine(PVPMenuPanel.DestroySceneObjectsAsync());
        yield return 0;
        sceneController.UnLoadStreamingScene(GameMode.PVPMenu.ToString());
    }

    #region AVALON BUTTONS
    public void OnBackButton()
    {
        pvpMenuPanel.ClosePopup();
    }

    public void BackToMainMenu()
    {
        StartCoroutine(TransitionToMainMenu());
    }

    /// <summary>
    /// Realtime waits are used, so the delays hold even when timeScale is zero. The loop polls once
    /// per frame until the main menu controller is registered. This scene's transition-out
    /// completes before the main menu's AfterSceneTransition runs, and the loading screen is
    /// removed last.
    /// </summary>
    private IEnumerator TransitionToMainMenu()
    {
        SceneController.Inst.GetCurrentActiveController().SetTransitionToGameMode(GameMode.MAINMENU);
        
        SceneController.Inst.ShowLoadingScreen();
        SceneController.Inst.GetCurrentActiveController().SceneCanvasPlayTransitionOut();

        yield return new WaitForSecondsRealtime(1f);

        SceneController.Inst.UnloadAllGameScene(false);
        SceneController.Inst.LoadSceneOverlay(GameMode.MAINMENU.ToString());
        
        MainMenuController mainMenuController;
        while (true)
        {
            mainMenuController = SceneController.Inst.GetGameController(GameMode.MAINMENU.ToString()) as MainMenuController;
            if (mainMenuController != null)
                break;
            
            yield return null;
        }

        yield return new WaitForSecondsRealtime(.5f);
        yield return StartCoroutine(TransitionTransitionOut());
        mainMenuController.AfterSceneTransition();

        SceneController.Inst.RemoveLoadingScreen();
    }
    #endregion

    #region APPLICATION LOGIC
    public void OnAllReady()
    {
        matchLobbyPanel.OnAllReady();
        // Closing the session and hiding it before the countdown keeps new players from joining a
        // match that is about to load.
        this.currentPlayerPVP.Runner.SessionInfo.IsOpen = false;
        this.currentPlayerPVP.Runner.SessionInfo.IsVisible = false;

        StartCoroutine(TransitionToPVP());
    }

    private IEnumerator TransitionToPVP()
    {
        var countdownTime = 5.0f;
        // Counts down about five seconds of frame time. The number shown is the ceiling, so a
        // remaining 4.2 displays as 5 and 0.3 displays as 1.
        while (countdownTime >= 0)
        {
            matchLobbyPanel.DisplayCountdownText(LocalizationManager.Inst.GetLocalizedValue("pvp_matchstartin"), Mathf.CeilToInt(countdownTime).ToString(), 1f);
            countdownTime -= Time.deltaTime;
            yield return null;
        }
        isInTransition = true;
        MessageSystem.GetInstance().ClearMessage();
        PersistencePanel.Inst.MessagePanel.UpdateText();
        sceneController.ShowPVPLoadingScreen();

        yield return new WaitForSeconds(1f);

        // Load sector
        SceneController.Inst.LoadStreamingScene(GameMode.PVP.ToString());
        WorldOriginManager.ResetWorldCoordsAndUpdateSkyboxOrigin(true);
        PVPController pvpController;
        while (true)
        {
            pvpController = SceneController.Inst.GetGameController(GameMode.PVP.ToString()) as PVPController;
            if (pvpController != null)
                break;

            yield return null;
        }
        // Marks the local player as loaded once the PVP controller exists. WaitUntil then blocks
        // until every listed player reports IsLoaded; an empty list keeps it waiting because
        // IsAllLoaded returns false.
        currentPlayerPVP.IsLoaded = true;
        pvpController.SetPlayerTeamAndSlot(currentPlayerPVP.Position.teamIndex, currentPlayerPVP.Position.slotIndex);
        pvpController.SetPVPSetting(currentGameSettings);
        yield return new WaitUntil(() => IsAllLoaded());

        yield return new WaitForSeconds(3f);
        // The lobby object is despawned only after all players have loaded, so the loaded flags
        // can still be read up to this point.
        launcher.Runner.Despawn(currentPlayerPVP.Object);

        yield return new WaitForSeconds(1f);

        AAFreeCamera.ClearFocusTargetList();
        CameraManager.Inst.SwitchModeCamera(GameMode.BATTLE);
        CameraManager.Inst.GetCurrentCamera().SetUpdateMode(AbstractCamera.UPDATE_MODE.FixedUpdate);

        AkSoundEngine.PostEvent("Stop_Welcome", CameraManager.Inst.MainCamera.gameObject);

        yield return new WaitForSeconds(1f);
        backgroundCanvas.enabled = false;

        yield return new WaitForSeconds(0.5f);
        SoundManager.Inst.PlayGUISfx(SfxEnum.Play_Transit_Start_Game);

        yield return new WaitForSeconds(1f);
        // The PVP controller's own transition starts before this scene's transition-out, which
        // ends by unloading the PVPMenu scene.
        pvpController.SetTransitionToGameMode(GameMode.PVP);
        pvpController.AfterSceneTransition();
        TriggerTransitionOut();
    }

    private void OnSelectMatchCode(string code)
    {
        if (noSessionText.gameObject.activeInHierarchy)
            noSessionText.gameObject.SetActive(false);
    }

    private void OnInputMatchCode(string code)
    {
        // Only an exact length of six enables joining: five or seven characters keep the button
        // disabled.
        joinRoomButton.interactable = code.Length == 6;
    }

    public void OnOpenMultiplayerMenu()
    {
        pvpMenuPanel.OpenMultiplayerMenu();
    }

    public void OnOpenLobby()
    {
        pvpMenuPanel.OpenLobby();
    }

    public void OnConnecting()
    {
        pvpMenuPanel.OnConnecting();
    }

    public void OnOpenLoadoutManagement()
    {
        loadoutManagement.OpenPopup();
        pvpMenuPanel.ClosePopup();
        loadoutManagement.SetLoadoutMode(LoadoutManagement.LoadoutMode.ManageLoadout);
    }

    public void OnOpenSelectShipLoadout(int currentTeamIndex)
    {
        loadoutManagement.OpenPopup();
        loadoutManagement.SetLoadoutMode(LoadoutManagement.LoadoutMode.SelectToBattle, currentTeamIndex);
    }

    public void OnOpenCreateMatch()
    {
        pvpMenuPanel.OpenCreateMatch();
    }

    /// <summary>
    /// If the session is already connected, the new settings go onto the existing lobby player and
    /// the lobby reopens without launching again. Otherwise the launcher is found or created and a
    /// fresh code is used as the session name. If that name is already taken,
    /// OnConnectionStatusUpdate retries with a new code.
    /// </summary>
    public void CreateGameMatch(PVPGameSettings gameSettings)
    {
        currentGameSettings = gameSettings;
        if (fusionStatus == ConnectionStatus.Connected)
        {
            PlayerPVP.Settings = gameSettings;
            OnOpenLobby();
        }
        else
        {
            if (launcher == null)
                launcher = FindObjectOfType<FusionLauncher>();

            if (launcher == null)
                launcher = new GameObject("Launcher").AddComponent<FusionLauncher>();

            isCreateRoom = true;
                currentRoomCode = GenerateRoomCode();

            launcher.Launch(Fusion.GameMode.Shared, currentRoomCode, OnConnectionStatusUpdate, null, OnSpawnPlayer, OnDespawnPlayer);
            
        }
        
    }
    public void OnJoinGameButton()
    {
        // An empty field returns early. Otherwise the text is used as typed as the session name,
        // with no case change or trimming.
        if (matchCodeText.text.Length == 0)
            return;

        if (launcher == null)
            launcher = FindObjectOfType<FusionLauncher>();

        if (launcher == null)
            launcher = new GameObject("Launcher").AddComponent<FusionLauncher>();

        // False tells the lobby panel, through OnSpawnPlayer, that this player joined an existing
        // room.
        isCreateRoom = false;
        currentRoomCode = matchCodeText.text;

        launcher.JoinGame(Fusion.GameMode.Shared, currentRoomCode, OnConnectionStatusUpdate, null, OnSpawnPlayer, OnDespawnPlayer);
    }

    public void CheckPlayerAllReady()
    {
        if (IsAllReady())
        {
            OnAllReady();
        }
    }

    /// <summary>
    /// Does nothing if no launcher has been assigned yet.
    /// </summary>
    public void ShutdownLauncher()
    {
        if (launcher != null)
        {
            launcher.Shutdown();
        }
    }

    /// <summary>
    /// Switches to the battle camera with free-cam and internal camera control turned on.
    /// BackToShipyard reverses each of these steps.
    /// </summary>
    public void SetupSceneToTestDrive()
    {
        SceneCanvasPlayTransitionOut();
        backgroundCanvas.enabled = false;
        currentGameMode = GameMode.BATTLE;
        CameraManager.Inst.SwitchModeCamera(GameMode.BATTLE);

        AAFreeCamera.SetAllowFreeCamMode(true);
        InputSystemManager.Inst.SetInternalCameraControl(true);
    }

    public void BackToShipyard()
    {
        SceneCanvasPlayTransitionIn();
        backgroundCanvas.enabled = true;
        currentGameMode = GameMode.PVPMenu;
        CameraManager.Inst.GetCurrentCamera().enabled = false;

        AAFreeCamera.SetAllowFreeCamMode(false);
        InputSystemManager.Inst.SetInternalCameraControl(false);
    }

    #endregion

    #region FUSION_CB
    /// <summary>
    /// Reattaches to a launcher that already exists by pointing its callbacks at this controller,
    /// so status and spawn events arrive here. If the local client is the shared-mode master, it
    /// reopens and shows again the session that OnAllReady had closed. It then spawns a new local
    /// lobby object with default settings. Returns true only when the stored status is Connected
    /// and the lobby was opened.
    /// </summary>
    private bool CheckLobbySession()
    {
        launcher = FindObjectOfType<FusionLauncher>();
        if (launcher != null)
        {
            launcher.ConnectionCallback = OnConnectionStatusUpdate;
            launcher.DespawnPlayerCallback = OnDespawnPlayer;
            launcher.SpawnPlayerCallback = OnSpawnPlayer;
            fusionStatus = launcher.Status;

            if (launcher.Runner.IsSharedModeMasterClient)
            {
                isCreateRoom = true;
                currentRoomCode = launcher.Runner.SessionInfo.Name;
                launcher.Runner.SessionInfo.IsOpen = true;
                launcher.Runner.SessionInfo.IsVisible = true;
            }

            var newPlayerRef = launcher.Runner.LocalPlayer;
            currentPlayerPVP = launcher.Runner.Spawn(playerLobbyPrefab,
                Vector3.zero, Quaternion.identity, newPlayerRef);

            pvpMenuPanel.PVPLobbyPanel.OnJoinedMatch(isCreateRoom, launcher.Runner.SessionInfo.Name);
            currentPlayerPVP.Settings = PVPGameSettings.Default;
            if (fusionStatus == ConnectionStatus.Connected)
            {
                pvpMenuPanel.OpenLobby();
                return true;
            }
        }
        return false;
    }

    private void OnConnectionStatusUpdate(NetworkRunner runner, ConnectionStatus status, string reason)
    {
        // Only a change of status is handled. fusionStatus is updated afterwards whether or not
        // anything changed.
        if (status != fusionStatus)
        {
            switch (status)
            {
                case ConnectionStatus.Connected:
                    OnOpenLobby();
                    break;
                case ConnectionStatus.Disconnected:
                    // A code collision on create is retried with a newly generated code through
                    // the same callbacks. isCreateRoom stays true.
                    if (reason == ShutdownReason.GameIdAlreadyExists.ToString())
                    {
                        currentRoomCode = GenerateRoomCode();

                        launcher.Launch(Fusion.GameMode.Shared, currentRoomCode, OnConnectionStatusUpdate, null, OnSpawnPlayer, OnDespawnPlayer);
                    }
                    else
                    {
                        // Three known shutdown reasons each show a localized message. Every other
                        // disconnect reason still shuts down and returns to the multiplayer menu,
                        // but without any text.
                        if (reason == ShutdownReason.GameNotFound.ToString())
                        {
                            noSessionText.text = LocalizationManager.Inst.GetLocalizedValue("pvp_sessionnotfound");
                            noSessionText.gameObject.SetActive(true);
                        }
                        else if (reason == ShutdownReason.GameIsFull.ToString())
                        {
                            noSessionText.text = LocalizationManager.Inst.GetLocalizedValue("pvp_sessionisfull");
                            noSessionText.gameObject.SetActive(true);
                        }
                        else if (reason == ShutdownReason.GameClosed.ToString())
                        {
                            noSessionText.text = LocalizationManager.Inst.GetLocalizedValue("pvp_sessionisclosed");
                            noSessionText.gameObject.SetActive(true);
                        }
                        launcher.Shutdown();
                        OnOpenMultiplayerMenu();
                    }
                    break;
                case ConnectionStatus.Connecting:
                    OnConnecting();
                    break;
                // The raw reason string is appended to the system message, then the launcher shuts
                // down and the multiplayer menu reopens.
                case ConnectionStatus.Failed:
                    MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.System, "Error!" + reason);
                    launcher.Shutdown();
                    OnOpenMultiplayerMenu();
                    break;
                default:
                    break;
            }
        }
        fusionStatus = status;
    }

    private void OnSpawnPlayer(NetworkRunner runner, PlayerRef playerref)
    {
        Debug.Log($"Spawning airship for player {playerref}");

        // The callback runs before the spawned object finishes setting up. Only the copy that has
        // input authority gets the current settings and InitData; copies for other players are
        // left untouched.
        currentPlayerPVP = runner.Spawn(playerLobbyPrefab,
            Vector3.zero, Quaternion.identity, playerref,
            (spawnRunner, networkObject) =>
            {
                var lobbyPlayer = networkObject.GetComponent<PVPPlayerLobby>();
                if (networkObject.HasInputAuthority)
                {
                    lobbyPlayer.Settings = currentGameSettings;
                    lobbyPlayer.InitData();
                    
                }
            });
        
        // Refreshes the lobby panel with the stored room code, which is either the generated code
        // or the one typed in.
        pvpMenuPanel.PVPLobbyPanel.OnJoinedMatch(isCreateRoom, currentRoomCode);
    }

    private void OnDespawnPlayer(NetworkRunner runner, PlayerRef playerref)
    {
        Debug.Log($"Despawning Player {playerref}");
        // A player with no entry in the list is skipped quietly.
        var playerLobby = Get(playerref);
        if (playerLobby != null)
        {
            playerLobby.TriggerDespawn();
        }
    }
    #endregion


    /// <summary>
    /// The 32-character alphabet leaves out I, O, 0 and 1. Random.Range with integer arguments
    /// excludes the upper bound, so every index from 0 to 31 is equally likely. Six characters give
    /// 32^6 = 1,073,741,824 possible codes.
    /// </summary>
    private string GenerateRoomCode(int length = 6)
    {
        var characters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789".ToCharArray();
        string id = "";
        for(int i=0;i< length; i++)
        {
            id += characters[Random.Range(0, characters.Length)];
        }
        return id;
    }

    #region Player Lobby
    public void AddPlayer(PVPPlayerLobby player)
    {
        Debug.Log("Player " + player.PlayerID + " Added");
        // Inserts before the first player with a larger PlayerID, so players with equal IDs end up
        // after those already in the list. With IDs [1, 3, 5], adding 4 gives position 2 and the
        // list [1, 3, 4, 5]; adding 7 finds no larger ID and appends it at the end.
        int position = pvpPlayers.Count;
        for (int index = 0; index < pvpPlayers.Count; index++)
        {
            if (pvpPlayers[index].PlayerID > player.PlayerID) { position = index; break; }
        }
        pvpPlayers.Insert(position, player);
    }

    public void RemovePlayer(PVPPlayerLobby player)
    {
        // A null player or one not in the list is ignored.
        if (player == null || !pvpPlayers.Contains(player)) 
            return;        
        pvpPlayers.Remove(player);
    }

    public PVPPlayerLobby Get(PlayerRef playerRef)
    {
        // Walking backward lets RemoveAt delete entries without skipping the next one. Entries
        // that were destroyed or have no network object are pruned along the way. A match is found
        // by the object's input authority, and null is returned when nothing matches.
        for (int i = pvpPlayers.Count - 1; i >= 0; --i)
        {
            if (pvpPlayers[i] == null || pvpPlayers[i].Object == null)
            {
                pvpPlayers.RemoveAt(i);
                Debug.Log("Removing null player");
            }
            else
            {
                if (pvpPlayers[i].Object.InputAuthority == playerRef)
                {
                    return pvpPlayers[i];
                }
            }
        }
        return null;
    }

    private bool IsAllReady()
    {
        // The count check is needed because All returns true on an empty list, which would
        // otherwise start the match with no players.
        if (PvpPlayers.Count > 0)
            return PvpPlayers.All(player => player.IsReady);
        return false;
    }
    private bool IsAllLoaded()
    {
        if (PvpPlayers.Count > 0)
            return PvpPlayers.All(player => player.IsLoaded);
        return false;
    }
    #endregion

}
