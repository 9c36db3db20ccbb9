/*
 * Keeps the player's owned items and currencies in the save tables inherited from
 * BasePlayerSaveObject, with each item's UUID mapped to an ownership record that holds its
 * location. Add, RemoveItemByUUID and MoveLocation change those records and notify quests,
 * markers, achievements and story lines. They also mark cached per-location lists dirty and queue
 * touched warehouse ports, which SetDataChanged then recalculates. Lookups build per-location
 * lists lazily through GetItemInLocation, and many of them exclude UUIDs installed as ship parts.
 * Condition checks and removals gather items from the treasury, the active and escort ships, and
 * the current port's warehouse when the PORT scene is active.
 */
namespace PlayerData.Inventory
{
    using System;
    using System.Collections.Generic;
    using Fusion;
    using GameData.Item;
    using GameData.ShipParts;
    using UnityEngine;

    /// <summary>
    /// Player Inventory
    /// </summary>
    public class PlayerInventory: BasePlayerSaveObject
    {
        /// <summary>
        /// Table and entry names under the save object. Received-item counters and currencies are
        /// stored through GetInt and Setint under these names, while ownership records live in the
        /// Items table.
        /// </summary>
        private readonly string ITEM_DB_ENTRY_NAME = "ItemSaveData";
        private readonly string ITEM_TABLE_CACHE_NAME = "Caches";
        private readonly string ITEM_TABLE_RECIEVED_NAME = "Recieved";
        private readonly string ITEM_TABLE_CURRENCIES_NAME = "Currencies";

        private readonly string ITEM_DB_TABLE_NAME = "Items";
        private readonly string ITEM_DB_VALUE_NAME = "ItemOwner";

        /// <summary>
        /// Percent chances, compared against UnityEngine.Random.Range(0, 100). A value of 3 means
        /// the roll 0..99 must be below 3, so there is a 3% chance.
        /// </summary>
        public int partBreakProb = 3;
        public int cargoItemBreakProb = 5;

        /// <summary>
        /// Cached item lists keyed by ItemLocation.LocationString(). GetItemInLocation always
        /// writes a key here and in itemLocationDirtyDict together, so a cached key always has a
        /// dirty flag.
        /// </summary>
        private readonly Dictionary<string, List<ItemSaveData>> cacheItemLocationDict = new();
        /// <summary>
        /// Dirty flags are only raised for keys already present. A location that has never been
        /// queried has no cache yet, and it is built fresh on its first query anyway.
        /// </summary>
        private readonly Dictionary<string, bool> itemLocationDirtyDict = new();

        /// <summary>
        /// Scratch list reused by the condition, ownership and removal helpers, each of which
        /// clears it before filling it.
        /// </summary>
        private readonly List<ItemSaveData> tmpCargoitems = new();

        /// <summary>
        /// Two-character operators come before "&gt;" and "&lt;". Split takes the first listed
        /// separator that matches at a position, so "&gt;=" in "item&gt;=2" is consumed whole
        /// instead of leaving a stray "=".
        /// </summary>
        readonly string[] OperationStrings = new string[] {
            "==",
            "!=",
            "<=",
            ">=",
            ">",
            "<"};

        /// <summary>
        /// Warehouse port IDs touched since the last SetDataChanged, kept without duplicates by the
        /// CheckTagetLocation helpers.
        /// </summary>
        private List<int> recalculateWarehouseLocationIDs = new();

        /// <summary>
        /// Load
        /// </summary>
        /// <param name="path"></param>
        public override void Load(string path)
        {
            // The cached lists describe the previous data, so they are dropped after the base load
            // replaces the tables.
            base.Load(path);

            // Clear Cached
            this.cacheItemLocationDict.Clear();
            this.itemLocationDirtyDict.Clear();

            // WorldManager
            QuestLogManager.Inst.InitializeOnGameLoadInventory(this.GetEntryList(this.ITEM_DB_TABLE_NAME) as List<string>);
            StoryLineManager.Inst.CheckUpdateStoryLineItemOnInventoryLoaded(this.GetEntryList(this.ITEM_DB_TABLE_NAME) as List<string>);

            // Runs last so that the loaded ownership table is in place before achievements and
            // markers are rechecked.
            PatchUpMissingItemOnLoaded();
        }

        public override void LoadRuntime(string path, string refNameReal)
        {
            // Runtime loads also replace the tables, so the per-location caches are discarded here
            // too.
            base.LoadRuntime(path, refNameReal);

            // Clear Cached
            this.cacheItemLocationDict.Clear();
            this.itemLocationDirtyDict.Clear();
        }

