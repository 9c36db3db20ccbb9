/*
 * Fills the detail panel for harvestable and spectacle encounters with the title, description and
 * icon, a fixed localized short description, and loot slots filled from the harvest display list
 * of the HarvestableLocationPoint.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HarvestEncounterDetailPanel : BaseEncouterDetailPanel
{
    [SerializeField] private TextMeshProUGUI shotDescriptionText;
    [SerializeField] private InventoryItemToggle[] lootItemIcons;

    public override void SetupDetailData(BaseMap.MapLocationData data)
    {
        base.SetupDetailData(data);
        shotDescriptionText.text = LocalizationManager.Inst.GetLocalizedValue("encounter_harvestable");
        var locationPoint = data.refLocationPoint as HarvestableLocationPoint;
        int count = 0;
        List<string> displayLootList = new List<string>();

        // A Lootlist of -1 keeps the list empty, so every loot slot below is hidden.
        if (locationPoint.EncounterData.Lootlist != -1)
        {
            displayLootList = LootListDataManager.Inst.GetHarvestDisplayListByID(locationPoint.EncounterData.Lootlist);
        }

        foreach (InventoryItemToggle inventoryItemToggle in lootItemIcons)
        {
            // Slot filling works as in the fleet panel: an entry without item data still uses up
            // its slot, which stays hidden, and slots past the list are hidden.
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
