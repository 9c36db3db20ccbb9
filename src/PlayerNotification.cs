/*
 * Stores player notifications in the save tables and answers queries about them. Each notification
 * type gets its own table and each subtype its own entry. Each notification is a value named after
 * its last key that holds the full key list. Lookups and removals expand a flag-combined type into
 * every enum value it contains and filter entries by parsing their names back to subtypes. A
 * notification matches when its stored list contains every requested key. OnInitData must run
 * first, because the type loops walk the enum values cached there. Two officer methods record
 * which officer levels have already fired.
 */
using System;
using Databox;
using System.Collections.Generic;
using System.Linq;

public class PlayerNotification : BasePlayerSaveObject
{
    //---------------------------------------------------------------------
    GUINotificationManager.NotifyType[] cacheNotifyType; // Cache NotifyType for performance

    protected override void OnInitData()
    {
        base.OnInitData();
        cacheNotifyType = (GUINotificationManager.NotifyType[])Enum.GetValues(typeof(GUINotificationManager.NotifyType));
    }

    /// <summary>
    /// Removes notifications for items that are in neither fleet cargo nor the warehouse. In every
    /// type table, each value name in each entry is treated as an item id. Ids that resolve to item
    /// data, are not rare cards and are absent from GetFleetCargoAndWarehouseItems are passed to
    /// RemoveItemNotify. Ids without item data are kept.
    /// </summary>
    public void CheckNotificationNotInPlayerInventory()
    {
        foreach (GUINotificationManager.NotifyType type in cacheNotifyType)
        {
            string tableName = type.ToStringFast();
            ICollection<string> entriesList = GetEntryList(tableName);
            if (entriesList != null)
            {
                List<string> removeTableKey = new List<string>();
                foreach (string entryKey in entriesList)
                {
                    string[] keyList = GetKeyListFromEntry(tableName, entryKey);
                    if (keyList != null)
                    {
                        foreach (string itemId in keyList)
                        {
                            var itemData = GameItemManager.Inst.GetItemData(itemId);
                            if (itemData != null && itemData.Type != GameData.Item.ItemTypes.RARE_CARD && (PlayerManager.Inst.Inventory.GetFleetCargoAndWarehouseItems()).ContainsValue(itemId) == false)
                            {
                                removeTableKey.Add(itemId);
                            }
                        }
                    }
                }
                // Removal waits until every entry of this table has been scanned, so
                // RemoveItemNotify runs outside the enumeration of entriesList; an id found in two
                // entries is passed twice.
                foreach (string itemId in removeTableKey)
                {
                    GUINotificationManager.Inst.RemoveItemNotify(itemId);
                }
            }
        }
    }

    public override void CreateDefault()
    {
        // Resets to a store with no tables and marks it changed.
        Clear();
        SetDataChanged();
    }

    // Save notify into database
    public void AddNotify(GUINotificationManager.NotifyType type, GUINotificationManager.NotifySubType subType, List<string> notifyKeys)
    {
        // The table is named by type, the entry by subType and the value by the last key, and the
        // value holds all keys. Example: Location, Quest, ["q1","item7"] stores that list at
        // Location/Quest/item7, so a later add whose last key is also item7 targets the same
        // value. An empty list gives a null value name.
        SetStringList(type.ToStringFast(), subType.ToString(), notifyKeys.LastOrDefault(), notifyKeys);
    }

