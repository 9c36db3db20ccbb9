// Stand-in for the FusionHelpers sample's FusionLauncher: starts a shared session on a new runner, reports the connection status, and hands player joins and leaves to the game.
using System;
using System.Collections.Generic;
using Fusion;
using Fusion.Sockets;
using UnityEngine;

namespace Multiplayer.FusionHelpers
{
    public class FusionLauncher : MonoBehaviour, INetworkRunnerCallbacks
    {
        public enum ConnectionStatus { Disconnected, Connecting, Failed, Connected }

        public Action<NetworkRunner, ConnectionStatus, string> ConnectionCallback;
        public Action<NetworkRunner, PlayerRef> SpawnPlayerCallback;
        public Action<NetworkRunner, PlayerRef> DespawnPlayerCallback;
        Action<NetworkRunner> _spawnWorldCallback;

        public NetworkRunner Runner { get; private set; }
        public ConnectionStatus Status { get; private set; }

        // Creates the session, or joins it if it already runs.
        public void Launch(GameMode mode, string room, Action<NetworkRunner, ConnectionStatus, string> onConnect, Action<NetworkRunner> onSpawnWorld, Action<NetworkRunner, PlayerRef> onSpawnPlayer, Action<NetworkRunner, PlayerRef> onDespawnPlayer)
        {
            StartSession(mode, room, false, onConnect, onSpawnWorld, onSpawnPlayer, onDespawnPlayer);
        }

        // Joins a running session only; a missing one ends with ShutdownReason.GameNotFound.
        public void JoinGame(GameMode mode, string room, Action<NetworkRunner, ConnectionStatus, string> onConnect, Action<NetworkRunner> onSpawnWorld, Action<NetworkRunner, PlayerRef> onSpawnPlayer, Action<NetworkRunner, PlayerRef> onDespawnPlayer)
        {
            StartSession(mode, room, true, onConnect, onSpawnWorld, onSpawnPlayer, onDespawnPlayer);
        }

        void StartSession(GameMode mode, string room, bool joinOnly, Action<NetworkRunner, ConnectionStatus, string> onConnect, Action<NetworkRunner> onSpawnWorld, Action<NetworkRunner, PlayerRef> onSpawnPlayer, Action<NetworkRunner, PlayerRef> onDespawnPlayer)
        {
            ConnectionCallback = onConnect;
            _spawnWorldCallback = onSpawnWorld;
            SpawnPlayerCallback = onSpawnPlayer;
            DespawnPlayerCallback = onDespawnPlayer;
            DontDestroyOnLoad(gameObject);
            // A runner starts once, so every session gets a new one, on a child that its shutdown may destroy.
            Runner = new GameObject("NetworkRunner " + room).AddComponent<NetworkRunner>();
            Runner.transform.SetParent(transform);
            Runner.AddCallbacks(this);
            SetConnectionStatus(ConnectionStatus.Connecting, "");
            Runner.StartGame(new StartGameArgs { GameMode = mode, SessionName = room, DisableClientSessionCreation = joinOnly });
        }

        public void Shutdown()
        {
            if (Runner != null)
                Runner.Shutdown();
        }

        void SetConnectionStatus(ConnectionStatus status, string reason)
        {
            Status = status;
            ConnectionCallback?.Invoke(Runner, status, reason);
        }

        // In a shared session each player spawns its own avatar once connected, before the connection is reported.
        public void OnConnectedToServer(NetworkRunner runner)
        {
            if (runner.IsSharedModeMasterClient)
                _spawnWorldCallback?.Invoke(runner);
            SpawnPlayerCallback?.Invoke(runner, runner.LocalPlayer);
            SetConnectionStatus(ConnectionStatus.Connected, "");
        }

        public void OnPlayerJoined(NetworkRunner runner, PlayerRef player) { }

        public void OnPlayerLeft(NetworkRunner runner, PlayerRef player) => DespawnPlayerCallback?.Invoke(runner, player);
        public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason) => SetConnectionStatus(ConnectionStatus.Disconnected, shutdownReason.ToString());
        public void OnDisconnectedFromServer(NetworkRunner runner) => SetConnectionStatus(ConnectionStatus.Disconnected, "");
        public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason) => SetConnectionStatus(ConnectionStatus.Failed, reason.ToString());
        public void OnInput(NetworkRunner runner, NetworkInput input) { }
        public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input) { }
        public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token) { }
        public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message) { }
        public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList) { }
        public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data) { }
        public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) { }
        public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data) { }
        public void OnSceneLoadDone(NetworkRunner runner) { }
        public void OnSceneLoadStart(NetworkRunner runner) { }
    }
}
