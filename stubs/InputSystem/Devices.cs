// Stand-in for the Input System's controls and devices (Keyboard, Mouse, Key): each control holds its value; the host presses buttons and moves the mouse through them (see InputSystem.cs).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu,
        Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete,
        CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        OEM1, OEM2, OEM3, OEM4, OEM5
    }

    public abstract class InputControl
    {
        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public string shortDisplayName => displayName;
        public InputDevice device { get; internal set; }
        public string layout { get; internal set; }
        public bool synthetic { get; internal set; }
        public bool noisy { get; internal set; }
        /// <summary>
        /// Paths take the layout form here, such as "&lt;Keyboard&gt;/space", while the Input
        /// System's path names the actual device, as in "/Keyboard/space".
        /// </summary>
        public string path => device == null || device == this ? "<" + layout + ">" : "<" + device.layout + ">/" + name;
        public virtual Type valueType => typeof(object);
        public abstract object ReadValueAsObject();
        public virtual float EvaluateMagnitude() => InputAction.Magnitude(ReadValueAsObject());
        /// <summary>
        /// The state pointer is ignored and the current value is used, unlike the Input System,
        /// which reads the magnitude from the given state.
        /// </summary>
        public unsafe float EvaluateMagnitude(void* statePtr) => EvaluateMagnitude();
        /// <summary>
        /// Always null in this stub, whereas the Input System returns a pointer to this control's
        /// state inside the event.
        /// </summary>
        public unsafe void* GetStatePtrFromStateEvent(InputEventPtr eventPtr) => null;
        public override string ToString() => path;

        internal static string DisplayNameOf(string controlName)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < controlName.Length; i++)
            {
                char c = controlName[i];
                if (i == 0) sb.Append(char.ToUpperInvariant(c));
                else if (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(controlName[i - 1]))) sb.Append(' ').Append(c);
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        protected TValue m_Value;
        public override Type valueType => typeof(TValue);
        public virtual TValue ReadValue() => m_Value;
        public override object ReadValueAsObject() => ReadValue();
        public TValue value => ReadValue();
        internal virtual void Apply(TValue v) { m_Value = v; InputSystem.ControlChanged(this); }
        // Host hook: the new value is seen from the next frame on.
        public void Set(TValue v) => InputSystem.Queue(() => Apply(v));
    }

    public abstract class InputDevice : InputControl
    {
        protected readonly Dictionary<string, InputControl> m_Controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        public override object ReadValueAsObject() => null;
        /// <summary>
        /// A missing control gives null here, while the Input System's GetChildControl throws and
        /// only TryGetChildControl returns null; only direct names resolve, so "position/x" is not
        /// found.
        /// </summary>
        public InputControl GetChildControl(string path) => m_Controls.TryGetValue(path, out var c) ? c : null;
        public IEnumerable<InputControl> allControls => m_Controls.Values;

        protected T Add<T>(T control, string controlName) where T : InputControl
        {
            control.name = controlName;
            control.displayName ??= DisplayNameOf(controlName);
            control.device = this;
            control.layout = typeof(T).Name.Replace("Control", "");
            m_Controls[controlName] = control;
            return control;
        }
    }

    public class Keyboard : InputDevice
    {
        static Keyboard s_Current;
        /// <summary>
        /// Creates the keyboard on first use, so it is never null, unlike the Input System, where
        /// current is null until a keyboard has been added.
        /// </summary>
        public static Keyboard current => s_Current ??= new Keyboard();
        readonly Dictionary<Key, KeyControl> m_Keys = new Dictionary<Key, KeyControl>();
        public AnyKeyControl anyKey { get; }

        Keyboard()
        {
            layout = "Keyboard"; name = "Keyboard"; displayName = "Keyboard"; device = this;
            foreach (Key k in Enum.GetValues(typeof(Key)))
            {
                if (k == Key.None || m_Keys.ContainsKey(k)) continue;
                string n = k.ToString();
                string controlName = n.StartsWith("Digit") ? n.Substring(5) : char.ToLowerInvariant(n[0]) + n.Substring(1);
                var kc = new KeyControl { keyCode = k };
                if (n.Length == 1 || n.StartsWith("Digit")) kc.displayName = n.Substring(n.Length - 1);
                m_Keys[k] = Add(kc, controlName);
            }
            anyKey = Add(new AnyKeyControl { synthetic = true }, "anyKey");
        }

        public KeyControl this[Key key] => m_Keys[key];
        public IEnumerable<KeyControl> allKeys => m_Keys.Values;
        public KeyControl aKey => m_Keys[Key.A];
        public KeyControl dKey => m_Keys[Key.D];
        public KeyControl kKey => m_Keys[Key.K];
        public KeyControl pKey => m_Keys[Key.P];
        public KeyControl sKey => m_Keys[Key.S];
        public KeyControl wKey => m_Keys[Key.W];
        public KeyControl xKey => m_Keys[Key.X];
        public KeyControl spaceKey => m_Keys[Key.Space];
        public KeyControl escapeKey => m_Keys[Key.Escape];
        public KeyControl enterKey => m_Keys[Key.Enter];
        public KeyControl upArrowKey => m_Keys[Key.UpArrow];
        public KeyControl downArrowKey => m_Keys[Key.DownArrow];
        public KeyControl leftArrowKey => m_Keys[Key.LeftArrow];
        public KeyControl rightArrowKey => m_Keys[Key.RightArrow];
    }

    public abstract class Pointer : InputDevice
    {
        public Vector2Control position { get; protected set; }
        public Vector2Control delta { get; protected set; }
        public ButtonControl press { get; protected set; }
    }

    public class Mouse : Pointer
    {
        static Mouse s_Current;
        /// <summary>
        /// As with Keyboard.current, this is never null here, while the Input System gives null
        /// when no mouse is present.
        /// </summary>
        public static Mouse current => s_Current ??= new Mouse();
        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }

        Mouse()
        {
            layout = "Mouse"; name = "Mouse"; displayName = "Mouse"; device = this;
            position = Add(new Vector2Control(), "position");
            delta = Add(new Vector2Control(), "delta");
            scroll = Add(new Vector2Control(), "scroll");
            leftButton = Add(new ButtonControl(), "leftButton");
            rightButton = Add(new ButtonControl(), "rightButton");
            middleButton = Add(new ButtonControl(), "middleButton");
            press = leftButton;
            m_Controls["press"] = leftButton;
        }

        internal void ResetDeltas()
        {
            if (delta.ReadValue() != Vector2.zero) delta.Apply(Vector2.zero);
            if (scroll.ReadValue() != Vector2.zero) scroll.Apply(Vector2.zero);
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float> { }

    public class ButtonControl : AxisControl
    {
        internal int pressFrame = -1, releaseFrame = -1;
        public float pressPoint = -1f;
        float pressPointOrDefault => pressPoint > 0 ? pressPoint : InputSystem.settings.defaultButtonPressPoint;
        public virtual bool isPressed => ReadValue() >= pressPointOrDefault;
        public bool wasPressedThisFrame => pressFrame == InputSystem.frame;
        public bool wasReleasedThisFrame => releaseFrame == InputSystem.frame;

        internal override void Apply(float v)
        {
            bool was = isPressed;
            m_Value = v;
            if (!was && isPressed) pressFrame = InputSystem.frame;
            if (was && !isPressed) releaseFrame = InputSystem.frame;
            InputSystem.ControlChanged(this);
            if (this is KeyControl && was != isPressed) ((Keyboard)device).anyKey.Apply(0f);
        }

        // Host hooks: down from the next frame on; without hold it is let go one frame later.
        public void Press(bool hold = false)
        {
            InputSystem.Queue(() =>
            {
                Apply(1f);
                if (!hold) InputSystem.ReleaseNextFrame(() => Apply(0f));
            });
        }

        public void Release() => InputSystem.Queue(() => Apply(0f));
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; internal set; }
    }

    public class AnyKeyControl : ButtonControl
    {
        internal override void Apply(float v)
        {
            bool any = false;
            foreach (var k in Keyboard.current.allKeys) any |= k.isPressed;
            base.Apply(any ? 1f : 0f);
        }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; } = new AxisControl { name = "x", displayName = "X" };
        public AxisControl y { get; } = new AxisControl { name = "y", displayName = "Y" };
        public override Vector2 ReadValue() => new Vector2(x.ReadValue(), y.ReadValue());
        internal override void Apply(Vector2 v)
        {
            x.Apply(v.x);
            y.Apply(v.y);
            InputSystem.ControlChanged(this);
        }
    }
}
