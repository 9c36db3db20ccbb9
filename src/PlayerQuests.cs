/*
 * Keeps the player's quest state in two tables. One holds a QuestSaveData per quest line. The
 * other holds, per quest line, a demand map from item id to a progress count string, plus optional
 * notification keys. A new line's demands are seeded from treasury item counts. A finished step
 * advances the line, or wraps it to a repeat point. Arriving items are checked for completion, and
 * an important line can then raise a quest-complete notification. Two in-memory queues also hold
 * item save entries waiting to be marked or unmarked.
 */
using Databox;
using QuestSystem;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Localization.Settings;
using PlayerData.Inventory;

public class PlayerQuests : BasePlayerSaveObject
{
    //Differ messages
    readonly string QUEST_TABLE_NAME = "PlayerQuests";
    readonly string PROGRESS_TABLE_NAME = "QuestProgress";
    readonly string QUEST_VALUE_NAME = "Quests";
    readonly string DEMAND_VALUE_NAME = "Demands";
    readonly string OWNER_VALUE_NAME = "OwnerType";
    readonly string NOTI_KEY_VALUE_NAME = "NotificationKeys";

    protected override void OnInitData()
    {
        base.OnInitData();
        // CheckAmountHasITemInTreasury reads this location, so it must exist before any quest is
        // added or progressed.
        treasuryLocation = new ItemLocation(LOCATION_TYPES.Treasury, 0);
    }

    //Native functions ---------------------------------------------------------------------

    /// <summary>
    /// TRIGGER TYPE: ENCOUNTER -> NOT CULTIVATE
    /// This function save a quest, will be call when player start new quest or trigger an encounter (and not cultivate anything)
    /// </summary>
    /// <param name="questList"> the quest line</param>
    /// <param name="questId"> the id of the quest</param>
    public QuestSaveData AddNewQuestLineData(QuestList questList, int questId = 0)
    {
        // Writes under the quest line id in both tables. Each demand starts at the number of
        // matching item entries already in the treasury; e.g. two "ore" entries there seed
        // "ore":"2".
        QuestSaveData newQuestSaveData = new QuestSaveData()
        {
            QuestLineID = questList.QuestLineID,
            CurrentQuest = questId,
        };

        //Create Quest Progress
        QuestList.Quest quest = questList.GetQuest(newQuestSaveData.CurrentQuest);
        Dictionary<string, string> demands = new Dictionary<string, string>();
        foreach (var demand in quest.Demands)
        {
            demands.Add(demand.Key, CheckAmountHasITemInTreasury(demand.Key).ToString());
        }

        SetQuestSaveData(QUEST_TABLE_NAME, questList.QuestLineID, QUEST_VALUE_NAME, newQuestSaveData);
        SetDictionaryString(PROGRESS_TABLE_NAME, questList.QuestLineID, DEMAND_VALUE_NAME, demands);
        return newQuestSaveData;
    }
    ItemLocation treasuryLocation;
    /// <summary>
    /// Counts treasury item entries whose Id equals itemID, not the amounts inside them; returns 0
    /// while PlayerManager.Inst is null.
    /// </summary>
    int CheckAmountHasITemInTreasury(string itemID)
    {
        if (PlayerManager.Inst != null)
        {
            return PlayerManager.Inst.Inventory.GetItemInLocation(treasuryLocation).FindAll(x=>x.Id == itemID).Count;
        }
        return 0;
    }

    public void SetQuestNotificationKey(string questLineId, List<string> notificationKey)
    {
        // Keys are stored only for important quest lines; with no QuestManager instance the check
        // is skipped and they are stored anyway.
        if (QuestManager.Inst != null && QuestManager.Inst.IsQuestImportant(questLineId) == false)
        {
            return;
        }
        SetStringList(PROGRESS_TABLE_NAME, questLineId, NOTI_KEY_VALUE_NAME, notificationKey);
    }

