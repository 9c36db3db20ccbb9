// Stand-in for the Graphy overlay: the manager and the customization scene's colour picker hold their state and draw nothing.
using System;
using UnityEngine;

namespace Tayx.Graphy
{
    public class GraphyManager : MonoBehaviour
    {
        static GraphyManager instance;
        public static GraphyManager Instance => instance ? instance : instance = FindObjectOfType<GraphyManager>();

        bool active = true;
        int mode;

        public void Enable() { active = true; }
        public void Disable() { active = false; }
        public void ToggleModes() { mode = (mode + 1) % 4; }
    }
}

namespace Tayx.Graphy.CustomizationScene
{
    public class G_CUIColorPicker : MonoBehaviour
    {
        Color color = Color.red;
        Action<Color> onValueChange;

        public Color Color { get { return color; } set { Setup(value); } }

        protected virtual void Start() { }

        // A colour set on the picker (as a pick does) is reported to the callback when it changes.
        public void Setup(Color inputColor)
        {
            if (color == inputColor) return;
            color = inputColor;
            onValueChange?.Invoke(color);
        }

        public void SetOnValueChangeCallback(Action<Color> onValueChange) { this.onValueChange = onValueChange; }
    }
}
