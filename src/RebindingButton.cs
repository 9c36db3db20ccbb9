/*
 * Drives one settings-menu button that rebinds a single binding of an input action, plus optional
 * child buttons for the part bindings of a composite that follows it. InitRebindingKey must run
 * first: it resolves the action, loads starting-configuration overrides and then PlayerPrefs
 * overrides, and wires the click listeners. A click starts an interactive rebinding. On completion
 * the new path is checked against the other bindings in the same action map, and a clash opens a
 * confirmation panel whose callbacks either clear the clashing bindings or roll back to the saved
 * setting. Overrides are stored as JSON in PlayerPrefs under "Rebinds" + map name + "/" + action
 * name.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.UI;
using UnityEngine.Events;

public class RebindingButton : MonoBehaviour
{ 
    [SerializeField]
    private Transform parent;
    [SerializeField]
    private Button button;
    [SerializeField]
    private TMP_Text text;
    [SerializeField]
    private InputActionReference actionReference;
    [SerializeField]
    private int defaultBindingIndex = 0;
    [SerializeField]
    private RebindingButton[] compositeRebindingButtons;
    [SerializeField]
    private bool isDisplayModifier = false;
    [SerializeField]
    private bool ignoreMouseClick = false;
    [SerializeField]
    private bool isFromMainMenu = false;
    [SerializeField]
    private InputActionReference[] ignoreDuplicate;

    private InputAction action;
    private InputActionRebindingExtensions.RebindingOperation rebindOperation;
    private TMP_Text[] compositeTexts;
    private String compositeType;
    /// <summary>
    /// True when the chosen control does not match the composite's value type, meaning a single
    /// part is bound rather than the whole composite. It decides which index OnApplyBinding
    /// overrides.
    /// </summary>
    private bool isUsingComposite = false;
    private UnityAction onModifyKey;
    private KeyBindingPanel currentPanel;
    private StartingConfigurationData startingConfigurationData;

    public Button Button { get => button; }
    public Transform Parent { get => parent; }

    /// <summary>
    /// Must be called before any other public member, since action, compositeTexts, currentPanel
    /// and startingConfigurationData are set only here.
    /// </summary>
    public void InitRebindingKey(KeyBindingPanel panel, StartingConfigurationData configurationData)
    {
        currentPanel = panel;
        startingConfigurationData = configurationData;
        if (button == null)
        {
            button = GetComponentInChildren<Button>();
        }
        if(text == null)
        {
            text = button.GetComponentInChildren<TMP_Text>();
        }

        if (actionReference == null)
            return;

        action = actionReference.action;

        // Key format shared with ResetSetting, ResetToDefault and SaveBindingToPlayerPrefs; for
        // example, map "Player" and action "Jump" give "RebindsPlayer/Jump".
        string key = "Rebinds" + action.actionMap.name + "/" + action.name;
        // Main-menu buttons skip both sources and keep whatever overrides the action already
        // carries.
        if (!isFromMainMenu)
        {
            if (startingConfigurationData.Rebinds.ContainsKey(key))
            {
                string rebindJSON = startingConfigurationData.Rebinds[key];
                action.LoadBindingOverridesFromJson(rebindJSON);
            }
            // Loaded after the starting configuration, so saved user overrides are applied last.
            if (PlayerPrefs.HasKey(key))
            {
                string rebindJSON = PlayerPrefs.GetString(key);
                action.LoadBindingOverridesFromJson(rebindJSON);
            }
        }

        // The main button passes defaultBindingIndex, which sends RemapButtonClicked into its
        // non-composite branch.
        button.onClick.AddListener(() => { RemapButtonClicked(defaultBindingIndex); });

        if (compositeRebindingButtons != null && compositeRebindingButtons.Length > 0)
        {
            if(compositeTexts == null || compositeTexts.Length != compositeRebindingButtons.Length)
            {
                compositeTexts = new TMP_Text[compositeRebindingButtons.Length];
            }
            // compositeType stays null when no composite buttons are set, and
            // ControlMatchesCompositeType treats null as a match.
            compositeType = action.bindings[defaultBindingIndex + 1].GetNameOfComposite();
            for (int i = 0; i < compositeTexts.Length; ++i)
            {
                // Copied into a local so each lambda captures its own index rather than the shared
                // loop variable. For example, defaultBindingIndex 0 with four buttons gives parts
                // 2, 3, 4 and 5.
                int compositeBindingIndex = defaultBindingIndex + i + 2;
                compositeRebindingButtons[i].Button.onClick.AddListener(() => { RemapButtonClicked(compositeBindingIndex); });
                if(compositeTexts[i] == null)
                {
                    compositeTexts[i] = compositeRebindingButtons[i].GetComponentInChildren<TMP_Text>();
                }
            }
        }

        // Detect if we're using composite output
        if (action.controls.Count > 0)
        {
            // Only the first resolved control is tested. A mismatch, such as a button control
            // under a 2DVector composite, marks the action as bound per part.
            if (!ControlMatchesCompositeType(action.controls[0], compositeType))
            {
                isUsingComposite = true;
            }
        }
    }
    /// <summary>
    /// "2DVector" matches controls producing Vector2. "1DAxis" matches axis controls that are not
    /// buttons; the ButtonControl test is needed because buttons are axis controls too. Any other
    /// name throws ArgumentException, including when called from the rebinding callbacks.
    /// </summary>
    private bool ControlMatchesCompositeType(InputControl control, string compositeType)
    {
        if (compositeType == null)
            return true;
        if (compositeType == "2DVector")
        {
            return typeof(InputControl<Vector2>).IsInstanceOfType(control);
        }
        else if (compositeType == "1DAxis")
        {
            return typeof(UnityEngine.InputSystem.Controls.AxisControl).IsInstanceOfType(control) &&
                !typeof(UnityEngine.InputSystem.Controls.ButtonControl).IsInstanceOfType(control);
        }
        throw new ArgumentException(compositeType + " is not a known composite type", "compositeType");
    }
    /// <summary>
    /// Ranks candidate controls during interactive rebinding, where higher scores are preferred.
    /// Synthetic controls lose one point and controls matching the composite type gain one: a stick
    /// at magnitude 0.8 on a 2DVector scores 1.8, while a synthetic control at full press scores 0.
    /// </summary>
    private unsafe float ScoreFunc(string compositeType, InputControl control, InputEventPtr eventPtr)
    {
        var state = control.GetStatePtrFromStateEvent(eventPtr);
        var magnitude = control.EvaluateMagnitude(state);
        if (control.synthetic)
        {
            return magnitude - 1;
        }
        else if (ControlMatchesCompositeType(control, compositeType))
        {
            return magnitude + 1;
        }
        return magnitude;
    }

    private void RemapButtonClicked(int bindingIndex = 0)
    {
        // Properly dispose rebinding operation if it's still active
        rebindOperation?.Dispose();

        // Composite part buttons pass an index other than defaultBindingIndex. The label slot is
        // bindingIndex minus (defaultBindingIndex + 2), so default 0 with part index 3 updates
        // compositeTexts[1].
        if(bindingIndex != defaultBindingIndex && compositeTexts != null && compositeTexts.Length > 0)
        {
            compositeTexts[bindingIndex - (defaultBindingIndex + 2)].text = LocalizationManager.Inst.GetLocalizedValue("option_key_waitingforbutton");
            
            // Captured so the action is re-enabled afterwards only if it was enabled before the
            // rebinding.
            bool isEnable = action.enabled;
            action.Disable();
            // No binding index is given here, so the binding that receives the path is chosen in
            // OnApplyBinding below.
            rebindOperation = action.PerformInteractiveRebinding()
            .WithControlsExcluding("<Mouse>/position")
            .WithControlsExcluding("<Mouse>/delta")
            .WithControlsExcluding("<Pointer>/position")
            .OnCancel(operation => ButtonRebindCancel(isEnable))
            .OnMatchWaitForAnother(0.1f)
            .OnComplete(operation => {

                if (CheckDuplicateBinding(action, bindingIndex != defaultBindingIndex ? bindingIndex : defaultBindingIndex + 2, isUsingComposite))
                {
                    // The first callback clears the clashing bindings through SetEmptyKeyBind. The
                    // second, ResetSetting, rolls back to the PlayerPrefs or default overrides.
                    PersistencePanel.Inst.OpenConfirmationPanel(
                        LocalizationManager.Inst.GetLocalizedValue("option_key_thiskeywasusedbyotheraction"),
                        LocalizationManager.Inst.GetLocalizedValue("option_key_doyouproceedbinding"),
                        LocalizationManager.Inst.GetLocalizedValue("button_proceed"),
                        LocalizationManager.Inst.GetLocalizedValue("button_cancel"),
                        () => {
                            SetEmptyKeyBind(action, bindingIndex != defaultBindingIndex ? bindingIndex : defaultBindingIndex + 2, isUsingComposite);
                        },
                        ResetSetting
                    );
                }

                // Runs right after the panel opens, without waiting for a choice. The new path is
                // already applied and the label refreshed, and the panel's callbacks change the
                // overrides afterwards.
                ButtonRebindCompleted(isEnable); 
            })
            .OnComputeScore(new Func<InputControl, InputEventPtr, float>((x, y) => ScoreFunc(compositeType, x, y)))
            .OnGeneratePath(new Func<InputControl, string>((x)=> 
            {
                // Only records whether the chosen control fits the composite's value type.
                // Returning null leaves path generation to the rebinding operation.
                if (!ControlMatchesCompositeType(x, compositeType))
                {
                    isUsingComposite = true;
                }
                else
                {
                    isUsingComposite = false;
                }

                return null;
            }))
            ;
            // Replaces the default apply step. A part-level match overrides the part at
            // bindingIndex, while a whole-composite match overrides defaultBindingIndex.
            rebindOperation.OnApplyBinding((x, path) =>
            {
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
            bool isEnable = action.enabled;
            // Disabled while waiting and re-enabled by the complete or cancel handler.
            button.enabled = false;
            action.Disable();
            text.text = LocalizationManager.Inst.GetLocalizedValue("option_key_waitingforbutton");

            // Targets defaultBindingIndex directly, so the operation applies the path there
            // itself.
            rebindOperation = action.PerformInteractiveRebinding(defaultBindingIndex)
                .WithControlsExcluding("<Mouse>/position")
                .WithControlsExcluding("<Mouse>/delta")
                .WithControlsExcluding("<Pointer>/position")
                .OnMatchWaitForAnother(0.1f)
                .OnComplete(operation => {
                    if (CheckDuplicateBinding(action, bindingIndex, isUsingComposite))
                    {
                        PersistencePanel.Inst.OpenConfirmationPanel(
                            LocalizationManager.Inst.GetLocalizedValue("option_key_thiskeywasusedbyotheraction"),
                            LocalizationManager.Inst.GetLocalizedValue("option_key_doyouproceedbinding"),
                            LocalizationManager.Inst.GetLocalizedValue("button_proceed"),
                            LocalizationManager.Inst.GetLocalizedValue("button_cancel"),
                            ()=> {
                                SetEmptyKeyBind(action, bindingIndex, isUsingComposite);
                            },
                            ResetSetting
                        );
                    }

                    // As in the composite branch, this runs before the panel's choice is made.
                    ButtonRebindCompleted(isEnable); 
                })
                .OnCancel(operation => ButtonRebindCancel(isEnable));
        }

        // The exclusions must be added before Start below, so they come after both branches.
        if (ignoreMouseClick) {
            rebindOperation.WithControlsExcluding("<Mouse>/leftButton").WithControlsExcluding("<Pointer>/press");
        }

        rebindOperation.Start();
    }

    /// <summary>
    /// Rebuilds the labels from effectivePath, so overrides show as they now stand. It is called
    /// after rebinds, cancels and resets.
    /// </summary>
    public void ResetButtonMappingTextValue()
    {
        if (actionReference == null)
            return;

        if (defaultBindingIndex < action.bindings.Count)
        {
            if (isDisplayModifier && defaultBindingIndex > 0)
            {
                bool isModifierText = false;
                // Index 2 or 5 is read as the key of a one-modifier composite starting two
                // bindings earlier, and 3 or 6 as the key of a two-modifier composite three
                // earlier. For example, index 5 with a composite at 3 shows binding 4 + binding 5.
                // Only the last part keeps its device name.
                if (defaultBindingIndex == 2 || defaultBindingIndex == 5)
                {
                    if (action.bindings[defaultBindingIndex - 2].isComposite)
                    {
                        string modifier1 = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex - 1].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
                        string modifier2 = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
                        text.text = modifier1 + " + " + modifier2;
                        isModifierText = true;
                    }
                }
                // Checked only when the one-modifier layout did not apply.
                if (!isModifierText && (defaultBindingIndex == 3 || defaultBindingIndex == 6))
                {
                    if (action.bindings[defaultBindingIndex - 3].isComposite)
                    {
                        string modifier1 = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex - 2].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
                        string modifier2 = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex - 1].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
                        string modifier3 = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
                        text.text = modifier1 + " + " + modifier2 + " + " + modifier3;
                        isModifierText = true;
                    }
                }
                if (!isModifierText)
                {
                    text.text = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
                }
            }
            else
            {
                text.text = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex].effectivePath, InputControlPath.HumanReadableStringOptions.None);
            }
            
        }
        // Each part label reads binding defaultBindingIndex + i + 2, matching the indices wired in
        // InitRebindingKey.
        if (compositeTexts != null)
        {
            for (int i = 0; i < compositeTexts.Length; ++i)
            {
                compositeTexts[i].text = InputControlPath.ToHumanReadableString(action.bindings[defaultBindingIndex + i + 2].effectivePath, InputControlPath.HumanReadableStringOptions.None);
            }
        }
    }

    /// <summary>
    /// Shared end of a successful rebind. It frees the operation, refreshes the labels, restores
    /// the action only if it was enabled before, then notifies the onModifyKey listener.
    /// </summary>
    private void ButtonRebindCompleted(bool isEnable)
    {
        rebindOperation.Dispose();
        rebindOperation = null;

        ResetButtonMappingTextValue();

        button.enabled = true;

        if (isEnable)
        {
            action.Enable();
        }
        onModifyKey?.Invoke();
    }

    /// <summary>
    /// Same as ButtonRebindCompleted but without notifying onModifyKey.
    /// </summary>
    private void ButtonRebindCancel(bool isEnable)
    {
        rebindOperation.Dispose();
        rebindOperation = null;

        ResetButtonMappingTextValue();

        button.enabled = true;

        if (isEnable)
        {
            action.Enable();
        }
    }

    /// <summary>
    /// Returns true when the path at bindingIndex already appears elsewhere in the action map. The
    /// binding itself is excluded by comparing the action name held in binding.action together with
    /// the index. Every action in the map needs at least one binding, since bindings[0] is read.
    /// </summary>
    private bool CheckDuplicateBinding(InputAction action, int bindingIndex, bool allCompositeParts = false)
    {
        InputBinding newBinding = action.bindings[bindingIndex];
        bool isMoveWithModifier = false;
        // This button counts as a modifier combo only when it edits index 2 or 5 and the binding
        // two earlier is a ButtonWithOneModifier composite.
        if (defaultBindingIndex == 2 || defaultBindingIndex == 5)
        {
            InputBinding newBinding1 =  action.bindings[defaultBindingIndex - 2];
            isMoveWithModifier = newBinding1.GetNameOfComposite() == "ButtonWithOneModifier";
        }
        InputActionMap actionMap = action.actionMap;
        int i = 0;
        while (i < actionMap.actions.Count)
        {
            InputAction action1 = actionMap.actions[i];
            if (ignoreDuplicate != null)
            {
                bool isFound = false;
                foreach (InputActionReference reference in ignoreDuplicate)
                {
                    if(reference.action == action1)
                    {
                        isFound = true;
                        break;
                    }
                }
                if(isFound)
                {
                    i++;
                    continue;
                }
            }
                
            var binding = action1.bindings[0];
            // Whether a target action is a modifier combo is judged from its first binding only.
            bool isMoveWithModifierTarget = binding.GetNameOfComposite() == "ButtonWithOneModifier";
            for (int j = 0; j < action1.bindings.Count; j++)
            {
                var binding1 = action1.bindings[j];
                if ((binding1.action != newBinding.action || bindingIndex != j) && 
                    binding1.effectivePath == newBinding.effectivePath)
                {
                    // If either side is a modifier combo, a shared key is a clash only when both
                    // are and the preceding modifier paths match too. So modifier+A against plain
                    // A is allowed, while modifier+A against the same modifier+A is not.
                    if(isMoveWithModifier | isMoveWithModifierTarget)
                    {
                        if((isMoveWithModifier & isMoveWithModifierTarget) && j > 0)
                        {
                            if (action1.bindings[j - 1].effectivePath == 
                                action.bindings[defaultBindingIndex - 1].effectivePath)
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
            i++;
        }

        // Also catches an earlier binding of this same action with the same path, scanning indices
        // 1 up to bindingIndex - 1.
        if (allCompositeParts)
        {
            for (int i1 = 1; i1 < bindingIndex; i1++)
            {
                if (action.bindings[i1].effectivePath == newBinding.effectivePath)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Passed as the second callback of the duplicate panel. It restores the last saved overrides,
    /// or falls back to ResetToDefault when nothing was saved.
    /// </summary>
    public void ResetSetting()
    {
        if (actionReference == null)
            return;

        string key = "Rebinds" + action.actionMap.name + "/" + action.name;
        if (PlayerPrefs.HasKey(key))
        {
            string rebindJSON = PlayerPrefs.GetString(key);
            action.LoadBindingOverridesFromJson(rebindJSON);
            ResetButtonMappingTextValue();
        }
        else
        {
            ResetToDefault();
        }
    }

    /// <summary>
    /// Mirrors CheckDuplicateBinding, but clears the first clashing binding of each action instead
    /// of reporting it. For modifier combos it clears the modifier at j-1 rather than the key.
    /// Actions in ignoreDuplicate are skipped, as in CheckDuplicateBinding.
    /// </summary>
    private void SetEmptyKeyBind(InputAction action, int bindingIndex, bool allCompositeParts = false)
    {
        InputBinding newBinding = action.bindings[bindingIndex];
        bool isMoveWithModifier = false;
        if(defaultBindingIndex == 2 || defaultBindingIndex == 5) 
        {
            InputBinding newBinding1 = action.bindings[defaultBindingIndex - 2];
            isMoveWithModifier = newBinding1.GetNameOfComposite() == "ButtonWithOneModifier";
        }
        InputActionMap actionMap = action.actionMap;
        int i = 0;
        while (i < actionMap.actions.Count)
        {
            InputAction action1 = actionMap.actions[i];
            if (ignoreDuplicate != null && ignoreDuplicate.Any(reference => reference.action == action1))
            {
                i++;
                continue;
            }
            var binding = action1.bindings[0];
            bool isMoveWithModifierTarget = binding.GetNameOfComposite() == "ButtonWithOneModifier";
            for (int j = 0; j < action1.bindings.Count; j++)
            {
                var binding1 = action1.bindings[j];
                if ((binding1.action != newBinding.action || bindingIndex != j) &&
                    binding1.effectivePath == newBinding.effectivePath)
                {
                    if (isMoveWithModifier | isMoveWithModifierTarget)
                    {
                        if ((isMoveWithModifier & isMoveWithModifierTarget) && j > 0)
                        {
                            if (action1.bindings[j - 1].effectivePath ==
                                action.bindings[defaultBindingIndex - 1].effectivePath)
                            {
                                SetEmptyAction(action1, j - 1);
                                break;
                            }
                        }
                    }
                    else
                    {
                        SetEmptyAction(action1, j);
                        break;
                    }
                }
            }
            i++;
        }

        // Clears at most one earlier binding of this action that has the same path.
        if (allCompositeParts)
        {
            for (int i1 = 1; i1 < bindingIndex; i1++)
            {
                if (action.bindings[i1].effectivePath == newBinding.effectivePath)
                {
                    SetEmptyAction(action, i1);
                    break;
                }
            }
        }

        // currentPanel must have been set by InitRebindingKey. The whole panel is refreshed
        // because other actions' bindings may have been cleared.
        currentPanel.RefreshKeyText();
    }


    /// <summary>
    /// Default here means the asset bindings plus any starting-configuration overrides, which are
    /// reapplied after the removal.
    /// </summary>
    public void ResetToDefault()
    {
        if (actionReference == null)
            return;

        bool isEnable = action.enabled;
        action.Disable();
        // For composites the part bindings and the binding at defaultBindingIndex are reset.
        if (compositeRebindingButtons != null && compositeRebindingButtons.Length > 0)
        {
            action.RemoveBindingOverride(defaultBindingIndex);
            // compositeTexts must already have been sized by InitRebindingKey, which gives it one
            // entry per composite button.
            for (int i = 0; i < compositeTexts.Length; ++i)
            {
                int index = defaultBindingIndex + i + 2;
                action.RemoveBindingOverride(index);
            }
        }
        else
        {
            action.RemoveBindingOverride(defaultBindingIndex);
        }
        string key = "Rebinds" + action.actionMap.name + "/" + action.name;
        if (startingConfigurationData.Rebinds.ContainsKey(key))
        {
            string rebindJSON = startingConfigurationData.Rebinds[key];
            action.LoadBindingOverridesFromJson(rebindJSON);
        }
        ResetButtonMappingTextValue();
        if (isEnable)
            action.Enable();

        // Deleting the saved key makes a later ResetSetting land on these defaults too, and makes
        // the next InitRebindingKey find no PlayerPrefs entry.
        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
    }

    /// <summary>
    /// Stores every override of the action, not only this button's binding, under the shared key.
    /// </summary>
    public void SaveBindingToPlayerPrefs()
    {
        if (actionReference == null)
            return;

        string jsonString = action.SaveBindingOverridesAsJson();
        PlayerPrefs.SetString("Rebinds" + action.actionMap.name + "/" + action.name, jsonString);
    }

    public void SetOnModifyCallback(UnityAction callback)
    {
        onModifyKey = callback;
    }


    /// <summary>
    /// An empty override path clears the binding, and the action's previous enabled state is
    /// restored afterwards.
    /// </summary>
    private void SetEmptyAction(InputAction action, int bindingIndex)
    {    
        bool isEnable = action.enabled;
        action.Disable();
        action.ApplyBindingOverride(bindingIndex, "");

        if (isEnable)
        {
            action.Enable();
        }
    }
}
