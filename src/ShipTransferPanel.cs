/*
 * Shows a popup for sending one player ship from its current port to another visited port. It
 * displays speed, distance, voyage time, arrival time and an optional paid cruise mode.
 * SetupCurrentShip must run first: it derives propulsion, mass and speed from the ship's parts,
 * builds the sorted port list and fills the first page, and every later step reads that state.
 * Choosing a port row calls SelectedToLocation, which looks for a supply station at the origin,
 * recomputes currentETA and refreshes the texts. The send button records the transfer with arrival
 * ticks and charges any cruise cost; search narrows the list into filteredPortIDs, which paging
 * draws from whenever it is non-empty.
 */
using GameData.ShipParts;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class ShipTransferPanel : BaseFullScreenPopup
{
    [SerializeField, Header("GUI")]
    private ShipSlotToggle shipSlot;
    [SerializeField]
    private TextMeshProUGUI shipClassText;
    [SerializeField]
    private TextMeshProUGUI shipNameText;
    [SerializeField]
    private TextMeshProUGUI currentLocationText;
    [SerializeField]
    private TextMeshProUGUI destinationText;
    [SerializeField]
    private TextMeshProUGUI speedText;
    [SerializeField]
    private TextMeshProUGUI distanceText;
    [SerializeField]
    private TextMeshProUGUI voyageText;
    [SerializeField]
    private TextMeshProUGUI estimatedText;
    [SerializeField]
    private TextMeshProUGUI cruiseCostText;
    [SerializeField]
    private Toggle enableCruiseToggle;
    [SerializeField]
    private Button sendShipButton;
    [SerializeField]
    private SearchInput searchInput;

    [SerializeField, Header("Paging")]
    private PagingRow pagingRow;

    [SerializeField]
    private List<ShipTransferLocationGroup> locations = new List<ShipTransferLocationGroup>();
    /// <summary>
    /// Ports per page in the paging math; a page starts at CurrentPage * maxSlotPerPage and fills
    /// one entry per element of locations.
    /// </summary>
    private int maxSlotPerPage = 10;

    private int currentPortID;
    private ShipDetailData currentShipDetailData;
    private ShipData currentShipData;
    private int currentShipIndex;
    private int currentSelectedLocation;
    /// <summary>
    /// Ship figures derived in SetupCurrentShip and reused by every ETA and cruise computation;
    /// totalPropulsion is already scaled by thrust efficiency.
    /// </summary>
    private float shipSpeedPerHr = 0;
    private long totalPropulsion = 0;
    private float totalMass = 0;
    private bool isCruiseEnabled = false;
    private string currentSupplyStationID;
    private OnTranferShipToLocation onTranferShipToLocation;
    private int maxPageNum;
    /// <summary>
    /// Visited ports without key items, minus the origin port, in display order; outside search,
    /// selectedPortIndex and paging index into this list.
    /// </summary>
    private List<int> sortedPort;
    /// <summary>
    /// Last computed voyage time, shared by the arrival label, the cruise cost and the arrival
    /// ticks stored on send, so it has to be recalculated after any change of port or cruise mode.
    /// </summary>
    private TimeSpan currentETA;
    /// <summary>
    /// Minute of the era clock when the arrival text was last drawn; -1 makes Update skip the
    /// redraw.
    /// </summary>
    private int lastMin;
    /// <summary>
    /// Global index of the row to preselect, into sortedPort or filteredPortIDs depending on which
    /// list is being drawn.
    /// </summary>
    private int selectedPortIndex = 0;
    /// <summary>
    /// Keyed by port ID; only ports kept in the list get an entry.
    /// </summary>
    private Dictionary<int, float> portLocationDistances = new Dictionary<int, float>();
    /// <summary>
    /// Per port: [0] is the hangar count shown first in the row text and [1] the warehouse
    /// capacity; a port accepts the ship only when [0] &lt; [1], e.g. 3/5 yes, 5/5 no.
    /// </summary>
    private Dictionary<int, int[]> portLocationHangarSpace = new Dictionary<int, int[]>();

    /// <summary>
    /// Search results in sortedPort order; while non-empty, paging draws from this list instead of
    /// sortedPort.
    /// </summary>
    private List<int> filteredPortIDs = new List<int>();

    private void Awake()
    {
        // Clearing the text without callbacks keeps a search from iterating sortedPort before
        // SetupCurrentShip has built it; the reset handler drops the filter and redraws the full
        // list.
        searchInput.ResetSearchTextWithoutCallback();
        searchInput.SubToOnReset(() =>
        {
            filteredPortIDs.Clear();
            PopulateLocationContent();
        });
        searchInput.SubToOnValueChanged(OnSearchbarValueChanged);
    }

    // Start is called before the first frame update
    void Start()
    {
        pagingRow.SetupOnUpdatePage(OnUpdatePage);
        sendShipButton.onClick.AddListener(TranferShipToLocation);
        enableCruiseToggle.onValueChanged.AddListener(OnToggleEnabledCruise);
    }

    public override void OpenPopup()
    {
        OpenPopupWithoutForceCloseOthers();
        mainUiTransition.PlayTransitionIn();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut();
        // Setting -1 halts the per-minute arrival refresh in Update until the next voyage
        // calculation sets lastMin again.
        lastMin = -1;
    }

    /// <summary>
    /// Entry point that must run before the popup is used, because the other methods read the ship,
    /// port list and speed stored here. selectedPortID preselects that port if it is in the list.
    /// </summary>
    public void SetupCurrentShip(int index, ShipData data, ShipDetailData detailData, OnTranferShipToLocation onTranferShipToLocationIn, int selectedPortID = -1)
    {
        currentShipIndex = index;
        currentShipData = data;
        currentShipDetailData = detailData;
        currentPortID = detailData.Location.LocationId;
        onTranferShipToLocation = onTranferShipToLocationIn;

        PopulateLocationAndSort();

        // The origin is removed after sorting so the ship cannot be sent where it already is; if
        // the origin was not in the list, Remove does nothing.
        sortedPort.Remove(currentPortID);

        // Falls back to the first row when no port is requested or the requested one is not in the
        // list.
        selectedPortIndex = 0;
        if (selectedPortID > -1)
        {
            for (int i = 0; i < sortedPort.Count; i++)
            {
                if (sortedPort[i] == selectedPortID)
                {
                    selectedPortIndex = i;
                    break;
                }
            }
        }

        shipSlot.Setup(data, index, false, ShipSlotToggleState.ViewOnly, false, true, true);

        shipClassText.text = "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("ship_class_" + AirframesManager.Inst.GetAirframeclassByID(currentShipData.FrameId).ToString()) + " " + LocalizationManager.Inst.GetLocalizedValue("shipattribute_class") + "</style>";
        shipNameText.text = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue(currentShipData.GetShipName()) + "</style>";
        currentLocationText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.Location.LocationId));
        // Mass starts at the airframe's mass and adds each part's item weight; propulsion sums
        // engine parts only.
        List<PartSaveData> shipParts = PlayerManager.Inst.Airship.GetShipPart(index);
        totalPropulsion = 0;
        totalMass = AirframesManager.Inst.GetMassByID(PlayerManager.Inst.Airship.AllShipsData()[index].FrameId);
        foreach (PartSaveData part in shipParts)
        {
            BasePartData partData = PartManager.Inst.GetPartData(part.Type, part.PartID);
            totalMass += (GameItemManager.Inst.GetWeightByID(partData.Id));
            if (part.Type == PartTypes.Engine) totalPropulsion += ((EnginePartData)partData).Propulsion;
        }
        // Thrust efficiency is a percentage: 1000 propulsion at 80 becomes 800, and the cast
        // truncates to a whole number.
        totalPropulsion = (long)((float)totalPropulsion * AirframesManager.Inst.GetThrustEfficiencyByID(PlayerManager.Inst.Airship.AllShipsData()[index].FrameId) / 100);
        // Example with propulsion 800, a fixed step of 0.02 and mass 1000: (800 / 0.8 - 0.02 *
        // 800) / 1000 = 0.984, times 3.6 gives about 3.54 km/h.
        shipSpeedPerHr = (((float)totalPropulsion / (float)(0.8 /*balance*/) - (Time.fixedDeltaTime * totalPropulsion)) / totalMass) * 3.6f/* convert to km/hr*/;

        pagingRow.ResetCurrentPage();
        // Last page index: 25 ports give 24 / 10 = 2, so pages 0 to 2; an empty list gives -1 / 10
        // = 0 because integer division truncates toward zero.
        maxPageNum = (sortedPort.Count - 1) / maxSlotPerPage;
        pagingRow.ReloadMaxpage(maxPageNum);
        // Opens the page holding the preselected port, e.g. index 13 goes to page 1.
        pagingRow.ChangeToTargetPage(selectedPortIndex / maxSlotPerPage);
        PopulateLocationContent();
    }

    private void Update()
    {
        // Redraws the arrival text only when the era clock's minute changes, so the shown arrival
        // moves forward with time.
        if (lastMin == -1) return;
        DateTime dt = ServerTime.Inst.GetEraDateTime();
        if (lastMin != dt.Minute)
            UpdateEstimatedArrival(dt);
    }

    private void UpdateEstimatedArrival(DateTime dateTime)
    {
        lastMin = dateTime.Minute;
        // The arrival is the current era time plus currentETA, formatted in the selected locale's
        // culture.
        dateTime += currentETA;
        var culture = LocalizationSettings.SelectedLocale.Identifier.CultureInfo;
        estimatedText.text = dateTime.ToString("dd, MMMM yyyy HH:mm", culture);
    }

    /// <summary>
    /// Converts speed from km/h to m/s, divides the cached distance by it and multiplies by the
    /// game world time scale. Example: 7200 at 3.6 km/h is 1 per second, so 7200 s before scaling.
    /// Cruise uses the same speed formula with propulsion multiplied by the airframe's max cruising
    /// drive factor.
    /// </summary>
    private TimeSpan GetETATransferTime(int toLocation, bool isCruise)
    {
        float travelTimeSeconds;
        float distance = portLocationDistances[toLocation];
        float shipSpeed = shipSpeedPerHr;
        if (isCruise)
        {
            long cruisingPropulsion = (long)(totalPropulsion * AirframesManager.Inst.GetMaxCruisingDriveFactor(currentShipData.FrameId));
            shipSpeed = (((float)cruisingPropulsion / (float)(0.8 /*balance*/) - (Time.fixedDeltaTime * cruisingPropulsion)) / totalMass) * 3.6f/* convert to km/hr*/;
        }
        travelTimeSeconds = distance / (shipSpeed / 3.6f) * ServerTime.GAME_WORLD_TIME_SACLE;
        return TimeSpan.FromSeconds(travelTimeSeconds);
    }

    /// <summary>
    /// Full voyage text with seconds. The largest non-zero unit decides which fields appear, e.g. 1
    /// day 2 h 3 min 4 s shows all four and 3 min 4 s shows two. Hours and minutes are the TimeSpan
    /// components, not totals.
    /// </summary>
    private string GetETAString(TimeSpan t)
    {
        if (t.Days > 0)
            return string.Format("<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortday") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " {2}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " {3}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>",
              t.Days,
              t.Hours,
              t.Minutes,
              t.Seconds);
        else if (t.Hours > 0)
            return string.Format("<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " {2}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>",
              t.Hours,
              t.Minutes,
              t.Seconds);
        else if (t.Minutes > 0)
            return string.Format("<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>",
              t.Minutes,
              t.Seconds);
        else
            return string.Format("<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>",
              t.Seconds);
    }

    #region Button, Toggle

    private void TranferShipToLocation()
    {
        // Arrival ticks are the era time now plus currentETA, so they reflect the last port and
        // cruise choice. The destination is stored as a warehouse location with the selected port
        // ID.
        long toTicks = ServerTime.Inst.GetEraDateTime().Ticks + currentETA.Ticks;
        PlayerManager.Inst.Airship.PlayerShipDetail.SetTransferLocation(
            currentShipIndex,
            new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse,
            currentSelectedLocation),
            toTicks);
        PlayerManager.Inst.Airship.SetDataChanged();

        // currentETA holds the cruise voyage time here, because turning cruise on recalculated it,
        // so the charge matches the recorded arrival.
        if (isCruiseEnabled)
        {
            int amount = CalculateCruisingCost();
            PlayerManager.Inst.Inventory.RemoveCurrency("currency1", amount);
            PlayerManager.Inst.Inventory.SetDataChanged();
            PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));
        }

        // The caller's callback runs after the ship and currency data are updated and before the
        // popup closes.
        onTranferShipToLocation?.Invoke();
        ClosePopup();
    }

    /// <summary>
    /// Builds sortedPort from visited ports, dropping any port that has key items, and caches each
    /// kept port's distance from the origin and its hangar figures.
    /// </summary>
    private void PopulateLocationAndSort()
    {
        var visitedPortList = PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList;
        var saveTracking = PlayerManager.Inst.Profile.SaveTrackingPortIDList;

        portLocationDistances.Clear();
        portLocationHangarSpace.Clear();

        WorldCoords currentPortCoords = new WorldCoords(PortsTravelDataManager.Inst.GetLocationByID(currentShipDetailData.Location.LocationId));
        // A copy is edited while the original list is iterated, so removing a port does not change
        // the collection being enumerated.
        sortedPort = new List<int>(visitedPortList);
        foreach (var portid in visitedPortList)
        {
            if (PortsTravelDataManager.Inst.GetKeyItemByID(portid.ToString()).Count > 0)
            {
                sortedPort.Remove(portid);
                continue;
            }

            WorldCoords portCoord = new WorldCoords(PortsTravelDataManager.Inst.GetLocationByID(portid));
            float distance = WorldCoords.Distance(currentPortCoords, portCoord);
            portLocationDistances.Add(portid, distance);
            string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portid);
            Facilities.PortFacilities portFacilities = Facilities.PortFacilities.GetPortFacilitie(portName);
            int hangarCapacity = FacilitiesExtension.GetHangarSpace(portName, portid, portFacilities, out int warehouseCapacity);
            portLocationHangarSpace.Add(portid, new int[2] { hangarCapacity, warehouseCapacity });
        }

        // OrderBy is a stable sort and each call re-sorts the whole list, so the last key is
        // primary and earlier keys only break ties: tracked ports first, then ports with hangar
        // room, then ports with any warehouse capacity, then the nearest.
        sortedPort = sortedPort
            .OrderBy(x => portLocationDistances[x])
            .OrderBy(x => portLocationHangarSpace[x][1] > 0 ? 0 : 1)
            .OrderBy(x => portLocationHangarSpace[x][0] < portLocationHangarSpace[x][1] ? 0 : 1)
            .OrderBy(x => saveTracking.Contains(x) ? 0 : 1)
            .ToList();
    }

    private void PopulateLocationContent()
    {
        // Page p starts at entry p * maxSlotPerPage of sortedPort; slots past the end of the list
        // are hidden.
        int currentLocationIndex = pagingRow.CurrentPage * maxSlotPerPage;
        WorldCoords currentPortCoords = new WorldCoords(PortsTravelDataManager.Inst.GetLocationByID(currentShipDetailData.Location.LocationId));
        for (int i = 0; i < locations.Count; i++)
        {
            if (currentLocationIndex > sortedPort.Count - 1)
            {
                locations[i].Hide();
                continue;
            }
            int portid = sortedPort[currentLocationIndex];
            float distanceM = portLocationDistances[portid];
            string portName = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(portid));
            
            int hangarSpace = portLocationHangarSpace[portid][0];
            int warehouseSpace =portLocationHangarSpace[portid][1];
            string hangarSpaceText = string.Format("{0}/{1}", hangarSpace, warehouseSpace);
            bool isHangarAvailable = hangarSpace < warehouseSpace;

            // Row times always use normal speed and the shorter format without seconds.
            TimeSpan ts = GetETATransferTime(portid, false);
            var culture = LocalizationSettings.SelectedLocale.Identifier.CultureInfo;
            string duraText = GetStringETATime(ts);
            locations[i].SetupLocationDisplay(portid, portName, IconSpriteManager.Inst.GetPortIconByID(portid), hangarSpaceText, duraText);
            locations[i].SetInteraction(isHangarAvailable);
            // Each row's handler captures its own port values and acts only when the toggle turns
            // on.
            locations[i].OnToggleLocationButton((bool isOn) => { if (isOn) SelectedToLocation(portName, distanceM, portid, isHangarAvailable); });

            if (currentLocationIndex == selectedPortIndex)
            {
                // Restores the highlight without firing the toggle event, then applies the
                // selection directly so the detail texts match the highlighted row.
                locations[i].Toggle.SetIsOnWithoutNotify(true);
                SelectedToLocation(portName, distanceM, portid, isHangarAvailable);
            }

            currentLocationIndex++;
        }


    }

    /// <summary>
    /// Makes a port the current destination: stores currentSelectedLocation, finds a supply station
    /// at the origin, draws distance and voyage time, and enables sending only when the port has
    /// hangar room.
    /// </summary>
    private void SelectedToLocation(string portName, float distanceM, int toLocation, bool isHangarAvailable)
    {
        destinationText.text = LocalizationManager.Inst.GetLocalizedValue(portName);
        currentSelectedLocation = toLocation;

        // Check supply station at origin port


        Facilities.PortFacilities fromPortFacilities = Facilities.PortFacilities.GetPortFacilitie(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(currentPortID));
        currentSupplyStationID = GetSupplyStationID(fromPortFacilities);

        if (currentSupplyStationID == string.Empty)
        {
            enableCruiseToggle.interactable = false;
            // Turning the toggle off fires its listener when the value changes, which clears
            // isCruiseEnabled before the texts below are drawn.
            enableCruiseToggle.isOn = false;
        }
        else
        {
            enableCruiseToggle.interactable = true;
        }

        float distanceTextNumber = distanceM;
        // Distances above 1000 are shown divided by 1000 and rounded to one decimal, e.g. 2345
        // becomes 2.3; the unit text is chosen from the raw distance.
        if (distanceM > 1000) // 1000 m = 1 km
        {
            distanceTextNumber = (float)Math.Round(distanceM / 1000, 1);
        }
        string ender = WorldMap.GetUnitText(distanceM);

        distanceText.text = distanceTextNumber.ToString("f1") + "<style=\"lightgray2\">" + ender + "</style>";

        // This non-cruise ETA is replaced by CalculateVoyageTime at the end, which applies the
        // current cruise state.
        currentETA = GetETATransferTime(toLocation, false);
        voyageText.text = GetETAString(currentETA);

        sendShipButton.interactable = isHangarAvailable;

        UpdateCruisingText();

        CalculateVoyageTime();
    }

    private void OnToggleEnabledCruise(bool isEnabled)
    {
        // Refreshes speed, voyage time and cost for the new mode.
        isCruiseEnabled = isEnabled;
        UpdateCruisingText();
    }

    private void UpdateCruisingText()
    {
        if (isCruiseEnabled)
        {
            // Cruise speed uses the formula from SetupCurrentShip with propulsion scaled by the
            // max cruising drive factor, e.g. 800 at 1.5 gives 1200 before the cast.
            long cruisingPropulsion = (long)(totalPropulsion * AirframesManager.Inst.GetMaxCruisingDriveFactor(currentShipData.FrameId));
            float cruisingSpeed = (((float)cruisingPropulsion / (float)(0.8 /*balance*/) - (Time.fixedDeltaTime * cruisingPropulsion)) / totalMass) * 3.6f/* convert to km/hr*/;
            speedText.text = cruisingSpeed.ToString("F2") + " <style=\"lightgray2\">" + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour") + "</style>";
            // Runs before the cost so that currentETA already holds the cruise voyage time.
            CalculateVoyageTime();
            cruiseCostText.text = CalculateCruisingCost().ToString("N0");
        }
        else
        {
            speedText.text = shipSpeedPerHr.ToString("F2") + " <style=\"lightgray2\">" + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour") + "</style>";
            // Without cruise no fuel is charged.
            cruiseCostText.text = "0";
        }

        CalculateVoyageTime();
    }

    private void CalculateVoyageTime()
    {
        // Sets currentETA from the selected port and cruise flag, then redraws both time labels;
        // drawing the arrival also sets lastMin to the current minute, which restarts the Update
        // refresh.
        currentETA = GetETATransferTime(currentSelectedLocation, isCruiseEnabled);
        voyageText.text = GetETAString(currentETA);
        DateTime dt = ServerTime.Inst.GetEraDateTime();
        UpdateEstimatedArrival(dt);
    }

    private int CalculateCruisingCost()
    {
        int fuelConsumptionPerSec = AirframesManager.Inst.GetFuelConsumptionByID(currentShipData.FrameId);

        // The value is total fuel for the voyage: ETA seconds times
        // the per-second consumption divided by 60. Example: 3600 s at 30 gives floor(3600 * 0.5)
        // = 1800. The cost depends on currentETA, so the ETA has to be recalculated for cruise
        // mode before this is called.
        int voyageFuel = Mathf.FloorToInt((float)currentETA.TotalSeconds * (fuelConsumptionPerSec / 60f));
        float fuelCostPerGramMilli = SupplyStationDataManager.Inst.GetFuelCostByID(currentSupplyStationID);
        // The total is voyage fuel times the station's fuel cost, truncated: 1800 fuel at 2.5
        // gives 4500.
        int totalcost = (int)(((float)voyageFuel) * fuelCostPerGramMilli);

        return totalcost;
    }

    /// <summary>
    /// Scans the port's dock facilities for an arrival connection of supply station type and
    /// returns the ID of the first one whose item condition is empty or met by the player's
    /// inventory. A null facility set or no match gives string.Empty, which disables cruise.
    /// </summary>
    private string GetSupplyStationID(Facilities.PortFacilities portFacilities)
    {
        if (portFacilities != null)
        {
            string type = Facilities.FacilityTypes.Dock.ToString();
            if (portFacilities.IsHasBuildingTable(type))
            {
                foreach (int facilityIndex in portFacilities.GetFacilitiesList(type))
                {
                    FacilityData facilityData = portFacilities.GetFacilityDataByIndex(facilityIndex);

                    for (int j = 0; j < facilityData.Arrivalconnectiontypes.Count; j++)
                    {
                        if (facilityData.Arrivalconnectiontypes[j] == Facilities.FacilityConnectionTypes.SupplyStation)
                        {
                            if (facilityData.Arrivalitemconditions[j] == "" || (facilityData.Arrivalitemconditions[j] != "" && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(facilityData.Arrivalitemconditions[j])))
                            {
                                return facilityData.Arrivalconnectionids[j];
                            }
                        }
                    }
                }
            }
        }

        return string.Empty;
    }
    #endregion

    /// <summary>
    /// Shorter format for list rows: like GetETAString but without seconds unless the time is under
    /// a minute, e.g. 2 h 5 min or 40 s.
    /// </summary>
    private string GetStringETATime(TimeSpan t)
    {
        if (t.Days > 0)
            return string.Format("<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortday") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " {2}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + "</style>",
              t.Days,
              t.Hours,
              t.Minutes);
        else if (t.Hours > 0)
            return string.Format("<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + "</style>",
              t.Hours,
              t.Minutes);
        else if (t.Minutes > 0)
            return string.Format("<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + "</style>",
              t.Minutes);
        else
            return string.Format("<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>",
              t.Seconds);
    }


    private void OnUpdatePage()
    {
        // A page change resets the selection index to 0 and redraws from the filtered list while a
        // search is active, otherwise from sortedPort.
        selectedPortIndex = 0;
        if (filteredPortIDs.Count > 0)
            SpawnFilteredPortID();
        else
            PopulateLocationContent();
    }

    private void OnSearchbarValueChanged(string value)
    {

        if (filteredPortIDs.Count > 0 && string.IsNullOrEmpty(value))
        {
            // Emptying the box while results are shown calls the search input's reset before the
            // list is rebuilt.
            searchInput.OnReset();
        }

        filteredPortIDs.Clear();

        // Case-insensitive substring match on the localized short name, in sortedPort order. An
        // empty value matches every port, so filteredPortIDs becomes a full copy. With no match
        // the list stays empty, and later page changes draw from sortedPort again.
        foreach (int k in sortedPort)
        {
            if (LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(k)).ToLower().Contains(value.ToLower()))
            {
                filteredPortIDs.Add(k);
            }
        }

        // Search results always open on page 0 with the first result selected.
        pagingRow.ResetCurrentPage();
        selectedPortIndex = 0;
        SpawnFilteredPortID();
    }

    private void SpawnFilteredPortID()
    {
        int currentLocationIndex = pagingRow.CurrentPage * maxSlotPerPage;
        for (int i = 0; i < locations.Count; i++)
        {
            if (currentLocationIndex > filteredPortIDs.Count - 1)
            {
                locations[i].Hide();
                continue;
            }
            int portid = filteredPortIDs[currentLocationIndex];
            float distanceM = portLocationDistances[portid];
            string portName = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(portid));

            int hangarSpace = portLocationHangarSpace[portid][0];
            int warehouseSpace = portLocationHangarSpace[portid][1];
            string hangarSpaceText = string.Format("{0}/{1}", hangarSpace, warehouseSpace);
            bool isHangarAvailable = hangarSpace < warehouseSpace;

            TimeSpan ts = GetETATransferTime(portid, false);
            var culture = LocalizationSettings.SelectedLocale.Identifier.CultureInfo;
            string duraText = GetStringETATime(ts);
            locations[i].SetupLocationDisplay(portid, portName, IconSpriteManager.Inst.GetPortIconByID(portid), hangarSpaceText, duraText);
            locations[i].SetInteraction(isHangarAvailable);
            locations[i].OnToggleLocationButton((bool isOn) => { if (isOn) SelectedToLocation(portName, distanceM, portid, isHangarAvailable); });

            // selectedPortIndex is a global index into filteredPortIDs, so a selection is only
            // restored on the page that contains it.
            if (currentLocationIndex == selectedPortIndex)
            {
                locations[i].Toggle.SetIsOnWithoutNotify(true);
                SelectedToLocation(portName, distanceM, portid, isHangarAvailable);
            }

            currentLocationIndex++;
        }

        // Page count follows the filtered list, e.g. 12 results give 11 / 10 = 1, so pages 0 and
        // 1.
        maxPageNum = (filteredPortIDs.Count - 1) / maxSlotPerPage;
        pagingRow.ReloadMaxpage(maxPageNum, false);
    }

}
