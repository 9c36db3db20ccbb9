/*
 * Shows one team slot in the PVP lobby: the occupying player's name, their single ship, that
 * ship's cost against the match budget, a ready marker and a ping readout, along with join,
 * observer, add/remove ship and host-option buttons. Init empties the slot and wires the buttons.
 * A join press or OnPlayerJoined fills the slot, AddShip and RemoveShip change the ship, and
 * RemovePlayer empties it again. The player, isHasShip and isInBudget fields hold the slot's
 * state, which LobbyTeamPanel reads when deciding readiness. UpdateFleetCost and UpdateReady are
 * rerun after ship changes so the cost text and ready marker follow.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class LobbyPlayerFleetPanel : MonoBehaviour
{
    private const string MS = "metric_milisecondshort"; 
    private const string AVAILABLE_TEXT = "fleet_availableslot"; 

    [Header("UIElements")]
    [SerializeField] private TextMeshProUGUI playerNameText;
    [SerializeField] private TextMeshProUGUI fleetCostText;    
    [SerializeField] private TextMeshProUGUI readyText;
    [SerializeField] private TextMeshProUGUI pingText;
    [SerializeField] private TextMeshProUGUI shipNameText;
    [SerializeField] private Image pwifiIcon;
    [SerializeField] private ShipSlotToggle shipIcon;

    [SerializeField] private Button addShipButton;
    [SerializeField] private Button removeShipButton;
    [SerializeField] private Button joinButton;
    [SerializeField] private Button moveToObserverButton;
    [SerializeField] private Button hostOptionButton;

    private int currentTeamIndex;
    private int currentSlotIndex;

    private bool isHasShip;
    private bool isInBudget;
    private PVPPlayerLobby player;

    private StringBuilder sb;
    private float currentIntervalTime = 0f;
    private readonly static int UPDATE_INTERVAL = 1;

    public PVPPlayerLobby Player { get => player; set => player = value; }
    public bool IsHasShip { get => isHasShip; set => isHasShip = value; }
    public bool IsInBudget { get => isInBudget; set => isInBudget = value; }

    /// <summary>
    /// Filled in Start. UpdateFleetCost indexes it with GameSettings.maximumCost, the list index
    /// that CreateMatchPanel stores.
    /// </summary>
    private PVPMenuController.PVP_SHIP_BUDGET[] budgetEnums;

    public void Start() {
        sb = new StringBuilder(10);

        budgetEnums = (PVPMenuController.PVP_SHIP_BUDGET[])System.Enum.GetValues(typeof(PVPMenuController.PVP_SHIP_BUDGET));
    }

    public void Update() {
        // Unscaled time keeps the ping refreshing even when the time scale is changed or zero. The
        // counter is reset to zero rather than reduced, so refreshes come slightly more than a
        // second apart.
        currentIntervalTime += Time.unscaledDeltaTime;

        // Update Ping every second
        if(currentIntervalTime > UPDATE_INTERVAL) {
            // Skips the refresh when the ping text is hidden or the slot is empty, but the counter
            // is still reset below.
            if(pingText.gameObject.activeInHierarchy && player != null) {
                sb.Clear();
                sb.Append(player.Ping.ToString());
                sb.Append(LocalizationManager.Inst.GetLocalizedValue(MS));
                pingText.text = sb.ToString();
            }
            currentIntervalTime = 0f;
        }
    }

    #region LobbyPlayerFleetPanel
    /// <summary>
    /// Puts the slot in its empty state: placeholder name and ship, and only the join button
    /// visible. The team and slot indices kept here are what OnPressJoin later writes into the
    /// player's position.
    /// </summary>
    public void Init(int teamIndex, int slotIndex) {
        currentTeamIndex = teamIndex;
        currentSlotIndex = slotIndex;

        playerNameText.SetText(LocalizationManager.Inst.GetLocalizedValue(AVAILABLE_TEXT));

        if(shipNameText != null) {
            shipNameText.SetText("-");
        }

        UpdateFleetCost();
        
        if (addShipButton.gameObject.activeInHierarchy)
        {
            addShipButton.gameObject.SetActive(false);
        }

        if (removeShipButton.gameObject.activeInHierarchy)
        {
            removeShipButton.gameObject.SetActive(false);
        }

        if (moveToObserverButton.gameObject.activeInHierarchy)
        {
            moveToObserverButton.gameObject.SetActive(false);
        }

        if (!joinButton.gameObject.activeInHierarchy)
        {
            joinButton.gameObject.SetActive(true);
        }

        if(hostOptionButton.gameObject.activeInHierarchy) {
            hostOptionButton.gameObject.SetActive(false);
        }


        joinButton.onClick.AddListener(() => {OnPressJoin(); });
        moveToObserverButton.onClick.AddListener(() => { OnPressMoveToObserver(); });
        addShipButton.onClick.AddListener(() => { OnPressAddShip(); });
        removeShipButton.onClick.AddListener(() => { OnPressRemoveShip(); });
        // The lambda passes its own button so the host menu can be placed at that button's
        // position.
        hostOptionButton.onClick.AddListener(() => { OnPressHostOption(hostOptionButton); });
    }

    public void SetShowPing(bool isShow) {
        if(pwifiIcon.gameObject.activeInHierarchy != isShow) {
            pwifiIcon.gameObject.SetActive(isShow);
        }

        if(pingText.gameObject.activeInHierarchy != isShow) {
            pingText.gameObject.SetActive(isShow);
        }
    }

    /// <summary>
    /// An empty slot is first claimed for playerPVP through OnPlayerJoined, which sets player. The
    /// SetShowPing call below reads player, so this order matters.
    /// </summary>
    public void AddShip(PVPPlayerLobby playerPVP, ShipData shipData) {
        if(player == null) {
            OnPlayerJoined(playerPVP);
        }

        // A non-empty OriginId selects the framed sprite. Without an OriginId the slot message
        // shows instead, unless the ship is marked obsolete.
        bool isFrameSprite = !string.IsNullOrEmpty(shipData.OriginId);

        if(shipNameText != null) {
            shipNameText.SetText(LocalizationManager.Inst.GetLocalizedValue(shipData.ShipName));
        }

        shipIcon.Setup(shipData, -1, false, ShipSlotToggleState.ViewOnly, true, isFrameSprite, isHideMagnifyButton: true);
        shipIcon.EnableFrameSprite(isFrameSprite);
        shipIcon.EnableSlotMsg(!isFrameSprite && !shipData.isObsolete);
        shipIcon.UpdateShipCostText();

        // Ping is shown on the slot whose player the local client has input authority over, and on
        // every filled slot when the runner is the shared-mode master client.
        SetShowPing(player.HasInputAuthority || player.Runner.IsSharedModeMasterClient);
        UpdateFleetCost();

        // Only the client with input authority over this slot's player gets a remove button.
        removeShipButton.gameObject.SetActive(playerPVP.Object.HasInputAuthority);
        addShipButton.gameObject.SetActive(false);

        isHasShip = true;
        UpdateReady();
    }

    public void RemoveShip() {
        if (shipNameText != null) {
            shipNameText.SetText("-");
        }

        ResetShipIconOnRemove();
    }

    public void RemovePlayer() {
        // RemoveShip shows the add button through ResetShipIconOnRemove. The block below hides it
        // again, because an empty slot only offers join.
        RemoveShip();
        playerNameText.SetText(LocalizationManager.Inst.GetLocalizedValue(AVAILABLE_TEXT));
        pingText.text = "-";
        shipIcon.UpdateShipCostText();

        // player must still be set here, since its Runner decides ping visibility; it is cleared
        // on the next line.
        SetShowPing(player.Runner.IsSharedModeMasterClient);
        player = null;
        UpdateFleetCost();
        
        if (addShipButton.gameObject.activeInHierarchy)
        {
            addShipButton.gameObject.SetActive(false);
        }

        if (removeShipButton.gameObject.activeInHierarchy)
        {
            removeShipButton.gameObject.SetActive(false);
        }

        if (moveToObserverButton.gameObject.activeInHierarchy)
        {
            moveToObserverButton.gameObject.SetActive(false);
        }

        if(hostOptionButton.gameObject.activeInHierarchy) {
            hostOptionButton.gameObject.SetActive(false);
        }

        if (!joinButton.gameObject.activeInHierarchy)
        {
            joinButton.gameObject.SetActive(true);
        }
    }

    public void UpdateFleetCost() {
        int currentFleetCost = 0;

        if(shipIcon.ShipData != null) {
            currentFleetCost += shipIcon.ShipData.ShipCost;
        }

        PVPMenuController pVPMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
        PVPMenuController.PVP_SHIP_BUDGET maxBudget = budgetEnums[pVPMenuController.GameSettings.maximumCost];

        // The text reads "cost / budget", e.g. "3,000 / 5,000". For a zero or negative budget
        // entry, the right side is the localized "pvp_setup_" name instead of a number.
        fleetCostText.text = currentFleetCost.ToString("N0") + " / " + (((int)maxBudget) > 0 ? ((int)maxBudget).ToString("N0") : LocalizationManager.Inst.GetLocalizedValue("pvp_setup_" + System.Enum.GetName(typeof(PVPMenuController.PVP_SHIP_BUDGET), maxBudget)));

        // The budget test is strict: 3,000 against 5,000 passes and is styled palegold2, while
        // 5,000 against 5,000 fails and is styled red2. A negative budget value passes for any
        // cost, and a budget of exactly 0 fails both tests.
        if(currentFleetCost < (int)maxBudget || (int)maxBudget < 0) {
            isInBudget = true;
            fleetCostText.textStyle = TMP_Settings.defaultStyleSheet.GetStyle("palegold2");
        }
        else {
            isInBudget = false;
            fleetCostText.textStyle = TMP_Settings.defaultStyleSheet.GetStyle("red2");
        }
    }

    /// <summary>
    /// Shared final step for removing a ship: clears the icon, swaps the remove button for add,
    /// clears isHasShip, then recomputes cost and ready so both drop back.
    /// </summary>
    private void ResetShipIconOnRemove() {
        shipIcon.Setup(null, -1, false, ShipSlotToggleState.ViewOnly, true, true, isHideMagnifyButton: true);
        shipIcon.EnableSlotMsg(false);
        shipIcon.UpdateShipCostText();

        removeShipButton.gameObject.SetActive(false);
        addShipButton.gameObject.SetActive(true);
        isHasShip = false;
        UpdateFleetCost();
        UpdateReady();
    }

    public void UpdateReady() {
        bool isReady = IsReady();
        readyText.gameObject.SetActive(isReady);
    }

    /// <summary>
    /// Ready needs both a ship in this slot and the player's own ready flag.
    /// </summary>
    private bool IsReady() {
        if(!isHasShip) {
            return false;
        }
        return player != null && player.IsReady;
    }

    #endregion

    #region OnPress
    /// <summary>
    /// Claims this slot for the local player by writing the team and slot, cast to sbyte, into its
    /// Position. Name and buttons are set here directly rather than through OnPlayerJoined, so the
    /// host-option button is left as it was.
    /// </summary>
    private void OnPressJoin() {
        PVPMenuController pVPMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
        PVPPosition position = new PVPPosition();
        position.teamIndex = (sbyte)currentTeamIndex;
        position.slotIndex = (sbyte)currentSlotIndex;
        pVPMenuController.PlayerPVP.Position = position;

        player = pVPMenuController.PlayerPVP;
        playerNameText.SetText(pVPMenuController.PlayerPVP.PlayerName);

        if(joinButton.gameObject.activeInHierarchy) {
            joinButton.gameObject.SetActive(false);
        }
        if(!moveToObserverButton.gameObject.activeInHierarchy) {
            moveToObserverButton.gameObject.SetActive(true);
        }

        if (!addShipButton.gameObject.activeInHierarchy)
        {
            addShipButton.gameObject.SetActive(true);
        }
    }

    private void OnPressMoveToObserver() {
        // The remove button is only visible to the slot's owner, so the ship is only removed when
        // the local player has one here.
        if(removeShipButton.gameObject.activeInHierarchy) {
            OnPressRemoveShip();
        }
        PVPMenuController pVPMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
        PVPPosition position = new PVPPosition();
        // -1 in both indices marks the player as outside any slot.
        // LobbyTeamPanel.OnCloseLoadOutPopup checks slotIndex against -1.
        position.teamIndex = -1;
        position.slotIndex = -1;
        pVPMenuController.PlayerPVP.Position = position;
        pVPMenuController.MatchLobbyPanel.SetReady(false);
    }

    private void OnPressAddShip() {
        shipIcon.EnableFrameSprite(false);
        shipIcon.EnableSlotMsg(true);
        PVPMenuController pVPMenuController = SceneController.Inst.GetGameController<PVPMenuController>();

        // Writes an empty placeholder ship before the loadout picker opens for this team. It
        // differs from the one written in OnPressRemoveShip only in isObsolete, which is false
        // here.
        ShipData newShipData = new ShipData();
        newShipData.OriginId = "";
        newShipData.FrameId = 0;
        newShipData.ShipName = "";
        newShipData.isObsolete = false;
        player.PlayerShipData = new PVPShipData(newShipData);

        pVPMenuController.OnOpenSelectShipLoadout(currentTeamIndex);
    }

    public void OnPressRemoveShip() {
        // Only the client with input authority may clear the ship; other clients return without
        // changes.
        if (!player.HasInputAuthority)
        {
            return;
        }
        PVPMenuController pVPMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
        ShipData newShipData = new ShipData();
        newShipData.OriginId = "";
        newShipData.FrameId = 0;
        newShipData.ShipName = "";
        newShipData.isObsolete = true;
        player.PlayerShipData = new PVPShipData(newShipData);
        // Ready is cleared, since a player without a ship cannot count as ready.
        pVPMenuController.MatchLobbyPanel.SetReady(false);
        ResetShipIconOnRemove();
    }

    public void OnPlayerJoined(PVPPlayerLobby playerLobby) {
        player = playerLobby;
        playerNameText.SetText(player.PlayerName);
        if (joinButton.gameObject.activeInHierarchy)
        {
            joinButton.gameObject.SetActive(false);
        }

        // Set Host Option
        PVPMenuController pVPMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
        // The host-option button appears only when the local runner is the shared-mode master
        // client and this slot belongs to another player.
        if(pVPMenuController.PlayerPVP.Runner.IsSharedModeMasterClient && pVPMenuController.PlayerPVP != player) {
            if(!hostOptionButton.gameObject.activeInHierarchy) {
                hostOptionButton.gameObject.SetActive(true);
            }
        }
        else {
            if(hostOptionButton.gameObject.activeInHierarchy) {
                hostOptionButton.gameObject.SetActive(false);
            }
        }
    }

    public void OnPressHostOption(Button button) {
        PVPMenuController pVPMenuController = SceneController.Inst.GetGameController<PVPMenuController>();
        pVPMenuController.MatchLobbyPanel.OpenHostOption(player, button.transform.position);
    }
    #endregion
}
