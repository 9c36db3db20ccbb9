/*
 * Fills one storyline entry with either a list of reward items or a single officer, each shown as
 * InventoryItemToggle clones under content. A checkbox turns green with a check icon when the
 * entry is unlocked. Both setup methods first destroy the previous clones, so calling either again
 * replaces the tab's content.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryLineTab : MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshProUGUI detailTab;
    [SerializeField] private Transform            content;
    [SerializeField] private InventoryItemToggle  inventoryItemsPrefab;
    [SerializeField] private Image                checkIcon;
    [SerializeField] private Image                checkBoxImage;

    public void SetupStoryLineItemTab(string msg, List<StorylineItemPair> itemList, bool isUnlock)
    {
        ClearContentChild();
        // A null or empty message hides the detail text; otherwise the message is used as a
        // localization key.
        if (!string.IsNullOrEmpty(msg))
        {
            detailTab.SetText(LocalizationManager.Inst.GetLocalizedValue(msg));
            detailTab.gameObject.SetActive(true);
        }
        else
        {
            detailTab.gameObject.SetActive(false);
        }

        if (isUnlock)
        {
            checkBoxImage.color = Color.green;
            checkIcon.gameObject.SetActive(true);
        }
        else
        {
            checkBoxImage.color = Color.white;
            checkIcon.gameObject.SetActive(false);
        }

        if (itemList != null && itemList.Count > 0)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                InventoryItemToggle item = Instantiate(inventoryItemsPrefab, content);
                if (i <= itemList.Count - 1)
                {
                    item.ItemId = itemList[i].ItemID;
                    item.DisableFakeBG();

                    // Item ids containing Tship_ are ships, and the text after the prefix is
                    // parsed as a ship id, so Tship_12 gives ship 12. int.Parse throws on a suffix
                    // that is not an integer. The ship's airframe class picks the background
                    // sprite.
                    if(itemList[i].ItemID.Contains("Tship_"))
                    {
                        int shipId                  = int.Parse(itemList[i].ItemID.Substring("Tship_".Length));
                        ShipData getItemSampleData  = AirshipManager.Inst.GetShipDataByShipId(shipId);
                        item.AirshipData            = getItemSampleData;
                        item.shipId                 = shipId.ToString();

                        item.OverwriteFakeBGSpriteAndEnable(
                            ShipClassSprite.Inst.GetShipClassSpriteByIndex(
                                (int)AirframesManager.Inst.GetAirframeclassByID(getItemSampleData.FrameId))
                            );
                    }

                    item.SetSprite();
                    item.SetAllowItemTrackerOpenPopupLink(true);
                    // Each item's border is green when unlocked and gray otherwise.
                    item.SetBorderLineColor(itemList[i].Unlocked == true ? Color.green : Color.gray);
                }
            }

            // Pads the list to five slots with empty items, so 3 items add 2 empty slots. A list
            // of five or more adds none, and a null or empty list creates nothing at all.
            if (itemList.Count < 5)
            {
                int emptyItemSlot = 5 - itemList.Count;
                for (int i = 0; i < emptyItemSlot; i++)
                {
                    InventoryItemToggle item = Instantiate(inventoryItemsPrefab, content);
                    item.ReloadForEmptySlot();
                }
            }
        }
    }

    public void SetupStoryLineOfficerTab(StoryLineIntPair officerIntPair)
    {
        ClearContentChild();

        // The officer's localized name becomes the detail text, and one item shows that officer.
        OfficersData officerData = OfficersManager.Inst.GetOfficerData(officerIntPair.Main);
        detailTab.SetText(LocalizationManager.Inst.GetLocalizedValue(officerData.Name));

        InventoryItemToggle item = Instantiate(inventoryItemsPrefab, content);
        item.Officer = OfficersManager.Inst.GetOfficerData(officerIntPair.Main);
        item.SetSprite();

        if (officerIntPair.Unlocked)
        {
            checkBoxImage.color = Color.green;
            checkIcon.gameObject.SetActive(true);
            item.SetBorderLineColor(Color.green);
        }
        else
        {
            checkBoxImage.color = Color.white;
            checkIcon.gameObject.SetActive(false);
            item.SetBorderLineColor(Color.gray);
        }
    }

    private void ClearContentChild()
    {
        // Destroy is deferred to the end of the frame, so childCount stays stable and every child
        // is visited.
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i) != null)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }
    }
}
