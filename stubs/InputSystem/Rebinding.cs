// Stand-in for the Input System's binding overrides and interactive rebinding (kept per binding, saved and loaded as JSON), InputControlPath's readable names, and the UI input module.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            action.m_Bindings[bindingIndex].overridePath = path;
            action.Refresh();
        }

        public static void ApplyBindingOverride(this InputAction action, string newPath, string group = null, string path = null)
        {
            for (int i = 0; i < action.m_Bindings.Length; i++)
            {
                var b = action.m_Bindings[i];
                if (b.isComposite || (group != null && (b.groups ?? "").Split(';').All(g => g != group)) || (path != null && b.path != path)) continue;
                action.ApplyBindingOverride(i, newPath);
                return;
            }
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex) => action.ApplyBindingOverride(bindingIndex, null);

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            for (int i = 0; i < action.m_Bindings.Length; i++) action.m_Bindings[i].overridePath = null;
            action.Refresh();
        }

        public static void RemoveAllBindingOverrides(this InputActionMap map) { foreach (var a in map.actions) a.RemoveAllBindingOverrides(); }
        public static void RemoveAllBindingOverrides(this InputActionAsset asset) { foreach (var m in asset.actionMaps) m.RemoveAllBindingOverrides(); }

        public static int GetBindingIndex(this InputAction action, string group = null, string path = null)
        {
            for (int i = 0; i < action.m_Bindings.Length; i++)
            {
                var b = action.m_Bindings[i];
                if ((group == null || (b.groups ?? "").Split(';').Contains(group)) && (path == null || b.path == path)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Gives only this binding's own path text, while the Input System, given a composite,
        /// joins its parts into one string such as "W/A/S/D".
        /// </summary>
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, InputControlPath.HumanReadableStringOptions options = InputControlPath.HumanReadableStringOptions.OmitDevice)
            => InputControlPath.ToHumanReadableString(action.m_Bindings[bindingIndex].effectivePath, options);

        /// <summary>
        /// Composites and their parts are left out of the joined string, whereas the Input System
        /// shows each composite as one entry built from its parts.
        /// </summary>
        public static string GetBindingDisplayString(this InputAction action, InputControlPath.HumanReadableStringOptions options = InputControlPath.HumanReadableStringOptions.OmitDevice)
            => string.Join(" | ", action.m_Bindings.Where(b => !b.isComposite && !b.isPartOfComposite).Select(b => InputControlPath.ToHumanReadableString(b.effectivePath, options)));

        // Overrides are written as {"bindings":[{"action":"Map/Action","id":"...","path":"...","interactions":"","processors":""}]}.
        public static string SaveBindingOverridesAsJson(this InputAction action) => ToJson(new[] { action });
        public static string SaveBindingOverridesAsJson(this InputActionMap map) => ToJson(map.actions);
        public static string SaveBindingOverridesAsJson(this InputActionAsset asset) => ToJson(asset.actionMaps.SelectMany(m => m.actions));

        static string ToJson(IEnumerable<InputAction> actions)
        {
            var list = new JArray();
            foreach (var a in actions)
                foreach (var b in a.m_Bindings)
                    if (b.overridePath != null)
                        list.Add(new JObject { ["action"] = a.ToString(), ["id"] = b.id, ["path"] = b.overridePath, ["interactions"] = "", ["processors"] = "" });
            return new JObject { ["bindings"] = list }.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static void LoadBindingOverridesFromJson(this InputAction action, string json, bool removeExisting = true) => FromJson(new[] { action }, json, removeExisting);
        public static void LoadBindingOverridesFromJson(this InputActionMap map, string json, bool removeExisting = true) => FromJson(map.actions, json, removeExisting);
        public static void LoadBindingOverridesFromJson(this InputActionAsset asset, string json, bool removeExisting = true) => FromJson(asset.actionMaps.SelectMany(m => m.actions), json, removeExisting);

        static void FromJson(IEnumerable<InputAction> actions, string json, bool removeExisting)
        {
            var all = actions.ToList();
            if (removeExisting) foreach (var a in all) for (int i = 0; i < a.m_Bindings.Length; i++) a.m_Bindings[i].overridePath = null;
            if (!string.IsNullOrEmpty(json))
                foreach (var jb in JObject.Parse(json)["bindings"] ?? new JArray())
                {
                    string id = (string)jb["id"], actionName = (string)jb["action"];
                    foreach (var a in all)
                        for (int i = 0; i < a.m_Bindings.Length; i++)
                            if (a.m_Bindings[i].id == id && (actionName == null || actionName == a.ToString() || actionName == a.name))
                                a.m_Bindings[i].overridePath = (string)jb["path"];
                }
            foreach (var a in all) a.Refresh();
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            var op = new RebindingOperation().WithAction(action);
            if (bindingIndex >= 0) op.WithTargetBinding(bindingIndex);
            return op;
        }

        // Waits, once started, for the host to press a button that is not excluded, then binds the action to it.
        public sealed class RebindingOperation : IDisposable
        {
            InputAction m_Action;
            int m_TargetBinding = -1;
            readonly List<string> m_Excluded = new List<string>();
            readonly List<string> m_CancelPaths = new List<string>();
            Action<RebindingOperation> m_OnComplete, m_OnCancel;
            Action<RebindingOperation, string> m_OnApplyBinding;
            Func<InputControl, string> m_OnGeneratePath;
            Func<InputControl, InputEventPtr, float> m_OnComputeScore;
            /// <summary>
            /// The timeout, the wait for another match and the score callback are only stored: no
            /// step here cancels on timeout, waits or scores candidates, as the Input System does.
            /// </summary>
            float m_WaitForAnother;

            public InputAction action => m_Action;
            public InputControl selectedControl { get; private set; }
            public bool started { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }
            public float timeout { get; private set; }

            public RebindingOperation WithAction(InputAction action) { m_Action = action; return this; }
            public RebindingOperation WithTargetBinding(int bindingIndex) { m_TargetBinding = bindingIndex; return this; }
            public RebindingOperation WithControlsExcluding(string path) { m_Excluded.Add(path); return this; }
            public RebindingOperation WithCancelingThrough(string binding) { m_CancelPaths.Add(binding); return this; }
            public RebindingOperation WithTimeout(float timeInSeconds) { timeout = timeInSeconds; return this; }
            public RebindingOperation OnMatchWaitForAnother(float seconds) { m_WaitForAnother = seconds; return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { m_OnComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { m_OnCancel = callback; return this; }
            public RebindingOperation OnApplyBinding(Action<RebindingOperation, string> callback) { m_OnApplyBinding = callback; return this; }
            public RebindingOperation OnGeneratePath(Func<InputControl, string> callback) { m_OnGeneratePath = callback; return this; }
            public RebindingOperation OnComputeScore(Func<InputControl, InputEventPtr, float> callback) { m_OnComputeScore = callback; return this; }

            public RebindingOperation Start()
            {
                if (started) return this;
                started = true; completed = canceled = false;
                InputSystem.s_Rebinds.Add(this);
                return this;
            }

            static bool Matches(InputControl control, string pattern) =>
                string.Equals(control.path, pattern, StringComparison.OrdinalIgnoreCase) ||
                (pattern.StartsWith("<Pointer>/", StringComparison.OrdinalIgnoreCase) && control.device is Pointer &&
                 (string.Equals(control.name, pattern.Substring(10), StringComparison.OrdinalIgnoreCase) || (pattern.EndsWith("/press") && control == ((Pointer)control.device).press)));

            internal void OnControlPressed(InputControl control)
            {
                // Noisy controls are not skipped here, though the Input System ignores them by
                // default during interactive rebinding.
                if (!started || control.synthetic || m_Excluded.Any(p => Matches(control, p))) return;
                if (m_CancelPaths.Any(p => Matches(control, p))) { Cancel(); return; }
                selectedControl = control;
                string path = m_OnGeneratePath?.Invoke(control) ?? control.path;
                if (m_OnApplyBinding != null) m_OnApplyBinding(this, path);
                else if (m_Action != null)
                {
                    int index = m_TargetBinding >= 0 ? m_TargetBinding : Array.FindIndex(m_Action.m_Bindings, b => !b.isComposite);
                    if (index >= 0) m_Action.ApplyBindingOverride(index, path);
                }
                Complete();
            }

            public void Complete()
            {
                if (!started) return;
                started = false; completed = true;
                InputSystem.s_Rebinds.Remove(this);
                m_OnComplete?.Invoke(this);
            }

            public void Cancel()
            {
                if (!started) return;
                started = false; canceled = true;
                InputSystem.s_Rebinds.Remove(this);
                m_OnCancel?.Invoke(this);
            }

            public void Dispose()
            {
                started = false;
                InputSystem.s_Rebinds.Remove(this);
            }
        }
    }

    public static class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions { None = 0, OmitDevice = 2, UseShortNames = 4 }

        // "<Keyboard>/leftShift" reads "Left Shift [Keyboard]", or "Left Shift" without the device.
        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            if (string.IsNullOrEmpty(path)) return string.Empty;
            var found = InputSystem.FindControl(path);
            string device = null, controlName = path;
            if (path.StartsWith("<") && path.IndexOf('>') > 0)
            {
                device = path.Substring(1, path.IndexOf('>') - 1);
                controlName = path.Substring(path.IndexOf('>') + 1).TrimStart('/');
            }
            string text = found != null ? found.displayName : string.Join("/", controlName.Split('/').Select(InputControl.DisplayNameOf));
            if (device != null && (options & HumanReadableStringOptions.OmitDevice) == 0) text += " [" + device + "]";
            return text;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>
    /// Holds only the action references and sends no UI events, unlike the Input System's module,
    /// which drives pointing, navigation, submit and cancel from these actions.
    /// </summary>
    public class InputSystemUIInputModule : BaseInputModule
    {
        public InputActionAsset actionsAsset;
        public InputActionReference point;
        public InputActionReference move;
        public InputActionReference submit;
        public InputActionReference cancel;
        public InputActionReference leftClick;
        public InputActionReference rightClick;
        public InputActionReference middleClick;
        public InputActionReference scrollWheel;
    }
}
