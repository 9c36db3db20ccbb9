/*
 * Shows a hover preview for a recipe entry by routing an item reference to one of the shared
 * detail panels on PersistencePanel, chosen by item type. DisplayDetail fills that panel and
 * remembers the reference and type, so a later SetRenderPanel call shows or hides the same panel
 * it filled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameData.Item;
using GameData.Officers;

public class RecipeHoverPanel : MonoBehaviour
{
	private string refID;
	private ItemTypes type;

	/// <summary>
	/// Officer and airframe references carry a numeric ID after a fixed prefix; the remainder must
	/// parse as an int or int.Parse throws. Types with no case display nothing.
	/// </summary>
	public void DisplayDetail(string refIDIn, ItemTypes typeIn)
	{
		refID = refIDIn;
		type = typeIn;
		// Fetched for every type but used only by the ship-part and key-item branches.
		ItemData itemData = GameItemManager.Inst.GetItemData(refID);

        switch (type)
		{
			case ItemTypes.ShipPart:
                PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(false);
				PersistencePanel.Inst.PartHoverDetailPanel.DisplayPartDetail(itemData);
				break;
			case ItemTypes.Currency:
			case ItemTypes.KeyItem:
			case ItemTypes.Literature:
			case ItemTypes.Consumable:
			case ItemTypes.Component:
			case ItemTypes.Material:
			case ItemTypes.Resource:
			case ItemTypes.Goods:
			case ItemTypes.Permit:
			case ItemTypes.Valuable:
                PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(true);
                PersistencePanel.Inst.PartHoverDetailPanel.DisplayKeyItemDetail(itemData, -1);
				break;
			case ItemTypes.Officer:
				// The number indexes officersDataList directly; the preview gets a level 1 save
				// with no experience and an empty UUID.
				string officerIdRaw = refID.Substring("Tofficer_".Length);
				OfficersData data = OfficerDataManager.Inst.officersDataList[int.Parse(officerIdRaw)];
				OfficerSaveData officerData = new OfficerSaveData
				{
					BaseID = data.ID,
					CurrentEXP = 0,
					VictoryPoint = 0,
					CurrentLevel = 1,
					UUID = ""
				};

                PersistencePanel.Inst.OfficerHoverDetailPanel.DisplayOfficerDetail(officerData, data);
				break;
			case ItemTypes.Airframe:
				string airframeIdRaw = refID.Substring("Tship_".Length);
				ShipData shipData = AirshipManager.Inst.GetShipDataByShipId(int.Parse(airframeIdRaw));

                PersistencePanel.Inst.ShipTradingHoverDetailPanel.DisplayDetail(int.Parse(airframeIdRaw), shipData);
				break;
		}
	}

	/// <summary>
	/// Must follow DisplayDetail, since it switches on the type stored there; ship parts share the
	/// key-item panel here.
	/// </summary>
	public void SetRenderPanel(bool active)
	{
		switch (type)
		{
			case ItemTypes.Currency:
			case ItemTypes.KeyItem:
			case ItemTypes.Literature:
			case ItemTypes.Consumable:
			case ItemTypes.ShipPart:
			case ItemTypes.Component:
			case ItemTypes.Material:
			case ItemTypes.Resource:
			case ItemTypes.Goods:
			case ItemTypes.Permit:
			case ItemTypes.Valuable:
				PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(active, false, null);
				break;
			case ItemTypes.Officer:
				PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(active, false);
				break;
			case ItemTypes.Airframe:
                PersistencePanel.Inst.ShipTradingHoverDetailPanel.SetRenderPanel(active, false);
				break;
		}
	}
}
