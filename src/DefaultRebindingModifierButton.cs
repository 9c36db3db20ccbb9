/*
 * Lets the player pick a new control for one binding slot, index defaultBindingIndex + 1, that
 * several input actions share. A click disables the actions and starts an interactive rebind on
 * the first action, and the chosen path is written to every action. When the rebind completes, the
 * path is checked against other modifier composites, the label is refreshed and the actions are
 * re-enabled. Overrides can be removed, saved as JSON, or restored from the shared configuration
 * data.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;


public class DefaultRebindingModifierButton : MonoBehaviour
{
    [SerializeField]
    private Transform parent = default;

    [SerializeField]
    private Button button = default;
    [SerializeField]
    private TMP_Text text = default;
    [SerializeField]
    private InputActionReference[] actionReference = default;
    /// <summary>
    /// The slot used is always defaultBindingIndex + 1, never defaultBindingIndex itself; with the
    /// default of 0, binding 1 of each action is read, rebound and reset.
    /// </summary>
    [SerializeField]
    private int defaultBindingIndex = 0;

    private InputAction[] actions;
    private InputActionRebindingExtensions.RebindingOperation rebindOperation;

    private UnityEngine.Events.UnityAction onModifyKey;
    public void Start()
    {
        if(button == null)
        {
            button = GetComponentInChildren<Button>();
        }

        if(text == null)
        {
            text = button.GetComponentInChildren<TMP_Text>();
        }

        // Without references, actions stays null, no click handler is added and the label is not
        // filled.
        if (actionReference == null)
            return;

        actions = new InputAction[actionReference.Length];

        for(int i = 0; i < actionReference.Length; i++)
        {
            actions[i] = actionReference[i].action;
        }

        button.onClick.AddListener(() => RemapButtonClicked());
        ResetButtonMappingTextValue();
    }

    public void SetOnModifyCallback(UnityEngine.Events.UnityAction callback)
    {
        onModifyKey = callback;
    }
    private void RemapButtonClicked()
    {
        rebindOperation?.Dispose();

        button.enabled = false;
        text.text = LocalizationManager.Inst.GetLocalizedValue("option_key_waitingforbutton");
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i].Disable();
        }

        // Mouse position, mouse delta and pointer position are excluded so that moving the pointer
        // does not count as the new control; after a match, the operation waits 0.1 s for a better
        // candidate.
        rebindOperation = actions[0].PerformInteractiveRebinding(defaultBindingIndex + 1)
            .WithControlsExcluding("<Mouse>/position")
            .WithControlsExcluding("<Mouse>/delta")
            .WithControlsExcluding("<Pointer>/position")
            .OnMatchWaitForAnother(0.1f)
            .OnComplete(operation =>
                {
                    
                    // If a duplicate is found, the confirmation panel's cancel button calls
                    // ResetSetting to restore the saved rebinds, and its confirm button only
                    // closes the panel; the rebind is finished right away in both cases, without
                    // waiting for an answer.
                    if (CheckDuplicateBinding(actions[0], defaultBindingIndex+1))
                    { 
                        StartingConfigurationPanel.Inst.OpenConfirmationPanel(null, this.ResetSetting);
                        Debug.Log("Duplicate");
                    }
                    ButtonRebindCompleted();

                }
            )
            .OnCancel(operation => ButtonRebindCancel())
            .OnApplyBinding((x, path) =>
            {
                // The path goes to every action at the same slot, including actions[0], so the
                // whole set stays bound alike.
                for (int i = 0; i < actions.Length; i++)
                    actions[i].ApplyBindingOverride(defaultBindingIndex + 1, path);
            });

        rebindOperation.Start();
    }

    private bool CheckDuplicateBinding(InputAction action, int bindingIndex)
    {
        InputBinding newBinding = action.bindings[bindingIndex];
        foreach (var actionMap in action.actionMap.asset.actionMaps)
        {
            for (int actionIndex = 0; actionIndex < actionMap.actions.Count; actionIndex++)
            {
                InputAction otherAction = actionMap.actions[actionIndex];
                InputBinding e = otherAction.bindings[0];
                if (e.GetNameOfComposite() == "ButtonWithOneModifier" && !actions.Contains(otherAction))
                {
                
                    for (int bindingIndexOfOtherAction = 0;
                         bindingIndexOfOtherAction < otherAction.bindings.Count;
                         ++bindingIndexOfOtherAction)
                    {
                        InputBinding binding = otherAction.bindings[bindingIndexOfOtherAction];
                        if (binding.action == newBinding.action)
                            continue; // Skip ourselves.

                        // Each binding is matched against the path of the binding before it: with
                        // composite, modifier and button at indices 0, 1 and 2, the new path is
                        // compared with the paths at 0 and 1.
                        if (bindingIndexOfOtherAction != 0 &&
                            otherAction.bindings[bindingIndexOfOtherAction-1].effectivePath == newBinding.effectivePath)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    public void ResetButtonMappingTextValue()
    {
        this.text.text = InputControlPath.ToHumanReadableString(actions[0].bindings[defaultBindingIndex+1].effectivePath);
    }

    private void ButtonRebindCompleted()
    {
        rebindOperation.Dispose();
        rebindOperation = null;

        ResetButtonMappingTextValue();

        button.enabled = true;
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i].Enable();
        }
        // Only a completed rebind notifies the callback; ButtonRebindCancel otherwise repeats
        // these steps.
        onModifyKey?.Invoke();
    }

    private void ButtonRebindCancel()
    {
        rebindOperation.Dispose();
        rebindOperation = null;

        ResetButtonMappingTextValue();

        button.enabled = true;
        for (int i = 0;i < actions.Length;i++)
        {
            actions[i].Enable();
        }
    }

    public void ResetToDefault()
    {
        foreach(InputAction action in actions)
        {
            action.Disable();
            action.RemoveBindingOverride(defaultBindingIndex + 1);
            action.Enable();
        }

        ResetButtonMappingTextValue();
    }

    public void SaveBindingToJson()
    {
        // Save rebinds

        foreach(InputAction action in actions)
        {
            string path = action.SaveBindingOverridesAsJson();
            // The JSON holds all of the action's overrides; the key is Rebinds, map name, / and
            // action name, so map Player and action Jump give RebindsPlayer/Jump, the key
            // ResetSetting looks up.
            PlayerPrefs.SetString("Rebinds" + action.actionMap.name +"/"+action.name, path);
            StartingConfigurationPanel.Inst.startingConfigurationData.AddRebinds("Rebinds" + action.actionMap.name + "/" + action.name, path);
        }
    }

    public void ResetSetting()
    {
        foreach(var action in actions)
        {
            action.Disable();

            string path = "Rebinds" + action.actionMap.name + "/" + action.name;
            // Saved data replaces all of the action's overrides; without it, only this slot's
            // override is removed.
            if (StartingConfigurationPanel.Inst.startingConfigurationData.Rebinds.ContainsKey(path))
            {              
                string rebinding = StartingConfigurationPanel.Inst.startingConfigurationData.Rebinds[path];
                action.LoadBindingOverridesFromJson(rebinding);
                
            } else
            {
                action.RemoveBindingOverride(defaultBindingIndex + 1);
            }
            action.Enable();
        }
        ResetButtonMappingTextValue();
    }
}
