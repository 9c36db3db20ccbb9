/*
 * Fills one selectable port entry in a location list: localized port name, distance, warehouse and
 * hangar usage, a background picture, and a row of icons for the port's merchant and factory
 * facilities. SetupLocation does all of this in one pass from the port ID, reading port data,
 * facility tables, the player's inventory and saved facility levels. The entry shrinks slightly
 * when its toggle is off and returns to full size when on. Other code can add its own toggle
 * listeners or clear them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Facilities;
using GameData;
using PlayerData;
using PlayerData.Inventory;

public class LocationToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Image locationBG;
    [SerializeField]
    private TextMeshProUGUI locationNameText;
    [SerializeField]
    private TextMeshProUGUI distanceText;
    [SerializeField]
    private TextMeshProUGUI warehouseSpaceText;
    [SerializeField]
    private TextMeshProUGUI hangarSpaceText;
    [SerializeField]
    private Toggle toggle;

    [SerializeField]
    PortTrackingButton trackingToggle;



    [Header("Port Facility Icon")]
    [SerializeField]
    private PortFacilityIcon portFacilityIconTemplate;
    [SerializeField]
    private Transform portFacilityIconGrpTrans;
    [SerializeField]
    private IconSpriteGroup facilitieIconGroup;

    private int portID;
    /// <summary>
    /// Distance in metres, turned into display text by UpdateDistance.
    /// </summary>
    private float distanceM;
    public string LocalizedLocationName { get; private set; }

    private void Awake()
    {
        toggle.onValueChanged.AddListener(OnToggle);
    }

    /// <summary>
    /// Unselected entries are drawn at 95% size.
    /// </summary>
    private void OnToggle(bool isOn)
    {
        if (isOn)
        {
            this.transform.localScale = Vector3.one;
        }
        else
        {
            this.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        }
    }

    public void Select()
    {
        toggle.isOn = true;
    }

    public void AddToggleListener(UnityAction<bool> callback)
    {
        toggle.onValueChanged.AddListener(callback);
    }

    /// <summary>
    /// Removes every runtime listener, including the OnToggle scaling added in Awake.
    /// </summary>
    public void ClearToggleListener()
    {
        toggle.onValueChanged.RemoveAllListeners();
    }

    public void SetupLocation(int portIDIn, float distanceMIn)
    {
        portID = portIDIn;
        trackingToggle.PortId = portIDIn;
        distanceM = distanceMIn;

        // A prefix, when the port has one, is localized and joined with a space before the name;
        // the joined text is then passed through GetLocalizedValue once more.
        string localizedPrefix = !string.IsNullOrEmpty(PortsTravelDataManager.Inst.GetPrefixByID(portIDIn)) ? LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetPrefixByID(portIDIn)) + " " : "";
        string localizedPortName = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(portIDIn));
        string strName = localizedPrefix + localizedPortName;
        LocalizedLocationName = LocalizationManager.Inst.GetLocalizedValue(strName);
        locationNameText.text = LocalizedLocationName;

        string streamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portIDIn);
        Facilities.PortFacilities facilities = Facilities.PortFacilities.GetPortFacilitie(streamAssetsName);

        int currentLevelToUpgrade = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(streamAssetsName);

        // Raises the saved warehouse level to the facility's start level and writes it back to the
        // player's data, so setting up an entry can change the save.
        if (currentLevelToUpgrade < facilities.warehouseData.StartLevel)
        {
            PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(streamAssetsName, facilities.warehouseData.StartLevel);
            currentLevelToUpgrade = facilities.warehouseData.StartLevel;
        }

        int currentSpace = 0;

        // Level L reads UpgradedValue[L - 1], so level 2 reads index 1; level 0 leaves the space
        // at 0.
        if (currentLevelToUpgrade > 0)
        {
            currentSpace = facilities.warehouseData.UpgradedValue[currentLevelToUpgrade - 1];
        }

        // No space shows "-/-"; otherwise the text is the size of the sorted item data stored at
        // this port's warehouse, over the capacity.
        if(currentSpace <= 0)
        {
            warehouseSpaceText.text = "-/-";
        }
        else
        {
            int usedSpace = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new ItemLocation(LOCATION_TYPES.Warehouse, portIDIn)).GetSortedItemsDataDictSize();

            warehouseSpaceText.text = usedSpace.ToString() + "/" + currentSpace.ToString() ;
        }


        int maxHangarSpace = 0;
        // Returns the used hangar space and gives the capacity through the out value; a capacity
        // of 0 or less shows "-/-".
        int currentUsedHangarSpace = FacilitiesExtension.GetHangarSpace(streamAssetsName, portIDIn, facilities, out maxHangarSpace);

        if (maxHangarSpace <= 0)
        {
            hangarSpaceText.text = "-/-";
        }
        else
        {
            hangarSpaceText.text = currentUsedHangarSpace.ToString() + "/" + maxHangarSpace.ToString();
        }

        // The background is looked up by the port's stream assets name; if no sprite exists, the
        // current one is kept.
        Sprite bgImage = Resources.Load<Sprite>("LocationToggleBGImage/T_UI_Warehouse_Location_" + PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portIDIn));
        if(bgImage != null)
        {
            locationBG.sprite = bgImage;
        }

        UpdateDistance();

        // Old icons are removed before new ones are made, so repeated setups do not pile them up.
        ClearPortFacilityIcons();

        // Each FacilityTypes name is used as a building-table key; types the port lacks are
        // skipped.
        foreach (FacilityTypes n in FacilityTypes.GetValues(typeof(FacilityTypes)))
        {
            string str = n.ToString();
            if (facilities.IsHasBuildingTable(str))
            {
                List<int> list = facilities.GetFacilitiesList(str);
                foreach (int i in list)
                {
                    FacilityData facilityData = facilities.GetFacilityDataByIndex(i);
                    if (facilityData != null)
                    {
                        // Only facilities that connect to a merchant or factory get an icon, and
                        // icon names containing "StoreIcon" are left out.
                        if (facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Merchant) || facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory))
                        {
                            if(!facilityData.IconName.Contains("StoreIcon"))
                            {
                                bool isIconGenerated = false;
                                // Merchant wins when a facility has both; this index selects the
                                // matching entries in the condition, connection-type and
                                // connection-ID lists.
                                int iconIndex = facilityData.Arrivalconnectiontypes.IndexOf(FacilityConnectionTypes.Merchant);
                                if (iconIndex == -1)
                                {
                                    iconIndex = facilityData.Arrivalconnectiontypes.IndexOf(FacilityConnectionTypes.Factory);
                                }

                                // Facilities with no item conditions always show. Otherwise the
                                // arrival condition at the chosen index must exist and be met by the
                                // inventory.
                                if(facilityData.Arrivalitemconditions.Count == 0 && facilityData.Departureitemconditions.Count == 0)
                                {
                                    isIconGenerated = true;
                                }
                                else if (iconIndex < facilityData.Arrivalitemconditions.Count)
                                {
                                    //check arrived item condition
                                    string checkedItemCondi = facilityData.Arrivalitemconditions[iconIndex];

                                    if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(checkedItemCondi))
                                    {
                                        isIconGenerated = true;
                                    }
                                }
                                //if has the item facility can show

                                if(isIconGenerated)
                                {
                                    int upgradeTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(streamAssetsName, i);
                                    // The small sprite is requested by appending "_s" to the icon
                                    // name; the level comes from the player's saved upgrade data
                                    // for this facility index.
                                    GeneratePortFacilityIcon(LocalizationManager.Inst.GetLocalizedValue(facilityData.Name), facilitieIconGroup.GetSpriteByName(facilityData.IconName + "_s"), facilityData.Arrivalconnectiontypes[iconIndex], facilityData.Arrivalconnectionids[iconIndex], upgradeTime);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Reapplies the scale for the current toggle state, since setup does not go through the
        // listener.
        OnToggle(toggle.isOn);
    }

    private void ClearPortFacilityIcons()
    {
        Transform child = null;
        // Children whose names start with "*" are kept. Destroy takes effect at the end of the
        // frame, so childCount stays steady while this loop runs.
        for (int i = 0; i < portFacilityIconGrpTrans.childCount; i++)
        {
            child = portFacilityIconGrpTrans.GetChild(i);
            if (!child.name.StartsWith("*"))
            {
                Destroy(child.gameObject);
            }
        }
    }

    private void GeneratePortFacilityIcon(string titleName, Sprite icon, FacilityConnectionTypes type, string connectionids, int currentFacilityLevel)
    {
        // The clone is named from the type and connection ID, such as "Factory_" followed by the
        // ID. A missing sprite falls back to a generic store icon, and 0.6 is the alpha an unbuilt
        // factory gets.
        var f = Instantiate(portFacilityIconTemplate, portFacilityIconGrpTrans);
        f.gameObject.SetActive(true);
        f.name = type + "_" + connectionids;
        if (icon == null)
        {
            icon = facilitieIconGroup.GetSpriteByName("SBStoreIcon_s");
        }
        f.Setup(titleName, icon, type, currentFacilityLevel, 0.6f);
    }

    public void UpdateDistance()
    {
        double convertedDistance = distanceM / 1000;

        //too near to player home location
        if(distanceM < 100)
        {
            // Under 100 m the distance text is blanked.
            distanceText.text = "";
            return;
        }

        // From 1000 m up the text shows whole kilometres, below that whole metres; "n0" adds group
        // separators and drops decimals. Example: 12,345 m gives 12.345 and shows "12" kilometres,
        // while 450 m shows "450" metres.
        if (convertedDistance >= 1)
        {
            distanceText.text = string.Format("{0:n0}", convertedDistance) + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometer");
        }
        else
        {
            distanceText.text = string.Format("{0:n0}", distanceM) + " " + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter");
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }
}
