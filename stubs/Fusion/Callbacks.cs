// Stand-in for Photon Fusion's INetworkRunnerCallbacks and the types its methods take.
using System;
using System.Collections.Generic;
using Fusion.Sockets;

namespace Fusion
{
    public interface INetworkRunnerCallbacks
    {
        void OnPlayerJoined(NetworkRunner runner, PlayerRef player);
        void OnPlayerLeft(NetworkRunner runner, PlayerRef player);
        void OnInput(NetworkRunner runner, NetworkInput input);
        void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input);
        void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason);
        void OnConnectedToServer(NetworkRunner runner);
        void OnDisconnectedFromServer(NetworkRunner runner);
        void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token);
        void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason);
        void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message);
        void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList);
        void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data);
        void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken);
        void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data);
        void OnSceneLoadDone(NetworkRunner runner);
        void OnSceneLoadStart(NetworkRunner runner);
    }

    // What OnInput fills in for the current tick.
    public class NetworkInput
    {
        internal object Data;

        public void Set<T>(T input) where T : struct, INetworkInput { Data = input; }
    }

    public static class NetworkRunnerCallbackArgs
    {
        public class ConnectRequest { }
    }

    public struct SimulationMessagePtr { }

    public class HostMigrationToken { }
}

namespace Fusion.Sockets
{
    public struct NetAddress { }

    public enum NetConnectFailedReason { Timeout }
}
