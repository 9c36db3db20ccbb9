/*
 * Lets the player pick one of eight escort commands for a ship and shows the chosen command's
 * icon. ClickCommandButton turns a button index into an escort skill ID, updates the icon, stores
 * the ID for playerShipID and closes the list; UpdateCurrentCommandIcon shows the stored ID. Icons
 * are taken from commandImageIcons by position, so it needs at least eight entries.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TravelShipSlot : ShipSlotToggle
{
    [SerializeField] private Image[] commandImageIcons;
    [SerializeField] private UiTransitionComponent commandListUiTransition;
    [SerializeField] private Toggle commandListToggle;
    /// <summary>
    /// Key under which the chosen command is stored and read in Airship.
    /// </summary>
    [SerializeField] private int playerShipID;
    [SerializeField] private Image currentCommandImage;

    public int PlayerShipId
    {
        get { return playerShipID; }
        set { playerShipID = value; }
    }

    public void OnClickCommandToggle(bool isOn)
    {
        if (isOn)
        {
            commandListUiTransition.PlayTransitionIn(null, false);
        }
        else
        {
            commandListUiTransition.PlayTransitionOut(null, true);
        }
    }

    /// <summary>
    /// Unlike adding a listener, this drops every earlier listener on the inherited toggle,
    /// including ones added elsewhere, before adding callback.
    /// </summary>
    public void SetToggleListener(UnityAction<bool> callback)
    {
        toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener(callback);
    }

    /// <summary>
    /// Switches the command list toggle off; ClickCommandButton calls this after storing a choice.
    /// </summary>
    public void ForceCloseCommandList()
    {
        commandListToggle.isOn = false;
    }

    public void UpdateCurrentCommandIcon()
    {
        var id = PlayerManager.Inst.Airship.GetShipEscortCommandId(playerShipID);
        UpdateCommandIconSprite(id);
    }

    enum EscortCommand
    {
        Board,
        FullAssault,
        EvasiveAssault,
        FullEvasion,
        SternRake,
        Outmanuever,
        Retreat,
        Regroup,
    }

    /// <summary>
    /// Button indexes 0 to 6 each map to their own skill ID; 7 and any other value map to 388. For
    /// example, button 3 stores 1317 and shows icon 3.
    /// </summary>
    public void ClickCommandButton(int command)
    {
        var escortSkillID = -1;
        switch (command)
        {
            case 0:
                escortSkillID = 337;
                break;
            case 1:
                escortSkillID = 21;
                break;
            case 2:
                escortSkillID = 41;
                break;
            case 3:
                escortSkillID = 1317;
                break;
            case 4:
                escortSkillID = 71;
                break;
            case 5:
                escortSkillID = 81;
                break;
            case 6:
                escortSkillID = 91;
                break;
            case 7:
            default:
                escortSkillID = 388;
                break;
        }

        UpdateCommandIconSprite(escortSkillID);
        
        PlayerManager.Inst.Airship.SetShipEscortCommandId(playerShipID, escortSkillID);
        ForceCloseCommandList();
    }

    /// <summary>
    /// Reverse of ClickCommandButton's mapping, with 31 also showing icon 3; any unlisted ID shows
    /// icon 7.
    /// </summary>
    private void UpdateCommandIconSprite(int escortSkillID)
    {
        Sprite sprite = null;
        switch (escortSkillID)
        {
            case 337:
                sprite = commandImageIcons[0].sprite;
                break;
            case 21:
                sprite = commandImageIcons[1].sprite;
                break;
            case 41:
                sprite = commandImageIcons[2].sprite;
                break;
            case 31:
            case 1317:
                sprite = commandImageIcons[3].sprite;
                break;
            case 71:
                sprite = commandImageIcons[4].sprite;
                break;
            case 81:
                sprite = commandImageIcons[5].sprite;
                break;
            case 91:
                sprite = commandImageIcons[6].sprite;
                break;
            case 388:
            default:
                sprite = commandImageIcons[7].sprite;
                break;
        }
        currentCommandImage.sprite = sprite;
    }

}