        private void PatchUpMissingItemOnLoaded()
        {
            // Each entry is an owned item UUID. Items whose save data or item definition is not
            // found are skipped without changes.
            var itemEntries = this.GetEntryList(this.ITEM_DB_TABLE_NAME);
            bool foundMissing = false;

            foreach (string item in itemEntries)
            {
                var itemSave = ItemWorldManager.Inst.GetItemSaveByUUID(item);
                if (itemSave != null)
                {
                    var itemData = GameItemManager.Inst.GetItemData(itemSave.Id);
                    if (itemData != null)
                    {
                        // The results are ORed together, so one item that reports true is enough
                        // to trigger the achievement save at the end.
                        foundMissing |= PatchUpItemAchievements(itemSave);

                        if (itemData.GuideLocationID != -1)
                        {
                            // Guide items get their world-map marker queued through Quests,
                            // because at load time the marker is not drawn directly.
                            PlayerManager.Inst.Quests.RegisterToProcessItemMarker(itemSave);
                        }
                    }
                }
            }

            if (foundMissing)
            {
                // Saves achievements only when at least one recheck returned true.
                PlayerManager.Inst.achievements.AutoSave(true);
            }
        }

        private bool PatchUpItemAchievements(ItemSaveData itemSave)
        {
            // Check for added item
            bool add = PlayerManager.Inst.achievements.CheckPlayerAchievementByType(itemSave.Id, AchievementType.Add_item, true);
            // Check for removed item
            bool remove = PlayerManager.Inst.achievements.CheckPlayerAchievementByType(itemSave.Id, AchievementType.Remove_item, true);
            // Check for hold item
            bool holdItem = PlayerManager.Inst.achievements.CheckPlayerAchievementItemAmount(itemSave.Id, 0, true);

            return add | remove | holdItem;
        }

        /// <summary>
        /// Add Item
        /// </summary>
        /// <param name="item"> Item Data</param>
        public int Add(ItemData item, LOCATION_TYPES location, int locationId = 0, Action<ItemSaveData> callback = null, ItemCondition condition = ItemCondition.Regula, ItemQuality quality = ItemQuality.I)
        {
            // Forwards to the string-ID overload using the definition's Id.
            return this.Add(item.Id, location, locationId, callback, condition, quality);
        }

