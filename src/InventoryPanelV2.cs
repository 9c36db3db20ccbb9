/*
 * A Unity UI panel that shows a ship's or fleet's cargo, the treasury or the officer list in a
 * fixed pool of toggle buttons, one page at a time, and lets the player dump items or move them
 * into a warehouse. A caller picks a ship with SetupSelectionShip and a tab. OnCargoTab or
 * OnTreasuryTab builds a filtered dictionary and passes it to SetupWithItemsData, which sorts it,
 * groups it into stacks and sets the page count on the PagingRow. The row's page callback,
 * OnUpdatePage, then rebinds the pooled buttons. Every click handler changes player data, rebuilds
 * the dictionaries with the current filter and calls OnUpdatePage again. Awake must run first,
 * because it creates the button pool and registers the page callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameData.ShipParts;
using TMPro;
using UnityEngine.InputSystem;

/// <summary>
/// The fields mode, state, isTreasuryPanel, selectionShip and the current data dictionaries are
/// shared by every reload and click handler. Each handler reads them when it fires, not when it was
/// bound.
/// </summary>
public class InventoryPanelV2 : MonoBehaviour
{
    /// <summary>
    /// Chooses which dictionary the button pool shows. ReloadInventoryItems and UpdateSpaceText
    /// both switch on this value.
    /// </summary>
    enum InventoryPanelMode
    {
        Cargo = 0,
        Officers = 1,
    }

    /// <summary>
    /// Chooses where an officer click sends the officer: the warehouse viewport, or the ship stored
    /// in selectionCargoShip.
    /// </summary>
    enum InventoryPanelDestination
    {
        Warehouse = 0,
        Cargo = 1,
    }

    [SerializeField]
    TextMeshProUGUI spaceText;

    [SerializeField]
    InventoryItemToggle itemToggleTemplate;

    [SerializeField]
    RectTransform partGrpParent;

    [SerializeField]
    UiTransitionComponent uiTransition;

    [SerializeField]
    Toggle dumpToggle;

    [SerializeField]
    TextMeshProUGUI treasuryText;

    [SerializeField]
    TextMeshProUGUI headerText;

    [SerializeField]
    PagingRow pagingRow;

    [Header("Filter Toggle")]
    [SerializeField]
    Toggle defaultFilterToggle;

    [SerializeField]
    GameObject filterToggleGrp;

    /// <summary>
    /// Size of the button pool and number of entries per page. It is also the divisor for maxPage,
    /// so a page index p covers entry indexes p*25 to p*25+24 with the default of 25.
    /// </summary>
    [SerializeField]
    int MAX_PAGE_INVENTORY = 25;

    #region Warehouse Storage
    [Header("Warehouse Storage")]

    [SerializeField]
    WarehouseStoragePanel warehouseStoragePanel;

    [SerializeField]
    WarehouseLocationPanel warehouseLocationPanel;

    [SerializeField]
    GameObject cargoBG;

    [SerializeField]
    GameObject treasuryBG;

    public Toggle cargoToggle;
    public Toggle treasuryToggle;

    [Header("Test")]
    [SerializeField]
    bool test;
    /// <summary>
    /// Used only when test is on. Start then walks 55 slots and fills the first 52 with random
    /// parts, leaving 3 slot numbers with no entry.
    /// </summary>
    int testTotalSlot = 55;
    int testOccupySlot = 52;
    #endregion

    /// <summary>
    /// A value of -1 means the whole fleet (see IsSelectShipInFleet). Any other value is used
    /// directly as an index into AllShipsData and GetShipPart.
    /// </summary>
    int selectionShip = -1;
    /// <summary>
    /// Target ship for officer transfers when transferDestination is Cargo. It is set back to -1
    /// when the destination returns to the warehouse.
    /// </summary>
    int selectionCargoShip = -1;

    /// <summary>
    /// The fixed pool built once in GenerateInventoryItems. Slot i on screen is always
    /// baseInventoryButtonList[i] and is only rebound, never destroyed.
    /// </summary>
    List<InventoryItemToggle> baseInventoryButtonList = new List<InventoryItemToggle>();
    /// <summary>
    /// Only the pool buttons bound to a real entry on the current page. It is cleared and refilled
    /// on each reload, and SetPanelType restyles only these buttons.
    /// </summary>
    List<InventoryItemToggle> inventoryButtonList = new List<InventoryItemToggle>();

    /// <summary>
    /// Officers sorted by InventoryExtension. Buttons look up entries by position, both through the
    /// key list and through ElementAt, so the dictionary order must stay stable between a reload
    /// and a click.
    /// </summary>
    Dictionary<int, OfficersData> currentOfficerData;
    /// <summary>
    /// Maps an entry key to an item id. It holds only entries that passed the current filter.
    /// </summary>
    Dictionary<int, string> currentItemsData;
    /// <summary>
    /// Uses the same keys as currentItemsData and maps each to the list of UUIDs in that stack. Its
    /// Count is the number shown on the button, and its Last element is the one removed or moved by
    /// a single click. Handlers read both dictionaries with ElementAt(index), so the two must share
    /// key order.
    /// </summary>
    Dictionary<int, List<int>> currentItemStackList;

    /// <summary>
    /// Zero-based index of the last page, passed to the paging row.
    /// </summary>
    int maxPage = 0;

    /// <summary>
    /// Keeps CheckInitPagingRow from registering the page callback more than once.
    /// </summary>
    bool isInitPagingRow = false;


    InventoryPanelMode mode;
    /// <summary>
    /// Decides what clicks do and how buttons are styled. It is set through SetPanelType,
    /// OnClickDumpItems or SetupSelectionShipForViewOnlyMode.
    /// </summary>
    InventoryPanelState state;

    /// <summary>
    /// When true, entries are treasury items. Cargo capacity, escort tagging, dumping and warehouse
    /// transfers are all skipped for them.
    /// </summary>
    public bool isTreasuryPanel;
    /// <summary>
    /// When nonzero, GetCargoTotalSlot returns this value instead of adding up ship and part
    /// capacity.
    /// </summary>
    int forceSpace = 0;

    /// <summary>
    /// The last filter chosen. It is reapplied every time the data is rebuilt after a dump or
    /// transfer, so the view keeps its filter.
    /// </summary>
    MerchantPlayerOfferSubFilter currentSelectFilter;

    /// <summary>
    /// When true, buttons in WarehouseStorage_Dump state stay Normal instead of switching to Dump,
    /// both here and in ReloadItemsButton.
    /// </summary>
    bool isSelectionShipTransferring = false;
    InventoryPanelDestination transferDestination;

    /// <summary>
    /// Flipped with the P key in Update, and passed to the sorting call through the tab and filter
    /// methods.
    /// </summary>
    bool isDebug = false;

    /// <summary>
    /// Set by the transition methods. Update reads it so the debug key works only while the panel
    /// is shown.
    /// </summary>
    bool isActivePanel = false;

    #region Public methods

    /// <summary>
    /// Stores the new state and restyles only the currently bound buttons. Empty and hidden slots
    /// are left untouched. ReloadItemsButton applies an equivalent state-to-style table when it
    /// binds buttons, so the two must change together. Any state not listed below, such as Normal,
    /// unchecks the dump toggle and shows normal buttons.
    /// </summary>
    public void SetPanelType(InventoryPanelState panelTypeIn)
    {
        state = panelTypeIn;
        if (state == InventoryPanelState.Dump)
        {
            if (dumpToggle != null)
            {
                // Setting the toggle without notify keeps OnClickDumpItems from firing, since that
                // method calls SetPanelType itself.
                dumpToggle.SetIsOnWithoutNotify(true);
            }
            // Treasury entries can't be dumped, so in Dump state they keep the normal look.
            if (isTreasuryPanel)
            {
                foreach (InventoryItemToggle btn in inventoryButtonList)
                {
                    btn.OnPanelNormalState();
                }
            }
            else
            {
                foreach (InventoryItemToggle btn in inventoryButtonList)
                {
                    btn.OnPanelDumpState();
                }
            }
        }
        else if (state == InventoryPanelState.ViewOnly)
        {
            foreach (InventoryItemToggle btn in inventoryButtonList)
            {
                btn.SetButtonState(InventoryItemToggle.ButtonState.Normal, false);
            }
        }
        else if (state == InventoryPanelState.WarehouseStorage)
        {
            foreach (InventoryItemToggle btn in inventoryButtonList)
            {
                btn.OnPanelNormalState();
            }
        }
        else if (state == InventoryPanelState.WarehouseStorage_Dump)
        {
            // While a ship transfer is in progress, dump styling is suppressed even in the dump
            // variant of warehouse storage.
            if (isSelectionShipTransferring)
            {
                foreach (InventoryItemToggle btn in inventoryButtonList)
                {
                    btn.OnPanelNormalState();
                }
            }
            else
            {
                foreach (InventoryItemToggle btn in inventoryButtonList)
                {
                    btn.OnPanelDumpState();
                }
            }
        }
        else
        {
            if (dumpToggle != null)
            {
                dumpToggle.SetIsOnWithoutNotify(false);
            }
            foreach (InventoryItemToggle btn in inventoryButtonList)
            {
                btn.OnPanelNormalState();
            }
        }
    }

    /// <summary>
    /// Switches to officer mode and recalculates the pages. Integer division gives one page for up
    /// to 25 officers: 26 officers give (26-1)/25 = 1, so two pages. No officers give -1/25 = 0,
    /// since C# truncates toward zero. The paging row is told the new maximum, but no buttons are
    /// redrawn here.
    /// </summary>
    public void SetupWithOfficerData(Dictionary<int, OfficersData> data)
    {
        CheckInitPagingRow();
        mode = InventoryPanelMode.Officers;
        // Paging row tab index: 0 marks officers, 1 the treasury and 2 cargo, out of the three
        // tabs set up in CheckInitPagingRow.
        pagingRow.SetSelectedIndex(0);

        currentOfficerData = InventoryExtension.GetSortedOfficersDataDict(data);
        maxPage = (currentOfficerData.Count - 1) / MAX_PAGE_INVENTORY;
        pagingRow.ReloadMaxpage(maxPage);
    }

    /// <summary>
    /// The isDebug parameter hides the field of the same name, so the argument, not the field,
    /// reaches the sorting call. A nonzero forceSpaceIn is stored and overrides capacity in every
    /// later slot calculation until the next call.
    /// </summary>
    public void SetupWithItemsData(Dictionary<int, string> data, bool isTreasuryPanelIn = false, bool isDebug = false, int forceSpaceIn = 0)
    {
        CheckInitPagingRow();
        mode = InventoryPanelMode.Cargo;
        isTreasuryPanel = isTreasuryPanelIn;
        if(isTreasuryPanel)
        {
            pagingRow.SetSelectedIndex(1);

        }
        else
        {
            pagingRow.SetSelectedIndex(2);
        }
        forceSpace = forceSpaceIn;

        // Replaces both current dictionaries at once. The out parameter overwrites
        // currentItemStackList with the stacks matching the new item dictionary.
        currentItemsData = InventoryExtension.GetSortedItemsDataDict(data, out currentItemStackList, isDebug);

        // Treasury pages follow the number of stacked entries. Cargo pages follow total capacity
        // so that empty slots also get pages. For example, a capacity of 60 gives (60-1)/25 = 2,
        // which is three pages, even if only 10 entries exist.
        int slot = currentItemsData.Count;
        if (!isTreasuryPanel)
        {
            slot = GetCargoTotalSlot();
        }

        maxPage = (slot - 1) / MAX_PAGE_INVENTORY;

        pagingRow.ReloadMaxpage(maxPage);
    }

    #endregion

   /// <summary>
   /// Builds the button pool and registers the page callback before any setup call. Setup methods
   /// call CheckInitPagingRow again, but the guard makes that harmless.
   /// </summary>
   void Awake()
    {
        if (dumpToggle != null)
        {
            dumpToggle.onValueChanged.AddListener(OnClickDumpItems);
        }
        
        GenerateInventoryItems();
        CheckInitPagingRow();
    }

    /// <summary>
    /// Runs once. It registers OnUpdatePage as the page change callback and resets to the first
    /// page.
    /// </summary>
    void CheckInitPagingRow()
    {
        if (!isInitPagingRow)
        {
            pagingRow.SetuptabCount(3);
            pagingRow.SetupOnUpdatePage(OnUpdatePage);
            pagingRow.ResetCurrentPage();
            isInitPagingRow = true;
        }
    }

    /// <summary>
    /// Test mode only. It shows the panel and fills it with random parts under keys 10000 plus the
    /// slot number. Picking a random value up to the enum's length assumes PartTypes values run
    /// from 0 with no gaps.
    /// </summary>
    void Start()
    {
        if (test)
        {

            uiTransition.PlayTransitionIn(null, false);

            Dictionary<int, string> partsIDList = new Dictionary<int, string>();
            for (int i = 0; i < testTotalSlot; i++)
            {
                if (i < testOccupySlot)
                {
                    PartTypes partTypes = (PartTypes)UnityEngine.Random.Range(0, Enum.GetValues(typeof(PartTypes)).Length);
                    List<string> allIds = PartManager.Inst.GetAllPartId(partTypes);
                    partsIDList.Add(10000 + i, allIds[UnityEngine.Random.Range(0, allIds.Count)]);
                }
            }
            SetupWithItemsData(partsIDList);
        }
    }

    public void PlayTransitionIn()
    {
        uiTransition.PlayTransitionIn(null, false);
        isActivePanel = true;
    }

    /// <summary>
    /// The close callback runs right after the transition starts, and it stays registered for later
    /// closes.
    /// </summary>
    public void PlayTransitionOut()
    {
        uiTransition.PlayTransitionOut(null, false);
        isActivePanel = false;
        if(closePopupCallback != null)
        {
            closePopupCallback();
        }
    }

    UnityAction closePopupCallback;
    public void SetClosePopupCallback(UnityAction callback)
    {
        closePopupCallback = callback;
    }

    /// <summary>
    /// A cheat shortcut, active only when QuickCheat is on, the panel is shown and cargo mode is
    /// active. Each P press flips isDebug and rebuilds the current tab with the new flag.
    /// </summary>
    private void Update()
    {
        if(!DebugConsoleManager.Inst.QuickCheat)
        {
            return;
        }

        if (Keyboard.current.pKey.wasPressedThisFrame && isActivePanel && mode == InventoryPanelMode.Cargo)
        {
            isDebug = !isDebug;
            ReloadInventory();
            UpdateSpaceText();
        }

    }

    /// <summary>
    /// Called by the paging row on page change and directly after every data change. It rebinds the
    /// visible slots and then refreshes the capacity text.
    /// </summary>
    void OnUpdatePage()
    {
        ReloadInventoryItems();
        UpdateSpaceText();
    }

    /// <summary>
    /// Runs only once, because later calls return as soon as the pool has buttons.
    /// MAX_PAGE_INVENTORY must not change after this, because the reload loops index the pool by
    /// slot up to that value.
    /// </summary>
    public void GenerateInventoryItems()
    {
        if (baseInventoryButtonList.Count > 0)
        {
            return;
        }

        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            InventoryItemToggle newButton = CloneButton();
            baseInventoryButtonList.Add(newButton);
        }
    }

    void ReloadInventoryItems()
    {
        switch (mode)
        {
            case InventoryPanelMode.Cargo:
                ReloadItemsButton();
                break;
            case InventoryPanelMode.Officers:
                ReloadOfficerButton();
                break;
        }
    }

    /// <summary>
    /// Passing false to SetParent keeps the template's local layout values instead of its world
    /// position, so the parent's layout places the clone.
    /// </summary>
    InventoryItemToggle CloneButton()
    {
        InventoryItemToggle tog = Instantiate(itemToggleTemplate);
        tog.transform.SetParent(partGrpParent.transform, false);
        return tog;
    }


    /// <summary>
    /// Rebinds each pool slot to the officer at page index i + CurrentPage*MAX_PAGE_INVENTORY. For
    /// example, slot 3 on page 1 shows entry 28. Slots past the end are hidden. VIP officers are
    /// hidden but still use up their slot position, so a page can show fewer than 25 officers.
    /// </summary>
    void ReloadOfficerButton()
    {
        inventoryButtonList.Clear();
        List<int> keys = currentOfficerData.Keys.ToList();
        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            int index = i + pagingRow.CurrentPage * MAX_PAGE_INVENTORY;

            // Handle clear if index inavailable
            if (index > keys.Count - 1)
            {
                InventoryItemToggle clearBtn = baseInventoryButtonList[i];
                clearBtn.ReloadForHidden();
                clearBtn.SetButtonState(InventoryItemToggle.ButtonState.Normal);

                continue;
            }

            OfficersData item = currentOfficerData[keys[index]];

            if (item.OFFICERTYPES == OfficerTypes.VIP)
            {
                baseInventoryButtonList[i].ReloadForHidden();
                baseInventoryButtonList[i].SetButtonState(InventoryItemToggle.ButtonState.Normal);
                continue;
            }

            // Listeners are removed before new ones are added because the pool buttons are reused.
            // Otherwise closures from an earlier page would still fire with their old index.
            InventoryItemToggle clone = baseInventoryButtonList[i];
            clone.ReloadForInventoryV2Officer(item, keys[index]);

            clone.DumpButton.onClick.RemoveAllListeners();
            // Each closure captures its own copy of index, because index is declared inside the
            // loop body.
            clone.DumpButton.onClick.AddListener(() =>
            {
                if (state == InventoryPanelState.Dump)
                {
                    switch (mode)
                    {
                        case InventoryPanelMode.Cargo:
                            // Remove latest item in the stack
                            int key = currentItemStackList.ElementAt(index).Key;
                            PlayerManager.Inst.Inventory.RemoveItemByUUID(currentItemStackList[key].Last());
                            GUINotificationManager.Inst.RemoveItemNotify(GameItemManager.Inst.GetItemData(currentItemsData.ElementAt(index).Value).Id);
                            clone.ClosePartHoverPanel();
                            break;
                        case InventoryPanelMode.Officers:
                            // Removes the officer from player data and from the local dictionary.
                            // SetupWithOfficerData then re-sorts and recounts pages, and
                            // OnUpdatePage redraws.
                            int officerKey = currentOfficerData.ElementAt(index).Key;
                            PlayerManager.Inst.Officers.Remove(officerKey.ToString());
                            currentOfficerData.Remove(officerKey);
                            SetupWithOfficerData(currentOfficerData);
                            clone.ClosePartHoverPanel();
                            break;
                    }
                    
                    OnUpdatePage();
                }
            });

            clone.NormalButton.onClick.RemoveAllListeners();
            clone.NormalButton.onRightClick.RemoveAllListeners();
            clone.NormalButton.onShiftClick.RemoveAllListeners();
            clone.NormalButton.onClick.AddListener(() =>
            {
                // Moves the clicked officer only in WarehouseStorage state, and only when the
                // warehouse panel accepts officers. It goes to the viewed warehouse port or to
                // selectionCargoShip, depending on transferDestination. Both panels are then
                // redrawn.
                if (state == InventoryPanelState.WarehouseStorage && warehouseStoragePanel.isAvailableForOfficer())
                {
                    if (mode == InventoryPanelMode.Officers)
                    {
                        string key = currentOfficerData.ElementAt(index).Key.ToString();
                        if (transferDestination == InventoryPanelDestination.Warehouse)
                        {
                            PlayerManager.Inst.Officers.MoveLocation(key, new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, warehouseStoragePanel.viewPortID));
                        }
                        else
                        {
                            PlayerManager.Inst.Officers.MoveLocation(key, new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, selectionCargoShip));
                        }
                        clone.ClosePartHoverPanel();
                        OnUpdatePage();

                        warehouseStoragePanel.ReloadWarehousPanel(false);
                    }
                }
            });
            inventoryButtonList.Add(clone);
        }
    }

    /// <summary>
    /// Binds the pool to item entries and tags slots belonging to escort ships. Slot positions are
    /// laid out as the main ship first, then the first escort, then the second. For example, with
    /// main ship 20, first escort 10 and second escort 5, slots 20 to 29 get the first-escort tag
    /// and 30 to 34 the second.
    /// </summary>
    void ReloadItemsButton()
    {
        inventoryButtonList.Clear();
        List<int> keys = currentItemsData.Keys.ToList();

        // Get total cargo space
        int totalSpace = GetCargoTotalSlot();

        int shipCargoSpace = 0;
        int firstShipCargoSpace = 0;
        int secondShipCargoSpace = 0;
        // Get cargo space seperate between fleet
        if (!isTreasuryPanel && IsSelectShipInFleet())
        {
            shipCargoSpace = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();
            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                List<PartSaveData> firstfleetShip = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                firstShipCargoSpace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                foreach (PartSaveData part in firstfleetShip)
                {
                    BasePartData basePartData = PartManager.Inst.GetPartData(part.Type, part.PartID);
                    if (part.Type == PartTypes.Storage)
                    {
                        firstShipCargoSpace += ((StoragePartData)basePartData).CargoSpace;
                    }
                    else if (part.Type == PartTypes.Protection)
                    {
                        firstShipCargoSpace += ((ProtectionPartData)basePartData).CargoSpace;
                    }
                }
            }
            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                List<PartSaveData> secondfleetShip = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                secondShipCargoSpace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                foreach (PartSaveData part in secondfleetShip)
                {
                    BasePartData basePartData = PartManager.Inst.GetPartData(part.Type, part.PartID);
                    if (part.Type == PartTypes.Storage)
                    {
                        secondShipCargoSpace += ((StoragePartData)basePartData).CargoSpace;
                    }
                    else if (part.Type == PartTypes.Protection)
                    {
                        secondShipCargoSpace += ((ProtectionPartData)basePartData).CargoSpace;
                    }
                }
            }
        }
        else if (!isTreasuryPanel)
        {
            List<PartSaveData> shipPart = PlayerManager.Inst.Airship.GetShipPart(selectionShip);
            shipCargoSpace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[selectionShip].FrameId);
            foreach (PartSaveData part in shipPart)
            {
                BasePartData basePartData = PartManager.Inst.GetPartData(part.Type, part.PartID);
                if (part.Type == PartTypes.Storage)
                {
                    shipCargoSpace += ((StoragePartData)basePartData).CargoSpace;
                }
                else if (part.Type == PartTypes.Protection)
                {
                    shipCargoSpace += ((ProtectionPartData)basePartData).CargoSpace;
                }
            }
        }

        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            int index = i + pagingRow.CurrentPage*MAX_PAGE_INVENTORY;

            // Handle clear if index inavailable
            if (index > keys.Count - 1)
            {
                InventoryItemToggle clearBtn = baseInventoryButtonList[i];
                if (!isTreasuryPanel && index < totalSpace)
                {
                    clearBtn.ReloadForEmptySlot();
                    if (state == InventoryPanelState.WarehouseStorage || state == InventoryPanelState.WarehouseStorage_Dump)
                    {
                        if (warehouseStoragePanel.IsItemsButtonReadyToPress())
                        {
                            clearBtn.SetInactiveImage(false);
                        }
                        else
                        {
                            clearBtn.SetInactiveImage(true);
                        }
                    }
                    else
                    {
                        clearBtn.SetInactiveImage(false);
                    }
                }
                else
                {
                    clearBtn.ReloadForHidden();
                    clearBtn.SetInactiveImage(false);
                }

                
                clearBtn.SetButtonState(InventoryItemToggle.ButtonState.Normal, false);
                // Escort tags are applied to empty slots too, so the player can see which escort's
                // capacity a free slot belongs to.
                if (firstShipCargoSpace > 0 || secondShipCargoSpace > 0)
                {
                    // First Ship
                    if(index >= shipCargoSpace && index < shipCargoSpace + firstShipCargoSpace)
                    {
                        clearBtn.SetFisrtEscort();
                    }
                    else if(index >= shipCargoSpace + firstShipCargoSpace && index < shipCargoSpace + firstShipCargoSpace + secondShipCargoSpace)
                    {
                        clearBtn.SetSecondEscort();
                    }
                }
                clearBtn.SetAllowItemTrackerOpenPopupLink(true);
                continue;
            }


            {
                // Bound slot: shows the item with its stack size. The notification type is
                // Treasury or Inventory depending on which panel this is.
                InventoryItemToggle clone = baseInventoryButtonList[i];
                string item = currentItemsData[keys[index]];

                if (!isTreasuryPanel)
                {
                    clone.ReloadForInventoryV2Item(item, keys[index], currentItemStackList[keys[index]].Count, GUINotificationManager.NotifyType.Inventory, GUINotificationManager.NotifySubType.Item);
                }
                else
                {
                    clone.ReloadForInventoryV2Item(item, keys[index], currentItemStackList[keys[index]].Count, GUINotificationManager.NotifyType.Treasury, GUINotificationManager.NotifySubType.Item);
                }

               clone.DumpButton.onClick.RemoveAllListeners();
                // Dumping works only in Dump or WarehouseStorage_Dump state, and never for
                // treasury entries. One click removes only the last UUID in the stack. The fleet
                // resources are then recounted and the data is rebuilt with the current filter,
                // regrouping fleet items first when a fleet is shown.
                clone.DumpButton.onClick.AddListener(() =>
                {
                    if (state == InventoryPanelState.Dump || state == InventoryPanelState.WarehouseStorage_Dump)
                    {
                        if (!isTreasuryPanel)
                        {
                            switch (mode)
                            {
                                case InventoryPanelMode.Cargo:
                                    // Remove latest item in the stack
                                    int key = currentItemStackList.ElementAt(index).Key;
                                    PlayerManager.Inst.Inventory.RemoveItemByUUID(currentItemStackList[key].Last());
                                    GUINotificationManager.Inst.RemoveItemNotify(GameItemManager.Inst.GetItemData(currentItemsData.ElementAt(index).Value).Id);
                                    PlayerManager.Inst.Airship.FleetResource.FetchAllFleetResources();
                                    clone.ClosePartHoverPanel();
                                    break;
                                case InventoryPanelMode.Officers:
                                    PlayerManager.Inst.Officers.Remove(currentOfficerData.ElementAt(index).Key.ToString());
                                    clone.ClosePartHoverPanel();
                                    break;
                            }
                            if(IsSelectShipInFleet())
                            {
                                InventoryExtension.RelocationFleetItem();
                                Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(InventoryExtension.GetAllFleetItemsData(), currentSelectFilter);
                                SetupWithItemsData(filterItemSlot, false, false);
                            }
                            else
                            {
                                Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(PlayerManager.Inst.Inventory.GetShipCargoItems(selectionShip), currentSelectFilter);
                                SetupWithItemsData(filterItemSlot, false, false);
                            }
                            OnUpdatePage();
                        }
                    }
                });

                clone.NormalButton.onClick.RemoveAllListeners();
                clone.NormalButton.onRightClick.RemoveAllListeners();
                clone.NormalButton.onShiftClick.RemoveAllListeners();
                clone.NormalButton.onClick.AddListener(() =>
                {
                    // Guards against a stale index. An earlier click may have rebuilt the
                    // dictionaries with fewer entries while this listener still holds its old
                    // position.
                    if (index >= currentItemsData.Count)
                    {
                        return;
                    }

                    // Plain click in warehouse states: if the warehouse accepts this item id and
                    // quality, one item (the stack's last UUID) is moved. The quality is looked up
                    // by treating the entry key as a UUID string. Both panels are then rebuilt.
                    if (state == InventoryPanelState.WarehouseStorage || state == InventoryPanelState.WarehouseStorage_Dump)
                    {
                        if (!isTreasuryPanel)
                        {
                            if (warehouseStoragePanel.isAvailable(currentItemsData.ElementAt(index).Value, PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(index).Key.ToString())))
                            {
                                if (mode == InventoryPanelMode.Cargo)
                                {
                                    int key = currentItemStackList.ElementAt(index).Key;
                                    warehouseStoragePanel.TransferItemToWarehousePanel(currentItemStackList[key].Last());
                                    clone.ClosePartHoverPanel();
                                    if (IsSelectShipInFleet())
                                    {
                                        InventoryExtension.RelocationFleetItem();
                                        Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(InventoryExtension.GetAllFleetItemsData(), currentSelectFilter);
                                        SetupWithItemsData(filterItemSlot, false, false);
                                    }
                                    else
                                    {
                                        Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(PlayerManager.Inst.Inventory.GetShipCargoItems(selectionShip), currentSelectFilter);
                                        SetupWithItemsData(filterItemSlot, false, false);
                                    }
                                    OnUpdatePage();
                                    warehouseStoragePanel.ReloadWarehousPanel(false);
                                }
                            }
                        }
                    }
                });

                // Right click moves as much of the stack as fits. If the item's StackSize is no
                // more than the free warehouse space, the whole UUID list is sent. Otherwise the
                // first availableSpace UUIDs are sent. For example, a stack of 8 with StackSize 10
                // and 6 free spaces moves the first 6 UUIDs.
                clone.NormalButton.onRightClick.AddListener(() =>
                {
                    if (index >= currentItemsData.Count)
                    {
                        return;
                    }

                    if (state == InventoryPanelState.WarehouseStorage || state == InventoryPanelState.WarehouseStorage_Dump)
                    {
                        if (!isTreasuryPanel)
                        {
                            if (warehouseStoragePanel.isAvailable(currentItemsData.ElementAt(index).Value, PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(index).Key.ToString())))
                            {
                                if (mode == InventoryPanelMode.Cargo)
                                {
                                    int key = currentItemStackList.ElementAt(index).Key;
                                    int availableSpace = warehouseStoragePanel.CheckAvailableSpace(currentItemsData.ElementAt(index).Value, PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(index).Key.ToString()));
                                    // If remaining slot is bigger than stack amount - transfer whole stack
                                    if (GameItemManager.Inst.GetItemData(currentItemsData.ElementAt(index).Value).StackSize <= availableSpace)
                                    {
                                        warehouseStoragePanel.TransferItemsToWarehousePanel(currentItemStackList[key]);
                                    }
                                    else
                                    {
                                        List<int> availableList = new List<int>();
                                        for (int i = 0; i < currentItemStackList[key].Count; i++)
                                        {
                                            if (availableSpace > 0)
                                            {
                                                availableList.Add(currentItemStackList[key][i]);
                                                availableSpace--;
                                            }
                                        }

                                        warehouseStoragePanel.TransferItemsToWarehousePanel(availableList);
                                    }

                                    // The shared hover detail panel is hidden after the transfer.
                                    // The right and shift click paths do this instead of calling
                                    // ClosePartHoverPanel on the button.
                                    PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false);
                                    if (IsSelectShipInFleet())
                                    {
                                        InventoryExtension.RelocationFleetItem();
                                        Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(InventoryExtension.GetAllFleetItemsData(), currentSelectFilter);
                                        SetupWithItemsData(filterItemSlot, false, false);
                                    }
                                    else
                                    {
                                        Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(PlayerManager.Inst.Inventory.GetShipCargoItems(selectionShip), currentSelectFilter);
                                        SetupWithItemsData(filterItemSlot, false, false);
                                    }
                                    OnUpdatePage();
                                    warehouseStoragePanel.ReloadWarehousPanel(false);
                                }
                            }
                        }
                    }
                });

                // Shift click collects UUIDs from every stack whose item id matches the clicked
                // one, in dictionary order, until the free space runs out. For example, two
                // matching stacks of 10 and 4 with 12 free spaces give all 10 from the first stack
                // and 2 from the second. Space and quality are judged from the clicked entry only.
                clone.NormalButton.onShiftClick.AddListener(() =>
                {
                    if (index >= currentItemsData.Count)
                    {
                        return;
                    }

                    if (state == InventoryPanelState.WarehouseStorage || state == InventoryPanelState.WarehouseStorage_Dump)
                    {
                        if (!isTreasuryPanel)
                        {
                            if (warehouseStoragePanel.isAvailable(currentItemsData.ElementAt(index).Value, PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(index).Key.ToString())))
                            {
                                if (mode == InventoryPanelMode.Cargo)
                                {
                                    int key = currentItemStackList.ElementAt(index).Key;
                                    string currentDataName = currentItemsData.ElementAt(index).Value;
                                    List<int> availableList = new List<int>();
                                    int availableSpace = warehouseStoragePanel.CheckAvailableSpace(currentItemsData.ElementAt(index).Value, PlayerManager.Inst.Inventory.GetItemQualityByUUID(currentItemsData.ElementAt(index).Key.ToString()));
                                    foreach (int stackKey in currentItemStackList.Keys)
                                    {
                                        // Every key in currentItemStackList must also exist in
                                        // currentItemsData, or this lookup throws.
                                        string stack = currentItemsData[stackKey];
                                        if (currentDataName == stack)
                                        {
                                            for (int i = 0; i < currentItemStackList[stackKey].Count; i++)
                                            {
                                                if (availableSpace > 0)
                                                {
                                                    availableList.Add(currentItemStackList[stackKey][i]);
                                                    availableSpace--;
                                                }
                                            }
                                        }
                                    }

                                    warehouseStoragePanel.TransferItemsToWarehousePanel(availableList);
                                    PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false);
                                    if (IsSelectShipInFleet())
                                    {
                                        InventoryExtension.RelocationFleetItem();
                                        Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(InventoryExtension.GetAllFleetItemsData(), currentSelectFilter);
                                        SetupWithItemsData(filterItemSlot, false, false);
                                    }
                                    else
                                    {
                                        Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(PlayerManager.Inst.Inventory.GetShipCargoItems(selectionShip), currentSelectFilter);
                                        SetupWithItemsData(filterItemSlot, false, false);
                                    }
                                    OnUpdatePage();
                                    warehouseStoragePanel.ReloadWarehousPanel(false);
                                }
                            }
                        }
                    }
                });

                // In warehouse states, cargo buttons are greyed while the warehouse panel is not
                // ready for clicks. In other cargo states the image is not changed here, and
                // treasury buttons are always cleared.
                if (!isTreasuryPanel)
                {
                    if(state == InventoryPanelState.WarehouseStorage || state == InventoryPanelState.WarehouseStorage_Dump)
                    {
                        if (warehouseStoragePanel.IsItemsButtonReadyToPress())
                        {
                            clone.SetInactiveImage(false);
                        }
                        else
                        {
                            clone.SetInactiveImage(true);
                        }
                    }
                }
                else
                {
                    clone.SetInactiveImage(false);
                }
     
                // Escort ship cargo item
                if (firstShipCargoSpace > 0 || secondShipCargoSpace > 0)
                {
                    // First Ship
                    if (index >= shipCargoSpace && index < shipCargoSpace + firstShipCargoSpace)
                    {
                        clone.SetFisrtEscort();
                    }
                    else if (index >= shipCargoSpace + firstShipCargoSpace && index < shipCargoSpace + firstShipCargoSpace + secondShipCargoSpace)
                    {
                        clone.SetSecondEscort();
                    }
                }
                inventoryButtonList.Add(clone);

                clone.SetAllowItemTrackerOpenPopupLink(true);

                // Mirrors the SetPanelType table. Normal, ViewOnly and WarehouseStorage give
                // normal buttons. WarehouseStorage_Dump gives dump buttons unless a ship transfer
                // is in progress, and any other state gives dump buttons. Treasury buttons are
                // always normal.
                if (!isTreasuryPanel)
                {
                    if (state == InventoryPanelState.Normal ||
                   state == InventoryPanelState.ViewOnly)
                    {
                        clone.SetButtonState(InventoryItemToggle.ButtonState.Normal, false);
                    }
                    else if (state == InventoryPanelState.WarehouseStorage)
                    {
                        clone.SetButtonState(InventoryItemToggle.ButtonState.Normal, false);
                    }
                    else if (state == InventoryPanelState.WarehouseStorage_Dump)
                    {
                        if (isSelectionShipTransferring)
                        {
                            clone.SetButtonState(InventoryItemToggle.ButtonState.Normal, false);
                        }
                        else
                        {
                            clone.SetButtonState(InventoryItemToggle.ButtonState.Dump, false);
                        }
                    }
                    else
                    {
                        clone.SetButtonState(InventoryItemToggle.ButtonState.Dump, false);
                    }
                }
                else
                {
                    clone.SetButtonState(InventoryItemToggle.ButtonState.Normal, false);
                }
               
            }
        }
    }
    #region Warehouse Storage

    /// <summary>
    /// Only in warehouse states: true when the cargo has a free slot, or when an existing stack of
    /// this item and quality still has room. Outside those states it is always false.
    /// </summary>
    public bool isAvailable(string itemID, ItemQuality quality)
    {
        if (state == InventoryPanelState.WarehouseStorage || state == InventoryPanelState.WarehouseStorage_Dump)
        {
            if (GetCargoOccupySlot() < GetCargoTotalSlot())
            {
                return true;
            }
            return GetRemainingStackSpace(itemID, quality) > 0;
        }
        return false;
    }

    /// <summary>
    /// Counts how many units of the item still fit in cargo. Each free slot takes a full stack,
    /// plus the room left in existing stacks. For example, 30 total and 27 occupied slots, a
    /// StackSize of 10 and 4 spare in stacks give 3*10+4 = 34. A full cargo returns only the stack
    /// room, and non-warehouse states return 0.
    /// </summary>
    public int CheckAvailableSpace(string itemID, ItemQuality quality)
    {
        if (state == InventoryPanelState.WarehouseStorage || state == InventoryPanelState.WarehouseStorage_Dump)
        {
            if (GetCargoOccupySlot() < GetCargoTotalSlot())
            {
                int stackSize = GameItemManager.Inst.GetItemData(itemID).StackSize;
                int stackRemaining = GetRemainingStackSpace(itemID, quality);
                return (GetCargoTotalSlot() - GetCargoOccupySlot()) * stackSize + stackRemaining;
            }
            return GetRemainingStackSpace(itemID, quality);
        }
        return 0;
    }

    /// <summary>
    /// Measured on currentItemsData and its stacks, which hold only entries that passed the current
    /// filter.
    /// </summary>
    public int GetRemainingStackSpace(string itemID, ItemQuality quality)
    {
        return InventoryExtension.GetRemainingStackSpaceCompareFromStackList(currentItemsData, currentItemStackList, itemID, quality);
    }

    /// <summary>
    /// Can be negative when occupied slots exceed capacity, a case UpdateSpaceText shows in its own
    /// style.
    /// </summary>
    public int GetAvailableSlots()
    {
        return GetCargoTotalSlot() - GetCargoOccupySlot();
    }

    /// <summary>
    /// Setting isOn notifies listeners when the value changes, so OnClickDumpItems(false) runs and
    /// resets the state if the toggle was on.
    /// </summary>
    public void ResetDumpToggle()
    {
        if (dumpToggle != null)
        {
            dumpToggle.isOn = false;
        }
    }
    #endregion
    /// <summary>
    /// Shows occupied slots against total slots. The style is chosen by comparison: under capacity,
    /// exactly full or over capacity. For example, 18 of 24 uses the first style and 24 of 24 the
    /// second. Officers show a count against an unlimited limit. For the treasury the method
    /// returns early and leaves the text unchanged.
    /// </summary>
    private void UpdateSpaceText()
    {
        if (spaceText == null)
        {
            return;
        }

        int totalSpace = GetCargoTotalSlot();
        int panelText;
        switch (mode)
        {
            case InventoryPanelMode.Cargo:
                if (isTreasuryPanel)
                {
                    return;
                }
                panelText = GetCargoOccupySlot();

                if (panelText < totalSpace)
                {
                    spaceText.SetText("<style=\"gray2\">({0}/{1})</style>", panelText, totalSpace);
                }
                else if (panelText == totalSpace)
                {
                    spaceText.SetText("<style=\"strgrid\">({0}/{1})</style>", panelText, totalSpace);
                }
                else
                {
                    spaceText.SetText("<style=\"tomato\">({0}/{1})</style>", panelText, totalSpace);
                }
                break;
            case InventoryPanelMode.Officers:
                panelText = currentOfficerData.Count;
                spaceText.SetText("<style=\"darkgray2\">( {0}/inf. )</style>", panelText);
                break;
        }
    }

    #region Warehouse Storage
    /// <summary>
    /// Counts occupied slots over the whole cargo, ignoring the filter. For a fleet, it merges the
    /// cargo of the active ship and both escorts into one dictionary; a key present in more than
    /// one keeps the later value. The fleet path starts from Profile.ActiveShip, so it works when
    /// selectionShip is -1.
    /// </summary>
    int GetCargoOccupySlot()
    {
        int totalSpace;
        if (IsSelectShipInFleet())
        {
            Dictionary<int, string> fleetDict = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip);
            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                Dictionary<int, string> firstEscortCargo = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                foreach(var key in firstEscortCargo)
                {
                    fleetDict[key.Key] = key.Value;
                }
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                Dictionary<int, string> secondEscortCargo = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                foreach (var key in secondEscortCargo)
                {
                    fleetDict[key.Key] = key.Value;
                }
            }
            // The size is taken from the sorted, stack-aware count, so several UUIDs in one stack
            // count as one slot.
            totalSpace = InventoryExtension.GetSortedItemsDataDictSize(fleetDict);
        }
        else
        {
            totalSpace = InventoryExtension.GetSortedItemsDataDictSize(PlayerManager.Inst.Inventory.GetShipCargoItems(selectionShip));
        }
        return totalSpace;
    }

    /// <summary>
    /// A nonzero forceSpace wins outright. Otherwise fleet capacity is the main ship's performance
    /// total plus each present escort's frame and part cargo, and a single ship uses its own frame
    /// and parts. For example, frame cargo 12 plus a Storage part of 8 and a Protection part of 4
    /// gives 24. Every call recomputes from player data.
    /// </summary>
    int GetCargoTotalSlot()
    {
        int totalSpace = forceSpace;
        if (totalSpace == 0)
        {
            if (IsSelectShipInFleet())
            {
                totalSpace = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();
                if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                {
                    List<PartSaveData> firstfleetShip = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                    int firstShipCargoSpace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                    foreach (PartSaveData part in firstfleetShip)
                    {
                        BasePartData basePartData = PartManager.Inst.GetPartData(part.Type, part.PartID);
                        if (part.Type == PartTypes.Storage)
                        {
                            firstShipCargoSpace += ((StoragePartData)basePartData).CargoSpace;
                        }
                        else if (part.Type == PartTypes.Protection)
                        {
                            firstShipCargoSpace += ((ProtectionPartData)basePartData).CargoSpace;
                        }
                    }
                    totalSpace += firstShipCargoSpace;
                }

                if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                {
                    List<PartSaveData> secondfleetShip = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                    int secondShipCargoSpace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                    foreach (PartSaveData part in secondfleetShip)
                    {
                        BasePartData basePartData = PartManager.Inst.GetPartData(part.Type, part.PartID);
                        if (part.Type == PartTypes.Storage)
                        {
                            secondShipCargoSpace += ((StoragePartData)basePartData).CargoSpace;
                        }
                        else if (part.Type == PartTypes.Protection)
                        {
                            secondShipCargoSpace += ((ProtectionPartData)basePartData).CargoSpace;
                        }
                    }
                    totalSpace += secondShipCargoSpace;
                }
            }
            else
            {
                // Get Cargo Space
                List<PartSaveData> shipPart = PlayerManager.Inst.Airship.GetShipPart(selectionShip);
                totalSpace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[selectionShip].FrameId);
                foreach (PartSaveData part in shipPart)
                {
                    BasePartData basePartData = PartManager.Inst.GetPartData(part.Type, part.PartID);
                    if(part.Type == PartTypes.Storage)
                    {
                        totalSpace += ((StoragePartData)basePartData).CargoSpace;
                    }
                    else if (part.Type == PartTypes.Protection)
                    {
                        totalSpace += ((ProtectionPartData)basePartData).CargoSpace;
                    }
                }
            }
        }

        return totalSpace;
    }
    #endregion

    /// <summary>
    /// Turning dump on enters Dump state when the warehouse panel is in port or the view is the
    /// fleet. A single ship outside port falls back to Normal. Turning it off returns to
    /// WarehouseStorage when a warehouse panel exists, and to Normal otherwise.
    /// </summary>
    void OnClickDumpItems(bool isOn)
    {
        if (isOn)
        {
            if (warehouseStoragePanel != null && warehouseStoragePanel.isInPort)
            {
                SetPanelType(InventoryPanelState.Dump);
            }
            else
            {
                if(IsSelectShipInFleet())
                {
                    SetPanelType(InventoryPanelState.Dump);
                }
                else
                {
                    SetPanelType(InventoryPanelState.Normal);
                }
            }
        }
        else
        {
            if(warehouseStoragePanel == null)
            {
               SetPanelType(InventoryPanelState.Normal);
            }
            else
            {
               SetPanelType(InventoryPanelState.WarehouseStorage);
            }
            
        }
    }

    #region Public
    /// <summary>
    /// Turning the default filter toggle off and then on makes its change listeners fire even if it
    /// was already on. The treasury count shown is the number of items at treasury location 0.
    /// </summary>
    public void InitInventory()
    {
        isTreasuryPanel = false;
        defaultFilterToggle.isOn = false;
        defaultFilterToggle.isOn = true;
        treasuryText.text = "(" + PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Treasury, 0)).Count.ToString() + ")";
        transferDestination = InventoryPanelDestination.Warehouse;
    }

    /// <summary>
    /// Stores the ship and transfer flag, then rebuilds whichever tab is active.
    /// </summary>
    public void SetupSelectionShip(int selectionShipIn, bool isSelectionShipTransferringIn)
    {
        selectionShip = selectionShipIn;
        isSelectionShipTransferring = isSelectionShipTransferringIn;
        
        if (isTreasuryPanel)
        {
            OnTreasuryTab();
        }
        else
        {
            OnCargoTab();
        }
    }

    /// <summary>
    /// Only stores the ship and the ViewOnly state. Nothing is rebuilt or restyled until a later
    /// setup or page update.
    /// </summary>
    public void SetupSelectionShipForViewOnlyMode(int selectionShipIn)
    {
        selectionShip = selectionShipIn;
        state = InventoryPanelState.ViewOnly;
    }

    /// <summary>
    /// Officer clicks will now go to the warehouse. The current tab is then rebuilt.
    /// </summary>
    public void SetupTransferDestinationToWarehouse()
    {
        selectionCargoShip = -1;
        transferDestination = InventoryPanelDestination.Warehouse;
        ReloadInventory();
    }

    /// <summary>
    /// Officer clicks will now go to the given ship's cargo. The current tab is then rebuilt.
    /// </summary>
    public void SetupSelectionCargoShip(int selectionCargoShipIn)
    {
        selectionCargoShip = selectionCargoShipIn;
        transferDestination = InventoryPanelDestination.Cargo;
        ReloadInventory();
    }

    public void ReloadInventory()
    {
        if(isTreasuryPanel)
        {
            OnTreasuryTab();
        }
        else
        {
            OnCargoTab();
        }
    }
    #endregion

    #region Public tab functions
    /// <summary>
    /// Shows the filter group and reapplies the current filter, which rebuilds the cargo data. When
    /// a warehouse panel is attached, the header is cleared and the ship status is shown there
    /// instead.
    /// </summary>
    public void OnCargoTab()
    {
        filterToggleGrp.SetActive(true);
        OnSwitchFilter(currentSelectFilter);
        cargoBG.SetActive(true);
        treasuryBG.SetActive(false);

        if(warehouseStoragePanel != null)
        {
            headerText.text = "";
            warehouseStoragePanel.SetShipStatusObjActive(true);
        }
        else
        {
            headerText.text = LocalizationManager.Inst.GetLocalizedValue("inventory_cargohold");
        }
    }

    /// <summary>
    /// Resets the filter toggle to the default, hides the filter group and lists every treasury
    /// item under its UUID. Adding to the dictionary throws if two items share a UUID. Unlike the
    /// cargo paths, the isDebug field is passed on here.
    /// </summary>
    public void OnTreasuryTab()
    {
        defaultFilterToggle.isOn = false;
        defaultFilterToggle.isOn = true;
        filterToggleGrp.SetActive(false);

        List<PlayerData.Inventory.ItemSaveData> items = PlayerManager.Inst.Inventory.GetAllTreasuryItems();
        Dictionary<int, string> TreasuryItems = new Dictionary<int, string>();
        foreach (PlayerData.Inventory.ItemSaveData item in items)
        {
            TreasuryItems.Add(item.UUID, item.Id);
        }
        SetupWithItemsData(TreasuryItems, true, isDebug);
        cargoBG.SetActive(false);
        treasuryBG.SetActive(true);

        if (warehouseStoragePanel != null)
        {
            warehouseStoragePanel.SetShipStatusObjActive(false);
        }
        headerText.text = LocalizationManager.Inst.GetLocalizedValue("inventory_treasury");
    }
    #endregion

    #region Public filter
    public void OnSwitchPartTypeToggle(MerchantPlayerOfferSubFilterToggle toggle)
    {
        // Acts only when a toggle turns on, so the toggle turning off in the same group does not
        // trigger a second reload.
        if (toggle.Toggle.isOn)
        {
            OnSwitchFilter(toggle.Filter);
        }
    }

    /// <summary>
    /// Stores the filter and rebuilds cargo data for the fleet or the selected ship. For a fleet,
    /// items are regrouped across ships first. The filter is also passed to the warehouse panel, so
    /// both sides list the same category.
    /// </summary>
    public void OnSwitchFilter(MerchantPlayerOfferSubFilter type)
    {
        currentSelectFilter = type;
        if (IsSelectShipInFleet())
        {
            InventoryExtension.RelocationFleetItem();
            Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(InventoryExtension.GetAllFleetItemsData(), currentSelectFilter);
            SetupWithItemsData(filterItemSlot, false, isDebug);
        }
        else
        {
            Dictionary<int, string> filterItemSlot = InventoryExtension.GetItemsDataDictFromFilter(PlayerManager.Inst.Inventory.GetShipCargoItems(selectionShip), currentSelectFilter);
            SetupWithItemsData(filterItemSlot, false, isDebug);
        }
        if (warehouseStoragePanel != null)
        {
            warehouseStoragePanel.currentFilter = type;
            warehouseStoragePanel.ReloadWarehousPanel(false);
        }
    }

    /// <summary>
    /// True for -1, and for any ship index that matches the active ship or either escort slot. Only
    /// other ship indexes are treated as a single stand-alone ship.
    /// </summary>
    bool IsSelectShipInFleet()
    {
        if (selectionShip == -1 || selectionShip == PlayerManager.Inst.Profile.ActiveShip || selectionShip == PlayerManager.Inst.Profile.FirstEscortShipIndex || selectionShip == PlayerManager.Inst.Profile.SecondEscortShipIndex)
        {
            return true;
        }
        return false;
    }
    #endregion
}
