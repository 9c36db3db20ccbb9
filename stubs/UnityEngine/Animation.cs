// Stand-in for UnityEngine's animation types (Animator, Animation, controllers, clips, state info): parameters are kept, layer 0 follows the controller's state graph, given as plain data, and its states' clips send their events; nothing is animated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Setters store parameters by name hash, and Tick, Play and the state queries all run Init
    /// first, which picks the default state (else the first) whenever the controller's graph
    /// changes; Tick then sends passed clip events and takes at most eight transitions a frame.
    /// </summary>
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationEvent { public string functionName = ""; public float time; }

    public class AnimationClip : Object
    {
        public float length, frameRate = 60f;
        public WrapMode wrapMode;
        public bool legacy;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    // The graph the engine reads from a .controller asset, kept as plain data (layer 0): states with their clip (motion; a state
    // without one lasts `length`), and transitions with their conditions.
    public class RuntimeAnimatorController : Object
    {
        public enum ConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }
        [Serializable] public class State { public string name = ""; public AnimationClip motion; public float length = 1f, speed = 1f; public bool loop; }
        [Serializable] public class Condition { public string parameter = ""; public ConditionMode mode = ConditionMode.If; public float threshold; }
        [Serializable] public class Transition { public string from = "", to = ""; public bool hasExitTime; public float exitTime = 1f; public List<Condition> conditions = new List<Condition>(); }

        public string defaultState = "";
        public List<State> states = new List<State>();
        public List<Transition> transitions = new List<Transition>();
        public AnimationClip[] animationClips => graph.states.Select(s => s.motion).Where(c => c != null).Distinct().ToArray();
        internal virtual RuntimeAnimatorController graph => this;
        internal virtual AnimationClip Clip(AnimationClip c) => c;
        internal State Find(string name) => graph.states.Find(x => x.name == name);
    }

    // A state plays the overriding clip of its own clip where one is set (not null), else its own.
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        internal override RuntimeAnimatorController graph => runtimeAnimatorController != null ? runtimeAnimatorController.graph : this;
        internal override AnimationClip Clip(AnimationClip c) =>
            c != null && overrides.TryGetValue(c, out var o) && o != null ? o : runtimeAnimatorController != null ? runtimeAnimatorController.Clip(c) : c;
        public AnimationClip this[string name]
        {
            get { var c = Array.Find(animationClips, x => x.name == name); return c == null ? null : Clip(c); }
            set { foreach (var c in animationClips) if (c.name == name) overrides[c] = value; }
        }
        public AnimationClip this[AnimationClip clip]
        {
            get => Clip(clip);
            set { if (clip != null) overrides[clip] = value; }
        }
        public int overridesCount => animationClips.Length;
        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> list)
        {
            foreach (var kv in list) if (kv.Key != null) overrides[kv.Key] = kv.Value;
        }
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> list)
        {
            list.Clear();
            foreach (var c in animationClips) list.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, overrides.TryGetValue(c, out var o) ? o : null));
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        public float normalizedTime, length, speed;
        public bool loop;
        public int shortNameHash => m_Hash;
        /// <summary>
        /// This always equals shortNameHash, while Unity hashes the layer-qualified path (such as
        /// "Base Layer.Name"), so there the two hashes differ.
        /// </summary>
        public int fullPathHash => m_Hash;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash || Animator.StringToHash("Base Layer." + name) == m_Hash;
        /// <summary>
        /// Always false in this stub, unlike Unity, which compares the current state's tag.
        /// </summary>
        public bool IsTag(string tag) => false;
    }

    public class Animator : Behaviour
    {
        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, int> ints = new Dictionary<int, int>();
        Dictionary<int, bool> bools = new Dictionary<int, bool>();
        List<int> triggers = new List<int>();
        Dictionary<int, int> states = new Dictionary<int, int>();
        public float speed = 1f;
        public bool keepAnimatorControllerStateOnDisable, applyRootMotion, fireEvents = true;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        /// <summary>
        /// Always 1 here, while Unity reports the controller's number of layers.
        /// </summary>
        public int layerCount => 1;
        public bool isInitialized => runtimeAnimatorController != null;

        // FNV-1a of the UTF-16 code units: a fixed name-to-id map.
        public static int StringToHash(string name)
        {
            uint h = 2166136261u;
            foreach (char c in name ?? "") { h ^= c; h *= 16777619u; }
            return (int)h;
        }
        public void SetFloat(string name, float v) => floats[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => floats[id] = v;
        /// <summary>
        /// Damping is ignored and the value is set at once, while Unity moves it toward the target
        /// over dampTime.
        /// </summary>
        public void SetFloat(string name, float v, float dampTime, float deltaTime) => SetFloat(name, v);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int v) => ints[StringToHash(name)] = v;
        public void SetInteger(int id, int v) => ints[id] = v;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out var v) ? v : 0;
        public void SetBool(string name, bool v) => bools[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => bools[id] = v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { if (!triggers.Contains(id)) triggers.Add(id); }
        public void ResetTrigger(string name) => triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);
        public bool IsTriggerSet(int id) => triggers.Contains(id);

        // Layer 0 follows the controller's graph, stepped each frame after Update (Engine.RunFrame): the state plays its clip, whose
        // events are sent as messages to the object's scripts when the state's time passes theirs (events at 0 on entering, each
        // cycle of a looping state); then a transition is taken once its conditions hold (triggers are used up) and, with an exit
        // time, once the state has played that far. Asked about before its first step, it is in the default state.
        RuntimeAnimatorController.State current;
        RuntimeAnimatorController m_Graph;
        AnimationClip m_Clip;
        float enteredAt, played;
        float Now => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
        float Length => m_Clip != null ? m_Clip.length : current.length;
        void Enter(RuntimeAnimatorController.State st, float normalizedTime = 0f)
        {
            current = st;
            m_Clip = runtimeAnimatorController.Clip(st.motion);
            states[0] = StringToHash(st.name);
            enteredAt = Now - Mathf.Max(0f, normalizedTime) * Length / Mathf.Max(1e-4f, Mathf.Abs(speed * st.speed));
            played = normalizedTime > 0f ? normalizedTime * Length : -1f;
        }
        float Played() => (Now - enteredAt) * speed * current.speed;
        float NormalizedTime() => Length <= 0f ? 1f : Played() / Length;
        bool Holds(RuntimeAnimatorController.Condition c)
        {
            int id = StringToHash(c.parameter);
            float v = floats.TryGetValue(id, out var f) ? f : ints.TryGetValue(id, out var i) ? i : 0f;
            bool b = bools.TryGetValue(id, out var bv) ? bv : triggers.Contains(id);
            return c.mode switch
            {
                RuntimeAnimatorController.ConditionMode.If => b,
                RuntimeAnimatorController.ConditionMode.IfNot => !b,
                RuntimeAnimatorController.ConditionMode.Greater => v > c.threshold,
                RuntimeAnimatorController.ConditionMode.Less => v < c.threshold,
                RuntimeAnimatorController.ConditionMode.Equals => v == c.threshold,
                _ => v != c.threshold,
            };
        }
        bool Init()
        {
            var ctrl = runtimeAnimatorController;
            if (ctrl == null || !isActiveAndEnabled) return false;
            if (m_Graph != ctrl.graph || current == null)
            {
                m_Graph = ctrl.graph;
                var first = ctrl.Find(m_Graph.defaultState) ?? (m_Graph.states.Count > 0 ? m_Graph.states[0] : null);
                if (first == null) return false;
                Enter(first);
            }
            return true;
        }
        void FireEvents()
        {
            float from = played, to = played = Played(), len = m_Clip == null ? 0f : m_Clip.length;
            if (m_Clip == null || !fireEvents || to <= from) return;
            bool cycles = current.loop && len > 0f;
            for (float c = cycles && from > 0f ? Mathf.Floor(from / len) * len : 0f; c <= to; c += len)
            {
                foreach (var e in m_Clip.events)
                    if (c + e.time > from && c + e.time <= to)
                        foreach (var mb in GetComponents<MonoBehaviour>()) Engine.Send(mb, e.functionName);
                if (!cycles) break;
            }
        }
        internal void Tick()
        {
            for (int guard = 0; guard < 8 && Init(); guard++)
            {
                FireEvents();
                RuntimeAnimatorController.Transition taken = null;
                foreach (var t in m_Graph.transitions)
                {
                    if (t.from != "" && t.from != current.name) continue;
                    if (t.from == "" && t.to == current.name) continue;
                    if (t.hasExitTime && NormalizedTime() < t.exitTime) continue;
                    if (!t.hasExitTime && t.conditions.Count == 0) continue;
                    if (t.conditions.TrueForAll(Holds)) { taken = t; break; }
                }
                var next = taken == null ? null : runtimeAnimatorController.Find(taken.to);
                if (next == null) return;
                foreach (var c in taken.conditions) triggers.Remove(StringToHash(c.parameter));
                Enter(next);
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Init();
            var st = runtimeAnimatorController?.graph.states.Find(x => StringToHash(x.name) == stateNameHash);
            if (st != null && layer <= 0) Enter(st, float.IsInfinity(normalizedTime) ? 0f : normalizedTime);
            else states[Math.Max(0, layer)] = stateNameHash;
        }
        /// <summary>
        /// The duration is ignored and the state is entered at once, while Unity blends into it
        /// over that duration.
        /// </summary>
        public void CrossFade(string stateName, float duration, int layer = -1) => Play(stateName, layer);
        public void CrossFadeInFixedTime(string stateName, float duration, int layer = -1) => Play(stateName, layer);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            Init();
            var info = new AnimatorStateInfo { m_Hash = states.TryGetValue(layer, out var h) ? h : 0, speed = speed };
            if (layer == 0 && current != null) { info.length = Length; info.loop = current.loop; info.speed = speed * current.speed; info.normalizedTime = NormalizedTime(); }
            return info;
        }
        /// <summary>
        /// Always default, and IsInTransition always false, because states switch instantly here;
        /// Unity reports the state being blended to during a transition.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default;
        public bool IsInTransition(int layer) => false;
        /// <summary>
        /// Always false, unlike Unity, which reports whether the layer has that state.
        /// </summary>
        public bool HasState(int layer, int stateId) => false;
        /// <summary>
        /// The weight is discarded, while Unity stores it for layers above 0 and GetLayerWeight
        /// returns it.
        /// </summary>
        public void SetLayerWeight(int layer, float w) { }
        public float GetLayerWeight(int layer) => layer == 0 ? 1f : 0f;
        public void Rebind() { floats.Clear(); ints.Clear(); bools.Clear(); triggers.Clear(); states.Clear(); current = null; m_Graph = null; }
        /// <summary>
        /// Does nothing, while Unity evaluates the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public class Avatar : Object { }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float speed = 1f, normalizedTime, time, weight;
        public bool enabled;
        public WrapMode wrapMode;
        public float length => clip != null ? clip.length : 0f;
    }

    public class Animation : Behaviour, IEnumerable
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationClip m_Clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public AnimationClip clip { get => m_Clip; set { m_Clip = value; if (value != null) AddClip(value, value.name); } }
        /// <summary>
        /// Always false here, and Stop, IsPlaying and CrossFade do nothing, while Unity's Animation
        /// plays clips and reports them as playing.
        /// </summary>
        public bool isPlaying => false;
        public AnimationState this[string name] => states.TryGetValue(name ?? "", out var s) ? s : null;
        public void AddClip(AnimationClip c, string name) { if (!states.ContainsKey(name)) states[name] = new AnimationState { clip = c, name = name }; }
        public bool Play() => m_Clip != null;
        public bool Play(string name) => states.ContainsKey(name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string name, PlayMode mode) => Play(name);
        public void Stop() { }
        public void Stop(string name) { }
        public bool IsPlaying(string name) => false;
        public void CrossFade(string name, float fadeLength = 0.3f) { }
        public void Rewind() { foreach (var s in states.Values) s.time = 0f; }
        public IEnumerator GetEnumerator() => states.Values.GetEnumerator();
    }
}
