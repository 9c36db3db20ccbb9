// Stand-in for the Input System's actions (InputAction, InputActionMap, InputActionAsset read from .inputactions JSON, InputActionReference, InputBinding): actions follow their bound keyboard and mouse controls, or are pressed by the host (see InputSystem.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    [Serializable]
    public struct InputBinding
    {
        public string name;
        public string id;
        public string path;
        [NonSerialized] public string overridePath;
        /// <summary>
        /// Interactions and processors are kept only as text, and nothing in this stub applies
        /// them. So a Hold or Tap interaction, or a scale or invert processor, has no effect here,
        /// unlike in the Input System.
        /// </summary>
        public string interactions;
        public string processors;
        public string groups;
        public string action;
        public bool isComposite;
        public bool isPartOfComposite;
        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null) : this()
        {
            this.path = path; this.action = action; this.groups = groups; this.processors = processors; this.interactions = interactions; this.name = name;
        }
        public string effectivePath => overridePath ?? path;
        public bool hasOverrides => overridePath != null;
        public string GetNameOfComposite()
        {
            if (!isComposite || string.IsNullOrEmpty(path)) return null;
            int p = path.IndexOf('(');
            return p < 0 ? path : path.Substring(0, p);
        }
        public override string ToString() => (action ?? "") + ":" + effectivePath;
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            readonly InputAction m_Action;
            readonly InputActionPhase m_Phase;
            internal CallbackContext(InputAction action, InputActionPhase phase) { m_Action = action; m_Phase = phase; }
            public InputAction action => m_Action;
            public InputActionPhase phase => m_Phase;
            public bool started => m_Phase == InputActionPhase.Started;
            public bool performed => m_Phase == InputActionPhase.Performed;
            public bool canceled => m_Phase == InputActionPhase.Canceled;
            public InputControl control => m_Action?.activeControl;
            public object interaction => null;
            /// <summary>
            /// time is the moment the context is read, and duration is always 0. The Input System
            /// gives the input event's own timestamps and how long the interaction has run.
            /// </summary>
            public double time => Time.realtimeSinceStartup;
            public double startTime => time;
            public double duration => 0;
            public TValue ReadValue<TValue>() where TValue : struct => m_Action == null ? default : m_Action.ReadValue<TValue>();
            public object ReadValueAsObject() => m_Action?.ReadValueAsObject();
            public bool ReadValueAsButton() => Magnitude(ReadValueAsObject()) >= InputSystem.settings.defaultButtonPressPoint;
        }

        string m_Name;
        InputActionType m_Type;
        internal InputBinding[] m_Bindings = new InputBinding[0];
        internal InputActionMap m_ActionMap;
        object m_Value;
        int m_PressFrame = -1, m_ReleaseFrame = -1, m_PerformFrame = -1;
        bool m_Enabled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            m_Name = name; m_Type = type; this.expectedControlType = expectedControlType;
            id = Guid.NewGuid();
            if (binding != null) m_Bindings = new[] { new InputBinding(binding, name, interactions: interactions, processors: processors) };
        }

        public string name => m_Name;
        public InputActionType type => m_Type;
        public Guid id { get; internal set; }
        public string expectedControlType { get; set; }
        public InputActionMap actionMap => m_ActionMap;
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings);
        public ReadOnlyArray<InputControl> controls => new ReadOnlyArray<InputControl>(m_Bindings.Where(b => !b.isComposite).Select(b => InputSystem.FindControl(b.effectivePath)).Where(c => c != null).Distinct().ToArray());
        public InputControl activeControl { get; private set; }
        public bool enabled => m_Enabled;
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
        public bool triggered => m_PerformFrame == InputSystem.frame;
        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (m_Enabled) return;
            m_Enabled = true;
            phase = InputActionPhase.Waiting;
            if (!InputSystem.s_EnabledActions.Contains(this)) InputSystem.s_EnabledActions.Add(this);
            InputSystem.Notify(this, InputActionChange.ActionEnabled);
        }

        public void Disable()
        {
            if (!m_Enabled) return;
            if (inProgress) SetValue(null, null);
            m_Enabled = false;
            phase = InputActionPhase.Disabled;
            InputSystem.s_EnabledActions.Remove(this);
            InputSystem.Notify(this, InputActionChange.ActionDisabled);
        }

        /// <summary>
        /// A stored value of another type is converted or becomes default (see Convert below). The
        /// Input System throws when TValue does not match the value type of the control.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(m_Value);
        public object ReadValueAsObject() => m_Value;
        public bool IsPressed() => m_Enabled && Magnitude(m_Value) >= InputSystem.settings.defaultButtonPressPoint;
        public bool WasPressedThisFrame() => m_PressFrame == InputSystem.frame;
        public bool WasReleasedThisFrame() => m_ReleaseFrame == InputSystem.frame;
        public bool WasPerformedThisFrame() => m_PerformFrame == InputSystem.frame;

        // Host hooks: the action is pressed (with the given value, 1 for a button) from the next frame on;
        // without hold it is let go one frame later.
        public void Press(object value = null, bool hold = false)
        {
            InputSystem.Queue(() =>
            {
                SetValue(value ?? 1f, null);
                if (!hold) InputSystem.ReleaseNextFrame(() => SetValue(null, null));
            });
        }

        public void Release() => InputSystem.Queue(() => SetValue(null, null));

        void SetValue(object value, InputControl control)
        {
            if (!m_Enabled) return;
            bool was = Magnitude(m_Value) > 0f, now = Magnitude(value) > 0f;
            bool changed = !Equals(m_Value, value);
            m_Value = now ? value : null;
            activeControl = now ? control : null;
            // Started and Performed fire together as soon as the magnitude leaves 0, for Button
            // actions as well. The Input System performs a button only once it passes the press
            // point.
            if (now && !was)
            {
                m_PressFrame = InputSystem.frame;
                Fire(InputActionPhase.Started, started, InputActionChange.ActionStarted);
                Fire(InputActionPhase.Performed, performed, InputActionChange.ActionPerformed);
            }
            else if (now && changed && m_Type != InputActionType.Button)
            {
                Fire(InputActionPhase.Performed, performed, InputActionChange.ActionPerformed);
            }
            else if (!now && was)
            {
                m_ReleaseFrame = InputSystem.frame;
                Fire(InputActionPhase.Canceled, canceled, InputActionChange.ActionCanceled);
                phase = InputActionPhase.Waiting;
            }
        }

        void Fire(InputActionPhase p, Action<CallbackContext> callback, InputActionChange change)
        {
            phase = p;
            if (p == InputActionPhase.Performed) m_PerformFrame = InputSystem.frame;
            try { callback?.Invoke(new CallbackContext(this, p)); }
            catch (Exception e) { Debug.LogException(e); }
            InputSystem.Notify(this, change);
        }

        internal bool IsBoundTo(InputControl control)
        {
            foreach (var b in m_Bindings)
            {
                if (b.isComposite) continue;
                var c = InputSystem.FindControl(b.effectivePath);
                if (c == control || (control is AxisControl && c is Controls.Vector2Control v && (v.x == control || v.y == control))) return true;
            }
            return false;
        }

        // Reads the bound controls (composites included) and takes the strongest, as the Input System resolves conflicting bindings.
        internal void Refresh()
        {
            object best = null; InputControl bestControl = null; float bestMag = 0f;
            for (int i = 0; i < m_Bindings.Length; i++)
            {
                var b = m_Bindings[i];
                if (b.isPartOfComposite) continue;
                object v; InputControl ctrl = null;
                if (b.isComposite)
                {
                    var parts = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
                    for (int j = i + 1; j < m_Bindings.Length && m_Bindings[j].isPartOfComposite; j++)
                    {
                        var c = InputSystem.FindControl(m_Bindings[j].effectivePath);
                        float f = c == null ? 0f : Magnitude(c.ReadValueAsObject());
                        string part = m_Bindings[j].name ?? "";
                        parts[part] = Math.Max(parts.TryGetValue(part, out var old) ? old : 0f, f);
                        if (f > 0f) ctrl = c;
                    }
                    float P(string n) => parts.TryGetValue(n, out var f) ? f : 0f;
                    string kind = b.GetNameOfComposite() ?? "";
                    // The vector is not normalized here. Right and up together give (1, 1), with
                    // magnitude about 1.41, where the Input System's default 2D vector mode
                    // normalizes it to about (0.71, 0.71).
                    if (kind == "2DVector" || kind == "Dpad") v = new Vector2(P("right") - P("left"), P("up") - P("down"));
                    else if (kind == "1DAxis" || kind == "Axis") v = P("positive") - P("negative");
                    else if (kind == "ButtonWithOneModifier" || kind == "OneModifier") v = P("modifier") > 0f ? P("button") : 0f;
                    else if (kind == "ButtonWithTwoModifiers" || kind == "TwoModifiers") v = P("modifier1") > 0f && P("modifier2") > 0f ? P("button") : 0f;
                    else v = null;
                }
                else
                {
                    ctrl = InputSystem.FindControl(b.effectivePath);
                    v = ctrl?.ReadValueAsObject();
                }
                float m = Magnitude(v);
                if (m > bestMag) { bestMag = m; best = v; bestControl = ctrl; }
            }
            SetValue(best, bestControl);
        }

        internal static float Magnitude(object v)
        {
            switch (v)
            {
                case null: return 0f;
                case float f: return Math.Abs(f);
                case bool b: return b ? 1f : 0f;
                case int i: return Math.Abs(i);
                case double d: return (float)Math.Abs(d);
                case Vector2 v2: return v2.magnitude;
                case Vector3 v3: return v3.magnitude;
                default: return 1f;
            }
        }

        internal static TValue Convert<TValue>(object v) where TValue : struct
        {
            if (v is TValue t) return t;
            if (v == null) return default;
            object r = null;
            if (typeof(TValue) == typeof(float)) r = Magnitude(v) * (v is float f && f < 0 ? -1f : 1f);
            else if (typeof(TValue) == typeof(bool)) r = Magnitude(v) >= InputSystem.settings.defaultButtonPressPoint;
            else if (typeof(TValue) == typeof(Vector2) && v is float f2) r = new Vector2(f2, 0f);
            else if (typeof(TValue) == typeof(int)) r = (int)Magnitude(v);
            return r is TValue rt ? rt : default;
        }

        public override string ToString() => m_ActionMap != null ? m_ActionMap.name + "/" + m_Name : m_Name;
    }

    public class InputActionMap
    {
        internal InputAction[] m_Actions = new InputAction[0];
        internal InputActionAsset m_Asset;
        public InputActionMap(string name = null) { this.name = name; id = Guid.NewGuid(); }
        public string name { get; }
        public Guid id { get; internal set; }
        public InputActionAsset asset => m_Asset;
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions);
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Actions.SelectMany(a => a.m_Bindings).ToArray());
        public bool enabled => m_Actions.Any(a => a.enabled);
        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        public void Enable()
        {
            foreach (var a in m_Actions) a.Enable();
            InputSystem.Notify(this, InputActionChange.ActionMapEnabled);
        }

        public void Disable()
        {
            foreach (var a in m_Actions) a.Disable();
            InputSystem.Notify(this, InputActionChange.ActionMapDisabled);
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var a = m_Actions.FirstOrDefault(x => string.Equals(x.name, actionNameOrId, StringComparison.OrdinalIgnoreCase) || x.id.ToString() == actionNameOrId.Trim('{', '}'));
            if (a == null && throwIfNotFound) throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + name + "'");
            return a;
        }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value)
        {
            var a = new InputAction(name, type) { };
            a.m_ActionMap = this;
            m_Actions = m_Actions.Append(a).ToArray();
            return a;
        }
    }

    // Read from the .inputactions JSON layout (as a Resources asset, or through FromJson/LoadFromJson):
    // {"name", "maps": [{"name", "id", "actions": [{"name", "type", "id", "expectedControlType"}], "bindings": [InputBinding fields]}]}.
    public class InputActionAsset : ScriptableObject, ISerializationCallbackReceiver
    {
        [Serializable]
        public class ActionData
        {
            public string name;
            public string type;
            public string id;
            public string expectedControlType;
        }

        [Serializable]
        public class MapData
        {
            public string name;
            public string id;
            public ActionData[] actions;
            public InputBinding[] bindings;
        }

        public MapData[] maps;
        [NonSerialized] internal InputActionMap[] m_ActionMaps = new InputActionMap[0];
        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(m_ActionMaps);
        public bool enabled => m_ActionMaps.Any(m => m.enabled);
        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);
        public void Enable() { foreach (var m in m_ActionMaps) m.Enable(); }
        public void Disable() { foreach (var m in m_ActionMaps) m.Disable(); }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var m = m_ActionMaps.FirstOrDefault(x => string.Equals(x.name, nameOrId, StringComparison.OrdinalIgnoreCase) || x.id.ToString() == nameOrId.Trim('{', '}'));
            if (m == null && throwIfNotFound) throw new ArgumentException("No action map '" + nameOrId + "' in asset '" + name + "'");
            return m;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction a = null;
            int slash = actionNameOrId.IndexOf('/');
            if (slash > 0) a = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            else foreach (var m in m_ActionMaps) if ((a = m.FindAction(actionNameOrId)) != null) break;
            if (a == null && throwIfNotFound) throw new ArgumentException("No action '" + actionNameOrId + "' in asset '" + name + "'");
            return a;
        }

        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            asset.LoadFromJson(json);
            return asset;
        }

        public void LoadFromJson(string json)
        {
            JsonUtility.FromJsonOverwrite(json, this);
            string n = (string)JObject.Parse(json)["name"];
            if (!string.IsNullOrEmpty(n)) name = n;
            Build();
        }

        public void OnBeforeSerialize() { }
        public void OnAfterDeserialize() => Build();

        void Build()
        {
            var built = new List<InputActionMap>();
            foreach (var md in maps ?? new MapData[0])
            {
                var map = new InputActionMap(md.name) { m_Asset = this };
                if (Guid.TryParse(md.id, out var mid)) map.id = mid;
                foreach (var ad in md.actions ?? new ActionData[0])
                {
                    Enum.TryParse(string.IsNullOrEmpty(ad.type) ? "Value" : ad.type, out InputActionType type);
                    var a = map.AddAction(ad.name, type);
                    a.expectedControlType = ad.expectedControlType;
                    if (Guid.TryParse(ad.id, out var aid)) a.id = aid;
                }
                foreach (var b in md.bindings ?? new InputBinding[0])
                {
                    var a = map.FindAction(b.action ?? "");
                    if (a != null) a.m_Bindings = a.m_Bindings.Append(b).ToArray();
                }
                built.Add(map);
            }
            m_ActionMaps = built.ToArray();
        }
    }

    public class InputActionReference : ScriptableObject
    {
        [SerializeField] InputActionAsset m_Asset;
        [SerializeField] string m_ActionId;
        [NonSerialized] InputAction m_Action;
        public InputActionAsset asset => m_Asset;
        public InputAction action => m_Action ??= m_Asset != null && !string.IsNullOrEmpty(m_ActionId) ? m_Asset.FindAction(m_ActionId) : null;

        public void Set(InputAction action)
        {
            m_Action = action;
            m_Asset = action?.actionMap?.asset;
            m_ActionId = action?.id.ToString();
        }

        public void Set(InputActionAsset asset, string mapName, string actionName)
        {
            m_Asset = asset;
            m_Action = asset.FindAction(mapName + "/" + actionName, true);
            m_ActionId = m_Action.id.ToString();
        }

        public static InputActionReference Create(InputAction action)
        {
            if (action == null) return null;
            var reference = ScriptableObject.CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        public InputAction ToInputAction() => action;
        public static implicit operator InputAction(InputActionReference reference) => reference?.action;
    }
}
