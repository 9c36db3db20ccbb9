// Stand-in for UnityEngine.SceneManagement. Scenes are not files: the host registers each scene with
// SceneManager.RegisterScene(name, builder); loading runs the builder, and the objects created meanwhile belong to that scene.
// The first load also runs the [RuntimeInitializeOnLoadMethod] methods (BeforeSceneLoad kinds before it, AfterSceneLoad after).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        SceneManager.Data D => SceneManager.data.TryGetValue(handle, out var d) ? d : null;
        public string name => D?.name;
        public int buildIndex => D?.buildIndex ?? -1;
        public bool isLoaded => D?.loaded ?? false;
        public bool IsValid() => D != null;
        /// <summary>
        /// An invalid or unloaded scene gives an empty array in this stub, while Unity throws an
        /// ArgumentException for a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() { var h = handle; return GameObject.Roots().Where(g => g.ownScene.handle == h).ToArray(); }
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        internal class Data { public string name; public int buildIndex; public bool loaded; }
        internal static readonly Dictionary<int, Data> data = new Dictionary<int, Data>();
        static readonly List<string> buildOrder = new List<string>();
        static readonly Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>(StringComparer.OrdinalIgnoreCase);
        static readonly List<Scene> loaded = new List<Scene>();
        static int nextHandle = 1;
        static Scene active, loading, ddol;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static void RegisterScene(string name, Action<Scene> builder)
        {
            if (!buildOrder.Contains(name)) buildOrder.Add(name);
            builders[name] = builder;
        }

        static Scene NewScene(string name, int buildIndex)
        {
            var s = new Scene { handle = nextHandle++ };
            data[s.handle] = new Data { name = name, buildIndex = buildIndex, loaded = true };
            return s;
        }

        internal static Scene dontDestroyScene => ddol.IsValid() ? ddol : ddol = NewScene("DontDestroyOnLoad", -1);
        internal static Scene creationScene
        {
            get
            {
                if (loading.IsValid()) return loading;
                if (!active.IsValid()) { active = NewScene("Untitled", -1); loaded.Add(active); }
                return active;
            }
        }

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() { if (!active.IsValid()) _ = creationScene; return active; }
        public static Scene GetSceneAt(int index) => loaded[index];
        public static Scene GetSceneByName(string name) => loaded.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// This is private in this stub, so only the build-index overload of UnloadSceneAsync uses
        /// it, while Unity makes GetSceneByBuildIndex public.
        /// </summary>
        static Scene GetSceneByBuildIndex(int buildIndex) => loaded.FirstOrDefault(s => s.buildIndex == buildIndex);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || !loaded.Contains(scene)) return false;
            if (scene == active) return true;
            var old = active;
            active = scene;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) =>
            sceneBuildIndex >= 0 && sceneBuildIndex < buildOrder.Count ? LoadSceneAsync(buildOrder[sceneBuildIndex], mode) : Missing(sceneBuildIndex.ToString());
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName)) return Missing(sceneName);
            var op = new AsyncOperation();
            op.onActivate = () => Load(sceneName, mode);
            Engine.pendingOps.Add(op);
            return op;
        }

        static AsyncOperation Missing(string scene)
        {
            Debug.LogError($"Scene '{scene}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }

        static bool initialized;

        static void Load(string name, LoadSceneMode mode)
        {
            name = buildOrder.First(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            bool first = !initialized;
            initialized = true;
            if (first) Engine.RunInitializers(false);
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToArray()) Unload(s, false);
            var scene = NewScene(name, buildOrder.IndexOf(name));
            loaded.Add(scene);
            var prev = loading;
            loading = scene;
            Engine.suspended++;
            try { builders[name](scene); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Engine.suspended--; loading = prev; }
            // A scene loaded alone is the active one before its objects wake, as in Unity.
            if (mode == LoadSceneMode.Single || !active.IsValid() || !active.isLoaded) SetActiveScene(scene);
            if (Engine.suspended == 0)
                foreach (var g in GameObject.Roots().ToArray()) Engine.WakeTree(g);
            sceneLoaded?.Invoke(scene, mode);
            if (first) Engine.RunInitializers(true);
        }

        static void Unload(Scene s, bool pickActive)
        {
            foreach (var g in s.GetRootGameObjects()) g.DestroyNow();
            loaded.Remove(s);
            data[s.handle].loaded = false;
            sceneUnloaded?.Invoke(s);
            if (pickActive && s == active && loaded.Count > 0) SetActiveScene(loaded[0]);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // This stub will queue the unload of the last loaded scene, while Unity refuses that:
            // it logs an error, returns null and points to LoadScene instead.
            if (!scene.isLoaded || !loaded.Contains(scene)) return null;
            var op = new AsyncOperation();
            op.onActivate = () => { if (scene.isLoaded) Unload(scene, true); };
            Engine.pendingOps.Add(op);
            return op;
        }
    }
}
