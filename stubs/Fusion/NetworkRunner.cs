// Stand-in for Photon Fusion's NetworkRunner: runs a Shared session between processes on this machine (Session.cs; there is
// no Photon cloud). Each player simulates what it has state authority over; its spawns, despawns, changed [Networked] values
// and objects' places (as NetworkTransform and NetworkRigidbody carry them) go to the others each tick, and its RPCs (Rpc.cs)
// to the players they target. A spawned prefab is found on the other side by its name and components. Ticks run on the
// clock, as the players' do in a session (a process ahead of it waits), and the session's tick is the latest any player has
// reached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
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

        readonly List<INetworkRunnerCallbacks> _callbacks = new List<INetworkRunnerCallbacks>();
        readonly Dictionary<NetworkId, NetworkObject> _objects = new Dictionary<NetworkId, NetworkObject>();
        readonly Dictionary<NetworkId, string> _places = new Dictionary<NetworkId, string>();
        uint _lastId;
        readonly System.Diagnostics.Stopwatch _clock = new System.Diagnostics.Stopwatch();
        int _ticks;
        object _input;
        bool _running;
        Session _session;

        public bool IsShutdown { get; private set; }
        public PlayerRef LocalPlayer { get; private set; }
        public SessionInfo SessionInfo { get; private set; }
        public bool IsSharedModeMasterClient => _running && _session.IsMaster;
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

        public void RemoveCallbacks(params INetworkRunnerCallbacks[] callbacks)
        {
            foreach (var cb in callbacks)
                _callbacks.Remove(cb);
        }

        // Joins the named session, or creates it unless DisableClientSessionCreation is set.
        public Task<StartGameResult> StartGame(StartGameArgs args)
        {
            // The task is already completed when StartGame returns, because the session is joined
            // or created before it returns. Fusion's StartGame finishes later, once the connection
            // is made.
            var result = new StartGameResult();
            var name = args.SessionName ?? Guid.NewGuid().ToString();
            _session = Session.Join(name, out var reason);
            if (_session == null && (args.DisableClientSessionCreation || reason != ShutdownReason.GameNotFound))
                result.ShutdownReason = reason;
            if (!result.Ok)
            {
                Shutdown(true, result.ShutdownReason);
                return Task.FromResult(result);
            }
            if (_session == null)
                _session = Session.Create(name);
            SessionInfo = new SessionInfo { Name = name };
            _session.IsOpen = () => SessionInfo.IsOpen;
            LocalPlayer = new PlayerRef(_session.LocalPlayer);
            Rpcs.Weave();
            _clock.Start();
            _running = true;
            Call(cb => cb.OnConnectedToServer(this));
            foreach (var other in _session.Players.Where(p => p != _session.LocalPlayer))
                Call(cb => cb.OnPlayerJoined(this, new PlayerRef(other)));
            Call(cb => cb.OnPlayerJoined(this, LocalPlayer));
            return Task.FromResult(result);
        }

        public T Spawn<T>(T prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null, NetworkObjectPredictionKey? predictionKey = null, bool isSharedModeMasterClientObject = false) where T : SimulationBehaviour
        {
            // isSharedModeMasterClientObject is dropped here, so the player who spawns the object
            // always takes state authority. In Fusion, the flag gives that authority to the
            // shared-mode master client instead.
            return Spawn(prefab.gameObject, position, rotation, inputAuthority, onBeforeSpawned, predictionKey).GetComponent<T>();
        }

        public NetworkObject Spawn(GameObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null, NetworkObjectPredictionKey? predictionKey = null)
        {
            // Ids are the session's: the spawning player's in the high byte.
            var obj = Create(prefab, position, rotation, new NetworkId((uint)(_session.LocalPlayer + 1) << 24 | ++_lastId), inputAuthority ?? PlayerRef.None, LocalPlayer);
            // predictionKey is taken but never used in this stub, unlike Fusion, which uses it to
            // match predicted spawns.
            onBeforeSpawned?.Invoke(this, obj);
            foreach (var b in obj.Behaviours)
                b.Spawned();
            foreach (var b in obj.Behaviours)
                b.WatchNetworkedState();
            SendSpawn(obj);
            return obj;
        }

        NetworkObject Create(GameObject prefab, Vector3? position, Quaternion? rotation, NetworkId id, PlayerRef inputAuthority, PlayerRef stateAuthority)
        {
            var go = Instantiate(prefab, position ?? Vector3.zero, rotation ?? Quaternion.identity);
            var obj = go.GetComponent<NetworkObject>();
            if (obj == null)
                obj = go.AddComponent<NetworkObject>();
            obj.Prefab = PrefabKey(prefab);
            obj.Runner = this;
            obj.Id = id;
            obj.InputAuthority = inputAuthority;
            obj.StateAuthority = stateAuthority;
            obj.Behaviours = go.GetComponentsInChildren<NetworkBehaviour>(true);
            foreach (var b in obj.Behaviours)
            {
                b.Runner = this;
                b.Object = obj;
                b.InitNetworkedState();
            }
            _objects[obj.Id] = obj;
            return obj;
        }

        // A prefab as both sides know it: its name and its root's components.
        static string PrefabKey(GameObject prefab) =>
            prefab.name + ":" + string.Join("+", prefab.GetComponents<Component>().Where(c => !(c is Transform) && !(c is NetworkObject)).Select(c => c.GetType().Name));

        static GameObject FindPrefab(string key) =>
            UnityEngine.Object.live.Values.Reverse().OfType<GameObject>().FirstOrDefault(g => !g.destroyed && !g.scene.IsValid() && PrefabKey(g) == key);

        void SendSpawn(NetworkObject obj)
        {
            _places.Remove(obj.Id);
            _session.Send(new SessionMessage
            {
                Type = "spawn", Id = obj.Id.Raw, Prefab = obj.Prefab, Scene = obj.gameObject.scene.name, InputAuthority = obj.InputAuthority.RawEncoded, StateAuthority = obj.StateAuthority.RawEncoded,
                Place = Place(obj), Values = obj.Behaviours.SelectMany((b, i) => b.ChangedState(obj.Id.Raw, i, true)).ToList(), Tick = Tick,
            });
        }

        public void Despawn(NetworkObject obj, bool allowPredicted = false)
        {
            // allowPredicted is ignored in this stub.
            if (obj == null || !_objects.Remove(obj.Id))
                return;
            _session?.Send(new SessionMessage { Type = "despawn", Id = obj.Id.Raw, Tick = Tick });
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

        internal void RequestStateAuthority(NetworkObject obj)
        {
            obj.StateAuthority = LocalPlayer;
            _places.Remove(obj.Id);
            _session.Send(new SessionMessage { Type = "authority", Id = obj.Id.Raw, StateAuthority = LocalPlayer.RawEncoded, Tick = Tick });
        }

        internal void SendRpc(NetworkBehaviour behaviour, string method, List<string> args, PlayerRef target)
        {
            _session?.Send(new SessionMessage { Type = "rpc", Id = behaviour.Object.Id.Raw, Behaviour = Array.IndexOf(behaviour.Object.Behaviours, behaviour), Method = method, Args = args, Target = target.RawEncoded, Tick = Tick });
        }

        // Players on this machine: no round trip to speak of.
        public double GetPlayerRtt(PlayerRef player) => 0;

        public void SetActiveScene(SceneRef scene)
        {
            // This loads the scene only in this process, sends nothing to the others, and lets any
            // player call it. In Fusion's shared mode, only the master client changes the scene,
            // and the change reaches every player.
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene.Index);
        }

        public void Shutdown(bool destroyGameObject = true, ShutdownReason shutdownReason = ShutdownReason.Ok, bool forceShutdownProcedure = false)
        {
            if (IsShutdown)
                return;
            IsShutdown = true;
            _running = false;
            _session?.Close();
            foreach (var obj in _objects.Values.ToList())
                if (obj != null)
                    Despawned(obj, false);
            _objects.Clear();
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

        // What the others sent since the last tick, in the order they sent it. An object spawned in a scene this player has not
        // made active yet waits for it, with what was sent after it, as the instance is made in the active scene.
        void Receive()
        {
            while (_running && _session.Received.TryPeek(out var m) && (m.Type != "spawn" || m.Scene == null || m.Scene == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
                && _session.Received.TryDequeue(out m))
            {
                Simulation.Tick = Math.Max(Simulation.Tick, m.Tick);
                var obj = m.Id != 0 ? FindObject(new NetworkId(m.Id)) : null;
                try
                {
                    switch (m.Type)
                    {
                        case "joined":
                            Call(cb => cb.OnPlayerJoined(this, new PlayerRef(m.Player)));
                            // The new player gets what this one has state authority over.
                            foreach (var own in _objects.Values.Where(o => o != null && o.HasStateAuthority).ToList())
                                SendSpawn(own);
                            break;
                        case "left":
                            Call(cb => cb.OnPlayerLeft(this, new PlayerRef(m.Player)));
                            break;
                        case "closed":
                            Call(cb => cb.OnDisconnectedFromServer(this));
                            Shutdown(true, ShutdownReason.GameClosed);
                            break;
                        case "spawn":
                            if (obj != null)
                                break;
                            if (!(FindPrefab(m.Prefab) is GameObject prefab))
                            {
                                Debug.LogWarning($"No prefab {m.Prefab} to spawn {m.Id} of player {m.From}");
                                break;
                            }
                            var place = JsonConvert.DeserializeObject<float[]>(m.Place);
                            obj = Create(prefab, new Vector3(place[0], place[1], place[2]), new Quaternion(place[3], place[4], place[5], place[6]), new NetworkId(m.Id), PlayerRef.FromEncoded(m.InputAuthority), PlayerRef.FromEncoded(m.StateAuthority));
                            foreach (var v in m.Values)
                                obj.Behaviours[v.Behaviour].ApplyState(v, this);
                            foreach (var b in obj.Behaviours)
                                b.Spawned();
                            foreach (var b in obj.Behaviours)
                                b.WatchNetworkedState();
                            break;
                        case "despawn":
                            if (obj != null && _objects.Remove(obj.Id))
                                Despawned(obj, true);
                            break;
                        case "authority":
                            if (obj != null)
                                obj.StateAuthority = PlayerRef.FromEncoded(m.StateAuthority);
                            break;
                        case "state":
                            foreach (var v in m.Values)
                            {
                                var target = FindObject(new NetworkId(v.Id));
                                if (target == null || target.HasStateAuthority)
                                    continue;
                                if (v.Property == null)
                                    SetPlace(target, JsonConvert.DeserializeObject<float[]>(v.Value));
                                else
                                    target.Behaviours[v.Behaviour].ApplyState(v, this);
                            }
                            break;
                        case "rpc":
                            if (obj != null && obj.Behaviours[m.Behaviour] is NetworkBehaviour behaviour)
                                Rpcs.Receive(behaviour, m.Method, m.Args, PlayerRef.FromEncoded(m.Target));
                            break;
                    }
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Where an object is, and how its body moves.
        static string Place(NetworkObject obj)
        {
            var t = obj.transform;
            var body = obj.GetComponent<Rigidbody>();
            Vector3 p = t.position, v = body != null ? body.velocity : Vector3.zero, w = body != null ? body.angularVelocity : Vector3.zero;
            var r = t.rotation;
            return JsonConvert.SerializeObject(new[] { p.x, p.y, p.z, r.x, r.y, r.z, r.w, v.x, v.y, v.z, w.x, w.y, w.z });
        }

        static void SetPlace(NetworkObject obj, float[] place)
        {
            obj.transform.position = new Vector3(place[0], place[1], place[2]);
            obj.transform.rotation = new Quaternion(place[3], place[4], place[5], place[6]);
            var body = obj.GetComponent<Rigidbody>();
            if (body != null)
            {
                body.velocity = new Vector3(place[7], place[8], place[9]);
                body.angularVelocity = new Vector3(place[10], place[11], place[12]);
            }
        }

        // What changed of the objects this player has state authority over, sent each tick even with nothing changed: its tick
        // keeps the others' up with this one's (a player that heard nothing would stamp its spawns with a tick long past).
        void SendState()
        {
            var values = new List<SessionValue>();
            foreach (var obj in _objects.Values.Where(o => o != null && o.HasStateAuthority))
            {
                for (int i = 0; i < obj.Behaviours.Length; i++)
                    if (obj.Behaviours[i] != null)
                        values.AddRange(obj.Behaviours[i].ChangedState(obj.Id.Raw, i, false));
                var place = Place(obj);
                if (!_places.TryGetValue(obj.Id, out var last) || last != place)
                    values.Add(new SessionValue { Id = obj.Id.Raw, Value = _places[obj.Id] = place });
            }
            _session.Send(new SessionMessage { Type = "state", Values = values, Tick = Tick });
        }

        // One simulation tick per fixed step: what the others sent, input, FixedUpdateNetwork on every spawned behaviour, then
        // what changed goes to the others.
        void FixedUpdate()
        {
            if (!_running)
                return;
            Receive();
            if (!_running)
                return;
            var ahead = ++_ticks * Time.fixedDeltaTime - _clock.Elapsed.TotalSeconds;
            if (ahead > 0)
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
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
            if (_running)
            {
                SendState();
                _session.Flush();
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
