// Stand-in for Photon Fusion's SimulationBehaviour and NetworkBehaviour: per-tick and per-frame hooks of a spawned network object, its input, and the [Networked] properties' OnChanged callbacks.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Fusion
{
    public abstract class SimulationBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner { get; internal set; }
        public NetworkObject Object { get; internal set; }

        public virtual void FixedUpdateNetwork() { }
        public virtual void Render() { }
    }

    public abstract class NetworkBehaviour : SimulationBehaviour
    {
        // A [Networked] property that has an OnChanged callback, with the value it had when last looked at.
        class Watch
        {
            public PropertyInfo Property;
            public MethodInfo Callback;
            public object Last;
        }

        List<Watch> _watches;

        public bool HasInputAuthority => Object != null && Object.HasInputAuthority;

        public virtual void Spawned() { }
        public virtual void Despawned(NetworkRunner runner, bool hasState) { }

        public bool GetInput<T>(out T input) where T : struct, INetworkInput
        {
            input = default;
            return Runner != null && Object != null && Runner.TryGetInput(Object.InputAuthority, out input);
        }

        static IEnumerable<PropertyInfo> NetworkedProperties(Type type)
        {
            for (; type != null && type != typeof(NetworkBehaviour); type = type.BaseType)
                foreach (var p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (p.IsDefined(typeof(NetworkedAttribute)))
                        yield return p;
        }

        // Networked collections declared `{ get; }` get their storage here, sized by [Capacity].
        internal void InitNetworkedState()
        {
            foreach (var p in NetworkedProperties(GetType()))
            {
                var t = p.PropertyType;
                if (!t.IsGenericType || (t.GetGenericTypeDefinition() != typeof(NetworkArray<>) && t.GetGenericTypeDefinition() != typeof(NetworkLinkedList<>)))
                    continue;
                var field = p.DeclaringType.GetField($"<{p.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                int capacity = p.GetCustomAttribute<CapacityAttribute>()?.Length ?? 1;
                field?.SetValue(this, Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { capacity }, null));
            }
        }

        // Takes the current values as the starting state; later changes call OnChanged.
        internal void WatchNetworkedState()
        {
            _watches = new List<Watch>();
            foreach (var p in NetworkedProperties(GetType()))
            {
                var name = p.GetCustomAttribute<NetworkedAttribute>().OnChanged;
                if (string.IsNullOrEmpty(name))
                    continue;
                MethodInfo callback = null;
                for (var t = p.DeclaringType; callback == null && t != null; t = t.BaseType)
                    callback = t.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (callback != null)
                    _watches.Add(new Watch { Property = p, Callback = callback, Last = p.GetValue(this) });
            }
        }

        internal void CallChanged()
        {
            if (_watches == null)
                return;
            foreach (var w in _watches)
            {
                var now = w.Property.GetValue(this);
                if (Equals(now, w.Last))
                    continue;
                var old = w.Last;
                w.Last = now;
                var changedType = w.Callback.GetParameters()[0].ParameterType;
                var changed = Activator.CreateInstance(changedType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this, w.Property, old, now }, null);
                try
                {
                    w.Callback.Invoke(null, new[] { changed });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                // LoadOld only lasts for the callback.
                if (Equals(w.Property.GetValue(this), old))
                    WriteProperty(w.Property, now);
            }
        }

        internal void WriteProperty(PropertyInfo property, object value)
        {
            var setter = property.GetSetMethod(true);
            if (setter != null)
                setter.Invoke(this, new[] { value });
            else
                property.DeclaringType.GetField($"<{property.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(this, value);
        }
    }

    // Handed to an OnChanged callback: the behaviour, whose changed property can be switched between its old and new value.
    public struct Changed<T> where T : NetworkBehaviour
    {
        readonly PropertyInfo _property;
        readonly object _old;
        readonly object _new;

        internal Changed(T behaviour, PropertyInfo property, object oldValue, object newValue)
        {
            Behaviour = behaviour;
            _property = property;
            _old = oldValue;
            _new = newValue;
        }

        public T Behaviour { get; }
        public void LoadOld() => Behaviour.WriteProperty(_property, _old);
        public void LoadNew() => Behaviour.WriteProperty(_property, _new);
    }

    // Stand-in for Fusion's NetworkRigidbody: reads the rigidbody's velocities.
    public class NetworkRigidbody : NetworkBehaviour
    {
        public Vector3 ReadVelocity() => GetComponent<Rigidbody>().velocity;
        public Vector3 ReadAngularVelocity() => GetComponent<Rigidbody>().angularVelocity;
    }
}