    // Remove notify from database
    public bool RemoveNotify(GUINotificationManager.NotifyType type, List<string> notifyKeys)
    {
        // Only the last key is looked up, since it is the value name AddNotify used. In each table
        // whose type is among the flags of type, the first entry holding that value loses it. The
        // entry is dropped once it has no values, and the table once it has no entries. Returns
        // true if any table removed a value. An empty list, or a null or empty last key, removes
        // nothing.
        bool isCompleted = false;
        foreach (GUINotificationManager.NotifyType _type in cacheNotifyType)
        {
            if (GUINotificationManager.IsNotifyTypeHasFlag(type, _type))
            {
                string tableName = _type.ToStringFast();
                ICollection<string> entriesList = GetEntryList(tableName);
                if (entriesList != null)
                {
                    string notifyKeyToRemove = notifyKeys.LastOrDefault();
                    if (!string.IsNullOrEmpty(notifyKeyToRemove))
                    {
                        foreach (string notificationEntry in entriesList)
                        {
                            if (IsDatabaseContainValue(tableName, notificationEntry, notifyKeyToRemove))
                            {
                                RemoveValue(tableName, notificationEntry, notifyKeyToRemove);
                                if (GetEntryDataCount(tableName, notificationEntry) == 0)
                                {
                                    RemoveEntry(tableName, notificationEntry);
                                }
                                if (entriesList.Count == 0)
                                {
                                    RemoveTable(tableName);
                                }
                                isCompleted = true;
                                // Stops at the first match in this table; the outer loop still
                                // visits the other flagged types.
                                break;
                            }
                        }
                    }
                }
            }
        }
        return isCompleted;
    }

    /// <summary>
    /// Deletes each stored notification whose key list contains every key in notifyKeys. This
    /// covers every flagged type table and every entry whose subtype lies within subType. Emptied
    /// entries and tables are then removed. Example: notifyKeys ["a","b"] removes a stored
    /// ["a","b","c"] but keeps ["a"]. An empty notifyKeys matches every non-empty stored list.
    /// </summary>
    public void RemoveAllMatchKeyNotify(GUINotificationManager.NotifyType type, GUINotificationManager.NotifySubType subType, List<string> notifyKeys)
    {
        int notifyKeysCount = notifyKeys.Count;
        foreach (GUINotificationManager.NotifyType _type in cacheNotifyType)
        {
            if (GUINotificationManager.IsNotifyTypeHasFlag(type, _type))
            {
                string tableName = _type.ToStringFast();
                ICollection<string> entriesList = GetEntryList(tableName);
                if (entriesList != null)
                {
                    List<string> removeTableKey = new List<string>();
                    foreach (string entry in entriesList)
                    {
                        // Entry names must parse as NotifySubType or Enum.Parse throws. Entries
                        // outside subType are skipped, and the scan goes on with the next entry.
                        if (subType.HasFlag((GUINotificationManager.NotifySubType)Enum.Parse(typeof(GUINotificationManager.NotifySubType), entry)) == false)
                        {
                            continue;
                        }
                        List<string> removeListKey = new List<string>();
                        string[] keyList = GetKeyListFromEntry(tableName, entry);
                        foreach (string keyName in keyList)
                        {
                            List<string> keyValueList = GetStringList(tableName, entry, keyName);
                            // Intersect yields each matching key once, so its count reaches
                            // notifyKeysCount only when all keys are present; a notifyKeys list
                            // with a repeated key never reaches its own count and matches nothing.
                            if (keyValueList.Count > 0 && keyValueList.Intersect(notifyKeys).Count() == notifyKeysCount)
                            {
                                removeListKey.Add(keyName);
                            }
                        }
                        foreach (string removeKey in removeListKey)
                        {
                            RemoveValue(tableName, entry, removeKey);
                        }
                        if (GetKeyListFromEntry(tableName, entry).Length == 0)
                        {
                            removeTableKey.Add(entry);
                        }
                    }
                    // Entry names were queued during the scan and are deleted here, so entriesList
                    // is not changed while it is enumerated.
                    foreach (string removeKey in removeTableKey)
                    {
                        RemoveEntry(tableName, removeKey);
                    }
                    if (entriesList.Count == 0)
                    {
                        RemoveTable(tableName);
                        // Once a table empties, the remaining types are still visited.
                        continue;
                        
                    }
                }
            }
        }
    }

