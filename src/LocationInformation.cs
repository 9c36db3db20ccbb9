/*
 * Fills one world-map list entry from a location point, showing its name, distance, fleet strength
 * or port warehouse, hangar and facility details, and restyles the entry when its toggle is
 * selected. SetupLocation stores the point in refLocationPoint and picks the runtime or editor
 * path, which branches on encounter versus port points and sets the description panel, background
 * sprites and texts. SetDistance and UpdateDistance refresh the distance readout, and
 * UpdatePortLocationInfo refreshes port counts and facility icons for the stored point. The
 * facility icons draw from a fixed pool of slots that is cleared before each refill and filled in
 * order through a shared slot counter.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using PlayerData.Inventory;

/// <summary>
/// Start must run before the toggle fires, because it saves the fire-power text color that the
/// toggle-off path restores.
/// </summary>
public class LocationInformation : MonoBehaviour
{
    /// <summary>
    /// Style names looked up in the TextMeshPro default style sheet: the gold style is for the
    /// distance and the light gray style for the unit while the entry is not selected, and the
    /// black style is for both while it is selected.
    /// </summary>
    private const string MEDALLIONGOLD = "medalliongold";
    private const string LIGHTGRAY2 = "lightgray2";
    private const string BLACK2 = "black2";
    
    [Header("GUI"), SerializeField] private TextMeshProUGUI locationNameText;
    [SerializeField] private TextMeshProUGUI distanceText;
    [SerializeField] private TextMeshProUGUI unitText;
    [SerializeField] private TextMeshProUGUI warehouseText;
    [SerializeField] private TextMeshProUGUI hangarText;
    [SerializeField] private TextMeshProUGUI firePowerText;
    [SerializeField] private Image iconImg;
    /// <summary>
    /// Public so other code can reach the selection toggle, whose onValueChanged drives
    /// ChangeTextColorOnToggle.
    /// </summary>
    [SerializeField] public Toggle toggle;
    /// <summary>
    /// Gets the location id as its notify key in SetupLocation.
    /// </summary>
    [SerializeField] public ClearAbleNotifyUI notifyUI;

    /// <summary>
    /// Shown only while the toggle is on.
    /// </summary>
    [SerializeField] private GameObject selectingOutlineObj;

    /// <summary>
    /// Holds the ship icons as children, and SetUpShipAmount turns on the first N of them. It needs
    /// at least five children for counts up to five.
    /// </summary>
    [SerializeField] private Transform shipAmount;
    /// <summary>
    /// Shown instead of single icons when a fleet has more than five ships, together with
    /// shipAmountText.
    /// </summary>
    [SerializeField] private GameObject shipAmountN;
    [SerializeField] private TextMeshProUGUI shipAmountText;

    /// <summary>
    /// Pool of facility icon slots filled in order by GeneratePortFacilityIcon. That method allows
    /// up to six slots, so the array needs at least six entries.
    /// </summary>
    [SerializeField] private PortFacilityIcon[] portFacilityIcons;
    /// <summary>
    /// Facility sprites are looked up here by icon name plus the "_sw" suffix.
    /// </summary>
    [SerializeField] private IconSpriteGroup facilitieIconGroup;
    [SerializeField] private PortTrackingButton portTrackingButton;
    [SerializeField] private OpenWarehouseButton openWarehouseButton;

    // Description
    [Header("DescriptionPanel"), 
        SerializeField] private GameObject portDescriptionPanel;
    /// <summary>
    /// The three panels are switched by EnableDescriptionPanel so that only one is active at a
    /// time.
    /// </summary>
    [SerializeField] private GameObject fleetDescriptionPanel;
    [SerializeField] private GameObject customDescriptionPanel;
    
    // Color
    [Header("Color"), 
        SerializeField] private Color danger1 = Color.yellow;
    [SerializeField] private Color danger2 = Color.red;
    [SerializeField] private Color locationTextColor;

    //BG image
    [Header("Toggle"), 
        SerializeField] private Image normalImg;
    /// <summary>
    /// Background images whose sprites are swapped between empty, fleet, port and unknown variants
    /// depending on the location kind.
    /// </summary>
    [SerializeField] private Image selectedImg;

    [Header("Sprite"), SerializeField] private Sprite emptyBG;
    [SerializeField] private Sprite emptyBGSelected;

    [SerializeField] private Sprite locationBGNormal;
    [SerializeField] private Sprite locationBGSelected;

    [SerializeField] private Sprite fleetBGNormal;
    [SerializeField] private Sprite fleetBGSelected;

    [SerializeField] private Sprite unknowLocationSprite;

    [SerializeField] private Sprite shipBlackSprite;
    [SerializeField] private Sprite shipWhiteSprite;

    // Data
    public int Distance
    {
        set { this.currentDistance = value; }
        get { return this.currentDistance; }
    }
    public AbstractLocationPoint RefLocationPoint
    {
        get { return refLocationPoint; }
    }
    /// <summary>
    /// Selects which one of the three description panels EnableDescriptionPanel turns on.
    /// </summary>
    private enum InformationTypes
    {
        Port,
        Fleet,
        Custom
    }

    /// <summary>
    /// Whole-meter distance. SetDistance stores it even when the text is not updated.
    /// </summary>
    private int currentDistance = 0;
    /// <summary>
    /// Last value shown in distanceText, in meters or kilometers depending on the range. It is used
    /// to skip redundant text updates and starts at 0, so a first distance of exactly 0 leaves the
    /// text as it is.
    /// </summary>
    private float lastPlayerDistance;

    /// <summary>
    /// One decimal place, so 2.38 is shown as "2.4".
    /// </summary>
    private static string FLOAT_FORMAT_STRING = "f1";

    private AbstractLocationPoint refLocationPoint;
    /// <summary>
    /// The inspector color of firePowerText, saved in Start and reapplied when the toggle turns
    /// off.
    /// </summary>
    private Color tmpFirePowerTextColor;
    /// <summary>
    /// Index of the next free slot in portFacilityIcons. ClearPortFacilityIcons resets it and
    /// GeneratePortFacilityIcon advances it.
    /// </summary>
    private int tmpPortFacilityIconIndex;

    private void Start(){
        // The color is read before the listener is added, so the saved value is the original color
        // and never the black set while selected.
        tmpFirePowerTextColor = firePowerText.color;
        toggle.onValueChanged.AddListener(ChangeTextColorOnToggle);
    }
    /// <summary>
    /// A null point returns at once and leaves the entry showing whatever it showed before.
    /// isEditor picks the editor setup path, which tolerates a missing PlayerManager when reading
    /// the visited list.
    /// </summary>
    public void SetupLocation(AbstractLocationPoint locationPoint, bool isEditor = false)
    {
        if (locationPoint == null) { return; }
        // Stored first because the background setup methods, UpdateDistance and
        // UpdatePortLocationInfo all read it.
        refLocationPoint = locationPoint;
        if (!isEditor){
            SetupBGSprite();
        }
        if (isEditor){
            SetupBGSpriteInEditor();
        }
        
        locationNameText.text = LocalizationManager.Inst.GetLocalizedValue(locationPoint.LocationName);
        locationNameText.color = locationTextColor;
        // The location id string is the notify key, so each location keeps its own notification
        // state.
        notifyUI.SetNotifyKey(locationPoint.LocationId.ToString());
        notifyUI.TriggerDisplayNotify();

        openWarehouseButton.Reset();
        // Only port points get a tracking button. Its port id is set from BaseId, and its active
        // state changes only when it differs from the wanted one.
        bool isPortLocation = locationPoint is PortLocationPoint;
        if (isPortLocation){
            portTrackingButton.PortId = locationPoint.BaseId;
        }
        if (portTrackingButton.gameObject.activeSelf != isPortLocation){
            portTrackingButton.gameObject.SetActive(isPortLocation);
        }
    }

    /// <summary>
    /// Sets up an entry for a place with no location point: the coordinates become the name, the
    /// icon is hidden and the unknown background is used. refLocationPoint is not cleared, so
    /// UpdateDistance still reads the previously set point.
    /// </summary>
    public void SetUnknownLocation(WorldCoords worldCoords)
    {
        EnableDescriptionPanel(InformationTypes.Custom);

        locationNameText.text = worldCoords.ToString();
        locationNameText.color = locationTextColor;
        iconImg.enabled = false;
        normalImg.sprite = unknowLocationSprite;
    }
    /// <summary>
    /// Distances above 1000 are shown in kilometers rounded to two decimals, then formatted to one
    /// decimal. For example, 2380 becomes 2.38 and is shown as "2.4", while 850.6 stays in meters
    /// and is shown as "850.6" with Distance set to 850. WorldMap.GetUnitText picks the unit from
    /// the raw meters.
    /// </summary>
    public void SetDistance(float distanceM, bool isUpdateText = true)
    {
        currentDistance = (int)distanceM;
        // With isUpdateText false only the stored distance changes. lastPlayerDistance is kept, so
        // the next displayed update still redraws if the value moved.
        if( ! isUpdateText ){ return; }
        float distAbs = distanceM;
        if (distanceM > 1000)
        {
            distAbs = (float)Math.Round(distanceM / 1000, 2);
        }

        if (lastPlayerDistance != distAbs){
            lastPlayerDistance = distAbs;
            distanceText.text = (distAbs).ToString(FLOAT_FORMAT_STRING);
            String newVal = WorldMap.GetUnitText(distanceM);
            if (unitText.text != newVal){
                // The preferred size is measured for the new unit string and applied to the rect,
                // so the label fits its text. This work happens only when the unit string actually
                // changes.
                Vector2 valSize = unitText.GetPreferredValues(newVal);
                unitText.text = newVal;
                unitText.rectTransform.sizeDelta = valSize;
            }
        }
    }

    /// <summary>
    /// Reads the point's current PlayerDistance. isDisplaying decides whether the texts are redrawn
    /// or only the stored distance is updated.
    /// </summary>
    public void UpdateDistance(bool isDisplaying)
    {
        if (refLocationPoint == null) { return; }
        SetDistance(refLocationPoint.PlayerDistance, isDisplaying);
    }
    
    /// <summary>
    /// Re-enables the icon, which SetUnknownLocation may have hidden.
    /// </summary>
    public void SetLocationIcon(Sprite spr)
    {
        iconImg.enabled = true;
        iconImg.sprite = spr;
    }

    /// <summary>
    /// Listener added in Start. Selected entries get black text, black ship sprites and black text
    /// styles, and deselected ones get back the location color, white text, the saved fire-power
    /// color and white ship sprites.
    /// </summary>
    private void ChangeTextColorOnToggle(bool isOn){
        
        if (isOn)
        {
            locationNameText.color = Color.black;
            warehouseText.color = Color.black;
            hangarText.color = Color.black;
            firePowerText.color = Color.black;
            shipAmountText.color = Color.black;

            // Only ship icons active in the hierarchy are swapped. Icons turned on later by
            // SetUpShipAmount keep whichever sprite they last had until the toggle changes again.
            for (int i = 0; i < shipAmount.childCount; i++){
                if (shipAmount.GetChild(i).gameObject.activeInHierarchy){
                    shipAmount.GetChild(i).GetComponent<Image>().sprite = shipBlackSprite;
                }
            }
            
        }
        else
        {
            locationNameText.color = locationTextColor;
            warehouseText.color = Color.white;
            hangarText.color = Color.white;
            firePowerText.color = tmpFirePowerTextColor;
            shipAmountText.color = Color.white;

            for (int i = 0; i < shipAmount.childCount; i++)
            {
                if (shipAmount.GetChild(i).gameObject.activeInHierarchy)
                {
                    shipAmount.GetChild(i).GetComponent<Image>().sprite = shipWhiteSprite;
                }
            }
            
        }    
        
        selectingOutlineObj.SetActive(isOn);

        if (isOn){
            // Styles are fetched by name from the TextMeshPro default style sheet each time the
            // toggle changes.
            distanceText.textStyle = TMP_Settings.defaultStyleSheet.GetStyle(BLACK2);
            unitText.textStyle = TMP_Settings.defaultStyleSheet.GetStyle(BLACK2);
        }
        else{
            distanceText.textStyle = TMP_Settings.defaultStyleSheet.GetStyle(MEDALLIONGOLD);
            unitText.textStyle = TMP_Settings.defaultStyleSheet.GetStyle(LIGHTGRAY2);
        }


    }

    /// <summary>
    /// Runtime setup keyed on the point kind. Encounter points get the fleet panel, and port points
    /// get the port panel with warehouse, hangar and facility data. A point that is neither keeps
    /// its previous panel and sprites.
    /// </summary>
    private void SetupBGSprite()
    {
        EncounterLocationPoint eLocation = refLocationPoint as EncounterLocationPoint;
        if (eLocation != null)
        {
            EnableDescriptionPanel(InformationTypes.Fleet);
            // Encounter types are flags, so a point with either the BATTLE or the TRADE bit shows
            // fleet strength and ship count.
            if (eLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) ||
                eLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE)
            )
            {
                // Without a cached "overallPotency" entry, the fire-power text and background
                // sprites keep their previous values, but the ship count is still set.
                if (refLocationPoint.CacheLocationData.ContainsKey("overallPotency"))
                {
                    float overallPotency = Convert.ToSingle(refLocationPoint.CacheLocationData["overallPotency"]);
                    Transform playerShip = PlayerManager.Inst.Airship.GetPlayerShip().transform;

                    // Potency is floored, so 12.7 is shown as "12".
                    firePowerText.text = Mathf.FloorToInt(overallPotency).ToString() ?? "";
                    normalImg.sprite = fleetBGNormal;
                    selectedImg.sprite = fleetBGSelected;
                    // TRADE encounters get the empty background even when they also carry BATTLE.
                    // The fleet sprites set just above are overwritten.
                    if (eLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE))
                    {
                        normalImg.sprite = emptyBG;
                        selectedImg.sprite = emptyBGSelected;
                    }
                }
                // The ship count comes from the fleet data for the encounter's fleet id.
                SetUpShipAmount(FleetDataManager.Inst.GetShipsByID(eLocation.EncounterData.Fleetid).Count);
            }
            else
            {
                // Other encounter types show no strength and no ships.
                normalImg.sprite = emptyBG;
                selectedImg.sprite = emptyBGSelected;
                firePowerText.text = string.Empty;
                SetUpShipAmount(0);
            }
        }
        // port
        else if (refLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
        {
            EnableDescriptionPanel(InformationTypes.Port);
            string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(refLocationPoint.BaseId);
            PortLocationPoint portLocation = refLocationPoint as PortLocationPoint;
            Facilities.PortFacilities facilities = portLocation.Facilities;
            // Warehouse and hangar texts change only when PlayerManager exists. Facility icons
            // still read PlayerManager.Inst below.
            if (PlayerManager.Inst != null)
            {
                int warehouseUpgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(portName);
                // A saved warehouse level below the port's start level is raised to the start
                // level and written back to the player's port facilities before use.
                if (warehouseUpgradeTime < facilities.warehouseData.StartLevel)
                {
                    PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(portName, facilities.warehouseData.StartLevel);
                    warehouseUpgradeTime = facilities.warehouseData.StartLevel;
                }

                int maxWarehouseStorage = 0;
                if (warehouseUpgradeTime > 0)
                {
                    // Upgrade levels are 1-based into UpgradedValue, so level 2 reads
                    // UpgradedValue[1]. Level 0 leaves the capacity at 0, and the text shows
                    // "-/-".
                    maxWarehouseStorage = facilities.warehouseData.UpgradedValue[warehouseUpgradeTime - 1];
                }
                if (maxWarehouseStorage <= 0)
                {
                    warehouseText.text = "-/-";
                    warehouseText.color = Color.white;
                }
                else
                {
                    Dictionary<int, string> displayableItemDict = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new ItemLocation(LOCATION_TYPES.Warehouse, refLocationPoint.BaseId));
                    // The used space is the size of the warehouse item dictionary for this port,
                    // shown as "used / max".
                    int currentWarehouseSPace = displayableItemDict.GetSortedItemsDataDictSize();
                    warehouseText.text = currentWarehouseSPace + " / " + maxWarehouseStorage;
                    warehouseText.color = Color.white;
                }


                // GetHangarSpace returns the used hangar space and gives the capacity through its
                // out parameter. A capacity of 0 or less shows "-/-".
                int currentHangarSpace = FacilitiesExtension.GetHangarSpace(portName, refLocationPoint.BaseId, facilities, out int maxHangarStorage);

                if (maxHangarStorage <= 0)
                {
                    hangarText.text = "-/-";
                } 
                else
                {
                    hangarText.text = currentHangarSpace + "/" + maxHangarStorage;
                }
            }

            // Facility icons and the warehouse button appear only for ports whose id is in the
            // player's saved visited warehouse list. Other ports get a gray icon and no facility
            // icons.
            List<int> visited = PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList;
            bool isHasData = false;
            // Slots are cleared before the visited check, so an unvisited port shows no leftover
            // icons from the previous location.
            ClearPortFacilityIcons();
            if (visited.Contains(portLocation.BaseId))
            {
                isHasData = true;
                // Walks every facility type value, then every facility index listed in that type's
                // building table, if the port has one.
                Facilities.FacilityTypes[] facilityTypes = (Facilities.FacilityTypes[])Enum.GetValues(typeof(Facilities.FacilityTypes));
                foreach (var fType in facilityTypes)
                {
                    string fTypeString = fType.ToString();
                    if (facilities.IsHasBuildingTable(fTypeString))
                    {
                        foreach (int fIndex in facilities.GetFacilitiesList(fTypeString))
                        {
                            FacilityData facilityData = facilities.GetFacilityDataByIndex(fIndex);
                            if (facilityData != null)
                            {
                                // Only facilities reached through a Merchant or Factory arrival
                                // connection are candidates, and icons whose name contains
                                // "StoreIcon" are skipped.
                                if (facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Merchant) ||
                                    facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory))
                                {
                                    if (!facilityData.IconName.Contains("StoreIcon")) // not store
                                    {
                                        bool isShowFacility = false;
                                        // Merchant is preferred over Factory. For example, arrival
                                        // types [Factory, Merchant] give index 1. The same index
                                        // then selects the item condition, connection type and
                                        // connection id, so those lists are read in parallel.
                                        int conditionIndex = facilityData.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Merchant);
                                        if (conditionIndex == -1)
                                        {
                                            conditionIndex = facilityData.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Factory);
                                        }

                                        // A facility with no arrival and no departure item
                                        // conditions is always shown. Otherwise it is shown only
                                        // when the arrival condition at the chosen index exists
                                        // and the player meets it.
                                        if (facilityData.Arrivalitemconditions.Count == 0 && facilityData.Departureitemconditions.Count == 0)
                                        {
                                            isShowFacility = true;
                                        } 
                                        else if (conditionIndex < facilityData.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(facilityData.Arrivalitemconditions[conditionIndex]))
                                        {
                                            isShowFacility = true;
                                        }

                                        if (isShowFacility)
                                        {
                                            // The facility's current level is read from the
                                            // player's saved port data by facility index and
                                            // passed to the icon.
                                            int upgradeTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portName, fIndex);
                                            GeneratePortFacilityIcon(
                                                LocalizationManager.Inst.GetLocalizedValue(facilityData.Name),
                                                facilitieIconGroup.GetSpriteByName(facilityData.IconName + "_sw"),
                                                facilityData.Arrivalconnectiontypes[conditionIndex],
                                                facilityData.Arrivalconnectionids[conditionIndex],
                                                upgradeTime
                                            );
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            if (isHasData)
            {
                // For a visited port the warehouse button is set up for this port and the icon is
                // shown at full color.
                openWarehouseButton.SetupClickButtonFromMap(refLocationPoint.BaseId);
                iconImg.color = Color.white;
            } 
            else
            {
                iconImg.color = Color.gray;
            }
            
            
            

            // Port backgrounds are applied whether or not the port was visited.
            normalImg.sprite = locationBGNormal;
            selectedImg.sprite = locationBGSelected;
        }
    }

    /// <summary>
    /// Refreshes the warehouse and hangar texts and the facility icons of a port entry using the
    /// same rules as the runtime port setup. It leaves the panel, background sprites and tracking
    /// button alone. It needs SetupLocation to have stored a point first, and it does nothing for
    /// non-port points.
    /// </summary>
    public void UpdatePortLocationInfo()
    {
        if (refLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
        {
            string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(refLocationPoint.BaseId);
            PortLocationPoint portLocation = refLocationPoint as PortLocationPoint;
            Facilities.PortFacilities facilities = portLocation.Facilities;
            if (PlayerManager.Inst != null)
            {
                int warehouseUpgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(portName);
                // As in setup, the saved warehouse level is raised to the port's start level and
                // stored.
                if (warehouseUpgradeTime < facilities.warehouseData.StartLevel)
                {
                    PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(portName, facilities.warehouseData.StartLevel);
                    warehouseUpgradeTime = facilities.warehouseData.StartLevel;
                }

                int maxWarehouseStorage = 0;
                if (warehouseUpgradeTime > 0)
                {
                    maxWarehouseStorage = facilities.warehouseData.UpgradedValue[warehouseUpgradeTime - 1];
                }
                if (maxWarehouseStorage <= 0)
                {
                    warehouseText.text = "-/-";
                    warehouseText.color = Color.white;
                }
                else
                {
                    int currentWarehouseSPace = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new ItemLocation(LOCATION_TYPES.Warehouse, refLocationPoint.BaseId)).GetSortedItemsDataDictSize();
                    warehouseText.text = currentWarehouseSPace + " / " + maxWarehouseStorage;
                    warehouseText.color = Color.white;
                }


                int currentHangarSpace = FacilitiesExtension.GetHangarSpace(portName, refLocationPoint.BaseId, facilities, out int maxHangarStorage);

                if (maxHangarStorage <= 0)
                {
                    hangarText.text = "-/-";
                }
                else
                {
                    hangarText.text = currentHangarSpace + "/" + maxHangarStorage;
                }
            }


            List<int> visited = PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList;
            bool isHasData = false;
            // Slots are cleared before refilling, so the icons reflect the current inventory
            // conditions.
            ClearPortFacilityIcons();
            // Only ports in the visited list get facility icons and the warehouse button, and the
            // rest are grayed out.
            if (visited.Contains(portLocation.BaseId))
            {
                isHasData = true;
                Facilities.FacilityTypes[] facilityTypes = (Facilities.FacilityTypes[])Enum.GetValues(typeof(Facilities.FacilityTypes));
                foreach (var fType in facilityTypes)
                {
                    string fTypeString = fType.ToString();
                    if (facilities.IsHasBuildingTable(fTypeString))
                    {
                        foreach (int fIndex in facilities.GetFacilitiesList(fTypeString))
                        {
                            FacilityData facilityData = facilities.GetFacilityDataByIndex(fIndex);
                            if (facilityData != null)
                            {
                                if (facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Merchant) ||
                                    facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory))
                                {
                                    if (!facilityData.IconName.Contains("StoreIcon")) // not store
                                    {
                                        bool isShowFacility = false;
                                        int conditionIndex = facilityData.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Merchant);
                                        if (conditionIndex == -1)
                                        {
                                            conditionIndex = facilityData.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Factory);
                                        }

                                        if (facilityData.Arrivalitemconditions.Count == 0 && facilityData.Departureitemconditions.Count == 0)
                                        {
                                            isShowFacility = true;
                                        }
                                        else if (conditionIndex < facilityData.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(facilityData.Arrivalitemconditions[conditionIndex]))
                                        {
                                            isShowFacility = true;
                                        }

                                        if (isShowFacility)
                                        {
                                            int upgradeTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portName, fIndex);
                                            GeneratePortFacilityIcon(
                                                LocalizationManager.Inst.GetLocalizedValue(facilityData.Name),
                                                facilitieIconGroup.GetSpriteByName(facilityData.IconName + "_sw"),
                                                facilityData.Arrivalconnectiontypes[conditionIndex],
                                                facilityData.Arrivalconnectionids[conditionIndex],
                                                upgradeTime
                                            );
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (isHasData)
            {
                openWarehouseButton.SetupClickButtonFromMap(refLocationPoint.BaseId);
                iconImg.color = Color.white;
            }
            else
            {
                iconImg.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Editor version of the background setup. Here TRADE encounters keep the fleet background,
    /// non-battle and non-trade encounters leave the sprites untouched, the icon color and
    /// warehouse button are not touched, and the visited list falls back to empty when there is no
    /// PlayerManager.
    /// </summary>
    private void SetupBGSpriteInEditor()
    {
        EncounterLocationPoint eLocation = refLocationPoint as EncounterLocationPoint;
        if (eLocation != null)
        {
            EnableDescriptionPanel(InformationTypes.Fleet);
            if (eLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) ||
                eLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE)
            )
            {
                // Like the runtime path, the fire-power text and fleet sprites change only when
                // the potency is cached.
                if (refLocationPoint.CacheLocationData.ContainsKey("overallPotency"))
                {
                    float overallPotency = Convert.ToSingle(refLocationPoint.CacheLocationData["overallPotency"]);
                    firePowerText.text = Mathf.FloorToInt(overallPotency).ToString() ?? "";
                    normalImg.sprite = fleetBGNormal;
                    selectedImg.sprite = fleetBGSelected;

                }
                SetUpShipAmount(FleetDataManager.Inst.GetShipsByID(eLocation.EncounterData.Fleetid).Count);
            }
            else
            {
                firePowerText.text = string.Empty;
                SetUpShipAmount(0);
            }
        }
        // port
        else if (refLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
        {
            EnableDescriptionPanel(InformationTypes.Port);
            string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(refLocationPoint.BaseId);
            PortLocationPoint portLocation = refLocationPoint as PortLocationPoint;
            Facilities.PortFacilities facilities = portLocation.Facilities;
            if (PlayerManager.Inst != null)
            {
                int warehouseUpgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(portName);
                if (warehouseUpgradeTime < facilities.warehouseData.StartLevel)
                {
                    PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(portName, facilities.warehouseData.StartLevel);
                    warehouseUpgradeTime = facilities.warehouseData.StartLevel;
                }

                int maxWarehouseStorage = 0;
                if (warehouseUpgradeTime > 0)
                {
                    maxWarehouseStorage = facilities.warehouseData.UpgradedValue[warehouseUpgradeTime - 1];
                }
                if (maxWarehouseStorage <= 0)
                {
                    warehouseText.text = "-/-";
                    warehouseText.color = Color.white;
                }
                else
                {
                    Dictionary<int, string> displayableItemDict = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new ItemLocation(LOCATION_TYPES.Warehouse, refLocationPoint.BaseId));
                    int currentWarehouseSPace = displayableItemDict.GetSortedItemsDataDictSize();
                    warehouseText.text = currentWarehouseSPace + " / " + maxWarehouseStorage;
                    warehouseText.color = Color.white;
                }


                int currentHangarSpace = FacilitiesExtension.GetHangarSpace(portName, refLocationPoint.BaseId, facilities, out int maxHangarStorage);

                if (maxHangarStorage <= 0)
                {
                    hangarText.text = "-/-";
                }
                else
                {
                    hangarText.text = currentHangarSpace + "/" + maxHangarStorage;
                }
            }

            // Without a PlayerManager the list is empty, so no facility icons are built.
            List<int> visited = PlayerManager.Inst != null ? PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList : new List<int>();
            ClearPortFacilityIcons();
            if (visited.Contains(portLocation.BaseId))
            {
                Facilities.FacilityTypes[] facilityTypes = (Facilities.FacilityTypes[])Enum.GetValues(typeof(Facilities.FacilityTypes));
                foreach (var fType in facilityTypes)
                {
                    string fTypeString = fType.ToString();
                    if (facilities.IsHasBuildingTable(fTypeString))
                    {
                        foreach (int fIndex in facilities.GetFacilitiesList(fTypeString))
                        {
                            FacilityData facilityData = facilities.GetFacilityDataByIndex(fIndex);
                            if (facilityData != null)
                            {
                                if (facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Merchant) ||
                                    facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory))
                                {
                                    if (!facilityData.IconName.Contains("StoreIcon")) // not store
                                    {
                                        bool isShowFacility = false;
                                        int conditionIndex = facilityData.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Merchant);
                                        if (conditionIndex == -1)
                                        {
                                            conditionIndex = facilityData.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Factory);
                                        }

                                        // When PlayerManager is missing, a facility with any item
                                        // conditions is hidden. One with no conditions is still
                                        // shown.
                                        if (facilityData.Arrivalitemconditions.Count == 0 && facilityData.Departureitemconditions.Count == 0)
                                        {
                                            isShowFacility = true;
                                        } 
                                        else if (PlayerManager.Inst != null)
                                        {
                                            if (conditionIndex < facilityData.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(facilityData.Arrivalitemconditions[conditionIndex]))
                                            {
                                                isShowFacility = true;
                                            }
                                        }
                                        else
                                        {
                                            isShowFacility = false;
                                        }

                                        if (isShowFacility)
                                        {
                                            int upgradeTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portName, fIndex);
                                            GeneratePortFacilityIcon(
                                                LocalizationManager.Inst.GetLocalizedValue(facilityData.Name),
                                                facilitieIconGroup.GetSpriteByName(facilityData.IconName + "_sw"),
                                                facilityData.Arrivalconnectiontypes[conditionIndex],
                                                facilityData.Arrivalconnectionids[conditionIndex],
                                                upgradeTime
                                            );
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Port backgrounds are set regardless of visit state.
            normalImg.sprite = locationBGNormal;
            selectedImg.sprite = locationBGSelected;
        }
    }

    /// <summary>
    /// Hides every slot and rewinds the slot counter. It must run before a new series of
    /// GeneratePortFacilityIcon calls, or new icons are added after the old ones.
    /// </summary>
    private void ClearPortFacilityIcons(){
        tmpPortFacilityIconIndex = 0;
        for (int i = 0; i < portFacilityIcons.Length; i++){
            portFacilityIcons[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the next free slot. Calls after the sixth are ignored, so a port with more qualifying
    /// facilities shows only the first six found in facility type and index order.
    /// </summary>
    private void GeneratePortFacilityIcon(
        string titleName, 
        Sprite icon, 
        Facilities.FacilityConnectionTypes type, 
        string connectionids,
        int currentFacilityLevel
    ){
        if (tmpPortFacilityIconIndex >= 6){ return; }
        
        portFacilityIcons[tmpPortFacilityIconIndex].gameObject.SetActive(true);
        // A facility whose "_sw" sprite cannot be found gets the "SBStoreIcon_sw" sprite instead.
        if (icon == null){
            icon = facilitieIconGroup.GetSpriteByName("SBStoreIcon_sw");
        }
        portFacilityIcons[tmpPortFacilityIconIndex].Setup(
            titleName,
            icon,
            type,
            currentFacilityLevel,
            0.3f, 
            true
        );
        // Advanced only after a slot is filled, so it always points at the next unused slot.
        tmpPortFacilityIconIndex++;
    }

    /// <summary>
    /// Each panel's active state is set from its own comparison, so exactly one of the three ends
    /// up active.
    /// </summary>
    private void EnableDescriptionPanel(InformationTypes informationType){
        portDescriptionPanel.SetActive(informationType == InformationTypes.Port);
        fleetDescriptionPanel.SetActive(informationType == InformationTypes.Fleet);
        customDescriptionPanel.SetActive(informationType == InformationTypes.Custom);
    }

    /// <summary>
    /// 1 to 5 ships turn on that many single icons, counted from the first child. More than 5 shows
    /// the counter with "X" and the count, for example "X8". Zero or a negative count shows
    /// nothing.
    /// </summary>
    private void SetUpShipAmount(int amount)
    {
        DisableAllShipIcons();
        if (amount > 0 && amount <= 5)
        {
            for (int i = 0; i < amount; i++)
            {
                shipAmount.GetChild(i).gameObject.SetActive(true);
            }
        }
        else if (amount > 5)
        {
            shipAmountN.SetActive(true);
            shipAmountText.text = "X" + amount;
        }
    }

    /// <summary>
    /// Turns off every child of shipAmount, so no ship icon from the previous location is left on.
    /// </summary>
    private void DisableAllShipIcons()
    {
        for (int i = 0; i < shipAmount.childCount; i++)
        {
            shipAmount.GetChild(i).gameObject.SetActive(false);
        }
    }
}
