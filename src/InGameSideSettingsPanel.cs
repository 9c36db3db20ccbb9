/*
 * Runs the in-game pause menu: six buttons open the save, load and settings sub-panels, leave for
 * the main menu, quit, or open a community link. OpenPopup pauses time when allowed, refreshes the
 * version label, closes sub-panels, hides the how-to-play button and turns global input off.
 * ClosePopup undoes each of those and runs the stored close callback once the outgoing transition
 * ends. Both exit buttons act only after a localized confirmation dialog, and then hand off to
 * SettingActions.
 */
using Databox;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Serves as a panel to access setting from game.
/// </summary>
public class InGameSideSettingsPanel : BaseFullScreenPopup
{
    /// <summary>
    /// Shows the localized "menu_version" label followed by Application.version, rewritten on every
    /// OpenPopup.
    /// </summary>
    [SerializeField] private TextMeshProUGUI gameVersionText;
    
    [SerializeField] private SaveLoadPanel saveGamePanel;
    [SerializeField] private SaveLoadPanel loadGamePanel;
    [SerializeField] private SettingMenuPanel mainSettingPanel;

    /// <summary>
    /// When left unassigned, Start adds one to this GameObject, since both exit confirmations call
    /// into it.
    /// </summary>
    [SerializeField] private SettingActions inGameSettingActions;
    
    
    [SerializeField, Header("Buttons")] private Button saveBtn;
    [SerializeField] private Button loadBtn;
    [SerializeField] private Button settingBtn;
    [SerializeField] private Button exitMenuBtn;
    [SerializeField] private Button quitToDesktopBtn;
    [SerializeField] private Button discordBtn;

    /// <summary>
    /// Replaced on each SetOnCloseCallback call, and null clears it; it runs only when the close
    /// transition finishes.
    /// </summary>
    private UnityAction onClosePopup;
    

    // Start is called before the first frame update
    void Start()
    {
        SetupButtons();

        // The button listeners read this field only when clicked, so wiring them before this
        // fallback is harmless.
        if (inGameSettingActions == null)
        {
            inGameSettingActions = gameObject.AddComponent<SettingActions>();
        }
        
    }

    /// <summary>
    /// Each listener forwards to a public handler, so the same actions can also be called directly.
    /// </summary>
    private void SetupButtons()
    {
        saveBtn.onClick.AddListener(()=>OnClickSaveGame());
        loadBtn.onClick.AddListener(()=>OnClickLoadGame());
        settingBtn.onClick.AddListener(()=>OnClickToMainSetting());
        exitMenuBtn.onClick.AddListener(()=>OnClickExitToMainMenu());
        quitToDesktopBtn.onClick.AddListener(()=>OnClickExitToDesktop());
        discordBtn.onClick.AddListener(()=>OnJoinUsOnDiscord());
    }
    
    /// <summary>
    /// Touches only the save button; SetEnableLoadSaveBtn changes save and load together.
    /// </summary>
    public void EnableSaveButton(bool enable)
    {
        saveBtn.interactable = enable;
    }

    
    public void OnClickToMainSetting()
    {
        mainSettingPanel.OpenPopup();
    }

    public void OnClickSaveGame()
    {
        saveGamePanel.OpenPopup();
    }

    public void OnClickLoadGame()
    {
        loadGamePanel.OpenPopup();
    }

    public void OnClickExitToMainMenu()
    {
        PersistencePanel.Inst.OpenConfirmationPanel(LocalizationManager.Inst.GetLocalizedValue("option_quit_exittomainmenu"),
            LocalizationManager.Inst.GetLocalizedValue("option_quit_areyousuretobacktomainmenu"),
            LocalizationManager.Inst.GetLocalizedValue("button_yes"),
            LocalizationManager.Inst.GetLocalizedValue("button_no"),
            confirmCallback:
            () =>
            {
                // ClosePopup turns global input back on, so it has to run first; reversing the two
                // calls would leave input enabled during the scene change.
                ClosePopup();// close before blocking input to avoid restoring to buttons
                InputSystemManager.Inst.SetGlobalInputControl(false);
                // The sequence runs as a coroutine on this panel, not on the SettingActions
                // component.
                StartCoroutine(inGameSettingActions.TransitionToMainMenuSequence());
            });
    }
    
    public void OnClickExitToDesktop()
    {
        PersistencePanel.Inst.OpenConfirmationPanel(LocalizationManager.Inst.GetLocalizedValue("option_quit_quitthegame"),
            LocalizationManager.Inst.GetLocalizedValue("option_quit_areyousurequit"),
            LocalizationManager.Inst.GetLocalizedValue("button_yes"),
            LocalizationManager.Inst.GetLocalizedValue("button_no"),
            confirmCallback:
                () =>
                {
                    // Reached only when the player confirms the dialog.
                    inGameSettingActions.QuitToDesktop();
                });
    }

    public void OnJoinUsOnDiscord()
    {
        // The link depends on the current locale.
        Application.OpenURL(GlobalData.GetCommunityUrlFromCurrentLocale());
    }

    public override void OpenPopup()
    {
        base.OpenPopup();
        // Time is left alone when already stopped, and in PVP mode.
        if (Time.timeScale != 0 && SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PVP)
        {
            LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X0);
        }

        gameVersionText.text = $"{LocalizationManager.Inst.GetLocalizedValue("menu_version")}: {Application.version}";
        // Sub-panels are reset so each opening starts on the side menu itself.
        CloseAllSubPanels();
        PersistencePanel.Inst.SetHowToPlayButtonActive(false);
        mainUiTransition.PlayTransitionIn();
        // Input stays off while the panel is open; ClosePopup turns it back on.
        InputSystemManager.Inst.SetGlobalInputControl(false);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        // Always goes to X1 on close, even in the cases where OpenPopup changed nothing.
        LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1);
        CloseAllSubPanels();
        PersistencePanel.Inst.SetHowToPlayButtonActive(true);
        // The callback is deferred until the outgoing transition completes.
        mainUiTransition.PlayTransitionOut(()=>onClosePopup?.Invoke());
        InputSystemManager.Inst.SetGlobalInputControl(true);
    }

    private void CloseAllSubPanels()
    {
        saveGamePanel.ClosePopup();
        loadGamePanel.ClosePopup();
        mainSettingPanel.ClosePopup();
    }

    /// <summary>
    /// For Tutorial after CompletedMouseControlTutorial Trigger, disable Save and Load buttons when in ship
    /// </summary>
    public void SetEnableLoadSaveBtn(bool isEnable)
    {
        // Setting both buttons at once differs from EnableSaveButton, which only sets the save
        // button.
        saveBtn.interactable = isEnable;
        loadBtn.interactable = isEnable;        
    }
    
    public void SetOnCloseCallback(UnityAction callback)
    {
        // Overwrites any earlier callback rather than adding to it.
        onClosePopup = callback;
    }
}
