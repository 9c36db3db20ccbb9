// Shared setup for the game's tests: save files go to a fresh temporary folder, data centers are built in memory with named
// Databox objects, and every object made for a test is destroyed and every static instance set for it cleared again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Databox;
using UnityEngine;

static class Stage
{
    [ModuleInitializer]
    internal static void UseTempSaveRoot()
    {
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"))) return;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(TempRoot, "root"));
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(TempRoot)) Directory.Delete(TempRoot, true); };
    }

    static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    static readonly List<GameObject> made = new List<GameObject>();
    static readonly List<FieldInfo> statics = new List<FieldInfo>();

    // Adds T on a new object, as a scene would hold it, and remembers its static Inst/inst so that Reset clears it.
    public static T Add<T>(GameObject go = null) where T : MonoBehaviour
    {
        if (go == null) made.Add(go = new GameObject(typeof(T).Name));
        foreach (var name in new[] { "Inst", "inst", "Instance" })
        {
            var f = typeof(T).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null && !statics.Contains(f)) statics.Add(f);
        }
        return go.AddComponent<T>();
    }

    // A data center whose databoxDict holds an empty Databox object under each name.
    public static T Center<T>(params string[] names) where T : DataCenterDatabox
    {
        var center = Add<T>();
        var dict = new NameDataboxObjectDictionary();
        foreach (var n in names) dict[n] = ScriptableObject.CreateInstance<DataboxObject>();
        typeof(DataCenterDatabox).GetField("databoxDict", Any).SetValue(center, dict);
        typeof(DataCenterDatabox).GetField("databoxManagerDict", Any).SetValue(center, new NameDataboxManagerDictionary());
        return center;
    }

    public static DataboxObject Db(DataCenterDatabox center, string name)
    {
        return ((NameDataboxObjectDictionary)typeof(DataCenterDatabox).GetField("databoxDict", Any).GetValue(center))[name];
    }

    // A Databox object reached as "manager:id", the colon form the game uses for per-port and per-line tables.
    public static DataboxObject Managed(DataCenterDatabox center, string manager, string id)
    {
        var managers = (NameDataboxManagerDictionary)typeof(DataCenterDatabox).GetField("databoxManagerDict", Any).GetValue(center);
        if (!managers.TryGetValue(manager, out var m)) managers[manager] = m = ScriptableObject.CreateInstance<DataboxObjectManager>();
        var db = ScriptableObject.CreateInstance<DataboxObject>();
        m.dataObjects.Add(new DataboxObjectManager.DataboxObjectEntry { id = id, dataObject = db });
        return db;
    }

    public static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, Any | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static void Reset()
    {
        foreach (var go in made) UnityEngine.Object.DestroyImmediate(go);
        made.Clear();
        foreach (var f in statics) f.SetValue(null, null);
        statics.Clear();
        ((System.Collections.IDictionary)typeof(Facilities.PortFacilities).GetField("portFacilitieCaches", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
    }
}
