// Stand-in for the Input System's frame and device plumbing. The host plays the devices:
//   Keyboard.current[Key.W].Press()             presses a key for one frame (Press(hold: true) keeps it down until Release())
//   Mouse.current.leftButton.Press() / .Release(), Mouse.current.position.Set(v), Mouse.current.scroll.Set(v)
//   action.Press(value, hold) / action.Release() presses an InputAction directly (asset.FindAction("Map/Action"))
//   InputSystem.Update()                        must be called once at the start of every frame, before the scripts' Update:
//                                               it applies what was pressed since the last frame and releases last frame's taps.
//   InputSystem.onActionChange                  reports ActionStarted/ActionPerformed/ActionCanceled (e.g. to send PlayerInput's On<Action> messages).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionChange { ActionEnabled, ActionDisabled, ActionMapEnabled, ActionMapDisabled, ActionStarted, ActionPerformed, ActionCanceled, BoundControlsAboutToChange, BoundControlsChanged }

    public class InputSettings : ScriptableObject
    {
        public int maxEventBytesPerUpdate = 5 * 1024 * 1024;
        public int maxQueuedEventsPerUpdate = 1000;
        public float defaultButtonPressPoint = 0.5f;
    }

    public static class InputSystem
    {
        static InputSettings s_Settings;
        /// <summary>
        /// Unlike the Input System's settings property, which throws ArgumentNullException when set
        /// to null, this setter accepts null, and the next read then creates a new settings object
        /// with the defaults.
        /// </summary>
        public static InputSettings settings
        {
            get => s_Settings != null ? s_Settings : (s_Settings = ScriptableObject.CreateInstance<InputSettings>());
            set => s_Settings = value;
        }

        public static event Action<object, InputActionChange> onActionChange;

        internal static int frame;
        static List<Action> s_Pending = new List<Action>();
        static List<Action> s_Release = new List<Action>();
        internal static readonly List<InputAction> s_EnabledActions = new List<InputAction>();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> s_Rebinds = new List<InputActionRebindingExtensions.RebindingOperation>();

        internal static void Queue(Action a) => s_Pending.Add(a);
        internal static void ReleaseNextFrame(Action a) => s_Release.Add(a);
        internal static void Notify(object obj, InputActionChange change) => onActionChange?.Invoke(obj, change);

        public static void Update()
        {
            frame++;
            Mouse.current.ResetDeltas();
            var release = s_Release; s_Release = new List<Action>();
            foreach (var a in release) a();
            var pending = s_Pending; s_Pending = new List<Action>();
            foreach (var a in pending) a();
        }

        // A control changed: enabled actions bound to it re-read their value, and a running rebind sees a pressed button.
        internal static void ControlChanged(InputControl control)
        {
            foreach (var action in s_EnabledActions.ToArray())
                if (action.IsBoundTo(control)) action.Refresh();
            if (control is ButtonControl b && b.isPressed)
                foreach (var op in s_Rebinds.ToArray()) op.OnControlPressed(control);
        }

        /// <summary>
        /// Only paths of the form &lt;Keyboard&gt;/name, &lt;Mouse&gt;/name and
        /// &lt;Pointer&gt;/name are resolved here, and the last two both go to Mouse.current. Any
        /// other layout gives null, as does any path not starting with "&lt;". The Input System's
        /// FindControl instead matches full control paths across every added device.
        /// </summary>
        public static InputControl FindControl(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("<")) return null;
            int close = path.IndexOf('>');
            if (close < 0 || close + 2 > path.Length) return null;
            string layout = path.Substring(1, close - 1);
            string name = path.Substring(close + 2);
            InputDevice device = layout == "Keyboard" ? Keyboard.current : layout == "Mouse" || layout == "Pointer" ? Mouse.current : (InputDevice)null;
            return device?.GetChildControl(name);
        }
    }

    public class InputValue
    {
        readonly object m_Value;
        public InputValue(object value) { m_Value = value; }
        public InputValue(InputAction action) { m_Value = action.ReadValueAsObject(); }
        public object Get() => m_Value;
        public TValue Get<TValue>() where TValue : struct => InputAction.Convert<TValue>(m_Value);
        public bool isPressed => InputAction.Magnitude(m_Value) >= InputSystem.settings.defaultButtonPressPoint;
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public struct InputEventPtr
    {
        readonly IntPtr m_Ptr;
        public InputEventPtr(IntPtr ptr) { m_Ptr = ptr; }
        public bool valid => m_Ptr != IntPtr.Zero;
        public IntPtr data => m_Ptr;
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] m_Array;
        public ReadOnlyArray(TValue[] array) { m_Array = array; }
        public int Count => m_Array?.Length ?? 0;
        public TValue this[int index] => m_Array[index];
        public TValue[] ToArray() => m_Array == null ? new TValue[0] : (TValue[])m_Array.Clone();
        public int IndexOf(Predicate<TValue> predicate) => m_Array == null ? -1 : Array.FindIndex(m_Array, predicate);
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(m_Array ?? new TValue[0])).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
