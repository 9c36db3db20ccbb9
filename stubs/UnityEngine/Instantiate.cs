// Stand-in for Unity's object cloning behind Object.Instantiate: copies a GameObject hierarchy with its components'
// serialized fields (engine components: all their state), remapping references that point inside the copied hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Make(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Wake();
                return copy;
            }
            Engine.suspended++;
            GameObject root;
            try
            {
                var pairs = new List<(Component, Component)>();
                root = CloneTree(srcGo, map, pairs);
                foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
                root.name = srcGo.name + "(Clone)";
                var st = srcGo.transform;
                var rt = root.transform;
                if (parent != null)
                {
                    rt.SetParentRaw(parent);
                    CopyPlacement(st, rt);
                    if (worldSpace) { rt.position = st.position; rt.rotation = st.rotation; }
                }
                if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
                else if (parent == null) { rt.position = st.position; rt.rotation = st.rotation; }
            }
            finally { Engine.suspended--; }
            if (Engine.suspended == 0) Engine.WakeTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            dst.SetActiveRaw(src.activeSelf);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            map[src] = dst;
            map[src.transform] = dst.transform;
            CopyPlacement(src.transform, dst.transform);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = dst.AddComponentSilently(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).isEnabled = b.enabled;
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.SetParentRaw(dst.transform);
                CopyPlacement(child, cc.transform);
            }
            return dst;
        }

        static void CopyPlacement(Transform s, Transform d)
        {
            d.localPosition = s.localPosition;
            if (s is RectTransform sr && d is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
                dr.anchoredPosition = sr.anchoredPosition;
            }
            d.localRotation = s.localRotation;
            d.localScale = s.localScale;
        }

        static object Make(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            var o = RuntimeHelpers.GetUninitializedObject(t);
            (o as Object)?.Register();
            return o;
        }

        static bool Stop(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            for (var t = src.GetType(); !Stop(t); t = t.BaseType)
            {
                bool all = t.Assembly == engine;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!all && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, depth + 1));
                }
            }
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        internal static bool Serialized(Type t)
        {
            // Every struct passes here; Unity serializes a custom struct only when it carries the
            // Serializable attribute.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            // An array or List whose element is itself an array or List passes these checks; Unity
            // does not serialize such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || t.IsGenericType && t.Assembly != engine) return false;
            return t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate || depth > 10) return v;
            // A plain object reached through two fields becomes one shared copy; Unity serializes
            // such classes by value, so each field would get its own copy unless marked
            // SerializeReference.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                if (a.Rank != 1) return a.Clone();
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && v is IList list && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var x in list) nl.Add(Copy(x, map, depth + 1));
                return nl;
            }
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[Copy(e.Key, map, depth + 1)] = Copy(e.Value, map, depth + 1);
                return nd;
            }
            if (t.Assembly == typeof(object).Assembly || !(t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false))) return v;
            var n = Make(t);
            map[v] = n;
            CopyFields(v, n, map, depth);
            return n;
        }
    }
}
