/*
 * Keeps the player's quest log in memory: quest log items taken from the inventory, keyed by item
 * ID, and quest guides built from the player's quest saves, keyed by quest line ID and quest ID
 * joined with "|". On game load, InitializeOnGameLoadInventory adds the items, then calls
 * InitializeOnGameLoadQuestSave for the guides, and finally trims the profile's blacklisted-guide
 * and world-map-tracking ID lists to the IDs it has just gathered. Each add writes one object into
 * both a dictionary and a list that is re-sorted by guide map icon type, and reads or changes
 * those same two profile lists. A flag stored in PlayerPrefs decides whether new entries start out
 * shown and tracked or hidden and untracked.
 */
using QuestSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static QuestSystem.QuestList;

public class QuestLogManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static QuestLogManager Inst;

    /// <summary>
    /// Quest log items in display priority order; SortPriorityQuest replaces this field with a
    /// newly sorted list after each add.
    /// </summary>
    [SerializeField]
    private List<KeyValuePair<string, QuestLogItemData>> sortedQuestLogItemPairList = new List<KeyValuePair<string, QuestLogItemData>>();
    /// <summary>
    /// Holds the same QuestLogItemData objects as the sorted list, keyed by item ID; adds and
    /// removes must keep the two in step.
    /// </summary>
    private Dictionary<string, QuestLogItemData> questLogItemDict = new Dictionary<string, QuestLogItemData>();
    /// <summary>
    /// Keyed by the quest line ID and quest ID joined with "|", the same key stored in
    /// QuestGuide.GuidePairKey.
    /// </summary>
    private Dictionary<string, QuestGuide> questGuideDict = new Dictionary<string, QuestGuide>();

    [SerializeField]
    private List<QuestGuide> sortedQuestGuideList = new List<QuestGuide>();

    /// <summary>
    /// False while InitializeOnGameLoadInventory adds saved items, so AddNewQuestLogItem does not
    /// auto-track them; set true afterwards, so later items can claim free tracking slots.
    /// </summary>
    private bool isInitializeOnLoadInventory = false;

    /// <summary>
    /// When false, new entries are blacklisted and untracked as they are added; when true, they
    /// follow the profile's saved lists. It is persisted under TrackNewItemKey.
    /// </summary>
    public bool isTrackingNewItemAdded
    {
        get;
        private set;
    }

    private const string TrackNewItemKey = "TrackNewItem";

    void Start()
    {
        Inst = this;

        // On first run the key is missing, so 1 is written and tracking defaults to on; otherwise
        // any stored value other than 1 reads as off.
        if(PlayerPrefs.HasKey(TrackNewItemKey))
        {
            isTrackingNewItemAdded = PlayerPrefs.GetInt(TrackNewItemKey) == 1;
        }
        else
        {
            PlayerPrefs.SetInt(TrackNewItemKey, 1);
            isTrackingNewItemAdded = true;
        }
    }

    /// <summary>
    /// Empties only the in-memory dictionaries and lists; the profile lists and the flags keep
    /// their values.
    /// </summary>
    public void ClearAllList()
    {
        questGuideDict.Clear();
        questLogItemDict.Clear();
        sortedQuestGuideList.Clear();
        sortedQuestGuideList.Clear();
        sortedQuestLogItemPairList.Clear();
    }

    /// <summary>
    /// Rebuilds the quest log items from inventory UUIDs, skipping any UUID with no save data, no
    /// item table, or an item that is not a quest log item. The item IDs gathered here, plus the
    /// guide keys, form the set of valid IDs used to trim the profile lists.
    /// </summary>
    public void InitializeOnGameLoadInventory(List<string> AllItemUUID)
    {
        questLogItemDict.Clear();
        sortedQuestLogItemPairList.Clear();
        // Held false during the loop so that items loaded from the save keep their saved tracking
        // state and do not take free tracking slots.
        isInitializeOnLoadInventory = false;

        List<string> cachingLogItemIDs = new List<string>();

        foreach (string uuid in AllItemUUID)
        {
           PlayerData.Inventory.ItemSaveData itemData = ItemWorldManager.Inst.GetItemSaveByUUID(uuid);

            if(itemData != null)
            {
                GameData.Item.ItemData itemTable = GameItemManager.Inst.GetItemData(itemData.Id);

                if(itemTable != null)
                {
                    if (itemTable.IsQuestLogItem)
                    {
                        cachingLogItemIDs.Add(itemTable.Id);
                        // AddNewQuestLogItem ignores an item ID it already holds, so a second copy
                        // of the same item adds no new entry.
                        AddNewQuestLogItem(itemTable, itemData.UUID);
                    }
                }
            }
        }
        isInitializeOnLoadInventory = true;

        // Guides are rebuilt after the items, and their keys join the valid-ID list so that
        // tracked or blacklisted guide keys are kept by the trimming below.
        foreach (string guideKey in InitializeOnGameLoadQuestSave())
        {
            cachingLogItemIDs.Add(guideKey);
        }

        // Trimming runs last, once every valid item ID and guide key is known.
        UpdateBlackListedGuideLogItemOnLoad(cachingLogItemIDs);
        UpdateWorldmapTrackingLogItemOnLoad(cachingLogItemIDs);
    }

    /// <summary>
    /// Builds one guide per quest line from the player's quest saves, using each save's current
    /// quest, and returns the guide keys. For example, line "L1" on quest "Q3" gives "L1|Q3". Two
    /// saves with the same QuestLineID make Dictionary.Add throw.
    /// </summary>
    public List<string> InitializeOnGameLoadQuestSave()
    {
        sortedQuestGuideList.Clear();
        questGuideDict.Clear();
        Dictionary<string, Quest> cashingChosenQuest = new Dictionary<string, Quest>();
        List<string> difLogItemIDs;

        foreach (var questSave in PlayerManager.Inst.Quests.GetAllPlayerQuestSave())
        {
            Quest chosenQuest = QuestManager
                .Inst
                .GetQuestListByID(questSave.QuestLineID)
                .GetQuest(questSave.CurrentQuest);

            cashingChosenQuest.Add(questSave.QuestLineID, chosenQuest);
        }

        difLogItemIDs = new List<string>();
        foreach (var pair in cashingChosenQuest)
        {
            difLogItemIDs.Add(pair.Key + "|" + pair.Value.QuestID);
            AddQuestGuideData(pair);
        }

        return difLogItemIDs;
    }

    /// <summary>
    /// Adds a guide unless its key is already present. The shown and tracked logic matches
    /// AddNewQuestLogItem, but without the auto-tracking of up to six entries.
    /// </summary>
    public void AddQuestGuideData(KeyValuePair<string, Quest> pair)
    {
        string guideKey = pair.Key + "|" + pair.Value.QuestID;

        if (!questGuideDict.ContainsKey(guideKey))
        {
            var questGuideData = new QuestGuide();
            questGuideData.QuestKey = pair.Key;
            questGuideData.QuestID = pair.Value.QuestID;
            questGuideData.GuidePairKey = guideKey;
            questGuideData.GuideMapIconType = pair.Value.GuideMapIconID;
            questGuideData.OfficerVisualID = pair.Value.IconVisualID;

            if (isTrackingNewItemAdded)
            {
                questGuideData.IsShowingGuideLo = !PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Contains(guideKey);
                questGuideData.IsTrackedInWorldmap = PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Contains(guideKey);
            }
            else
            {
                // With new-item tracking off, the profile lists are changed to match: the key is
                // blacklisted and removed from tracking.
                questGuideData.IsShowingGuideLo = false;
                PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Add(guideKey);
                questGuideData.IsTrackedInWorldmap = false;
                PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Remove(guideKey);
            }

            questGuideDict.Add(guideKey, questGuideData);
            sortedQuestGuideList.Add(questGuideData);

            // OrderBy on a bool puts false before true, and each ThenBy only orders within ties.
            // The result is: unlisted types first, then MSQ, AQ, OQ, SQ, SAQ, HTQP, HTQ, LOQ, GQ,
            // and GAQ last. The sort is stable, so entries of one type keep their insertion order.
            sortedQuestGuideList = sortedQuestGuideList
            .OrderBy(x => x.GuideMapIconType == GuideMapIconType.GAQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.GQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.LOQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.HTQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.HTQP)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.SAQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.SQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.OQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.AQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.MSQ)
            .ToList();
        }
    }

    /// <summary>
    /// With an empty tracking list, it tracks up to the first six items of the sorted item list,
    /// and no guides. Otherwise it removes tracked IDs that are not in itemIDs.
    /// </summary>
    private void UpdateWorldmapTrackingLogItemOnLoad(List<string> itemIDs)
    {
        if(PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Count == 0)
        {
            for (int i = 0; i < 6; i++)
            {
                // Stops early when there are fewer than six items; with 4 items, i = 4 exceeds
                // Count - 1 = 3.
                if (i > sortedQuestLogItemPairList.Count - 1)
                {
                    return;
                }
                PlayerManager.Inst.Profile.AddToWorldmapTrackingItemIDList(sortedQuestLogItemPairList[i].Key);
                sortedQuestLogItemPairList[i].Value.IsTrackedInWorldmap = true;
            }
            return;
        }

        // Removals are gathered first so the list is not changed while its foreach is running.
        List<string> removingKeyList = new List<string>();

        foreach (var itemID in PlayerManager.Inst.Profile.WorldmapTrackingItemIDList)
        {
            if (!itemIDs.Contains(itemID)
                && PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Contains(itemID)
                )
            {
                removingKeyList.Add(itemID);
            }
        }

        foreach (string itemID in removingKeyList)
        {
            PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Remove(itemID);
        }
    }

    /// <summary>
    /// Rebuilds the profile tracking list in the same priority order used elsewhere. Only IDs found
    /// in questLogItemDict can be looked up and sorted, so any other ID is dropped from the rebuilt
    /// list.
    /// </summary>
    public void SortWorldmapTrackingItemList()
    {
        List<QuestLogItemData> cachingQuestLogItemDatas = new List<QuestLogItemData>();

        foreach (var itemID in PlayerManager.Inst.Profile.WorldmapTrackingItemIDList)
        {
            if (ContainedItemID(itemID))
            {
                cachingQuestLogItemDatas.Add(questLogItemDict[itemID]);
            }
        }

        cachingQuestLogItemDatas = cachingQuestLogItemDatas
            .OrderBy(x => x.GuideMapIconType == GuideMapIconType.GAQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.GQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.LOQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.HTQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.HTQP)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.SAQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.SQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.OQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.AQ)
            .ThenBy(x => x.GuideMapIconType == GuideMapIconType.MSQ)
            .ToList();

        // Cleared and refilled so that the list holds only the sorted, known IDs.
        PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Clear();
        foreach (var log in cachingQuestLogItemDatas)
        {
            PlayerManager.Inst.Profile.AddToWorldmapTrackingItemIDList(log.ItemID);
        }
    }

    /// <summary>
    /// Removes blacklisted IDs that are neither a loaded item ID nor a current guide key.
    /// </summary>
    private void UpdateBlackListedGuideLogItemOnLoad(List<string> itemIDs)
    {
        List<string> removingKeyList = new List<string>();

        foreach (var itemID in PlayerManager.Inst.Profile.BlackListedGuidLocationIDList)
        {
            if (!itemIDs.Contains(itemID)
                && PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Contains(itemID)
                )
            {
                removingKeyList.Add(itemID);
            }
        }

        foreach (string itemID in removingKeyList)
        {
            PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Remove(itemID);
        }
    }

    /// <summary>
    /// Registers a quest log item once per item ID; items that are not quest log items, and IDs
    /// already present, are ignored.
    /// </summary>
    public void AddNewQuestLogItem(GameData.Item.ItemData itemData, int uuid)
    {
        if (!itemData.IsQuestLogItem)
        {
            return;
        }

        if(!questLogItemDict.ContainsKey(itemData.Id))
        {
            var questLogItemData = new QuestLogItemData();
            questLogItemData.ItemID = itemData.Id;
            questLogItemData.ItemUUID = uuid;
            questLogItemData.QuestName = itemData.ShortName;
            questLogItemData.QuestDetail = itemData.ShortDescription;
            questLogItemData.GuideMapIconType = itemData.GuideMapIconID;
            questLogItemData.OfficerVisualID = itemData.IconVisualID;

            // Saved state decides visibility and tracking. After the initial load, a new untracked
            // item also takes a tracking slot while fewer than six are tracked: with 5 tracked it
            // becomes the sixth, with 6 it stays untracked.
            if (isTrackingNewItemAdded)
            {
                questLogItemData.IsShowingGuideLo = !PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Contains(itemData.Id);
                questLogItemData.IsTrackedInWorldmap = PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Contains(itemData.Id);
                if(isInitializeOnLoadInventory
                    && PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Count < 6
                    && !questLogItemData.IsTrackedInWorldmap
                    )
                {
                    PlayerManager.Inst.Profile.AddToWorldmapTrackingItemIDList(questLogItemData.ItemID);
                    questLogItemData.IsTrackedInWorldmap = true;
                }
            }
            else
            {
                questLogItemData.IsShowingGuideLo = false;
                PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Add(itemData.Id);
                questLogItemData.IsTrackedInWorldmap = false;
                PlayerManager.Inst.Profile.WorldmapTrackingItemIDList.Remove(itemData.Id);
            }

            // Both collections receive the same object, so status changes made through the
            // dictionary also appear in the sorted list.
            sortedQuestLogItemPairList
                .Add(new KeyValuePair<string, QuestLogItemData>(itemData.Id, questLogItemData));
            questLogItemDict.Add(itemData.Id, questLogItemData);

            SortPriorityQuest();
        }
    }

    /// <summary>
    /// Removes the item from both collections and from both profile lists. KeyValuePair equality
    /// compares both key and value, and the value here is the stored object itself, so the matching
    /// pair is found.
    /// </summary>
    public void RemoveQuestLogItem(GameData.Item.ItemData itemData)
    {
        if(questLogItemDict.ContainsKey(itemData.Id))
        {
            var data = questLogItemDict[itemData.Id];
            sortedQuestLogItemPairList.Remove(new KeyValuePair<string, QuestLogItemData>(itemData.Id, data));
            PlayerManager.Inst.Profile.RemoveFromBlackListedGuidLocationIDList(itemData.Id);
            PlayerManager.Inst.Profile.RemoveFromWorldmapTrackingItemIDList(itemData.Id);
            questLogItemDict.Remove(itemData.Id);
        }
    }

    /// <summary>
    /// Uses the same ordering as AddQuestGuideData, keyed on the item's icon type, and assigns the
    /// result as a new list.
    /// </summary>
    private void SortPriorityQuest()
    {
        sortedQuestLogItemPairList = sortedQuestLogItemPairList
            .OrderBy(x => x.Value.GuideMapIconType == GuideMapIconType.GAQ)
            .ThenBy(x => x.Value.GuideMapIconType == GuideMapIconType.GQ)
            .ThenBy(x => x.Value.GuideMapIconType == GuideMapIconType.LOQ)
            .ThenBy(x => x.Value.GuideMapIconType == GuideMapIconType.HTQ)
            .ThenBy(x => x.Value.GuideMapIconType == GuideMapIconType.HTQP)
            .ThenBy(x => x.Value.GuideMapIconType == GuideMapIconType.SAQ)
            .ThenBy(x => x.Value.GuideMapIconType == GuideMapIconType.SQ)
            .ThenBy(x => x.Value.GuideMapIconType == GuideMapIconType.OQ)
            .ThenBy(x => x.Value.GuideMapIconType == GuideMapIconType.AQ)
            .ThenBy(x => x.Value.GuideMapIconType == GuideMapIconType.MSQ)
            .ToList();
    }

    /// <summary>
    /// Returns the field itself; since sorting assigns a new list, a reference kept from before a
    /// later add will not include that add.
    /// </summary>
    public List<KeyValuePair<string, QuestLogItemData>> GetSortedQuestLogItemList()
    {
        return sortedQuestLogItemPairList;
    }

    public bool ContainedItemID(string itemID)
    {
        return questLogItemDict.ContainsKey(itemID);
    }

    /// <summary>
    /// Returns null when the item ID is unknown.
    /// </summary>
    public QuestLogItemData GetQuestlogItemData(string itemID)
    {
        return (ContainedItemID(itemID)) ? questLogItemDict[itemID] : null;
    }

    /// <summary>
    /// Changes only the in-memory flag; the profile tracking list is not touched.
    /// </summary>
    public void SetQuestLogItemWorldTrackStatus(string itemID, bool isTracking)
    {
        if (ContainedItemID(itemID))
        {
           questLogItemDict[itemID].IsTrackedInWorldmap = isTracking;
        }
    }

    /// <summary>
    /// Changes only the in-memory flag; the profile blacklist is not touched.
    /// </summary>
    public void SetQuestLogItemGuideLoStatus(string itemID, bool isShowingGuidelo)
    {
        if (ContainedItemID(itemID))
        {
            questLogItemDict[itemID].IsShowingGuideLo = isShowingGuidelo;
        }
    }

    /// <summary>
    /// Writes 1 or 0 under the key that Start reads, so the setting carries over to the next run.
    /// </summary>
    public void SetTrackingNewItem(bool track)
    {
        isTrackingNewItemAdded = track;

        if(isTrackingNewItemAdded)
        {
            PlayerPrefs.SetInt(TrackNewItemKey, 1);
        }
        else
        {
            PlayerPrefs.SetInt(TrackNewItemKey, 0);
        }
    }
}

#region DATA_CLASSES

[Serializable]
public class QuestLogItemData : GuidLocationData
{
    /// <summary>
    /// Item ID, used as the key in questLogItemDict and in the profile lists.
    /// </summary>
    public string ItemID;
    public int ItemUUID;

    public string QuestName;
    public string QuestDetail;
}

[Serializable]
public class QuestGuide : GuidLocationData
{
    public string QuestKey;
    public string QuestID;
    /// <summary>
    /// The QuestKey and QuestID joined with "|".
    /// </summary>
    public string GuidePairKey;
}

[Serializable]
public class GuidLocationData
{
    public GuideMapIconType GuideMapIconType;
    public int OfficerVisualID;
    public bool IsShowingGuideLo;
    public bool IsTrackedInWorldmap;
}

#endregion
