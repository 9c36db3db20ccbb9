/*
 * Settings panel for key bindings, split into pages that each have a UI transition and a scroll
 * view, browsed with next/previous arrows or jumped to by index. Awake collects every rebinding
 * and modifier button under the panel, and Start initialises them and routes their edits to
 * EnableApplyButton, so an interactable apply button marks unsaved changes. Reset, default and
 * save calls are passed to each button. The last page is treated as the debug page and is
 * reachable and labelled only while QuickCheat is on. Closing with unsaved changes asks for
 * confirmation unless the close is forced.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class KeyBindingPanel : AbstractSettingPanel
{
    public enum KeyBindingTab {
        General,
        Ship,
        Weapons,
        Officers,
        Camera,
        MenuNavigation,
        ItemsActivation,
        Debug
    }

    [Header("UITransition")]
    [SerializeField] UiTransitionComponent[] bindingUiTransitions;

    [Header("Hack scrolview reset")]
    [SerializeField] ScrollRect[] bindingScrollRects;

    #region Navigating
    
    [Header("Navigator")] 
    [SerializeField] TMP_Text nextText;
    [SerializeField] TMP_Text prevText;

    [SerializeField] Toggle[] dotToggles;
    [Header("UITransitionData")]
    [SerializeField] UiTransitionAnimationDataSO slideLeftTransition;
    [SerializeField] UiTransitionAnimationDataSO slideRightUiTransition;

    #endregion

    #region ColorSetup

    [SerializeField] Color selectedColor;
    [SerializeField] TextMeshProUGUI[] texts;
    [SerializeField] Image[] arrows;
    [SerializeField] Button debugBindingBtn;
    /// <summary>
    /// Static copy of debugBindingBtn, assigned in OnOpenPanel, so the static
    /// RefreshDebugSettingButton can reach it; it stays null until the panel has been opened once.
    /// </summary>
    static Button _debugBindingBtn;
    #endregion

    KeyBindingTab currentTab;

    /// <summary>
    /// Page currently shown. It is first set in Start, and SwitchTab and SwitchToTab read it to
    /// play the outgoing transition, so they need Start to have run.
    /// </summary>
    UiTransitionComponent currentTransition;

    StartingConfigurationData startingConfigurationData;
    
    [Header("These will be setup in awake.")]
    [SerializeField] RebindingButton[] rebindingKeys;
    [SerializeField] RebindingModifierButton[] rebindingModifierKeys;
    
    private void Awake()
    {
        // Loaded here so it is ready when Start passes it to each rebinding button.
        startingConfigurationData = StartingConfigurationData.LoadData();
        // Replaces whatever was set in the inspector with every rebinding button under this panel,
        // including inactive ones.
        rebindingKeys = GetComponentsInChildren<RebindingButton>(true);
        rebindingModifierKeys = GetComponentsInChildren<RebindingModifierButton>(true);

        GetScrollRects();
    }

    void GetScrollRects()
    {
        // Rebuilt from bindingUiTransitions so each scroll rect index matches its page index; an
        // entry is null when the page object has no ScrollRect.
        bindingScrollRects = new ScrollRect[bindingUiTransitions.Length];
        for (int i = 0; i < bindingUiTransitions.Length; i++)
        {
            bindingScrollRects[i] = bindingUiTransitions[i].gameObject.GetComponent<ScrollRect>();
        }
    }
    void Start()
    {
        currentTransition = bindingUiTransitions[0];

        currentTab = KeyBindingTab.General;

        foreach (RebindingButton binding in rebindingKeys)
        {
            binding.InitRebindingKey(this, startingConfigurationData);
            // Any rebinding edit makes the apply button interactable, which TryClosePopup later
            // treats as unsaved changes.
            binding.SetOnModifyCallback(EnableApplyButton);
        }
        foreach (RebindingModifierButton modifierBinding in rebindingModifierKeys)
        {
            modifierBinding.InitRebindingKey(this);
            modifierBinding.SetOnModifyCallback(EnableApplyButton);
        }
        
    }

    public void OnOpenPanel()
    {
        _debugBindingBtn = debugBindingBtn;
        RefreshDebugSettingButton();
        // Index 7 is the Debug value of KeyBindingTab, so its dot is shown only while QuickCheat
        // is on; the length check avoids indexing past a shorter array.
        if (dotToggles.Length > 7)
            dotToggles[7].gameObject.SetActive(DebugConsoleManager.Inst.QuickCheat);

        RefreshKeyText();
        UpdateButtonText();
        ToggleOnIndex(0);
        SwitchToTab(0);

        // Page 0 was just shown by SwitchToTab, so every other page is sent out.
        for (int i = 1; i < bindingUiTransitions.Length; i++)
        {
            bindingUiTransitions[i].PlayTransitionOut();
        }
    }

    public void RefreshKeyText()
    {
        foreach (RebindingButton binding in rebindingKeys)
        {
            binding.ResetButtonMappingTextValue();
        }
        foreach (RebindingModifierButton binding in rebindingModifierKeys)
        {
            binding.ResetButtonMappingTextValue();
        }
    }

    public void SwitchTab(bool isForward)
    {
        if (isForward) {
            currentTab++;
        }
        else {
            currentTab--;
        }

        // Wraps the tab index. With QuickCheat every page is reachable; without it the last page
        // is skipped. For example, with eight pages and QuickCheat off, stepping forward from
        // ItemsActivation (6) gives 7, which exceeds 6 and wraps to General, and stepping back
        // from General gives -1, which becomes 6.
        if(DebugConsoleManager.Inst.QuickCheat)
        {
            //Checking the max index in accordance to debug
            if ((int)currentTab > bindingUiTransitions.Length - 1)
            {
                currentTab = KeyBindingTab.General;
            }
            else if ((int)currentTab < 0)
            {
                currentTab = (KeyBindingTab)(bindingUiTransitions.Length - 1);
            }
        }
        else
        {
            //Checking the max index in accordance to debug
            if ((int)currentTab > bindingUiTransitions.Length - 2)
            {
                currentTab = KeyBindingTab.General;
            }
            else if ((int)currentTab < 0)
            {
                currentTab = (KeyBindingTab)(bindingUiTransitions.Length - 2);
            }
        }



        var targetTrans = bindingUiTransitions[(int)currentTab];

        // The outgoing and incoming pages get opposite slide data, and which one gets which swaps
        // with the direction of travel.
        if (isForward)
        {
            currentTransition.SetUiTransitionAnimationData(slideRightUiTransition);
            targetTrans.SetUiTransitionAnimationData(slideLeftTransition);
        }
        else
        {
            currentTransition.SetUiTransitionAnimationData(slideLeftTransition);
            targetTrans.SetUiTransitionAnimationData(slideRightUiTransition);
        }

        currentTransition.PlayTransitionOut();
        targetTrans.PlayTransitionIn();

        currentTransition = targetTrans;

        // Only the dot is updated here; the arrows and text colours set by ToggleOnIndex are left
        // unchanged.
        if (dotToggles.Length > (int)currentTab)
        {
            dotToggles[(int)currentTab].isOn = true;
        }
        UpdateButtonText();
    }

    public void SwitchToTab(int index)
    {
        var targetTrans = bindingUiTransitions[index];

        // When the target is already current, only its in transition plays.
        if (targetTrans != currentTransition)
        {
            currentTransition.PlayTransitionOut();
        }

        // A normalized vertical position of 1 is the top, so each page opens scrolled to the top.
        bindingScrollRects[index].verticalNormalizedPosition = 1;

        targetTrans.PlayTransitionIn();

        currentTransition = targetTrans;
        currentTab = (KeyBindingTab)index;

        UpdateButtonText();
    }

    public void ToggleOnIndex(int index)
    {
        // Highlights one navigation entry: its arrow is shown and its text takes selectedColor,
        // while all others are reset to white. The texts array must be at least as long as arrows.
        for (int i = 0; i < this.arrows.Length; i++)
        {
            if (index == i)
            {
                arrows[i].gameObject.SetActive(true);
                texts[i].color = selectedColor;
            }
            else
            {
                arrows[i].gameObject.SetActive(false);
                texts[i].color = Color.white;
            }
        }
    }

    private void UpdateButtonText()
    {
        // Labels name the neighbouring pages from the enum and wrap at the ends. With QuickCheat
        // on, the previous label of General reads Debug and the next label of the last page reads
        // General.
        if(DebugConsoleManager.Inst.QuickCheat)
        {

            if(prevText)
                prevText.text = ((int)currentTab - 1 >= 0) ? ((KeyBindingTab)(((int)currentTab) - 1)).ToString() : KeyBindingTab.Debug.ToString();
            

            if(nextText)
                nextText.text = ((int)currentTab + 1 < bindingUiTransitions.Length) ? ((KeyBindingTab)(((int)currentTab) + 1)).ToString() : KeyBindingTab.General.ToString();
        }
        else
        {
            //this can be tailored further to fit the needs
            //the last tab is the debug one but since this is not in default build, -1 from the index

            if(prevText)
                prevText.text = ((int)currentTab - 1 >= 0) ? ((KeyBindingTab)(((int)currentTab) - 1)).ToString() : KeyBindingTab.ItemsActivation.ToString();
            
            // Without QuickCheat the debug page is left out of the wrap, so with eight pages the
            // next label reads General once the index is 6.
            if(nextText)
                nextText.text = ((int)currentTab + 1 < bindingUiTransitions.Length - 1) ? ((KeyBindingTab)(((int)currentTab) + 1)).ToString() : KeyBindingTab.General.ToString();
        }
    }

    public override bool TryClosePopup(bool isForce = false)
    {
        // An interactable apply button means edits were made but not saved.
        if (IsPopupOpen() && applyButton != null && applyButton.interactable)
        {
            // A forced close discards the edits and closes without asking.
            if (isForce)
            {
                ResetSetting();

                if(uiTransitionComponent != null)
                    uiTransitionComponent.PlayTransitionOut();

                ToggleOnIndex(0);
                SwitchToTab(0);
                return true;
            }
            
            // Asks the player, keeps the popup open for now and returns false. The exit choice
            // discards the edits and closes, and cancel notifies the settings menu.
            PersistencePanel.Inst.OpenConfirmationPanel(LocalizationManager.Inst.GetLocalizedValue("option_warning_settinghasnotbeenapplied"),
                                                        LocalizationManager.Inst.GetLocalizedValue("option_warning_wouldyouliketoexit"),
                                                        LocalizationManager.Inst.GetLocalizedValue("button_exit"), LocalizationManager.Inst.GetLocalizedValue("button_cancel"), () =>
            {
                ResetSetting();

                if (uiTransitionComponent != null)
                    uiTransitionComponent.PlayTransitionOut();

                ToggleOnIndex(0);
                SwitchToTab(0);

                settingMenuPanel.CallbackOnApplyButtonIsNotApplied();
            }, /*cancel callback*/ () =>
            {
                settingMenuPanel.CallbackOnApplyButtonIsNotAppliedCancel();
            });

            return false;
        }

        if(uiTransitionComponent != null)
            uiTransitionComponent.PlayTransitionOut();

        // Every successful close leaves the panel on its first page for the next opening.
        ToggleOnIndex(0);
        SwitchToTab(0);
        return true ;
    }

    public override void ApplySetting()
    {
        SaveToPlayerPref();

        if (applyButton != null)
        {
            // Disabling the button clears the unsaved-changes state that TryClosePopup checks.
            applyButton.interactable = false;
        }
    }

    public override void ResetSetting()
    {
        // Reverts each button's pending change, as used when edits are discarded on close.
        foreach (RebindingButton binding in rebindingKeys)
        {
            binding.ResetSetting();
        }
        
        foreach (RebindingModifierButton modifierBinding in rebindingModifierKeys)
        {
            modifierBinding.ResetSetting();
        }
    }

    public override void ResetToDefault()
    {
        foreach (RebindingButton binding in rebindingKeys)
        {
            binding.ResetToDefault();
        }
        
        foreach (RebindingModifierButton modifierBinding in rebindingModifierKeys)
        {
            modifierBinding.ResetToDefault();
        }
    }

    protected override void SaveToPlayerPref()
    {
        foreach (RebindingButton binding in rebindingKeys)
        {
            binding.SaveBindingToPlayerPrefs();
        }
        foreach (RebindingModifierButton modifierBinding in rebindingModifierKeys)
        {
            modifierBinding.SaveBindingToPlayerPrefs();
        }
    }

    /// <summary>
    /// Refreshes the debug setting button / Key Binding Settings
    /// Only appears when QuickCheat is enabled.
    /// </summary>
    public static void RefreshDebugSettingButton()
    {
        // Returns early until OnOpenPanel has stored the button.
        if (_debugBindingBtn == null) return;

        if (DebugConsoleManager.Inst.QuickCheat)
        {
            _debugBindingBtn.gameObject.SetActive(true);
        }
        else
        {
            _debugBindingBtn.gameObject.SetActive(false);
        }
    }
}
