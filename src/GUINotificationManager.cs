/*
 * Keeps UI notification badges in step with the player's stored notification data. The data itself
 * lives in PlayerManager.Inst.Notification. This singleton keeps a registry of
 * AbstractNotifyableUI objects, indexed by type bit and subtype bit. Each add or remove helper
 * first changes the stored data, then calls TriggerAllDisplayNotify, which asks every registered
 * UI matching the given type and subtype bits to refresh itself. A UI is refreshed only after
 * AddNotifyableUI has registered it, and it should be removed with the same flags it had when
 * added. The quest helpers turn one quest into one notification per qualifying demand or reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuestSystem;
using UnityEngine;

public class GUINotificationManager
{
    /// <summary>
    /// Created on first access to Inst; the private constructor keeps it the only instance.
    /// </summary>
    private static GUINotificationManager instance;

    /// <summary>
    /// Each member is one bit, so a single call can target several categories at once, e.g.
    /// Treasury|Inventory = 1+2 = 3.
    /// </summary>
    [Flags]
    public enum NotifyType
    {
        Treasury=1<<0,
        Inventory=1<<1,
        Officer=1<<2,
        Location=1<<3,
        Ship=1<<4,
        HowToPlay = 1<<5,
    }

    /// <summary>
    /// Subtype bits combine the same way, e.g. Quest|Item|Facility = 1+4+32 = 37.
    /// </summary>
    [Flags]
    public enum NotifySubType
    {
        Quest = 1<<0,
        Profile =1<<1,
        Item=1<<2,
        Complete=1<<3,
        Detail = 1<<4,
        Facility = 1<<5,
    }

    /// <summary>
    /// Maps type bit to subtype bit to the UIs registered there. A UI with several bits set appears
    /// in every matching list, so one object can be reached by several paths.
    /// </summary>
    private Dictionary<NotifyType, Dictionary<NotifySubType, List<AbstractNotifyableUI>>> notifyableDict;
    /// <summary>
    /// Scratch list reused by TriggerAllDisplayNotify so that one UI is refreshed at most once per
    /// call; it is cleared at the start of each call.
    /// </summary>
    private List<AbstractNotifyableUI> checkingObjects;

    /// <summary>
    /// Every enum value is computed once here, so the loops below need not call Enum.GetValues each
    /// time.
    /// </summary>
    private NotifyType[] cacheNotifyType;
    private NotifySubType[] cacheNotifySubType;

    private GUINotificationManager()
    {
        notifyableDict = new Dictionary<NotifyType, Dictionary<NotifySubType, List<AbstractNotifyableUI>>>();
        checkingObjects = new List<AbstractNotifyableUI>();
        cacheNotifyType = Enum.GetValues(typeof(NotifyType)).Cast<NotifyType>().ToArray();
        cacheNotifySubType = Enum.GetValues(typeof(NotifySubType)).Cast<NotifySubType>().ToArray();
    }

    public static GUINotificationManager Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new GUINotificationManager();
            }
            return instance;
        }
    }


    /// <summary>
    /// Only reads stored data and never touches the UI registry; it returns false when there is no
    /// PlayerManager instance.
    /// </summary>
    public bool IsDisplayNotify(NotifyType type,NotifySubType subType,List<string> notifyKeys)
    {
        PlayerManager player = PlayerManager.Inst;

        if(player == null)
        {
            return false;
        }

        return player.Notification.IsNotificationExist(type,subType,notifyKeys);
    }

    /// <summary>
    /// Data is stored before the refresh, so the refreshed UIs already see the new notification.
    /// Does nothing when PlayerManager.Inst is null.
    /// </summary>
    public void AddDataAndTriggerNotify(NotifyType type, NotifySubType subType, List<string> notifyKeys)
    {
        PlayerManager player = PlayerManager.Inst;

        if (player == null)
        {
            return;
        }

        player.Notification.AddNotify(type,subType, notifyKeys);

        TriggerAllDisplayNotify(type, subType,notifyKeys);
    }

    public void RemoveDataAndTriggerNotify(NotifyType type,NotifySubType subType,List<string> notifyKeys)
    {
        // RemoveNotify receives only the type and the keys, not the subtype; the UIs are refreshed
        // only when it reports true.
        if (PlayerManager.Inst.Notification.RemoveNotify(type, notifyKeys) == true)
        {
            TriggerAllDisplayNotify(type, subType, notifyKeys);
        }
    }

    /// <summary>
    /// Visits every single type bit and subtype bit, and reads a UI list only when both bits are
    /// set in the arguments. The keys do not filter anything here; each matching UI gets
    /// TriggerDisplayNotify(null) and decides for itself. For example, Officer with Quest|Item
    /// reads lists [Officer][Quest] and [Officer][Item], and a UI registered in both is refreshed
    /// once.
    /// </summary>
    public void TriggerAllDisplayNotify(NotifyType type, NotifySubType subType,List<string> notifykeys)
    {
        checkingObjects.Clear();

        foreach (NotifyType checkType in cacheNotifyType)
        {
            if(IsNotifyTypeHasFlag(type,checkType) && notifyableDict.TryGetValue(checkType,out Dictionary<NotifySubType, List<AbstractNotifyableUI>> checkTypeValue))
            {
                foreach(NotifySubType checkSubType in cacheNotifySubType)
                {
                    if (IsNotifySubTypeHasFlag(subType, checkSubType) && checkTypeValue.TryGetValue(checkSubType,out List<AbstractNotifyableUI> infoUIs))
                    {
                        foreach (AbstractNotifyableUI infoUI in infoUIs)
                        {
                            if (checkingObjects.Contains(infoUI) == false)
                            {
                                // Null entries are skipped but still recorded, so each one is
                                // checked only once per call.
                                if (infoUI != null)
                                {
                                    infoUI.TriggerDisplayNotify(null);
                                }

                                checkingObjects.Add(infoUI);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the UI to every [type][subtype] list where both bits are set in its NotiType and
    /// NotifySubType, creating dictionaries and lists on demand. There is no duplicate check, so
    /// each add should be paired with exactly one RemoveNotifyableUI.
    /// </summary>
    public void AddNotifyableUI(AbstractNotifyableUI notifyableUI)
    {
        foreach (NotifyType type in cacheNotifyType)
        {
            if (IsNotifyTypeHasFlag(notifyableUI.NotiType, type) == true)
            {
                Dictionary<NotifySubType, List<AbstractNotifyableUI>> typeDict;

                if (notifyableDict.TryGetValue(type,out typeDict) == false)
                {
                    typeDict = new Dictionary<NotifySubType, List<AbstractNotifyableUI>>();

                    notifyableDict[type] = typeDict;
                }

                foreach (NotifySubType subtype in cacheNotifySubType)
                {
                    if(IsNotifySubTypeHasFlag(notifyableUI.NotifySubType,subtype) == true)
                    {
                        if(typeDict.ContainsKey(subtype) == false)
                        {
                            typeDict.Add(subtype,new List<AbstractNotifyableUI>());
                        }

                        typeDict[subtype].Add(notifyableUI);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the UI's current flags to find its lists, so those flags must match what they were at
    /// registration. Empty lists and dictionaries are left in place.
    /// </summary>
    public void RemoveNotifyableUI(AbstractNotifyableUI notifyableUI)
    {
        foreach (NotifyType type in cacheNotifyType)
        {
            if (IsNotifyTypeHasFlag(notifyableUI.NotiType, type) == true && notifyableDict.ContainsKey(type) == true)
            {
                var typeDict = notifyableDict[type];

                foreach (NotifySubType subtype in cacheNotifySubType)
                {
                    if (IsNotifySubTypeHasFlag(notifyableUI.NotifySubType, subtype) == true && typeDict.ContainsKey(subtype) == true)
                    {
                        typeDict[subtype].Remove(notifyableUI);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds one Officer notification with subtype Quest|Item for each entry, keyed [officerUUID,
    /// id], and each add refreshes the UIs. Demand and item-reward ids are added only when
    /// GameItemManager marks them Show; airship and officer rewards are always added.
    /// </summary>
    public void AddOfficerQuestNotify(string officerUUID, string questLineId, int questId)
    {
        QuestList questList = QuestManager.Inst.GetQuestListByID(questLineId);

        // A questId at or past QuestCount adds nothing.
        if (questId < questList.QuestCount())
        {
            QuestList.Quest quest = questList.GetQuest(questId);

            foreach (var demand in quest.Demands)
            {
                if (GameItemManager.Inst.GetVisibilityByID(demand.Key) == GameData.Item.ItemVisibility.Show)
                {
                    AddDataAndTriggerNotify(NotifyType.Officer, NotifySubType.Quest | NotifySubType.Item, new List<string>() { officerUUID, demand.Key });
                }
            }

            foreach (var itemRew in quest.ItemRewards)
            {
                if (GameItemManager.Inst.GetVisibilityByID(itemRew.Key) == GameData.Item.ItemVisibility.Show)
                {
                    AddDataAndTriggerNotify(NotifyType.Officer, NotifySubType.Quest | NotifySubType.Item, new List<string>() { officerUUID, itemRew.Key });
                }
            }

            foreach (var airshipReward in quest.AirshipRewards)
            {
                AddDataAndTriggerNotify(NotifyType.Officer, NotifySubType.Quest | NotifySubType.Item, new List<string>() { officerUUID, airshipReward });
            }

            foreach (var officerRrew in quest.OfficerRewards)
            {
                AddDataAndTriggerNotify(NotifyType.Officer, NotifySubType.Quest | NotifySubType.Item, new List<string>() { officerUUID, officerRrew.ToString() });
            }
        }
    }

    /// <summary>
    /// Does the same expansion for a facility quest, under Location with Quest|Item|Facility and
    /// keys [locationID, facilityType name, facilityID, id]. Quest lines that are not important are
    /// handed to the filter and add nothing.
    /// </summary>
    public void AddFacilityQuestNotify(string locationID, Facilities.FacilityTypes facilityType,string facilityID, string questLineId, int questId)
    {
        if (FilterAddingUnImportantQuestNotification(locationID, facilityType, facilityID, questLineId, questId))
        {
            return;
        }
        QuestList questList = QuestManager.Inst.GetQuestListByID(questLineId);

        if (questId < questList.QuestCount())
        {
            QuestList.Quest quest = questList.GetQuest(questId);

            foreach (var demand in quest.Demands)
            {
                if (GameItemManager.Inst.GetVisibilityByID(demand.Key) == GameData.Item.ItemVisibility.Show)
                {
                    AddDataAndTriggerNotify(NotifyType.Location, NotifySubType.Quest | NotifySubType.Item | NotifySubType.Facility, new List<string>() { locationID, facilityType.ToString(), facilityID, demand.Key });
                }
            }

            foreach (var itemRew in quest.ItemRewards)
            {
                if (GameItemManager.Inst.GetVisibilityByID(itemRew.Key) == GameData.Item.ItemVisibility.Show)
                {
                    AddDataAndTriggerNotify(NotifyType.Location, NotifySubType.Quest | NotifySubType.Item | NotifySubType.Facility, new List<string>() { locationID, facilityType.ToString(), facilityID, itemRew.Key });
                }
            }

            foreach (var airshipReward in quest.AirshipRewards)
            {
                AddDataAndTriggerNotify(NotifyType.Location, NotifySubType.Quest | NotifySubType.Item | NotifySubType.Facility, new List<string>() { locationID, facilityType.ToString(), facilityID, airshipReward });
            }

            foreach (var officerReward in quest.OfficerRewards)
            {
                AddDataAndTriggerNotify(NotifyType.Location, NotifySubType.Quest | NotifySubType.Item | NotifySubType.Facility, new List<string>() { locationID, facilityType.ToString(), facilityID, officerReward.ToString() });
            }

        }
    }

    /// <summary>
    /// For a quest line QuestManager marks as not important, it clears the facility's existing
    /// completion notification and its first reward and demand notifications, then returns true so
    /// the caller adds none. For an important line it returns false and has no side effects.
    /// Removals go straight to PlayerManager and do not refresh any UI.
    /// </summary>
    private static bool FilterAddingUnImportantQuestNotification(string locationID, Facilities.FacilityTypes facilityType,string facilityID, string questLineId, int questID)
    {
        if (QuestManager.Inst.IsQuestImportant(questLineId) == false)
        {
            //make the quest complete dissappear
            if (PlayerManager.Inst.Notification.IsNotificationExist(NotifyType.Location,
                    NotifySubType.Quest | NotifySubType.Complete | NotifySubType.Facility,
                    new List<string>() { locationID, facilityType.ToString(), facilityID }))
            {
                // Removes by type and the three facility keys only; no subtype is passed.
                PlayerManager.Inst.Notification.RemoveNotify(NotifyType.Location, new List<string>() { locationID, facilityType.ToString(), facilityID });
            }

            QuestList.Quest quest = QuestManager.Inst.GetQuestListByID(questLineId).GetQuest(questID);

            //make rew gui dissappear
            if (quest.ItemRewards.Keys.ToList().Count > 0)
            {
                //reward related info
                string rewItemId = quest.ItemRewards.Keys.ToList()[0];
                // Only the first item-reward key is checked, so other reward notifications for
                // this facility stay.
                if (PlayerManager.Inst.Notification.IsNotificationExist(NotifyType.Location, NotifySubType.Quest | NotifySubType.Item | NotifySubType.Facility, new List<string>() { locationID, facilityType.ToString(), facilityID, rewItemId }))
                {
                    PlayerManager.Inst.Notification.RemoveNotify(NotifyType.Location, new List<string>() { locationID, facilityType.ToString(), facilityID, rewItemId });
                }

            }

            if (quest.Demands.Keys.ToList().Count > 0)
            {
                //demand related info
                string demandItemId = quest.Demands.Keys.ToList()[0];
                // Likewise only the first demand key is checked.
                if (PlayerManager.Inst.Notification.IsNotificationExist(NotifyType.Location, NotifySubType.Quest | NotifySubType.Item | NotifySubType.Facility, new List<string>() { locationID, facilityType.ToString(), facilityID, demandItemId }))
                {
                    PlayerManager.Inst.Notification.RemoveNotify(NotifyType.Location, new List<string>() { locationID, facilityType.ToString(), facilityID, demandItemId });
                }
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// The number of keys picks the target. One key means an officer completion (Officer,
    /// Quest|Complete). Two or more mean a facility completion (Location, Quest|Complete|Facility),
    /// e.g. [locationID, facilityType, facilityID]. An empty list adds nothing.
    /// </summary>
    public void AddQuestCompleteNotify(List<string> notificationKeys)
    {

        if (notificationKeys.Count == 1)
        {
            AddDataAndTriggerNotify(GUINotificationManager.NotifyType.Officer, NotifySubType.Quest | NotifySubType.Complete, notificationKeys);
        }
        else if (notificationKeys.Count > 1)
        {
            AddDataAndTriggerNotify(GUINotificationManager.NotifyType.Location, NotifySubType.Quest | NotifySubType.Complete | NotifySubType.Facility, notificationKeys);
        }
    }

    public void AddOfficerProfileNotify(List<string> notificationKeys)
    {
        AddDataAndTriggerNotify(NotifyType.Officer, NotifySubType.Profile, notificationKeys);
    }

    public void AddInventoryNotify(string itemID)
    {
        AddDataAndTriggerNotify(NotifyType.Inventory, NotifySubType.Item, new List<string> { itemID });
    }
    
    public void AddPartInventory(PartTypes partType, string itemID)
    {
        // Keyed [part type name, itemID], which keeps part notifications apart from plain
        // inventory ones keyed [itemID].
        AddDataAndTriggerNotify(NotifyType.Inventory, NotifySubType.Item, new List<string>() { partType.ToString(), itemID });
    }

    public void AddTeasuryNotify(string itemID,string lo)
    {
        if (string.IsNullOrEmpty(itemID))
        {
            return;
        }
        // The whitespace check also covers the empty case, so ids that are empty or whitespace
        // only are ignored.
        if (string.IsNullOrWhiteSpace(itemID))
        {
            return;
        }
        AddDataAndTriggerNotify(NotifyType.Treasury, NotifySubType.Item, new List<string> { itemID });
    }

    public void RemoveItemNotify(string itemID)
    {
        // Both type bits are set, so one call removes the item from Treasury and Inventory, and
        // the refresh visits the Item lists of both.
        RemoveDataAndTriggerNotify(NotifyType.Treasury| NotifyType.Inventory, NotifySubType.Item, new List<string> { itemID });
    }

    public void AddLocationNotification(string locationID)
    {
        AddDataAndTriggerNotify(NotifyType.Location,NotifySubType.Detail,new List<string> { locationID});
    }
    public void AddHowToplayNotify(string howToPlayPageName)
    {
        // How-to-play pages use the Complete subtype, keyed by page name alone.
        AddDataAndTriggerNotify(NotifyType.HowToPlay, NotifySubType.Complete, new List<string>() { howToPlayPageName});
    }
    
    public void RemoveHowToplayNotify(string howToPlayPageName,GameObject lo)
    {
      RemoveDataAndTriggerNotify(NotifyType.HowToPlay, NotifySubType.Complete, new List<string>() { howToPlayPageName });   
    }

    /// <summary>
    /// Turns a single-bit checkType into a HasFlag test on current. Any value that is not one
    /// defined bit, such as a combination, returns false. Example: current Treasury|Inventory gives
    /// true for Inventory and false for Officer.
    /// </summary>
    public static bool IsNotifyTypeHasFlag(NotifyType current, NotifyType checkType)
    {
        switch (checkType)
        {
            case NotifyType.Inventory:
                return current.HasFlag(NotifyType.Inventory);
            case NotifyType.Officer:
                return current.HasFlag(NotifyType.Officer);
            case NotifyType.Location:
                return current.HasFlag(NotifyType.Location);
            case NotifyType.Ship:
                return current.HasFlag(NotifyType.Ship);
            case NotifyType.HowToPlay:
			    return current.HasFlag(NotifyType.HowToPlay);

            case NotifyType.Treasury:
                return current.HasFlag(NotifyType.Treasury);
        }

        return false;
    }

    /// <summary>
    /// Same single-bit test for subtypes; a combined checkType such as Quest|Item returns false.
    /// </summary>
    public static bool IsNotifySubTypeHasFlag(NotifySubType current,NotifySubType checkType)
    {
        switch (checkType)
        {
            case NotifySubType.Quest:
                return current.HasFlag(NotifySubType.Quest);
            case NotifySubType.Profile:
                return current.HasFlag(NotifySubType.Profile);
            case NotifySubType.Item:
                return current.HasFlag(NotifySubType.Item);
            case NotifySubType.Complete:
                return current.HasFlag(NotifySubType.Complete);
            case NotifySubType.Detail:
                return current.HasFlag(NotifySubType.Detail);
            case NotifySubType.Facility:
                return current.HasFlag(NotifySubType.Facility);
        }

        return false;
    }
}