    /// <summary>
    /// Adds addingAmount to itemId's progress in every quest line that demands it, then decides
    /// completion for that line.
    /// </summary>
    public void UpdateProgressQuestItem(string itemId, int addingAmount = 1)
    {
        ICollection<string> entriesList = GetEntryList(PROGRESS_TABLE_NAME);
        foreach (string questProgress in entriesList)
        {
            Dictionary<string, string> progress = GetDictionaryString(PROGRESS_TABLE_NAME, questProgress, DEMAND_VALUE_NAME);
            if (progress.ContainsKey(itemId))
            {
                // Convert.ToInt32 throws on a stored count that is not integer text.
                int progressData = Convert.ToInt32(progress[itemId]);
                progressData += addingAmount;
                progress[itemId] = progressData.ToString();
                //Check is Quest Complete
                bool isCompleted = true;
                // A line counts as complete unless some demand still reads exactly "0" and the
                // treasury has no entry of that item. Example: {ore:"1", gem:"0"} with no gem in
                // the treasury is incomplete, and one gem entry there makes it complete.
                foreach (var itemDemand in progress)
                {
                    int amountHasItemInTreasury = CheckAmountHasITemInTreasury(itemDemand.Key);
                    if (itemDemand.Value == "0" && amountHasItemInTreasury == 0)
                    {
                        isCompleted = false;
                    }
                }
                //If this is important quest -> show Notification
                if (isCompleted && QuestManager.Inst.IsQuestImportant(questProgress))
                {
                    List<string> notiKeys = GetStringList(PROGRESS_TABLE_NAME, questProgress, NOTI_KEY_VALUE_NAME);
                    if(notiKeys != null)
                        GUINotificationManager.Inst.AddQuestCompleteNotify(notiKeys);
                }
            }
        }
    }

    /// <summary>
    /// TRIGGER TYPE: ENCOUNTER -> NOT CULTIVATE
    /// This function mark quest complete
    /// This could be call automatically when encountered (like Story Quest) or others (like Daily Mission Quest)
    /// </summary>
    /// <param name="questList"> the quest line</param>
    /// <param name="questId"> current id of the quest will be marked</param>
    public void MarkNewQuestComplete(QuestList questList, int questId)
    {
        QuestSaveData curQuest = GetQuestSaveByID(questList.QuestLineID);
        if (curQuest != null)
        {
            // Moves to the step after questId; reaching QuestCount either ends or wraps the line.
            // Example: with 5 quests, questId 4 gives 5, so the repeat point is consulted.
            curQuest.CurrentQuest = questId + 1;

            // If exceed max number of quest
            if ((curQuest.CurrentQuest) >= questList.QuestCount())
            {
                //check repeating quest and get repeatable point
                int repeatablePoint = QuestManager.Inst.GetRepeatingPoint(questList.QuestLineID);

                //If dont have any point return there isn't any repeating upcoming
                if (repeatablePoint == -1)
                {
                    // With no repeat point, only the progress entry is removed; the QuestSaveData
                    // entry stays, with CurrentQuest past the last quest.
                    RemoveEntry(PROGRESS_TABLE_NAME, questList.QuestLineID);
                    return;
                }
                else
                {
                    curQuest.CurrentQuest = repeatablePoint;
                    // Set reset countdown time (if any)
                    int countdownTime = QuestManager.Inst.GetCountdownTime(questList.QuestLineID);
                    if (countdownTime > 0)
                    {
                        DateTime curEraTime = ServerTime.Inst.GetEraDateTime();
                        // The countdown is in hours from the server era time and is stored as
                        // ticks; e.g. 24 stores era time plus one day.
                        curEraTime = curEraTime.AddHours(countdownTime);
                        curQuest.CountdownTimeStamp = curEraTime.Ticks;
                    }
                }
            }
            //Create Quest Progress
            QuestList.Quest quest = questList.GetQuest(curQuest.CurrentQuest);
            Dictionary<string, string> demands = new Dictionary<string, string>();
            foreach (var demand in quest.Demands)
            {
                // Unlike in AddNewQuestLineData, the next step's demands start at 0 rather than at
                // current treasury counts.
                demands.Add(demand.Key, "0");
            }
            SetDictionaryString(PROGRESS_TABLE_NAME, questList.QuestLineID, DEMAND_VALUE_NAME, demands);
        }
        else
        {
            Debug.LogError("No quest line : id " + questList.QuestLineID + " in player data");
        }
    }

