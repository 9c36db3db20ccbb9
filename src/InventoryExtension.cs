/*
 * Sorts and groups inventory dictionaries that map an integer item key to an item id string, then
 * uses that grouping to count occupied cargo slots and to spread fleet cargo over the active ship
 * and up to two escort ships. GetSortedItemsDataDict does the core work: it ranks each item by
 * type, ship part type and rarity, packs stackable items into stack-sized groups, sorts them, and
 * returns one key-to-item-id dictionary and one key-to-member-keys dictionary. It also stores its
 * working and result collections in the static fields, and each call replaces them. Slot counting
 * and relocation run it on the merged cargo from GetAllFleetItemsData. The flagship's capacity
 * comes from its performance totals, and each escort's capacity is its frame cargo plus the cargo
 * of its Storage and Protection parts. Smaller helpers filter by merchant sub-filter, reset pooled
 * trading buttons, read Databox achievement entries and map achievement type strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Databox;
using GameData.Item;
using UnityEngine;

public static class InventoryExtension
{
    /// <summary>
    /// GetSortedItemsDataDict writes these fields on every call, so they hold the state of the most
    /// recent sort until the next call overwrites them.
    /// </summary>
    public static List<SortedData> dataToSort;
    public static List<int> keys;
    public static List<string> values;
    public static string itemId;
    public static ItemData itemData;
    /// <summary>
    /// The ranked, ordered copy of dataToSort. outDict and outStackListDict below are built from it
    /// and returned to the caller.
    /// </summary>
    public static List<SortedData> sortedData;
    public static Dictionary<int, string> outDict;
    public static Dictionary<int, List<int>> outStackListDict;

    /// <summary>
    /// One display entry. key and itemDataValue come from the first inventory entry of a group, and
    /// stackableList holds every key merged into that group, including key itself.
    /// </summary>
    public struct SortedData
    {
        public int key;
        public string itemDataValue;
        public ItemQuality quality;
        public int sortedValue;
        public string name;

        /// <summary>
        /// This is a reference type inside a struct, so a copied SortedData still adds to the same
        /// list. The stack-merging loop in GetSortedItemsDataDict relies on that.
        /// </summary>
        public List<int> stackableList;

        public SortedData(int key, string itemDataValue, ItemQuality quality, int sortedValue, string name)
        {
            this.key = key;
            this.itemDataValue = itemDataValue;
            this.quality = quality;
            this.sortedValue = sortedValue;
            this.name = name;

            this.stackableList = new List<int>();
        }

        /// <summary>
        /// Ignores a key that is already present, so re-adding the representative key never counts
        /// it twice.
        /// </summary>
        public void addStackableList(int itemKey)
        {
            if (!this.stackableList.Contains(itemKey))
                this.stackableList.Add(itemKey);
        }
    }

    public struct SortedOfficerData
    {
        public int key;
        public OfficersData officerDataValue;
        public int sortedValue;
        public string name;

        public SortedOfficerData(int key, OfficersData officerDataValue, int sortedValue, string name)
        {
            this.key = key;
            this.officerDataValue = officerDataValue;
            this.sortedValue = sortedValue;
            this.name = name;
        }
    }

    /// <summary>
    /// Returns a new dictionary whose entries are added in name order. Keys and Values of a
    /// Dictionary enumerate in matching order, which lets index i pair each key with its value.
    /// </summary>
    public static Dictionary<int, OfficersData> GetSortedOfficersDataDict(this Dictionary<int, OfficersData> officerDataDict)
    {
        var sortedOfficerData = new List<SortedOfficerData>();
        var keys = officerDataDict.Keys.ToList();
        var values = officerDataDict.Values.ToList();

        for (var i = 0; i < officerDataDict.Count; i++)
        {
            var officer = values[i];
            // sortedValue is always 0 here, so ThenBy on the name decides the whole order.
            var sortedVal = 0;
            var sortedOfficer = new SortedOfficerData(keys[i], values[i], sortedVal, officer.Name);
            sortedOfficerData.Add(sortedOfficer);
        }

        // Sorting
        var sortedData = sortedOfficerData.OrderBy(i => i.sortedValue).ThenBy(i => i.name).ToList();
        var outDict = new Dictionary<int, OfficersData>();

        // Finalize the dictionary from sorted data
        for (var i = 0; i < sortedData.Count; i++) outDict.Add(sortedData[i].key, sortedData[i].officerDataValue);

        return outDict;
    }

    /// <summary>
    /// Keeps only the entries whose item type passes IsItemMatchSubFilter. An empty input gives an
    /// empty dictionary.
    /// </summary>
    public static Dictionary<int, string> GetItemsDataDictFromFilter(this Dictionary<int, string> itemDataDict,
        MerchantPlayerOfferSubFilter filter)
    {
        var outDict = new Dictionary<int, string>();
        foreach (var keyVal in itemDataDict)
        {
            var itemId = keyVal.Value;
            // Looks up each item id through GameItemManager so the filter can test the item's
            // ItemTypes.
            var itemData = GameItemManager.Inst.GetItemData(itemId);
            if (IsItemMatchSubFilter(itemData.Type, filter)) outDict.Add(keyVal.Key, keyVal.Value);
        }

        return outDict;
    }

    /// <summary>
    /// Cargo_Resource accepts five types: Component, Material, Resource, Goods and Valuable.
    /// Cargo_ShipPart and Cargo_Consumable each accept one type.
    /// </summary>
    public static bool IsItemMatchSubFilter(ItemTypes itemTypes, MerchantPlayerOfferSubFilter filter)
    {
        switch (filter)
        {
            case MerchantPlayerOfferSubFilter.Cargo_All:
                return true;
            case MerchantPlayerOfferSubFilter.Cargo_Resource:
                if (itemTypes == ItemTypes.Component || itemTypes == ItemTypes.Material ||
                    itemTypes == ItemTypes.Resource || itemTypes == ItemTypes.Goods || itemTypes == ItemTypes.Valuable)
                    return true;
                return false;
            case MerchantPlayerOfferSubFilter.Cargo_ShipPart:
                if (itemTypes == ItemTypes.ShipPart)
                    return true;
                return false;
            case MerchantPlayerOfferSubFilter.Cargo_Consumable:
                if (itemTypes == ItemTypes.Consumable)
                    return true;
                return false;
        }

        // Any filter value without a case here matches nothing.
        return false;
    }

    /// <summary>
    /// Adds up the free slots left in the existing stacks of itemID. Only keys that are group
    /// representatives in itemStackList are counted; member keys fail TryGetValue and are skipped.
    /// Example with StackSize 10: stacks holding 3 and 10 keys give 7 + 0 = 7.
    /// </summary>
    public static int GetRemainingStackSpaceCompareFromStackList(Dictionary<int, string> itemsData,
        Dictionary<int, List<int>> itemStackList, string itemID, ItemQuality quality)
    {
        var itemData = GameItemManager.Inst.GetItemData(itemID);
        var stackSize = itemData.StackSize;
        var compareItem = new List<int>();
        foreach (var entry in itemsData)
        {
            var tempQuality = PlayerManager.Inst.Inventory.GetItemQualityByUUID(entry.Key.ToString());
            // Collects every key in itemsData that holds this item id, whatever its quality.
            if (entry.Value == itemID) compareItem.Add(entry.Key);
        }

        var remainingStackAmount = 0;
        for (var i = 0; i < compareItem.Count; i++)
        {
            if (itemStackList.TryGetValue(compareItem[i], out var stackedList))
            {
                // A full stack adds nothing. A partial stack adds StackSize minus its member
                // count.
                if (stackedList.Count < stackSize) remainingStackAmount += stackSize - stackedList.Count;
            }
        }

        return remainingStackAmount;
    }

    /// <summary>
    /// Returns each pooled button to a hidden, interactable, unhighlighted state with its default
    /// icon color. The second call also unsubscribes it from highlight events.
    /// </summary>
    public static void ResetAndHidItemButtons(this List<TradingItemButton> pool)
    {
        foreach (var itemButton in pool)
        {
            itemButton.ResetIconButtonColor();
            itemButton.Button.interactable = true;
            itemButton.gameObject.SetActive(false);
            itemButton.DisableHighlight();
            itemButton.UnSubFromHighlight();
        }
    }

    /// <summary>
    /// Returns null if either the value id or the requested Databox type is absent from the entry
    /// data.
    /// </summary>
    public static T GetValueFromEntryData<T>(Dictionary<string, Dictionary<Type, DataboxType>> data, string valueID)
        where T : DataboxType
    {
        if (data.TryGetValue(valueID, out var value) && value.TryGetValue(typeof(T), out var databoxType))
            return (T)databoxType;

        return null;
    }

    /// <summary>
    /// Reads only from the "Achievements" table and returns null when the entry does not exist
    /// there.
    /// </summary>
    public static Dictionary<string, Dictionary<Type, DataboxType>> GetDataBoxItemData(string itemID,
        DataboxObject databoxObject)
    {
        if (databoxObject.EntryExists("Achievements", itemID))
            return databoxObject.GetValuesFromEntry("Achievements", itemID);

        return null;
    }

    /// <summary>
    /// "fill_in" and any unrecognised string both map to AchievementType.TBD.
    /// </summary>
    public static AchievementType GetAchievementDataType(string type)
    {
        switch (type)
        {
            case "add_item":
                return AchievementType.Add_item;
            case "remove_item":
                return AchievementType.Remove_item;
            case "custom":
                return AchievementType.Custom;
            case "item_amount":
                return AchievementType.Item_Amount;
            case "action_count":
                return AchievementType.Action_Count;
            case "fill_in":
                return AchievementType.TBD;
            default:
                return AchievementType.TBD;
        }
    }

    // Get the sorted output dict. Need to assign the stack list dict as output as well
    public static Dictionary<int, string> GetSortedItemsDataDict(this Dictionary<int, string> itemDataDict,
        out Dictionary<int, List<int>> itemStackList, bool isDebug = false)
    {
        //sorter
        dataToSort = new List<SortedData>();
        // Keys and Values enumerate in matching order, so keys[i] and values[i] describe the same
        // inventory entry.
        keys = itemDataDict.Keys.ToList();
        values = itemDataDict.Values.ToList();

        for (var i = 0; i < itemDataDict.Count; i++)
        {
            itemId = values[i];
            itemData = GameItemManager.Inst.GetItemData(itemId);

            // Hidden items are left out unless isDebug is set, so the results and slot counts
            // leave them out as well.
            if (!isDebug && itemData.Visibility == ItemVisibility.Hidden) continue;

            // Three tiers make up the rank. The -1 start values remain for any type, part type or
            // rarity that has no case below.
            var sortedTypeTier1 = -1;
            var sortedTypeTier2 = -1;
            var sortedTypeTier3 = -1;

            // Tier 1 values repeat across types, for example Currency and Goods are both 3. Items
            // of such types share a tier and are ordered by the lower tiers and the name.
            switch (itemData.Type)
            {
                case ItemTypes.Currency:
                    sortedTypeTier1 = 3;
                    break;
                case ItemTypes.Literature:
                    sortedTypeTier1 = 2;
                    break;
                case ItemTypes.KeyItem:
                    sortedTypeTier1 = 1;
                    break;
                case ItemTypes.Permit:
                    sortedTypeTier1 = 4;
                    break;
                case ItemTypes.ShipPart:
                    sortedTypeTier1 = 1;
                    break;
                case ItemTypes.Consumable:
                    sortedTypeTier1 = 2;
                    break;
                case ItemTypes.Goods:
                    sortedTypeTier1 = 3;
                    break;
                case ItemTypes.Component:
                    sortedTypeTier1 = 4;
                    break;
                case ItemTypes.Material:
                    sortedTypeTier1 = 5;
                    break;
                case ItemTypes.Resource:
                    sortedTypeTier1 = 6;
                    break;
                case ItemTypes.Valuable:
                    sortedTypeTier1 = 7;
                    break;
            }

            // Only ship parts get a part-type tier. Every other item uses the fixed tier 2 value
            // of 1.
            if (itemData.Type == ItemTypes.ShipPart)
            {
                var partData = PartManager.Inst.GetPartData(itemId);
                switch (partData.PartType)
                {
                    case PartTypes.Weapon:
                        sortedTypeTier2 = 4;
                        break;
                    case PartTypes.PowerPlant:
                        sortedTypeTier2 = 3;
                        break;
                    case PartTypes.Storage:
                        sortedTypeTier2 = 7;
                        break;
                    case PartTypes.Command:
                        sortedTypeTier2 = 1;
                        break;
                    case PartTypes.Engine:
                        sortedTypeTier2 = 2;
                        break;
                    case PartTypes.Protection:
                        sortedTypeTier2 = 6;
                        break;
                    case PartTypes.Utility:
                        sortedTypeTier2 = 8;
                        break;
                    case PartTypes.RiderBay:
                        sortedTypeTier2 = 5;
                        break;
                }
            }
            else
            {
                sortedTypeTier2 = 1;
            }

            // Lower numbers sort first, so Legendary (1) comes before Common (5) within the same
            // type and part type.
            switch (itemData.Rarity)
            {
                case ItemRarities.Legendary:
                    sortedTypeTier3 = 1;
                    break;
                case ItemRarities.Rare:
                    sortedTypeTier3 = 2;
                    break;
                case ItemRarities.Outstanding:
                    sortedTypeTier3 = 3;
                    break;
                case ItemRarities.Uncommon:
                    sortedTypeTier3 = 4;
                    break;
                case ItemRarities.Common:
                    sortedTypeTier3 = 5;
                    break;
            }

            // The tiers are packed into one integer. Example: a Rare Weapon ship part gives
            // 1*10000 + 4*100 + 2 = 10402, and a Common Goods item gives 3*10000 + 1*100 + 5 =
            // 30105. An unlisted item type gives a negative rank, which sorts before every listed
            // type.
            var sortedTypeValue = sortedTypeTier1 * 10000 + sortedTypeTier2 * 100 + sortedTypeTier3;

            // A stackable item joins the first group with the same item id that still has room.
            // Example with StackSize 3: five keys of one id become groups [k1,k2,k3] and [k4,k5],
            // and the output keeps only k1 and k4 as entries.
            if (itemData.StackSize > 1)
            {
                // HANDLE STACKABLE
                var isMatched = false;
                for (var j = 0; j < dataToSort.Count; j++)
                {
                    // data is a copy of the struct, but its stackableList is the same list object,
                    // so the add below does change the stored entry.
                    var data = dataToSort[j];
                    // Match to item id and compare to stackablelist count
                    if (data.itemDataValue == values[i] && data.stackableList.Count < itemData.StackSize)
                    {
                        data.addStackableList(keys[i]);
                        isMatched = true;
                        break;
                    }
                }

                // If no partly filled group exists, this key starts a new group and becomes the
                // group's representative key.
                if (!isMatched)
                {
                    var sortedVal = new SortedData(keys[i], values[i], ItemQuality.I, sortedTypeValue,
                        itemData.ShortName);
                    sortedVal.addStackableList(keys[i]);
                    dataToSort.Add(sortedVal);
                }
            }
            else
            {
                // NON STACKABLE
                var sortedVal =
                    new SortedData(keys[i], values[i], ItemQuality.I, sortedTypeValue, itemData.ShortName);
                sortedVal.addStackableList(keys[i]); // Add itself since it's always not stackable
                dataToSort.Add(sortedVal);
            }
        }

        // Sorting
        sortedData = dataToSort.OrderBy(i => i.sortedValue).ThenBy(i => i.name).ThenBy(i => i.quality)
            .ToList();
        // Representative keys are unique source keys, so these Add calls cannot meet a duplicate.
        outDict = new Dictionary<int, string>();
        outStackListDict = new Dictionary<int, List<int>>();
        // Finalize the dictionary from sorted data
        for (var i = 0; i < sortedData.Count; i++)
        {
            outDict.Add(sortedData[i].key, sortedData[i].itemDataValue);
            outStackListDict.Add(sortedData[i].key, sortedData[i].stackableList);
        }

        // Every value in this out dictionary is the live stackableList of its sorted entry and
        // lists every key merged under that representative.
        itemStackList = outStackListDict;

        return outDict;
    }

    /// <summary>
    /// Counts the groups a dictionary would occupy after stacking, which is the number of cargo
    /// slots it uses. The five-key StackSize 3 example gives 2.
    /// </summary>
    public static int GetSortedItemsDataDictSize(this Dictionary<int, string> itemDataDict, bool isDebug = false)
    {
        GetSortedItemsDataDict(itemDataDict, out var outStackListDict, isDebug);
        return outStackListDict.Count;
    }

    /// <summary>
    /// Re-sorts all fleet cargo and assigns each sorted group to a ship in slot order: the active
    /// ship first, then the first escort, then the second. Example with capacities 5, 3 and 0:
    /// groups 0 to 4 go to the active ship, groups 5 to 7 go to the first escort, and groups from 8
    /// on are not moved.
    /// </summary>
    public static void RelocationFleetItem()
    {
        // The escort sizes stay 0 when that escort slot is -1, so the range for that escort is
        // empty.
        var fleetCargoSize = 0;
        var firstExtraCargoSize = 0;
        var secondExtraCargoSize = 0;

        // Flagship cargo size
        fleetCargoSize = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();

        // First Extra ship cargo size
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
        {
            var partDatas = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
            // Base frame cargo space
            firstExtraCargoSize = AirframesManager.Inst
                .GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex]
                    .FrameId);
            // An escort's capacity is its frame cargo plus the CargoSpace of its Storage and
            // Protection parts. Other part types add nothing.
            foreach (var partData in partDatas)
            {
                var partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);

                switch (partData.Type)
                {
                    case PartTypes.Storage:
                        firstExtraCargoSize += ((StoragePartData)partBaseData).CargoSpace;
                        break;
                    case PartTypes.Protection:
                        firstExtraCargoSize += ((ProtectionPartData)partBaseData).CargoSpace;
                        break;
                }
            }
        }


        // Second Extra ship cargo size
        if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
        {
            var partDatas = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
            // Base frame cargo space
            secondExtraCargoSize = AirframesManager.Inst
                .GetCargoByID(
                    PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex]
                        .FrameId);
            foreach (var partData in partDatas)
            {
                var partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);

                switch (partData.Type)
                {
                    case PartTypes.Storage:
                        secondExtraCargoSize += ((StoragePartData)partBaseData).CargoSpace;
                        break;
                    case PartTypes.Protection:
                        secondExtraCargoSize += ((ProtectionPartData)partBaseData).CargoSpace;
                        break;
                }
            }
        }

        // The stack-list dictionary is filled in the same sorted order as allShipItemDict.
        // ElementAt(i) below takes its i-th group.
        var allShipItemDict = GetSortedItemsDataDict(GetAllFleetItemsData(), out var itemStackListDict);
        var keys = allShipItemDict.Keys.ToList();

        for (var i = 0; i < keys.Count; i++)
            if (i < fleetCargoSize)
            {
                // Flagship
                var keyVal = itemStackListDict.ElementAt(i);
                // Moves every member key of the group, not just the representative, so a whole
                // stack always ends up on one ship.
                var uuid = keyVal.Key;
                foreach (var subUUID in itemStackListDict[uuid])
                {
                    PlayerManager.Inst.Inventory.MoveLocation(subUUID,
                        new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship,
                            PlayerManager.Inst.Profile.ActiveShip));
                }
            }
            else if (i >= fleetCargoSize && i < fleetCargoSize + firstExtraCargoSize)
            {
                // First Extra ship
                var keyVal = itemStackListDict.ElementAt(i);
                var uuid = keyVal.Key;
                foreach (var subUUID in itemStackListDict[uuid])
                {
                    PlayerManager.Inst.Inventory.MoveLocation(subUUID,
                        new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship,
                            PlayerManager.Inst.Profile.FirstEscortShipIndex));
                }
            }
            else if (i >= fleetCargoSize + firstExtraCargoSize &&
                     i < fleetCargoSize + firstExtraCargoSize + secondExtraCargoSize)
            {
                // Second Extra ship
                var keyVal = itemStackListDict.ElementAt(i);
                var uuid = keyVal.Key;
                foreach (var subUUID in itemStackListDict[uuid])
                {
                    PlayerManager.Inst.Inventory.MoveLocation(subUUID,
                        new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship,
                            PlayerManager.Inst.Profile.SecondEscortShipIndex));
                }
            }
    }

    /// <summary>
    /// Merges the cargo of the active ship and any present escorts into one dictionary. If the same
    /// key appears more than once, the later ship's value replaces the earlier one.
    /// </summary>
    public static Dictionary<int, string> GetAllFleetItemsData()
    {
        var itemDataDict = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip);
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
        {
            var firstEscortShipItems =
                PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex);
            // The escort entries are written into the dictionary returned for the active ship
            // rather than into a new dictionary.
            foreach (var entry in firstEscortShipItems) itemDataDict[entry.Key] = entry.Value;
        }

        if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
        {
            var secondEscortShipItems =
                PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex);
            foreach (var entry in secondEscortShipItems) itemDataDict[entry.Key] = entry.Value;
        }

        return itemDataDict;
    }

    /// <summary>
    /// Returns the number of slots in use and, through totalCargoSize, the capacity in slots. A
    /// ship in the fleet reports figures for the whole fleet, and any other ship reports only its
    /// own.
    /// </summary>
    public static int GetCargoItemsCount(this int shipIndex, out int totalCargoSize)
    {
        // Fleet capacity is the flagship performance total plus each present escort's frame cargo
        // and Storage and Protection part cargo. Example: 20 + (8 + 4) + 0 gives 32 when there is
        // no second escort.
        if (IsShipInFleet(shipIndex))
        {
            // Flagship cargo size
            totalCargoSize = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();

            // First Extra ship cargo size
            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                var partDatas = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                // Base frame cargo space
                var firstExtraCargoSize = AirframesManager.Inst
                    .GetCargoByID(PlayerManager.Inst.Airship
                        .AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                foreach (var partData in partDatas)
                {
                    var partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);

                    switch (partData.Type)
                    {
                        case PartTypes.Storage:
                            totalCargoSize += ((StoragePartData)partBaseData).CargoSpace;
                            break;
                        case PartTypes.Protection:
                            totalCargoSize += ((ProtectionPartData)partBaseData).CargoSpace;
                            break;
                    }
                }

                // The frame cargo is added after the parts, which gives the same total as the
                // per-ship sums in RelocationFleetItem.
                totalCargoSize += firstExtraCargoSize;
            }


            // Second Extra ship cargo size
            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                var partDatas =
                    PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                // Base frame cargo space
                var secondExtraCargoSize = AirframesManager.Inst
                    .GetCargoByID(PlayerManager.Inst.Airship
                        .AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                foreach (var partData in partDatas)
                {
                    var partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);

                    switch (partData.Type)
                    {
                        case PartTypes.Storage:
                            totalCargoSize += ((StoragePartData)partBaseData).CargoSpace;
                            break;
                        case PartTypes.Protection:
                            totalCargoSize += ((ProtectionPartData)partBaseData).CargoSpace;
                            break;
                    }
                }

                totalCargoSize += secondExtraCargoSize;
            }

            // Counts slots over the merged fleet cargo, so stacks split across ships are merged
            // again before counting.
            return GetSortedItemsDataDictSize(GetAllFleetItemsData());
        }

        // A ship outside the fleet is measured alone, from its frame cargo plus its Storage and
        // Protection parts.
        var allShipPartDatas = PlayerManager.Inst.Airship.GetShipPart(shipIndex);
        // Base frame cargo space
        totalCargoSize = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[shipIndex].FrameId);
        foreach (var partData in allShipPartDatas)
        {
            var partBaseData = PartManager.Inst.GetPartData(partData.Type, partData.PartID);

            switch (partData.Type)
            {
                case PartTypes.Storage:
                    totalCargoSize += ((StoragePartData)partBaseData).CargoSpace;
                    break;
                case PartTypes.Protection:
                    totalCargoSize += ((ProtectionPartData)partBaseData).CargoSpace;
                    break;
            }
        }

        // Hidden items are excluded from this count because isDebug keeps its default of false.
        return GetSortedItemsDataDictSize(PlayerManager.Inst.Inventory.GetShipCargoItems(shipIndex));
    }

    /// <summary>
    /// An empty escort slot holds -1, so a shipIndex of -1 returns true whenever either escort slot
    /// is empty.
    /// </summary>
    public static bool IsShipInFleet(this int shipIndex)
    {
        return shipIndex == PlayerManager.Inst.Profile.ActiveShip ||
               shipIndex == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
               shipIndex == PlayerManager.Inst.Profile.SecondEscortShipIndex;
    }
}
