// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI) and their data types: the text is kept as set, formats are filled in, and sizes are estimated from the character count and font size; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    [Serializable]
    public class TMP_Style
    {
        [SerializeField] string m_Name;
        public string name { get => m_Name; set => m_Name = value; }
    }

    public class TMP_StyleSheet : ScriptableObject
    {
        [SerializeField] List<TMP_Style> m_StyleList = new List<TMP_Style>();
        public TMP_Style GetStyle(string name) => m_StyleList.Find(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class TMP_Settings : ScriptableObject
    {
        static TMP_Settings s_Instance;
        [SerializeField] TMP_StyleSheet m_defaultStyleSheet;

        public static TMP_Settings instance
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = Resources.Load<TMP_Settings>("TMP Settings") ?? ScriptableObject.CreateInstance<TMP_Settings>();
                return s_Instance;
            }
        }

        public static TMP_StyleSheet defaultStyleSheet
        {
            get
            {
                // With no sheet set, this stub makes and keeps an empty one, where TextMesh Pro
                // returns null.
                if (instance.m_defaultStyleSheet == null) instance.m_defaultStyleSheet = ScriptableObject.CreateInstance<TMP_StyleSheet>();
                return instance.m_defaultStyleSheet;
            }
        }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public int materialReferenceIndex;
        public int vertexIndex;
        public bool isVisible;
        public Color32 color;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spaceCount;
        public int wordCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];

        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }

        // Fills the character, line and word counts from the text with its rich-text tags removed.
        internal void Parse(string text, bool richText, Color32 color)
        {
            string plain = richText ? TMP_Text.StripTags(text) : text;
            characterCount = plain.Length;
            characterInfo = new TMP_CharacterInfo[characterCount];
            int line = 0;
            spaceCount = 0; wordCount = 0;
            bool inWord = false;
            for (int i = 0; i < characterCount; i++)
            {
                char c = plain[i];
                characterInfo[i] = new TMP_CharacterInfo { character = c, index = i, lineNumber = line, vertexIndex = i * 4, isVisible = !char.IsWhiteSpace(c), color = color };
                if (c == ' ') spaceCount++;
                if (char.IsLetterOrDigit(c)) { if (!inWord) wordCount++; inWord = true; } else inWord = false;
                // Lines break only at '\n', with no wrapping by width as TextMesh Pro does, so
                // wrapped text reports fewer lines here.
                if (c == '\n') line++;
            }
            lineCount = characterCount == 0 ? 0 : line + (plain.EndsWith("\n") ? 0 : 1);
            var colors = new Color32[characterCount * 4];
            for (int i = 0; i < colors.Length; i++) colors[i] = color;
            // Vertices stay at zero, while TextMesh Pro fills in the quad corners of each visible
            // glyph.
            meshInfo = new[] { new TMP_MeshInfo { vertices = new Vector3[characterCount * 4], colors32 = colors } };
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [NonSerialized] protected Material m_fontMaterial;
        [NonSerialized] protected TMP_TextInfo m_textInfo;
        protected bool m_havePropertiesChanged = true;

        public virtual string text
        {
            get => m_text;
            set { if (m_text == value) return; m_text = value ?? string.Empty; m_havePropertiesChanged = true; SetVerticesDirty(); }
        }

        public float fontSize { get => m_fontSize; set { m_fontSize = value; m_havePropertiesChanged = true; } }
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public TMP_Style textStyle;
        public bool richText = true;
        public Vector4 margin;
        public float characterSpacing;
        public float lineSpacing;

        public virtual Material fontSharedMaterial { get => m_fontAsset != null ? m_fontAsset.material : m_Material; set => m_Material = value; }
        public virtual Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null)
                {
                    var shared = fontSharedMaterial;
                    m_fontMaterial = shared != null ? new Material(shared) : new Material(Shader.Find("TextMeshPro/Distance Field"));
                }
                return m_fontMaterial;
            }
            set => m_fontMaterial = value;
        }

        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null || m_havePropertiesChanged) ForceMeshUpdate();
                return m_textInfo;
            }
        }

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0, 0, 0);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1, 0);
        public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = Format(sourceText, arg0, arg1, arg2);

        static readonly Regex FormatItem = new Regex(@"\{(\d)(?::(\d+))?\}");

        // TMP's own format: {i} is the i-th number and {i:d} writes it with d decimals.
        static string Format(string format, float a0, float a1, float a2)
        {
            if (format == null) return string.Empty;
            return FormatItem.Replace(format, m =>
            {
                int i = m.Groups[1].Value[0] - '0';
                float v = i == 0 ? a0 : i == 1 ? a1 : a2;
                int decimals = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
                return v.ToString("F" + decimals, CultureInfo.InvariantCulture);
            });
        }

        /// <summary>
        /// Every tag-like run is removed, while TextMesh Pro strips only tags it recognises and
        /// shows unknown ones as text.
        /// </summary>
        static readonly Regex Tag = new Regex(@"<\/?[a-zA-Z#][^<>]*>");
        internal static string StripTags(string s) => string.IsNullOrEmpty(s) ? string.Empty : Tag.Replace(s, string.Empty);

        /// <summary>
        /// Both arguments are ignored and the text is always reparsed, while TextMesh Pro skips an
        /// inactive object unless ignoreActiveState is true.
        /// </summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            m_textInfo ??= new TMP_TextInfo(this);
            m_textInfo.Parse(m_text ?? string.Empty, richText, (Color32)color);
            m_havePropertiesChanged = false;
        }

        public TMP_TextInfo GetTextInfo(string text)
        {
            var info = new TMP_TextInfo(this);
            info.Parse(text ?? string.Empty, richText, (Color32)color);
            return info;
        }

        /// <summary>
        /// Both overloads are empty, while TextMesh Pro pushes edited textInfo vertices and colors
        /// to its renderer, so such edits show nowhere here.
        /// </summary>
        public virtual void UpdateVertexData() { }
        public virtual void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        // Estimated size: half the font size per character across the longest line, 1.2 font sizes per line down.
        public Vector2 GetPreferredValues(string text)
        {
            string plain = richText ? StripTags(text) : text ?? string.Empty;
            var lines = plain.Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            float w = longest * (m_fontSize * 0.5f + characterSpacing * m_fontSize * 0.01f) + margin.x + margin.z;
            float h = (plain.Length == 0 ? 0 : lines.Length) * m_fontSize * (1.2f + lineSpacing * 0.01f) + margin.y + margin.w;
            return new Vector2(w, h);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
