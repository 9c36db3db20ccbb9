/*
 * Holds one player's lobby state as networked properties: ready flag, ship and officer data, name,
 * match settings, team slot and ping. Each instance registers with the PVPMenuController when
 * spawned and leaves it when despawned or torn down. Change callbacks pass every update on to the
 * lobby panel. Ready changes go through an RPC to the state authority. Other peers can ask this
 * player to move to the observer slot or to disconnect.
 */
using Fusion;
using Steamworks;
using UnityEngine;
using UnityEngine.Scripting;

public class PVPPlayerLobby : NetworkBehaviour
{

    /// <summary>
    /// The setter is private, so ready changes come through RPC_ChangeReadyState on the state
    /// authority; each change fires OnStateChanged on every peer.
    /// </summary>
    [Networked(OnChanged = nameof(OnStateChanged))] public NetworkBool IsReady { get; private set; }
    [Networked] public NetworkBool IsLoaded { get; set; }
    [Networked(OnChanged = nameof(OnShipChanged))] public PVPShipData PlayerShipData { get; set; }
    [Networked(OnChanged = nameof(OnShipChanged))] public PVPShipDetailData PlayerShipDetailData { get; private set; }
    /// <summary>
    /// Holds at most six officer entries, and SetupShipData clears them.
    /// </summary>
    [Networked, Capacity(6)] public NetworkLinkedList<PVPOfficerSaveData> officersSave { get; }
    [Networked]public string PlayerName { get; private set; }
    [Networked(OnChanged = nameof(GameSettingsChanged))] public PVPGameSettings Settings { get; set; } = PVPGameSettings.Default;
    /// <summary>
    /// Starts at team -1, slot -1, the same value RPC_MoveToObserver sets.
    /// </summary>
    [Networked(OnChanged = nameof(OnPositionChanged))] public PVPPosition Position {get; set;} = PVPPosition.Default;
    /// <summary>
    /// Not networked: each peer sets it locally in Spawned from the input authority.
    /// </summary>
    public int PlayerID {get; private set;}
    [Networked] public short Ping {get;private set;}
    
    /// <summary>
    /// Measured in seconds against the tick delta, so ping refreshes a little over once per second,
    /// because the check uses a strict greater-than.
    /// </summary>
    private static readonly int UPDATE_INTERVAL = 1;
    private float currentIntervalTime;
    public override void Spawned()
    {
        PlayerID = Object.InputAuthority;
        gameObject.name = "PlayerLobby" + PlayerID;
        PVPMenuController menuController = SceneController.Inst.GetGameController<PVPMenuController>();

        menuController.AddPlayer(this);
        // Only remote players are announced to the lobby panel; the local player is registered
        // with the controller but not passed to OnPlayerJoined.
        if(Object.HasInputAuthority == false)
            menuController.PVPMenuPanel.PVPLobbyPanel.OnPlayerJoined(this);
    }
    public override void Despawned(NetworkRunner runner, bool hasState)
    {
        PVPMenuController menuController = SceneController.Inst.GetGameController<PVPMenuController>();
        if(menuController != null)
        {
            // During a menu transition, the ready reset and panel update are skipped, but the
            // player is still removed from the controller.
            if(menuController.IsInTransition == false)
            {
                if(Object.HasInputAuthority && IsReady == true)
                    RPC_ChangeReadyState(false);
                menuController.PVPMenuPanel.PVPLobbyPanel.OnPlayerLeft(this);
            }
            menuController.RemovePlayer(this);
        }
    }

    public override void FixedUpdateNetwork()
    {
        if(Object.HasInputAuthority)
        {
            currentIntervalTime += Runner.DeltaTime;
            if(currentIntervalTime > UPDATE_INTERVAL)
            {
                // RTT is in seconds, so 0.085 becomes a ping of 85.
                Ping = (short)(Runner.GetPlayerRtt(Object.InputAuthority) * 1000);
                currentIntervalTime = 0;
            }
        }
    }

    /// <summary>
    /// Removes the player from the controller at once. If this peer has state authority it despawns
    /// straight away. Otherwise it polls every 100 ms until this peer is the shared-mode master
    /// client, then requests authority and polls until it gets it. As async void, callers cannot
    /// await it, and it stops if the runner goes away while waiting for master client.
    /// </summary>
    public async void TriggerDespawn()
    {
        PVPMenuController menuController = SceneController.Inst.GetGameController<PVPMenuController>();
        if (menuController != null)
            menuController.RemovePlayer(this);
        if (Object == null)
            return;
        if(Object.HasStateAuthority == true)
        {
            Runner.Despawn(Object);
            return;
        }

        while (Runner != null && Runner.IsSharedModeMasterClient == false)
        {
            await System.Threading.Tasks.Task.Delay(100);
        }
        
        if (Runner == null)
            return;
        Object.RequestStateAuthority();
        while(Object.HasStateAuthority == false)
        {
            await System.Threading.Tasks.Task.Delay(100);
        }
        if(Object.HasStateAuthority)
            Runner.Despawn(Object);
    }

