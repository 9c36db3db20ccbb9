/*
 * A full-screen hangar popup that lists the player's ships, shows one ship's stats, officers and
 * cargo, and in the port scene lets the player reassign the flagship and two escorts or send,
 * recall and rename ships. OpenPopup sets isInPort from the active scene, builds the current page
 * of slot toggles with CreateShipLists, and after the transition in sets the header and the three
 * fleet slot toggles. Turning a slot toggle on calls OnSelectShipIndex, which fills every tab and
 * rewires the change, send, abort, warehouse and rename handlers with closures that capture the
 * ship index. A change goes through PlayerManager, marks its data changed, triggers an autosave
 * and rebuilds the list. Update polls ships in transit, finishes each transfer once its arrival
 * tick has passed, and refreshes the countdowns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShipsRosterPanel : BaseFullScreenPopup
{
    [SerializeField] private Canvas canvasObject;
    [SerializeField] private TextMeshProUGUI hangarText;
    [SerializeField] private TextMeshProUGUI shipNameText;
    [SerializeField] private TMP_InputField shipNameInputField;
    [SerializeField] private TextMeshProUGUI shipClassText;
    [SerializeField] private Button changeAirshipButton;
    [SerializeField] private Button sendAirshipButton;
    [SerializeField] private Button abortSendButton;
    [SerializeField] private OpenWarehouseButton openWarehouseButton;
    [SerializeField] private TextMeshProUGUI hangarSizeAndFleetText;
    
    [Header("Ship Slot Section")]
    [SerializeField] private ShipSlotToggle currentFlagShip;
    [SerializeField] private ShipSlotToggle currentFirstEscortShip;
    [SerializeField] private ShipSlotToggle currentSecondEscortShip;
    [SerializeField] private ShipSlotToggle shipSlotToggleTemplate;
    [SerializeField] private RectTransform shipSlotGroup;
    [SerializeField] private PagingRow pagingRow;
    /// <summary>
    /// Cells per page, the undo cell included; CreateShipLists uses it both to size pages and as
    /// its loop bound.
    /// </summary>
    [SerializeField] private int MAX_PAGE_INVENTORY = 16;

    [Header("Viewport mode")]
    [SerializeField] private GameObject portraitButton;
    [SerializeField] private GameObject blueprintButton;
    [SerializeField] private GameObject shipRenderingImage;
    [SerializeField] private GameObject portraitBG;
    
    [Header("Ship Sprite Redering")]
    [SerializeField] private ShipRendererSprite shipRendererSprite;
    
    [Header("Ship Grid Panel")]
    [SerializeField] private ShipGridPanel shipGridPanel;
    
    [Header("Ship Information Tab")]
    [SerializeField] private RectTransform tabGroup;
    [SerializeField] private Toggle defualtTab;
    [SerializeField] private List<GameObject> tabObjList;
    
    [Header("Overview")]
    [SerializeField] private TextMeshProUGUI healthText;
    [SerializeField] private TextMeshProUGUI energyText;
    [SerializeField] private TextMeshProUGUI ammunitionText;
    [SerializeField] private TextMeshProUGUI crewText;
    [SerializeField] private TextMeshProUGUI supplyText;
    [SerializeField] private TextMeshProUGUI maxSpeedText;
    [SerializeField] private TextMeshProUGUI shieldText;
    [SerializeField] private TextMeshProUGUI porpulsionText;
    [SerializeField] private TextMeshProUGUI firePowerText;
    [SerializeField] private TextMeshProUGUI moraleText;
    [SerializeField] private TextMeshProUGUI cargoSlotText;
    [SerializeField] private TextMeshProUGUI maxTurnText;
    [SerializeField] private TextMeshProUGUI dryWeightText;
    [SerializeField] private TextMeshProUGUI repairTeamText;
    
    [Header("Info")]
    [SerializeField] private TextMeshProUGUI airframeText;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI LBHText;
    [SerializeField] private TextMeshProUGUI launchText;
    [SerializeField] private TextMeshProUGUI totalGridText;
    [SerializeField] private TextMeshProUGUI BWRText;
    [SerializeField] private TextMeshProUGUI KCText;
    
    [Header("Ship fleet power")]
    [SerializeField] private TextMeshProUGUI playerFleetPower;
    [SerializeField] private TextMeshProUGUI selectShipFleetPower;

    [Header("Officers")]
    [SerializeField] private RectTransform officerGroup;
    [SerializeField] private RectTransform officerTemplate;
    
    [Header("Cargo")]
    [SerializeField] private InventoryPanelV2 inventoryPanel;

    [Header("Rebuild RectTransform List")]
    [SerializeField] private RectTransform[] rebuildRectTransformList;

    [Header("Sending Airship Countdown")]
    [SerializeField] private GameObject sendingAirshipGroup;
    [SerializeField] private TextMeshProUGUI enrouteLocationText;
    [SerializeField] private TextMeshProUGUI countdownTimeText;
    
    /// <summary>
    /// Which fleet slot the list is choosing a ship for. It is set from an int in
    /// OnSwitchCurrentSelectedShip, and any value other than Flagship puts an undo cell first on
    /// each page.
    /// </summary>
    private ShipSelectedMode currentSelectedShip = ShipSelectedMode.Flagship;
    /// <summary>
    /// True only when the active scene is named "PORT". It gates every fleet change, the
    /// hangar-space checks and the port header.
    /// </summary>
    private bool isInPort = false;
    private List<OfficerSlotButton> officerSlotButtons;
    private List<ShipSlotToggle> shipSlotToggles;
    /// <summary>
    /// The regular slot toggle that was last turned on. The abort and send callbacks and the
    /// countdown in Update read it. It stays null until a regular ship cell is chosen, and the undo
    /// cell never updates it.
    /// </summary>
    private ShipSlotToggle currentShipSelected;
    /// <summary>
    /// Index of the last page. It is recomputed on every CreateShipLists call and handed to
    /// pagingRow.
    /// </summary>
    int maxPage;

    protected override void Awake()
    {
        base.Awake();
        // Created here rather than at first use because CreateShipLists clears this list before it
        // fills it.
        shipSlotToggles = new();
        // pagingRow calls CreateShipLists again on a page change, so only the current page's cells
        // ever exist.
        pagingRow.SetupOnUpdatePage(CreateShipLists);
    }

    public override void OpenPopup()
    {
        base.OpenPopup();
        mainUiTransition.PlayTransitionIn(() => {
            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("031");
            
            if (isInPort)
            {
                // -1 means there is no destination. Integer division by 100000 picks ids from
                // 100000 to 199999, and subtracting 100000 gives the port index: for example
                // 100007 gives 7.
                if(PlayerManager.Inst.Profile.DestinationLocationId != -1 && PlayerManager.Inst.Profile.DestinationLocationId / 100000 == 1){
                    // From port
                    int portIndex = PlayerManager.Inst.Profile.DestinationLocationId - 100000;
                    string streamAssetName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portIndex);
                    hangarText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_header") + " - " + LocalizationManager.Inst.GetLocalizedValue(streamAssetName);
                }
                changeAirshipButton.gameObject.SetActive(true);
                currentFlagShip.Toggle.interactable = true;
                currentFirstEscortShip.Toggle.interactable = true;
                currentSecondEscortShip.Toggle.interactable = true;
                // In port the flagship slot starts selected, so the list opens in flagship mode's
                // view.
                currentFlagShip.Select();
            }
            else
            {
                hangarText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_myroster");
                changeAirshipButton.gameObject.SetActive(false);
                // Out of port the fleet slots are unticked and locked, so the panel only views the
                // roster and never edits the fleet.
                currentFlagShip.Toggle.interactable = false;
                currentFirstEscortShip.Toggle.interactable = false;
                currentSecondEscortShip.Toggle.interactable = false;
                currentFlagShip.Toggle.isOn = false;
                currentFirstEscortShip.Toggle.isOn = false;
                currentSecondEscortShip.Toggle.isOn = false;
            }

            defualtTab.isOn = true;
            
            SwitchToPortraitMode();
            RebuildShipInformationTab();
            UpdateHangarSizeAndFleetText();
            
            // The header and slot contents change above, so these layouts are rebuilt now rather
            // than on the next layout pass.
            foreach (var i in rebuildRectTransformList) {
                LayoutRebuilder.ForceRebuildLayoutImmediate(i);
            }
        });
        
        // Assigned before CreateShipLists below reads it to decide the port grouping and the slot
        // states.
        isInPort = SceneManager.GetActiveScene().name == "PORT";
        playerFleetPower.SetText(PlayerManager.Inst.Airship.PlayerFleetPower.ToString());
        // Reopening the popup always builds from the first page, whatever page was shown last.
        pagingRow.ResetCurrentPage();
        CreateShipLists();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        
        shipRendererSprite.DestroyShip();
        
        mainUiTransition.PlayTransitionOut();
    }
    
    public void OnSwitchCurrentSelectedShip(int shipSelectedMode)
    {
        currentSelectedShip = (ShipSelectedMode)shipSelectedMode;
        CreateShipLists();
    }
    
    public void CreateShipLists()
    {
        // Guards calls from pagingRow or a toggle before the player data exists.
        if(PlayerManager.Inst == null) return;
        
        shipSlotToggles.Clear();
        // ClearChildren keeps children whose names start with "*". Unity's Destroy is deferred to
        // the end of the frame, so old cells remain children until then.
        ClearChildren(shipSlotGroup);
        
        // An escort index of -1 means the slot is empty. Filled slots are set up in the loop
        // below, which only visits ships that exist.
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex == -1)
        {
            currentFirstEscortShip.Setup(null, -1, isInPort, ShipSlotToggleState.Empty, showFleetPower: true);
        }
        
        if (PlayerManager.Inst.Profile.SecondEscortShipIndex == -1)
        {
            currentSecondEscortShip.Setup(null, -1, isInPort, ShipSlotToggleState.Empty, showFleetPower: true);
        }
        
        bool undo = currentSelectedShip != ShipSelectedMode.Flagship;
        // Copied so the RemoveAt calls below do not change the list that AllAvailableShips
        // returns.
        List<ShipData> AllAirship = new (PlayerManager.Inst.Airship.AllAvailableShips());
        List<ShipData> sortedShipData = new();
        
        // Setup current selected ships
        for (int i = AllAirship.Count - 1; i >= 0; i--)
        {
            // Profile indices refer to positions in AllShipsData, not in the available list, so
            // each ship is looked up there. IndexOf gives -1 for a ship that is not found.
            int index = PlayerManager.Inst.Airship.AllShipsData().IndexOf(AllAirship[i]);

            if (PlayerManager.Inst.Profile.ActiveShip == index)
            {
                currentFlagShip.Setup(AllAirship[i], index, isInPort, ShipSlotToggleState.ViewOnly, showFleetPower: true);
            }
            else if (PlayerManager.Inst.Profile.FirstEscortShipIndex == index)
            {
                currentFirstEscortShip.Setup(AllAirship[i], index, isInPort, ShipSlotToggleState.ViewOnly, showFleetPower: true);
            }
            else if (PlayerManager.Inst.Profile.SecondEscortShipIndex == index)
            {
                currentSecondEscortShip.Setup(AllAirship[i], index, isInPort, ShipSlotToggleState.ViewOnly, showFleetPower: true);
            }

            // Fleet ships move into the front group. The loop runs backwards so RemoveAt never
            // shifts an element that has not been visited yet.
            if (index == PlayerManager.Inst.Profile.ActiveShip ||
                index == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
                index == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                sortedShipData.Add(AllAirship[i]);
                AllAirship.RemoveAt(i);
            }
        }

        // Setup ship in current location
        if (isInPort)
        {
            // In port the current location point is read as a port, and its PortID is what ships'
            // locations are compared to.
            PortLocationPoint port = PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint;
            for (int i = AllAirship.Count - 1; i >= 0; i--)
            {
                int index = PlayerManager.Inst.Airship.AllShipsData().IndexOf(AllAirship[i]);
                var detailData = PlayerManager.Inst.Airship.AllShipDetailData()[index];
                // TimeTransferred at or below zero means the ship is not in transit. Docked ships
                // at this port join the fleet ships at the front of the list.
                if (detailData.TimeTransferred <= 0 && detailData.Location.LocationId == port.PortID)
                {
                    sortedShipData.Add(AllAirship[i]);
                    AllAirship.RemoveAt(i);
                }
            }
        }
        
        // Each group is sorted by class on its own, so fleet and local ships always come before
        // ships elsewhere, whatever their class.
        sortedShipData.Sort(ShipData.CompareClass);
        AllAirship.Sort(ShipData.CompareClass);
        sortedShipData.AddRange(AllAirship);
        
        // With the undo slot occupying the first cell of each page, only 15 ships fit per page, so
        // the last page index is (Count - 1) / 15. Example: 16 ships with undo needs pages 0 and 1,
        // while 16 ships without undo fit on page 0.
        int shipsPerPage = undo ? MAX_PAGE_INVENTORY - 1 : MAX_PAGE_INVENTORY;
        // With no ships, (0 - 1) / 16 truncates toward zero to 0, so an empty roster still has one
        // page. With 33 ships and no undo, 32 / 16 gives pages 0 to 2.
        maxPage = (sortedShipData.Count - 1) / shipsPerPage;
        pagingRow.ReloadMaxpage(maxPage, false);
        
        // The loop bound is the full page size even in undo mode, because cell 0 then holds the
        // undo entry instead of a ship.
        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            if (undo && i == 0)
            {
                GenerateUndo();
                continue;
            }
            
            // In undo mode every page shows one ship fewer than MAX_PAGE_INVENTORY, so the lookup
            // is page * 15 + i - 1. Example: page 1, i = 1 gives lookup 15.
            int lookup = undo ? i - 1 + (pagingRow.CurrentPage * shipsPerPage) : i + (pagingRow.CurrentPage * MAX_PAGE_INVENTORY);
            // Past the last ship the method returns, leaving the last page partly filled; nothing
            // runs after the loop.
            if (lookup > sortedShipData.Count - 1)
            {
                return;
            }

            int index = PlayerManager.Inst.Airship.AllShipsData().IndexOf(sortedShipData[lookup]);

            GenerateShipView(sortedShipData[lookup], index);
        }
    }

    /// <summary>
    /// Builds the undo cell, which stands for "no ship" for the escort slot being edited.
    /// </summary>
    private void GenerateUndo()
    {
        ShipSlotToggle title = Instantiate(shipSlotToggleTemplate, shipSlotGroup);
        title.gameObject.SetActive(true);
        title.name = "Title Undo";
        
        title.Setup(null, -1, isInPort, ShipSlotToggleState.Undo, showFleetPower: true);

        // While on, the toggle is made non-interactable, so clicking it again cannot turn it off;
        // another cell must be chosen instead.
        title.AddToggleListener((isOn) =>
        {
            if (isOn)
            {
                OnSelectShipIndex(-1);
            }

            title.Toggle.interactable = !isOn;
        });
        // Selected as soon as it is made, so the undo cell is the choice unless a later ship cell
        // on this page is selected.
        title.Select();
    }
    
    /// <summary>
    /// Builds one ship cell. The listener captures this cell and its AllShipsData index for later
    /// clicks.
    /// </summary>
    private void GenerateShipView(ShipData ship, int index)
    {
        ShipSlotToggle title = Instantiate(shipSlotToggleTemplate, shipSlotGroup);
        title.gameObject.SetActive(true);
        title.name = "Title " + index;
        
        title.Setup(ship, index, isInPort, ShipSlotToggleState.Normal, showFleetPower: true);

        title.AddToggleListener((isOn) =>
        {
            if (isOn)
            {
                // Recorded before OnSelectShipIndex so the abort and send callbacks it wires refer
                // to this cell.
                currentShipSelected = title;
                OnSelectShipIndex(index);
            }

            title.Toggle.interactable = !isOn;
        });
        // Only regular cells are tracked, so Update polls transit timers for ships on the current
        // page alone.
        shipSlotToggles.Add(title);
        
        // Preselects the ship that already fills the slot being edited, but only if that ship
        // falls on the current page.
        if (PlayerManager.Inst.Profile.ActiveShip == index && currentSelectedShip == ShipSelectedMode.Flagship)
        {
            title.Select();
        }

        if (PlayerManager.Inst.Profile.FirstEscortShipIndex == index && currentSelectedShip == ShipSelectedMode.FirstEscort)
        {
            title.Select();
        }

        if (PlayerManager.Inst.Profile.SecondEscortShipIndex == index && currentSelectedShip == ShipSelectedMode.SecondEscort)
        {
            title.Select();
        }
    }

    /// <summary>
    /// Iterating forward while destroying is safe here because Destroy only takes effect after the
    /// frame, so childCount and the child indices stay fixed during the loop.
    /// </summary>
    private void ClearChildren(Transform _parent)
    {
        Transform childObject = null;
        for (int i = 0; i < _parent.transform.childCount; ++i)
        {
            childObject = _parent.transform.GetChild(i);
            if (!childObject.name.StartsWith("*"))
            {
                Destroy(childObject.gameObject);
            }
        }
    }
    
    private enum ViewportMode {
        Portrait,
        Blueprint
    }

    #region GlobalSetup
    void OnSelectShipIndex(int index)
    {
        // The undo branch configures only the change button and returns, so the stats and tabs
        // keep showing the previously chosen ship.
        if (index == -1) // UNDO BUTTON
        {
            // Change button
            if (currentSelectedShip == ShipSelectedMode.FirstEscort)
            {
                // Removing an escort needs the slot to be occupied and the player to be in port.
                changeAirshipButton.interactable = PlayerManager.Inst.Profile.FirstEscortShipIndex != -1 && isInPort;
            }
            else if (currentSelectedShip == ShipSelectedMode.SecondEscort)
            {
                changeAirshipButton.interactable = PlayerManager.Inst.Profile.SecondEscortShipIndex != -1 && isInPort;
            }

            if (isInPort)
            {
                PortController portController = SceneController.Inst.GetGameController<PortController>();
                int currentHangarSpace = FacilitiesExtension.GetHangarSpace(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portController.CurrentPortLocation.PortID), PlayerManager.Inst.Airship.Location.LocationPoint.BaseId, portController.PortFacilities, out var maxHangarSpace);
                // In port this replaces the value set above: the change is allowed only while the
                // current hangar holds fewer ships than its maximum.
                changeAirshipButton.interactable = currentHangarSpace < maxHangarSpace;
            }

            // Listeners are cleared first so that each click runs exactly one switch for the
            // current mode.
            changeAirshipButton.onClick.RemoveAllListeners();
            changeAirshipButton.onClick.AddListener(() =>
            {
                AkSoundEngine.PostEvent("Play_GUI_Ring_Ship_Bell", CameraManager.Inst.MainCamera.gameObject);
                if (currentSelectedShip == ShipSelectedMode.FirstEscort || currentSelectedShip == ShipSelectedMode.SecondEscort)
                {
                    // Index -1 is passed to SwitchEscort, clearing the escort slot; flagship mode
                    // never builds an undo cell, so it does not reach this point.
                    PlayerManager.Inst.Airship.SwitchEscort(currentSelectedShip, index);
                }
                // over here, we will swap out the item.
                InventoryExtension.RelocationFleetItem();
                PlayerManager.Inst.Airship.SetDataChanged();
                PlayerManager.Inst.Officers.SetDataChanged();
                PlayerManager.Inst.Profile.SetDataChanged();
                PlayerManager.Inst.TriggerAutoSave();
                
                CreateShipLists();
                UpdateHangarSizeAndFleetText();
            });
            
            return;
        }

        // AllShipsData and AllShipDetailData are read with the same index, so they are treated as
        // parallel lists.
        var currentShipData = PlayerManager.Inst.Airship.AllShipsData()[index];
        var currentShipDetailData = PlayerManager.Inst.Airship.AllShipDetailData()[index];

        selectShipFleetPower.SetText(AirframesManager.Inst.GetFleetPowerByID(currentShipData.FrameId).ToString());

        // TimeTransferred holds the arrival time in ticks while a ship is travelling; Update
        // compares it with the server time's ticks.
        bool isInTransfer = currentShipDetailData.TimeTransferred > 0;
        if (sendingAirshipGroup.activeSelf != isInTransfer)
        {
            sendingAirshipGroup.SetActive(isInTransfer);
        }

        // The send button is shown only when the ship is not in transit, and the abort button only
        // when it is.
        if (sendAirshipButton.gameObject.activeSelf == isInTransfer)
        {
            sendAirshipButton.gameObject.SetActive(!isInTransfer);
        }

        if (abortSendButton.gameObject.activeSelf != isInTransfer)
        {
            abortSendButton.gameObject.SetActive(isInTransfer);
        }

        // Sending is allowed only when the ship's cargo item count fits within the space returned
        // through out.
        var isEnoughCargoSpace = InventoryExtension.GetCargoItemsCount(index, out int space) <= space;
        
        sendAirshipButton.interactable = !isInTransfer && isEnoughCargoSpace;

        if (abortSendButton.gameObject.activeSelf)
        {
            // A ship can be recalled only if the hangar at its recorded location has a free place,
            // as decided by CheckCanAbortTransferringShip.
            abortSendButton.interactable = CheckCanAbortTransferringShip(currentShipDetailData);

            if (abortSendButton.interactable)
            {
                abortSendButton.onClick.RemoveAllListeners();
                abortSendButton.onClick.AddListener(() =>
                {
                    PersistencePanel.Inst.OpenConfirmationPanel(
                        LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_header"),
                        LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_description"),
                        LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_abort"),
                        LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_cancel"), () =>
                        {
                            // Passing false skips the arrival handling in FinishShipTranfer.
                            // Invoking the toggle's event again reruns this method to refresh the
                            // panel for the recalled ship.
                            FinishShipTranfer(currentShipSelected, false);
                            currentShipSelected.Toggle.onValueChanged.Invoke(true);
                        });
                });
            }
        }

        if (sendingAirshipGroup.activeSelf)
        {
            // Shows the short name of the transfer destination, localized.
            enrouteLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.ToLocation.LocationId));
        }

        // Setup sprite
        shipRendererSprite.SetupShip(currentShipData, index);

        // A ship outside the fleet can be assigned only in port and only if it is docked at the
        // current base.
        if (PlayerManager.Inst.Profile.ActiveShip != index && PlayerManager.Inst.Profile.FirstEscortShipIndex != index &&
            PlayerManager.Inst.Profile.SecondEscortShipIndex != index)
        {
            changeAirshipButton.interactable = isInPort && currentShipDetailData.Location.LocationId == PlayerManager.Inst.Airship.Location.LocationPoint.BaseId;
        }
        else
        {
            // Ships in the fleet cannot be sent away.
            sendAirshipButton.interactable = false;

            // Since && binds tighter than ||, the grouping means the change is allowed when the
            // chosen ship is not already in the slot being edited. For example, in first-escort
            // mode choosing the flagship allows a swap.
            changeAirshipButton.interactable = isInPort && ((currentSelectedShip == ShipSelectedMode.Flagship && PlayerManager.Inst.Profile.ActiveShip != index) ||
                (currentSelectedShip == ShipSelectedMode.FirstEscort && PlayerManager.Inst.Profile.FirstEscortShipIndex != index ||
                 (currentSelectedShip == ShipSelectedMode.SecondEscort && PlayerManager.Inst.Profile.SecondEscortShipIndex != index)));

            switch (currentSelectedShip)
            {
                // Except that the flagship cannot move into an empty escort slot, which would
                // leave the fleet without a flagship.
                case ShipSelectedMode.FirstEscort when PlayerManager.Inst.Profile.FirstEscortShipIndex == -1 && PlayerManager.Inst.Profile.ActiveShip == index:
                    changeAirshipButton.interactable = false;
                    break;
                case ShipSelectedMode.SecondEscort when PlayerManager.Inst.Profile.SecondEscortShipIndex == -1 && PlayerManager.Inst.Profile.ActiveShip == index:
                    changeAirshipButton.interactable = false;
                    break;
            }
        }

        // A ship in transit can never be assigned, whatever the checks above decided.
        changeAirshipButton.interactable = changeAirshipButton.interactable && !isInTransfer;
        
        // The listener is rewired only when the button is enabled; otherwise the old listener
        // stays but cannot be clicked.
        if (changeAirshipButton.interactable)
        {
            changeAirshipButton.onClick.RemoveAllListeners();
            changeAirshipButton.onClick.AddListener(() =>
            {
                AkSoundEngine.PostEvent("Play_GUI_Ring_Ship_Bell", CameraManager.Inst.MainCamera.gameObject);
                if (currentSelectedShip == ShipSelectedMode.Flagship)
                {
                    // Flagship mode switches the active ship; both escort modes go through
                    // SwitchEscort with the mode and index.
                    PlayerManager.Inst.Airship.SwitchAirship(index);
                }
                else
                {
                    PlayerManager.Inst.Airship.SwitchEscort(currentSelectedShip, index);
                }
                // over here, we will swap out the item.
                InventoryExtension.RelocationFleetItem();
                PlayerManager.Inst.Airship.SetDataChanged();
                PlayerManager.Inst.Officers.SetDataChanged();
                PlayerManager.Inst.Profile.SetDataChanged();
                PlayerManager.Inst.TriggerAutoSave();
                
                CreateShipLists();
                UpdateHangarSizeAndFleetText();
                // The fleet power total is refreshed here because the fleet's make-up has changed.
                playerFleetPower.SetText(PlayerManager.Inst.Airship.PlayerFleetPower.ToString());
            });
        }
        
        // The localization key is built from "ship_class_" plus the airframe class returned for
        // the frame id.
        shipClassText.text = "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("ship_class_" + AirframesManager.Inst.GetAirframeclassByID(currentShipData.FrameId)) + " " + LocalizationManager.Inst.GetLocalizedValue("shipattribute_class") + "</style>";
        
        shipNameText.text = LocalizationManager.Inst.GetLocalizedValue(currentShipData.GetShipName());
        // SetTextWithoutNotify fills the field without raising its events, so the onEndEdit rename
        // handler is not run.
        shipNameInputField.SetTextWithoutNotify(LocalizationManager.Inst.GetLocalizedValue(currentShipData.GetShipName()));

        // Grid
        shipGridPanel.SetupAirshipPointer(shipRendererSprite.airshipPointer);
        // The blueprint grid is sized from the rendered airship's width and length, then shows its
        // parts.
        shipGridPanel.GenerateGrid(shipRendererSprite.airship.GetShipWidth(), shipRendererSprite.airship.GetShipLength(), false);
        shipGridPanel.SetupButtonsGridListener();
        shipGridPanel.ChangeDisplayMode(ShipGridPanel.GridDisplayMode.Parts);
        shipGridPanel.SetupPartList(shipRendererSprite.shipPartData);
        
        // Setup databind
        shipRendererSprite.airship.ResourceSystem.UpdateResource(0f);
        if (SceneController.Inst != null)
            SceneController.Inst.GetCurrentGameMode();
        
        // Overview
        healthText.text = "<style=\"gray2\">" + shipRendererSprite.airship.ResourceSystem.AllPartIntegrity.ToString("N0") + " / " + shipRendererSprite.airship.PerformanceSystem.GetTotalHitPoint().ToString("N0") + "</style>";
        energyText.text = "<style=\"gray2\">" + shipRendererSprite.airship.PerformanceSystem.GetTotalPowerStorage().ToString("N0") +" / " + shipRendererSprite.airship.PerformanceSystem.GetTotalPowerStorage().ToString("N0") + " (+" + shipRendererSprite.airship.PerformanceSystem.GetTotalPowerRefill().ToString("N0") + ")</style>";
        ammunitionText.text = "<style=\"gray2\">" + shipRendererSprite.airship.ResourceSystem.GetCurrentAmmo().ToString("N0") +" / " + shipRendererSprite.airship.PerformanceSystem.CurrentAmmoStorage.ToString("N0") + " (+" + shipRendererSprite.airship.PerformanceSystem.GetCurrentAmmoGeneration().ToString("N0") + ")</style>";
        int maxCrew = shipRendererSprite.airship.PerformanceSystem.TotalCrewCapacity;
        int currentCrew = shipRendererSprite.airship.PerformanceSystem.CurrentCrewCapacity;
        crewText.text = "<style=\"gray2\">" + currentCrew.ToString("N0") + " / " + maxCrew.ToString("N0") + "</style>";
        int maxFuel = shipRendererSprite.airship.PerformanceSystem.TotalFuelStorage;
        int currentFuel = shipRendererSprite.airship.PerformanceSystem.CurrentFuelStorage;
        supplyText.text = "<style=\"gray2\">" + currentFuel.ToString("N0") + " / " + maxFuel.ToString("N0") + "</style>";
        maxSpeedText.text = "<style=\"gray2\">" + ShipDetailPanel.ConvertMPStokmh(shipRendererSprite.airship.PerformanceSystem.GetMaxForwardSpeed()).ToString("F2") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour") + "</style>";
        
        // A ship with no shield capacity shows a localized "no shield" label instead of numbers.
        int maxShield = shipRendererSprite.airship.PerformanceSystem.GetTotalShieldCapacity();
        if (maxShield > 0)
        {
            shieldText.text = "<style=\"gray2\">" + shipRendererSprite.airship.PerformanceSystem.CurrentShieldCapacity.ToString("N0") + " / "
                                                    + maxShield.ToString("N0") + " (+" +
                                                    shipRendererSprite.airship.PerformanceSystem.CurrentShieldRecharge.ToString("N0") + ")</style>";
        }
        else
        {
            shieldText.text = "<style=\"gray2\">" + LocalizationManager.Inst.GetLocalizedValue("metric_noshield") + "</style>";
        }
        
        // Propulsion is shown scaled by the airship's ScaleFactor.
        porpulsionText.text = "<style=\"gray2\">" + (shipRendererSprite.airship.PerformanceSystem.CurrentPropulsion * shipRendererSprite.airship.ScaleFactor).ToString("N0") + "</style>";

        // Firepower sums the potency of weapon parts that are not destroyed or rebooting, so
        // damaged ships show less.
        float maxFirepower = 0;
        foreach (var weaponPart in shipRendererSprite.airship.PartSystem.GetWeaponParts())
        {
            if (!weaponPart.IsDestroyedOrReboot())
            {
                maxFirepower += weaponPart.GetPotency();
            }
        }
        firePowerText.text = "<style=\"gray2\">" + maxFirepower.ToString("N0") + "</style>";
        
        int maxShipMorale = shipRendererSprite.airship.ResourceSystem.GetCurrentMoraleCapacity();
        int currentShipMorale = shipRendererSprite.airship.ResourceSystem.GetCurrentMorale();
        moraleText.text = "<style=\"gray2\">" + currentShipMorale.ToString("N0") + " / " + maxShipMorale.ToString("N0") + "</style>";
        
        cargoSlotText.text = "<style=\"gray2\">" + shipRendererSprite.airship.PerformanceSystem.GetTotalCargoSpace().ToString("N0") + "</style>";
        // The turn value is divided by 6 and shown with two decimals: 45 is displayed as 7.50.
        maxTurnText.text = "<style=\"gray2\">" + ((float)shipRendererSprite.airship.PerformanceSystem.GetMaxTurn() / 6).ToString("F2") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_roundpermin") + "</style>";
        // Formatted with the invariant culture, so the thousands separator is the same on every
        // system.
        dryWeightText.text = "<style=\"gray2\">" + shipRendererSprite.airship.PerformanceSystem.ActualShipMass.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometer") + "</style>";
        repairTeamText.text = "<style=\"gray2\">" + shipRendererSprite.airship.PerformanceSystem.GetTotalRepairTeam().ToString("N0") +  " (" + shipRendererSprite.airship.PerformanceSystem.CurrentRepairTeam.ToString("N0") + " " + LocalizationManager.Inst.GetLocalizedValue("metric_active") + ")</style>";
        
        // General Info
        int gridCount = 0;
        // Counts grid cells with a value above zero across all rows; with rows [0,2,1] and [3,0]
        // the total is 3. A frame without grid data shows 0.
        ShipGridData currentShipGridData = ShipGridData.LoadShipGridData(currentShipData.FrameId);
        if (currentShipGridData != null)
        {
            int[] searchArray = new int[0];
            for (int i = 0; i < currentShipGridData.PartGrid.Length; i++)
            {
                searchArray = Array.FindAll(currentShipGridData.PartGrid[i], typ => typ > 0);
                gridCount += searchArray.Length;
            }
        }

        // The mesh bounding box gives z as length, y as height and x as width. The label lists
        // them as length, width, height.
        var rendererMeshBB = ModelHelper.RecursiveMeshBB(shipRendererSprite.airship.gameObject);
        float airframeLength = rendererMeshBB.size.z;
        float airframeHeight = rendererMeshBB.size.y;
        float airframeWidth = rendererMeshBB.size.x;
        
        airframeText.text = "<style=\"gray2\">" + LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(currentShipData.FrameId)) + "</style>";
        descriptionText.text = "<style=\"gray2\">" + LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetDescriptionByID(currentShipData.FrameId)) + "</style>";
        LBHText.text = "<style=\"gray2\">" + airframeLength.ToString("F2") + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + " </style> / <style=\"gray2\">" + airframeWidth.ToString("F2") + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "</style> / <style=\"gray2\">" + airframeHeight.ToString("F2") + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "</style>";
        // Month names come from the en-US culture regardless of the system's language.
        launchText.text = "<style=\"gray2\">" + currentShipDetailData.LaunchedTime.ToString("dd MMMM", new System.Globalization.CultureInfo("en-US")) + " " + currentShipDetailData.LaunchedTime.Year.ToString() + "</style>";
        totalGridText.text = "<style=\"gray2\">" + gridCount.ToString() + "</style>";
        // Battle, win and retreat counts are joined by slashes, as are kills and capsizes below.
        BWRText.text = "<style=\"gray2\">" + currentShipDetailData.Battle.ToString() + "/" + currentShipDetailData.Win.ToString() + "/" + currentShipDetailData.Retreat.ToString() + "</style>";
        KCText.text = "<style=\"gray2\">" + currentShipDetailData.Kill.ToString() + "/" + currentShipDetailData.Capsize.ToString() +  "</style>";
        
        GenerateOfficerSlot();
        
        // Cargo Tab
        InventoryExtension.RelocationFleetItem();
        inventoryPanel.GenerateInventoryItems();
        inventoryPanel.SetupSelectionShipForViewOnlyMode(index);
        
        // A fleet ship shows the whole fleet's items, while any other ship shows only its own
        // cargo.
        if (PlayerManager.Inst.Profile.ActiveShip == index || PlayerManager.Inst.Profile.FirstEscortShipIndex == index || PlayerManager.Inst.Profile.SecondEscortShipIndex == index)
        {
            Dictionary<int, string> fleetItemsData = InventoryExtension.GetAllFleetItemsData();
            inventoryPanel.SetupWithItemsData(fleetItemsData, false, false, 0);
        }
        else
        {
            Dictionary<int, string> cargoItemData = PlayerManager.Inst.Inventory.GetShipCargoItems(index);
            inventoryPanel.SetupWithItemsData(cargoItemData, false, false, 0);
        }
        
        inventoryPanel.SetPanelType(InventoryPanelState.ViewOnly);
        
        // Tranfer ship to other location
        sendAirshipButton.onClick.RemoveAllListeners();
        sendAirshipButton.onClick.AddListener(() =>
        {
            // After a transfer is set up, the callback reruns the selection to refresh the panel
            // and resets the cell's location background.
            PersistencePanel.Inst.OpenShipTransfer(index, currentShipData, currentShipDetailData, () =>
            {
                currentShipSelected.Toggle.onValueChanged.Invoke(true);
                currentShipSelected.SetLocationBG(ShipSlotToggleState.Normal, false);

            }, -1);
        });

        // Reset on every selection; a click handler is attached only for a ship that is not in
        // transit.
        openWarehouseButton.Reset();
        // setup warehouse button
        if (!isInTransfer)
        {
            openWarehouseButton.SetupClickButtonFromFacility(() =>
            {
                if (PersistencePanel.Inst != null)
                {
                    // Opens cargo for the port where the ship currently is, using the index
                    // captured for this selection.
                    PersistencePanel.Inst.OpenShipCargo(currentShipDetailData.Location.LocationId, index);
                }
            });
        }

        shipNameInputField.onEndEdit.RemoveAllListeners();
        shipNameInputField.onEndEdit.AddListener((str) =>
        {
            if (currentShipData != null)
            {
                // The new name is written to the ship's data and, for a fleet ship, also to the
                // live ship object.
                currentShipData.ShipName = str;
            }
            
            if (PlayerManager.Inst.Profile.ActiveShip == index || PlayerManager.Inst.Profile.FirstEscortShipIndex == index || PlayerManager.Inst.Profile.SecondEscortShipIndex == index)
            {
                if (PlayerManager.Inst.Profile.ActiveShip == index)
                {
                    PlayerManager.Inst.Airship.GetPlayerShipPointer().GetShip().ShipName = str;
                }
                else if (PlayerManager.Inst.Profile.FirstEscortShipIndex == index)
                {
                    // The escort pointers are indexed 0 for the first escort and 1 for the second.
                    PlayerManager.Inst.Airship.GetEscortShipsPointer()[0].GetShip().ShipName = str;
                }
                else if (PlayerManager.Inst.Profile.SecondEscortShipIndex == index)
                {
                    PlayerManager.Inst.Airship.GetEscortShipsPointer()[1].GetShip().ShipName = str;
                }
                
                // Only fleet ships are shown in these global fleet and name displays, so only they
                // need refreshing.
                PersistencePanel.Inst.InitPortTravelFleetUI();
                PersistencePanel.Inst.UpdatePlayerShipInformationName();
            }

            // The field is locked again unless it still has focus; OnClickRename is what unlocks
            // it.
            if (EventSystem.current.currentSelectedGameObject != shipNameInputField.gameObject)
            {
                shipNameInputField.interactable = false;
            }
            
            // Restores the global input that OnClickRename turned off while the name was being
            // typed.
            InputSystemManager.Inst.SetGlobalInputControl(true);
        });
    }
    #endregion
    
    #region UpdateHangarSizeAndFleetText
    /// <summary>
    /// Writes the fleet size and, in a port with a hangar, the hangar's occupancy into the header.
    /// </summary>
    private void UpdateHangarSizeAndFleetText()
    {
        // The flagship is always counted, so the value runs from 1 to 3; one escort gives "(2)".
        int fleetPower = 1; // Flag ship
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
        {
            fleetPower += 1;
        }
        
        if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
        {
            fleetPower += 1;
        }

        if (isInPort)
        {
            PortController portController = SceneController.Inst.GetGameController<PortController>();
            int currentHangarSpace = FacilitiesExtension.GetHangarSpace(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portController.CurrentPortLocation.PortID), PlayerManager.Inst.Airship.Location.LocationPoint.BaseId, portController.PortFacilities, out var maxHangarSpace);
            if (maxHangarSpace > 0)
            {
                // With 3 of 5 places used and two fleet ships the text reads "(3/5)" followed by a
                // styled "(2)". A maximum of zero leaves the occupancy out.
                hangarSizeAndFleetText.text = "(" + currentHangarSpace + "/" + maxHangarSpace + ")" + string.Format(" <style=\"palegold2\">({0})</style>", fleetPower);
            }
            else
            {
                hangarSizeAndFleetText.text = string.Format("<style=\"palegold2\">({0})</style>", fleetPower);
            }
        }
        else  // My roster hangar case
        {
            hangarSizeAndFleetText.text = string.Format("<style=\"palegold2\">({0})</style>", fleetPower);
        }
    }
    #endregion

    #region OfficerSlot
    /// <summary>
    /// Builds one officer slot for each officer type allowed by each command part of the ship being
    /// shown.
    /// </summary>
    private void GenerateOfficerSlot()
    {
        officerSlotButtons = new();
        ClearChildren(officerGroup);
        
        // Data setup
        var partList = shipRendererSprite.airshipPointer.GetShip().PartSystem.GetCommandParts();
        foreach (var part in partList)
        {
            int officerCount = part.OfficerTypeAllow.Length;
            for (int i = 0; i < officerCount; i++)
            {
                // SetParent with false keeps the template's local layout values instead of its
                // world position.
                RectTransform slotRect = Instantiate(officerTemplate);
                slotRect.SetParent(officerGroup.transform, false);
                slotRect.name = part.UUID.ToString() + " Slot " + i;
                slotRect.gameObject.SetActive(true);
                OfficerSlotButton button = slotRect.GetComponent<OfficerSlotButton>();
                button.Part = part;
                button.SetSlotIndex(i);
                bool isEmptySlot = true;
                // A slot is filled with the first non-null officer of the part whose type matches
                // the type the slot allows.
                foreach (var officer in part.Officers)
                {
                    if (officer == null) continue;
                    if (officer.OfficerType == part.OfficerTypeAllow[i])
                    {
                        OfficersData data = OfficersManager.Inst.GetOfficerData(officer.BaseID);
                        GameData.Officers.OfficerSaveData saveData = null;
                        saveData = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(officer.UUID);

                        button.SetOfficer(saveData, data);
                        button.SetIconSprite(OfficersManager.Inst.GetOfficerBadgeSprite(data));
                        isEmptySlot = false;
                        break;
                    }
                }

                if (isEmptySlot)
                {
                    button.SetSlotEmpty();
                    // An empty slot is hidden when any earlier slot, filled or empty, already
                    // allows the same officer type, so each type shows at most one empty slot.
                    if (officerSlotButtons.FindIndex(s => s.AllowOfficerType == button.AllowOfficerType) != -1)
                    {
                        button.gameObject.SetActive(false);
                    }
                }
                officerSlotButtons.Add(button);
            }
        }
        
        // Sort ordering
        officerSlotButtons.Sort((b1, b2) => b1.AllowOfficerType.CompareTo(b2.AllowOfficerType));
        for (int i = 0; i < officerSlotButtons.Count; i++)
        {
            officerSlotButtons[i].transform.SetSiblingIndex(i);
        }
        officerTemplate.gameObject.SetActive(false);
    }
    #endregion
    /// <summary>
    /// Skipped while the canvas is hidden or the transition is not fully in, so no transfers are
    /// finished from here before then.
    /// </summary>
    private void Update()
    {
        if(!canvasObject.enabled) return;
        
        if (mainUiTransition.transitionState != UiTransitionState.In) return;
        
        // All transit checks compare against this one tick value of the server's era time.
        long dateNow = ServerTime.Inst.GetEraDateTime().Ticks;

        // Transit cells are polled every third frame only; the selected ship's countdown below
        // updates every frame.
        if (Time.frameCount % 3 == 0)
        {
            foreach (var x in shipSlotToggles)
            {
                if (x.IsSending)
                {
                    // Once the arrival tick has passed, the cell is marked as no longer sending,
                    // its background reset, and the transfer finished with arrival handling.
                    if (x.ShipDetailData.TimeTransferred < dateNow)
                    {
                        x.IsSending = false;
                        x.SetLocationBG(ShipSlotToggleState.Normal, isInPort);
                        
                        FinishShipTranfer(x);

                        // If the arrived ship is the one on show, its selection is rerun so the
                        // buttons and tabs reflect that it has arrived.
                        if (x.Toggle.isOn)
                        {
                            x.Toggle.onValueChanged.Invoke(true);
                        }
                    }
                    else
                    {
                        TimeSpan timer = new TimeSpan( x.ShipDetailData.TimeTransferred - dateNow);
                        x.UpdateTransferTime(GetETAString(timer));
                    }
                }
            }
        }

        if (currentShipSelected != null && sendingAirshipGroup.activeSelf)
        {
            TimeSpan timer = new TimeSpan( currentShipSelected.ShipDetailData.TimeTransferred - dateNow);
            if (timer.Ticks > 0)
            {
                countdownTimeText.text = GetETAString(timer);
            }
            else
            {
                // At zero the countdown group is hidden; the buttons stay as they are until the
                // ship is selected again.
                sendingAirshipGroup.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Starts from the largest non-zero unit and always lists every smaller one: 1 hour 0 minutes 5
    /// seconds keeps the zero minutes. Zero or less shows seconds only.
    /// </summary>
    private string GetETAString(TimeSpan t)
    {
        if (t.Days > 0)
        {
            return $"<style=\"palegreen2\">{t.Days}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortday") + $" {t.Hours}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + $" {t.Minutes}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + $" {t.Seconds}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>";
        }
        
        if (t.Hours > 0)
        {
            return $"<style=\"palegreen2\">{t.Hours}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + $" {t.Minutes}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + $" {t.Seconds}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>";
        }

        if (t.Minutes > 0)
        {
            return $"<style=\"palegreen2\">{t.Minutes}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + $" {t.Seconds}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>";
        }
        
        return $"<style=\"palegreen2\">{t.Seconds}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>";
    }

    private bool CheckCanAbortTransferringShip(ShipDetailData shipDetail)
    {
        // Location is overwritten with ToLocation only on arrival in FinishShipTranfer, so during
        // transit this checks the hangar the ship left.
        int locationId = shipDetail.Location.LocationId;
        string streamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(locationId);
        Facilities.PortFacilities facilities = Facilities.PortFacilities.GetPortFacilitie(streamAssetsName);

        int currentHangarSpace = FacilitiesExtension.GetHangarSpace(streamAssetsName, locationId, facilities, out var maxHangarSpace);
        // True only with at least one free place; a full or zero-sized hangar blocks the recall.
        if (currentHangarSpace < maxHangarSpace)
        {
            return true;
        }

        return false;
    }

    private void FinishShipTranfer(ShipSlotToggle shipSlot, bool isArrivalLocation = true)
    {
        int index = shipSlot.ShipIndex;

        // Arrival handling runs only for a ship still marked in transit, so a cell already handled
        // is not moved or announced twice.
        if (isArrivalLocation && PlayerManager.Inst.Airship.PlayerShipDetail.GetAllShipDetails()[index].TimeTransferred > 0)
        {
            PlayerManager.Inst.Airship.PlayerShipDetail.SetLocation(index, shipSlot.ShipDetailData.ToLocation);
            
            var badge = AirframesManager.Inst.GetFrameBadgeSprite(shipSlot.ShipData.FrameId);
            string shipLocationName = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(shipSlot.ShipDetailData.ToLocation.LocationId));
            // The same localized text goes to the kill feed with the frame badge and to the
            // trading message log.
            string str = string.Format(LocalizationManager.Inst.GetLocalizedValue("killfeed_ship_transferred"), LocalizationManager.Inst.GetLocalizedValue(shipSlot.ShipData.ShipName), shipLocationName);
            KillFeedManager.inst.BroadcastShipTransferredMessage(badge, str);
            
            MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.Trading, str);
        }
        
        // Runs for both arrival and recall. Only the ship data is marked changed here; no autosave
        // is triggered.
        PlayerManager.Inst.Airship.PlayerShipDetail.SetTransferLocation(index);
        PlayerManager.Inst.Airship.SetDataChanged();
    }
    
    #region Viewport
    /// <summary>
    /// Portrait and blueprint views switch the same set of objects in opposite ways, so only one
    /// view is shown at a time.
    /// </summary>
    public void SwitchToPortraitMode()
    {
        portraitButton.SetActive(true);
        blueprintButton.SetActive(false);
        shipRenderingImage.SetActive(true);
        shipGridPanel.SetEnableCanvas(false);
        portraitBG.SetActive(true);
    }

    public void SwitchToBlueprintMode()
    {
        portraitButton.SetActive(false);
        blueprintButton.SetActive(true);
        shipRenderingImage.SetActive(false);
        shipGridPanel.SetEnableCanvas(true);
        portraitBG.SetActive(false);
    }
    #endregion
    #region ShipInformationTab
    /// <summary>
    /// All tab objects are hidden first, then the one at the toggle's tabIndex is shown, so exactly
    /// one stays visible.
    /// </summary>
    public void OnSelectTab(ShipInfoTabToggle shipInfoTabToggle)
    {
        foreach (var x in tabObjList)
        {
            x.SetActive(false);
        }
        
        tabObjList[shipInfoTabToggle.tabIndex].SetActive(true);
        
        RebuildShipInformationTab();
    }

    public IEnumerator RebuildShipInformationTabCoroutine()
    {
        // Nested layout groups are rebuilt first so the outer tab group is measured against their
        // new sizes.
        foreach (var x in tabGroup.GetComponentsInChildren<LayoutGroup>())
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(x.GetComponent<RectTransform>());
        }

        yield return new WaitForEndOfFrame();  // Must be both
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(tabGroup);
    }
    
    /// <summary>
    /// Public entry point, used by OpenPopup and OnSelectTab, that starts the rebuild coroutine on
    /// this component.
    /// </summary>
    public void RebuildShipInformationTab()
    {
        StartCoroutine(RebuildShipInformationTabCoroutine());
    }

    public void OnClickRename()
    {
        // Ignored while the field already has focus, so a second click does not restart editing.
        if (EventSystem.current.currentSelectedGameObject == shipNameInputField.gameObject) return;
        
        shipNameInputField.interactable = true;
        shipNameInputField.ActivateInputField();
        // Global input is turned off so typed keys do not reach other controls; the onEndEdit
        // handler turns it back on.
        InputSystemManager.Inst.SetGlobalInputControl(false);
    }
    #endregion
    
    public override void OnDestroy()
    {
        base.OnDestroy();
        // The grids built for the blueprint view are cleared when the panel is destroyed.
        shipGridPanel.DestroyAllGrids();
    }
}
