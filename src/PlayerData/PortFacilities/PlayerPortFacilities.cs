/*
 * Keeps save records for each port's facilities and an in-memory warehouse capacity cache for each
 * location. Warehouse, hangar and numbered facility records are stored under the port name through
 * the inherited save methods. Each record accessor here runs CheckInitData first, so default
 * records exist before they are read. Setters read a record, change CurrentUpgrade and write the
 * whole record back. RecalculateWarehouseData combines inventory contents, the port's facility
 * config and the stored warehouse level into a WarehouseCalculationForFactory held in
 * preCalDataDic, which also tracks order ids checked against that snapshot.
 */
using System.Collections.Generic;
using Facilities;
using PlayerData.Inventory;

namespace PlayerData.PortFacilities
{
    public class PlayerPortFacilities : BasePlayerSaveObject
    {
        private readonly string WAREHOUSE_DB_ENTRY_NAME = "WarehouseSaveData";
        private readonly string WAREHOUSE_DB_VALUE_NAME = "WarehouseSaveData";
        
        private readonly string HANGAR_DB_ENTRY_NAME = "HangarSaveData";
        private readonly string HANGAR_DB_VALUE_NAME = "HangarSaveData";

        /// <summary>
        /// Writes defaults for one port where they are missing. If the table check fails, both
        /// records are written. Otherwise each entry is checked on its own, so a port that has only
        /// a warehouse record gains a hangar record and keeps its warehouse record as it was.
        /// </summary>
        public void CheckInitData(string portName)
        {
            if (!IsDatabaseContainTable(portName))
            {
                WarehouseSaveData warehouseSaveData = new WarehouseSaveData();
                SetWarehouseSaveData(portName, WAREHOUSE_DB_ENTRY_NAME, WAREHOUSE_DB_VALUE_NAME, warehouseSaveData);
                
                HangarSaveData hangarSaveData = new HangarSaveData();
                SetHangarSaveData(portName, HANGAR_DB_ENTRY_NAME, HANGAR_DB_VALUE_NAME, hangarSaveData);
            }
            else
            {
                if (!IsDatabaseContainEntry(portName, WAREHOUSE_DB_ENTRY_NAME))
                {
                    WarehouseSaveData warehouseSaveData = new WarehouseSaveData();
                    SetWarehouseSaveData(portName, WAREHOUSE_DB_ENTRY_NAME, WAREHOUSE_DB_VALUE_NAME, warehouseSaveData);
                }
               
                if (!IsDatabaseContainEntry(portName, HANGAR_DB_ENTRY_NAME))
                {
                    HangarSaveData hangarSaveData = new HangarSaveData();
                    SetHangarSaveData(portName, HANGAR_DB_ENTRY_NAME, HANGAR_DB_VALUE_NAME, hangarSaveData);
                }
            }
        }

        /// <summary>
        /// Public overload of the inherited three-argument getter; CheckInitData runs first, so the
        /// read never targets a missing entry.
        /// </summary>
        public WarehouseSaveData GetWarehouseSaveData(string portName)
        {
            CheckInitData(portName);
            return GetWarehouseSaveData(portName, WAREHOUSE_DB_ENTRY_NAME, WAREHOUSE_DB_VALUE_NAME);
        }
        
        public int GetWarehouseStorageUpgradeLevel(string portName)
        {
            CheckInitData(portName);
            return GetWarehouseSaveData(portName, WAREHOUSE_DB_ENTRY_NAME, WAREHOUSE_DB_VALUE_NAME).CurrentUpgrade;
        }

        /// <summary>
        /// Read-modify-write: the record is fetched, with defaults created if needed, its level is
        /// replaced, and the whole record is saved back under the same entry.
        /// </summary>
        public void SetWarehouseStorageUpgradeTime(string portName, int setLevel)
        {
            var data = GetWarehouseSaveData(portName);
            data.CurrentUpgrade = setLevel;
            SetWarehouseSaveData(portName,WAREHOUSE_DB_ENTRY_NAME, WAREHOUSE_DB_VALUE_NAME, data);
        }

        /// <summary>
        /// Raises the level by exactly one per call with no upper bound, so two calls add two.
        /// </summary>
        public void UpdateWarehouseStorageUpgradeTime(string portName)
        {
            var data = GetWarehouseSaveData(portName);
            data.CurrentUpgrade++;
            SetWarehouseSaveData(portName,WAREHOUSE_DB_ENTRY_NAME, WAREHOUSE_DB_VALUE_NAME, data);
        }
        
