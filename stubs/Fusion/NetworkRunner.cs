// Stand-in for Photon Fusion's NetworkRunner: runs a shared session on this machine only (there is no Photon cloud).
// Sessions live in this process; spawned objects, input, ticks, RPCs (plain calls) and the runner callbacks all work locally.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Fusion
{
    public enum GameMode { Shared }

    public enum ShutdownReason { Ok, GameClosed, GameNotFound, GameIsFull, GameIdAlreadyExists }

    public class StartGameArgs
    {
        public GameMode GameMode;
        public string SessionName;
        public bool DisableClientSessionCreation;
    }

    public class StartGameResult
    {
        public bool Ok => ShutdownReason == ShutdownReason.Ok;
        public ShutdownReason ShutdownReason { get; internal set; }
    }

    public class SessionInfo
    {
        internal readonly List<NetworkRunner> Runners = new List<NetworkRunner>();
        internal int NextPlayerId;

        public string Name { get; internal set; }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
    }

    public class SimulationConfig
    {
        public int TickRate => Mathf.RoundToInt(1f / Time.fixedDeltaTime);
    }

    public class Simulation
    {
        public int Tick { get; internal set; }
        public SimulationConfig Config { get; } = new SimulationConfig();
    }

    public class NetworkRunner : MonoBehaviour
    {
        public delegate void OnBeforeSpawned(NetworkRunner runner, NetworkObject obj);

        static readonly Dictionary<string, SessionInfo> Sessions = new Dictionary<string, SessionInfo>();

        readonly List<INetworkRunnerCallbacks> _callbacks = new List<INetworkRunnerCallbacks>();
        readonly Dictionary<NetworkId, NetworkObject> _objects = new Dictionary<NetworkId, NetworkObject>();
        uint _lastId;
        object _input;
        bool _running;

        public bool IsShutdown { get; private set; }
        public PlayerRef LocalPlayer { get; private set; }
        public SessionInfo SessionInfo { get; private set; }
        public bool IsSharedModeMasterClient => _running && SessionInfo.Runners[0] == this;
        public Simulation Simulation { get; } = new Simulation();
        public int Tick => Simulation.Tick;
        public float DeltaTime => Time.fixedDeltaTime;
        public INetworkSceneManager SceneManager { get; private set; }

        public void AddCallbacks(params INetworkRunnerCallbacks[] callbacks)
        {
            foreach (var cb in callbacks)
                if (!_callbacks.Contains(cb))
                    _callbacks.Add(cb);
        }

        // Joins the named session, or creates it unless DisableClientSessionCreation is set.
        public Task<StartGameResult> StartGame(StartGameArgs args)
        {
            var result = new StartGameResult();
            var name = args.SessionName ?? Guid.NewGuid().ToString();
            Sessions.TryGetValue(name, out var session);
            if (session == null && args.DisableClientSessionCreation)
                result.ShutdownReason = ShutdownReason.GameNotFound;
            else if (session != null && !session.IsOpen)
                result.ShutdownReason = ShutdownReason.GameClosed;
            if (!result.Ok)
            {
                Shutdown(true, result.ShutdownReason);
                return Task.FromResult(result);
            }
            if (session == null)
                Sessions[name] = session = new SessionInfo { Name = name };
            SessionInfo = session;
            LocalPlayer = new PlayerRef(session.NextPlayerId++);
            session.Runners.Add(this);
            _running = true;
            Call(cb => cb.OnConnectedToServer(this));
            foreach (var other in session.Runners.Where(r => r != this))
            {
                other.Call(cb => cb.OnPlayerJoined(other, LocalPlayer));
                Call(cb => cb.OnPlayerJoined(this, other.LocalPlayer));
            }
            Call(cb => cb.OnPlayerJoined(this, LocalPlayer));
            return Task.FromResult(result);
        }

        public T Spawn<T>(T prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null, NetworkObjectPredictionKey? predictionKey = null, bool isSharedModeMasterClientObject = false) where T : SimulationBehaviour
        {
            return Spawn(prefab.gameObject, position, rotation, inputAuthority, onBeforeSpawned, predictionKey).GetComponent<T>();
        }

        public NetworkObject Spawn(GameObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null, NetworkObjectPredictionKey? predictionKey = null)
        {
            var go = Instantiate(prefab, position ?? Vector3.zero, rotation ?? Quaternion.identity);
            var obj = go.GetComponent<NetworkObject>();
            if (obj == null)
                obj = go.AddComponent<NetworkObject>();
            obj.Runner = this;
            obj.Id = new NetworkId(++_lastId);
            obj.InputAuthority = inputAuthority ?? PlayerRef.None;
            obj.StateAuthority = LocalPlayer;
            obj.Behaviours = go.GetComponentsInChildren<NetworkBehaviour>(true);
            foreach (var b in obj.Behaviours)
            {
                b.Runner = this;
                b.Object = obj;
                b.InitNetworkedState();
            }
            _objects[obj.Id] = obj;
            onBeforeSpawned?.Invoke(this, obj);
            foreach (var b in obj.Behaviours)
                b.Spawned();
            foreach (var b in obj.Behaviours)
                b.WatchNetworkedState();
            return obj;
        }

        public void Despawn(NetworkObject obj, bool allowPredicted = false)
        {
            if (obj == null || !_objects.Remove(obj.Id))
                return;
            Despawned(obj, true);
        }

        void Despawned(NetworkObject obj, bool hasState)
        {
            foreach (var b in obj.Behaviours)
                if (b != null)
                    b.Despawned(this, hasState);
            Destroy(obj.gameObject);
        }

        public NetworkObject FindObject(NetworkId id)
        {
            return _objects.TryGetValue(id, out var obj) && obj != null ? obj : null;
        }

        // Everyone is on this machine: no round trip.
        public double GetPlayerRtt(PlayerRef player) => 0;

        public void SetActiveScene(SceneRef scene)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene.Index);
        }

        public void Shutdown(bool destroyGameObject = true, ShutdownReason shutdownReason = ShutdownReason.Ok, bool forceShutdownProcedure = false)
        {
            if (IsShutdown)
                return;
            IsShutdown = true;
            _running = false;
            foreach (var obj in _objects.Values.ToList())
                if (obj != null)
                    Despawned(obj, false);
            _objects.Clear();
            if (SessionInfo != null && SessionInfo.Runners.Remove(this))
            {
                if (SessionInfo.Runners.Count == 0)
                    Sessions.Remove(SessionInfo.Name);
                foreach (var other in SessionInfo.Runners)
                    other.Call(cb => cb.OnPlayerLeft(other, LocalPlayer));
            }
            Call(cb => cb.OnShutdown(this, shutdownReason));
            if (destroyGameObject)
                Destroy(gameObject);
        }

        internal bool TryGetInput<T>(PlayerRef player, out T input)
        {
            if (player == LocalPlayer && _input is T t)
            {
                input = t;
                return true;
            }
            input = default;
            return false;
        }

        void Call(Action<INetworkRunnerCallbacks> call)
        {
            foreach (var cb in _callbacks.ToArray())
            {
                if (cb is UnityEngine.Object o && o == null)
                    continue;
                try { call(cb); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        List<NetworkBehaviour> LiveBehaviours()
        {
            foreach (var id in _objects.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList())
                _objects.Remove(id);
            return _objects.Values.SelectMany(o => o.Behaviours).Where(b => b != null).ToList();
        }

        // One simulation tick per fixed step: collect input, then FixedUpdateNetwork on every spawned behaviour.
        void FixedUpdate()
        {
            if (!_running)
                return;
            Simulation.Tick++;
            var input = new NetworkInput();
            Call(cb => cb.OnInput(this, input));
            _input = input.Data;
            foreach (var b in LiveBehaviours())
            {
                if (!_running)
                    return;
                if (b != null && b.isActiveAndEnabled)
                {
                    try { b.FixedUpdateNetwork(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        // Each frame: OnChanged callbacks for changed [Networked] properties, then Render.
        void Update()
        {
            if (!_running)
                return;
            var behaviours = LiveBehaviours();
            foreach (var b in behaviours)
                if (b != null)
                    b.CallChanged();
            foreach (var b in behaviours)
            {
                if (b != null && b.isActiveAndEnabled)
                {
                    try { b.Render(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        void OnDestroy()
        {
            Shutdown(false);
        }
    }
}
