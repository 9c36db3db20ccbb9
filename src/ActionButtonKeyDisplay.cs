using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;

/// <summary>
/// A quick and dirty way to display a controls keybinding on some text.
/// </summary>
public class ActionButtonKeyDisplay : MonoBehaviour
{
    [SerializeField]
    private InputActionReference actionReference;

    [SerializeField]
    private int defaultBindingIndex;

    [SerializeField]
    private TMP_Text keyText;

    /// <summary>
    /// The binding index must be within the action's bindings. effectivePath includes any runtime
    /// override, and the device name is left out of the text.
    /// </summary>
    public void RefreshText()
    {
        keyText.text = InputControlPath.ToHumanReadableString(actionReference.action.bindings[defaultBindingIndex].effectivePath,
         InputControlPath.HumanReadableStringOptions.OmitDevice);

    }

}