        public HangarSaveData GetHangarSaveData(string portName)
        {
            CheckInitData(portName);
            return GetHangarSaveData(portName, HANGAR_DB_ENTRY_NAME, HANGAR_DB_VALUE_NAME);
        }
        
        public int GetHangarUpgradeTime(string portName)
        {
            CheckInitData(portName);
            return GetHangarSaveData(portName, HANGAR_DB_ENTRY_NAME, HANGAR_DB_VALUE_NAME).CurrentUpgrade;
        }

        public void SetHangarUpgradeTime(string portName, int setLevel)
        {
            var data = GetHangarSaveData(portName);
            data.CurrentUpgrade = setLevel;
            SetHangarSaveData(portName,HANGAR_DB_ENTRY_NAME, HANGAR_DB_VALUE_NAME, data);
        }

        public void UpdateHangarUpgradeTime(string portName)
        {
            var data = GetHangarSaveData(portName);
            data.CurrentUpgrade++;
            SetHangarSaveData(portName,HANGAR_DB_ENTRY_NAME, HANGAR_DB_VALUE_NAME, data);
        }

        /// <summary>
        /// Facility records are keyed by the facility id's decimal text, used as both entry and
        /// value name; id 7 is stored under "7". CheckInitData also ensures the port's warehouse
        /// and hangar defaults, and a missing facility record is created empty before the read.
        /// </summary>
        public UpgradableFacilitySaveData GetUpgradableFacilitySaveDataByFacilityId(string portName, int facilityId)
        {
            CheckInitData(portName);
            if (!IsDatabaseContainEntry(portName, facilityId.ToString()))
            {
                UpgradableFacilitySaveData upgradableFacilitySaveData = new UpgradableFacilitySaveData();
                SetUpgradableFacilitySaveData(portName, facilityId.ToString(), facilityId.ToString(), upgradableFacilitySaveData);
            }
            return GetUpgradableFacilitySaveData(portName, facilityId.ToString(), facilityId.ToString());
        }
        
        public int GetUpgradableFacilityUpgradeTimeByFacilityId(string portName, int facilityId)
        {
            CheckInitData(portName);
            if (!IsDatabaseContainEntry(portName, facilityId.ToString()))
            {
                UpgradableFacilitySaveData upgradableFacilitySaveData = new UpgradableFacilitySaveData();
                SetUpgradableFacilitySaveData(portName, facilityId.ToString(), facilityId.ToString(), upgradableFacilitySaveData);
            }
            return GetUpgradableFacilitySaveData(portName, facilityId.ToString(), facilityId.ToString()).CurrentUpgrade;
        }

        public void SetUpgradableFacilityUpgradeTime(string portName, int facilityId, int setLevel)
        {
            var data = GetUpgradableFacilitySaveDataByFacilityId(portName, facilityId);
            data.CurrentUpgrade = setLevel;
            SetUpgradableFacilitySaveData(portName,facilityId.ToString(), facilityId.ToString(), data);
        }

        public void UpdateUpgradableFacilityUpgradeTime(string portName, int facilityId)
        {
            var data = GetUpgradableFacilitySaveDataByFacilityId(portName, facilityId);
            data.CurrentUpgrade++;
            SetUpgradableFacilitySaveData(portName,facilityId.ToString(), facilityId.ToString(), data);
        }
        
        /// <summary>
        /// Cache keyed by location id. Only RecalculateWarehouseData fills or replaces its entries,
        /// and it is not written through the save methods above.
        /// </summary>
        public Dictionary<int, WarehouseCalculationForFactory> preCalDataDic = new Dictionary<int, WarehouseCalculationForFactory>();
        
        /// <summary>
        /// Returns the cached snapshot unchanged. It changes only when RecalculateWarehouseData
        /// runs, so a caller that alters the warehouse must recalculate to see fresh values.
        /// </summary>
        public WarehouseCalculationForFactory GetPreCalculateWarehouseData(int locationId)
        {
            if (preCalDataDic.ContainsKey(locationId))
            {
                return preCalDataDic[locationId];
            }
            else
            {
                RecalculateWarehouseData(locationId);
                return preCalDataDic[locationId];
            }
        }
        
