/*
 * Prices items for a merchant's buy and sell screens and builds the list of offers a merchant
 * shows after bringing its budget and inventory restocks up to date. Buy and sell prices share one
 * formula: a base median price plus that base scaled by quality, condition and summed percentage
 * offsets. Sell prices also take a per-store bias from the StoreManager purchase tables, which
 * GetSellToStoreBias and IsMerchantNeed both search. Restock timing compares the saved restock
 * timestamps with the server's era time, using GetNextRestockInterval, GetDiffRestockDay and
 * GetTargetDay to turn weekday schedules into day counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameData;

public static class MerchantExtension
{
    /// <summary>
    /// The offsets are percentages added together and turned into a fraction. For example, a median
    /// of 200, offer offset 10 and trait offset -5 give 200 + 200 * 0.05 = 210, since the quality
    /// and condition mods are zero. The item ID must resolve to item data here, because MedianPrice
    /// is read without a null check.
    /// </summary>
    public static int GetBuyPrice(string itemID, ItemQuality quality, ItemCondition condition, float priceOffsetOffer, float traitOffset)
    {
        float medianPrice = (float)GameItemManager.Inst.GetItemData(itemID).MedianPrice;
        return Mathf.RoundToInt(medianPrice + (medianPrice + medianPrice * MerchantExtension.ItemQualityMod(quality) + medianPrice * MerchantExtension.ItemConditionMod(condition)) * ((priceOffsetOffer + traitOffset) * 0.01f));
    }

    /// <summary>
    /// Gives the same adjustment as GetBuyPrice as a percentage, not a price. With offer 10 and
    /// trait -5 it returns 100 * (0.10 - 0.05) = 5.
    /// </summary>
    public static float GetBuyOffsetPrice(ItemQuality quality, ItemCondition condition, float priceOffsetOffer, float traitOffset)
    {
        return 100f * (MerchantExtension.ItemQualityMod(quality) + MerchantExtension.ItemConditionMod(condition) + priceOffsetOffer * 0.01f + traitOffset * 0.01f);
    }

    public static int GetSellPrice(string storeID, string itemID, GameData.Item.ItemTypes type, ItemQuality quality, ItemCondition condition, float priceOffset, float traitSellOffset, int uuid)
    {
        // Unknown items sell for nothing, and officers sell for a flat 10000 no matter what the
        // other arguments are.
        if (type == GameData.Item.ItemTypes.Unknown)
        {
            return 0;
        }
        if (type == GameData.Item.ItemTypes.Officer)
        {
            return 10000;
        }

        int basePrice;
        // Ships whose ref ID has one of these prefixes are priced by their airframe's median
        // price. Any other airframe ID falls through to the item table like a normal item.
        if (type == GameData.Item.ItemTypes.Airframe && (itemID.StartsWith("Tship_") || itemID.StartsWith("Captured_") || itemID.StartsWith("Quest_") || itemID.StartsWith("default")))
        {
            basePrice = MerchantExtension.CalculateShipSellPrice(MerchantExtension.GetShipFrameIDFromRefID(itemID, uuid));
        }
        else
        {
            GameData.Item.ItemData itemData = GameItemManager.Inst.GetItemData(itemID);
            // An ID with no item data prices at 0, so the whole result is 0.
            basePrice = ((itemData != null) ? itemData.MedianPrice : 0);
        }
        // The store bias is already a fraction, while the trait and price offsets are percentages.
        // For example, base 1000, bias 0.2, trait -10 and offset 0 give 1000 + 1000 * (0.2 - 0.1)
        // = 1100.
        return Mathf.RoundToInt(basePrice + (basePrice + basePrice * MerchantExtension.ItemQualityMod(quality) + basePrice * MerchantExtension.ItemConditionMod(condition)) * (MerchantExtension.GetSellToStoreBias(storeID, itemID, type, uuid) + traitSellOffset * 0.01f + priceOffset * 0.01f));
    }

    /// <summary>
    /// Returns a percentage offset for an item from officer trait bonuses, with each bonus
    /// subtracted. Only ship parts get a value: they get the general part bonus, plus the power
    /// plant or drive bonus when the part is of that type. For example, a general bonus of 5 and a
    /// drive bonus of 3 give an engine -8. Null item data or any other item type returns 0.
    /// </summary>
    public static float GetPlayerOfferOffsetPrice(GameData.Item.ItemData itemData)
    {
        float result = 0f;
        float globalTraitBonusSum = 0f;
        // All three bonus lists are summed before the item is checked, even when the item will not
        // use them.
        foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartSellingPrice, ModTypes.Percent))
        {
            globalTraitBonusSum -= bonus;
        }
        float powerPlantTraitBonusSum = 0f;
        foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartPowerPlantSellingPrice, ModTypes.Percent))
        {
            powerPlantTraitBonusSum -= bonus;
        }
        float driveTraitBonusSum = 0f;
        foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartDriveSellingPrice, ModTypes.Percent))
        {
            driveTraitBonusSum -= bonus;
        }
        if (itemData != null)
        {
            result = 0f;
            if (itemData.Type == GameData.Item.ItemTypes.ShipPart)
            {
                result += globalTraitBonusSum;

                // The part data is used without a null check, so every ship part ID must be known
                // to PartManager.
                BasePartData partData = PartManager.Inst.GetPartData(itemData.Id);
                if (partData.PartType == PartTypes.PowerPlant)
                {
                    result += powerPlantTraitBonusSum;
                }
                else if (partData.PartType == PartTypes.Engine)
                {
                    result += driveTraitBonusSum;
                }
            }
        }
        return result;
    }

    public static float GetSellOffsetPrice(string storeID, string itemID, GameData.Item.ItemTypes type, ItemQuality quality, ItemCondition condition, float priceOffset, float traitSellOffset, int uuid)
    {
        return 100f * (MerchantExtension.ItemQualityMod(quality) + MerchantExtension.ItemConditionMod(condition) + MerchantExtension.GetSellToStoreBias(storeID, itemID, type, uuid) + traitSellOffset * 0.01f + priceOffset * 0.01f);
    }

    /// <summary>
    /// Returns the store's price bias for selling this item as a fraction, so a table offset of 25
    /// becomes 0.25. Entries are tried in this order: the exact item ID, then matches for the
    /// item's type. The offset lists run parallel to their ID tables, so the index found in one
    /// table is used to read the other. Returns 0 when nothing matches.
    /// </summary>
    public static float GetSellToStoreBias(string storeID, string itemID, GameData.Item.ItemTypes type, int uuid)
    {
        List<string> purchaseIDTableByID = StoreManager.Inst.GetPurchaseIDTableByID(storeID);
        // The exact-ID check comes before the Unknown test, so an Unknown item that a store lists
        // by ID still gets that offset.
        if (purchaseIDTableByID.Contains(itemID))
        {
            return StoreManager.Inst.GetPurchaseIDOffsetByID(storeID)[purchaseIDTableByID.IndexOf(itemID)] * 0.01f;
        }

        List<string> purchaseTypeAndSubTypeTableByID = StoreManager.Inst.GetPurchaseTypeAndSubTypeTableByID(storeID);
        if (type == GameData.Item.ItemTypes.Unknown)
        {
            return 0f;
        }
        else if (type == GameData.Item.ItemTypes.Officer)
        {
            if (purchaseTypeAndSubTypeTableByID.Contains(GameData.Item.ItemTypes.Officer.ToString()))
            {
                return StoreManager.Inst.GetPurchaseTypeOffsetByID(storeID)[purchaseTypeAndSubTypeTableByID.IndexOf(GameData.Item.ItemTypes.Officer.ToString())] * 0.01f;
            }
        }
        else if (type == GameData.Item.ItemTypes.Airframe)
        {
            // An airframe's frame ID entry is checked before the general Airframe type entry, so a
            // bias set for one frame overrides the type-wide one. A ref ID that yields -1 skips
            // straight to the type entry.
            int shipFrameID = MerchantExtension.GetShipFrameIDFromRefID(itemID, uuid);
            if (shipFrameID != -1)
            {
                List<int> purchaseAirframeIDTableByID = StoreManager.Inst.GetPurchaseAirframeIDTableByID(storeID);
                if (purchaseAirframeIDTableByID.Contains(shipFrameID))
                {
                    return StoreManager.Inst.GetPurchaseAirframeIDOffsetByID(storeID)[purchaseAirframeIDTableByID.IndexOf(shipFrameID)] * 0.01f;
                }
            }
            if (purchaseTypeAndSubTypeTableByID.Contains(GameData.Item.ItemTypes.Airframe.ToString()))
            {
                return StoreManager.Inst.GetPurchaseTypeOffsetByID(storeID)[purchaseTypeAndSubTypeTableByID.IndexOf(GameData.Item.ItemTypes.Airframe.ToString())] * 0.01f;
            }
        }
        else
        {
            string itemType = GameItemManager.Inst.GetItemData(itemID).Type.ToString();
            string subType = GameItemManager.Inst.GetItemData(itemID).SubType;
            // A subtype entry is checked before the broader type entry, so it wins when a store
            // lists both.
            if (purchaseTypeAndSubTypeTableByID.Contains(subType))
            {
                return StoreManager.Inst.GetPurchaseTypeOffsetByID(storeID)[purchaseTypeAndSubTypeTableByID.IndexOf(subType)] * 0.01f;
            }
            if (purchaseTypeAndSubTypeTableByID.Contains(itemType))
            {
                return StoreManager.Inst.GetPurchaseTypeOffsetByID(storeID)[purchaseTypeAndSubTypeTableByID.IndexOf(itemType)] * 0.01f;
            }
        }
        return 0f;
    }

    /// <summary>
    /// Uses the same tables as GetSellToStoreBias to answer yes or no. An item counts as wanted
    /// when any ID, type, subtype or frame entry matches it. Unknown items are wanted only when
    /// their exact ID is listed.
    /// </summary>
    public static bool IsMerchantNeed(string storeID, string itemID, GameData.Item.ItemTypes type, int uuid)
    {
        if (StoreManager.Inst.GetPurchaseIDTableByID(storeID).Contains(itemID))
        {
            return true;
        }

        List<string> purchaseTypeAndSubTypeTableByID = StoreManager.Inst.GetPurchaseTypeAndSubTypeTableByID(storeID);
        if (type == GameData.Item.ItemTypes.Unknown)
        {
            return false;
        }
        else if (type == GameData.Item.ItemTypes.Officer)
        {
            return purchaseTypeAndSubTypeTableByID.Contains(GameData.Item.ItemTypes.Officer.ToString());
        }
        else if (type == GameData.Item.ItemTypes.Airframe)
        {
            // This checks the type entry before the frame ID, which is the reverse of the bias
            // lookup, but either match alone is enough to return true.
            if (purchaseTypeAndSubTypeTableByID.Contains(GameData.Item.ItemTypes.Airframe.ToString()))
            {
                return true;
            }
            int shipFrameID = MerchantExtension.GetShipFrameIDFromRefID(itemID, uuid);
    
            if (shipFrameID == -1)
            {
                return false;
            }
            return StoreManager.Inst.GetPurchaseAirframeIDTableByID(storeID).Contains(shipFrameID);
        }
        else
        {
            string itemType = GameItemManager.Inst.GetItemData(itemID).Type.ToString();
            string subType = GameItemManager.Inst.GetItemData(itemID).SubType;
            return purchaseTypeAndSubTypeTableByID.Contains(subType) || purchaseTypeAndSubTypeTableByID.Contains(itemType);
        }
    }

    public static int CalculateShipSellPrice(int shipFrameID)
    {
        return AirframesManager.Inst.GetMedianPriceByID(shipFrameID);
    }

    /// <summary>
    /// Returns 0 for every quality, so the quality terms in all the price formulas add nothing.
    /// </summary>
    public static float ItemQualityMod(ItemQuality quality)
    {
        return 0f;
    }

    /// <summary>
    /// Returns 0 for every condition, so condition has no effect on any price either.
    /// </summary>
    public static float ItemConditionMod(ItemCondition condition)
    {
        return 0f;
    }

    /// <summary>
    /// Turns a ship ref ID into an airframe ID. A "default" ship looks up uuid in the player's ship
    /// data, and the other prefixes are removed and the rest is read as a ship ID, so "Tship_12"
    /// reads ship 12's FrameId. An unrecognized prefix returns -1.
    /// </summary>
    public static int GetShipFrameIDFromRefID(string refID, int uuid)
    {
        if (refID.StartsWith("default"))
        {
            return PlayerManager.Inst.Airship.AllShipsData()[uuid].FrameId;
        }

        string shipIDText = "";
        if (refID.StartsWith("Tship_"))
        {
            shipIDText = refID.Substring("Tship_".Length);
        }
        else if (refID.StartsWith("Captured_"))
        {
            shipIDText = refID.Substring("Captured_".Length);
        }
        else if (refID.StartsWith("Quest_"))
        {
            shipIDText = refID.Substring("Quest_".Length);
        }
        if (string.IsNullOrEmpty(shipIDText))
        {
            return -1;
        }
        // int.Parse throws a FormatException if the text after the prefix is not a whole number.
        int id = int.Parse(shipIDText);
        return AirshipManager.Inst.GetShipDataByShipId(id).FrameId;
    }

    /// <summary>
    /// Returns the current offers of the merchant's active store, running any restocks that are due
    /// first. Tag-based discounts go into one trait offset that every offer shares. The restocks
    /// must happen before the offer amounts are read, because the save data is fetched again after
    /// them.
    /// </summary>
    public static List<MerchantOfferInShipyardData> CheckRestockAndGetSellItem(string merchantID, int portID, string portName, int facilityID, string shopIconName)
    {
        List<MerchantOfferInShipyardData> offers = new List<MerchantOfferInShipyardData>();
        float traitOffset = 0f;

        List<MerchantTag> tagsByID = MerchantManager.Inst.GetTagsByID(merchantID);
        // Each tag the merchant has adds its own bonuses, with each bonus subtracted, so a
        // merchant with several tags stacks all of their discounts.
        if (tagsByID.Contains(MerchantTag.Supply))
        {
            foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.SupplyStoreDiscount, ModTypes.Percent))
            {
                traitOffset -= bonus;
            }
        }

        if (tagsByID.Contains(MerchantTag.AKShip))
        {
            foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.AKShipStoreDiscount, ModTypes.Percent))
            {
                traitOffset -= bonus;
            }
        }

        if (tagsByID.Contains(MerchantTag.Material))
        {
            foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.MaterialStoreDiscount, ModTypes.Percent))
            {
                traitOffset -= bonus;
            }
        }

        if (tagsByID.Contains(MerchantTag.Part))
        {
            foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartStoreDiscount, ModTypes.Percent))
            {
                traitOffset -= bonus;
            }
        }

        if (tagsByID.Contains(MerchantTag.Tool))
        {
            foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.ToolStoreDiscount, ModTypes.Percent))
            {
                traitOffset -= bonus;
            }
        }

        if (tagsByID.Contains(MerchantTag.Smuggler))
        {
            foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.SmugglerShopOfferPrice, ModTypes.Percent))
            {
                traitOffset -= bonus;
            }
        }

        if (tagsByID.Contains(MerchantTag.Blackmarket))
        {
            foreach (float bonus in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.BlackmarketShopOfferPrice, ModTypes.Percent))
            {
                traitOffset -= bonus;
            }
        }

        List<string> storeIDByID = MerchantManager.Inst.GetStoreIDByID(merchantID);
        List<string> storeConditionByID = MerchantManager.Inst.GetStoreConditionByID(merchantID);
        int storeIndex = 0;
        int count;
        // Scans the store conditions from last to first and uses the first one that is empty or
        // that the player's inventory meets, so later stores win. When nothing matches, or there
        // is at most one condition, store 0 is used.
        if (storeConditionByID.Count > 1)
        {
            for (count = storeConditionByID.Count - 1; count >= 0; count--)
            {
                if (string.IsNullOrEmpty(storeConditionByID[count]))
                {
                    storeIndex = count;
                    break;
                }
                if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(storeConditionByID[count]))
                {
                    storeIndex = count;
                    break;
                }
            }
        }
        string storeID = storeIDByID[storeIndex];
        MerchantSaveData merchantSaveData = MerchantWorldManager.Inst.GetMerchantSaveData(merchantID);
        // A zero timestamp is treated as never stamped, and is set to midnight of the current era
        // date.
        if (merchantSaveData.LastRestockInventoryTimeStamp == 0L)
        {
            MerchantWorldManager.Inst.UpdateMerchantLastRestockInventoryTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
            MerchantWorldManager.Inst.SetDataChanged();
        }
        if (merchantSaveData.LastRestockBudgetTimeStamp == 0L)
        {
            MerchantWorldManager.Inst.UpdateMerchantLastRestockBudgetTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
            MerchantWorldManager.Inst.SetDataChanged();
        }
        DateTime lastRestockBudgetDateTime = new DateTime(merchantSaveData.LastRestockBudgetTimeStamp);
        DayOfWeek lastBudgetRestockDay = lastRestockBudgetDateTime.DayOfWeek;
        DayOfWeek todayDayOfWeek = ServerTime.Inst.GetEraDateTime().DayOfWeek;
        // Picks which scheduled weekday comes next after the last budget restock, and how many
        // days away it is.
        RestockInterval nextRestockInterval = MerchantExtension.GetNextRestockInterval(StoreManager.Inst.GetBudgetRestockIntervalByID(storeID), lastBudgetRestockDay);
        int diffRestockDay = MerchantExtension.GetDiffRestockDay(nextRestockInterval, lastBudgetRestockDay);
        // Daily budgets restock once a full day has passed since the stored midnight stamp.
        if (nextRestockInterval == RestockInterval.Daily && (ServerTime.Inst.GetEraDateTime() - lastRestockBudgetDateTime).TotalDays >= 1.0)
        {
            MerchantWorldManager.Inst.RestockMerchantBudget(merchantID);
            MerchantWorldManager.Inst.UpdateMerchantLastRestockBudgetTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
            MerchantWorldManager.Inst.SetDataChanged();
        }
        else if ((ServerTime.Inst.GetEraDateTime() - lastRestockBudgetDateTime).TotalDays >= (double)diffRestockDay || ((ServerTime.Inst.GetEraDateTime() - lastRestockBudgetDateTime).TotalDays >= 1.0 && (nextRestockInterval == RestockInterval.Sunday && todayDayOfWeek == DayOfWeek.Sunday || nextRestockInterval == RestockInterval.Monday && todayDayOfWeek == DayOfWeek.Monday || nextRestockInterval == RestockInterval.Tuesday && todayDayOfWeek == DayOfWeek.Tuesday || nextRestockInterval == RestockInterval.Wednesday && todayDayOfWeek == DayOfWeek.Wednesday || nextRestockInterval == RestockInterval.Thursday && todayDayOfWeek == DayOfWeek.Thursday || nextRestockInterval == RestockInterval.Friday && todayDayOfWeek == DayOfWeek.Friday || (nextRestockInterval == RestockInterval.Saturday && todayDayOfWeek == DayOfWeek.Saturday))))
        {
            MerchantWorldManager.Inst.RestockMerchantBudget(merchantID);
            MerchantWorldManager.Inst.UpdateMerchantLastRestockBudgetTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
            MerchantWorldManager.Inst.SetDataChanged();
        }

        DateTime lastRestockInventoryDateTime = new DateTime(merchantSaveData.LastRestockInventoryTimeStamp);
        DayOfWeek lastInventoryRestockDay = lastRestockInventoryDateTime.DayOfWeek;
        RestockInterval nextInventoryRestockInterval = MerchantExtension.GetNextRestockInterval(StoreManager.Inst.GetInventoryRestockIntervalByID(storeID), lastInventoryRestockDay);
        int diffInventoryRestockDay = MerchantExtension.GetDiffRestockDay(nextInventoryRestockInterval, lastInventoryRestockDay);
        if (nextInventoryRestockInterval == RestockInterval.Daily && (ServerTime.Inst.GetEraDateTime() - lastRestockInventoryDateTime).TotalDays >= 1.0)
        {
            MerchantWorldManager.Inst.RestockMerchantInventory(merchantID);
            MerchantWorldManager.Inst.UpdateMerchantLastRestockInventoryTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
            MerchantWorldManager.Inst.SetDataChanged();
        }
        else
        {
            // Same schedule test as the budget block, but against the inventory timestamp;
            // todayDayOfWeek is shared, so both blocks must see the same clock reading to
            // agree.
            if ((ServerTime.Inst.GetEraDateTime() - lastRestockInventoryDateTime).TotalDays >= (double)diffInventoryRestockDay || ((ServerTime.Inst.GetEraDateTime() - lastRestockInventoryDateTime).TotalDays >= 1.0 && (nextInventoryRestockInterval == RestockInterval.Sunday && todayDayOfWeek == DayOfWeek.Sunday || nextInventoryRestockInterval == RestockInterval.Monday && todayDayOfWeek == DayOfWeek.Monday || nextInventoryRestockInterval == RestockInterval.Tuesday && todayDayOfWeek == DayOfWeek.Tuesday || nextInventoryRestockInterval == RestockInterval.Wednesday && todayDayOfWeek == DayOfWeek.Wednesday || nextInventoryRestockInterval == RestockInterval.Thursday && todayDayOfWeek == DayOfWeek.Thursday || nextInventoryRestockInterval == RestockInterval.Friday && todayDayOfWeek == DayOfWeek.Friday || (nextInventoryRestockInterval == RestockInterval.Saturday && todayDayOfWeek == DayOfWeek.Saturday))))
            {
                MerchantWorldManager.Inst.RestockMerchantInventory(merchantID);
                MerchantWorldManager.Inst.UpdateMerchantLastRestockInventoryTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
                MerchantWorldManager.Inst.SetDataChanged();
            }
        }
        // Read again so the ID lists below include any restock made just above.
        merchantSaveData = MerchantWorldManager.Inst.GetMerchantSaveData(merchantID);
        List<string> storeOffer = StoreManager.Inst.GetOfferTableByID(storeID);
        List<int> amountOfferListByID = StoreManager.Inst.GetAmountOfferListByID(storeID);
        List<bool> offerRestockListByID = StoreManager.Inst.GetOfferRestockListByID(storeID);
        List<ItemCondition> offerConditionListByID = StoreManager.Inst.GetOfferConditionListByID(storeID);
        List<ItemQuality> offerQualityListByID = StoreManager.Inst.GetOfferQualityListByID(storeID);
        List<float> offerPriceOffsetListByID = StoreManager.Inst.GetOfferPriceOffsetListByID(storeID);
        // The offer, amount, restock flag, condition, quality and price offset lists are parallel,
        // so all of them are read with the same index i.
        for (int i = 0; i < storeOffer.Count; i++)
        {
            int availableAmount = amountOfferListByID[i];
            // For a limited offer, the stock is reduced by how many times its ref ID appears in
            // the save data's restockable or unrestockable list, chosen by the offer's restock
            // flag. For example, an amount of 3 with two matches leaves 1. An amount of -1 or less
            // means unlimited and is shown as 999.
            if (availableAmount > -1)
            {
                if (offerRestockListByID[i])
                {
                    availableAmount -= merchantSaveData.RestockableIDList.Count((string s) => storeOffer[i] == s);
                }
                else
                {
                    availableAmount -= merchantSaveData.UnrestockableIDList.Count((string s) => storeOffer[i] == s);
                }
            }
            else
            {
                availableAmount = 999;
            }
            // Offers at zero are still listed, and only those with negative stock are dropped.
            if (availableAmount >= 0)
            {
                MerchantOfferInShipyardData item = default;
                item.MerchantID = merchantID;
                item.PortID = portID;
                item.PortName = portName;
                item.FacilityID = facilityID;
                item.ShopIconName = shopIconName;
                item.RefID = storeOffer[i];
                GameData.Item.ItemData itemData = GameItemManager.Inst.GetItemData(storeOffer[i]);
                if (itemData != null)
                {
                    item.ItemType = itemData.Type;
                }
                else
                {
                    // A ref ID with no item data is still offered, with its type set to Unknown.
                    item.ItemType = GameData.Item.ItemTypes.Unknown;
                }
                item.AvailableAmount = availableAmount;
                item.isRestockable = offerRestockListByID[i];
                item.offerCondition = offerConditionListByID[i];
                item.offerQuality = offerQualityListByID[i];
                item.offerPriceOffset = offerPriceOffsetListByID[i];
                item.traitOffset = traitOffset;
                offers.Add(item);
            }
        }
        return offers;
    }

    /// <summary>
    /// A schedule containing Daily is treated as daily. Otherwise this picks the entry with the
    /// smallest forward gap of 1 to 6 days from the last restock day; the starting value of 8 is
    /// larger than any possible gap. Entries on the same weekday as the last restock give a gap of
    /// 0 and are skipped, so if every entry is skipped, index 0 is returned. The list must not be
    /// empty.
    /// </summary>
    public static RestockInterval GetNextRestockInterval(List<RestockInterval> restockIntervalList, DayOfWeek lastRestockDay)
    {
        if (restockIntervalList.Contains(RestockInterval.Daily))
        {
            return RestockInterval.Daily;
        }
        int nearestIndex = 0;
        int nearestDayDiff = 8;
        for (int i = 0; i < restockIntervalList.Count; i++)
        {
            int dayDiff = ((int)MerchantExtension.GetTargetDay(restockIntervalList[i]) - (int)lastRestockDay + 7) % 7;
            if (dayDiff > 0 && dayDiff < nearestDayDiff)
            {
                nearestIndex = i;
                nearestDayDiff = dayDiff;
            }
        }
        return restockIntervalList[nearestIndex];
    }

    /// <summary>
    /// Returns the forward number of days from the last restock day to the interval's weekday, with
    /// the same day counting as a full week. For example, Friday (5) from Wednesday (3) is (5 - 3 +
    /// 7) % 7 = 2, Monday from Wednesday is 5, and Wednesday from Wednesday is 7.
    /// </summary>
    public static int GetDiffRestockDay(RestockInterval restockInterval, DayOfWeek lastRestockDay)
    {
        int dayDiff = ((int)MerchantExtension.GetTargetDay(restockInterval) - (int)lastRestockDay + 7) % 7;
        if (dayDiff == 0)
        {
            return 7;
        }
        return dayDiff;
    }

    /// <summary>
    /// Maps each weekday interval to its DayOfWeek. Daily maps to tomorrow's weekday by the
    /// server's era time. Any other value falls back to Sunday.
    /// </summary>
    public static DayOfWeek GetTargetDay(RestockInterval restockInterval)
    {
        if (restockInterval == RestockInterval.Daily)
        {
            DateTime dateTime = ServerTime.Inst.GetEraDateTime().AddDays(1.0);
            return dateTime.DayOfWeek;
        }
        if (restockInterval == RestockInterval.Sunday)
        {
            return DayOfWeek.Sunday;
        }
        if (restockInterval == RestockInterval.Monday)
        {
            return DayOfWeek.Monday;
        }
        if (restockInterval == RestockInterval.Tuesday)
        {
            return DayOfWeek.Tuesday;
        }
        if (restockInterval == RestockInterval.Wednesday)
        {
            return DayOfWeek.Wednesday;
        }
        if (restockInterval == RestockInterval.Thursday)
        {
            return DayOfWeek.Thursday;
        }
        if (restockInterval == RestockInterval.Friday)
        {
            return DayOfWeek.Friday;
        }
        if (restockInterval == RestockInterval.Saturday)
        {
            return DayOfWeek.Saturday;
        }
        return DayOfWeek.Sunday;
    }
}
