// Stand-in for UnityEngine's rendering types (Camera, renderers, Material, Shader, Mesh, textures, Sprite, Light, Screen...): they hold what is set; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAHalf = 17, RGBAFloat = 20 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, RFloat = 14 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;

        static readonly List<Camera> s_All = new List<Camera>();
        public Camera() { s_All.Add(this); }
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c == null);
                foreach (var c in s_All)
                    if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;
        /// <summary>
        /// Render does nothing and leaves targetTexture untouched, whereas Unity's Render draws the
        /// camera's view into its target at once.
        /// </summary>
        public void Render() { }

        // Camera space: x right, y up, z forward, from the transform's position and rotation.
        Vector2 HalfExtentAt(float z)
        {
            float h = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 e = HalfExtentAt(v.z);
            Vector3 local = new Vector3((2f * v.x - 1f) * e.x, (2f * v.y - 1f) * e.y, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 e = HalfExtentAt(local.z);
            if (e.x == 0f || e.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / e.x * 0.5f + 0.5f, local.y / e.y * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, dir);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        [NonSerialized] bool m_Instanced;
        Material[] m_Materials = new Material[0];
        MaterialPropertyBlock m_Block;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        /// <summary>
        /// A renderer without a mesh gets a zero-size box at the transform's position, whereas
        /// Unity's bounds enclose the geometry the renderer draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Instanced = false; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = false; } }
        // As in Unity, reading material(s) gives this renderer its own copies; a renderer with none gets a blank one.
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new[] { new Material((Shader)null) }; Instance(); return m_Materials[0]; }
            set => sharedMaterial = value;
        }
        public Material[] materials { get { Instance(); return (Material[])m_Materials.Clone(); } set => sharedMaterials = value; }
        void Instance()
        {
            if (m_Instanced) return;
            for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
            m_Instanced = true;
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Clear(); if (m_Block != null) dest.CopyFrom(m_Block); }
        public void SetPropertyBlock(MaterialPropertyBlock block) { if (block == null) m_Block = null; else { m_Block = new MaterialPropertyBlock(); m_Block.CopyFrom(block); } }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh != null ? Bounds.World(transform, mesh.bounds.center, mesh.bounds.size) : base.bounds;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> weights = new Dictionary<int, float>();
        public Mesh sharedMesh;
        public override Bounds bounds => sharedMesh != null ? Bounds.World(transform, sharedMesh.bounds.center, sharedMesh.bounds.size) : base.bounds;
        /// <summary>
        /// Weights are kept but never read back or applied, whereas Unity blends the shapes into
        /// the drawn mesh and offers GetBlendShapeWeight.
        /// </summary>
        public void SetBlendShapeWeight(int index, float value) => weights[index] = value;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// The line always holds exactly these two points, and SetPositions copies at most two; in
        /// Unity, positionCount lets the number of points change.
        /// </summary>
        Vector3[] m_Positions = { Vector3.zero, Vector3.forward };
        public Color startColor = Color.white, endColor = Color.white;
        public float widthMultiplier = 1f;
        public AnimationCurve widthCurve = new AnimationCurve(new Keyframe(0f, 1f));
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position; else Debug.LogError("LineRenderer.SetPosition index out of bounds!"); }
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i]; }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// Nothing ever adds a point, so the trail stays empty and every SetPosition call logs an
        /// error; Unity records points as the transform moves.
        /// </summary>
        List<Vector3> m_Positions = new List<Vector3>();
        public int positionCount => m_Positions.Count;
        public void Clear() => m_Positions.Clear();
        public Vector3 GetPosition(int index) => index >= 0 && index < m_Positions.Count ? m_Positions[index] : Vector3.zero;
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < m_Positions.Count) m_Positions[index] = position; else Debug.LogError("TrailRenderer.SetPosition index out of bounds!"); }
    }

    // Values kept by name id, shared by Material, MaterialPropertyBlock and Shader globals.
    internal sealed class PropertySheet
    {
        public Dictionary<int, object> values = new Dictionary<int, object>();
        public T Get<T>(int id, T fallback) => values.TryGetValue(id, out var v) && v is T t ? t : fallback;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> names = new List<string>();
        static readonly PropertySheet globals = new PropertySheet();
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) { id = names.Count; names.Add(name); ids[name] = id; }
                return id;
            }
        }
        /// <summary>
        /// Any name gives a new Shader, even a name no shader has, and two calls give two different
        /// objects; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalFloat(string name, float v) => globals.values[PropertyToID(name)] = v;
        public static void SetGlobalFloat(int id, float v) => globals.values[id] = v;
        public static void SetGlobalInteger(string name, int v) => globals.values[PropertyToID(name)] = v;
        public static void SetGlobalVector(string name, Vector4 v) => globals.values[PropertyToID(name)] = v;
        public static void SetGlobalVector(int id, Vector4 v) => globals.values[id] = v;
        public static void SetGlobalColor(int id, Color v) => globals.values[id] = v;
    }

    public class Material : Object
    {
        PropertySheet sheet = new PropertySheet();
        List<string> keywords = new List<string>();
        public Shader shader;
        public int renderQueue = 2000;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.sheet.values) sheet.values[kv.Key] = kv.Value;
            keywords.AddRange(source.keywords);
        }
        static readonly int s_Color = Shader.PropertyToID("_Color");
        public Color color { get => GetColor(s_Color); set => SetColor(s_Color, value); }

        public void SetFloat(string name, float v) => SetFloat(Shader.PropertyToID(name), v);
        public void SetFloat(int id, float v) => sheet.values[id] = v;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => sheet.Get(id, 0f);
        public void SetColor(string name, Color v) => SetColor(Shader.PropertyToID(name), v);
        public void SetColor(int id, Color v) => sheet.values[id] = v;
        public Color GetColor(int id) => sheet.Get(id, Color.white);
        public void SetVector(string name, Vector4 v) => SetVector(Shader.PropertyToID(name), v);
        public void SetVector(int id, Vector4 v) => sheet.values[id] = v;
        public Vector4 GetVector(int id) => sheet.Get(id, Vector4.zero);
        public void SetTexture(string name, Texture v) => SetTexture(Shader.PropertyToID(name), v);
        public void SetTexture(int id, Texture v) => sheet.values[id] = v;
    }

    public sealed class MaterialPropertyBlock
    {
        PropertySheet sheet = new PropertySheet();
        public void Clear() => sheet.values.Clear();
        internal void CopyFrom(MaterialPropertyBlock o) { foreach (var kv in o.sheet.values) sheet.values[kv.Key] = kv.Value; }
        public void SetFloat(string name, float v) => sheet.values[Shader.PropertyToID(name)] = v;
        public void SetFloat(int id, float v) => sheet.values[id] = v;
        public void SetInt(string name, int v) => SetFloat(name, v);
        public void SetColor(string name, Color v) => sheet.values[Shader.PropertyToID(name)] = v;
        public void SetColor(int id, Color v) => sheet.values[id] = v;
        public void SetVector(string name, Vector4 v) => sheet.values[Shader.PropertyToID(name)] = v;
        public void SetTexture(string name, Texture v) => sheet.values[Shader.PropertyToID(name)] = v;
    }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            m_Width = Math.Max(0, width); m_Height = Math.Max(0, height); this.format = format;
            pixels = new Color[m_Width * m_Height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(1f, 1f, 1f, 1f);
        }
        public override int width { get => m_Width; set { } }
        public override int height { get => m_Height; set { } }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % m_Width) + m_Width) % m_Width; y = ((y % m_Height) + m_Height) % m_Height; }
            else { x = Math.Clamp(x, 0, m_Width - 1); y = Math.Clamp(y, 0, m_Height - 1); }
            return y * m_Width + x;
        }
        public Color GetPixel(int x, int y) => pixels.Length == 0 ? Color.clear : pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) pixels[y * m_Width + x] = c; }
        public Color GetPixelBilinear(float u, float v)
        {
            if (pixels.Length == 0) return Color.clear;
            float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
            int x0 = (int)MathF.Floor(x), y0 = (int)MathF.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.LerpUnclamped(a, b, fy);
        }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = pixels[(y + j) * m_Width + x + i];
            return r;
        }
        /// <summary>
        /// An array of the wrong length copies only the overlap and leaves the other pixels as they
        /// were; Unity rejects an array whose length is not width times height.
        /// </summary>
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void SetPixels(int x, int y, int w, int h, Color[] colors)
        {
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) pixels[(y + j) * m_Width + x + i] = colors[j * w + i];
        }
        public Color32[] GetPixels32() { var r = new Color32[pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = pixels[i]; return r; }
        public void SetPixels32(int x, int y, int w, int h, Color32[] colors)
        {
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) pixels[(y + j) * m_Width + x + i] = colors[j * w + i];
        }
        /// <summary>
        /// Apply is empty because reads come straight from pixels; in Unity, Apply uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        // Nothing is ever rendered, so the source target holds nothing: the block reads as clear.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.clear);
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++) { Color32 c = pixels[y * m_Width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)m_Width); WriteBE(ihdr, 4, (uint)m_Height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void WriteBE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8]; WriteBE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            var tail = new byte[4]; WriteBE(tail, 0, crc ^ 0xFFFFFFFFu); s.Write(tail, 0, 4);
        }
        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class Cubemap : Texture { }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTextureFormat format;
        public bool useMipMap, autoGenerateMips = true, enableRandomWrite;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; this.depth = depth; this.format = format; }
        /// <summary>
        /// Create reports success without allocating anything, and Release frees nothing; Unity
        /// allocates and frees the GPU surface.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        // A sprite made without Sprite.Create (a placeholder for missing art) shows a small blank texture.
        void Blank() { if (m_Texture == null) { m_Texture = new Texture2D(4, 4); m_Rect = new Rect(0, 0, 4, 4); pivot = new Vector2(2, 2); } }
        public Texture2D texture { get { Blank(); return m_Texture; } }
        public Rect rect { get { Blank(); return m_Rect; } }
        public Rect textureRect => rect;
        public Vector2 textureRectOffset => Vector2.zero;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
            => new Sprite { m_Texture = texture, m_Rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];
        public Bounds bounds;
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])value.Clone(); }
        public Color32[] colors32
        {
            get { var r = new Color32[m_Colors.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Colors[i]; return r; }
            set { m_Colors = new Color[value.Length]; for (int i = 0; i < value.Length; i++) m_Colors[i] = value[i]; }
        }
        /// <summary>
        /// Indices are not checked against vertexCount, so out-of-range triangles are stored as
        /// given; Unity refuses them and logs an error.
        /// </summary>
        public int[] triangles { get => (int[])m_Triangles.Clone(); set { m_Triangles = (int[])value.Clone(); RecalculateBounds(); } }
        public int vertexCount => m_Vertices.Length;
        public void SetVertices(List<Vector3> v) => m_Vertices = v.ToArray();
        public void GetVertices(List<Vector3> v) { v.Clear(); v.AddRange(m_Vertices); }
        public void GetNormals(List<Vector3> v) { v.Clear(); v.AddRange(m_Normals); }
        public void GetColors(List<Color32> v) { v.Clear(); foreach (var c in m_Colors) v.Add(c); }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
            foreach (var v in m_Vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        /// <summary>
        /// Each tangent is the normal crossed with world forward (or with up when the two are
        /// parallel), with w fixed at -1, and texture coordinates are ignored; Unity derives
        /// tangents from the UVs.
        /// </summary>
        public void RecalculateTangents()
        {
            var t = new Vector4[m_Vertices.Length];
            for (int i = 0; i < t.Length; i++)
            {
                Vector3 nrm = i < m_Normals.Length ? m_Normals[i] : Vector3.up;
                Vector3 tan = Vector3.Cross(nrm, Vector3.forward);
                if (tan.sqrMagnitude < 1e-8f) tan = Vector3.Cross(nrm, Vector3.up);
                tan = tan.normalized; t[i] = new Vector4(tan.x, tan.y, tan.z, -1f);
            }
            m_Tangents = t;
        }
        /// <summary>
        /// Every instance lands in one list of triangles, because mergeSubMeshes and subMeshIndex
        /// are ignored; Unity keeps one submesh per instance when mergeSubMeshes is false.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var v = new List<Vector3>(); var nr = new List<Vector3>(); var uvs = new List<Vector2>(); var cols = new List<Color>(); var tris = new List<int>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
                int offset = v.Count;
                foreach (var p in ci.mesh.m_Vertices) v.Add(m.MultiplyPoint3x4(p));
                foreach (var p in ci.mesh.m_Normals) nr.Add(m.MultiplyVector(p).normalized);
                uvs.AddRange(ci.mesh.m_Uv); cols.AddRange(ci.mesh.m_Colors);
                foreach (int t in ci.mesh.m_Triangles) tris.Add(t + offset);
            }
            m_Vertices = v.ToArray(); m_Triangles = tris.ToArray();
            m_Normals = nr.Count == v.Count ? nr.ToArray() : new Vector3[0];
            m_Uv = uvs.Count == v.Count ? uvs.ToArray() : new Vector2[0];
            m_Colors = cols.Count == v.Count ? cols.ToArray() : new Color[0];
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh mesh
        {
            get
            {
                // This returns the shared mesh itself, so edits reach every filter that shares it;
                // Unity's mesh getter first swaps in a copy owned by this filter.
                if (m_Mesh == null) m_Mesh = new Mesh();
                return m_Mesh;
            }
            set => m_Mesh = value;
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f, range = 10f, shadowStrength = 1f;
        public LightShadows shadows = LightShadows.None;
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f), subtractiveShadowColor = new Color(0.42f, 0.48f, 0.63f), fogColor = Color.gray;
        public static AmbientMode ambientMode = AmbientMode.Skybox;
        public static DefaultReflectionMode defaultReflectionMode = DefaultReflectionMode.Skybox;
        public static Texture customReflection;
        public static float reflectionIntensity = 1f;
        public static int reflectionBounces = 1;
        public static bool fog;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
        /// <summary>
        /// The level is ignored, whereas Unity switches to that quality level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { }
    }

    public struct Resolution
    {
        public int width, height;
        public int refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
        /// <summary>
        /// The list is fixed whatever display is present, whereas Unity lists the modes the monitor
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        /// <summary>
        /// The new size applies at once; Unity switches resolution only after the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// The size is fixed at 1920 by 1080, whereas Unity reports the monitor's native size.
        /// </summary>
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public static class Cursor
    {
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public static class Graphics
    {
        /// <summary>
        /// Blit copies nothing, so dest keeps its old contents; Unity draws source into dest
        /// through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock properties = null) { }
    }

    public struct LayerMask
    {
        static readonly string[] layerNames = new string[32];
        static readonly int[] meets = new int[32];
        // The project's layers and which of them meet, from its settings (assets/ProjectSettings/Layers.json): "layers" names
        // the 32 layers by number; a layer named under "collisions" meets only the layers listed for it, any other meets all.
        static LayerMask()
        {
            for (int i = 0; i < 32; i++) meets[i] = -1;
            string path = Path.Combine(Application.dataPath, "ProjectSettings", "Layers.json");
            // Without the settings file every layer is unnamed and meets every other, so
            // NameToLayer("Default") gives -1 here while Unity gives 0.
            if (!File.Exists(path)) return;
            var settings = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(path));
            var names = settings["layers"].ToObject<string[]>();
            for (int i = 0; i < 32 && i < names.Length; i++) layerNames[i] = string.IsNullOrEmpty(names[i]) ? null : names[i];
            if (settings["collisions"] is Newtonsoft.Json.Linq.JObject collisions)
                foreach (var p in collisions.Properties())
                {
                    int l = NameToLayer(p.Name);
                    if (l >= 0) meets[l] = GetMask(p.Value.ToObject<string[]>());
                }
        }
        int m_Mask;
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            for (int i = 0; i < 32; i++) if (layerNames[i] == name) return i;
            return -1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] ?? "" : "";
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
        internal static bool Meet(int a, int b) => (meets[a & 31] & (1 << (b & 31))) != 0 && (meets[b & 31] & (1 << (a & 31))) != 0;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
}
