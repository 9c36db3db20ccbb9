// Stand-in for UnityEngine.GameObject: components, activation (driving the life cycle), tags, layers, scene, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene ownScene;
        bool active = true;
        internal bool asset;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components) : this(name, true, components) { }
        internal GameObject(string name, bool unused, Type[] types)
        {
            this.name = name;
            all[GetInstanceID()] = this;
            ownScene = SceneManager.creationScene;
            bool rect = types != null && types.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            tr = rect ? new RectTransform() : new Transform();
            Attach(tr);
            if (types != null)
                foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        /// <summary>
        /// Any string is accepted; Unity throws a UnityException when the tag is not defined in the
        /// Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !asset && !destroyed && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
        public Scene scene => tr.root.gameObject.ownScene;
        public bool CompareTag(string t) => tag == t;

        internal void MoveToScene(Scene s) { ownScene = s; }
        internal void SetActiveRaw(bool value) { active = value; }

        public void SetActive(bool value)
        {
            // Returns quietly on a destroyed object; Unity throws a MissingReferenceException when
            // a destroyed GameObject is used.
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        internal void ReplaceTransform(Transform n)
        {
            var old = tr;
            n.go = this;
            components[components.IndexOf(old)] = n;
            tr = n;
            n.TakeOver(old);
            old.MarkDestroyed();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) ReplaceTransform(new RectTransform());
                return tr;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Added(c);
            return c;
        }
        internal Component AddComponentSilently(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Added(c, false);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive) => InParents(type, includeInactive).FirstOrDefault();

        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            foreach (Transform child in tr.children.ToArray())
                foreach (var c in child.gameObject.InChildren(type, includeInactive)) yield return c;
        }

        IEnumerable<Component> InParents(Type type, bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in tr.children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants()) yield return g;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Engine.ActivationChanged(this, false);
            var tree = SelfAndDescendants().ToList();
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c.awoken) Engine.Send(c, "OnDestroy");
            tr.SetParentRaw(null);
            foreach (var g in tree)
            {
                foreach (var c in g.components) { c.MarkDestroyed(); Engine.Removed(c); }
                g.MarkDestroyed();
                GameObject.all.Remove(g.GetInstanceID());
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var path = name.TrimStart('/');
                var first = path.Split('/')[0];
                foreach (var root in Roots())
                    if (root.name == first && root.activeInHierarchy)
                    {
                        var rest = path.Length > first.Length ? path.Substring(first.Length + 1) : "";
                        var t = rest == "" ? root.transform : root.transform.Find(rest);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// An undefined tag just finds nothing and gives null here; Unity throws a UnityException
        /// for a tag not in the Tag Manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => All().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal static readonly SortedDictionary<int, GameObject> all = new SortedDictionary<int, GameObject>();
        internal static IEnumerable<GameObject> All() => all.Values;
        internal static IEnumerable<GameObject> Roots() => all.Values.Where(g => g.tr.parent == null).ToArray();
    }
}
