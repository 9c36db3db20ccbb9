/*
 * Drives the create/edit match popup. It fills six option lists with labels, turns each list
 * choice into a field of the PVPGameSettings value held in workingSettings, and hands that value
 * to PVPMenuController when the match is created. Start builds the cost labels and wires the
 * lists. OpenPopup then loads either the local player's current settings or the defaults and
 * pushes them back into the lists so the shown choices match. Map choice is kept as a wrapping
 * index in workingSettings.mapId, and the sprite and name are loaded by that index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class CreateMatchPanel : MonoBehaviour
{
    [Header("UITransition")]
    [SerializeField] private UiTransitionComponent uiTransition;

    [SerializeField][Header("UIElements")] private ToggleGroup matchModeToggleGroup;
    [SerializeField] private Toggle[] matchModeToggles;
    [SerializeField] private OptionGroupList shipNumberOptionGroup;
    [SerializeField] private OptionGroupList obstructionOptionGroup;
    [SerializeField] private OptionGroupList roundOptionGroup;
    [SerializeField] private OptionGroupList passiveSkillOptionGroup;
    [SerializeField] private OptionGroupList maximumCostOptionGroup;
    [SerializeField] private OptionGroupList activeSkillOptionGroup;
    [SerializeField] private Image pvpMapImage;
    [SerializeField] private TextMeshProUGUI pvpMapText;

    [Header("Settings")]
    [SerializeField] private int mapAmount = 0;

    private readonly string[] numberType = {"1", "2", "3"};
    /// <summary>
    /// Position 0 is off and 1 is on, so Convert.ToBoolean(option) and Convert.ToInt32(flag)
    /// translate between list index and stored flag.
    /// </summary>
    private readonly string[] onoffType = {"option_setting_off", "option_setting_on"};
    private string[] maximumCostType;

    private PVPMenuController pvpMenuController;
    private PVPGameSettings workingSettings;

    private void Start() {
        uiTransition.willDisableMouseInputDuringTransition = true;
        pvpMenuController = SceneController.Inst.GetGameController<PVPMenuController>();

        // Enum.GetValues returns values in a fixed order (sorted by unsigned value).
        // LobbyPlayerFleetPanel reads the same array, so an index stored in maximumCost picks the
        // same budget in both places.
        Array enumsData = Enum.GetValues(typeof(PVPMenuController.PVP_SHIP_BUDGET));

        maximumCostType = new string[enumsData.Length];

        int index = 0;
        foreach(PVPMenuController.PVP_SHIP_BUDGET value in enumsData)
        {
            int numberValue = (int)value;

            // Positive budgets are shown as numbers with group separators, e.g. 5000 becomes
            // "5,000" under an English culture. Zero or negative entries become a localization key
            // made of "pvp_setup_" plus the enum name.
            if(numberValue > 0)
            {
                maximumCostType[index] = numberValue.ToString("N0");
            }
            else
            {
                string budgetType = "pvp_setup_" + Enum.GetName( typeof(PVPMenuController.PVP_SHIP_BUDGET), numberValue) ;
                maximumCostType[index] = budgetType;
            }

            index += 1;
        }

        SetPVPMode(PVP_GAME_MODE.DeathMatch);
        SetupOptionsList();
    }

    #region PVP Mode Settings
    private void SetupOptionsList() {
        shipNumberOptionGroup.SetupList(numberType);
        shipNumberOptionGroup.SetupCallback(SetShipNumber);
        shipNumberOptionGroup.InitDefaultValue(0);

        obstructionOptionGroup.SetupList(onoffType);
        obstructionOptionGroup.SetupCallback(SetObstruction);
        obstructionOptionGroup.InitDefaultValue(0);

        roundOptionGroup.SetupList(numberType);
        roundOptionGroup.SetupCallback(SetRound);
        roundOptionGroup.InitDefaultValue(0);

        passiveSkillOptionGroup.SetupList(onoffType);
        passiveSkillOptionGroup.SetupCallback(SetPassiveSkill);
        passiveSkillOptionGroup.InitDefaultValue(0);

        activeSkillOptionGroup.SetupList(onoffType);
        activeSkillOptionGroup.SetupCallback(SetActiveSkill);
        activeSkillOptionGroup.InitDefaultValue(0);

        maximumCostOptionGroup.SetupList(maximumCostType);
        maximumCostOptionGroup.SetupCallback(SetMaximumCost);
        maximumCostOptionGroup.InitDefaultValue(0);
    }

    private void SetShipNumber(int option) {
        workingSettings.numShips = (byte)(option + 1);
    }

    private void SetObstruction(int option) {
        workingSettings.obstruction = Convert.ToBoolean(option);
    }

    private void SetRound(int option) {
        workingSettings.numRounds = (byte)(option + 1);
    }

    private void SetPassiveSkill(int option) {
        workingSettings.passiveSkill = Convert.ToBoolean(option);
    }

    private void SetActiveSkill(int option) {
        workingSettings.activeSkill = Convert.ToBoolean(option);
    }

    /// <summary>
    /// Keeps the list position, not the budget amount. Readers turn it back into a budget by
    /// indexing the GetValues array.
    /// </summary>
    private void SetMaximumCost(int option) {
        workingSettings.maximumCost = (byte)option;
    }
    #endregion

    #region Open & Close
    public void OpenPopup(bool isEditSettings) {
        uiTransition.PlayTransitionIn();

        if(isEditSettings)
        {
            // Editing starts from the local player's current settings and a new match starts from
            // PVPGameSettings.Default. Either way the whole of workingSettings is replaced,
            // including any mode written into it earlier.
            workingSettings = pvpMenuController.PlayerPVP.Settings;
        }
        else
        {
            workingSettings = PVPGameSettings.Default;
        }

        // Each stored value is turned back into its list position, the inverse of the setters: 3
        // ships gives index 2, and a true flag gives index 1.
        shipNumberOptionGroup.InitDefaultValue(workingSettings.numShips - 1);
        obstructionOptionGroup.InitDefaultValue(Convert.ToInt32(workingSettings.obstruction));
        roundOptionGroup.InitDefaultValue(workingSettings.numRounds - 1);
        passiveSkillOptionGroup.InitDefaultValue(Convert.ToInt32(workingSettings.passiveSkill));
        maximumCostOptionGroup.InitDefaultValue(workingSettings.maximumCost);
        activeSkillOptionGroup.InitDefaultValue(Convert.ToInt32(workingSettings.activeSkill));
        SetMapInformation(Convert.ToInt32(workingSettings.mapId));
    }

    public void ClosePopup() {
        uiTransition.PlayTransitionOut();
    }
    #endregion

    #region OnPress
    public void OnCreateMatch() {
        ClosePopup();
        pvpMenuController.CreateGameMatch(workingSettings);
    }
    #endregion

    #region PVP Mode Settings
    public void SetPVPMode(PVP_GAME_MODE mode) {
        pvpMenuController.CurrentPVPMode = mode;

        // The id stored in the settings is read back from the controller's CurrentGameMode rather
        // than taken from the mode argument.
        int id = (int)pvpMenuController.CurrentGameMode;
        workingSettings.mode = (byte)id;
    }

    /// <summary>
    /// Steps the map index by direction and wraps at both ends. With mapAmount 4, index 0 and
    /// direction -1 gives 3, and index 3 with direction 1 gives 0. Any step past an end lands on
    /// the last or first map; the remainder is not carried over.
    /// </summary>
    public void OnSelectMapNavigation(int direction) {
        int index = Convert.ToInt32(workingSettings.mapId);

        if(index + direction < 0) {
            index = mapAmount - 1;
        }
        else if(index + direction < mapAmount) {
            index += direction;
        }
        else {
            index = 0;
        }

        SetMapIndex(index);
        SetMapInformation(index);
    }

    /// <summary>
    /// The resource path and localization key are built from MatchLobbyPanel's prefix constants
    /// plus the index, so the same id yields the same map entries.
    /// </summary>
    private void SetMapInformation(int index) {
        pvpMapImage.sprite = Resources.Load<Sprite>(MatchLobbyPanel.MAP_KEY_IMAGE_PREFIX + index.ToString());
        pvpMapText.text = LocalizationManager.Inst.GetLocalizedValue(MatchLobbyPanel.MAP_KEY_NAME_PREFIX + index.ToString());
    }

    private void SetMapIndex(int index) {
        workingSettings.mapId = (byte)index;
    }
    #endregion
}
