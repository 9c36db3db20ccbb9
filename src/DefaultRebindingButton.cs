/*
 * Lets the player rebind one input action binding by clicking a button and pressing a new control,
 * keeping the label in sync with the binding's effective path. Start loads saved overrides from
 * StartingConfigurationPanel.Inst's Rebinds and wires click listeners for the main binding and any
 * composite part buttons. RemapButtonClicked runs an interactive rebinding, scores candidates by
 * composite type and checks the result against the asset's other actions. On a clash, it opens a
 * confirmation panel whose callback reverts via ResetSetting. SaveBindingToJson, ResetSetting and
 * ResetToDefault move overrides between the action and the shared configuration.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using TMPro;
using System;
using UnityEngine.InputSystem.Utilities;
using PlayerData.Inventory;
using System.Linq;

public class DefaultRebindingButton : MonoBehaviour
{

    [SerializeField] private Transform parent;
    [SerializeField] private Button button;
    [SerializeField] private TMP_Text text;


    [SerializeField] private InputActionReference actionReference;
    /// <summary>
    /// Index into action.bindings edited by the main button. Part buttons use the indices after it:
    /// the composite header is assumed at defaultBindingIndex + 1 and part i at defaultBindingIndex
    /// + 2 + i.
    /// </summary>
    [SerializeField] private int defaultBindingIndex = 0;
    /// <summary>
    /// Child buttons for the parts of a composite; their order must match the part bindings that
    /// follow the header.
    /// </summary>
    [SerializeField] DefaultRebindingButton[] compositeRebindingButtons;

    /// <summary>
    /// When set, labels for indices 2 or 5 and 3 or 6 join the preceding composite parts with " +
    /// ".
    /// </summary>
    [SerializeField] private bool isDisplayModifier = false;
    [SerializeField] private bool ignoreMouseClick;
    /// <summary>
    /// Actions skipped entirely by CheckDuplicateBinding.
    /// </summary>
    [SerializeField] InputAction[] ignoreDuplicate;


    InputAction action;
    /// <summary>
    /// The running interactive rebinding, or null. It is disposed before a new one starts and after
    /// one ends.
    /// </summary>
    InputActionRebindingExtensions.RebindingOperation rebindOperation;
    private TMP_Text[] compositeTexts;
    /// <summary>
    /// Composite name read from the binding after defaultBindingIndex; it stays null when no part
    /// buttons are set.
    /// </summary>
    private string compositeType;
    /// <summary>
    /// True when the chosen control does not match compositeType. In the part path it decides
    /// whether the override goes to a part binding or to defaultBindingIndex.
    /// </summary>
    bool isUsingComposite;
    /// <summary>
    /// A single callback fired after a completed rebind, set by SetOnModifyCallback.
    /// </summary>
    UnityAction onModifyKey;

    public Button Button { get { return button; } }
    public Transform Parent { get { return parent; } }

    string keyName;
    string rebinds;


    public void Start()
    {
        if (button == null)
        {
            button = GetComponentInChildren<Button>();
        }

        if (text == null)
        {
            text = button.GetComponentInChildren<TMP_Text>();
        }
        // Without an action reference, action stays null; the public methods below guard on
        // actionReference for the same reason.
        if (actionReference == null)     // Exit if not set up
        {
            return;
        }

        action = actionReference.action;
        // Example: action Fire in map Ship gives the key RebindsShip/Fire. ResetSetting,
        // ResetToDefault and SaveBindingToJson build the same string, so all four must stay in
        // step.
        keyName = "Rebinds" + action.actionMap.name + "/" + action.name;

        if (StartingConfigurationPanel.Inst.startingConfigurationData.Rebinds.ContainsKey(keyName))
        {
            rebinds = StartingConfigurationPanel.Inst.startingConfigurationData.Rebinds[keyName];
            // Overrides are loaded before labels are built, so the button first shows the saved
            // binding.
            action.LoadBindingOverridesFromJson(rebinds);
        }

        button.onClick.AddListener(() => RemapButtonClicked(defaultBindingIndex));
        if (compositeRebindingButtons != null && compositeRebindingButtons.Length > 0)
        {
            if (compositeTexts == null || compositeTexts.Length != compositeRebindingButtons.Length)
            {
                compositeTexts = new TMP_Text[compositeRebindingButtons.Length];
            }

            // ControlMatchesCompositeType later throws for composite names other than 2DVector and
            // 1DAxis, so part buttons only work over those composites.
            compositeType = action.bindings[defaultBindingIndex + 1].GetNameOfComposite();
            for (int i = 0; i < compositeTexts.Length; i++)
            {
                // Copied into a local on each pass so each listener captures its own index;
                // capturing i would give every lambda the loop's final value. With
                // defaultBindingIndex 0, part buttons map to bindings 2, 3, 4 and so on.
                int compositeBindingIndex = defaultBindingIndex + i + 2;
                compositeRebindingButtons[i].Button.onClick.AddListener(() => RemapButtonClicked(compositeBindingIndex));
                if (compositeTexts[i] == null) 
                {
                    compositeTexts[i] = compositeRebindingButtons[i].GetComponentInChildren<TMP_Text>();
                }
            }
        }

        // isUsingComposite starts true when the first resolved control does not match
        // compositeType. With no controls or a null compositeType it stays false.
        if (action.controls.Count > 0)
        {
            if (!ControlMatchesCompositeType(action.controls[0], compositeType))
            {
                isUsingComposite = true;
            }
        }

        ResetButtonMappingTextValue();
    }

    /// <summary>
    /// A null compositeType matches anything. 2DVector needs a control producing Vector2. 1DAxis
    /// needs an axis that is not a button, since the Input System also models buttons as axes. Any
    /// other name throws ArgumentException.
    /// </summary>
    private bool ControlMatchesCompositeType(InputControl control, string compositeType)
    {
        if (compositeType == null) 
        {
            return true;
        }
        if (compositeType == "2DVector")
        {
            return typeof(InputControl<Vector2>).IsInstanceOfType(control);
        }
        if (compositeType == "1DAxis")
        {
            return typeof(UnityEngine.InputSystem.Controls.AxisControl).IsInstanceOfType(control) && !typeof(UnityEngine.InputSystem.Controls.ButtonControl).IsInstanceOfType(control);
        }
        throw new ArgumentException(compositeType + " is not a known composite type", nameof(compositeType));
    }

    /// <summary>
    /// With compositeType 2DVector, a synthetic control at magnitude 1 scores 0, a key at 1 scores
    /// 1 and a stick at 0.8 scores 1.8. With compositeType null, every non-synthetic control gets
    /// the +1. unsafe is needed for the raw state pointer taken from the event.
    /// </summary>
    private unsafe float ScoreFunc(string compositeType, InputControl control, UnityEngine.InputSystem.LowLevel.InputEventPtr eventPtr)
    {
        void* statePtr = control.GetStatePtrFromStateEvent(eventPtr);
        float magnitude = control.EvaluateMagnitude(statePtr);

        if (control.synthetic) 
        {
            // Punish heavily synthetic controls (e.g. <Keyboard>/anyKey)
            return magnitude - 1;
        }

        if (ControlMatchesCompositeType(control, compositeType))
        {
            // Reward control path that matches given composite type.
            return magnitude + 1;
        }

        // No special treatment; give it magnitude as score.
        return magnitude;
    }

    private void RemapButtonClicked(int bindingIndex = 0)
    {
        // Disposes any operation still running from an earlier click, so only one rebind is active
        // at a time.
        rebindOperation?.Dispose();

        // A click from a part button comes here because its index differs from
        // defaultBindingIndex.
        if (bindingIndex != defaultBindingIndex && compositeTexts != null && compositeTexts.Length > 0)
        {
            // The part label index is bindingIndex - (defaultBindingIndex + 2); for example,
            // defaultBindingIndex 0 and bindingIndex 3 update compositeTexts[1].
            compositeTexts[bindingIndex - (defaultBindingIndex + 2)].text = LocalizationManager.Inst.GetLocalizedValue("option_key_waitingforbutton"); 
            // The Input System does not allow interactive rebinding of an enabled action;
            // completion and cancel re-enable it.
            action.Disable();

            // No binding index is given, so where the binding lands is decided in OnApplyBinding.
            // Pointer position and delta are excluded because they change with any movement.
            rebindOperation = action.PerformInteractiveRebinding().
                WithControlsExcluding("<Mouse>/position").
                WithControlsExcluding("<Mouse>/delta").
                WithControlsExcluding("<Pointer>/position").
                        OnCancel(operation => ButtonRebindCancel()).
                        OnMatchWaitForAnother(0.1f).
                        OnComplete(operation =>
                        {
                            // The clash check uses the part index, or defaultBindingIndex + 2 when
                            // the main button led here. It passes isUsingComposite so earlier
                            // parts of the same action are also compared.
                            if (CheckDuplicateBinding(action, bindingIndex != defaultBindingIndex ? bindingIndex : defaultBindingIndex + 2, isUsingComposite))
                            {
                                PersistencePanel.Inst.OpenConfirmationPanel(LocalizationManager.Inst.GetLocalizedValue("option_key_thiskeywasusedbyotheraction"),LocalizationManager.Inst.GetLocalizedValue("option_key_doyouproceedbinding"), LocalizationManager.Inst.GetLocalizedValue("button_proceed"),LocalizationManager.Inst.GetLocalizedValue("button_cancel"), null, () => ResetSetting());
                            }
                            // Runs right after the panel opens, so the new binding is already
                            // applied while it shows; the panel's ResetSetting callback is what
                            // reloads the saved overrides.
                            ButtonRebindCompleted();
                        }).
                        OnComputeScore((InputControl x, UnityEngine.InputSystem.LowLevel.InputEventPtr y) => ScoreFunc(compositeType, x, y)).
                        OnGeneratePath((InputControl x) =>
                        {
                            // Only records whether the chosen control fits compositeType;
                            // returning null leaves path generation to the Input System's default.
                            if (!ControlMatchesCompositeType(x, compositeType))
                            {
                                isUsingComposite = true;
                            }
                            else
                            {
                                isUsingComposite = false;
                            }
                            return null;
                        }).
                        OnApplyBinding((operation, path) =>
                        {
                            // Example with compositeType 2DVector: a keyboard key does not fit, so
                            // it overrides a part binding. A stick fits and overrides
                            // defaultBindingIndex itself.
                            if (isUsingComposite)
                            {
                                action.ApplyBindingOverride(bindingIndex != defaultBindingIndex ? bindingIndex : defaultBindingIndex + 2, path);
                            }
                            else 
                            {
                                action.ApplyBindingOverride(defaultBindingIndex, path);
                            }
                        });

        }
        else
        {
            // Main-button path: the button is disabled so it cannot restart the rebind while
            // waiting, and the operation targets defaultBindingIndex directly.
            button.enabled = false;
            action.Disable();
            text.text = LocalizationManager.Inst.GetLocalizedValue("option_key_waitingforbutton");

            rebindOperation = action.PerformInteractiveRebinding(defaultBindingIndex).
                        WithControlsExcluding("<Mouse>/position").
                        WithControlsExcluding("<Mouse>/delta").
                        WithControlsExcluding("<Pointer>/position").
                        OnMatchWaitForAnother(0.1f).
                        OnComplete(operation =>
                        {
                            if (CheckDuplicateBinding(action, bindingIndex, isUsingComposite))
                            {
                                // Same clash handling as the part path, but through
                                // StartingConfigurationPanel's confirmation panel, with
                                // ResetSetting as its second callback.
                                StartingConfigurationPanel.Inst.OpenConfirmationPanel(null, () => ResetSetting());
                                Debug.Log("Duplicate");
                            }

                            ButtonRebindCompleted();
                        }).
                        OnCancel(operation => ButtonRebindCancel());
        }

        // Exclusions are added before Start, so the left mouse button or a pointer press is not
        // captured as the new binding.
        if (ignoreMouseClick)
        {
            rebindOperation.
                WithControlsExcluding("<Mouse>/leftButton").
                WithControlsExcluding("<Pointer>/press");
        }
        rebindOperation.Start();
    }

    /// <summary>
    /// Reset text value on the button according to current mapping.
    /// </summary>
    public void ResetButtonMappingTextValue()
    {
        if (actionReference == null)    // Exit if not set up
        {
            return;
        }
        // action is only set in Start, so this must not run before Start; if defaultBindingIndex
        // is past the last binding, the main label is left unchanged.
        if (defaultBindingIndex < action.bindings.Count)
        {
            if (isDisplayModifier && defaultBindingIndex > 0)    // if modifier = true
            {
                if (defaultBindingIndex == 2 || defaultBindingIndex == 5)    // ใช้ 2 ปุ่ม = True
                {
                    // Index 2 or 5 with a composite header two places back is read as modifier +
                    // key. For example, header at 0, modifier at 1 and key at 2 give a label such
                    // as "Shift + F", with the modifier shown without its device.
                    if (action.bindings[defaultBindingIndex - 2].isComposite)
                    {
                        string firstPart = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex - 1].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
                        string secondPart = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
                        text.text = firstPart + " + " + secondPart;
                    }
                    else
                    {
                        text.text = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
                    }
                }
                else if (defaultBindingIndex == 3 || defaultBindingIndex == 6)   // ใช้ 3 ปุ่ม = True
                {
                    // Index 3 or 6 with a header three places back joins two modifiers and the key
                    // in the same way.
                    if (action.bindings[defaultBindingIndex - 3].isComposite)
                    {
                        string firstPart = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex - 2].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
                        string secondPart = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex - 1].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
                        string thirdPart = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
                        text.text = firstPart + " + " + secondPart + " + " + thirdPart;
                    }
                    else
                    {
                        text.text = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
                    }
                }
                else 
                {
                    text.text = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
                }
            }
            else 
            {
                text.text = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
            }
        }
        // Part labels come from bindings defaultBindingIndex + 2 + i, matching the listeners wired
        // in Start.
        if (compositeTexts != null)
        {
            for (int i = 0; i < compositeTexts.Length; i++)
            {
                compositeTexts[i].text = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex + i + 2].effectivePath, InputControlPath.HumanReadableStringOptions.None);
            }
        }
    }

    /// <summary>
    /// Completion and cancel share the same cleanup, but only completion fires onModifyKey, so a
    /// cancelled rebind does not signal a change.
    /// </summary>
    private void ButtonRebindCompleted()
    {
        rebindOperation.Dispose();
        rebindOperation = null;
        ResetButtonMappingTextValue();
        button.enabled = true;
        action.Enable();

        onModifyKey?.Invoke();
    }


    /// <summary>
    /// Cancel button rebinding operation, e.g. if user presses button during process of awaiting input.
    /// </summary>
    private void ButtonRebindCancel()
    {

        rebindOperation.Dispose();
        rebindOperation = null;

        ResetButtonMappingTextValue();
        button.enabled = true;
        action.Enable();
    }
    /// <summary>
    /// Returns true when the binding at bindingIndex has the same effective path as a binding of
    /// another action anywhere in the asset, skipping actions listed in ignoreDuplicate.
    /// </summary>
    private bool CheckDuplicateBinding(InputAction action, int bindingIndex, bool allCompositeParts = false)
    {
        InputBinding newBinding = action.bindings[bindingIndex];
        bool oneModifier;
        // oneModifier is true only when this button edits the key of a ButtonWithOneModifier
        // composite whose header sits two bindings earlier.
        if (defaultBindingIndex == 2 || defaultBindingIndex == 5)
        {
            oneModifier = action.bindings[defaultBindingIndex - 2].GetNameOfComposite() == "ButtonWithOneModifier";
        }
        else 
        { 
            oneModifier = false; 
        }
        foreach (InputActionMap actionMap in action.actionMap.asset.actionMaps)
        {
            for (int i = 0; i < actionMap.actions.Count; i++)
            {
                InputAction testAction = actionMap.actions[i];
                if (ignoreDuplicate == null || !ignoreDuplicate.Contains(testAction))  // ignore action button like IDA,WSD,IJK
                {
                    // Reads bindings[0], so every action checked must have at least one binding.
                    bool testActionOneModifier = testAction.bindings[0].GetNameOfComposite() == "ButtonWithOneModifier";
                    for (int j = 0; j < testAction.bindings.Count; j++)
                    {
                        InputBinding testBinding = testAction.bindings[j];
                        if (testBinding.action == newBinding.action)
                        {
                            // same action or another button in same action allow duplicate.
                            continue;
                        }
                        if (testBinding.effectivePath == newBinding.effectivePath)     // if the key is duplicate with another action
                        {
                            // When either side is a one-modifier composite, a shared key only
                            // clashes if both are and the binding before the match equals this
                            // action's modifier. Shift+F against Shift+F clashes; Shift+F against
                            // Ctrl+F or plain F does not.
                            if (oneModifier || testActionOneModifier)
                            {
                                if (oneModifier && testActionOneModifier && j != 0)
                                {
                                    string nextBind = testAction.bindings[j - 1].effectivePath;
                                    string bindString = action.bindings[defaultBindingIndex - 1].effectivePath;
                                    if (nextBind == bindString)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                return true;
                            }
                          
                        }
                    }
                }
            }
        }
        // Within the same action, bindings 1 up to bindingIndex - 1 are also compared. For
        // example, bindingIndex 4 checks 1, 2 and 3, so a part cannot reuse an earlier part's key.
        if (allCompositeParts)
        {
            for (int i = 1; i < bindingIndex; i++)
            {
                if (action.bindings[i].effectivePath == newBinding.effectivePath)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Reloads the overrides saved under the action's key and refreshes labels; with nothing saved,
    /// it falls back to ResetToDefault.
    /// </summary>
    public void ResetSetting()
    {
        if (actionReference == null)
        {
            return;
        }

        string keyName = "Rebinds" + action.actionMap.name + "/" + action.name;

        if (StartingConfigurationPanel.Inst.startingConfigurationData.Rebinds.ContainsKey(keyName))
        {
            string rebinds = StartingConfigurationPanel.Inst.startingConfigurationData.Rebinds[keyName];
            actionReference.action.LoadBindingOverridesFromJson(rebinds);
            ResetButtonMappingTextValue();
        }
        else
        {
            ResetToDefault();
        }
    }

    /// <summary>
    /// Removes overrides from every part binding and the main binding, then deletes the saved entry
    /// so a later ResetSetting also lands on the asset's defaults. compositeTexts is sized in
    /// Start, so this must run after Start when part buttons exist.
    /// </summary>
    public void ResetToDefault()
    {
        if (actionReference == null)
        {
            return;
        }

        action.Disable();
        if (compositeRebindingButtons != null && compositeRebindingButtons.Length > 0)
        {
            for (int i = 0; i < compositeTexts.Length; i++)
            {
                int compositeBindingIndex = defaultBindingIndex + i + 2;
                action.RemoveBindingOverride(compositeBindingIndex);
            }
            action.RemoveBindingOverride(defaultBindingIndex);
        }
        else
        {
            action.RemoveBindingOverride(defaultBindingIndex);
        }
        ResetButtonMappingTextValue();
        action.Enable();

        string keyName = "Rebinds" + action.actionMap.name + "/" + action.name;
        if (StartingConfigurationPanel.Inst.startingConfigurationData.Rebinds.ContainsKey(keyName))
        {
            StartingConfigurationPanel.Inst.startingConfigurationData.Rebinds.Remove(keyName);
        }
    }
    public void SaveBindingToJson()
    {
        if (actionReference == null)
        {
            return;
        }

        // Serialises the action's current overrides. AddRebinds stores them in memory, replacing
        // any earlier entry for the key.
        string rebinds = action.SaveBindingOverridesAsJson();

        // Save this rebinding
        StartingConfigurationPanel.Inst.startingConfigurationData.AddRebinds("Rebinds" + action.actionMap.name + "/" + action.name, rebinds);

    }
    /// <summary>
    /// Replaces rather than adds, so only the most recent callback is kept.
    /// </summary>
    public void SetOnModifyCallback(UnityAction callback)
    {
        onModifyKey = callback;
    }
}
