/*
 * Fills a port's detail panel from map location data. Ports whose warehouse is unvisited get
 * placeholder text, an unexplored image and six question-mark icons, then the method returns
 * early. Visited ports show localized texts, warehouse usage against the capacity of the current
 * storage upgrade, hangar stationing, the port image and icons for facilities reached through
 * Merchant or Factory connections. Icons go into a fixed set of slots through
 * ClearPortFacilityIcons and GeneratePortFacilityIcon, which share a running slot index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PortEncounterDetailPanel : BaseEncouterDetailPanel
{
    [SerializeField] TextMeshProUGUI warehouseText;
    [SerializeField] TextMeshProUGUI hangarText;
    [SerializeField] TextMeshProUGUI shotDescriptionText;
    [SerializeField] Image portImage;
    [SerializeField] PortFacilityIcon[] portFacilityIcons;
    [SerializeField] IconSpriteGroup facilitieIconGroup;
    /// <summary>
    /// Next free slot in portFacilityIcons; reset by ClearPortFacilityIcons and advanced by
    /// GeneratePortFacilityIcon.
    /// </summary>
    private int tmpPortFacilityIconIndex;
    public override void SetupDetailData(BaseMap.MapLocationData data)
    {
        title.SetText(LocalizationManager.Inst.GetLocalizedValue(data.name));
        icon.sprite = IconSpriteManager.Inst.GetMapIcon(data.refLocationPoint);

        List<int> visitedWarehouse = PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList;
        // The location point must be a PortLocationPoint, since its BaseId is read without a null
        // check.
        var encounter = data.refLocationPoint as PortLocationPoint;

        // Slots are cleared first so icons from a previously shown port do not linger.
        ClearPortFacilityIcons();

        if (!visitedWarehouse.Contains(encounter.BaseId))
        {
            desc.SetText(LocalizationManager.Inst.GetLocalizedValue("unexplored_location"));

            shotDescriptionText.SetText("???");
            warehouseText.text = "-/-";
            warehouseText.color = Color.white;
            hangarText.text = "-/-";

            var img = Resources.Load<Sprite>("LocationToggleBGImage/T_UI_Warehouse_Location_Unexplored");
            portImage.sprite = img;
            for (int i = 0; i < 6; i++)
            {
                GeneratePortFacilityIcon("",
                    facilitieIconGroup.GetSpriteByName("Question_Mark2"),
                    Facilities.FacilityConnectionTypes.Factory,"",0, false);
            }
            return;
        }

        // With no description key, the desc text keeps whatever it showed before.
        if (!string.IsNullOrEmpty(data.des))
        {
            desc.SetText(LocalizationManager.Inst.GetLocalizedValue(data.des));
        }

        shotDescriptionText.SetText(LocalizationManager.Inst.GetLocalizedValue(encounter.ShortDescription));

        var name = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(encounter.BaseId);
        Facilities.PortFacilities pf = Facilities.PortFacilities.GetPortFacilitie(name);
        int upgradeTime = 0;
        if (PlayerManager.Inst != null)
        {
            upgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(name);
        }

        int warehouseMaxspace = 0;
        // Upgrade level n maps to UpgradedValue[n - 1], so level 2 reads index 1; level 0 leaves
        // the capacity at 0, which displays as -/-.
        if (upgradeTime > 0)
        {
            warehouseMaxspace = pf.warehouseData.UpgradedValue[upgradeTime - 1];
        }

        if (warehouseMaxspace <= 0)
        {
            warehouseText.text = "-/-";
            warehouseText.color = Color.white;
        }
        else
        {
            // Current usage is the size of the player's items stored at this port's warehouse
            // location.
            int warehouseCurrentSpace = InventoryExtension.GetSortedItemsDataDictSize(
                PlayerManager.Inst.Inventory.GetItemInLocationAsDict(
                    new PlayerData.Inventory.ItemLocation(
                        PlayerData.Inventory.LOCATION_TYPES.Warehouse, encounter.BaseId)), false);
            warehouseText.text = $"{warehouseCurrentSpace.ToString()} / {warehouseMaxspace.ToString()}";
            warehouseText.color = Color.white;
        }

        // GetHangarSpace returns the stationed count and outputs the total; a total of zero or
        // less displays as -/-.
        int currentStationingNumber = FacilitiesExtension.GetHangarSpace(name, encounter.BaseId, pf, out int totalStationingNumber);
        if (totalStationingNumber <= 0)
        {
            hangarText.text = "-/-";
        }
        else
        {
            hangarText.text = $"{currentStationingNumber}/{totalStationingNumber}";
        }

        var image = Resources.Load<Sprite>("LocationToggleBGImage/T_UI_Warehouse_Location_" + PortsTravelDataManager.Inst.GetStreamAssetsNameByID(encounter.BaseId));
        // A port with no matching sprite keeps whatever image the panel showed before.
        if (image != null)
        {
            portImage.sprite = image;
        }

        // Every facility type name is checked against the port's building tables in enum order,
        // and that order decides which facilities fill the six slots first.
        Facilities.FacilityTypes[] enumValues = (Facilities.FacilityTypes[])Enum.GetValues(typeof(Facilities.FacilityTypes));
        foreach (var enumValue in enumValues)
        {
            var facilityType = enumValue.ToString();
            if (pf.IsHasBuildingTable(facilityType))
            {
                var idList = pf.GetFacilitiesList(facilityType);
                foreach (var index in idList)
                {
                    var facilityData = pf.GetFacilityDataByIndex(index);
                    if (facilityData != null)
                    {
                        if (facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Merchant)
                            || facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory))
                        {
                            // Facilities whose icon name contains StoreIcon are skipped even when
                            // they connect to a Merchant or Factory.
                            if (facilityData.IconName.Contains("StoreIcon"))
                            {
                                continue;
                            }
                            bool IsValid = false;

                            // Merchant is preferred over Factory, and the chosen index also
                            // selects the matching entry in the parallel condition, connection
                            // type and connection id lists.
                            var typeIndex = 
                                facilityData.Arrivalconnectiontypes.IndexOf(
                                    Facilities.FacilityConnectionTypes.Merchant);
                            if (typeIndex == -1)
                            {
                                typeIndex =
                                facilityData.Arrivalconnectiontypes.IndexOf(
                                    Facilities.FacilityConnectionTypes.Factory);
                            }

                            // A facility with no conditions is always shown. Otherwise it is shown
                            // only if its arrival condition for the chosen connection type exists
                            // and the player meets it.
                            if (facilityData.Arrivalitemconditions.Count == 0
                                && facilityData.Departureitemconditions.Count == 0)
                            {
                                IsValid = true;
                            }
                            else if (typeIndex < facilityData.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(facilityData.Arrivalitemconditions[typeIndex]))
                            {
                                IsValid = true;
                            }

                            if (IsValid == true)
                            {
                                string name1 = LocalizationManager.Inst.GetLocalizedValue(facilityData.Name);
                                // The small icon variant is looked up by appending _s; if no
                                // sprite is found, GeneratePortFacilityIcon falls back to the
                                // store icon.
                                var sprite = facilitieIconGroup.GetSpriteByName(facilityData.IconName + "_s");
                                Facilities.FacilityConnectionTypes arrivalType = facilityData.Arrivalconnectiontypes[typeIndex];
                                string arrivalID = facilityData.Arrivalconnectionids[typeIndex];
                                // The facility's current upgrade level at this port is passed into
                                // the icon setup.
                                int gradeLevel = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(name, index);
                                GeneratePortFacilityIcon(name1,sprite, arrivalType, arrivalID, gradeLevel);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Hides every slot and rewinds the index; it must run before any GeneratePortFacilityIcon call
    /// for a new port.
    /// </summary>
    private void ClearPortFacilityIcons()
    {
        tmpPortFacilityIconIndex = 0;
        for (int i = 0; i < portFacilityIcons.Length; i++)
        {
            portFacilityIcons[i].gameObject.SetActive(false);
        }
    }

    private void GeneratePortFacilityIcon(string titleName, Sprite icon, Facilities.FacilityConnectionTypes type,string connectionids, int currentFacilityLevel, bool isTooltipActive = true)
    {
        // Requests beyond the sixth are dropped without notice, and portFacilityIcons needs at
        // least six entries for this cap to hold.
        if (tmpPortFacilityIconIndex >= 6) return;

        portFacilityIcons[tmpPortFacilityIconIndex].gameObject.SetActive(true);

        if (icon == null)
        {
            icon = facilitieIconGroup.GetSpriteByName("SBStoreIcon_s");
        }
        portFacilityIcons[tmpPortFacilityIconIndex].Setup( titleName, icon, type, currentFacilityLevel,scaleValue: 0.6f
            // some facility can upgrade so add condition for not having tooltip
            , isTooltipActive: isTooltipActive);

        tmpPortFacilityIconIndex++;
    }
}
