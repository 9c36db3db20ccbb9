/*
 * Shared hover panel for trading slots. DisplayDetail records the item's type and mode, then
 * forwards the item data and the price setup to one PersistencePanel detail panel chosen by type:
 * part, key item, officer, or one of two ship panels. SetRenderPanel later shows or hides the
 * sub-panel picked by that same stored type and mode, so DisplayDetail must run first for the
 * right panel to be toggled.
 */
using UnityEngine;
using UnityEngine.UI;

using GameData.Item;

public class TradingItemHoverPanel : MonoBehaviour
{
    /// <summary>
    /// These fields are kept from the last DisplayDetail call, so SetRenderPanel targets the same
    /// sub-panel that call filled.
    /// </summary>
    private string refID;
    private TradingItemButtonMode currentMode;
    private ItemTypes type;
    public void DisplayDetail(string refIDIn, ItemTypes typeIn, TradingItemButtonMode tradingMode, float offsetPrice, int price, int uuid , bool isAvailable)
    {
        this.refID = refIDIn;
        currentMode = tradingMode;
        type = typeIn;
        var data = GameItemManager.Inst.GetItemData(refID);

        switch (type)
        {
            // Ship parts and the other item kinds share one panel, which is switched between part
            // layout and key-item layout before the data is shown.
            case ItemTypes.ShipPart:
                PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(false);
                PersistencePanel.Inst.PartHoverDetailPanel.DisplayPartDetail(data,uuid);
                PersistencePanel.Inst.PartHoverDetailPanel.SetupPriceDetail(tradingMode, offsetPrice, price, isAvailable);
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
                PersistencePanel.Inst.PartHoverDetailPanel.DisplayKeyItemDetail(data,uuid);
                PersistencePanel.Inst.PartHoverDetailPanel.SetupPriceDetail(tradingMode, offsetPrice, price, isAvailable);
                break;
            case ItemTypes.Officer:

                // Same prefix rule as the trading button: the text after the 9-character
                // "Tofficer_" must be a number indexing officersDataList; for example,
                // "Tofficer_3" reads entry 3.
                string officerID = refID.Substring("Tofficer_".Length);
                var officerBaseData = OfficerDataManager.Inst.officersDataList[int.Parse(officerID)];

                GameData.Officers.OfficerSaveData officerSaveData = null;
                // A non-negative uuid is looked up among the player's officers. When nothing
                // matches or uuid is negative, a level-1 save with zero experience and zero
                // victory points is built from the base ID, so the panel still has data to show.
                if (PlayerManager.Inst != null && uuid >= 0)
                {
                    officerSaveData = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(uuid.ToString());
                }
                if (officerSaveData == null)
                {
                    officerSaveData = new GameData.Officers.OfficerSaveData()
                    {
                        BaseID = officerBaseData.ID,
                        CurrentEXP = 0,
                        VictoryPoint = 0,
                        CurrentLevel = 1,
                        UUID = ""
                    };
                }
                PersistencePanel.Inst.OfficerHoverDetailPanel.DisplayOfficerDetail(officerSaveData, officerBaseData);
                PersistencePanel.Inst.OfficerHoverDetailPanel.SetupPriceDetail(tradingMode, offsetPrice, price, isAvailable);
                break;
            case ItemTypes.Airframe:
                // Merchant offers and player buybacks parse the ship ID from the prefixed refID,
                // and it is parsed again for the trading ship panel; other modes show the player's
                // ship by uuid on the ordinary ship panel.
                if(currentMode == TradingItemButtonMode.MerchantOffer || this.currentMode == TradingItemButtonMode.PlayerTransaction)
                {
                    string shipID = "";
                    // Hanible Buyback Ship ID 
                    if (refID.StartsWith("Tship_"))
                    {
                        shipID = refID.Substring("Tship_".Length);
                    }
                    else if (refID.StartsWith("Captured_"))
                    {
                        shipID = refID.Substring("Captured_".Length);
                    }
                    else if (refID.StartsWith("Quest_"))
                    {
                        shipID = refID.Substring("Quest_".Length);
                    }
                    var shipData = AirshipManager.Inst.GetShipDataByShipId(int.Parse(shipID));
                    PersistencePanel.Inst.ShipTradingHoverDetailPanel.DisplayDetail(int.Parse(shipID),shipData);
                    PersistencePanel.Inst.ShipTradingHoverDetailPanel.SetupPriceDetail(tradingMode, offsetPrice, price, isAvailable);
                }
                else
                {
                    PersistencePanel.Inst.ShipHoverDetailPanel.DisplayDetail(uuid, false);
                    PersistencePanel.Inst.ShipHoverDetailPanel.SetupPriceDetail(tradingMode, offsetPrice, price, isAvailable);
                }
                break;
        }
    }

    /// <summary>
    /// Reads the type and mode stored by DisplayDetail to choose which panel to show or hide,
    /// following the same branches as DisplayDetail.
    /// </summary>
    public void SetRenderPanel(bool active)
    {
        switch (type)
        {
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
                PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(active,true,null);
                break;
            case ItemTypes.Officer:
                PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(active,true);
                break;
            case ItemTypes.Airframe:
                if(currentMode == TradingItemButtonMode.MerchantOffer || this.currentMode == TradingItemButtonMode.PlayerTransaction)
                {
                    PersistencePanel.Inst.ShipTradingHoverDetailPanel.SetRenderPanel(active, true);
                }
                else
                {
                    PersistencePanel.Inst.ShipHoverDetailPanel.SetRenderPanel(active, true);
                }

                break;

        }
    }
}
