// Stand-in for the Graphy overlay: the manager and the customization scene's colour picker hold their state and draw nothing;
// the picker reports each colour it is set to (Color or Setup) to its change callback, as the control does.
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

        public void Setup(Color inputColor) { color = inputColor; onValueChange?.Invoke(color); }

        public void SetOnValueChangeCallback(Action<Color> onValueChange) { this.onValueChange = onValueChange; }
    }
}
