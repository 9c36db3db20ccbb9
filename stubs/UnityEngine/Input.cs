// Stand-in for UnityEngine's legacy Input class and KeyCode: it reads the same keyboard and mouse the Input System stand-in holds (Unity's "both" input handling).
using System;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        static ButtonControl Control(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Mouse0: return Mouse.current.leftButton;
                case KeyCode.Mouse1: return Mouse.current.rightButton;
                case KeyCode.Mouse2: return Mouse.current.middleButton;
                case KeyCode.Return: return Keyboard.current[Key.Enter];
                case KeyCode.LeftControl: return Keyboard.current[Key.LeftCtrl];
                case KeyCode.RightControl: return Keyboard.current[Key.RightCtrl];
            }
            string n = key.ToString();
            if (n.StartsWith("Alpha")) n = "Digit" + n.Substring(5);
            return Enum.TryParse(n, out Key k) && k != Key.None ? Keyboard.current[k] : null;
        }
        static ButtonControl Button(int button) => button == 0 ? Mouse.current.leftButton : button == 1 ? Mouse.current.rightButton : Mouse.current.middleButton;

        public static bool GetKey(KeyCode key) => Control(key)?.isPressed ?? false;
        public static bool GetKeyUp(KeyCode key) => Control(key)?.wasReleasedThisFrame ?? false;
        public static bool GetMouseButton(int button) => Button(button).isPressed;
        public static bool GetMouseButtonDown(int button) => Button(button).wasPressedThisFrame;
        public static bool GetMouseButtonUp(int button) => Button(button).wasReleasedThisFrame;
        public static bool anyKey => Keyboard.current.anyKey.isPressed || GetMouseButton(0) || GetMouseButton(1) || GetMouseButton(2);
        public static Vector3 mousePosition => Mouse.current.position.ReadValue();

        static float Pair(KeyCode neg, KeyCode neg2, KeyCode pos, KeyCode pos2) => ((GetKey(pos) || GetKey(pos2)) ? 1f : 0f) - ((GetKey(neg) || GetKey(neg2)) ? 1f : 0f);
        public static float GetAxisRaw(string axis) => axis switch
        {
            "Horizontal" => Pair(KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow),
            "Vertical" => Pair(KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow),
            "Mouse X" => Mouse.current.delta.ReadValue().x * 0.05f,
            "Mouse Y" => Mouse.current.delta.ReadValue().y * 0.05f,
            "Mouse ScrollWheel" => Mouse.current.scroll.ReadValue().y / 1200f,
            _ => throw new ArgumentException("Input Axis " + axis + " is not setup."),
        };
        /// <summary>
        /// Returns the raw value; Unity's GetAxis smooths keyboard axes toward the target using the
        /// Input Manager's sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);
    }
}