        public int Add(string id, LOCATION_TYPES location, int locationId = 0, Action<ItemSaveData> callback = null, ItemCondition condition = ItemCondition.Regula, ItemQuality quality = ItemQuality.I)
        {
            // Achievement and officer hooks run before the item instance exists; they receive only
            // the item ID.
            PlayerManager.Inst.achievements.CheckPlayerAchievementByType(id, AchievementType.Add_item);
            PlayerManager.Inst.Officers.RegisterToUnlockOfficerChapter(id);

            // ItemWorldManager creates the item instance and its UUID. This class then records
            // which location owns it.
            ItemSaveData itemSave = ItemWorldManager.Inst.Add(id, condition, quality);
            ObjectOwnershipData ownershipData = new () { UUID = itemSave.UUID.ToString(), Location = new ItemLocation(location, locationId) };
            // Marks the target location's cached list stale before the ownership is written, so
            // the next GetItemInLocation rebuilds it with the new item.
            if (this.itemLocationDirtyDict.ContainsKey(ownershipData.Location.LocationString()))
            {
                this.itemLocationDirtyDict[ownershipData.Location.LocationString()] = true;
            }

            this.SetObjectOwnershipData(this.ITEM_DB_TABLE_NAME, ownershipData.UUID, this.ITEM_DB_VALUE_NAME, ownershipData);
            // Raises the per-ID received counter used by IsItemRecieved.
            this.AddRecievedItem(id);

            // The callback sees the item after ownership is recorded but before the marker,
            // objective, quest-log and achievement hooks below.
            callback?.Invoke(itemSave);

            var itemData = GameItemManager.Inst.GetItemData(itemSave.Id);
            if (itemData.GuideLocationID != -1)
            {
                // Draws the marker at once when the persistence panel exists; otherwise it is
                // queued with Quests for later processing.
                if (PersistencePanel.Inst != default)
                {
                    PersistencePanel.Inst.worldmap.ProcessItemMarker(itemSave);
                }
                else
                {
                    PlayerManager.Inst.Quests.RegisterToProcessItemMarker(itemSave);
                }
            }

            if (itemData.SubType.Contains("MSQGuide"))
            {
                ObjectivePanel.Inst.SetupObjective(itemData);
            }

            if (itemData.IsQuestLogItem)
            {
                QuestLogManager.Inst.AddNewQuestLogItem(itemData, itemSave.UUID);
            }

            // Items that unlock ports add those port IDs to the profile's visited warehouse list.
            if (itemData.UnlockingPortIDs.Count > 0)
            {
                PlayerManager.Inst.Profile.AddVisitedWarehousePortIDToList(itemData.UnlockingPortIDs);
            }
            
            PlayerManager.Inst.achievements.CheckPlayerAchievementItemAmount(id, 1);

            StoryLineManager.Inst.CheckUpdateStoryLineItem(itemData.Id);

            // Queues a warehouse recalculation when the item was added to a warehouse. The
            // recalculation itself happens in SetDataChanged.
            this.CheckTagetLocationForRecalculateWarehouseData(location, locationId);

            // Returns the new instance's UUID, which is the key for RemoveItemByUUID and
            // MoveLocation.
            return itemSave.UUID;
        }
        /// <summary>
        /// Remove item by uuid
        /// </summary>
        /// <param name="uuid"></param>
        public void RemoveItemByUUID(int uuid)
        {
            string uuidKey = uuid.ToString();
            // Unknown UUIDs are ignored. Nothing is removed or notified for them.
            ItemSaveData itemSave = ItemWorldManager.Inst.GetItemSaveByUUID(uuidKey);
            if (itemSave == default)
            {
                return;
            }

            ItemData itemData = GameItemManager.Inst.GetItemData(itemSave.Id);
            QuestLogManager.Inst.RemoveQuestLogItem(itemData);

            // The ownership record is read before its entry is removed, because its location is
            // needed to mark the cache dirty and to queue a warehouse recalculation.
            ObjectOwnershipData ownershipData = this.GetObjectOwnershipData(this.ITEM_DB_TABLE_NAME, uuidKey, this.ITEM_DB_VALUE_NAME);
            if (this.itemLocationDirtyDict.ContainsKey(ownershipData.Location.LocationString()))
            {
                this.itemLocationDirtyDict[ownershipData.Location.LocationString()] = true;
            }

            // Mirrors Add: the marker is removed directly when the panel exists and queued
            // otherwise.
            if (itemData.GuideLocationID > -1)
            {
                if (PersistencePanel.Inst != null)
                {
                    PersistencePanel.Inst.worldmap.RemoveItemMarker(itemSave);
                }
                else
                {
                    PlayerManager.Inst.Quests.RegisterToRemoveItemMarker(itemSave);
                }
                
            }

            if (itemData.SubType.Contains("MSQGuide"))
            {
                if (ObjectivePanel.Inst != null)
                    ObjectivePanel.Inst.CheckRemoveCurrentObjectiveData(itemData.Id);
            }

            // Queued before the item is removed. The recalculation waits for SetDataChanged, which
            // runs after the table no longer has the item.
            this.CheckTagetLocationForRecalculateWarehouseData(ownershipData.Location);
            // Removes the instance from the item world and then removes its ownership entry from
            // the Items table.
            ItemWorldManager.Inst.Remove(uuid.ToString());
            this.RemoveEntry(this.ITEM_DB_TABLE_NAME, uuid.ToString());

            
        }

        public string RemoveKeyItemByID(string itemId)
        {
            // Finds an item instance with this ID through ItemWorldManager. At most that one
            // instance is removed per call.
            var itemSave = ItemWorldManager.Inst.GetItemSaveByItemId(itemId);
            if (itemSave != null)
            {
                var uuid = itemSave.UUID;
                // This path runs the Remove_item achievement check before removal;
                // RemoveItemByUUID does not run it on its own.
                PlayerManager.Inst.achievements.CheckPlayerAchievementByType(itemId, AchievementType.Remove_item);
                this.RemoveItemByUUID(uuid);

                return uuid.ToString();
            }

            // An empty string tells the caller that no item with this ID was found.
            return string.Empty;
        }

        public ItemSaveData FindItemInLocation(ItemLocation location, string itemId)
        {
            // Scans the location's cached list and returns the first instance whose ID matches,
            // fetched again from ItemWorldManager by UUID. It returns null when nothing matches.
            foreach (ItemSaveData item in this.GetItemInLocation(location))
            {
                if (item.Id == itemId)
                {
                    return ItemWorldManager.Inst.GetItemSaveByUUID(item.UUID.ToString());
                }
            }

            return null;
        }


        public ItemSaveData GetItemSaveDataByUUID(string uuid)
        {
            return ItemWorldManager.Inst.GetItemSaveByUUID(uuid);
        }