        /// <summary>
        /// Builds a fresh capacity snapshot for one warehouse location. The location id is mapped
        /// to a port name to read the facility config and the stored level. A level below the
        /// config's StartLevel is raised and saved, so this method also writes save data.
        /// </summary>
        public void RecalculateWarehouseData(int locationId)
        {
            var itemDataDict = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new ItemLocation(LOCATION_TYPES.Warehouse, locationId))
                .GetSortedItemsDataDict(out var slotItemIDToItemQtysDict, false);
            var portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(locationId);
            var portFacilities = Facilities.PortFacilities.GetPortFacilitie(portName);
            var storeageLevel = GetWarehouseStorageUpgradeLevel(portName);
            if (storeageLevel < portFacilities.warehouseData.StartLevel) 
            {
                SetWarehouseStorageUpgradeTime(portName, portFacilities.warehouseData.StartLevel);
                storeageLevel = portFacilities.warehouseData.StartLevel;
            }

            // Level 0 means no slots; otherwise the level indexes UpgradedValue starting from 1.
            // For example, level 2 with UpgradedValue {10, 20, 30} gives 20 slots.
            var slotCount = 0;
            if (storeageLevel > 0)
            {
                slotCount = portFacilities.warehouseData.UpgradedValue[storeageLevel-1];
            }
            WarehouseCalculationForFactory warehouseCalculationForFactory = new WarehouseCalculationForFactory();
            // Occupied slots are subtracted: 20 slots with 5 in use gives 15. The value goes
            // negative when more slots are filled than the level allows.
            warehouseCalculationForFactory.availabelSlot = slotCount - itemDataDict.Count;
            foreach (var slotID in slotItemIDToItemQtysDict.Keys)
            {
                var itemData =
                    GameItemManager.Inst.GetItemData(itemDataDict[slotID]);
                // Only partly filled stacks are recorded. Room from partial slots holding the
                // same item id is summed.
                if (slotItemIDToItemQtysDict[slotID].Count < itemData.StackSize)
                {
                    // Example: with stack size 50 and two slots of the same item holding 30 and
                    // 45, the recorded room is 20 + 5 = 25. For the first slot, TryGetValue leaves
                    // existingRoom at 0.
                    warehouseCalculationForFactory.availbleStackByItemID.TryGetValue(itemDataDict[slotID], out var existingRoom);
                    warehouseCalculationForFactory.availbleStackByItemID[itemDataDict[slotID]] = existingRoom + itemData.StackSize - slotItemIDToItemQtysDict[slotID].Count;
                }
            }
            // Replacing the entry swaps in a new object, which also discards the order ids in the
            // old cacheMatCheckedList.
            if (preCalDataDic.ContainsKey(locationId))
            {
                preCalDataDic[locationId] = warehouseCalculationForFactory;
            }
            else
            {
                preCalDataDic.Add(locationId, warehouseCalculationForFactory);
            }
        }
        
        /// <summary>
        /// Computes a snapshot first when none exists, so the id has a list to join. Duplicates are
        /// ignored: adding the same order twice keeps one entry.
        /// </summary>
        public void AddCacheMatCheckedOrder(int locationId, int orderUniqueID)
        {
            if (!preCalDataDic.ContainsKey(locationId))
            {
                RecalculateWarehouseData(locationId);
            }

            if (!preCalDataDic[locationId].cacheMatCheckedList.Contains(orderUniqueID))
            {
                preCalDataDic[locationId].cacheMatCheckedList.Add(orderUniqueID);
            }
        }
        
        /// <summary>
        /// Unlike the add path, this never computes a snapshot, so a location with no cached entry
        /// answers false.
        /// </summary>
        public bool IsCacheMatCheckedOrder(int locationId, int orderUniqueID)
        {
            if (!preCalDataDic.ContainsKey(locationId))
            {
                return false;
            }

            return preCalDataDic[locationId].cacheMatCheckedList.Contains(orderUniqueID);
        }

        /// <summary>
        /// Resets through the inherited Clear and then flags the data as changed, in that order.
        /// </summary>
        public override void CreateDefault()
        {
            Clear();

            SetDataChanged();
        }
    }

    /// <summary>
    /// Result of RecalculateWarehouseData: the free slot count, the spare room per item id in
    /// partly filled stacks, and the order ids already checked against this snapshot.
    /// </summary>
    public class WarehouseCalculationForFactory
    {
        public int availabelSlot = 0;
        public Dictionary<string, int> availbleStackByItemID = new Dictionary<string, int>();
        public List<int> cacheMatCheckedList = new List<int>();
    }
}
