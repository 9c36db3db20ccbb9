/*
 * Fills one row of a key item list. The item goes onto the embedded toggle, which is redrawn, and
 * then the localized short name and a class label chosen from the item type are written. Any type
 * without its own label falls back to the treasury label.
 */
using TMPro;
using UnityEngine;

public class KeyItemRow : MonoBehaviour
{
	[SerializeField]
	private InventoryItemToggle itemToggle;

	[SerializeField]
	private TextMeshProUGUI itemNameText;

	[SerializeField]
	private TextMeshProUGUI itemClassText;

	public void Setup(string itemID)
	{
		// ItemId must be set before SetSprite so the toggle draws this item, and it also registers
		// the toggle for tracking highlights.
		itemToggle.ItemId = itemID;
		itemToggle.SetSprite();
		// The item data is looked up again here for the name and type text.
		GameData.Item.ItemData itemData = GameItemManager.Inst.GetItemData(itemID);
		itemNameText.SetText(LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName));
		switch (itemData.Type)
		{
		case GameData.Item.ItemTypes.KeyItem:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_quest"));
			break;
		case GameData.Item.ItemTypes.Literature:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_literature"));
			break;
		case GameData.Item.ItemTypes.Resource:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_resource"));
			break;
		case GameData.Item.ItemTypes.Material:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_material"));
			break;
		case GameData.Item.ItemTypes.Component:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_component"));
			break;
		case GameData.Item.ItemTypes.Consumable:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_consumable"));
			break;
		case GameData.Item.ItemTypes.Currency:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_currency"));
			break;
		case GameData.Item.ItemTypes.Goods:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_goods"));
			break;
		case GameData.Item.ItemTypes.Permit:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_permit"));
			break;
		case GameData.Item.ItemTypes.Valuable:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_valuable"));
			break;
		// Covers ShipPart, Unknown and any other type not listed above.
		default:
			itemClassText.SetText(LocalizationManager.Inst.GetLocalizedValue("inventory_treasury"));
			break;
		}
	}
}
