/*
 * Builds the data for one story act from a single table entry read through GameDataCenter: plain
 * strings for its IDs and texts, and item lists split from colon-separated ID strings. Function,
 * permit and commission names are paired by position with their unlock item strings, and highlight
 * lists keep one inner list per source string. Every name pair and item pair starts with Unlocked
 * set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Databox;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class StoryLineData : DataboxType
{
    public string ActID;
    public string ActNameLocID;
    public string ActImageID;
    public string ActDesLocalized;
    public bool IsUnlockedAct = false;
    public bool IsCurrentAct = false;

    /// <summary>
    /// Set in the constructor; unlike the other lists it has no initializer.
    /// </summary>
    public List<StorylineItemPair> ActUnlockItemIDList;

    public List<StoryLineStringPair> FunctionList = new();
    /// <summary>
    /// One inner list per FunctionsHighlightItems string, so its positions follow that column.
    /// </summary>
    public List<List<StorylineItemPair>> FunctionHighlightedItemIDList = new();

    public string HostileLocID;
    public List<StorylineItemPair> HostileUnlockItemIDList = new();

    public List<StoryLineIntPair> OfficersIDs = new();

    public List<StoryLineStringPair> PermitsList = new();
    public List<List<StorylineItemPair>> PermitsHighlightedItemIDList = new();
    
    public List<StoryLineStringPair> CommissionQuestList = new();
    public List<List<StorylineItemPair>> CommissionQHighlightItemIDList = new();

    /// <summary>
    /// refName, entry and tableName pick the data source, row and table; every setup step reads the
    /// same row.
    /// </summary>
    public StoryLineData(string refName, string entry, string tableName)
    {
        ActID = GameDataCenter.Inst.GetString(refName, entry, tableName, "ActID");
        ActUnlockItemIDList = ProcessAllToItemList(refName, entry, tableName, "ActUnlockItemIds");

        ActNameLocID = GameDataCenter.Inst.GetString(refName, entry, tableName, "ActName");
        ActImageID = GameDataCenter.Inst.GetString(refName, entry, tableName, "ActImage");
        ActDesLocalized = GameDataCenter.Inst.GetString(refName, entry, tableName, "ActDescription");

        SetupFunctionsPair(refName, entry, tableName);
        SetupEnemyPair(refName, entry, tableName);
        SetupOfficerPair(refName, entry, tableName);
        SetupPermitPair(refName, entry, tableName);
        SetupCommissionPair(refName, entry, tableName);
        // Commission highlight lists come from the ItemsToHighlight column and replace the empty
        // initial list.
        CommissionQHighlightItemIDList = ProcessAllToListOfListItemPair(refName, entry, tableName, "ItemsToHighlight");
    }

    void SetupCommissionPair(string refName, string entry, string tableName)
    {
        var CommissionsLocIDs = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "CommissionLocIDs");
        var CommissionsItems = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "CommissionsUnlockItems");

        // Names and item strings are matched by index; at the first name with no item string an
        // error is logged and setup stops, keeping the pairs already added.
        for (int i = 0; i < CommissionsLocIDs.Count; ++i)
        {
            if (CommissionsItems.Count <= i)
            {
                Debug.LogError("item ids in CommissionsItems count doesn't match Commissions discontinue setup".InColor(Color.red));
                return;
            }

            CommissionQuestList.Add(new StoryLineStringPair(CommissionsLocIDs[i], ProcessToItemIDListWithTargetIndex(CommissionsItems, i), false));
        }
    }

    void SetupPermitPair(string refName, string entry, string tableName)
    {
        var permitsID = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "PermitsLocIDs");
        var permitsItemIDs = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "PermitsUnlockItems");

        // Assigned before the loop, so the highlight list is set even when pairing stops early.
        PermitsHighlightedItemIDList = ProcessAllToListOfListItemPair(refName, entry, tableName, "PermitsHighlightItems");
        for (int i = 0; i <  permitsID.Count; ++i)
        {
            if (permitsItemIDs.Count <= i)
            {
                Debug.LogError("item ids in PermitsItemIDs count doesn't match Permits discontinue setup".InColor(Color.red));
                return;
            }

            PermitsList.Add(new StoryLineStringPair(permitsID[i], ProcessToItemIDListWithTargetIndex(permitsItemIDs, i), false));
        }
    }

    void SetupOfficerPair(string refName, string entry, string tableName)
    {
        // Officers carry only an integer ID and no item list; each gets its own pair in the order
        // read.
        var officersIDs = GameDataCenter.Inst.GetIntList(refName, entry, tableName, "OfficersID");
        foreach (int ofid in officersIDs)
        {
            OfficersIDs.Add(new StoryLineIntPair(ofid, false));
        }
    }

    void SetupEnemyPair(string refName, string entry, string tableName)
    {
        HostileLocID = GameDataCenter.Inst.GetString(refName, entry, tableName, "HostileLocID");
        // Hostile unlock items from every string of the column are merged into one flat list.
        HostileUnlockItemIDList = ProcessAllToItemList(refName, entry, tableName, "HostileUnlockItems");
    }

    void SetupFunctionsPair(string refName, string entry, string tableName)
    {
        var functionsLocalizedIDs = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "FunctionsLocIDs");
        var functionsItemsIDs = GameDataCenter.Inst.GetStringList(refName, entry, tableName, "FunctionsUnlockItems");

        FunctionHighlightedItemIDList = ProcessAllToListOfListItemPair(refName, entry, tableName, "FunctionsHighlightItems");
        for (int i = 0; i < functionsLocalizedIDs.Count; ++i)
        {
            if (functionsItemsIDs.Count <= i)
            {
                Debug.LogError("item ids in FunctionsItems count doesn't match Functions discontinue setup".InColor(Color.red));
                return;
            }

            // An empty item string is logged, but the function is still added with an empty item
            // list.
            if (string.IsNullOrEmpty(functionsItemsIDs[i]))
            {
                Debug.LogError($"item ids in FunctionsItems is null index: {i} > function: {functionsLocalizedIDs}".InColor(Color.red));
            }
            
            var proIDs = ProcessToItemIDListWithTargetIndex(functionsItemsIDs, i);
            if (proIDs == null)
            {
                Debug.LogError("List is null".InColor(Color.red));
            }
            var fpair = new StoryLineStringPair(functionsLocalizedIDs[i], proIDs, false);
            FunctionList.Add(fpair);
        }
    }

    List<List<StorylineItemPair>> ProcessAllToListOfListItemPair(string refName, string entry, string tableName, string valueName)
    {
        var result = new List<List<StorylineItemPair>>();

        // Example: strings "A:B", "" and "C" give [[A, B], [], [C]]; an empty string still yields
        // an inner list, so positions stay aligned with the column.
        var IDsList = GameDataCenter.Inst.GetStringList(refName, entry, tableName, valueName);
        for (int i = 0; i < IDsList.Count; ++i)
        {
            List<StorylineItemPair> processValue = new();

            var rcpNames = IDsList[i].Split(':');

            foreach (var rcp in rcpNames)
            {
                // Empty pieces from doubled or trailing colons are dropped.
                if (!string.IsNullOrEmpty(rcp))
                {
                    var pair = new StorylineItemPair(rcp, false);
                    processValue.Add(pair);
                }
            }
            result.Add(processValue);
        }

        return result;
    }

    private List<StorylineItemPair> ProcessAllToItemList(string refName, string entry, string tableName, string valueName)
    {
        var result = new List<StorylineItemPair>();

        var IDsList = GameDataCenter.Inst.GetStringList(refName, entry, tableName, valueName);

        // The same strings "A:B", "" and "C" give one flat list [A, B, C].
        for (int i = 0; i < IDsList.Count; ++i)
        {
            var rcpNames = IDsList[i].Split(':');

            foreach (var id in rcpNames)
            {
                if (!string.IsNullOrEmpty(id))
                {
                    var pair = new StorylineItemPair(id, false);
                    result.Add(pair);
                }
            }
        }

        return result;
    }

    private List<StorylineItemPair> ProcessToItemIDListWithTargetIndex(List<string> data, int index)
    {
        List<StorylineItemPair> pairs = new();
        // Splits only the string at index, so "A::B" yields A and B; each caller checks index
        // against the list count first.
        var IDNames = data[index].Split(':');

        for (int i = 0; i < IDNames.Length; i++)
        {
            if (!string.IsNullOrEmpty(IDNames[i]))
            {
                pairs.Add(new StorylineItemPair(IDNames[i], false));
            }
        }

        return pairs;
    }
}

[Serializable]
public class StoryLineStringPair
{
    /// <summary>
    /// Name or localization ID, paired with the items that unlock it and its own unlock flag.
    /// </summary>
    public string Main;
    /// <summary>
    /// Holds the list passed in, not a copy.
    /// </summary>
    public List<StorylineItemPair> ItemStatusList;
    public bool Unlocked;

    public StoryLineStringPair(string main, List<StorylineItemPair> itemStatusList, bool unlocked)
    {
        Main = main;
        ItemStatusList = itemStatusList;
        Unlocked = unlocked;
    }
}

/// <summary>
/// One item ID with its unlock flag; every pair built in StoryLineData starts as false.
/// </summary>
[Serializable]
public class StorylineItemPair
{
    public string ItemID;
    public bool Unlocked;

    public StorylineItemPair(string itemID, bool unlocked)
    {
        ItemID = itemID;
        Unlocked = unlocked;
    }
}

/// <summary>
/// Integer counterpart of StoryLineStringPair without an item list, used for officer IDs.
/// </summary>
[Serializable]
public class StoryLineIntPair
{
    public int Main;
    public bool Unlocked;

    public StoryLineIntPair(int main, bool unlocked)
    {
        Main = main;
        Unlocked = unlocked;
    }
}
