// Stand-in for Photon Fusion's SimulationBehaviour and NetworkBehaviour: per-tick and per-frame hooks of a spawned network object, its input, the [Networked] properties' OnChanged callbacks, and the values the session carries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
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

        static readonly Dictionary<Type, PropertyInfo[]> Properties = new Dictionary<Type, PropertyInfo[]>();

        List<Watch> _watches;
        // What was last sent to the session of each value (of each element of a networked array).
        readonly Dictionary<string, object> _sent = new Dictionary<string, object>();

        public bool HasInputAuthority => Object != null && Object.HasInputAuthority;

        public virtual void Spawned() { }
        public virtual void Despawned(NetworkRunner runner, bool hasState) { }

        public bool GetInput<T>(out T input) where T : struct, INetworkInput
        {
            input = default;
            return Runner != null && Object != null && Runner.TryGetInput(Object.InputAuthority, out input);
        }

        static PropertyInfo[] NetworkedProperties(Type type)
        {
            if (Properties.TryGetValue(type, out var found))
                return found;
            var list = new List<PropertyInfo>();
            for (var t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                foreach (var p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (p.IsDefined(typeof(NetworkedAttribute)))
                        list.Add(p);
            return Properties[type] = list.ToArray();
        }

        // The [Networked] values changed since they were last sent (with all, every value but an array's default elements).
        internal IEnumerable<SessionValue> ChangedState(uint id, int behaviour, bool all)
        {
            foreach (var p in NetworkedProperties(GetType()))
            {
                var value = p.GetValue(this);
                if (value is INetworkCollection collection && collection.Items is Array items)
                {
                    var blank = collection.ElementType.IsValueType ? Activator.CreateInstance(collection.ElementType) : null;
                    if (!(_sent.TryGetValue(p.Name, out var o) && o is object[] last))
                        _sent[p.Name] = last = Enumerable.Repeat(blank, items.Length).ToArray();
                    for (int i = 0; i < items.Length; i++)
                    {
                        var item = items.GetValue(i);
                        if (Equals(item, all ? blank : last[i]))
                            continue;
                        last[i] = item;
                        yield return new SessionValue { Id = id, Behaviour = behaviour, Property = p.Name, Element = i, Value = NetworkValues.Write(item) };
                    }
                    continue;
                }
                var sent = NetworkValues.Write(value is INetworkCollection list ? list.Items : value);
                if (!all && _sent.TryGetValue(p.Name, out var old) && Equals(old, sent))
                    continue;
                _sent[p.Name] = sent;
                yield return new SessionValue { Id = id, Behaviour = behaviour, Property = p.Name, Value = sent };
            }
        }

        // A value another player has state authority over, as it sent it.
        internal void ApplyState(SessionValue value, NetworkRunner runner)
        {
            var p = NetworkedProperties(GetType()).FirstOrDefault(x => x.Name == value.Property);
            if (p == null)
                return;
            if (p.GetValue(this) is INetworkCollection collection)
            {
                var items = collection.Items;
                if (value.Element >= 0)
                    items[value.Element] = NetworkValues.Read(value.Value, collection.ElementType, runner);
                else
                {
                    items.Clear();
                    foreach (var item in (IList)NetworkValues.Read(value.Value, typeof(List<>).MakeGenericType(collection.ElementType), runner))
                        items.Add(item);
                }
                return;
            }
            WriteProperty(p, NetworkValues.Read(value.Value, p.PropertyType, runner));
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

    // A networked value as the session carries it: the JSON of its fields, as Fusion copies a struct's memory; a NetworkObject
    // by its id.
    internal static class NetworkValues
    {
        class Fields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        class Ids : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(NetworkObject);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(value is NetworkObject o && o != null ? o.Id.Raw : 0);
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                reader.Value == null ? null : reading?.FindObject(new NetworkId(Convert.ToUInt32(reader.Value)));
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new Fields(), Converters = { new Ids() } };
        [ThreadStatic] static NetworkRunner reading;

        public static string Write(object value) => JsonConvert.SerializeObject(value, Settings);

        public static object Read(string json, Type type, NetworkRunner runner)
        {
            reading = runner;
            try { return JsonConvert.DeserializeObject(json, type, Settings); }
            finally { reading = null; }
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
