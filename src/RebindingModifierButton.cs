/*
 * Rebinds one modifier slot shared by several actions. The binding at defaultBindingIndex + 1 is
 * rebound interactively on the first action, and the chosen path is copied to that index on all of
 * them. InitRebindingKey must run first to resolve the actions and wire the click; it shows the
 * current binding but reads no saved overrides. After a rebind, other ButtonWithOneModifier
 * actions in the map are checked for the same modifier, and a clash opens a confirmation panel.
 * Save, reset and reload act on each listed action, using the same PlayerPrefs key format as
 * RebindingButton.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Events;

public class RebindingModifierButton : MonoBehaviour
{
    [SerializeField]
    private Transform parent;
    [SerializeField]
    private Button button;
    [SerializeField]
    private TMP_Text text;
    /// <summary>
    /// The same binding index is overridden in each of these actions, and element 0 drives the
    /// interactive rebinding.
    /// </summary>
    [SerializeField]
    private InputActionReference[] actionReference;
    /// <summary>
    /// The edited modifier sits one past this index, so 0 targets binding 1.
    /// </summary>
    [SerializeField]
    private int defaultBindingIndex = 0;

    private InputAction[] actions;
    private InputActionRebindingExtensions.RebindingOperation rebindOperation;
    private UnityAction onModifyKey;
    private KeyBindingPanel currentPanel;

    public void InitRebindingKey(KeyBindingPanel panel)
    {
        currentPanel = panel;

        if (button == null)
        {
            button = GetComponentInChildren<Button>();
        }
        if (text == null)
        {
            text = button.GetComponentInChildren<TMP_Text>();
        }

        if (actionReference == null)
            return;

        actions = new InputAction[actionReference.Length];
        for (int i = 0; i < actionReference.Length; i++)
        {
            actions[i] = actionReference[i].action;
        }

        button.onClick.AddListener(() => { RemapButtonClicked(); });
        ResetButtonMappingTextValue();
    }

    public void SetOnModifyCallback(UnityAction callback)
    {
        onModifyKey = callback;
    }

    private void RemapButtonClicked()
    {
        // Properly dispose rebinding operation if it's still active
        rebindOperation?.Dispose();
        button.enabled = false;
        text.text = LocalizationManager.Inst.GetLocalizedValue("option_key_waitingforbutton");

        // All listed actions are disabled during the rebind and re-enabled afterwards, whatever
        // their earlier state.
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i].Disable();
        }

        rebindOperation = actions[0].PerformInteractiveRebinding(defaultBindingIndex + 1)
        .WithControlsExcluding("<Mouse>/position")
        .WithControlsExcluding("<Mouse>/delta")
        .WithControlsExcluding("<Pointer>/position")
        .OnMatchWaitForAnother(0.1f)
        .OnComplete(operation => {

            if (CheckDuplicateBinding(
                actions[0], 
                defaultBindingIndex + 1 
                ))
            {
                // No proceed callback is supplied. The cancel callback is ResetSetting, which
                // reloads the saved overrides for all listed actions.
                PersistencePanel.Inst.OpenConfirmationPanel(
                   LocalizationManager.Inst.GetLocalizedValue("option_key_thismodifierwasusedbyotheraction"),
                   LocalizationManager.Inst.GetLocalizedValue("option_key_doyouproceedbinding"),
                   LocalizationManager.Inst.GetLocalizedValue("button_proceed"),
                   LocalizationManager.Inst.GetLocalizedValue("button_cancel"),
                   null,
                   ResetSetting
                );
            }
            // Runs without waiting for the panel, so the new modifier is applied and shown
            // immediately.
            ButtonRebindCompleted(); 
        })
        .OnCancel(operation => ButtonRebindCancel())
        .OnApplyBinding((x, path) =>
        {
            for (int i = 0; i < actions.Length; ++i)
            {
                actions[i].ApplyBindingOverride(defaultBindingIndex + 1, path);
            }
        })
        ;

        rebindOperation.Start();
    }

    /// <summary>
    /// Only actions outside this button's list whose first binding is a ButtonWithOneModifier
    /// composite are checked. For each index j &gt; 0, the binding at j - 1 is compared with the
    /// new path.
    /// </summary>
    private bool CheckDuplicateBinding(InputAction action, int bindingIndex)
    {
        InputBinding newBinding = action.bindings[bindingIndex];
        InputActionMap actionMap = action.actionMap;
        int i = 0;
        while (i < actionMap.actions.Count)
        {
            InputAction action1 = actionMap.actions[i];
            var binding = action1.bindings[0];
            bool isMoveWithModifier = binding.GetNameOfComposite() == "ButtonWithOneModifier";
            if (isMoveWithModifier && !actions.Contains(action1))
            {
                for (int j = 0; j < action1.bindings.Count; j++)
                {
                    var binding1 = action1.bindings[j];
                    if (binding1.action != newBinding.action && j > 0)
                    {
                        if (action1.bindings[j-1].effectivePath == newBinding.effectivePath)
                        {
                            return true;
                        }
                    }
                }
            }
            i++;
        }

        return false;
    }

    /// <summary>
    /// The shared modifier label is read from actions[0] alone.
    /// </summary>
    public void ResetButtonMappingTextValue()
    {
        text.text = InputControlPath.ToHumanReadableString(actions[0].bindings[defaultBindingIndex + 1].effectivePath, InputControlPath.HumanReadableStringOptions.None);
    }

    private void ButtonRebindCompleted()
    {
        rebindOperation.Dispose();
        rebindOperation = null;

        ResetButtonMappingTextValue();

        button.enabled = true;
        
        for (int i = 0;i < actions.Length; i++)
        {
            actions[i].Enable();
        }
        onModifyKey?.Invoke();
    }

    private void ButtonRebindCancel()
    {
        rebindOperation.Dispose();
        rebindOperation = null;

        ResetButtonMappingTextValue();
 
        button.enabled = true;

        for (int i = 0; i < actions.Length; i++)
        {
            actions[i].Enable();
        }
    }
    /// <summary>
    /// Each action is re-enabled unconditionally after its modifier override is removed.
    /// </summary>
    public void ResetToDefault()
    {
        foreach (var action in actions)
        {
            action.Disable();
            action.RemoveBindingOverride(defaultBindingIndex + 1);
            action.Enable();
        }
        ResetButtonMappingTextValue();
    }

    /// <summary>
    /// Writes one key per action, each holding that action's full set of overrides.
    /// </summary>
    public void SaveBindingToPlayerPrefs()
    {
        foreach (var action in actions)
        {
            string jsonString = action.SaveBindingOverridesAsJson();
            PlayerPrefs.SetString("Rebinds" + action.actionMap.name + "/" + action.name, jsonString);
        }
    }
    /// <summary>
    /// For each action, saved overrides are reloaded if a key exists; otherwise only the modifier
    /// override is dropped.
    /// </summary>
    public void ResetSetting()
    {
        foreach (var action in actions)
        {
            action.Disable();

            string key = "Rebinds" + action.actionMap.name + "/" + action.name;
            if (PlayerPrefs.HasKey(key))
            {
                string rebindJSON = PlayerPrefs.GetString(key);
                action.LoadBindingOverridesFromJson(rebindJSON);
            }
            else
            {
                action.RemoveBindingOverride(defaultBindingIndex + 1);
            }
            action.Enable();
        }
        ResetButtonMappingTextValue();
    }
}
