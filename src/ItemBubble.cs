/*
 * Fills a bubble with item icons by cloning a template toggle under the template's own parent: one
 * clone per item id, or one for a currency amount.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemBubble : SpeechBubbleComponent
{
    [SerializeField] private InventoryItemToggle inventoryItemToggleTemplate;

    public void SetupItems(List<string> itemIds)
    {
        // Each call only adds clones. Duplicate ids give duplicate toggles, and an empty list adds
        // none.
        foreach (string itemId in itemIds)
        {
            InventoryItemToggle itemToggle = Instantiate(inventoryItemToggleTemplate, inventoryItemToggleTemplate.transform.parent);
            itemToggle.gameObject.SetActive(true);
            itemToggle.name = "Item_" + itemId;
            itemToggle.ItemId = itemId;
            itemToggle.SetSprite();
        }
    }

    public void SetupCurrency(string currenyType, int amount)
    {
        InventoryItemToggle itemToggle = Instantiate(inventoryItemToggleTemplate, inventoryItemToggleTemplate.transform.parent);
        itemToggle.gameObject.SetActive(true);
        itemToggle.name = "Item_" + currenyType;
        itemToggle.ItemId = currenyType;
        itemToggle.SetItemStackCount(amount);
        itemToggle.SetSprite();
    }
}
