// Stand-in for UnityEngine.Resources and TextAsset: reads assets/Resources. Text files give TextAssets, JSON (or .asset)
// files ScriptableObjects of the asked type, or of the class their "m_Script" names (an asset of a subclass); a reference
// to another asset is its path under Resources, as Load takes it. Art files give a blank placeholder of the asked type if their kind fits
// (images: Texture/Sprite, .wav/.ogg/.mp3: AudioClip, .prefab: GameObject, .mat: Material; other extensions: any type); a PNG
// asked for as a texture gives its pixels (a data image, such as a colour map a generator reads).
// Nothing is returned where no file exists. Resources.CreatePlaceholder(type, name) (also for the host) makes such a blank;
// a GameObject or component placeholder is an asset like a prefab (its root a RectTransform, which serves UI and 3D alike):
// in no scene, never awake, Instantiate gives live copies.
// A prefab file's object gets its parts from FillPrefab (the host's), by its path under Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset => loaded;
    }

    public static class Resources
    {
        static readonly string[] textExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".md" };
        static readonly Dictionary<string, Type[]> kinds = new Dictionary<string, Type[]>
        {
            [".png"] = new[] { typeof(Texture), typeof(Sprite) }, [".jpg"] = new[] { typeof(Texture), typeof(Sprite) }, [".tga"] = new[] { typeof(Texture), typeof(Sprite) }, [".psd"] = new[] { typeof(Texture), typeof(Sprite) },
            [".wav"] = new[] { typeof(AudioClip) }, [".ogg"] = new[] { typeof(AudioClip) }, [".mp3"] = new[] { typeof(AudioClip) },
            [".prefab"] = new[] { typeof(GameObject), typeof(Component) }, [".fbx"] = new[] { typeof(GameObject), typeof(Component), typeof(Mesh) },
            [".mat"] = new[] { typeof(Material) }, [".shader"] = new[] { typeof(Shader) }, [".mp4"] = new[] { typeof(Video.VideoClip) },
        };
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(Application.dataPath, "Resources");
        public static Action<string, GameObject> FillPrefab;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var dir = Path.GetDirectoryName(Path.Combine(Root, path.Replace('\\', '/')));
            var stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem).OrderBy(f => f, StringComparer.Ordinal))
            {
                var o = FromFile(file, systemTypeInstance);
                if (o != null) return o;
            }
            return null;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Root, path.Replace('\\', '/'));
            var found = Directory.Exists(dir)
                ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).Select(f => FromFile(f, systemTypeInstance)).Where(o => o != null).ToArray()
                : new Object[0];
            var arr = (Object[])Array.CreateInstance(systemTypeInstance, found.Length);
            Array.Copy(found, arr, found.Length);
            return arr;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest();
            r.onActivate = () => r.loaded = Load(path, type);
            Engine.pendingOps.Add(r);
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Engine.pendingOps.Add(op);
            return op;
        }

        static Object FromFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".meta") return null;
            bool text = textExt.Contains(ext);
            if (type == typeof(Object)) type = text ? typeof(TextAsset) : kinds.TryGetValue(ext, out var k0) ? (k0[0] == typeof(Texture) ? typeof(Texture2D) : k0[0]) : typeof(ScriptableObject);
            if (cache.TryGetValue((file, type), out var hit) && hit) return hit;
            Object o;
            if (typeof(TextAsset).IsAssignableFrom(type)) o = text ? new TextAsset(File.ReadAllBytes(file)) : null;
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (ext != ".json" && ext != ".asset") return null;
                var json = ext == ".json" ? Parse(file) : null;
                var script = json?["m_Script"]?.ToString();
                var own = string.IsNullOrEmpty(script) ? type : ScriptType(script);
                if (own == null || own.IsAbstract || !type.IsAssignableFrom(own)) return null;
                var so = (ScriptableObject)Activator.CreateInstance(own, true);
                so.name = Path.GetFileNameWithoutExtension(file);
                // Kept before its references are read, so two assets may point at each other.
                cache[(file, type)] = so;
                if (json != null)
                    try { JsonUtility.FromJsonOverwrite(json.ToString(), so); Link(so, json); }
                    catch (Exception e) { Debug.LogError($"Resources: {file}: {e.Message}"); }
                so.Wake();
                o = so;
            }
            else if (text || ext == ".asset" || kinds.TryGetValue(ext, out var ks) && !ks.Any(k => k.IsAssignableFrom(type))) return null;
            // A PNG asked for as a texture gives its pixels (an empty file, missing art, a blank texture).
            else o = (ext == ".png" && type.IsAssignableFrom(typeof(Texture2D)) ? Networking.Png.Decode(File.ReadAllBytes(file)) : null) ?? CreatePlaceholder(type, Path.GetFileNameWithoutExtension(file));
            if (o == null) return null;
            if (ext == ".prefab") FillPrefab?.Invoke(Path.ChangeExtension(Path.GetRelativePath(Root, file), null).Replace('\\', '/'), o as GameObject ?? ((Component)o).gameObject);
            o.name = Path.GetFileNameWithoutExtension(file);
            cache[(file, type)] = o;
            return o;
        }

        static JObject Parse(string file)
        {
            try { return JObject.Parse(File.ReadAllText(file)); }
            catch (Exception e) { Debug.LogError($"Resources: {file}: {e.Message}"); return null; }
        }

        static Type ScriptType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => t.FullName == name || t.Name == name);

        // The object references of an asset's fields (and of the serializable objects it holds): each a path under Resources.
        static void Link(object target, JToken json)
        {
            if (target == null || !(json is JObject fields)) return;
            for (var t = target.GetType(); t != null && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || !fields.TryGetValue(f.Name, out var value)) continue;
                    var element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0] : null;
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(target, Reference(value, f.FieldType));
                    else if (element != null && value is JArray items)
                    {
                        if (typeof(Object).IsAssignableFrom(element))
                        {
                            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                            foreach (var item in items) list.Add(Reference(item, element));
                            if (f.FieldType.IsArray) { var arr = Array.CreateInstance(element, list.Count); list.CopyTo(arr, 0); f.SetValue(target, arr); }
                            else f.SetValue(target, list);
                        }
                        else if (f.GetValue(target) is System.Collections.IList held)
                            for (int i = 0; i < held.Count && i < items.Count; i++) Link(held[i], items[i]);
                    }
                    else Link(f.GetValue(target), value);
                }
        }

        static Object Reference(JToken value, Type type) => value.Type == JTokenType.String && value.ToString() != "" ? Load(value.ToString(), type) : null;

        public static Object CreatePlaceholder(Type type, string name)
        {
            Object o;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name, typeof(RectTransform));
                go.asset = true;
                go.MoveToScene(default);
                o = type == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(type) ? go.AddComponent(type) : type.IsAbstract ? null : go.AddComponent(type);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            else o = type.IsAbstract ? null : (Object)Blank(type);
            if (o != null) o.name = name;
            return o;
        }

        static object Blank(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
            foreach (var ctor in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length))
                try { return ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? (p.ParameterType == typeof(int) ? 1 : Activator.CreateInstance(p.ParameterType)) : null).ToArray()); }
                catch (TargetInvocationException) { }
            var o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            ((Object)o).Register();
            return o;
        }
    }
}