        public ItemQuality GetItemQualityByUUID(string uuid)
        {
            ItemSaveData itemData = ItemWorldManager.Inst.GetItemSaveByUUID(uuid);
            return itemData == default ? ItemQuality.I : itemData.CurrentQuality;
        }

        /// <summary>
        /// Change ItemLocation From and To
        /// </summary>
        /// <param name="uuid"> Item UUID </param>
        /// <param name="toLocation"> To location </param>
        public void MoveLocation(int uuid, ItemLocation toLocation)
        {
            string uuidKey = uuid.ToString();
            ObjectOwnershipData ownershipData = this.GetObjectOwnershipData(this.ITEM_DB_TABLE_NAME, uuidKey, this.ITEM_DB_VALUE_NAME);
            // Moving to the current location changes nothing, so it returns before any dirty flag
            // or recalculation is set.
            if (ownershipData.Location == toLocation)
            {
                return;
            }

            // Both the old and the new location lists must be rebuilt: the old one before Location
            // is reassigned, and the new one after.
            if (this.itemLocationDirtyDict.ContainsKey(ownershipData.Location.LocationString()))
            {
                this.itemLocationDirtyDict[ownershipData.Location.LocationString()] = true;
            }

            // Leaving a warehouse and entering a warehouse both change warehouse data, so both
            // ports are queued.
            this.CheckTagetLocationForRecalculateWarehouseData(ownershipData.Location);
            this.CheckTagetLocationForRecalculateWarehouseData(toLocation);

            ownershipData.Location = toLocation;
            if (this.itemLocationDirtyDict.ContainsKey(ownershipData.Location.LocationString()))
            {
                this.itemLocationDirtyDict[ownershipData.Location.LocationString()] = true;
            }

            this.SetObjectOwnershipData(this.ITEM_DB_TABLE_NAME, uuidKey, this.ITEM_DB_VALUE_NAME, ownershipData);
        }

        /// <summary>
        /// Get ItemInLocation
        /// </summary>
        /// <param name="location"> ItemLocation </param>
        /// <returns> List of ItemSaveData </returns>
        public List<ItemSaveData> GetItemInLocation(ItemLocation location)
        {
            // Rebuilds when the location has never been cached or has been marked dirty. The ||
            // short-circuits, so the dirty lookup only runs for keys that already exist.
            if (!this.cacheItemLocationDict.ContainsKey(location.LocationString()) || this.itemLocationDirtyDict[location.LocationString()])
            {
                List<ItemSaveData> results = new ();
                // Full scan of every owned UUID. The match uses LocationType and LocationId
                // directly rather than the string key.
                foreach (string uuid in this.GetEntryList(this.ITEM_DB_TABLE_NAME))
                {
                    ObjectOwnershipData ownershipData = this.GetObjectOwnershipData(this.ITEM_DB_TABLE_NAME, uuid, this.ITEM_DB_VALUE_NAME);
                    if (ownershipData.Location.LocationType == location.LocationType && ownershipData.Location.LocationId == location.LocationId)
                    {
                        ItemSaveData item = ItemWorldManager.Inst.GetItemSaveByUUID(uuid);
                        results.Add(item);
                    }
                }

                // The cached list object itself is returned to callers. A rebuild replaces it with
                // a new list rather than changing the old one.
                this.cacheItemLocationDict[location.LocationString()] = results;
                this.itemLocationDirtyDict[location.LocationString()] = false;
            }

            return this.cacheItemLocationDict[location.LocationString()];
        }