    // Get the amount of notification contain notify type and notify subtype
    public int GetNotificationCount(GUINotificationManager.NotifyType type, GUINotificationManager.NotifySubType subType)
    {
        // Sums GetEntryDataCount over the entries of each flagged type table. A subType of -1
        // skips name parsing and counts every entry; otherwise only entries whose subtype lies
        // within subType count. Example: a Quest entry with 2 values beside another entry with 3
        // gives 2 for Quest and 5 for -1.
        int output = 0;
        foreach (GUINotificationManager.NotifyType _type in cacheNotifyType)
        {
            if (GUINotificationManager.IsNotifyTypeHasFlag(type, _type))
            {
                string tableName = _type.ToStringFast();
                ICollection<string> entriesList = GetEntryList(tableName);
                if (entriesList != null)
                {
                    if (subType == (GUINotificationManager.NotifySubType)(-1))
                    {
                        foreach (string notificationEntry in entriesList)
                        {
                            output += GetEntryDataCount(tableName, notificationEntry);
                        }
                    }
                    else if (entriesList.Count > 0)
                    {
                        // HasFlag keeps an entry only when every bit of its parsed subtype is also
                        // set in subType, so an entry whose subtype parses to zero always passes.
                        var selectedTables = from entry in entriesList
                                         where subType.HasFlag((GUINotificationManager.NotifySubType)Enum.Parse(typeof(GUINotificationManager.NotifySubType), entry))
                                         select entry;
                        foreach (string notificationEntry in selectedTables.ToList())
                        {
                            output += GetEntryDataCount(tableName, notificationEntry);
                        }
                    }
                }
            }
        }
        return output;
    }

    /// <summary>
    /// Returns the value name of the last value in the last matching entry; AddNotify sets that
    /// name to a notification's last key. Only the first flagged type whose table yields an entry
    /// list is searched. A subType of -1, no matching entry or an empty table gives an empty
    /// string, and later flagged types are not tried.
    /// </summary>
    public string GetLastestNotification(GUINotificationManager.NotifyType type, GUINotificationManager.NotifySubType subType)
    {
        foreach (GUINotificationManager.NotifyType _type in cacheNotifyType)
        {
            if (GUINotificationManager.IsNotifyTypeHasFlag(type, _type))
            {
                string tableName = _type.ToStringFast();
                ICollection<string> entriesList = GetEntryList(tableName);
                if (entriesList != null)
                {
                    if (subType == (GUINotificationManager.NotifySubType)(-1))
                    {
                        return "";
                    }
                    else if (entriesList.Count > 0)
                    {
                        var tablesSelected = from entry in entriesList
                                                where subType.HasFlag((GUINotificationManager.NotifySubType)Enum.Parse(typeof(GUINotificationManager.NotifySubType), entry))
                                                select entry;
                        List<string> tableNamesLst = tablesSelected.ToList();
                        if (tableNamesLst.Count == 0)
                        {
                            return "";
                        }
                        // An entry with no values would make Last throw InvalidOperationException.
                        return GetKeyListFromEntry(tableName, tableNamesLst.Last()).Last();
                    }
                    else
                    {
                        return "";
                    }
                }
            }
        }
        return "";
    }

