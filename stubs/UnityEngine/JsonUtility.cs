// Stand-in for UnityEngine.JsonUtility, handed on to Newtonsoft.Json with Unity's rules: public and [SerializeField] fields, no properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType) || !Cloner.Serialized(f.FieldType) || HoldsObjects(f.FieldType)) continue;
                        if (t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField))) list.Add(f);
                    }
                return list;
            }
            static bool HoldsObjects(Type t) => typeof(Object).IsAssignableFrom(t) || t.IsArray && HoldsObjects(t.GetElementType()) || t.IsGenericType && t.GetGenericArguments().Any(HoldsObjects);
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                // Forcing Writable lets readonly fields be written and read back, and nothing
                // above filters them out, whereas Unity's serializer skips readonly fields
                // altogether.
                p.Readable = p.Writable = true;
                var t = p.PropertyType;
                if (t == typeof(string) || t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    p.ValueProvider = new NoNulls(p.ValueProvider, t);
                return p;
            }
            protected override JsonContract CreateContract(Type objectType)
            {
                var c = base.CreateContract(objectType);
                if (c is JsonObjectContract o && !objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null)
                    o.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((obj, ctx) => ((ISerializationCallbackReceiver)obj).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((obj, ctx) => ((ISerializationCallbackReceiver)obj).OnAfterDeserialize());
                }
                return c;
            }
        }

        // Unity writes no nulls for strings, arrays and lists: "" and [] instead.
        class NoNulls : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;
            public NoNulls(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target) => inner.GetValue(target) ?? (type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
        }

        static JsonSerializerSettings Settings(bool pretty) => new JsonSerializerSettings
        {
            ContractResolver = resolver,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = pretty ? Formatting.Indented : Formatting.None,
        };
        static readonly FieldResolver resolver = new FieldResolver();

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, Settings(false));
        }
    }
}
