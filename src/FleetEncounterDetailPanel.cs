/*
 * Fills the detail panel for battle or trade encounters with the title, description and icon, the
 * player ship's top speed, a hostility colour, captain and fleet details from the location point's
 * cached data, the fleet's ship icons and a loot preview. It treats refLocationPoint as an
 * EncounterLocationPoint and reads the fleet, activity and loot ids from its EncounterData.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FleetEncounterDetailPanel : BaseEncouterDetailPanel
{
    [SerializeField] private TextMeshProUGUI activity;
    [SerializeField] private Image activityBg;
    [SerializeField] private Image captainIcon;
    [SerializeField] private TextMeshProUGUI captainName;
    [SerializeField] private TextMeshProUGUI captainLevel;
    [SerializeField] private TextMeshProUGUI playerShipSpeed;
    [SerializeField] private TextMeshProUGUI shipSpeed;
    [SerializeField] private TextMeshProUGUI threatLevel;
    [SerializeField] private ShipSlotToggle[] shipIcons;
    [SerializeField] private InventoryItemToggle[] lootItemIcons;
    
    public override void SetupDetailData(BaseMap.MapLocationData data)
    {
        title.SetText(LocalizationManager.Inst.GetLocalizedValue(data.name));

        if (!string.IsNullOrEmpty(data.des))
        {
            desc.SetText(LocalizationManager.Inst.GetLocalizedValue(data.des));
        }

        icon.sprite = IconSpriteManager.Inst.GetMapIcon(data.refLocationPoint);

        if (PlayerManager.Inst != null)
        {
            // Top forward speed goes through ConvertMPStokmh and is formatted with no decimals
            // inside parentheses, so 123.6 shows as (124).
            playerShipSpeed.text =
                $"({ShipDetailPanel.ConvertMPStokmh(PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetMaxForwardSpeed()).ToString("F0")})";
        }
        else
        {
            playerShipSpeed.text = "-";
        }
        
        var encounterLocationPoint = data.refLocationPoint as EncounterLocationPoint;
        
        //設置海盜警戒勢力圖是紅色或黃色，或綠色
        if (encounterLocationPoint.Hostility == true)
        {
            activityBg.color = Color.red;
        }
        else if (encounterLocationPoint.Guarded == true)
        {
            activityBg.color = Color.yellow;
        }
        else
        {
            activityBg.color = Color.green;
        }
        
        var dictionary = data.refLocationPoint.CacheLocationData;
        // With an empty cache, the captain, speed, threat and ship icon fields are not touched and
        // keep their previous contents.
        if (dictionary.Count > 0)
        {
            var ships = FleetDataManager.Inst.GetShipsByID(encounterLocationPoint.EncounterData.Fleetid);
         
            captainIcon.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(Convert.ToInt32(dictionary["captainIcon0"]));
            captainName.text = LocalizationManager.Inst.GetLocalizedValue(dictionary["captainName0"]);
            captainLevel.text = dictionary["captainLevel0"];
            shipSpeed.text = dictionary["shipSpeed0"];
            threatLevel.text = FleetDataManager.Inst.GetSumFleetPower(encounterLocationPoint.EncounterData.Fleetid).ToString();

            // Slots past the fleet's ship count are hidden: 3 ships in 5 slots shows slots 0 to 2
            // and hides slots 3 and 4, and ships beyond the slot count are not shown.
            for (int i = 0; i < shipIcons.Length; i++)
            {
                if (i < ships.Count)
                {
                    shipIcons[i].gameObject.SetActive(true);
                    shipIcons[i].Setup(AirshipManager.Inst.GetShipDataByShipId(ships[i]), ships[i], false, ShipSlotToggleState.ViewOnly);
                }
                else
                {
                    shipIcons[i].gameObject.SetActive(false);
                }
            }
        }

        activity.text = LocalizationManager.Inst.GetLocalizedValue(encounterLocationPoint.EncounterData.Activity);
        
        int count = 0;
        List<string> displayLootList = LootListDataManager.Inst.GetDisplayListByID(encounterLocationPoint.EncounterData.Lootlist);

        // Each loot entry uses up one slot even when it has no item data, and that slot stays
        // hidden. With entries [a, missing, b] and 4 slots, slots 0 and 2 show a and b while slots
        // 1 and 3 are hidden.
        foreach (InventoryItemToggle inventoryItemToggle in lootItemIcons)
        {
            if (count < displayLootList.Count)
            {
                string item = displayLootList[count];
                if (GameItemManager.Inst.GetItemData(item) != null)
                {
                    inventoryItemToggle.gameObject.SetActive(true);
                    inventoryItemToggle.name = "Item_" + item;
                    inventoryItemToggle.ItemId = item;
                    inventoryItemToggle.SetSprite();
                    inventoryItemToggle.SetNotify();
                    // Unlike the harvest panel, fleet loot icons enable the item tracker popup
                    // link.
                    inventoryItemToggle.SetAllowItemTrackerOpenPopupLink(true);
                }
                else
                {
                    inventoryItemToggle.gameObject.SetActive(false);
                }

                count++;
            }
            else
            {
                inventoryItemToggle.gameObject.SetActive(false);
            }
        }
    }
}
