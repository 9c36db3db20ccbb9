/*
 * Builds the warehouse location panel, which has a port tab listing visited ports with active
 * warehouses and a ship tab listing available ships, both paged by one shared paging row.
 * SetupPanel must run first: it measures each port's distance from the player ship, orders the
 * ports, and opens the port tab. Choosing a port, ship or popup ship tells the shared
 * WarehouseStoragePanel which storage to reload. The search bar narrows the port list into
 * filteredList, and an empty filteredList means no filter is active. OnPortTab and OnShipTab swap
 * the paging row's page callback, so page changes redraw whichever tab is showing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class WarehouseLocationPanel : MonoBehaviour
{
    /// <summary>
    /// Number of port toggles on one page of the port tab.
    /// </summary>
    [SerializeField]
    private int MAX_PAGE_INVENTORY = 25;

    /// <summary>
    /// Number of ship entries on one page of the ship tab.
    /// </summary>
    [SerializeField]
    private int MAX_PAGE_SHIP = 8;

    [SerializeField]
    private LocationToggle currentLocationToggle;

    [SerializeField]
    private LocationToggle locationToggleTemplate;

    [SerializeField]
    private RectTransform locationGrpParent;

    [SerializeField]
    private GameObject portBG;

    [SerializeField]
    private GameObject shipBG;

    [SerializeField]
    private TextMeshProUGUI topLocationHeaderText;

    [SerializeField]
    private TextMeshProUGUI portCountText;

    [SerializeField]
    private TextMeshProUGUI shipCountText;

    [SerializeField]
    private PagingRow pagingRow;

    [Header("Warehouse Storage")]
    [SerializeField]
    private WarehouseStoragePanel warehouseStoragePanel;

    [Header("Ship Tab")]
    [SerializeField]
    private ShipSlotToggleWithDetail shipSlotToggleTemplate;

    [SerializeField]
    private RectTransform shipSlotGroup;

    [Header("Ship Popup")]
    [SerializeField]
    private ShipsSelectionPopup shipsSelectionPopup;

    [SerializeField]
    private TextMeshProUGUI shipNameTextPopup;

    [Header("Searchbar")]
    [SerializeField]
    private SearchInput searchInput;

    /// <summary>
    /// Maps port ID to its distance from the player ship, for every listed port except the current
    /// one; its key order is the display order.
    /// </summary>
    private Dictionary<int, float> portLocationPoints;
    
    private UiTransitionComponent uiTransitionComponent;

    private int currentPortID;
    private int maxPage;
    private int maxPageShip;

    /// <summary>
    /// Port whose storage is shown; -1 until SetupPanel sets it to the current port.
    /// </summary>
    private int currentSelectionPortID = -1;
    /// <summary>
    /// Ship picked in the ship tab, or -1 when a port was picked instead.
    /// </summary>
    private int currentSelectionID = -1;
    private bool isFleetSelected;

    /// <summary>
    /// Ports matching the search text; empty means the unfiltered list is shown.
    /// </summary>
    private List<int> filteredList = new List<int>();

    /// <summary>
    /// Ship chosen through the ship popup; SetupPanel falls back to the active ship when no start
    /// index is given.
    /// </summary>
    public int currentSelectionIDPopup = -1;
    private bool isFleetSelectedPopup;

    public SearchInput Search => searchInput;

    public Dictionary<int, float> PortLocationPoints
    {
        get { return portLocationPoints; }
        set { portLocationPoints = value; }
    }

    private void Awake()
    {
        uiTransitionComponent = GetComponent<UiTransitionComponent>();

        // The paging row serves two tabs, port (0) and ship (1).
        pagingRow.SetuptabCount(2);

        searchInput.ResetSearchTextWithoutCallback();
        searchInput.SubToOnReset(() =>
        {
            filteredList.Clear();
            GenerateLocationButton();
        });
        searchInput.SubToOnValueChanged(OnSearchbarValueChanged);
    }

    private void OnSearchbarValueChanged(string value)
    {
        // A filter was active and the text is now empty, so the search input is asked to reset.
        if (filteredList.Count > 0 && string.IsNullOrEmpty(value))
        {
            searchInput.OnReset();
        }

        filteredList.Clear();

        pagingRow.ResetCurrentPage();
        foreach (var port in portLocationPoints.Keys.ToList())
        {
            // Display name is the localized prefix plus a space, when a prefix exists, followed by
            // the localized short name.
            string location = (!string.IsNullOrEmpty(PortsTravelDataManager.Inst.GetPrefixByID(port))
                ? LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetPrefixByID(port)) + " "
                : "") + LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(
                port));

            // Case-insensitive substring match, so an empty value matches every port.
            if (LocalizationManager.Inst.GetLocalizedValue(location).ToLower().Contains(value.ToLower()))
            {
                filteredList.Add(port);
            }
        }
        SpawnFilteredLocationList();
    }

    private void SpawnFilteredLocationList()
    {
        ClearLocationToggles();
        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            // Absolute index into the list, e.g. page 2 and slot 3 give 3 + 2 * 25 = 53.
            int displayIndex = i + (pagingRow.CurrentPage * MAX_PAGE_INVENTORY);

            if (displayIndex > filteredList.Count - 1)
            {
                break;
            }

            var port = filteredList[displayIndex];

            LocationToggle spawnedButton = CloneButton();

            if (portLocationPoints.TryGetValue(filteredList[displayIndex], out var distance))
            {      
                spawnedButton.SetupLocation(filteredList[displayIndex], distance);
                // Each loop pass declares its own displayIndex, so every handler reads the index
                // of its own toggle.
                spawnedButton.AddToggleListener((b) =>
                {
                    if (b)
                    {
                        currentSelectionID = -1;
                        warehouseStoragePanel.ReloadWarehouseStorageByPortID(filteredList[displayIndex]);
                        currentSelectionPortID = filteredList[displayIndex];
                    }
                });

                // Re-highlights the selected port when its page is redrawn.
                if (currentSelectionPortID == filteredList[displayIndex])
                {
                    spawnedButton.Select();
                }
            }
        }

        // Page count follows the filtered count, not the full port count.
        UpdatePortLocationMaxPage(filteredList.Count, false);
    }

    public void SetupPanel(int currentPortIDIn, WarehouseStoragePanel warehouseStoragePanelIn, int startShipIndex = -1)
    {
        portLocationPoints = new Dictionary<int, float>();

        currentPortID = currentPortIDIn;
        currentSelectionID = -1;
        warehouseStoragePanel = warehouseStoragePanelIn;
        // A start index of -1 means the popup starts on the active ship.
        currentSelectionIDPopup = startShipIndex == -1 ? PlayerManager.Inst.Profile.ActiveShip : startShipIndex;
        currentSelectionPortID = currentPortID;

        // The fleet is the active ship plus the first and second escort ships.
        if (currentSelectionIDPopup == PlayerManager.Inst.Profile.ActiveShip ||
            currentSelectionIDPopup == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
            currentSelectionIDPopup == PlayerManager.Inst.Profile.SecondEscortShipIndex)
        {
            isFleetSelectedPopup = true;
        }
        else
        {
            isFleetSelectedPopup = false;
        }

        // The header reads "current" only when docked at this same port, otherwise "latest".
        if (warehouseStoragePanel.isInPort && currentPortID == warehouseStoragePanel.landingPortID)
        {
            topLocationHeaderText.text = LocalizationManager.Inst.GetLocalizedValue("travel_currentlocation");
        }
        else
        {
            topLocationHeaderText.text = LocalizationManager.Inst.GetLocalizedValue("travel_lastestlocation");
        }
        
        // AllShipsData is indexed by the same ship index used throughout this panel.
        ShipData _ship = PlayerManager.Inst.Airship.AllShipsData()[currentSelectionIDPopup];
        
        shipNameTextPopup.text =
            $"<style=palegold2>{LocalizationManager.Inst.GetLocalizedValue(_ship.GetShipName())}</style>";
        
        var visitedWarehouses = PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList;

        WorldCoords currentPlayerCoords = WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position());
        foreach (var visitedPort in visitedWarehouses)
        {
            var port = Facilities.PortFacilities.GetPortFacilitie(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(visitedPort));
            // Only ports whose warehouse facility is active are listed.
            if (port.warehouseData.IsFacilityActive)
            {
                // Repeated port IDs in the visited list are added once.
                if (!portLocationPoints.ContainsKey(visitedPort))
                {
                    WorldCoords warehouseCoords = new WorldCoords(PortsTravelDataManager.Inst.GetLocationByID(visitedPort));
                    float d = WorldCoords.Distance(currentPlayerCoords,warehouseCoords);

                    // The current port goes to the fixed top toggle instead of the paged list.
                    if (currentPortID == visitedPort)
                    {
                        currentLocationToggle.SetupLocation(visitedPort, d);
                    }
                    else
                    {
                        portLocationPoints.Add(visitedPort,d);
                    }
                }
            }
        }

        currentLocationToggle.AddToggleListener((b) =>
        {
            if (b)
            {
                currentSelectionID = -1;
                warehouseStoragePanel.ReloadWarehouseStorageByPortID(currentPortID);
                currentSelectionPortID = currentPortID;
            }
        });

        // The + 1 counts the current-location toggle, which is kept outside portLocationPoints.
        portCountText.text = $"({portLocationPoints.Count + 1})";
        shipCountText.text = $"({PlayerManager.Inst.Airship.AllAvailableShips().Count})";

        var saveTracking = PlayerManager.Inst.Profile.SaveTrackingPortIDList;
        // OrderBy is stable, so the second sort puts tracked ports first while keeping each group
        // ordered by distance; e.g. untracked at 5, tracked at 40 and tracked at 10 become tracked
        // 10, tracked 40, then untracked 5.
        portLocationPoints = portLocationPoints.OrderBy(pair => pair.Value).OrderBy(pair => saveTracking.Contains(pair.Key) ? 0 : 1).ToDictionary(x => x.Key, x => x.Value);
        pagingRow.ResetCurrentPage();
        OnPortTab(true);
    }

    private void ClearLocationToggles()
    {
        Transform _transform = null;

        for (int i = 0; i < locationGrpParent.transform.childCount; i++)
        {
            _transform = locationGrpParent.transform.GetChild(i);

            //skip deleting kept members
            if (_transform.name.StartsWith("*"))
            {
                continue;
            }

            // Destroy is deferred to the end of the frame, so childCount and child indices stay
            // fixed while the loop runs.
            Destroy(_transform.gameObject);
        }
    }

    private void GenerateLocationButton()
    {
        // While a search filter is active, page changes go through the filtered list.
        if (filteredList.Count > 0)
        {
            SpawnFilteredLocationList();
            return;
        }

        ClearLocationToggles();

        // A snapshot of the keys, so position displayIndex maps to one port in sort order.
        var pointsKeys = portLocationPoints.Keys.ToList();
        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            int displayIndex = i + (pagingRow.CurrentPage * MAX_PAGE_INVENTORY);

            if (displayIndex > pointsKeys.Count - 1)
            {
                break;
            }

            LocationToggle spawnedButton = CloneButton();
            spawnedButton.SetupLocation(pointsKeys[displayIndex], portLocationPoints[pointsKeys[displayIndex]]);
            spawnedButton.AddToggleListener((b) =>
            {
                if (b)
                {
                    currentSelectionID = -1;
                    warehouseStoragePanel.ReloadWarehouseStorageByPortID(pointsKeys[displayIndex]);
                    currentSelectionPortID = pointsKeys[displayIndex];
                }
            });

            if (currentSelectionPortID == pointsKeys[displayIndex])
            {
                spawnedButton.Select();
            }
        }
        UpdatePortLocationMaxPage(portLocationPoints.Count, false);
    }

    /// <summary>
    /// Parents with worldPositionStays false so the clone takes the layout's local transform; its
    /// name has no "*" prefix, so ClearLocationToggles removes it on the next redraw.
    /// </summary>
    private LocationToggle CloneButton()
    {
        LocationToggle spawnedToggle = Instantiate(locationToggleTemplate);

        spawnedToggle.transform.SetParent(locationGrpParent.transform, false);
        spawnedToggle.name = "LocationToggle";
        spawnedToggle.gameObject.SetActive(true);
        return spawnedToggle;
    }

    public void PlayTransitionIn()
    {
        uiTransitionComponent.PlayTransitionIn(null, false);
    }

    public void PlayTransitionOut()
    {
        uiTransitionComponent.PlayTransitionOut(null, false);
    }

    private WarehouseLocationPanelTab currentTab;
    /// <summary>
    /// Showing the port tab makes page changes call GenerateLocationButton and recalculates the
    /// page count with a page update.
    /// </summary>
    public void OnPortTab(bool isOn)
    {
        if (isOn)
        {
            currentTab = WarehouseLocationPanelTab.Location;
            portBG.SetActive(true);
            shipBG.SetActive(false);

            pagingRow.SetSelectedIndex(0);
            pagingRow.SetupOnUpdatePage(GenerateLocationButton);
            UpdatePortLocationMaxPage(portLocationPoints.Count, true);
        }
    }

    private void UpdatePortLocationMaxPage(int count, bool updatePage)
    {
        // Zero-based last page: 26 ports at 25 per page give 25 / 25 = 1, so pages 0 and 1; 25
        // ports give 0, and 0 ports give -1 / 25, which truncates to 0.
        maxPage = (count - 1) / MAX_PAGE_INVENTORY;
        pagingRow.ReloadMaxpage(maxPage, updatePage);
    }

    /// <summary>
    /// Showing the ship tab makes page changes call CreateShipLists, rebuilds the list for the
    /// current ship selection and clears the search text without firing its callback.
    /// </summary>
    public void OnShipTab(bool isOn)
    {
        if (isOn)
        {
            currentTab = WarehouseLocationPanelTab.Ship;
            portBG.SetActive(false);
            shipBG.SetActive(true);

            pagingRow.SetSelectedIndex(1);
            pagingRow.SetupOnUpdatePage(CreateShipLists);
            SetupShipTab(currentSelectionID);
            searchInput.ResetSearchTextWithoutCallback();
        }
    }

    public void SetupShipTab(int currentSelectionIDIn)
    {
        currentSelectionID = currentSelectionIDIn;

        if (currentSelectionID == PlayerManager.Inst.Profile.ActiveShip ||
            currentSelectionID == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
            currentSelectionID == PlayerManager.Inst.Profile.SecondEscortShipIndex)
        {
            isFleetSelected = true;
        }
        else
        {
            isFleetSelected = false;
        }

        CreateShipLists();
    }

    /// <summary>
    /// Lists ships docked at currentPortID first, then all others, each group ordered by
    /// ShipData.CompareClass, and shows only the current page.
    /// </summary>
    private void CreateShipLists()
    {
        ClearChildren(shipSlotGroup);

        List<ShipData> sortedShipdatas =
            new List<ShipData>(PlayerManager.Inst.Airship.AllAvailableShips());
        List<ShipData> foundShipList = new List<ShipData>();
        
        // Walks backwards so RemoveAt does not shift entries that are still to be visited.
        for (int i = sortedShipdatas.Count - 1; i >= 0; i--)
        {
            int index = PlayerManager.Inst.Airship.AllShipsData().IndexOf(sortedShipdatas[i]);
            // AllShipDetailData is read with the AllShipsData index, so both lists are taken as
            // parallel.
            ShipDetailData currentShipDetailData = PlayerManager.Inst.Airship.AllShipDetailData()[index];
            
            // A ship with transfer time stays in the second group even when its location matches
            // the current port.
            if (currentShipDetailData.TimeTransferred > 0) continue;

            if (currentShipDetailData.Location.LocationId == currentPortID)
            {
                foundShipList.Add(sortedShipdatas[i]);
                sortedShipdatas.RemoveAt(i);
            }
        }
        foundShipList.Sort(ShipData.CompareClass);
        sortedShipdatas.Sort(ShipData.CompareClass);
        
        foundShipList.AddRange(sortedShipdatas);
        
        // Same zero-based page count as for ports: 9 ships at 8 per page give 8 / 8 = 1.
        maxPageShip = (foundShipList.Count - 1) / MAX_PAGE_SHIP;
        pagingRow.ReloadMaxpage(maxPageShip, false);


        for (int i = 0; i < MAX_PAGE_SHIP; i++)
        {
            int displayIndex = i + (pagingRow.CurrentPage * MAX_PAGE_SHIP);

            if (displayIndex > foundShipList.Count - 1)
            {
                // The page holds fewer than MAX_PAGE_SHIP ships, so drawing ends here.
                return;
            }

            int shipDataIndex = PlayerManager.Inst.Airship.AllShipsData().IndexOf(foundShipList[displayIndex]);
            GenerateShipView(foundShipList[displayIndex],shipDataIndex);
        }
    }

    /// <summary>
    /// The list is rebuilt whether the toggle was switched on or off.
    /// </summary>
    public void OnSwitchShipSizeToggle(ShipSizeFilterToggle toggle)
    {
        if (toggle.Toggle.isOn)
            OnSwitchShipSizeFilter(toggle.Filter);
       
        CreateShipLists();
    }

    public void OnSwitchShipSizeFilter(ShipSizeFilter sizeFilter)
    {
    }

    /// <summary>
    /// Sort key is location ID * 100 + airframe class, e.g. location 3 and class 2 give 302; while
    /// in port, ships away from the current base get location 0, and the entry whose list position
    /// equals the active ship index gets key 0.
    /// </summary>
    private List<ShipData> GetSortedShipdata()
    {
        List<SortedShipData> shipMathList = new List<SortedShipData>();
        List<ShipData> availableShips =
            new List<ShipData>(PlayerManager.Inst.Airship.AllAvailableShips());

        for (int i = 0; i < availableShips.Count; i++)
        {
            int index = PlayerManager.Inst.Airship.AllShipsData().IndexOf(availableShips[i]);
            int shipLocationIndex = PlayerManager.Inst.Airship.AllShipDetailData()[index].Location.LocationId;
            
            if (warehouseStoragePanel.isInPort && shipLocationIndex != PlayerManager.Inst.Airship.Location.LocationPoint.BaseId)
            {
                shipLocationIndex = 0;
            }

            int classInside = (int)AirframesManager.Inst.GetAirframeclassByID(availableShips[i].FrameId);
            
            int valueInside = (shipLocationIndex * 100) + classInside;
            if (PlayerManager.Inst.Profile.ActiveShip == i)
            {
                valueInside = 0;
            }
            var value = new SortedShipData(availableShips[i], valueInside);
            shipMathList.Add(value);
        }

        List<SortedShipData> sortedShip = shipMathList.OrderBy(i => i.sortedValue).ToList();
        
        
        List<ShipData> sortedShipDataList = new List<ShipData>();

        for (int i = 0; i < sortedShip.Count; i++)
        {
            sortedShipDataList.Add(sortedShip[i].shipDataValue);
        }

        return sortedShipDataList;
    }

    /// <summary>
    /// Pairs a ship with its sort key for GetSortedShipdata.
    /// </summary>
    struct SortedShipData
    {
        public ShipData shipDataValue;
        public int sortedValue;

        public SortedShipData(ShipData shipDataValueIn, int sortedValueIn)
        {
            shipDataValue = shipDataValueIn;
            sortedValue = sortedValueIn;
        }
    }

    private void GenerateShipView(ShipData ship, int index)
    {

        ShipSlotToggleWithDetail title =
            Instantiate(shipSlotToggleTemplate, shipSlotGroup);
        title.gameObject.SetActive(true);
        // The name has no "*" prefix, so ClearChildren removes it on the next rebuild.
        title.name = "Title " + index;

        // When the popup ship is in the fleet, all three fleet ships are marked; otherwise only
        // the popup ship is.
        if (isFleetSelectedPopup)
        {
            if (index == PlayerManager.Inst.Profile.ActiveShip ||
                index == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
                index == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                title.Setup(ship,index,true);
            }
            else
            {
                title.Setup(ship, index, false);
            }
        }
        else if (currentSelectionIDPopup == index)
        {
            title.Setup(ship, index, true);
        }
        else
        {
            title.Setup(ship, index, false);
        }
        
        title.AddToggleListener((b) =>
        {
            if (b)
            {
                OnSelectShipIndex(index);
            }
            // A selected toggle is made non-interactable so it cannot be clicked off; it becomes
            // clickable again once another selection turns it off.
            title.Toggle.interactable = !b;
        });

        if (currentSelectionID == index)
        {
            title.Select();
        }
    }

    private void ClearChildren(Transform _parent)
    {
        Transform _transform = null;

        for (int i = 0; i < _parent.transform.childCount; i++)
        {
            _transform = _parent.transform.GetChild(i);

            //skip deleting kept members
            if (_transform.name.StartsWith("*"))
            {
                continue;
            }

            Destroy(_transform.gameObject);
        }
    }

    private void OnSelectShipIndex(int index)
    {
        // Choosing the ship already shown does nothing.
        if (warehouseStoragePanel.inventorySelectionShip == index)
        {
            return;
        }

        // Moving from one fleet ship to another fleet ship is ignored.
        if (warehouseStoragePanel.inventorySelectionShip ==
            PlayerManager.Inst.Profile.ActiveShip ||
            warehouseStoragePanel.inventorySelectionShip ==
            PlayerManager.Inst.Profile.FirstEscortShipIndex ||
            warehouseStoragePanel.inventorySelectionShip ==
            PlayerManager.Inst.Profile.SecondEscortShipIndex)
        {
            if (index == PlayerManager.Inst.Profile.ActiveShip ||
                index == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
                index == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                return;
            }
        }
        
        
        currentSelectionID = index;

        if (currentSelectionID == PlayerManager.Inst.Profile.ActiveShip ||
            currentSelectionID == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
            currentSelectionID == PlayerManager.Inst.Profile.SecondEscortShipIndex)
        {
            isFleetSelected = true;
        }
        else
        {
            isFleetSelected = false;
        }

        warehouseStoragePanel.ReloadWarehouseStorageByCargoShip(currentSelectionID);
    }

    /// <summary>
    /// The popup callback rejects the ship already selected in the ship tab and, while a fleet ship
    /// is selected there, any fleet ship; otherwise it updates the popup selection and name label,
    /// passes the ship to the storage panel, and redraws the open tab.
    /// </summary>
    public void OpenShipPopup()
    {
        shipsSelectionPopup.OpenPopup(currentSelectionIDPopup,
            (selectedIndex) =>
            {
                if (selectedIndex == currentSelectionID)
                {
                    return;
                }

                if (isFleetSelected)
                {
                    if (selectedIndex == PlayerManager.Inst.Profile.ActiveShip ||
                        selectedIndex == PlayerManager.Inst.Profile.FirstEscortShipIndex||
                        selectedIndex == PlayerManager.Inst.Profile.SecondEscortShipIndex)
                    {
                        return;
                    }
                }

                currentSelectionIDPopup = selectedIndex;

                if (currentSelectionIDPopup == PlayerManager.Inst.Profile.ActiveShip ||
                    currentSelectionIDPopup == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
                    currentSelectionIDPopup == PlayerManager.Inst.Profile.SecondEscortShipIndex)
                {
                    isFleetSelectedPopup = true;
                }
                else
                {
                    isFleetSelectedPopup = false;
                }
                
                ShipData _ship = PlayerManager.Inst.Airship.AllShipsData()[selectedIndex];
                shipNameTextPopup.text =
                    $"<style=palegold2>{LocalizationManager.Inst.GetLocalizedValue(_ship.GetShipName())}</style>";

                warehouseStoragePanel.SetupSelectionShip(currentSelectionIDPopup);
                ReloadPanel();
            },warehouseStoragePanel.viewPortID, false, currentSelectionID);
    }

    /// <summary>
    /// Redraws whichever tab is currently open.
    /// </summary>
    public void ReloadPanel()
    {
        if (currentTab == WarehouseLocationPanelTab.Location)
        {
            OnPortTab(true);
            return;
        }

        OnShipTab(true);
    }
}
