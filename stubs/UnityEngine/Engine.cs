// Stand-in for Unity's player loop. The host calls Engine.RunFrame()/RunFrames(n): each frame advances Time, finishes
// pending scene loads (a coroutine waiting on one goes on), calls Start, FixedUpdate steps (each followed by the physics step), Update, Invoke timers, coroutines, Animators, LateUpdate, end-of-frame
// coroutines, then destroys what was destroyed. The frame loop's thread has Unity's synchronization context: what an await
// posts back (an async void method's exception too) runs after the coroutines' Update step, an exception logged. Engine.LiveObjects lists the live objects; Engine.QuitRequested is set by Application.Quit;
// at the end of that frame scripts get OnApplicationQuit, then every object is destroyed (OnDisable, OnDestroy).
// A frame lasts Time.frameStep (1/60 s by default). Scenes: SceneManager.RegisterScene; blank assets: Resources.CreatePlaceholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Animator> animators = new List<Animator>();
        static MonoBehaviour[] snapshot;
        // The scripts not yet started, and those of each loop message's method, in the order they were added (a copy of each list
        // at the start of a pass, so that what a call adds waits for the next).
        static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        static readonly Dictionary<string, List<MonoBehaviour>> receivers = new[] { "FixedUpdate", "Update", "LateUpdate" }.ToDictionary(m => m, m => new List<MonoBehaviour>());
        static readonly Dictionary<string, MonoBehaviour[]> receiverSnapshots = new Dictionary<string, MonoBehaviour[]>();
        // A destroyed script leaves these lists at the next copy.
        static bool removedAny;
        // Bumped by whatever may let a script start (one added or woken, an activation, a parent or an enabled flag changed):
        // the scripts not yet started are looked through again only after that.
        internal static int changes;
        static int changesSeen = -1;
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> delayed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int suspended;
        static bool quitSent;

        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<Object> LiveObjects => Object.live.Values.Where(o => !o.destroyed).ToArray();

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

        public static void RunFrame()
        {
            if (!(SynchronizationContext.Current is UnitySynchronizationContext)) SynchronizationContext.SetSynchronizationContext(new UnitySynchronizationContext());
            Time.Advance();
            foreach (var op in pendingOps.Distinct().ToArray())
            {
                pendingOps.Remove(op);
                if (!op.allowSceneActivation) op.progress = 0.9f;
                else try { op.Finish(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.waiting is AsyncOperation a && a.isDone && co.lastFrame != Time.frameCount) co.Step();
            FlushStarts();
            while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.inFixed = true;
                Time.fixedTime += Time.fixedDeltaTime;
                FlushStarts();
                Call("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                StepCoroutines(Phase.Fixed);
                Time.inFixed = false;
            }
            FlushStarts();
            Call("Update");
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time || !invokes.Contains(inv)) continue;
                if (Object.IsNull(inv.owner)) { invokes.Remove(inv); continue; }
                if (inv.repeat > 0f) inv.at += inv.repeat; else invokes.Remove(inv);
                Send(inv.owner, inv.method);
            }
            StepCoroutines(Phase.Update);
            UnitySynchronizationContext.ExecuteTasks();
            foreach (var a in animators.ToArray()) if (!a.destroyed) a.Tick();
            Call("LateUpdate");
            StepCoroutines(Phase.EndOfFrame);
            foreach (var d in delayed.ToArray())
                if (d.at <= Time.time) { delayed.Remove(d); QueueDestroy(d.obj); }
            FlushDestroys();
            if (QuitRequested && !quitSent)
            {
                quitSent = true;
                foreach (var mb in Snapshot()) if (!mb.destroyed) Send(mb, "OnApplicationQuit");
                foreach (var g in GameObject.Roots()) g.DestroyNow();
                PlayerPrefs.Save();
                Application.isPlaying = false;
            }
        }

        static MonoBehaviour[] Snapshot()
        {
            if (snapshot == null)
            {
                Compact();
                snapshot = behaviours.ToArray();
            }
            return snapshot;
        }

        static void Compact()
        {
            if (!removedAny) return;
            removedAny = false;
            behaviours.RemoveAll(b => b.destroyed);
            unstarted.RemoveAll(b => b.destroyed);
            foreach (var r in receivers.Values) r.RemoveAll(b => b.destroyed);
        }

        static void FlushStarts()
        {
            Compact();
            if (changesSeen == changes) return;
            changesSeen = changes;
            foreach (var mb in unstarted.ToArray())
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
            unstarted.RemoveAll(mb => mb.started);
        }

        static void Call(string msg)
        {
            if (!receiverSnapshots.TryGetValue(msg, out var called))
            {
                Compact();
                receiverSnapshots[msg] = called = receivers[msg].ToArray();
            }
            foreach (var mb in called)
                if (mb.started && mb.isActiveAndEnabled) Send(mb, msg);
        }

        static void StepCoroutines(Phase phase)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.Ready(phase)) co.Step();
        }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            return methods[(type, name, argc)] = m;
        }

        internal static void Send(Object target, string msg, params object[] args)
        {
            if (Object.IsNull(target)) return;
            var m = FindMethod(target.GetType(), msg, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, args.Length == 0 ? null : args);
                // Here every message whose method returns an IEnumerator is started as a
                // coroutine, including Awake, Update, FixedUpdate and LateUpdate, so an enumerator
                // Update starts a new coroutine on each call; Unity reports an error for Awake and
                // the update methods instead.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
        }

        internal static void Added(Component c, bool wake = true)
        {
            changes++;
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                snapshot = null;
                unstarted.Add(mb);
                foreach (var r in receivers)
                    if (FindMethod(mb.GetType(), r.Key, 0) != null) { r.Value.Add(mb); receiverSnapshots.Remove(r.Key); }
            }
            if (c is Animator a) animators.Add(a);
            Physics.Added(c);
            if (wake && suspended == 0 && c.go.activeInHierarchy) Wake(c);
        }

        internal static void Removed(Component c)
        {
            if (c is Animator a) animators.Remove(a);
            Physics.Removed(c);
            if (c is MonoBehaviour mb)
            {
                removedAny = true;
                snapshot = null;
                receiverSnapshots.Clear();
                mb.StopAllCoroutines();
                invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
            }
        }

        static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; changes++; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && c.go.activeInHierarchy && !c.destroyed) Send(c, "OnEnable");
        }

        internal static void ActivationChanged(GameObject g, bool on)
        {
            changes++;
            if (on && suspended > 0) return;
            Walk(g, g, on);
        }

        static void Walk(GameObject root, GameObject g, bool on)
        {
            if (g != root && !g.activeSelf) return;
            foreach (var c in g.components.ToArray())
            {
                if (c.destroyed) continue;
                if (on) { if (g.activeInHierarchy) Wake(c); }
                else
                {
                    if (c.awoken && c is Behaviour b && b.enabled) Send(c, "OnDisable");
                    (c as MonoBehaviour)?.StopAllCoroutines();
                }
            }
            foreach (var child in g.transform.children.ToArray()) Walk(root, child.gameObject, on);
        }

        internal static void WakeTree(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) if (!c.awoken && !c.destroyed && g.activeInHierarchy) Wake(c);
            foreach (var child in g.transform.children.ToArray()) if (child.gameObject.activeSelf) WakeTree(child.gameObject);
        }

        /// <summary>
        /// A method marked with RuntimeInitializeOnLoadMethod runs in the pass with afterSceneLoad
        /// true only when its load type is AfterSceneLoad; every other load type runs together in
        /// the false pass, whereas Unity runs each load type at its own stage of startup.
        /// </summary>
        internal static void RunInitializers(bool afterSceneLoad)
        {
            var stubs = typeof(Object).Assembly;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name)))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var m in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || (a.loadType == RuntimeInitializeLoadType.AfterSceneLoad) != afterSceneLoad || m.GetParameters().Length != 0) continue;
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            }
        }

        internal static void QueueDestroy(Object o)
        {
            if (o.destroyQueued) return;
            o.destroyQueued = true;
            destroyQueue.Add(o);
        }

        internal static void DestroyLater(Object o, float t) => delayed.Add((o, Time.time + t));

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) o.DestroyNow();
            }
        }
    }

    // The work posted back to the frame loop's thread, from any thread; each piece runs in the next frame's Update step.
    sealed class UnitySynchronizationContext : SynchronizationContext
    {
        static readonly List<(SendOrPostCallback, object)> posted = new List<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) { lock (posted) posted.Add((d, state)); }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current == this) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        internal static void ExecuteTasks()
        {
            (SendOrPostCallback, object)[] work;
            lock (posted) { work = posted.ToArray(); posted.Clear(); }
            foreach (var (d, state) in work)
            {
                try { d(state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
