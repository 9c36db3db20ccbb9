/*
 * Runs the PVP match lobby screen. Player events (join, leave, position move, ship change, ready)
 * are routed to the LobbyTeamPanel at the player's team index. After most changes,
 * UpdateReadyButton decides whether the local player's ready toggle may be used. Room settings are
 * read from the local player's Settings and turned into localized labels and a map sprite loaded
 * from Resources. Start must run before SetMaximumCost, because it builds the budget label table,
 * and before any method that uses pvpMenuController.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MatchLobbyPanel : MonoBehaviour
{
    /// <summary>
    /// The map index is appended to these prefixes. For example, index 2 loads the sprite at
    /// "PVPMapImages/T_UI_Multiplayer_Battleground_2" and the name key "PVP_Map2".
    /// </summary>
    public static string MAP_KEY_IMAGE_PREFIX = "PVPMapImages/T_UI_Multiplayer_Battleground_";
    public static string MAP_KEY_NAME_PREFIX = "PVP_Map";

    [Header("UITransition")]
    [SerializeField] private UiTransitionComponent uiTransition;

    [Header("UIElements")]
    [SerializeField] private TextMeshProUGUI roomCodeText;

    [SerializeField] private TextMeshProUGUI gameModeText;
    [SerializeField] private TextMeshProUGUI playerAmountText;
    [SerializeField] private TextMeshProUGUI numberFleetText;
    [SerializeField] private TextMeshProUGUI maximumCostText;

    [SerializeField] private Image battleGroundImage;
    [SerializeField] private TextMeshProUGUI battleGroundText;

    [SerializeField] private Button copyButton;
    [SerializeField] private Button changeGameModeButton;
    [SerializeField] private Button exitButton;
    [SerializeField] private Toggle readyButton;
    [SerializeField] private TextMeshProUGUI readyButtonText;

    [SerializeField] private WarningExtraPanel countdownPanel;

    [SerializeField] private HostOptionPanel hostOptionPanel;
    [SerializeField] private LobbyTeamPanel[] playerTeams;

    /// <summary>
    /// Holds one label per budget enum value, in the order Enum.GetValues returns them. The
    /// maximumCost byte from the settings indexes this array directly.
    /// </summary>
    private string[] maximumCostType;
    public bool IsShowing { get; private set; }
    private PVPMenuController pvpMenuController;

    private void Start()
    {
        pvpMenuController = SceneController.Inst.GetGameController<PVPMenuController>();

        exitButton.interactable = true;

        // Stays disabled until UpdateReadyButton finds that the local player and every team are
        // able to ready.
        readyButton.interactable = false;

        PVPMenuController.PVP_SHIP_BUDGET[] shipBudgetType =
            (PVPMenuController.PVP_SHIP_BUDGET[])System.Enum.GetValues(typeof(PVPMenuController.PVP_SHIP_BUDGET));
        maximumCostType = new string[shipBudgetType.Length];

        // Positive budget values become grouped numbers in the current culture, for example 12000
        // becomes "12,000". Non-positive values become "pvp_setup_" plus the enum name.
        // SetMaximumCost passes either form to GetLocalizedValue.
        var tmpB = 0;
        foreach (var shipBudget in shipBudgetType)
        {
            int tmp = (int)shipBudget;
            if (tmp > 0)
            {
                maximumCostType[tmpB] = tmp.ToString("N0");
            }
            else
            {
                maximumCostType[tmpB] = "pvp_setup_" + System.Enum.GetName(typeof(PVPMenuController.PVP_SHIP_BUDGET), tmp);
            }
            tmpB++;
        }

        playerAmountText.text = LocalizationManager.Inst.GetLocalizedValue("pvp_lobby_match_size_3v3");
    }

    public void OnAllReady()
    {
        readyButton.interactable = false;
        exitButton.interactable = false;
        changeGameModeButton.interactable = false;
    }

    public void OpenPopup()
    {
        uiTransition.PlayTransitionIn();
        RefreshRoomSettings();
        IsShowing = true;
    }

    public void ClosePopup()
    {
        uiTransition.PlayTransitionOut();
        IsShowing = false;
    }

    public void OnExit()
    {
        pvpMenuController.ShutdownLauncher();
    }

    public void SetReady(bool isReady)
    {
        // Assigns isOn only when it differs, so a matching state is left untouched.
        if (readyButton.isOn != isReady)
        {
            readyButton.isOn = isReady;
        }
    }

    /// <summary>
    /// The label always follows the toggle. The ready RPC is sent only when a local lobby player
    /// exists and holds input authority over its network object.
    /// </summary>
    public void OnSetReady(bool isOn)
    {
        SetReadyButtonText(isOn);
        var playerPVP = pvpMenuController.PlayerPVP;
        if (playerPVP && playerPVP.Object.HasInputAuthority)
        {
            playerPVP.RPC_ChangeReadyState(isOn);
        }
    }

    private void SetReadyButtonText(bool isOn)
    {
        readyButtonText.text = isOn ? LocalizationManager.Inst.GetLocalizedValue("button_cancel") : LocalizationManager.Inst.GetLocalizedValue("button_ready");
    }

    public void OnPlayerShipChanged(PVPPlayerLobby playerPVP)
    {
        UpdatePlayerShip(playerPVP);
        UpdateReadyButton();
    }

    public void OnPositionChanged(PVPPlayerLobby playerPVP, PVPPosition oldPos)
    {
        // A team or slot index of -1 means unplaced. The old slot is cleared only if it still
        // holds this player, so a slot that someone else has already taken is not emptied.
        if (oldPos.teamIndex != -1 && oldPos.slotIndex != -1 &&
            playerTeams[oldPos.teamIndex].IsPlayerInTeam(playerPVP) &&
            playerTeams[oldPos.teamIndex].GetPlayer(oldPos.slotIndex) == playerPVP)
        {
            playerTeams[oldPos.teamIndex].RemovePlayer(playerPVP, oldPos.slotIndex);
        }

        if (playerPVP.Position.teamIndex != -1 &&
            playerPVP.Position.slotIndex != -1)
        {
            playerTeams[playerPVP.Position.teamIndex].OnPlayerJoined(playerPVP.Position.slotIndex, playerPVP);
        }

        UpdateReadyButton();
    }

    private void UpdatePlayerShip(PVPPlayerLobby playerPVP)
    {
        if (playerPVP.Position.teamIndex == -1 ||
            playerPVP.Position.slotIndex == -1)
        {
            return;
        }

        // A ship with an empty OriginId that is also obsolete is removed from the slot. Any other
        // ship data is converted and placed in the player's slot.
        if (string.IsNullOrEmpty(playerPVP.PlayerShipData.OriginId) &&
            playerPVP.PlayerShipData.IsObsolete)
        {
            playerTeams[playerPVP.Position.teamIndex].RemoveShip(playerPVP, playerPVP.Position.slotIndex);
        }
        else
        {
            playerTeams[playerPVP.Position.teamIndex].AddShip(playerPVP.Position.slotIndex, playerPVP, playerPVP.PlayerShipData.ToShipData());
        }
        UpdateReadyButton();
    }

    public void OnChangeGameMode()
    {
        ClosePopup();
        pvpMenuController.OnOpenCreateMatch();
    }

    public void OnJoinedMatch(bool isCreate, string roomCode)
    {
        // Each team panel is initialized with its array position as its team index. Ping display
        // and mode changes are enabled only for the player who created the match.
        int teamIndex = 0;
        foreach (var playerTeam in playerTeams)
        {
            playerTeam.Init(teamIndex);
            playerTeam.SetShowPing(isCreate);
            teamIndex++;
        }

        changeGameModeButton.interactable = isCreate;

        roomCodeText.text = roomCode;

        UpdateReadyButton();
    }

    public void OnPlayerJoined(PVPPlayerLobby playerPVP)
    {
        if (playerPVP.Position.teamIndex != -1 &&
            playerPVP.Position.slotIndex != -1)
        {
            playerTeams[playerPVP.Position.teamIndex].OnPlayerJoined(playerPVP.Position.slotIndex, playerPVP);
        }

        UpdateReadyButton();
    }

    public void OnPlayerLeft(PVPPlayerLobby playerPVP)
    {
        // The local ready state is cleared whenever anyone leaves. UpdateReadyButton then
        // re-enables the toggle only if readying is still possible.
        readyButton.isOn = false;
        readyButton.interactable = false;

        foreach (var playerTeam in playerTeams)
        {
            if (playerTeam.IsPlayerInTeam(playerPVP))
            {
                playerTeam.RemovePlayer(playerPVP);
            }
        }

        UpdateReadyButton();
    }

    public void OnPlayerSetReady(PVPPlayerLobby playerPVP)
    {
        foreach (var playerTeam in playerTeams)
        {
            if (playerTeam.IsPlayerInTeam(playerPVP))
            {
                // Uses the player's current slot within whichever team panel reports holding them.
                playerTeam.UpdateReady(playerPVP.Position.slotIndex);
            }
        }
    }

    public void SetGameMode(byte gameMode)
    {
        gameModeText.text = LocalizationManager.Inst.GetLocalizedValue("pvp_mode_" + (PVP_GAME_MODE)gameMode);
    }

    public void SetNumberShip(byte numShips)
    {
        numberFleetText.text = numShips.ToString();
    }

    public void SetMaximumCost(byte cost)
    {
        // After the budget label changes, each team's fleet cost display is refreshed.
        maximumCostText.text = LocalizationManager.Inst.GetLocalizedValue(maximumCostType[cost]);
        foreach (var playerTeam in playerTeams)
        {
            playerTeam.UpdateFleetCost();
        }
    }

    public void SetMapIndex(byte index)
    {
        battleGroundImage.sprite = Resources.Load<Sprite>(MAP_KEY_IMAGE_PREFIX + index);
        battleGroundText.text = LocalizationManager.Inst.GetLocalizedValue(MAP_KEY_NAME_PREFIX + index);
    }

    public void RefreshRoomSettings()
    {
        // Requires pvpMenuController.PlayerPVP to be set. Each setting is applied through the same
        // public setters used for single updates.
        PVPGameSettings Settings = pvpMenuController.PlayerPVP.Settings;

        SetGameMode(Settings.pvpGameMode);
        SetNumberShip(Settings.numShips);
        SetMaximumCost(Settings.maximumCost);
        SetMapIndex(Settings.mapId);
    }

    public void CopyRoomToClipboard()
    {
        // A TextEditor with all of its text selected is used to place the room code on the system
        // clipboard.
        TextEditor te = new TextEditor
        {
            text = roomCodeText.text
        };
        te.SelectAll();
        te.Copy();
    }
    public void DisplayCountdownText(string textMain, string textSub, float timer = 3f)
    {
        countdownPanel.ShowText(textMain, textSub, timer);
    }

    private void UpdateReadyButton()
    {
        // If the local player is not in the controller's player list, the method returns early and
        // the toggle keeps its current state.
        if (!pvpMenuController.PvpPlayers.Contains(pvpMenuController.PlayerPVP))
        {
            return;
        }

        PVPPlayerLobby player = pvpMenuController.PlayerPVP;
        // Readying needs a placed local player whose team panel allows it. The check below also
        // requires every team to have at least one ship.
        bool isPlayerCanReady = player != null &&
                                player.Position.teamIndex != -1 &&
                                playerTeams[player.Position.teamIndex].IsPlayerCanReady(player);

        if (isPlayerCanReady)
        {
            foreach (var playerTeam in playerTeams)
            {
                if (!playerTeam.IsTeamHasShip())
                {
                    isPlayerCanReady = false;
                    break;
                }
            }
        }

        // When readying becomes impossible, a checked toggle is unchecked so the shown state
        // matches.
        if (!isPlayerCanReady && readyButton.isOn)
        {
            readyButton.isOn = false;
        }

        readyButton.interactable = isPlayerCanReady;
    }

    public LobbyTeamPanel GetShipFleet(int index)
    {
        return playerTeams[index];
    }

    public IEnumerator DestroySceneObjectsAsync()
    {
        // Destroys one team panel per frame, spreading the cost of teardown over several frames.
        for (int i = 0; i < playerTeams.Length; i++)
        {
            Destroy(playerTeams[i].gameObject);
            yield return 0;
        }
    }

    public void OpenHostOption(PVPPlayerLobby playerLobby, Vector3 pos)
    {
        hostOptionPanel.OpenPopup(playerLobby);
        hostOptionPanel.SetPosistion(pos);
    }
}
