// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, TextEditor): no window draws, so controls hand back the values they were given.
using System;

namespace UnityEngine
{
    public sealed class GUILayoutOption { internal readonly float value; internal GUILayoutOption(float value) { this.value = value; } }

    public class GUI
    {
        public static Color color { get; set; } = Color.white;
        public abstract class Scope : IDisposable { public void Dispose() { } }
    }

    public class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        /// <summary>
        /// Always false; Unity returns true in the frame the button is clicked.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static string TextField(string text, params GUILayoutOption[] options) => text;
        public static string TextArea(string text, params GUILayoutOption[] options) => text;
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption(width);
        public class VerticalScope : GUI.Scope { public VerticalScope(params GUILayoutOption[] options) { } }
        public class HorizontalScope : GUI.Scope { public HorizontalScope(params GUILayoutOption[] options) { } }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain string held in memory; Unity's reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        int start, end;
        public string text { get; set; } = "";
        public void SelectAll() { start = 0; end = text.Length; }
        public void Copy() { if (end > start) GUIUtility.systemCopyBuffer = text.Substring(start, end - start); }
    }
}
