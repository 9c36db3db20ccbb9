// Stand-in for UnityEngine.Component and Behaviour: access to the owning GameObject, its Transform and its components; enabled state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name ?? base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);

        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            // Destroying a Transform is skipped silently here, whereas Unity logs an error that a
            // Transform cannot be destroyed and that the GameObject should be destroyed instead.
            if (destroyed || this is Transform) return;
            if (awoken && this is Behaviour b && b.enabled && go.activeInHierarchy) Engine.Send(this, "OnDisable");
            if (awoken) Engine.Send(this, "OnDestroy");
            go.components.Remove(this);
            MarkDestroyed();
            Engine.Removed(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.changes++;
                if (go != null && go.activeInHierarchy && awoken) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy && !destroyed;
    }
}