        /// <summary>
        /// Get every itempSaveData belongs to Treasury
        /// </summary>
        /// <returns></returns>
        public List<ItemSaveData> GetAllTreasuryItems()
        {
            // The treasury is always location ID 0.
            return this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Treasury, 0));
        }

        public Dictionary<int, string> GetItemInLocationAsDict(ItemLocation location)
        {
            Dictionary<int, string> result = new ();
            // Builds a UUID to item ID map. The code below then drops UUIDs that are installed as
            // parts on any available ship.
            foreach (ItemSaveData item in this.GetItemInLocation(location))
            {
                result.Add(item.UUID, item.Id);
            }

            // check through is there any ship missing and still hold had some items
            List<ShipData> ships = PlayerManager.Inst.Airship.AllAvailableShips();
            List<int> shipIndexes = new ();
            for (int i = 0; i < ships.Count; i++)
            {
                shipIndexes.Add(PlayerManager.Inst.Airship.AllShipsData().IndexOf(ships[i]));
            }
            foreach (int shipIndex in shipIndexes)
            {
                List<PartSaveData> part = PlayerManager.Inst.Airship.GetShipPart(shipIndex);
                if (part != null)
                {
                    foreach (PartSaveData partData in part)
                    {
                        int itemUUID = partData.UUID;
                        if (result.ContainsKey(itemUUID))
                        {
                            result.Remove(itemUUID);
                        }
                    }
                }
            }

            return result;
        }

        public Dictionary<int, string> GetShipCargoItems(int shipId)
        {
            Dictionary<int, string> result = new ();
            // The same part-exclusion pass as GetItemInLocationAsDict, applied to one ship's cargo
            // location.
            foreach (ItemSaveData item in this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, shipId)))
            {
                result.Add(item.UUID, item.Id);
            }

            // check through is there any ship missing and still hold had some items
            List<ShipData> ships = PlayerManager.Inst.Airship.AllAvailableShips();
            List<int> shipIndexes = new ();
            for (int i = 0; i < ships.Count; i++)
            {
                shipIndexes.Add(PlayerManager.Inst.Airship.AllShipsData().IndexOf(ships[i]));
            }
            foreach (int shipIndex in shipIndexes)
            {
                List<PartSaveData> part = PlayerManager.Inst.Airship.GetShipPart(shipIndex);
                if (part != null)
                {
                    foreach (PartSaveData partData in part)
                    {
                        int itemUUID = partData.UUID;
                        if (result.ContainsKey(itemUUID))
                        {
                            result.Remove(itemUUID);
                        }
                    }
                }
            }

            return result;
        }

        public Dictionary<int, string> GetWarehouseItems(int PortID)
        {
            Dictionary<int, string> result = new ();
            // The same part-exclusion pass, applied to the warehouse at PortID.
            foreach (var item in this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Warehouse, PortID)))
            {
                result.Add(item.UUID, item.Id);
            }

            // check through is there any ship missing and still hold had some items
            List<ShipData> ships = PlayerManager.Inst.Airship.AllAvailableShips();
            List<int> shipIndexes = new ();
            for (int i = 0; i < ships.Count; i++)
            {
                shipIndexes.Add(PlayerManager.Inst.Airship.AllShipsData().IndexOf(ships[i]));
            }
            foreach (int shipIndex in shipIndexes)
            {
                List<PartSaveData> part = PlayerManager.Inst.Airship.GetShipPart(shipIndex);
                if (part != null)
                {
                    foreach (PartSaveData partData in part)
                    {
                        int itemUUID = partData.UUID;
                        if (result.ContainsKey(itemUUID))
                        {
                            result.Remove(itemUUID);
                        }
                    }
                }
            }

            return result;
        }

        public Dictionary<int, string> GetFleetCargoAndWarehouseItems()
        {
            Dictionary<int, string> result = new ();

            // Merges the active ship's cargo, each escort's cargo and, in the PORT scene, the
            // current port's warehouse. Dictionary.Add throws if a UUID appears twice.
            foreach (var item in this.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip))
            {
                result.Add(item.Key, item.Value);
            }
            // An escort index of -1 means that escort slot is empty.
            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                foreach (var item in this.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex))
                {
                    result.Add(item.Key, item.Value);
                }
            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                foreach (var item in this.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex))
                {
                    result.Add(item.Key, item.Value);
                }

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PORT")
            {
                // Relies on the airship's location point being a PortLocationPoint while the PORT
                // scene is active.
                int port_ID = (PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint).PortID;
                foreach (var item in this.GetWarehouseItems(port_ID))
                {
                    result.Add(item.Key, item.Value);
                }
            }

            return result;
        }

        public int GetRandomBreakableItemInCargoUUID()
        {
            List<int> all_UUID = new();
            // Only items of type ShipPart in the active ship's cargo are candidates.
            foreach (var item in this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip)))
            {
                if (GameItemManager.Inst.GetTypeByID(item.Id) == ItemTypes.ShipPart)
                {
                    all_UUID.Add(item.UUID);
                }
            }

            // check through is there any ship missing and still hold had some items
            List<ShipData> ships = PlayerManager.Inst.Airship.AllAvailableShips();
            List<int> shipIndexes = new ();
            for (int i = 0; i < ships.Count; i++)
            {
                shipIndexes.Add(PlayerManager.Inst.Airship.AllShipsData().IndexOf(ships[i]));
            }
            // Parts installed on any available ship are removed from the candidates, so only loose
            // cargo parts can be picked.
            foreach (int shipIndex in shipIndexes)
            {
                List<PartSaveData> part = PlayerManager.Inst.Airship.GetShipPart(shipIndex);
                if (part != null)
                {
                    foreach (PartSaveData partData in part)
                    {
                        int itemUUID = partData.UUID;
                        if (all_UUID.Contains(itemUUID))
                        {
                            all_UUID.Remove(itemUUID);
                        }
                    }
                }
            }

            if (all_UUID.Count > 0)
            {
                // Range(0, Count) excludes Count, so every candidate index is reachable. The
                // method returns -1 when no candidate is left.
                return all_UUID[UnityEngine.Random.Range(0, all_UUID.Count)];
            }

            return -1;
        }
        
        public bool IsPlayerHasItemsInCondition(string conditionItems)
        {
            // Treasury items are counted separately. tmpCargoitems collects the active and escort
            // ship cargo, plus the port warehouse in the PORT scene.
            this.tmpCargoitems.Clear();
            List<ItemSaveData> allSafeBoxItem = this.GetAllTreasuryItems();

            var activeShipItems = this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip));
            this.tmpCargoitems.AddRange(activeShipItems);

            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                var firstEscortItems = this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.FirstEscortShipIndex));
                this.tmpCargoitems.AddRange(firstEscortItems);
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                var secondEscortShip = this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.SecondEscortShipIndex));
                this.tmpCargoitems.AddRange(secondEscortShip);
            }

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PORT")
            {
                int port_ID = (PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint).PortID;
                var warehouseItems = PlayerManager.Inst.Inventory.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Warehouse, port_ID));
                this.tmpCargoitems.AddRange(warehouseItems);
            }

            // The '|'-separated conditions are combined with AND, and all of them must hold.
            // Spaces are stripped first, so "a >= 2 | b<1" becomes "a>=2" and "b<1".
            bool returnValue = true;
            conditionItems = conditionItems.Replace(" ", "");
            string[] conditions = conditionItems.Split('|');
            foreach (string condition in conditions)
            {
                // For "a>=2" this yields ["a", "2"]. A condition made only of an operator yields
                // no parts, and an ID without an operator yields one part.
                string[] condition_value = condition.Split(this.OperationStrings, StringSplitOptions.RemoveEmptyEntries);
                // An empty condition asks for nothing; one without an operator and a value is not met.
                if (condition_value.Length < 2)
                {
                    returnValue &= condition_value.Length == 0;
                    continue;
                }
                // Convert.ToInt32 throws on a value that is not numeric.
                int itemValue = Convert.ToInt32(condition_value[1]);

                ItemData itemData = GameItemManager.Inst.GetItemData(condition_value[0]);
                if (itemData != null && itemData.Type == ItemTypes.Currency)
                {
                    // Currency conditions always test balance >= value, whatever operator was
                    // written.
                    returnValue &= PlayerManager.Inst.Inventory.GetCurrency(condition_value[0]) >= itemValue;
                }
                else
                {
                    // Recovers the operator by deleting the ID and value text, so "a>=2" gives
                    // ">=". An operator not in CompareCondition makes the condition false.
                    string op = condition.Replace(condition_value[0], "").Replace(condition_value[1], "");

                    int playerItemValue = 0;
                    // Null entries in the treasury and cargo lists are skipped.
                    playerItemValue += allSafeBoxItem.FindAll(i => i != null && i.Id == condition_value[0]).Count;
                    playerItemValue += this.tmpCargoitems.FindAll(i => i != null && i.Id == condition_value[0]).Count;

                    returnValue &= this.CompareCondition(op, playerItemValue, itemValue);
                }
            }

            return returnValue;
        }

        public bool IsPlayerHasItem(string itemID, int checkAmount)
        {
            // Currencies compare the stored balance; other items count instances in the same
            // places IsPlayerHasItemsInCondition uses.
            if (GameItemManager.Inst.GetItemData(itemID).Type == ItemTypes.Currency)
            {
                return PlayerManager.Inst.Inventory.GetCurrency(itemID) >= checkAmount;
            }

            this.tmpCargoitems.Clear();
            List<ItemSaveData> allSafeBoxItem = this.GetAllTreasuryItems();

            var activeShipItems = this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip));
            this.tmpCargoitems.AddRange(activeShipItems);
            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                var firstEscortItems = this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.FirstEscortShipIndex));
                this.tmpCargoitems.AddRange(firstEscortItems);
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                var secondEscortShip = this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.SecondEscortShipIndex));
                this.tmpCargoitems.AddRange(secondEscortShip);
            }

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PORT")
            {
                int port_ID = (PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint).PortID;
                var warehouseItems = PlayerManager.Inst.Inventory.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Warehouse, port_ID));
                this.tmpCargoitems.AddRange(warehouseItems);
            }

            return allSafeBoxItem.FindAll(i => i != null && i.Id == itemID).Count +
                this.tmpCargoitems.FindAll(i => i != null && i.Id == itemID).Count >= checkAmount;
        }

        public void RemoveItemFromCargo(string itemID, int itemAmount)
        {
            // For currencies, itemAmount is subtracted from the balance instead of removing
            // instances.
            if (GameItemManager.Inst.GetItemData(itemID).Type == ItemTypes.Currency)
            {
                this.RemoveCurrency(itemID, itemAmount);
                return;
            }

            this.tmpCargoitems.Clear();

            // Treasury items are gathered first, so they are removed before ship cargo and
            // warehouse items.
            this.tmpCargoitems.AddRange(this.GetAllTreasuryItems());
            this.tmpCargoitems.AddRange(this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip)));

            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                var firstEscortItems = this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.FirstEscortShipIndex));
                this.tmpCargoitems.AddRange(firstEscortItems);
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                var secondEscortShip = this.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.SecondEscortShipIndex));
                this.tmpCargoitems.AddRange(secondEscortShip);
            }

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PORT")
            {
                int port_ID = (PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint).PortID;
                var warehouseItems = PlayerManager.Inst.Inventory.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Warehouse, port_ID));
                this.tmpCargoitems.AddRange(warehouseItems);
            }

            // FindAll returns a separate list, so removals below do not disturb it. There must be
            // at least itemAmount matches, since indexes 0..itemAmount-1 are read; IsPlayerHasItem
            // with the same amount checks that.
            var allMatch = this.tmpCargoitems.FindAll(i => i != null && i.Id == itemID);
            for (int i = 0; i < itemAmount; i++)
            {
                this.RemoveItemByUUID(allMatch[i].UUID);

                GUINotificationManager.Inst.RemoveItemNotify(allMatch[i].Id);
            }
        }

        /// <summary>
        /// Hit the ship
        /// </summary>
        /// <returns></returns>
        public EventOnPartBreak OnPartBreaking(int uuid)
        {
            // uuid is the part that takes durability loss. Cargo damage is rolled only after the
            // part roll succeeds, so with 3 and 5 the cargo chance is 3% × 5% = 0.15% per call.
            Debug.Log(">>> OnPartBreaking UUID : " + uuid + " <<<");
            // Part break
            if (UnityEngine.Random.Range(0, 100) < this.partBreakProb)
            {
                Debug.Log(">>>Part break <<<");
                // The returned bool reports whether the part broke rather than only losing
                // durability, and it chooses between the Broke and DurabilityLost results.
                bool partBroke = ItemWorldManager.Inst.DecreaseDurability(uuid);
                // Cargo item lost
                if (UnityEngine.Random.Range(0, 100) < this.cargoItemBreakProb)
                {
                    Debug.Log(">>> Cargo item break <<<");
                    // When no loose cargo part exists, the result reflects the part alone.
                    int breakItem = this.GetRandomBreakableItemInCargoUUID();
                    if (breakItem != -1)
                    {
                        bool cargoBroke = ItemWorldManager.Inst.DecreaseDurability(breakItem);

                        if (partBroke)
                        {
                            return cargoBroke ? EventOnPartBreak.PartAndCargoBroke : EventOnPartBreak.PartBrokeAndCargoDurabilityLost;
                        }
                        else
                        {
                            return cargoBroke ? EventOnPartBreak.PartDurabilityLostAndCargoBroke : EventOnPartBreak.PartAndCargoDurabilityLost;
                        }
                    }
                    else
                    {
                        return partBroke ? EventOnPartBreak.PartBroke : EventOnPartBreak.PartDurabilityLost;
                    }
                }
                else
                {
                    Debug.Log(">>> Cargo item safe <<<");
                    return partBroke ? EventOnPartBreak.PartBroke : EventOnPartBreak.PartDurabilityLost;
                }
            }
            else
            {
                // Part safe
                Debug.Log(">>> Part safe <<<");
                // Durability is untouched when the first roll fails.
                return EventOnPartBreak.PartSafe;
            }
        }

        private void AddRecievedItem(string itemId)
        {
            // The per-ID counter starts at 0 when absent and only ever rises here.
            int amount = this.GetInt(this.ITEM_TABLE_RECIEVED_NAME, this.ITEM_DB_ENTRY_NAME, itemId, 0);
            amount++;

            this.Setint(this.ITEM_TABLE_RECIEVED_NAME, this.ITEM_DB_ENTRY_NAME, itemId, amount);
        }

        public bool IsItemRecieved(string itemId)
        {
            int amount = this.GetInt(this.ITEM_TABLE_RECIEVED_NAME, this.ITEM_DB_ENTRY_NAME, itemId, 0);
            return amount != 0;
        }

        public int GetCurrency(string currencyKey)
        {
            // A currency that was never set reads as -999. AddCurrency on such a key stores -999 +
            // value, so adding 10 gives -989.
            return this.GetInt(this.ITEM_TABLE_CACHE_NAME, this.ITEM_TABLE_CURRENCIES_NAME, currencyKey, -999);
        }

        public void SetCurrency(string currencyKey, int value)
        {
            // Achievements are checked against the new value before it is stored.
            PlayerManager.Inst.achievements.CheckPlayerAchievementItemAmount(currencyKey, value, false);
            this.Setint(this.ITEM_TABLE_CACHE_NAME, this.ITEM_TABLE_CURRENCIES_NAME, currencyKey, value);
        }

        public void AddCurrency(string currencyKey, int value)
        {
            int currentValue = this.GetCurrency(currencyKey);
            currentValue += value;

            this.SetCurrency(currencyKey, currentValue);
        }

        public void RemoveCurrency(string currencyKey, int value)
        {
            // Nothing stops the result going below zero; the difference is stored as is.
            int currentValue = this.GetCurrency(currencyKey);
            currentValue -= value;

            this.SetCurrency(currencyKey, currentValue);
        }

        public override void SetDataChanged()
        {
            base.SetDataChanged();

            // Each queued warehouse port is recalculated once, after the base class records the
            // change. The list is then replaced so the same ports are not recalculated again.
            if (this.recalculateWarehouseLocationIDs.Count > 0)
            {
                foreach (int id in this.recalculateWarehouseLocationIDs)
                {
                    PlayerManager.Inst.PortFacilities.RecalculateWarehouseData(id);
                }

                this.recalculateWarehouseLocationIDs = new List<int>();
            }
        }

        /// <summary>
        /// x is the player's amount and y the required amount. For example, op "&gt;=", x 3, y 2
        /// gives true.
        /// </summary>
        private bool CompareCondition(string op, int x, int y)
        {
            switch (op)
            {
                case "==":
                    return x.CompareTo(y) == 0;
                case "!=":
                    return x.CompareTo(y) != 0;
                case ">":
                    return x.CompareTo(y) > 0;
                case ">=":
                    return x.CompareTo(y) >= 0;
                case "<":
                    return x.CompareTo(y) < 0;
                case "<=":
                    return x.CompareTo(y) <= 0;
                default:
                    return false;
            }
        }

        private void CheckTagetLocationForRecalculateWarehouseData(ItemLocation itemLocation)
        {
            // Only warehouse locations are queued, and each port ID is queued at most once.
            if (itemLocation.LocationType != LOCATION_TYPES.Warehouse)
            {
                return;
            }

            if (!this.recalculateWarehouseLocationIDs.Contains(itemLocation.LocationId))
            {
                this.recalculateWarehouseLocationIDs.Add(itemLocation.LocationId);
            }
        }

        private void CheckTagetLocationForRecalculateWarehouseData(LOCATION_TYPES location, int locationId)
        {
            if (location != LOCATION_TYPES.Warehouse)
            {
                return;
            }

            if (!this.recalculateWarehouseLocationIDs.Contains(locationId))
            {
                this.recalculateWarehouseLocationIDs.Add(locationId);
            }
        }

        public override void CreateDefault()
        {
            // Clears the save tables and caches, adds every starting item at location ID 0, and
            // sets the starting currency under the "currency1" key.
            this.Clear();

            this.cacheItemLocationDict.Clear();
            this.itemLocationDirtyDict.Clear();

            // StartingInventory
            foreach (StartingItemData startingItem in StartingInventoryPanel.Inst.startingInventoryData.items)
            {
                this.Add(startingItem.itemId, startingItem.locationType, 0);
            }

            //StartingConfiguration
            this.Setint(this.ITEM_TABLE_CACHE_NAME, this.ITEM_TABLE_CURRENCIES_NAME, "currency1", StartingConfigurationPanel.Inst.startingConfigurationData.StartingEagle);

            // Flushes any warehouse recalculations queued by the starting-item Adds.
            this.SetDataChanged();
        }
    }
}
