/*
 * Runs a four-tab settings screen in which toggles choose the key binding, gameplay, content or
 * player info panel, and Apply or reset act only on the panel being shown. Awake publishes the
 * instance through the static Inst and loads the shared StartingConfigurationData, which the
 * rebind buttons also read and write. Toggle handlers call ChangeState, which records the tab,
 * shows its panel and turns the other toggles off. After every save the data is written to a JSON
 * file and loaded again, and a shared confirmation panel runs callbacks that callers pass in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StartingConfigurationPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if there are several instances, the one that wakes last wins, and code that
    /// runs before any Awake sees null.
    /// </summary>
    public static StartingConfigurationPanel Inst;

    public enum ConfigState
    {
        KeyBinding,
        gameplay,
        content,
        playerInfo,
    }

    /// <summary>
    /// KeyBinding is the enum's first value and so the field's default; Apply or ResetSetting
    /// called before any tab change act on the key binding panel.
    /// </summary>
    private ConfigState currentState;

    [Header("Panels")]
    [SerializeField] private DefaultKeyBindingPanel  bindingPanel;
    [SerializeField] private GamePlaySettingPanel gameplayPanel;
    [SerializeField] private ContentSettingPanel contentPanel;
    [SerializeField] private DefaultPlayerInfoSettingPanel playerInfoPanel;

    [Header("Toggles")]
    [SerializeField] private Toggle gameplayToggle;
    [SerializeField] private Toggle keybindingToggle;
    [SerializeField] private Toggle contentToggle;
    [SerializeField] private Toggle playerInfoToggle;

    [Header("confirmationPanel")]
    [SerializeField] private GameObject confirmationPanel;
    [SerializeField] private Button confirmButton;
    [SerializeField] private Button cancelButton;


    /// <summary>
    /// Replaced by a fresh LoadData result after every Apply or reset, so callers should read it
    /// through Inst each time rather than keep a reference to it.
    /// </summary>
    public StartingConfigurationData startingConfigurationData;
    private void Awake()
    {        
        Inst = this;
        startingConfigurationData = new StartingConfigurationData();
        startingConfigurationData = StartingConfigurationData.LoadData();
    }

    public void ChangeState(ConfigState state)
    {
        currentState = state;

        switch (state)
        {
            case ConfigState.gameplay:
                SwitchToGamePlay();
                break;
            case ConfigState.content:
                SwitchToContent();
                break;
            case ConfigState.KeyBinding:
                SwitchToKeyBinding();
                break;
            case ConfigState.playerInfo:
                SwitchToPlayerInfo();
                break;
        }
    }

    /// <summary>
    /// Listeners are cleared first so repeated calls do not stack handlers; each handler acts only
    /// when its toggle turns on, which ignores the off events raised when a Switch method clears
    /// the other toggles.
    /// </summary>
    public void AddListenerToButton()
    {
        gameplayToggle.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        keybindingToggle.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        contentToggle.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
        playerInfoToggle.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();

        gameplayToggle.GetComponent<Toggle>().onValueChanged.AddListener(b =>
        {
            if (b) ChangeState(ConfigState.gameplay);
        });

        keybindingToggle.GetComponent<Toggle>().onValueChanged.AddListener(b =>
        {
            if (b) ChangeState(ConfigState.KeyBinding);
        });

        contentToggle.GetComponent<Toggle>().onValueChanged.AddListener(b =>
        {
            if (b) ChangeState(ConfigState.content);
        });

        playerInfoToggle.GetComponent<Toggle>().onValueChanged.AddListener(b =>
        {
            if (b) ChangeState(ConfigState.playerInfo);
        });
    }

    /// <summary>
    /// Earlier listeners are removed so only the latest caller's callbacks run; either button runs
    /// its callback, if there is one, and then hides the panel. A null callback, as the rebind
    /// button passes for confirm, makes that button only close the panel.
    /// </summary>
    public void OpenConfirmationPanel(Action onConfirm=null, Action onCancel=null)
    {
        confirmationPanel.SetActive(true);

        confirmButton.GetComponent<Button>().onClick.RemoveAllListeners();
        cancelButton.GetComponent<Button>().onClick.RemoveAllListeners();
        confirmButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            if(onConfirm!=null) onConfirm();
            confirmationPanel.SetActive(false);
        });

        cancelButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            if(onCancel!=null) onCancel();
            confirmationPanel.SetActive(false);
        });
    }

    public void Apply()
    {
        switch (currentState)
        {
            case ConfigState.gameplay:
                gameplayPanel.SaveToJson();
                break;
            case ConfigState.content:
                contentPanel.SaveToJson();
                break;
            case ConfigState.KeyBinding:
                bindingPanel.SaveKey();
                break;
            case ConfigState.playerInfo:
                playerInfoPanel.SaveToJson();
                break;
        }
        // Reloading after the write makes the field hold what LoadData returns, which the rebind
        // buttons use when restoring saved rebinds.
        startingConfigurationData.SaveJSON("ContentCreationData/ManagePlayer/StartConfigurationData.json", true);
        startingConfigurationData = StartingConfigurationData.LoadData();
    }

    public void ResetSetting()
    {
        // Each case calls the panel's ResetToDefault and then saves it at once, and the file is
        // written, so no separate Apply is needed.
        switch (currentState)
        {
            case ConfigState.gameplay:
                gameplayPanel.ResetToDefault();
                gameplayPanel.SaveToJson();
                break;
            case ConfigState.content:
                contentPanel.ResetToDefault();
                contentPanel.SaveToJson();
                break;
            case ConfigState.KeyBinding:
                bindingPanel.ResetToDefault();
                bindingPanel.SaveKey();
                break;
            case ConfigState.playerInfo:
                playerInfoPanel.ResetToDefault();
                playerInfoPanel.SaveToJson();
                break;
        }
        startingConfigurationData.SaveJSON("ContentCreationData/ManagePlayer/StartConfigurationData.json", true);
        startingConfigurationData = StartingConfigurationData.LoadData();
    }

    public void Back()
    {
        ManagePlayerTool.inst.ChangeState(ManagePlayerTool.State.ManagePlayerSelection);
    }

    /// <summary>
    /// Each Switch method shows one panel and turns the other three toggles off; its own toggle is
    /// left as it is, since turning it on is what usually leads here.
    /// </summary>
    public void SwitchToGamePlay()
    {
        gameplayPanel.gameObject.SetActive(true);
        contentPanel.gameObject.SetActive(false);
        bindingPanel.gameObject.SetActive(false);
        playerInfoPanel.gameObject.SetActive(false);

        keybindingToggle.isOn = false;
        contentToggle.isOn = false;
        playerInfoToggle.isOn = false;

        gameplayPanel.ResetToDefault();
    }

    public void SwitchToKeyBinding()
    {
        gameplayPanel.gameObject.SetActive(false);
        contentPanel.gameObject.SetActive(false);
        bindingPanel.gameObject.SetActive(true);
        playerInfoPanel.gameObject.SetActive(false);

        gameplayToggle.isOn = false;
        contentToggle.isOn = false;
        playerInfoToggle.isOn = false;

        // The binding panel opens on its first tab on every visit, with both its toggle and its
        // content set.
        bindingPanel.ToggleOnIndex(0);
        bindingPanel.SwitchToTab(0);
    }

    public void SwitchToContent()
    {
        gameplayPanel.gameObject.SetActive(false);
        contentPanel.gameObject.SetActive(true);
        bindingPanel.gameObject.SetActive(false);
        playerInfoPanel.gameObject.SetActive(false);

        gameplayToggle.isOn = false;
        keybindingToggle.isOn = false;
        playerInfoToggle.isOn = false;

        contentPanel.SetupDataFromPlayerRefs();
        contentPanel.ResetToDefault();
    }
    public void SwitchToPlayerInfo()
    {
        gameplayPanel.gameObject.SetActive(false);
        contentPanel.gameObject.SetActive(false);
        bindingPanel.gameObject.SetActive(false);
        playerInfoPanel.gameObject.SetActive(true);

        gameplayToggle.isOn = false;
        keybindingToggle.isOn = false;
        contentToggle.isOn = false;

        playerInfoPanel.ResetToDefault();
    }

}
