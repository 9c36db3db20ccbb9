// The assets that no scene gives here, one default per asset type: assets/Defaults/<type name>.json, read as Unity reads a
// serialized asset (public and [SerializeField] fields; the objects it holds, such as clips, are written in place, "name"
// names an object). Default(type) gives a fresh instance, or null where there is no file for the type. A default that assets
// refer to (the input action asset, which tutorial steps' action references name) lies in assets/Resources under its type
// name instead: Default gives the one object that the Resources stand-in gives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Assets
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Resolver(), TypeNameHandling = TypeNameHandling.Auto };

    public static Object Default(Type type)
    {
        var file = Path.Combine(Application.dataPath, "Defaults", type.Name + ".json");
        if (!File.Exists(file)) return Resources.Load(type.Name, type);
        var asset = (Object)JsonConvert.DeserializeObject(File.ReadAllText(file), type, settings);
        // A loaded ScriptableObject wakes once its fields are read.
        if (asset is ScriptableObject) typeof(ScriptableObject).GetMethod("Wake", Fields).Invoke(asset, null);
        return asset;
    }

    class Resolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type type)
        {
            var list = new List<MemberInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            if (typeof(Object).IsAssignableFrom(type)) list.Add(typeof(Object).GetProperty(nameof(Object.name)));
            return list;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var c = base.CreateObjectContract(objectType);
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            return c;
        }
    }
}
