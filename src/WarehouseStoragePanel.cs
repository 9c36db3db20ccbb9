/*
 * Shows one storage, either a port warehouse or a ship's cargo hold, as a paged grid of pooled
 * item buttons next to an inventory panel for a selected ship, and moves items between the two.
 * OpenPopup records the landing port and the selected ship. ReloadWarehouseStorageByPortID or
 * ReloadWarehouseStorageByCargoShip then sets the mode, capacity and labels. ReloadWarehousPanel
 * rebuilds the filtered, sorted item data, and ReloadItemsButton lays that data out one page at a
 * time. Transfers are gated by landing-port ID fields in which -1 means not landed, and each
 * transfer ends by reloading both panels. Update counts down the selected ship's transfer, and
 * ClosePopup resets the toggles and resumes production.
 */
using Facilities;
using GameData.ShipParts;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Full-screen popup that owns the warehouse or cargo grid, the ship-transfer buttons and the port
/// facility list, and coordinates them with an inventory panel and a location panel.
/// </summary>
public class WarehouseStoragePanel : BaseFullScreenPopup
{
    /// <summary>
    /// Sets both the number of slots per page and the size of the button pool. GenerateItemsButton
    /// creates this many buttons in Awake, and ReloadItemsButton indexes baseInventoryButtonList
    /// from 0 to this value minus 1, so the pool and the page size must match.
    /// </summary>
    [SerializeField] private int MAX_PAGE_INVENTORY = 25;
    [SerializeField] private TextMeshProUGUI spaceText;
    [SerializeField] private GameObject shipStatusObj;
    [SerializeField] private TextMeshProUGUI shipStatusText;
    [SerializeField] private TextMeshProUGUI shipLocationText;
    [SerializeField] private InventoryPanelV2 inventoryPanel;
    [SerializeField] private InventoryItemToggle itemToggleTemplate;
    /// <summary>
    /// Parent of the pooled item buttons. ClearInventory destroys every child whose name does not
    /// start with "*".
    /// </summary>
    [SerializeField] private RectTransform partGrpParent;
    [SerializeField] private UiTransitionComponent uiSubTransitionComponent;
    [SerializeField] private Toggle defaultFilterTab;
    [SerializeField] private ToggleGroup filterToggleGroup;
    /// <summary>
    /// Passed to every filled button and emptied of child notifications on each page rebuild.
    /// SetupRootNotification can replace it.
    /// </summary>
    [SerializeField] private ParentNotifyableUI currentRootNotifyable;

    // Warehouse Panel Status
    [SerializeField] private TextMeshProUGUI panelStatusText;
    [SerializeField] private TextMeshProUGUI panelLocationText;

    // Storage Group
    [SerializeField] private TextMeshProUGUI storageStatusText;
    [SerializeField] private TextMeshProUGUI storageLocationText;

    // Paging
    [SerializeField] private PagingRow pagingRow;

    // Warehouse Location Group
    [Header("Warehouse Location")]
    [SerializeField] private GameObject locationGrpObj;
    [SerializeField] private Image locationBG;
    [SerializeField] private TextMeshProUGUI locationNameText;
    [SerializeField] private TextMeshProUGUI locationDesText;
    // Warehouse Facilities Group
    [SerializeField] private GameObject facilitiesGrpObj;
    [SerializeField] private TextMeshProUGUI warehouseSizeText;
    [SerializeField] private TextMeshProUGUI hangarSizeText;

    /// <summary>
    /// Switched on in OpenPopup, so the location area always opens on its default tab.
    /// </summary>
    [SerializeField] private WarehouseLocationTabToggle defaultLocationTabToggle;

    // Port Facility Templates
    [Header("Warehouse Location - Port Facility Button")]
    [SerializeField] private PortFacilityButton portFacilityButtonTemplate;
    /// <summary>
    /// Holds the generated facility buttons. ClearPortFacilityButtons keeps only children whose
    /// names start with "*".
    /// </summary>
    [SerializeField] private Transform portFacilityContentGrpTrans;
    /// <summary>
    /// Facility icons are looked up by the facility's icon name plus "_b".
    /// GeneratePortFacilityButton falls back to a fixed sprite from this group when the lookup
    /// gives null.
    /// </summary>
    [SerializeField] private IconSpriteGroup facilitieIconGroup;

    // Action Button Group
    [Header("ActionButton")]
    [SerializeField] private Toggle dumpToggle;
    [SerializeField] private Button sendShipButton;
    [SerializeField] private Button abortButton;
    [SerializeField] private Button openSendShipButton;
    /// <summary>
    /// The second send/abort pair mirrors the first, and CheckTransferShipButtonActive sets both
    /// pairs in every branch.
    /// </summary>
    [SerializeField] private Button abortButton2;

    [Header("Warehouse Location")]
    [SerializeField] private WarehouseLocationPanel warehouseLocationPanel;

    // Tier 0 Group Group
    [Header("Tier 0 Group")]
    [SerializeField] private GameObject tier0Grp;

    /// <summary>
    /// True only when the active scene is named "PORT". It is set in OpenPopup and decides whether
    /// fleet ships count as landed.
    /// </summary>
    public bool isInPort;
    /// <summary>
    /// Port passed to OpenPopup. The first warehouse view is loaded from it.
    /// </summary>
    public int currentPortID;
    /// <summary>
    /// Port whose warehouse is currently displayed. Transfers into the warehouse use it as the
    /// destination, and the readiness checks compare ship locations against it.
    /// </summary>
    public int viewPortID;
    /// <summary>
    /// Port the player is docked at, used by isAvailableForOfficer. Outside the port scene it is
    /// set to the opened port.
    /// </summary>
    public int landingPortID;

    /// <summary>
    /// Port where the ship shown in Cargo mode sits, or -1 when that ship is en route or is a fleet
    /// ship outside the port scene. Only ReloadWarehouseStorageByCargoShip sets it.
    /// </summary>
    public int selectionShipLandingPortID;
    /// <summary>
    /// Index into AllShipDetailData of the ship whose cargo the inventory panel shows. Items taken
    /// from this grid go into this ship.
    /// </summary>
    public int inventorySelectionShip = -1;
    /// <summary>
    /// Port where the inventory ship sits, or -1 while it is en route or travelling with the fleet.
    /// Every transfer check needs it to be a real port ID.
    /// </summary>
    public int inventorySelectionShipLandingPortID = -1;
    /// <summary>
    /// Detail record of the inventory ship. Update polls its TimeTransferred while it is set.
    /// </summary>
    public ShipDetailData inventorySelectionShipDetailData = null;

    /// <summary>
    /// Called from ClosePopup after the base popup closes.
    /// </summary>
    public UnityAction onCloseCallback = null;

    /// <summary>
    /// Slots used by the currently filtered items, compared against numWarehouseStorageTotalSlot
    /// for the colour of the space text and for the free-space checks.
    /// </summary>
    private int numOccupiedSlot;
    /// <summary>
    /// Slot capacity of the viewed storage. For a warehouse it comes from the upgrade table; for a
    /// ship it is the summed cargo space of the frame and parts.
    /// </summary>
    private int numWarehouseStorageTotalSlot;
    /// <summary>
    /// Maps a stack key to an item ID, in the sorted order that sets grid positions: entry n is
    /// shown at global slot n.
    /// </summary>
    private Dictionary<int, string> currentItemsData;
    /// <summary>
    /// Maps the same keys as currentItemsData to the UUIDs in each stack. Single-unit transfers and
    /// dumps take the last UUID in a list.
    /// </summary>
    private Dictionary<int, List<int>> currentItemStackList;

    /// <summary>
    /// Pool of MAX_PAGE_INVENTORY buttons created once in Awake and reused for every page.
    /// </summary>
    private List<InventoryItemToggle> baseInventoryButtonList = new List<InventoryItemToggle>();
    /// <summary>
    /// Only the pooled buttons filled with an item on the current page. OnClickDumpItems switches
    /// the state of these buttons only.
    /// </summary>
    private List<InventoryItemToggle> inventoryButtonList = new List<InventoryItemToggle>();

