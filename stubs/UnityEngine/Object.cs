// Stand-in for UnityEngine.Object and ScriptableObject: identity, destroyed-is-null comparison, Instantiate, Destroy, Find.
// Live objects (for Find and Engine.LiveObjects) are GameObjects, components and ScriptableObjects; other assets are left to the GC.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal static readonly SortedDictionary<int, Object> live = new SortedDictionary<int, Object>();
        int instanceId;
        internal bool destroyed, destroyQueued;
        string objName = "";

        public Object() { Register(); }
        internal void Register()
        {
            instanceId = System.Threading.Interlocked.Increment(ref nextId);
            if (this is GameObject || this is Component || this is ScriptableObject) live[instanceId] = this;
        }

        public virtual string name { get => objName; set => objName = value ?? ""; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => instanceId;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) Engine.DestroyLater(obj, t);
            else Engine.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// The allowDestroyingAssets flag is ignored, so any live object is destroyed at once;
        /// Unity refuses to destroy assets unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) obj.DestroyNow(); }

        internal virtual void DestroyNow()
        {
            if (destroyed) return;
            if (this is ScriptableObject) Engine.Send(this, "OnDisable");
            if (this is ScriptableObject) Engine.Send(this, "OnDestroy");
            MarkDestroyed();
        }
        internal void MarkDestroyed() { destroyed = true; live.Remove(instanceId); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            // A child object moves its whole root hierarchy with no message, whereas Unity logs a
            // warning when the target is not a root GameObject.
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.dontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => Find(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = Find(type, includeInactive).ToArray();
            var arr = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, arr, found.Length);
            return arr;
        }

        static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (var o in live.Values)
            {
                if (o.destroyed || !type.IsInstanceOfType(o)) continue;
                if (o is Component c && !includeInactive && !c.gameObject.activeInHierarchy) continue;
                if (o is GameObject g && !includeInactive && !g.activeInHierarchy) continue;
                yield return o;
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Wake();
            return so;
        }
        internal void Wake() { Engine.Send(this, "Awake"); Engine.Send(this, "OnEnable"); }
    }
}
