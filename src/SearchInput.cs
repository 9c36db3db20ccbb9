/*
 * Wraps a TMP input field for search. Editing turns global input control off, and ending an edit
 * or deselecting turns it back on. An empty value counts as a reset, which clears the text and
 * runs the reset subscribers. Subscribers are added to multicast delegates with no way to remove
 * them here.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class SearchInput : MonoBehaviour
{
    [SerializeField] private TMP_InputField inputField;

    private UnityAction onDeselectActions;
    private UnityAction onReset;
    private UnityAction<string> onValueChanged;

    public TMP_InputField Input => inputField;

    private void Start()
    {
        inputField.restoreOriginalTextOnEscape = true;
    }

    /// <summary>
    /// Each call adds a handler, so subscribing the same handler twice makes it run twice.
    /// </summary>
    public void SubToOnDeselectAction(UnityAction onDeselect)
    {
        onDeselectActions += onDeselect;
    }

    public void SubToOnValueChanged(UnityAction<string> onValueChange)
    {
        onValueChanged += onValueChange;
    }

    public void SubToOnReset(UnityAction onReset)
    {
        this.onReset += onReset;
    }

    /// <summary>
    /// An empty value runs the reset path instead of the change subscribers and leaves global input
    /// control unchanged.
    /// </summary>
    public void OnValueChanged(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            OnReset();
            return;
        }
        InputSystemManager.Inst.SetGlobalInputControl(false);
        if (onValueChanged != null)
            onValueChanged.Invoke(value);
    }

    /// <summary>
    /// Runs change subscribers even for an empty value, and only then resets.
    /// </summary>
    public void OnEndEdit(string value)
    {
        InputSystemManager.Inst.SetGlobalInputControl(true);
        if (onValueChanged != null)
            onValueChanged.Invoke(value);
        if (string.IsNullOrEmpty(value))
        {
            OnReset();
        }
    }

    /// <summary>
    /// Clears the field on focus without running the reset subscribers.
    /// </summary>
    public void OnSelect(string value)
    {
        InputSystemManager.Inst.SetGlobalInputControl(false);
        ResetSearchTextWithoutCallback();
    }

    public void OnDeselect(string value)
    {
        InputSystemManager.Inst.SetGlobalInputControl(true);
        if (onDeselectActions != null)
            onDeselectActions?.Invoke();

        if (string.IsNullOrEmpty(value))
        {
            OnReset();
        }
    }

    /// <summary>
    /// Only assigns the field's text. It raises none of this class's own callbacks.
    /// </summary>
    public void ResetSearchTextWithoutCallback()
    {
        inputField.text = "";
    }

    public void OnReset()
    {
        ResetSearchTextWithoutCallback();
        if (onReset != null)
            onReset.Invoke();
    }
}
