// Stand-in for uGUI's selectables (Selectable, Button, Toggle, ToggleGroup, Slider, InputField): they hold their values and fire their events when set or clicked.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255),
            highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255),
            selectedColor = new Color32(245, 245, 245, 255),
            disabledColor = new Color32(200, 200, 200, 128),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
    }

    [Serializable]
    public struct Navigation
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public Navigation navigation = Navigation.defaultNavigation;
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        bool groupsAllowInteraction = true;
        protected bool isPointerInside { get; set; }
        protected bool isPointerDown { get; set; }
        protected bool hasSelection { get; set; }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        public virtual bool IsInteractable()
        {
            groupsAllowInteraction = true;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.interactable) { groupsAllowInteraction = false; break; }
                    if (g.ignoreParentGroups) break;
                }
            }
            return groupsAllowInteraction && m_Interactable;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                if (isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Selectables.Contains(this)) s_Selectables.Add(this);
            isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            isPointerInside = isPointerDown = hasSelection = false;
            DoStateTransition(currentSelectionState, true);
            base.OnDisable();
        }

        void OnSetProperty() => DoStateTransition(currentSelectionState, false);
        protected void EvaluateAndTransitionToSelectionState() { if (IsActive()) DoStateTransition(currentSelectionState, false); }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // Only ColorTint is handled, while uGUI also swaps sprites or fires animator triggers
            // for the other modes. Because CrossFadeColor is empty in this stub, no tint shows
            // either.
            if (transition != Transition.ColorTint || m_TargetGraphic == null) return;
            Color tint = state switch
            {
                SelectionState.Highlighted => colors.highlightedColor,
                SelectionState.Pressed => colors.pressedColor,
                SelectionState.Selected => colors.selectedColor,
                SelectionState.Disabled => colors.disabledColor,
                _ => colors.normalColor
            };
            m_TargetGraphic.CrossFadeColor(tint * colors.colorMultiplier, instant ? 0f : colors.fadeDuration, true, true);
        }

        public virtual Selectable FindSelectableOnLeft() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnLeft : (navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(Vector3.left) : null;
        public virtual Selectable FindSelectableOnRight() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnRight : (navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(Vector3.right) : null;
        public virtual Selectable FindSelectableOnUp() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnUp : (navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(Vector3.up) : null;
        public virtual Selectable FindSelectableOnDown() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnDown : (navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(Vector3.down) : null;

        public Selectable FindSelectable(Vector3 dir)
        {
            Vector3 pos = transform.position;
            float best = float.NegativeInfinity;
            Selectable found = null;
            foreach (var sel in s_Selectables)
            {
                if (sel == this || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                Vector3 to = sel.transform.position - pos;
                float dot = Vector3.Dot(dir, to);
                if (dot <= 0) continue;
                float score = dot / to.sqrMagnitude;
                if (score > best) { best = score; found = sel; }
            }
            return found;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = eventData.moveDir switch
            {
                MoveDirection.Left => FindSelectableOnLeft(),
                MoveDirection.Right => FindSelectableOnRight(),
                MoveDirection.Up => FindSelectableOnUp(),
                MoveDirection.Down => FindSelectableOnDown(),
                _ => null
            };
            if (next != null && next.IsActive()) { eventData.selectedObject = next.gameObject; eventData.Use(); }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; EvaluateAndTransitionToSelectionState(); }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; EvaluateAndTransitionToSelectionState(); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; EvaluateAndTransitionToSelectionState(); }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; EvaluateAndTransitionToSelectionState(); }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        /// <summary>
        /// uGUI also shows the pressed state on submit and fades back afterwards, while here submit
        /// only raises onClick.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public Graphic graphic;
        ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
            }
        }

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (graphic != null) graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this, false); }
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // There is no membership check, while uGUI throws ArgumentException when the toggle is
            // not registered in this group. Here every registered toggle except the given one is
            // switched off.
            foreach (var t in m_Toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);
        public bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);
        public Toggle GetFirstActiveToggle() => m_Toggles.Find(t => t.isOn);

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var t in m_Toggles.ToArray())
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            m_AllowSwitchOff = old;
        }

        public void EnsureValidState()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0) m_Toggles[0].isOn = true;
            var on = GetFirstActiveToggle();
            if (on != null) NotifyToggleOn(on);
        }

        protected override void Start() { EnsureValidState(); base.Start(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        public RectTransform fillRect;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            // fillRect is never moved here, while uGUI updates the fill and handle anchors to the
            // new value on every change.
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        public Text textComponent;
        public int characterLimit;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public EndEditEvent onEndEdit = new EndEditEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public bool isFocused { get; private set; }

        public string text { get => m_Text; set => SetText(value, true); }

        void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            // Only the character limit is applied, while uGUI also removes null characters, drops
            // line breaks in single-line mode and applies character validation before the text is
            // stored.
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (textComponent != null) textComponent.text = value;
            if (sendCallback) onValueChanged.Invoke(value);
        }

        /// <summary>
        /// Nothing in this class sets isFocused to true, so this returns at once and onEndEdit
        /// never fires, while in uGUI selecting the field activates it and ending the edit raises
        /// onEndEdit.
        /// </summary>
        public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); }
        public virtual void OnSubmit(BaseEventData eventData) { if (!IsActive() || !IsInteractable()) return; onSubmit.Invoke(m_Text); DeactivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
    }
}