    private WarehousePanelState state = WarehousePanelState.Normal;
    /// <summary>
    /// Applied to the raw items on every ReloadWarehousPanel, so both the grid and numOccupiedSlot
    /// reflect only filtered items.
    /// </summary>
    public MerchantPlayerOfferSubFilter currentFilter;

    /// <summary>
    /// Warehouse or Cargo. ReloadWarehousPanel, the readiness and space checks and the transfer
    /// destination all branch on it.
    /// </summary>
    private WarehousePanelMode mode = WarehousePanelMode.Warehouse;
    /// <summary>
    /// Ship shown in Cargo mode. It is -1 in Warehouse mode, which also keeps the fleet escort
    /// banding in ReloadItemsButton switched off.
    /// </summary>
    private int selectionCargoShip = -1;
    #region UNITY CALLBACKS

    /// <summary>
    /// Registers the page-change callback and the dump listener, then builds the button pool once.
    /// Pages only reuse the pool after this, so it is never rebuilt.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Each page change rebuilds the buttons from currentItemsData without fetching the
        // inventory data again.
        pagingRow.SetupOnUpdatePage(ReloadItemsButton);

        dumpToggle.onValueChanged.AddListener(OnClickDumpItems);
        GenerateItemsButton();
    }

    /// <summary>
    /// While the inventory ship has a pending transfer, shows the remaining time each frame and
    /// completes the arrival once the time runs out.
    /// </summary>
    public void Update()
    {
        if (inventorySelectionShipDetailData != null && inventorySelectionShipDetailData.TimeTransferred > 0)
        {
            // TimeTransferred is an arrival time in ticks, so subtracting the current era time
            // gives the time left. For example, an arrival 1,000,000,000 ticks ahead is 100
            // seconds, which GetETAString shows in its minutes branch as 1 minute 40 seconds.
            System.TimeSpan timeSpan = new System.TimeSpan(inventorySelectionShipDetailData.TimeTransferred - ServerTime.Inst.GetEraDateTime().Ticks);
            if (timeSpan.Ticks > 0)
            {
                panelLocationText.text = GetETAString(timeSpan);
            }
            else
            {
                // On arrival the ship is marked as arrived and polling stops. SetupSelectionShip
                // then reads the ship's detail record again, so polling resumes only if that
                // record still has a positive transfer time.
                PlayerManager.Inst.Airship.UpdateTargetShipTransferArrived(inventorySelectionShip);

                inventorySelectionShipDetailData = null;
                abortButton.gameObject.SetActive(false);

                SetupSelectionShip(inventorySelectionShip);
                warehouseLocationPanel.ReloadPanel();
            }
        }
    }
    #endregion UNITY CALLBACKS

    /// <summary>
    /// Entry point. startShipIndex -1 selects the profile's active ship, and isTreasury opens the
    /// inventory panel on the treasury tab instead of the cargo tab.
    /// </summary>
    public void OpenPopup(int portIDIn, bool isTreasury = false, int startShipIndex = -1)
    {
        base.OpenPopup();

        this.currentPortID = portIDIn;

        pagingRow.ResetCurrentPage();

        // The scene name decides whether fleet ships count as landed here. SetupSelectionShip and
        // ReloadWarehouseStorageByCargoShip both read isInPort, so it must be set before either of
        // them runs.
        this.isInPort = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PORT";
        if (this.isInPort)
        {
            // In the port scene the docked port comes from the airship's current location point.
            PortLocationPoint portLocation = PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint;
            this.landingPortID = portLocation.PortID;
        }
        else
        {
            //staying in merchantto globalmap
            this.landingPortID = portIDIn;
        }

        // Must run before the warehouse reload. ReloadWarehousPanel ends in
        // CheckTransferShipButtonActive, which reads inventorySelectionShipDetailData. The button
        // check made here still sees the previous viewPortID and is redone by that reload.
        SetupSelectionShip(startShipIndex == -1 ? PlayerManager.Inst.Profile.ActiveShip : startShipIndex);

        //Reload
        ReloadWarehouseStorageByPortID(currentPortID);

        // Both tab groups go back to their default tabs each time the popup opens.
        defaultFilterTab.isOn = true;
        defaultLocationTabToggle.Toggle.isOn = true;

        if (isTreasury)
        {
            inventoryPanel.InitInventory();
            inventoryPanel.OnTreasuryTab();
            inventoryPanel.treasuryToggle.SetIsOnWithoutNotify(true);
        }
        else
        {  
            inventoryPanel.InitInventory();
            inventoryPanel.OnCargoTab();
            inventoryPanel.cargoToggle.SetIsOnWithoutNotify(true);
        }

        // The inventory panel is reset to normal mode and given the warehouse panel type, matching
        // this panel's dump toggle.
        inventoryPanel.ResetDumpToggle();
        inventoryPanel.PlayTransitionIn();
        inventoryPanel.SetPanelType(InventoryPanelState.WarehouseStorage);

        // The location panel receives startShipIndex exactly as passed, including -1.
        warehouseLocationPanel.SetupPanel(currentPortID, this, startShipIndex);
        warehouseLocationPanel.PlayTransitionIn();

        mainUiTransition.PlayTransitionIn();
        uiSubTransitionComponent.PlayTransitionIn();

        // Production stays paused while the popup is open. ClosePopup sets this back to false.
        IndustryProductionManager.Inst.isPauseProduct = true;
    }

    /// <summary>
    /// Rebuilds currentItemsData, currentItemStackList and numOccupiedSlot from the storage picked
    /// by mode and currentFilter, then updates the page count, the space text and the transfer
    /// buttons. It does not lay out buttons itself; page layout is ReloadItemsButton's job.
    /// </summary>
    public void ReloadWarehousPanel(bool isDebug = false)
    {
        if (mode == WarehousePanelMode.Warehouse)
        {
            // Warehouse mode reads the items stored at viewPortID, not at the docked port.
            var items = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, this.viewPortID));
            var filteredItems = items.GetItemsDataDictFromFilter(currentFilter);
            currentItemsData = filteredItems.GetSortedItemsDataDict(out currentItemStackList, isDebug);

            // Gives the last zero-based page index for the slot capacity, not for the item count.
            // For example, 60 slots at 25 per page gives (60 − 1) / 25 = 2, which means pages 0 to
            // 2. With 0 slots, integer division truncates -1 / 25 to 0.
            pagingRow.ReloadMaxpage((numWarehouseStorageTotalSlot - 1) / MAX_PAGE_INVENTORY, true);

            // The count comes from the filtered items, so with a filter active the space text
            // shows only the filtered share of the used slots.
            numOccupiedSlot = filteredItems.GetSortedItemsDataDictSize(isDebug);
            UpdateSpaceText();
        }
        else
        {
            Dictionary<int, string> items;
            // Any ship in the active fleet shows the combined cargo of the active ship and both
            // escorts, not just its own hold.
            if (selectionCargoShip == PlayerManager.Inst.Profile.ActiveShip || selectionCargoShip == PlayerManager.Inst.Profile.FirstEscortShipIndex || selectionCargoShip == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                items = GetAllFleetItemsData().GetItemsDataDictFromFilter(currentFilter);
            }
            else
            {
                items = PlayerManager.Inst.Inventory.GetShipCargoItems(selectionCargoShip).GetItemsDataDictFromFilter(currentFilter);
            }

            currentItemsData = items.GetSortedItemsDataDict(out currentItemStackList, isDebug);

            // Cargo mode uses the same capacity-based paging. numWarehouseStorageTotalSlot was set
            // to the ship's cargo space by ReloadWarehouseStorageByCargoShip.
            pagingRow.ReloadMaxpage((numWarehouseStorageTotalSlot - 1) / MAX_PAGE_INVENTORY, true);

            numOccupiedSlot = items.GetSortedItemsDataDictSize(isDebug);
            UpdateSpaceText();
        }

        // Ship buttons depend on mode and on viewPortID, so they are recomputed after every
        // reload.
        CheckTransferShipButtonActive();
    }

    

    /// <summary>
    /// Fills the pooled buttons for the current page. Slots holding an item get click handlers, and
    /// empty or out-of-capacity slots are marked. When a fleet hold is shown, slots in the escort
    /// ranges are tinted.
    /// </summary>
    private void ReloadItemsButton()
    {
        // Filled buttons are re-registered below, so buttons left over from the previous page do
        // not keep receiving dump-state changes.
        inventoryButtonList.Clear();
        currentRootNotifyable.RemoveAllChildNotifyUI();

        // Key order follows the dictionary's enumeration order, which is the sorted order from
        // GetSortedItemsDataDict. Handlers rely on the same order through ElementAt(idx).
        List<int> keys = currentItemsData.Keys.ToList();
        int backFromMainShipLimit = 0;
        int firstEscortSize = 0;
        int secondEscortSize = 0;
        // Escort ranges apply only when a fleet ship is shown in Cargo mode. In every other case
        // both escort sizes stay 0 and no slot is tinted.
        if (selectionCargoShip != -1 && (selectionCargoShip == PlayerManager.Inst.Profile.ActiveShip || selectionCargoShip == PlayerManager.Inst.Profile.FirstEscortShipIndex || selectionCargoShip == PlayerManager.Inst.Profile.SecondEscortShipIndex))
        {
            // Fleet slots start with the active ship's cargo space. Escort ranges begin right
            // after it.
            backFromMainShipLimit = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();

            if(PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                // An escort's capacity is its frame's cargo plus the CargoSpace of each Storage
                // and Protection part. For example, a frame with 10 plus one storage part with 6
                // gives 16.
                List<PartSaveData> partList = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                firstEscortSize = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                foreach (PartSaveData partData in partList)
                {
                    BasePartData partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);
                    if (partData.Type == PartTypes.Storage)
                    {
                        firstEscortSize += (partBaseData as StoragePartData).CargoSpace;
                    }
                    else if (partData.Type == PartTypes.Protection)
                    {
                        firstEscortSize += (partBaseData as ProtectionPartData).CargoSpace;
                    }
                }
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                List<PartSaveData> partList = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                secondEscortSize = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                foreach (PartSaveData partData in partList)
                {
                    BasePartData partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);
                    if (partData.Type == PartTypes.Storage)
                    {
                        secondEscortSize += (partBaseData as StoragePartData).CargoSpace;
                    }
                    else if (partData.Type == PartTypes.Protection)
                    {
                        secondEscortSize += (partBaseData as ProtectionPartData).CargoSpace;
                    }
                }
            }
           
        }
        // Visits every pooled button once, so each page always touches all MAX_PAGE_INVENTORY
        // slots.
        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            // Turns a slot on the page into a global position. For example, page 1 and slot 3 with
            // 25 per page gives 28.
            int idx = i + (pagingRow.CurrentPage * MAX_PAGE_INVENTORY);
            // Position past the last item: the slot is either empty capacity or lies beyond
            // capacity.
            if (idx > keys.Count - 1)
            {
                InventoryItemToggle clone = baseInventoryButtonList[i];
                
                // Positions below capacity show an empty slot. Positions at or beyond capacity are
                // hidden, which happens on the last page when capacity is not a multiple of the
                // page size.
                if (idx < numWarehouseStorageTotalSlot)
                {
                    clone.ReloadForEmptySlot();
                    // Empty slots look inactive whenever a transfer is not currently possible, so
                    // the player can see that the grid is locked.
                    if (IsItemsButtonReadyToPress())
                    {
                        //Waiting Port to production
                        clone.SetInactiveImage(false);
                    }
                    else
                    {
                        clone.SetInactiveImage(true);
                    }
                }
                else
                {
                    clone.ReloadForHidden();
                    clone.SetInactiveImage(false); //Hidden
                }
                clone.SetButtonState(InventoryItemToggle.ButtonState.Normal);
                // Tints by global position. For example, with 20 main slots, a first escort of 10
                // and a second of 8, positions 20–29 get the first escort style and 30–37 the
                // second.
                if (firstEscortSize > 0 || secondEscortSize > 0)
                {
                    if (idx >= backFromMainShipLimit && idx < backFromMainShipLimit + firstEscortSize)
                    {
                        clone.SetFisrtEscort();
                    }
                    else if (idx >= backFromMainShipLimit + firstEscortSize && idx < backFromMainShipLimit + firstEscortSize + secondEscortSize)
                    {
                        clone.SetSecondEscort();
                    }
                }
                clone.SetAllowItemTrackerOpenPopupLink(true);
                continue;
            }

            // Position holds an item, so the pooled button is loaded with the item ID, its key and
            // the number of units in its stack.
            InventoryItemToggle clone1 = baseInventoryButtonList[i];

            string itemID = currentItemsData[keys[idx]];
            clone1.ReloadForWarehouse(itemID, keys[idx], currentItemStackList[keys[idx]].Count, currentRootNotifyable);

            // Pooled buttons keep their listeners across pages, so old listeners are removed
            // first. Otherwise each rebuild would add another handler and one click would move
            // several units.
            clone1.DumpButton.onClick.RemoveAllListeners();
            // Dump click removes one unit at a time: the last UUID of the stack at this position.
            // idx is declared inside the loop, so each handler keeps its own position.
            clone1.DumpButton.onClick.AddListener(() => {
                if (state == WarehousePanelState.Dump)
                {
                    // Reads the same position from currentItemStackList and currentItemsData,
                    // which assumes both dictionaries list their keys in the same order.
                    int firstItemOfKeys = currentItemStackList.ElementAt(idx).Key;

                    string noticeItemID = currentItemsData.ElementAt(idx).Value;
                    var noticeItemData = GameItemManager.Inst.GetItemData(noticeItemID);
                    // The item's notification is cleared before the item itself is removed.
                    GUINotificationManager.Inst.RemoveItemNotify(noticeItemData.Id);

                    PlayerManager.Inst.Inventory.RemoveItemByUUID(currentItemStackList[firstItemOfKeys][currentItemStackList[firstItemOfKeys].Count - 1]);

                    clone1.ClosePartHoverPanel();

                    // Rebuilds the data after every dump, because positions shift once a stack
                    // runs out.
                    ReloadWarehousPanel();
                }
            });

            clone1.NormalButton.onClick.RemoveAllListeners();
            clone1.NormalButton.onRightClick.RemoveAllListeners();
            clone1.NormalButton.onShiftClick.RemoveAllListeners();
            clone1.NormalButton.onClick.AddListener(() => {
                // currentItemsData may have been replaced by a shorter one since this listener was
                // attached. A stale position then does nothing.
                if (idx >= currentItemsData.Count)
                {
                    return;
                }

                // Left click transfers only outside dump mode, never from the treasury tab, and
                // only when both locations allow it (see IsItemsButtonReadyToPress).
                if (state == WarehousePanelState.Normal && !inventoryPanel.isTreasuryPanel && IsItemsButtonReadyToPress())
                {
                    // The inventory panel decides whether the target cargo can take this item ID
                    // at the quality of the stack's key UUID.
                    if (inventoryPanel.isAvailable(currentItemsData.ElementAt(idx).Value,
                        PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(idx).Key.ToString())))
                    {
                        int firstItemOfKeys = currentItemStackList.ElementAt(idx).Key;
                        // Moves one unit: the last UUID of the stack.
                        TransferItemToCargo(currentItemStackList[firstItemOfKeys][currentItemStackList[firstItemOfKeys].Count - 1]);
                        clone1.ClosePartHoverPanel();

                        inventoryPanel.ReloadInventory();

                        ReloadWarehousPanel();
                    }
                }
            });


            // Right click moves as much of the stack as the cargo can take. It moves the whole
            // stack when the cargo has room for a full StackSize, and otherwise the first
            // available units.
            clone1.NormalButton.onRightClick.AddListener(() => {
                if (idx >= currentItemsData.Count)
                {
                    return;
                }

                if (state == WarehousePanelState.Normal && !inventoryPanel.isTreasuryPanel && IsItemsButtonReadyToPress())
                {
                    
                    if (inventoryPanel.isAvailable(currentItemsData.ElementAt(idx).Value,
                        PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(idx).Key.ToString())))
                    {
                        int firstItemOfKeys = currentItemStackList.ElementAt(idx).Key;
                        int availableCargoSlotForItem = inventoryPanel.CheckAvailableSpace(currentItemsData.ElementAt(idx).Value,
                        PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(idx).Key.ToString()));

                        // Example: StackSize 20 with 12 free units and a stack of 15 takes the
                        // else branch and moves the first 12 UUIDs.
                        if (GameItemManager.Inst.GetItemData(currentItemsData.ElementAt(idx).Value).StackSize <= availableCargoSlotForItem)
                        {
                            TransferItemsToCargo(currentItemStackList[firstItemOfKeys]);
                        }
                        else
                        {
                            List<int> tempList = new List<int>() ;
                            // Stops at whichever runs out first, free units or UUIDs in the stack.
                            for (int j = 0; j < availableCargoSlotForItem && j < currentItemStackList[firstItemOfKeys].Count; j++)
                            {
                                tempList.Add(currentItemStackList[firstItemOfKeys][j]);
                            }
                            TransferItemsToCargo(tempList);
                        }

                        // The hover panel is closed because the button under the cursor now shows
                        // different contents.
                        PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false, false, null);
                        inventoryPanel.ReloadInventory();

                        ReloadWarehousPanel();
                    }
                }
            });

            // Shift click gathers every stack with the same item ID, whatever its quality, and
            // fills the free units in the order stacks are listed. For example, with 30 free units
            // and stacks of 20 and 15, it moves 20 and then 10.
            clone1.NormalButton.onShiftClick.AddListener(() => {
                if (idx >= currentItemsData.Count)
                {
                    return;
                }

                if (state == WarehousePanelState.Normal && !inventoryPanel.isTreasuryPanel && IsItemsButtonReadyToPress())
                {
                    if (inventoryPanel.isAvailable(currentItemsData.ElementAt(idx).Value,
                            PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(idx).Key.ToString())))
                    {
                        int firstItemOfKeys = currentItemStackList.ElementAt(idx).Key;
                        var firstItemIDOfKeys = currentItemsData.ElementAt(idx).Value;
                        List<int> tempList = new List<int>();
                        // Free space is measured for the clicked stack's quality only, even though
                        // stacks of other qualities can also be picked up below.
                        int availableCargoSlotForItem = inventoryPanel.CheckAvailableSpace(currentItemsData.ElementAt(idx).Value,
                        PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(idx).Key.ToString()));

                        // Keys are walked in the dictionary's order, so the earlier stacks of the
                        // item are taken first.
                        foreach (int itemKey in currentItemStackList.Keys)
                        {
                            var itemIDAtKey = currentItemsData[itemKey];
                            if (firstItemIDOfKeys == itemIDAtKey)
                            {
                                for (int j = 0; j < currentItemStackList[itemKey].Count; j++)
                                {
                                    if (availableCargoSlotForItem > 0)
                                    {
                                        tempList.Add(currentItemStackList[itemKey][j]);
                                        availableCargoSlotForItem--;
                                    }
                                }
                            }
                        }

                        TransferItemsToCargo(tempList);

                        PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false, false, null);
                        inventoryPanel.ReloadInventory();

                        ReloadWarehousPanel();
                    }
                }
            });

            // Filled slots get the same inactive marking as empty ones whenever a transfer is not
            // possible.
            if (IsItemsButtonReadyToPress())
            {
                //Waiting Port to production
                clone1.SetInactiveImage(false);
            }
            else
            {
                clone1.SetInactiveImage(true);
            }
            // Only filled slots are registered, so OnClickDumpItems switches item buttons and
            // leaves empty slots alone.
            inventoryButtonList.Add(clone1);
            if (firstEscortSize > 0 || secondEscortSize > 0)
            {
                if (idx >= backFromMainShipLimit && idx < backFromMainShipLimit + firstEscortSize)
                {
                    clone1.SetFisrtEscort();
                }
                else if(idx >= backFromMainShipLimit + firstEscortSize && idx < backFromMainShipLimit + firstEscortSize + secondEscortSize)
                {
                    clone1.SetSecondEscort();
                }
            }
            clone1.SetAllowItemTrackerOpenPopupLink(true);

            // In dump state, warehouse slots show dump buttons. Cargo slots show them only when
            // the shown ship sits in a port; otherwise they stay normal.
            if (state == WarehousePanelState.Normal)
            {
                clone1.SetButtonState(InventoryItemToggle.ButtonState.Normal);
            }
            else
            {
                if(mode == WarehousePanelMode.Warehouse)
                {
                    clone1.SetButtonState(InventoryItemToggle.ButtonState.Dump);
                }
                else
                {
                    if(selectionShipLandingPortID == -1)
                    {
                        clone1.SetButtonState(InventoryItemToggle.ButtonState.Normal);
                    }
                    else
                    {
                        clone1.SetButtonState(InventoryItemToggle.ButtonState.Dump);
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Transfers need the inventory ship landed. In Warehouse mode it must sit at the viewed port.
    /// In Cargo mode both ships must sit at the same port. For example, an inventory ship at port 3
    /// while port 5 is viewed gives false.
    /// </summary>
    public bool IsItemsButtonReadyToPress()
    {
        if(mode == WarehousePanelMode.Warehouse)
        {
            return inventorySelectionShipLandingPortID != -1 && viewPortID == inventorySelectionShipLandingPortID;
        }
        else
        {
            return selectionShipLandingPortID != -1 
            && inventorySelectionShipLandingPortID != -1 
            && selectionShipLandingPortID == inventorySelectionShipLandingPortID;
        }
    }

    /// <summary>
    /// Builds one item map for the whole fleet by adding the escorts' cargo entries into the
    /// dictionary returned for the active ship. A later ship's entry replaces an earlier one with
    /// the same key.
    /// </summary>
    private Dictionary<int, string> GetAllFleetItemsData()
    {
        Dictionary<int, string> retDictDataInShip = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip);
        if(PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
        {
            foreach (KeyValuePair<int, string> item in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex))
            {
                retDictDataInShip[item.Key] = item.Value;
            }
        }

        if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
        {
            foreach (KeyValuePair<int, string> item in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex))
            {
                retDictDataInShip[item.Key] = item.Value;
            }
        }

        return retDictDataInShip;
    }

    #region Button Events
    /// <summary>
    /// Moves each UUID into the inventory ship and reloads both panels once at the end instead of
    /// once per item.
    /// </summary>
    public void TransferItemsToCargo(List<int> uuids)
    {
        foreach (int uuid in uuids)
        {
            TransferItemToCargo(uuid);
        }

        //Some items move will remove depend on port
        inventoryPanel.ReloadInventory();

        ReloadWarehousPanel();
    }

    /// <summary>
    /// Moves one item into the hold of inventorySelectionShip, whichever storage is on view. It
    /// does not reload anything, so callers must reload.
    /// </summary>
    private void TransferItemToCargo(int uuid)
    {
        PlayerManager.Inst.Inventory.MoveLocation(uuid,
            new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, this.inventorySelectionShip));
    }

    #endregion Button Events

    #region Position
    /// <summary>
    /// Destroys the old buttons and creates a fresh pool of MAX_PAGE_INVENTORY buttons under
    /// partGrpParent.
    /// </summary>
    private void GenerateItemsButton()
    {
        baseInventoryButtonList.Clear();
        ClearInventory();
        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            var clone = CloneButton();
            
            baseInventoryButtonList.Add(clone);
        }
    }

    /// <summary>
    /// Destroys every child not named with a leading "*". Unity's Destroy takes effect at the end
    /// of the frame, so childCount stays the same while the loop runs.
    /// </summary>
    private void ClearInventory()
    {
        Transform trans = null;
        for (int i = 0; i < partGrpParent.transform.childCount; i++)
        {
            trans = partGrpParent.transform.GetChild(i);
            if (!trans.name.StartsWith("*"))
            {
                Destroy(trans.gameObject);
            }

        }
    }

    /// <summary>
    /// SetParent with false keeps the template's local layout values instead of its world position.
    /// </summary>
    private InventoryItemToggle CloneButton()
    {
        var cloned = Instantiate(itemToggleTemplate);
        cloned.transform.SetParent(partGrpParent.transform, false);
        return cloned;
    }

    /// <summary>
    /// Picks the text style from the used-to-total ratio. For example, 18/20 uses "gray2", 20/20
    /// uses "strgrid" and 22/20 uses "tomato". With zero slots it shows tier0Grp and clears the
    /// text.
    /// </summary>
    private void UpdateSpaceText()
    {
        if (numWarehouseStorageTotalSlot > 0)
        {
            tier0Grp.SetActive(false);
            if (numOccupiedSlot < numWarehouseStorageTotalSlot)
            {
                spaceText.SetText("<style=\"gray2\">({0}/{1})</style>", numOccupiedSlot, numWarehouseStorageTotalSlot);
            }
            else if (numOccupiedSlot == numWarehouseStorageTotalSlot)
            {
                spaceText.SetText("<style=\"strgrid\">({0}/{1})</style>", numOccupiedSlot, numWarehouseStorageTotalSlot);
            }
            else
            {
                spaceText.SetText("<style=\"tomato\">({0}/{1})</style>", numOccupiedSlot, numWarehouseStorageTotalSlot);
            }
        }
        else
        {
            tier0Grp.SetActive(true);
            spaceText.SetText("", true);
        }
    }

    #endregion Position

    #region Transfer Items
    /// <summary>
    /// Answers whether this storage can take one unit of the item: the locations must allow a
    /// transfer, and then either a slot is free or an existing stack of the same item and quality
    /// has room.
    /// </summary>
    public bool isAvailable(string itemID, ItemQuality quality)
    {
        if (mode == WarehousePanelMode.Warehouse)
        {
            if (this.inventorySelectionShipLandingPortID == -1 || this.inventorySelectionShipLandingPortID != this.viewPortID)
            {
                return false;
            }
        }

        if (mode == WarehousePanelMode.Cargo)
        {
            if (this.inventorySelectionShipLandingPortID == -1 || this.selectionShipLandingPortID == -1 ||
            this.inventorySelectionShipLandingPortID != this.selectionShipLandingPortID)
            {
                return false;
            }
        }

        if(numOccupiedSlot < numWarehouseStorageTotalSlot)
        {
            return true;
        }

        return GetRemainingStackSpace(itemID, quality) > 0;
    }

    /// <summary>
    /// Counts how many units of the item this storage can still take: free slots times the item's
    /// stack size plus the room left in matching stacks. For example, 20 slots with 17 used, a
    /// stack size of 10 and 4 units of stack room gives 3 × 10 + 4 = 34.
    /// </summary>
    public int CheckAvailableSpace(string itemID, ItemQuality quality)
    {
        if (mode == WarehousePanelMode.Warehouse)
        {
            if (this.inventorySelectionShipLandingPortID == -1 || this.inventorySelectionShipLandingPortID != this.viewPortID)
            {
                return 0;
            }
        }

        if (mode == WarehousePanelMode.Cargo)
        {
            if (this.inventorySelectionShipLandingPortID == -1 || this.selectionShipLandingPortID == -1 ||
            this.inventorySelectionShipLandingPortID != this.selectionShipLandingPortID)
            {
                return 0;
            }
        }

        if (numOccupiedSlot < numWarehouseStorageTotalSlot)
        {
            int stackSizeForItem = GameItemManager.Inst.GetItemData(itemID).StackSize;
            int maxSpaceAvailable = GetRemainingStackSpace(itemID, quality);
            return ((numWarehouseStorageTotalSlot - numOccupiedSlot) * stackSizeForItem) + maxSpaceAvailable;
        }

        return GetRemainingStackSpace(itemID, quality);
    }

    /// <summary>
    /// Officer actions need the port scene. In Warehouse mode they also need the viewed port to be
    /// the docked port; Cargo mode allows them anywhere in port.
    /// </summary>
    public bool isAvailableForOfficer()
    {
        if(!this.isInPort)
        {
            return false;
        }

        if (mode == WarehousePanelMode.Warehouse)
        {
            if (this.landingPortID != this.viewPortID)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Free slots. The result is negative when the used count is above capacity.
    /// </summary>
    public int WarehouseSpaceCount()
    {
        return numWarehouseStorageTotalSlot - numOccupiedSlot;
    }
    /// <summary>
    /// Units that still fit into existing stacks of the same item and quality.
    /// </summary>
    public int GetRemainingStackSpace(string itemID, ItemQuality quality)
    {
        // Works on the filtered current data, so stacks hidden by currentFilter are not counted as
        // room.
        return InventoryExtension.GetRemainingStackSpaceCompareFromStackList(currentItemsData, currentItemStackList, itemID, quality);
    }

    /// <summary>
    /// Setting isOn fires the toggle's onValueChanged when the value changes, so this also runs
    /// OnClickDumpItems(false) and returns the panel to Normal state.
    /// </summary>
    public void ResetDumpToggle()
    {
        dumpToggle.isOn = false;
    }

    /// <summary>
    /// Moves UUIDs from the inventory ship into the storage on view and reloads both panels once at
    /// the end.
    /// </summary>
    public void TransferItemsToWarehousePanel(List<int> uuids)
    {
        foreach (int uuid in uuids)
        {
            TransferItemToWarehousePanel(uuid);
        }

        //Some items move will remove depend on port
        inventoryPanel.ReloadInventory();

        ReloadWarehousPanel();
    }

    /// <summary>
    /// The destination follows mode: the warehouse at viewPortID, or the hold of
    /// selectionCargoShip.
    /// </summary>
    public void TransferItemToWarehousePanel(int uuid)
    {
        if (mode == WarehousePanelMode.Warehouse)
        {
            PlayerManager.Inst.Inventory.MoveLocation(uuid,
            new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, this.viewPortID));
        }
        else
        {
            PlayerManager.Inst.Inventory.MoveLocation(uuid,
            new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, this.selectionCargoShip));
        }
    }
    #endregion Transfer Items

    #region Toggle
    /// <summary>
    /// Switches between dump and normal state for this grid and for the inventory panel's type. It
    /// updates only the buttons currently registered in inventoryButtonList.
    /// </summary>
    private void OnClickDumpItems(bool isOn)
    {
        if (isOn)
        {
            state = WarehousePanelState.Dump;
            inventoryPanel.SetPanelType(InventoryPanelState.WarehouseStorage_Dump);

            if (mode == WarehousePanelMode.Warehouse)
            {
                foreach (var item in inventoryButtonList)
                {
                    item.OnPanelDumpState();
                }
            }
            else
            {
                // A cargo ship that is not in a port stays in normal state even with dump switched
                // on, matching the button states ReloadItemsButton sets.
                if(selectionShipLandingPortID == -1)
                {
                    foreach (var item in inventoryButtonList)
                    {
                        item.OnPanelNormalState();
                    }
                }
                else
                {
                    foreach (var item in inventoryButtonList)
                    {
                        item.OnPanelDumpState();
                    }
                }
                
            }
        }
        else
        {
            state = WarehousePanelState.Normal;
            inventoryPanel.SetPanelType(InventoryPanelState.WarehouseStorage);

            foreach (var item in inventoryButtonList)
            {
                item.OnPanelNormalState();
            }
        }
    }
    #endregion Toggle

    /// <summary>
    /// Selects the ship whose cargo the inventory panel shows, fills its status labels and sets
    /// inventorySelectionShipLandingPortID. An en-route ship, or a fleet ship outside the port
    /// scene, gets -1. Any other ship gets its current location ID.
    /// </summary>
    public void SetupSelectionShip(int selectionShipIn)
    {
        this.inventorySelectionShip = selectionShipIn;
        this.inventorySelectionShipDetailData = PlayerManager.Inst.Airship.AllShipDetailData()[this.inventorySelectionShip];
        
        // En route: the location label shows the destination port and transfers stay locked until
        // Update completes the arrival.
        if (inventorySelectionShipDetailData.TimeTransferred > 0)
        {
            panelStatusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_available_in");
            shipStatusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_en_route");
            shipLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(inventorySelectionShipDetailData.ToLocation.LocationId));
            this.inventorySelectionShipLandingPortID = -1;
        }
        else
        { 
            // Fleet ships count as landed only in the port scene, and then at their own location.
            if (inventorySelectionShip == PlayerManager.Inst.Profile.ActiveShip || inventorySelectionShip == PlayerManager.Inst.Profile.FirstEscortShipIndex || inventorySelectionShip == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                shipStatusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_players_fleet");
                if (isInPort)
                {
                    panelStatusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_allow_transfer");
                    panelLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(inventorySelectionShipDetailData.Location.LocationId));
                    shipLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(inventorySelectionShipDetailData.Location.LocationId));
                    this.inventorySelectionShipLandingPortID = inventorySelectionShipDetailData.Location.LocationId;
                }
                else
                {
                    panelStatusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_players_fleet");
                    panelLocationText.text = LocalizationManager.Inst.GetLocalizedValue("travel_traversingthesky");
                    shipLocationText.text = LocalizationManager.Inst.GetLocalizedValue("travel_traversingthesky");
                    this.inventorySelectionShipLandingPortID = -1;
                }
            }
            else
            {
                panelStatusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_allow_transfer");
                panelLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(inventorySelectionShipDetailData.Location.LocationId));
                shipStatusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_standby");
                shipLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(inventorySelectionShipDetailData.Location.LocationId));
                this.inventorySelectionShipLandingPortID = inventorySelectionShipDetailData.Location.LocationId;
            }
        }

        // The inventory panel is told whether the ship is en route.
        inventoryPanel.SetupSelectionShip(selectionShipIn, inventorySelectionShipDetailData.TimeTransferred > 0);

        CheckTransferShipButtonActive();
    }

    /// <summary>
    /// Sets which send and abort buttons are visible and what they do. Both pairs are hidden in
    /// Cargo mode and for any fleet ship. An en-route ship gets abort buttons. A parked ship gets
    /// send buttons that depend on where it sits relative to the viewed port.
    /// </summary>
    public void CheckTransferShipButtonActive()
    {
        if (mode == WarehousePanelMode.Cargo || 
            inventorySelectionShip == PlayerManager.Inst.Profile.ActiveShip || inventorySelectionShip == PlayerManager.Inst.Profile.FirstEscortShipIndex|| 
            inventorySelectionShip == PlayerManager.Inst.Profile.SecondEscortShipIndex)
        {
            sendShipButton.gameObject.SetActive(false);
            abortButton.gameObject.SetActive(false);

            openSendShipButton.gameObject.SetActive(false);
            abortButton2.gameObject.SetActive(false);
        }
        else
        {
            // Both abort buttons open the same confirmation. They are enabled only when
            // CheckCanAbortTransferringShip allows it.
            if(inventorySelectionShipDetailData.TimeTransferred > 0)
            { 
                sendShipButton.gameObject.SetActive(false);
                abortButton.gameObject.SetActive(true);
                abortButton.onClick.RemoveAllListeners();
                abortButton.onClick.AddListener(() => {
                    PersistencePanel.Inst.OpenConfirmationPanel(
                        LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_header"),
                        LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_description"),
                        LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_abort"),
                        LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_cancel"),
                        () => {
                            // Clears the ship's transfer with an empty location and -1, marks the
                            // data changed and refreshes the labels and the location panel.
                            PlayerManager.Inst.Airship.PlayerShipDetail.SetTransferLocation(this.inventorySelectionShip, new PlayerData.Inventory.ItemLocation(), -1);
                            PlayerManager.Inst.Airship.SetDataChanged();

                            SetupSelectionShip(this.inventorySelectionShip);
                            warehouseLocationPanel.ReloadPanel();
                        },
                        null
                        );
                });


                openSendShipButton.gameObject.SetActive(false);
                abortButton2.gameObject.SetActive(true);
                abortButton2.onClick.RemoveAllListeners();
                abortButton2.onClick.AddListener(() => {
                    PersistencePanel.Inst.OpenConfirmationPanel(
                    LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_header"),
                    LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_description"),
                    LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_abort"),
                    LocalizationManager.Inst.GetLocalizedValue("sendship_abort_confirmation_cancel"),
                    () => {
                        PlayerManager.Inst.Airship.PlayerShipDetail.SetTransferLocation(this.inventorySelectionShip, new PlayerData.Inventory.ItemLocation(), -1);
                        PlayerManager.Inst.Airship.SetDataChanged();

                        SetupSelectionShip(this.inventorySelectionShip);
                        warehouseLocationPanel.ReloadPanel();
                    },
                    null
                    );
                });

                bool canAbort = CheckCanAbortTransferringShip(inventorySelectionShipDetailData);
                abortButton.interactable = canAbort;
                abortButton2.interactable = canAbort;


            }
            else
            {
                // Read once here so that the send listeners below use this ship record.
                ShipData currentShipData = PlayerManager.Inst.Airship.AllShipsData()[this.inventorySelectionShip];

                // A ship already at the viewed port gets only the openSendShipButton and no direct
                // send button.
                if (inventorySelectionShipDetailData.Location.LocationId == viewPortID)
                {
                    sendShipButton.gameObject.SetActive(false);
                    abortButton.gameObject.SetActive(false);

                    openSendShipButton.gameObject.SetActive(true);
                    abortButton2.gameObject.SetActive(false);
                }
                else
                { 
                    // A ship elsewhere can be sent here only while this port's hangar check
                    // passes. Both send buttons are disabled when the ship carries more items than
                    // its cargo limit; for example, 12 items with a limit of 10 disables them.
                    string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(this.viewPortID);
                    PortFacilities pfInPort = PortFacilities.GetPortFacilitie(portName);
                    int shipNumItems = InventoryExtension.GetCargoItemsCount(this.inventorySelectionShip, out int shipCargoLimit);

                    // Compares the value GetHangarSpace returns for the viewed port with the value
                    // it writes to its out parameter. ReloadWarehouseStorageByPortID shows the
                    // same pair as hangar "x/y".
                    if (FacilitiesExtension.GetHangarSpace(portName, this.viewPortID, pfInPort, out int remainingSpace) < remainingSpace)
                    {
                        sendShipButton.gameObject.SetActive(true);
                        abortButton.gameObject.SetActive(false);

                        sendShipButton.interactable = shipNumItems <= shipCargoLimit;
                        sendShipButton.onClick.RemoveAllListeners();
                        sendShipButton.onClick.AddListener(()=> { 
                            PersistencePanel.Inst.OpenShipTransfer(this.inventorySelectionShip, currentShipData, inventorySelectionShipDetailData, () => {
                                SetupSelectionShip(this.inventorySelectionShip);
                                warehouseLocationPanel.ReloadPanel();
                            }, viewPortID);
                        });
                    }
                    else
                    {
                        sendShipButton.gameObject.SetActive(false);
                        abortButton.gameObject.SetActive(false);
                    }

                    openSendShipButton.interactable = shipNumItems <= shipCargoLimit;
                    openSendShipButton.gameObject.SetActive(true);
                    abortButton2.gameObject.SetActive(false);
                }

                // Attached in both parked cases, so openSendShipButton always opens the transfer
                // screen for this ship with the viewed port.
                openSendShipButton.onClick.RemoveAllListeners();
                openSendShipButton.onClick.AddListener(() => {

                    
                    PersistencePanel.Inst.OpenShipTransfer(this.inventorySelectionShip, currentShipData, inventorySelectionShipDetailData, () => {
                        SetupSelectionShip(this.inventorySelectionShip);
                        warehouseLocationPanel.ReloadPanel();
                    }, viewPortID);
                });
            }
        }
    }

    /// <summary>
    /// Shows or hides the ship status block without changing any state.
    /// </summary>
    public void SetShipStatusObjActive(bool isActive)
    {
        shipStatusObj.SetActive(isActive);
    }

    /// <summary>
    /// Switches to Warehouse mode for a port: clears the cargo ship, computes slot capacity from
    /// the port's warehouse level, fills the location header and facility sizes, reloads the grid
    /// and rebuilds the facility buttons.
    /// </summary>
    public void ReloadWarehouseStorageByPortID(int portIDIn)
    {
        this.viewPortID = portIDIn;

        // selectionCargoShip -1 keeps the fleet banding and the Cargo branches off.
        this.selectionCargoShip = -1;
        inventoryPanel.SetupTransferDestinationToWarehouse();

        storageStatusText.text = LocalizationManager.Inst.GetLocalizedValue("warehouse_header");
        storageLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(viewPortID));

        string name = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portIDIn);
        PortFacilities pf = PortFacilities.GetPortFacilitie(name);
        // A stored warehouse level below the port's start level is raised to the start level and
        // saved.
        int upgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(name);

        if (upgradeTime < pf.warehouseData.StartLevel)
        {
            PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(name, pf.warehouseData.StartLevel);
            upgradeTime = pf.warehouseData.StartLevel;
        }

        numWarehouseStorageTotalSlot = 0;
        // Level n takes its capacity from UpgradedValue[n − 1], and level 0 means no slots. For
        // example, level 2 reads UpgradedValue[1].
        if (upgradeTime > 0)
        {
            numWarehouseStorageTotalSlot = pf.warehouseData.UpgradedValue[upgradeTime - 1];
        }

        // Mode is set before ReloadWarehousPanel below because that reload branches on it.
        mode = WarehousePanelMode.Warehouse;
        locationGrpObj.SetActive(true);

        string portNamePrefix = PortsTravelDataManager.Inst.GetPrefixByID(viewPortID);
        // The prefix is localized and followed by a space, or left empty when the port has none.
        portNamePrefix = string.IsNullOrEmpty(portNamePrefix) ? "" : LocalizationManager.Inst.GetLocalizedValue(portNamePrefix) + " ";
        string portName = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(viewPortID));
        // The prefixed name is passed through localization once more before the port word is
        // appended.
        locationNameText.text = LocalizationManager.Inst.GetLocalizedValue(portNamePrefix + portName) + " " + LocalizationManager.Inst.GetLocalizedValue("travel_port");
        // The background is loaded by the port's asset name from Resources. When none is found,
        // the previous sprite stays.
        Sprite iconWarehouseInfo = Resources.Load<Sprite>("LocationWarehouseBGImage/T_UI_Warehouse_Info_" + PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portIDIn));
        if (iconWarehouseInfo != null)
        {
            locationBG.sprite = iconWarehouseInfo;
        }
        locationDesText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetFullDescriptionByID(viewPortID));

        ReloadWarehousPanel();

        //Facilities
        if (numWarehouseStorageTotalSlot <= 0)
        {
            // Without capacity both numbers show as dashes.
            warehouseSizeText.text = "-/-";
        }
        else
        {
            // Counts every item at the port without currentFilter, so this figure can differ from
            // the filtered space text.
            int warehouseStorageCount = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, portIDIn))
                .GetSortedItemsDataDictSize(false);
            warehouseSizeText.text = warehouseStorageCount.ToString() + "/" + numWarehouseStorageTotalSlot.ToString();
        }

        // The hangar figure is shown as the returned value over the out count, or as dashes when
        // the count is 0 or less.
        int hangarSpace = FacilitiesExtension.GetHangarSpace(name, portIDIn, pf, out int hangarCount);
        if (hangarCount <= 0)
        {
            hangarSizeText.text = "-/-";
        }
        else
        {
            hangarSizeText.text = hangarSpace.ToString() + "/" + hangarCount.ToString();
        }

        // Facility buttons are rebuilt from scratch on every port load.
        ClearPortFacilityButtons();
        // Visits each FacilityTypes value and, for each one the port has a table for, each
        // facility of that type.
        foreach (FacilityTypes facilityType in (FacilityTypes[])System.Enum.GetValues(typeof(FacilityTypes)))
        {
            string facilityTypeName = facilityType.ToString();
            if (pf.IsHasBuildingTable(facilityTypeName))
            {
                foreach (int facilityID in pf.GetFacilitiesList(facilityTypeName))
                {
                    FacilityData fd = pf.GetFacilityDataByIndex(facilityID);
                    if (fd != null)
                    {
                        // Only facilities whose arrival connections include Merchant or Factory
                        // get a button.
                        if (fd.Arrivalconnectiontypes.Contains(FacilityConnectionTypes.Merchant) || fd.Arrivalconnectiontypes.Contains(FacilityConnectionTypes.Factory))
                        {
                            bool isPortHasItem = false;
                            // The Merchant connection is preferred, and Factory is used only when
                            // there is no Merchant entry. That index also picks the condition,
                            // connection type and ID used below.
                            int id = fd.Arrivalconnectiontypes.IndexOf(FacilityConnectionTypes.Merchant);
                            if (id == -1)
                            {
                                id = fd.Arrivalconnectiontypes.IndexOf(FacilityConnectionTypes.Factory);
                            }
                            // A facility with no item conditions is always listed. Otherwise it is
                            // listed only when the player has the items in the arrival condition
                            // at the chosen index.
                            if (fd.Arrivalitemconditions.Count == 0 && fd.Departureitemconditions.Count == 0)
                            {
                                isPortHasItem = true;
                            }
                            else if (id < fd.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(fd.Arrivalitemconditions[id]))
                            {
                                isPortHasItem = true;
                            }

                            if (isPortHasItem)
                            {
                                int facilityLevel = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(name, facilityID);
                                // The button gets the facility's localized name, its "_b" icon,
                                // the chosen connection and the player's upgrade level for it.
                                GeneratePortFacilityButton(LocalizationManager.Inst.GetLocalizedValue(fd.Name), facilitieIconGroup.GetSpriteByName(fd.IconName + "_b")
                                , fd.Arrivalconnectiontypes[id], fd.Arrivalconnectionids[id], facilityLevel, portIDIn, name, facilityID);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the facility buttons from the last load, keeping children named with a leading "*".
    /// </summary>
    private void ClearPortFacilityButtons()
    {
        Transform trans = null;
        for (int i = 0; i < portFacilityContentGrpTrans.childCount; i++)
        {
            trans = portFacilityContentGrpTrans.GetChild(i);
            if (!trans.name.StartsWith("*"))
            {
                Destroy(trans.gameObject);
            }
        }
    }

    /// <summary>
    /// Creates an active facility button named after its connection type and IDs. The button gets
    /// OnCloseFacilityPanel so that both panels reload when the facility panel closes.
    /// </summary>
    private void GeneratePortFacilityButton(string titleName, Sprite icon, FacilityConnectionTypes type, string connectionids, int currentLevel, int portID, string portName, int facilityId)
    {
        var buttonCtrl = Instantiate(portFacilityButtonTemplate, portFacilityContentGrpTrans);
        buttonCtrl.gameObject.SetActive(true);
        buttonCtrl.name = $"{type}_{connectionids}";

        if (icon == null)
        {
            icon = facilitieIconGroup.GetSpriteByName("SBStoreIcon_b");
        }

        buttonCtrl.Setup(titleName, icon, type, connectionids, currentLevel, portID, portName, facilityId, OnCloseFacilityPanel);
    }

    /// <summary>
    /// Switches to Cargo mode for a ship. It sets selectionShipLandingPortID and the status labels
    /// the same way SetupSelectionShip does, and computes capacity from cargo space instead of a
    /// warehouse level.
    /// </summary>
    public void ReloadWarehouseStorageByCargoShip(int selectionCargoShipIn)
    {
        this.selectionCargoShip = selectionCargoShipIn;
        inventoryPanel.SetupSelectionCargoShip(this.selectionCargoShip);

        var selectionShipData = PlayerManager.Inst.Airship.AllShipsData()[this.selectionCargoShip];
        var selectionShipDetail = PlayerManager.Inst.Airship.AllShipDetailData()[this.selectionCargoShip];
        // An en-route ship shows its destination and counts as not landed, so dump buttons stay
        // normal and transfers are locked.
        if (selectionShipDetail.TimeTransferred > 0)
        {
            storageStatusText.text = LocalizationManager.Inst.GetLocalizedValue(selectionShipData.GetShipName()) + " - " + LocalizationManager.Inst.GetLocalizedValue("ship_status_en_route");
            storageLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(selectionShipDetail.ToLocation.LocationId));
            this.selectionShipLandingPortID = -1;
        }
        else
        {
            if (selectionCargoShip == PlayerManager.Inst.Profile.ActiveShip || selectionCargoShip == PlayerManager.Inst.Profile.FirstEscortShipIndex || selectionCargoShip == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                storageStatusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_players_fleet");
                if (isInPort)
                {
                    storageLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(selectionShipDetail.Location.LocationId));
                    this.selectionShipLandingPortID = selectionShipDetail.Location.LocationId;
                }
                else
                {
                    storageLocationText.text = LocalizationManager.Inst.GetLocalizedValue("travel_traversingthesky");
                    this.selectionShipLandingPortID = -1;
                }
            }
            else
            { 
                storageStatusText.text = LocalizationManager.Inst.GetLocalizedValue(selectionShipData.GetShipName());
                storageLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(selectionShipDetail.Location.LocationId));
                this.selectionShipLandingPortID = selectionShipDetail.Location.LocationId;
            }
        }
        
        // A fleet ship's capacity is the active ship's cargo space plus each escort's frame and
        // part cargo. This matches the escort ranges drawn in ReloadItemsButton. For example, 20 +
        // 16 + 8 gives 44 slots.
        if (selectionCargoShip == PlayerManager.Inst.Profile.ActiveShip || selectionCargoShip == PlayerManager.Inst.Profile.FirstEscortShipIndex || selectionCargoShip == PlayerManager.Inst.Profile.SecondEscortShipIndex)
        {
            numWarehouseStorageTotalSlot = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();
            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                List<PartSaveData> partList = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                int firstEscortSize = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                foreach (PartSaveData partData in partList)
                {
                    BasePartData partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);
                    if (partData.Type == PartTypes.Storage)
                    {
                        firstEscortSize += (partBaseData as StoragePartData).CargoSpace;
                    }
                    else if (partData.Type == PartTypes.Protection)
                    {
                        firstEscortSize += (partBaseData as ProtectionPartData).CargoSpace;
                    }
                }
                numWarehouseStorageTotalSlot += firstEscortSize;
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                List<PartSaveData> partList = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                int secondEscortSize = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                foreach (PartSaveData partData in partList)
                {
                    BasePartData partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);
                    if (partData.Type == PartTypes.Storage)
                    {
                        secondEscortSize += (partBaseData as StoragePartData).CargoSpace;
                    }
                    else if (partData.Type == PartTypes.Protection)
                    {
                        secondEscortSize += (partBaseData as ProtectionPartData).CargoSpace;
                    }
                }
                numWarehouseStorageTotalSlot += secondEscortSize;
            }
        }
        else
        {
            // A ship outside the fleet counts only its own frame cargo plus its Storage and
            // Protection parts.
            List<PartSaveData> partList = PlayerManager.Inst.Airship.GetShipPart(this.selectionCargoShip);
            numWarehouseStorageTotalSlot = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[this.selectionCargoShip].FrameId);
            foreach (PartSaveData partData in partList)
            {
                BasePartData partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);
                if (partData.Type == PartTypes.Storage)
                {
                    numWarehouseStorageTotalSlot += (partBaseData as StoragePartData).CargoSpace;
                }
                else if (partData.Type == PartTypes.Protection)
                {
                    numWarehouseStorageTotalSlot += (partBaseData as ProtectionPartData).CargoSpace;
                }
            }
        }

        // Mode is set before the reload because ReloadWarehousPanel branches on it. The location
        // group is hidden because it describes a port.
        mode = WarehousePanelMode.Cargo;
        locationGrpObj.SetActive(false);

        ReloadWarehousPanel();
        inventoryPanel.ReloadInventory();
    }

    /// <summary>
    /// Closes the popup, calls the close callback, marks the inventory changed, turns off both dump
    /// toggles, plays the exit transitions and resumes production.
    /// </summary>
    public override void ClosePopup()
    {
        base.ClosePopup();

        // The callback runs before the dump toggles are reset and before production resumes.
        onCloseCallback?.Invoke();

        PlayerManager.Inst.Inventory.SetDataChanged();
        // Turning the toggle off fires OnClickDumpItems(false), so the panel reopens in Normal
        // state.
        dumpToggle.isOn = false;

        inventoryPanel.ResetDumpToggle();
        inventoryPanel.PlayTransitionOut();
        warehouseLocationPanel.PlayTransitionOut();

        mainUiTransition.PlayTransitionOut();
        uiSubTransitionComponent.PlayTransitionOut();

        warehouseLocationPanel.Search.OnReset();

        IndustryProductionManager.Inst.isPauseProduct = false;

        // The port controller is notified only when the popup was opened in the port scene and the
        // controller exists.
        PortController portController = SceneController.Inst.GetGameController<PortController>();
        if (portController != null && isInPort)
        {
            portController.IsReadyToleave();
        }
    }

    public void SetupRootNotification(ParentNotifyableUI rootNotifyable)
    {
        currentRootNotifyable = rootNotifyable;
    }

    /// <summary>
    /// Acts only on the toggle being switched on, so the toggle that turns off does not switch the
    /// view back.
    /// </summary>
    public void OnSwitchLocationTabToggle(WarehouseLocationTabToggle toggle)
    {
        if (toggle.Toggle.isOn)
        {
            OnSwitchFilter(toggle.Filter);
        }
    }

    /// <summary>
    /// Shows either the description text or the facilities group. Any other tab value changes
    /// nothing.
    /// </summary>
    public void OnSwitchFilter(WarehouseLocationTab type)
    {
        if (type == WarehouseLocationTab.Description)
        {
            locationDesText.gameObject.SetActive(true);
            facilitiesGrpObj.SetActive(false);
        }
        else if (type == WarehouseLocationTab.Facilities)
        {
            locationDesText.gameObject.SetActive(false);
            facilitiesGrpObj.SetActive(true);
        }
    }

    #region Utilities
    /// <summary>
    /// Shows the largest non-zero unit and every smaller unit down to seconds, each followed by its
    /// localized short suffix. For example, 3 h 5 m 9 s takes the hours branch with 3, 5 and 9, and
    /// 40 s takes the last branch.
    /// </summary>
    private string GetETAString(System.TimeSpan t)
    {
        if (t.Days > 0)
        {
            return string.Format("{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortday") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " {2}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " {3}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec"), t.Days, t.Hours, t.Minutes, t.Seconds);
        }
        else if (t.Hours > 0)
        {
            return string.Format("{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " {2}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec"), t.Hours, t.Minutes, t.Seconds);
        }
        else if (t.Minutes > 0)
        {
            return string.Format("{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec"), t.Minutes, t.Seconds);
        }
        else
        {
            return string.Format("{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec"), t.Seconds);
        }
    }

    /// <summary>
    /// A facility can change both storages, so both panels reload after it closes.
    /// </summary>
    public void OnCloseFacilityPanel()
    {
        ReloadWarehousPanel();
        inventoryPanel.ReloadInventory();
    }

    /// <summary>
    /// Opens the map focused on the viewed port, not on the docked port.
    /// </summary>
    public void OnClickOpenMapButton()
    {
        PersistencePanel.Inst.OpenMapWithCustomFocus(viewPortID);
    }

    /// <summary>
    /// Aborting sends the ship back, so the hangar check uses the port in the ship's Location
    /// field, not the ToLocation destination that the en-route labels show. It is the same
    /// comparison as the send button's, and returns true only when the returned value is below the
    /// out count.
    /// </summary>
    private bool CheckCanAbortTransferringShip(ShipDetailData shipDetail)
    {
        //Check space
        int portID = shipDetail.Location.LocationId;
        string toBePortName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portID);
        PortFacilities pfInToBePort = PortFacilities.GetPortFacilitie(toBePortName);
        if (FacilitiesExtension.GetHangarSpace(toBePortName, portID, pfInToBePort, out int remainingSpace_toBePort) < remainingSpace_toBePort)
        {
            return true;
        }

        return false;
    }
    #endregion Utilities

    /// <summary>
    /// Warehouse shows a port's storage, and Cargo shows a ship's hold or the combined fleet hold.
    /// </summary>
    private enum WarehousePanelMode
    {
        Warehouse = 0,
        Cargo = 1,
    }

    /// <summary>
    /// Dump makes grid and inventory clicks delete items instead of transferring them.
    /// </summary>
    private enum WarehousePanelState
    {
        Normal = 0,
        Dump = 1,
    }
}