    /// <summary>
    /// Uses the Steam persona name when Steam is up, else the player reference as text.
    /// </summary>
    public void InitData()
    {
        if(SteamManager.Initialized)
            PlayerName = SteamFriends.GetPersonaName();
        else
            PlayerName = Object.InputAuthority.ToString();
    }

    /// <summary>
    /// Both ship properties share OnShipChanged, so this assignment pair fires that callback for
    /// each property that changes.
    /// </summary>
    public void SetupShipData()
    {
        PlayerShipData = new PVPShipData(PlayerManager.Inst.Loadout.CurrentLoadoutData);
        PlayerShipDetailData = new PVPShipDetailData(PlayerManager.Inst.Loadout.CurrentLoadoutDetailData);
        officersSave.Clear();       
    }

    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    public void RPC_ChangeReadyState(NetworkBool state)
    {
        Debug.Log($"Setting {Object.Name} ready state to {state}");
        IsReady = state;
    }

    /// <summary>
    /// Sent by other peers to this player's input authority, and not run locally; the slot -1/-1
    /// puts the player among observers.
    /// </summary>
    [Rpc(RpcSources.Proxies, RpcTargets.InputAuthority, InvokeLocal = false, InvokeResim =true, TickAligned = true)]
    public void RPC_MoveToObserver()
    {
        PVPPosition nullPos = new PVPPosition{teamIndex = -1, slotIndex = -1};
        Position = nullPos;
    }

    /// <summary>
    /// Routed like RPC_MoveToObserver: the targeted player shuts down its own runner.
    /// </summary>
    [Rpc(RpcSources.Proxies, RpcTargets.InputAuthority, InvokeLocal = false, InvokeResim =true, TickAligned = true)]
    public void RPC_DisconnectFromServer()
    {
        Runner.Shutdown(true, ShutdownReason.Ok, false);
    }


    /// <summary>
    /// Preserve stops these static callbacks from being stripped, because they are only referenced
    /// by name in the Networked attributes.
    /// </summary>
    [Preserve]
    private static void OnStateChanged(Changed<PVPPlayerLobby> changed)
    {
        PVPMenuController menuController = SceneController.Inst.GetGameController<PVPMenuController>();
        menuController.PVPMenuPanel.PVPLobbyPanel.OnPlayerSetReady(changed.Behaviour);
        // The panel is updated before the all-ready check, so the check runs after the panel shows
        // the new state.
        menuController.CheckPlayerAllReady();
    }

    [Preserve]
    private static void OnShipChanged(Changed<PVPPlayerLobby> changed)
    {
        PVPMenuController menuController = SceneController.Inst.GetGameController<PVPMenuController>();
        menuController.PVPMenuPanel.PVPLobbyPanel.OnPlayerShipChanged(changed.Behaviour);
    }

    [Preserve]
    private static void OnPositionChanged(Changed<PVPPlayerLobby> changed)
    {
        PVPPosition oldPos = new PVPPosition();
        // LoadOld points Behaviour at the previous values, and LoadNew must follow before reading
        // the current Position; a move from team 0 slot 2 to observer logs "team : 0 slot : 2 >
        // team : -1 slot : -1".
        changed.LoadOld();
        oldPos = changed.Behaviour.Position;

        changed.LoadNew();

        PVPMenuController menuController = SceneController.Inst.GetGameController<PVPMenuController>();
        Debug.Log($"OnPositionChanged : {oldPos} > {changed.Behaviour.Position}");        
        menuController.PVPMenuPanel.PVPLobbyPanel.OnPositionChanged(changed.Behaviour,oldPos);
    }
    [Preserve]
    private static void GameSettingsChanged(Changed<PVPPlayerLobby> changed)
    {
        // The settings are copied to the controller first, then each field is pushed to the panel.
        PVPGameSettings newSettings = changed.Behaviour.Settings;
        PVPMenuController menuController = SceneController.Inst.GetGameController<PVPMenuController>();
        menuController.GameSettings = newSettings;
        menuController.PVPMenuPanel.PVPLobbyPanel.SetGameMode(newSettings.pvpGameMode);
        menuController.PVPMenuPanel.PVPLobbyPanel.SetNumberShip(newSettings.numShips);
        menuController.PVPMenuPanel.PVPLobbyPanel.SetMaximumCost(newSettings.maximumCost);
        menuController.PVPMenuPanel.PVPLobbyPanel.SetMapIndex(newSettings.mapId);
    }
}