    public void RemoveQuestNotify(string questLineID)
    {
        List<string> notificationKeys = GetStringList(PROGRESS_TABLE_NAME, questLineID, NOTI_KEY_VALUE_NAME);
        // Removes Location and Officer notifications of subtype Quest whose key lists contain all
        // of this line's keys.
        PlayerManager.Inst.Notification.RemoveAllMatchKeyNotify(GUINotificationManager.NotifyType.Location, GUINotificationManager.NotifySubType.Quest, notificationKeys);
        PlayerManager.Inst.Notification.RemoveAllMatchKeyNotify(GUINotificationManager.NotifyType.Officer, GUINotificationManager.NotifySubType.Quest, notificationKeys);
    }

    // Functions ---------------------------------------------------------------------
    public QuestSaveData GetQuestSaveByID(string questLineId)
    {
        // Returns null when the quest line has no entry.
        if (IsDatabaseContainEntry(QUEST_TABLE_NAME, questLineId))
        {
            return GetQuestSaveData(QUEST_TABLE_NAME, questLineId, QUEST_VALUE_NAME);
        }
        return null;
    }

    public void UpdateDemandItemQuests(string itemId)
    {
        ICollection<string> entryList = GetEntryList(PROGRESS_TABLE_NAME);
        foreach (string entry in entryList)
        {
            Dictionary<string, string> questProgress = GetDictionaryString(PROGRESS_TABLE_NAME, entry, DEMAND_VALUE_NAME);
        }
    }

    public List<QuestSaveData> GetAllPlayerQuestSave()
    {
        List<QuestSaveData> questDatas = new List<QuestSaveData>();

        // Gives an empty list when the quest table is absent, otherwise one element per quest line
        // entry.
        ICollection<string> questSaveIDs = GetEntryList(QUEST_TABLE_NAME);
        if (questSaveIDs != null)
        {
            foreach (var qSave in questSaveIDs)
            {
                questDatas.Add(GetQuestSaveByID(qSave));
            }
        }
        return questDatas;
    }

    public override void CreateDefault()
    {
        Clear();
        // Both tables are recreated empty after the clear.
        AddDatabaseTable(QUEST_TABLE_NAME);
        AddDatabaseTable(PROGRESS_TABLE_NAME);
        SetDataChanged();
    }

    #region REGISTER FROM ITEM CONTROLLER
    /// <summary>
    /// These queues live only in memory and are not written through the save tables; the Contains
    /// checks keep each ItemSaveData at most once, compared by Equals.
    /// </summary>
    List<ItemSaveData> itemIDsInWaitAdding = new List<ItemSaveData>();
    List<ItemSaveData> itemIDsInWaitRemoving = new List<ItemSaveData>();

    public void RegisterToProcessItemMarker(PlayerData.Inventory.ItemSaveData itemSaveData)
    {
        if(itemIDsInWaitAdding.Contains(itemSaveData) == false)
        {
            itemIDsInWaitAdding.Add(itemSaveData);
        }
    }

    public void RemoveItemFromAddingList(PlayerData.Inventory.ItemSaveData itemSaveData)
    {
        if(itemIDsInWaitAdding.Contains(itemSaveData))
        {
            itemIDsInWaitAdding.Remove(itemSaveData);
        }
    }

    public void RegisterToRemoveItemMarker(ItemSaveData itemSave)
    {
        if(itemIDsInWaitRemoving.Contains(itemSave) == false)
        {
            itemIDsInWaitRemoving.Add(itemSave);
        }
    }

    public void RemoveItemFromRemovingList(ItemSaveData itemSaveData)
    {
        if (itemIDsInWaitRemoving.Contains(itemSaveData))
        {
            itemIDsInWaitRemoving.Remove(itemSaveData);
        }
    }

    public List<ItemSaveData> GetItemIDsWaitingForProcess()
    {
        // Returns the live list, so changes made by callers affect the queue.
        return itemIDsInWaitAdding;
    }

    public List<ItemSaveData> GetItemIdsWaitingForRemoving()
    {
        return itemIDsInWaitRemoving;
    }
    #endregion
}
