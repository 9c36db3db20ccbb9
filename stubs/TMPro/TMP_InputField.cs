// Stand-in for TextMesh Pro's input field and dropdown: they hold their text, options and value and fire their events when set, focused or submitted.
// A field activated is the selected object with its text selected (typing replaces it), and Enter ends its edit.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        public TMP_Text textComponent;
        public int characterLimit;
        /// <summary>
        /// Escape is never read here, so this flag has no effect. In TextMesh Pro, Escape while
        /// editing puts back the text the field had when it gained focus.
        /// </summary>
        public bool restoreOriginalTextOnEscape = true;
        public int caretPosition;
        public int stringPosition;
        public int selectionAnchorPosition;
        public int selectionFocusPosition;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        public bool isFocused { get; private set; }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (textComponent != null) textComponent.text = value;
            caretPosition = stringPosition = Math.Min(stringPosition, value.Length);
            selectionAnchorPosition = Math.Min(selectionAnchorPosition, value.Length);
            selectionFocusPosition = Math.Min(selectionFocusPosition, value.Length);
            if (sendCallback) onValueChanged.Invoke(value);
        }

        /// <summary>
        /// Focus here takes effect at once. TextMesh Pro's field only marks itself to activate in
        /// its next LateUpdate, so isFocused stays false there until then.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || isFocused) return;
            isFocused = true;
            selectionAnchorPosition = 0;
            caretPosition = stringPosition = selectionFocusPosition = m_Text.Length;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        protected virtual void LateUpdate()
        {
            if (isFocused && Keyboard.current.enterKey.wasPressedThisFrame) { onSubmit.Invoke(m_Text); DeactivateInputField(); }
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public void MoveTextEnd(bool shift) { caretPosition = stringPosition = m_Text.Length; if (!shift) selectionAnchorPosition = selectionFocusPosition = caretPosition; }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public TMP_Text captionText;
        public Image captionImage;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] int m_Value;
        public bool IsExpanded { get; private set; }

        public void RefreshShownValue()
        {
            var data = options.Count > 0 && m_Value >= 0 && m_Value < options.Count ? options[m_Value] : null;
            if (captionText != null) captionText.text = data?.text ?? string.Empty;
            if (captionImage != null) captionImage.sprite = data?.image;
        }

        public void AddOptions(List<string> options) { foreach (var s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        /// <summary>
        /// This only sets the flag. TextMesh Pro builds and shows the option list, and choosing an
        /// item changes the value and fires onValueChanged.
        /// </summary>
        public void Show() { if (IsActive() && IsInteractable()) IsExpanded = true; }
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
    }
}