    // Check if save data contain any of this notify
    public bool IsNotificationExist(GUINotificationManager.NotifyType type, GUINotificationManager.NotifySubType subType, List<string> notifyKeys)
    {
        // Returns true when any flagged type table holds a stored key list containing every key in
        // notifyKeys. The lists searched are those in all entries for subType -1, or else in
        // entries whose subtype lies within subType.
        foreach (GUINotificationManager.NotifyType _type in cacheNotifyType)
        {
            if (GUINotificationManager.IsNotifyTypeHasFlag(type, _type))
            {
                string tableName = _type.ToStringFast();
                if (IsDatabaseContainTable(tableName))
                {
                    ICollection<string> entriesList = GetEntryList(tableName);
                    bool isNotificaitonEntriesMatch = false;
                    if (entriesList != null)
                    {
                        if (subType == (GUINotificationManager.NotifySubType)(-1))
                        {
                            isNotificaitonEntriesMatch = IsNotifyKeysMatch(entriesList, notifyKeys, tableName);
                        }
                        else if (entriesList.Count > 0)
                        {
                            var tablesSelected = from entry in entriesList
                                                 where subType.HasFlag((GUINotificationManager.NotifySubType)Enum.Parse(typeof(GUINotificationManager.NotifySubType), entry))
                                                 select entry;
                            // The query is lazy: entry names are parsed only as IsNotifyKeysMatch
                            // enumerates them, and parsing stops at the first match.
                            isNotificaitonEntriesMatch = IsNotifyKeysMatch(tablesSelected, notifyKeys, tableName);
                        }
                        if (isNotificaitonEntriesMatch)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Applies the all-keys rule used by RemoveAllMatchKeyNotify and returns at the first stored
    /// list holding every key. Example: ["x"] matches a stored ["x","y"], but ["x","z"] does not.
    /// Empty stored lists are skipped, and an empty notifyKeys matches any non-empty list.
    /// </summary>
    private bool IsNotifyKeysMatch(IEnumerable<string> entries, List<string> notifyKeys, string tableName)
    {
        int notifyKeysCount = notifyKeys.Count();
        foreach (string entry in entries)
        {
            string[] entriesKeyList = GetKeyListFromEntry(tableName, entry);
            foreach (string entriesKey in entriesKeyList)
            {
                List<string> curEntryNotificationNames = GetStringList(tableName, entry, entriesKey);
                if (curEntryNotificationNames.Count > 0)
                {
                    bool isCompleted = (notifyKeys.Intersect(curEntryNotificationNames)).Count() == notifyKeysCount;
                    if (isCompleted)
                    {
                        return isCompleted;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Fires the callback only the first time an officer is seen at a given level. The record sits
    /// in table CalledOfficerXPNoti, with the officer BaseID as entry and the level as value name
    /// and content. Example: officer 12 at level 3 writes 12/3 once, a repeat call at level 3 does
    /// nothing, and level 4 fires again. Reads and writes go through
    /// PlayerManager.Inst.Notification rather than this instance.
    /// </summary>
    public void CheckAndSetOfficerXPNotification(GameData.Officers.OfficerSaveData officerSaveData, UnityEngine.Events.UnityAction callbackOnNeverCalledNoti)
    {
        string curKeyValueName = officerSaveData.BaseID.ToString();
        string curDataValueName = officerSaveData.CurrentLevel.ToString();
        if (PlayerManager.Inst.Notification.IsDatabaseContainValue("CalledOfficerXPNoti", curKeyValueName, curDataValueName) == false)
        {
            PlayerManager.Inst.Notification.SetString("CalledOfficerXPNoti", curKeyValueName, curDataValueName, curDataValueName);
            // The level is recorded even when the callback is null, so that level will not fire
            // later.
            if (callbackOnNeverCalledNoti != null)
            {
                callbackOnNeverCalledNoti();
            }
        }
    }

    /// <summary>
    /// Applies the same first-time rule with table CalledOfficerPromoteNoti, so promotion and XP
    /// notices for the same officer level are tracked separately.
    /// </summary>
    public void CheckAndSetOfficerPromoteNotification(GameData.Officers.OfficerSaveData officerSaveData, UnityEngine.Events.UnityAction callbackOnNeverCalledNoti)
    {
        string curKeyValueName = officerSaveData.BaseID.ToString();
        string curDataValueName = officerSaveData.CurrentLevel.ToString();
        if (PlayerManager.Inst.Notification.IsDatabaseContainValue("CalledOfficerPromoteNoti", curKeyValueName, curDataValueName) == false)
        {
            PlayerManager.Inst.Notification.SetString("CalledOfficerPromoteNoti", curKeyValueName, curDataValueName, curDataValueName);
            if (callbackOnNeverCalledNoti != null)
            {
                callbackOnNeverCalledNoti();
            }
        }
    }
}
