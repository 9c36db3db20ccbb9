/*
 * Runs a full-screen settings popup whose tabs (display, audio, gameplay, content, key binding,
 * graphic) are each a separate panel, with shared Apply, Reset and Back buttons. Each SwitchTo
 * method asks every other tab panel to close in turn, and opens its own panel only if all of them
 * agree. When one refuses, the switch stays pending in two stored callbacks, which
 * CallbackOnApplyButtonIsNotApplied or CallbackOnApplyButtonIsNotAppliedCancel later run.
 * applyButton.interactable serves as the unapplied-changes flag: Apply and both reset methods
 * clear it, and Back and ClosePopup read it to decide whether to ask before closing. currentTab
 * decides whether Apply and ResetSetting act on key bindings alone or on all the other panels.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettingMenuPanel : BaseFullScreenPopup
{
    /// <summary>
    /// MainSetting has no panel of its own and no case in ResetToDefault, and no method here sets
    /// currentTab to it.
    /// </summary>
    private enum SettingTab
    {
        MainSetting,
        KeyBinding,
        display,
        audio,
        gameplay,
        content,
        graphic
    }

    [Header("Panels")]
    [SerializeField] private KeyBindingPanel bindingPanel;
    [SerializeField] private DisplayManager displayPanel;
    [SerializeField] private AudioSettingPanel audioPanel;
    [SerializeField] private GamePlaySettingPanel gameplayPanel;
    [SerializeField] private ContentSettingPanel contentPanel;
    [SerializeField] private GraphicSettingPanel graphicPanel;

    [Header("UITransition")]
    [SerializeField] UiTransitionComponent mainSettingTransition;
    [SerializeField] UiTransitionComponent keyBindingTransition;

    [Header("Display")]
    [SerializeField] DisplayManager displayManager;

    [Header("Buttons")]
    [SerializeField] private Button applyButton;
    [SerializeField] private Button resetButton;
    [SerializeField] private Button backButton;

    [Header("Toggles")]
    [SerializeField] private Toggle displayToggle;
    [SerializeField] private Toggle audioToggle;
    [SerializeField] private Toggle gameplayToggle;
    [SerializeField] private Toggle keybindingToggle;
    [SerializeField] private Toggle contentToggle;
    [SerializeField] private Toggle graphicToggle;

    /// <summary>
    /// Retry for a pending tab switch: each SwitchTo call sets it at its start and clears it on
    /// success, so it stays set only when a panel refused to close.
    /// </summary>
    UnityAction onConfirmExitPreviousTab = null;
    /// <summary>
    /// Undo for the same pending switch: it turns the requested tab's toggle back off, so the user
    /// stays on the previous tab.
    /// </summary>
    UnityAction onStayPreviousTab = null;

    public UnityAction OnClosePopup { get; set; }

    /// <summary>
    /// Starts as display, but OpenPopup moves it to gameplay through OpenMainSetting.
    /// </summary>
    SettingTab currentTab = SettingTab.display;

    protected override void Awake()
    {
        base.Awake();
        backButton.onClick.AddListener(() => Back());
        // Only the reset button has its code-added listeners cleared first; RemoveAllListeners
        // leaves listeners set in the Inspector in place.
        resetButton.onClick.RemoveAllListeners();
        resetButton.onClick.AddListener(() => ResetToDefault());
        applyButton.onClick.AddListener(() => Apply());
    }

    void Start()
    {
        // Everything starts hidden with the apply button disabled, and each tab panel is handed
        // this menu through InitUITransition.
        applyButton.interactable = false;
        mainUiTransition.PlayTransitionOut();
        mainSettingTransition.PlayTransitionOut();
        keyBindingTransition.PlayTransitionOut();
        displayPanel.InitUITransition(this);
        audioPanel.InitUITransition(this);
        gameplayPanel.InitUITransition(this);
        contentPanel.InitUITransition(this);
        bindingPanel.InitUITransition(this);
        graphicPanel.InitUITransition(this);
    }
    public override void OpenPopup()
    {
        OpenPopupWithoutForceCloseOthers();
        mainUiTransition.PlayTransitionIn();
        // The gameplay toggle is turned on, and OpenMainSetting then calls SwitchToGamePlay(true)
        // directly, so gameplay is the opening tab and the apply button starts disabled.
        gameplayToggle.isOn = true;
        OpenMainSetting();

    }

    /// <summary>
    /// A false argument is ignored by every SwitchTo method, so turning the other toggles off at
    /// the end cannot start another switch.
    /// </summary>
    public void SwitchToGraphic(bool isOn)
    {
        if (isOn)
        {
            // Retry and undo are stored before any panel is asked to close, so that if a TryClose
            // call returns false the method returns with both still set for the two callback
            // methods.
            onConfirmExitPreviousTab = () => SwitchToGraphic(true);
            onStayPreviousTab = () => graphicToggle.isOn = false;
            // Panels are closed in order and the first refusal stops the chain; panels after it
            // and currentTab stay as they were.
            if (TryCloseDisplayPopup() == false) return;
            if (TryCloseAudioPopup() == false) return;
            if (TryCloseGameplayPopup() == false) return;
            if (TryCloseContentPanel() == false) return;
            if (TryCloseBindPopup() == false) return;

            currentTab = SettingTab.graphic;
            graphicPanel.OpenPopup();

            // Clearing both after success keeps a later callback call from re-running a switch
            // that already happened.
            onConfirmExitPreviousTab = null;
            onStayPreviousTab = null;
            audioToggle.isOn = false;
            displayToggle.isOn = false;
            keybindingToggle.isOn = false;
            gameplayToggle.isOn = false;
            contentToggle.isOn = false;
        }
    }

    /// <summary>
    /// Same pattern as SwitchToGraphic, closing the five other panels before gameplay opens.
    /// </summary>
    public void SwitchToGamePlay(bool isOn)
    {
        if (isOn)
        {
            onConfirmExitPreviousTab = () => SwitchToGamePlay(true); ;
            onStayPreviousTab = () => gameplayToggle.isOn = false;
            if (TryCloseDisplayPopup() == false) return;
            if (TryCloseAudioPopup() == false) return;
            if (TryCloseContentPanel() == false) return;
            if (TryCloseBindPopup() == false) return;
            if (TryCloseGraphicPopup() == false) return;

            currentTab = SettingTab.gameplay;
            gameplayPanel.OpenPopup();

            onConfirmExitPreviousTab = null;
            onStayPreviousTab = null;
            audioToggle.isOn = false;
            displayToggle.isOn = false;
            keybindingToggle.isOn = false;
            contentToggle.isOn = false;
            graphicToggle.isOn = false;
        }
    }

    /// <summary>
    /// Same pattern, with display as the target tab.
    /// </summary>
    public void SwitchToDisplay(bool isOn)
    {
        if (isOn)
        {
            onConfirmExitPreviousTab = () => SwitchToDisplay(true);
            onStayPreviousTab = () => displayToggle.isOn = false;
            if (TryCloseAudioPopup() == false) return;
            if (TryCloseGameplayPopup() == false) return;
            if (TryCloseContentPanel() == false) return;
            if (TryCloseBindPopup() == false) return;
            if (TryCloseGraphicPopup() == false) return;

            currentTab = SettingTab.display;
            displayPanel.OpenPopup();

            onConfirmExitPreviousTab = null;
            onStayPreviousTab = null;
            gameplayToggle.isOn = false;
            audioToggle.isOn = false;
            keybindingToggle.isOn = false;
            contentToggle.isOn = false;
            graphicToggle.isOn = false;
        }

    }

    /// <summary>
    /// Same pattern, with audio as the target tab.
    /// </summary>
    public void SwitchToAudio(bool isOn)
    {
        if (isOn)
        {
            onConfirmExitPreviousTab = () => SwitchToAudio(true);
            onStayPreviousTab = () => audioToggle.isOn = false;
            if (TryCloseDisplayPopup() == false) return;
            if (TryCloseContentPanel() == false) return;
            if (TryCloseBindPopup() == false) return;
            if (TryCloseGraphicPopup() == false) return;
            if (TryCloseGameplayPopup() == false) return;

            
            currentTab = SettingTab.audio;
            audioPanel.OpenPopup();

            onConfirmExitPreviousTab = null;
            onStayPreviousTab = null;
            gameplayToggle.isOn = false;
            displayToggle.isOn = false;
            keybindingToggle.isOn = false;
            contentToggle.isOn = false;
            graphicToggle.isOn = false;
        }
    }

    /// <summary>
    /// Same close chain as the other tabs, but the key binding tab opens through its own transition
    /// rather than through OpenPopup.
    /// </summary>
    public void SwitchToKeyBinding(bool isOn)
    {
        if (isOn)
        {
            onConfirmExitPreviousTab = () => SwitchToKeyBinding(true);
            onStayPreviousTab = () => keybindingToggle.isOn = false;
            if (TryCloseDisplayPopup() == false) return;
            if (TryCloseAudioPopup() == false) return;
            if (TryCloseGameplayPopup() == false) return;
            if (TryCloseContentPanel() == false) return;
            if (TryCloseGraphicPopup() == false) return;


            currentTab = SettingTab.KeyBinding;
            // The apply button is disabled on entering this tab, and bindingPanel.OnOpenPanel is
            // passed to PlayTransitionIn.
            applyButton.interactable = false;
            keyBindingTransition.PlayTransitionIn(() => bindingPanel.OnOpenPanel());

            onConfirmExitPreviousTab = null;
            onStayPreviousTab = null;
            audioToggle.isOn = false;
            displayToggle.isOn = false;
            gameplayToggle.isOn = false;
            contentToggle.isOn = false;
            graphicToggle.isOn = false;
        }

    }

    /// <summary>
    /// Same pattern, with content as the target tab.
    /// </summary>
    public void SwitchToContent(bool isOn)
    {
        if (isOn)
        {
            onConfirmExitPreviousTab = () => SwitchToContent(true);
            onStayPreviousTab = () => contentToggle.isOn = false;
            if (TryCloseDisplayPopup() == false) return;
            if (TryCloseAudioPopup() == false) return;
            if (TryCloseGameplayPopup() == false) return;
            if (TryCloseBindPopup() == false) return;
            if (TryCloseGraphicPopup() == false) return;

            currentTab = SettingTab.content;
            contentPanel.OpenPopup();

            onConfirmExitPreviousTab = null;
            onStayPreviousTab = null;
            audioToggle.isOn = false;
            displayToggle.isOn = false;
            gameplayToggle.isOn = false;
            keybindingToggle.isOn = false;
            graphicToggle.isOn = false;
        }
    }

    private void OpenMainSetting()
    {
        mainSettingTransition.PlayTransitionIn();
        SwitchToGamePlay(true);
        applyButton.interactable = false;
    }

    public void Apply()
    {
        // On the key binding tab only bindings are applied; from any other tab all five other
        // panels apply together, whichever of them was shown.
        if (currentTab == SettingTab.KeyBinding)
        {
            bindingPanel.ApplySetting();
        }
        else
        {
            // This uses the displayManager field, which is serialized separately from displayPanel
            // although both are DisplayManager.
            displayManager.ApplySetting();
            audioPanel.ApplySetting();
            gameplayPanel.ApplySetting();
            contentPanel.ApplySetting();
            graphicPanel.ApplySetting();
            // The game menu event fires after every panel has applied.
            GameMenuEvents.current.ApplySetting();
        }

        applyButton.interactable = false;
    }

    /// <summary>
    /// Reverts unapplied edits rather than restoring defaults; Back and ClosePopup run it when the
    /// user confirms exit with changes pending.
    /// </summary>
    public void ResetSetting()
    {
        if (currentTab == SettingTab.KeyBinding)
        {
            bindingPanel.ResetSetting();
        }
        else
        {
            displayPanel.ResetSetting();
            audioPanel.ResetSetting();
            gameplayPanel.ResetSetting();
            contentPanel.ResetSetting();
            graphicPanel.ResetSetting();
        }
        applyButton.interactable = false;
    }

    public void ResetToDefault()
    {
        // Only the current tab returns to defaults; with currentTab at MainSetting no case matches
        // and only the apply button changes.
        switch (currentTab)
        {
            case SettingTab.display:
                displayPanel.ResetToDefault();
                break;

            case SettingTab.audio:
                audioPanel.ResetToDefault();
                break;

            case SettingTab.gameplay:
                gameplayPanel.ResetToDefault();
                break;

            case SettingTab.content:
                contentPanel.ResetToDefault();
                break;

            case SettingTab.KeyBinding:
                bindingPanel.ResetToDefault();
                break;

            case SettingTab.graphic:
                graphicPanel.ResetToDefault();
                break;
        }

        applyButton.interactable = false;
    }

    public void CallbackOnApplyButtonIsNotApplied()
    {
        // Runs the pending switch, if any, and then drops it.
        onConfirmExitPreviousTab?.Invoke();
        onConfirmExitPreviousTab = null;
    }
    public void CallbackOnApplyButtonIsNotAppliedCancel()
    {
        // Runs the undo, if any, and then drops it.
        onStayPreviousTab?.Invoke();
        onStayPreviousTab = null;
    }

    /// <summary>
    /// Each TryClose helper returns true when its panel is not open; otherwise it returns the
    /// panel's own ClosePopup result, where false means the panel stayed open.
    /// </summary>
    bool TryCloseDisplayPopup()
    {
        if (displayPanel.IsPopupOpen())
        {
            return displayPanel.ClosePopup();
        }
        return true;
    }
    bool TryCloseAudioPopup()
    {
        if (audioPanel.IsPopupOpen())
        {
            return audioPanel.ClosePopup();
        }
        return true;
    }
    bool TryCloseGameplayPopup()
    {
        if (gameplayPanel.IsPopupOpen())
        {
            return gameplayPanel.ClosePopup();
        }
        return true;
    }
    bool TryCloseContentPanel()
    {
        if (contentPanel.IsPopupOpen())
        {
            return contentPanel.ClosePopup();
        }
        return true;
    }

    bool TryCloseBindPopup()
    {
        if (bindingPanel.IsPopupOpen())
        {
            var success = bindingPanel.ClosePopup();
            if (success)
            {
                // The key binding transition is played out only when the panel agreed to close.
                keyBindingTransition.PlayTransitionOut();
            }
            return success;
        }
        return true;
    }
    bool TryCloseGraphicPopup()
    {
        if (graphicPanel.IsPopupOpen())
        {
            return graphicPanel.ClosePopup();
        }
        return true;
    }

    public void Back()
    {
        // With unapplied changes the user must confirm exit, and then the edits are reverted
        // before the popup closes.
        if (applyButton.interactable)
        {
            PersistencePanel.Inst.OpenConfirmationPanel(
                LocalizationManager.Inst.GetLocalizedValue("option_warning_settinghasnotbeenapplied"),
                LocalizationManager.Inst.GetLocalizedValue("option_warning_wouldyouliketoexit"), LocalizationManager.Inst.GetLocalizedValue("button_exit"),
                LocalizationManager.Inst.GetLocalizedValue("button_cancel"), () => { ResetSetting(); ForceClosePopup(); });
        }
        else
        {
            ForceClosePopup();
        }
    }

    private bool successClosePopup = true;
    public override void ClosePopup()
    {
        // With the gamma calibration panel open, a close request only closes that panel. If
        // changes are unapplied, this happens after confirmation and a revert; otherwise it
        // happens at once. The settings popup itself stays open.
        if (applyButton.interactable && (displayPanel.isGammaPanelOpened == true))
        {
            PersistencePanel.Inst.OpenConfirmationPanel(
                LocalizationManager.Inst.GetLocalizedValue("option_warning_settinghasnotbeenapplied"),
                LocalizationManager.Inst.GetLocalizedValue("option_warning_wouldyouliketoexit"), LocalizationManager.Inst.GetLocalizedValue("button_exit"),
                LocalizationManager.Inst.GetLocalizedValue("button_cancel"), () => { ResetSetting(); displayPanel.CloseGammaCalibrationPanel(); });
        }
        else if (displayPanel.isGammaPanelOpened == true)
        {
            displayPanel.CloseGammaCalibrationPanel();
            return;
        }
        else if (applyButton.interactable)
        {
            // No gamma panel and changes pending: a confirmed exit reverts the edits and closes
            // fully.
            PersistencePanel.Inst.OpenConfirmationPanel(
                LocalizationManager.Inst.GetLocalizedValue("option_warning_settinghasnotbeenapplied"), 
                LocalizationManager.Inst.GetLocalizedValue("option_warning_wouldyouliketoexit"), LocalizationManager.Inst.GetLocalizedValue("button_exit"),
                LocalizationManager.Inst.GetLocalizedValue("button_cancel"), () => { ResetSetting(); ForceClosePopup(); });
        }
        else
        {
            ForceClosePopup();
        }
    }

    /// <summary>
    /// Closes with no confirmation: base close first, then OnClosePopup, then all three transitions
    /// are hidden and ClosePopup is called on all six tab panels.
    /// </summary>
    private void ForceClosePopup()
    {
        base.ClosePopup();
        OnClosePopup?.Invoke();
        mainUiTransition.PlayTransitionOut();
        mainSettingTransition.PlayTransitionOut();
        keyBindingTransition.PlayTransitionOut();
        displayPanel.ClosePopup();
        audioPanel.ClosePopup();
        gameplayPanel.ClosePopup();
        contentPanel.ClosePopup();
        bindingPanel.ClosePopup();
        graphicPanel.ClosePopup();
    }
}
