/*
 * Groups one team's slot panels, where the array index is the slot index. Lobby events are
 * forwarded either to a given slot or to every slot holding a given player, matched by reference.
 * The queries combine the slots' Player, IsHasShip and IsInBudget values into team-level answers,
 * such as whether a player may ready.
 */
using UnityEngine;

public class LobbyTeamPanel : MonoBehaviour
{
    [Header("UIElements")]
    [SerializeField] private LobbyPlayerFleetPanel[] playerFleetPanels;

    public void Init(int teamIndex) {
        for (int i = 0; i < playerFleetPanels.Length; i++) {
            playerFleetPanels[i].Init(teamIndex, i);
        }
    }

    public void SetShowPing(bool isShow) {
        for (int i = 0; i < playerFleetPanels.Length; i++) {
            playerFleetPanels[i].SetShowPing(isShow);
        }
    }

    public void AddShip(int index, PVPPlayerLobby playerLobby, ShipData shipData) {
        playerFleetPanels[index].AddShip(playerLobby, shipData);
    }

    /// <summary>
    /// Clears the ship only if that slot still belongs to playerLobby, so a call for a slot now
    /// held by someone else changes nothing.
    /// </summary>
    public void RemoveShip(PVPPlayerLobby playerLobby, int index) {
        if (playerFleetPanels[index].Player == playerLobby) {
            playerFleetPanels[index].RemoveShip();
        }
    }

    /// <summary>
    /// Clears every slot holding this player, not just the first match.
    /// </summary>
    public void RemovePlayer(PVPPlayerLobby playerPVP) {
        for(int i = 0; i < playerFleetPanels.Length; i++) {
            if(playerFleetPanels[i].Player == playerPVP) {
                playerFleetPanels[i].RemovePlayer();
            }
        }
    }

    public void RemovePlayer(PVPPlayerLobby playerPVP, int slot) {
        if(playerFleetPanels[slot].Player == playerPVP) {
            playerFleetPanels[slot].RemovePlayer();
        }
    }

    public bool IsPlayerInTeam(PVPPlayerLobby playerPVP) {
        for (int i = 0; i < playerFleetPanels.Length; i++) {
            if (playerFleetPanels[i].Player == playerPVP) {
                return true;
            }
        }
        return false;
    }

    public PVPPlayerLobby GetPlayer(int slot) {
        return playerFleetPanels[slot].Player;
    }

    public void UpdateReady(int slotIndex) {
        playerFleetPanels[slotIndex].UpdateReady();
    }

    /// <summary>
    /// True only when a slot held by the player has a ship and that ship fits the budget.
    /// </summary>
    public bool IsPlayerCanReady(PVPPlayerLobby playerPVP) {
        for(int i = 0; i < playerFleetPanels.Length; i++) {
            if(playerFleetPanels[i].Player == playerPVP && playerFleetPanels[i].IsHasShip && playerFleetPanels[i].IsInBudget) {
                return true;
            }
        }
        return false;
    }

    public bool IsTeamHasShip() {
        for(int i = 0; i < playerFleetPanels.Length; i++) {
            if(playerFleetPanels[i].IsHasShip == true) {
                return true;
            }
        }
        return false;
    }


    #region LobbyTeamPanel
    /// <summary>
    /// Uses only the local player's slot index, not its team, and skips an observer whose slot
    /// index is -1.
    /// </summary>
    public void OnCloseLoadOutPopup() {
        PVPMenuController pVPMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
        if((int)pVPMenuController.PlayerPVP.Position.slotIndex != -1) {
            playerFleetPanels[(int)pVPMenuController.PlayerPVP.Position.slotIndex].OnPressRemoveShip();
        }
    }

    public void OnPlayerJoined(int slot, PVPPlayerLobby playerLobby) {
        playerFleetPanels[slot].OnPlayerJoined(playerLobby);
    }

    /// <summary>
    /// Runs on every slot so the cost text and in-budget flags follow a change of budget.
    /// </summary>
    public void UpdateFleetCost() {
        for (int i = 0; i < playerFleetPanels.Length; i++) {
            playerFleetPanels[i].UpdateFleetCost();
        }
    }
    #endregion
}
