// Objects built as a scene holds them: serialized fields filled before Awake runs. Clear destroys what was built
// and clears the static Inst of each built type.
using System.Collections.Generic;
using UnityEngine;

static class Scene
{
    static readonly List<GameObject> built = new List<GameObject>();
    static readonly List<System.Reflection.FieldInfo> statics = new List<System.Reflection.FieldInfo>();

    public static T Built<T>(params (string field, object value)[] fields) where T : MonoBehaviour
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        built.Add(go);
        var inst = typeof(T).GetField("Inst", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
        if (inst != null) statics.Add(inst);
        var c = go.AddComponent<T>();
        foreach (var (f, v) in fields) Stage.Set(c, f, v);
        go.SetActive(true);
        return c;
    }

    public static T Part<T>() where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        built.Add(go);
        return go.AddComponent<T>();
    }

    // An airship as a battle scene holds one: its rig and animation in place, no parts fitted.
    public static Airship Airship()
    {
        var go = new GameObject("ship");
        go.SetActive(false);
        built.Add(go);
        go.AddComponent<AirshipAnimation>();
        var ship = go.AddComponent<Airship>();
        Stage.Set(ship, "shipOffsetRig", Part<Transform>());
        go.SetActive(true);
        return ship;
    }

    public static void Clear()
    {
        foreach (var go in built) Object.DestroyImmediate(go);
        built.Clear();
        foreach (var f in statics) f.SetValue(null, null);
        statics.Clear();
        Stage.Reset();
    }
}
