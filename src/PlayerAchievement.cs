/*
 * Tracks per-achievement progress against the default achievement list, writes it to the
 * Achievements entries keyed by APIKey, and reports completions through
 * SteamAchievements.SetAchievement. Load rebuilds AchievementDatabase.ProgressDataList from stored
 * data, while CreateDefault creates zeroed entries for achievements not yet stored. The two Check
 * methods walk the default achievements that require a given item and either add to or raise its
 * stored amount. They trigger an achievement once every one of its requirements is met, and they
 * refresh ProgressDataList only for keys it already holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayerData;
using Inventory = PlayerData.Inventory;

public class PlayerAchievement : BaseAccountManager
{
    public ProgressAchievementData OnGoingData;
    public override void Load(string path)
    {
        base.Load(path);
        // Clearing first lets the loop below add one entry per default achievement without
        // colliding with keys from an earlier load.
        AchievementDatabase.Inst.ProgressDataList.Clear();
        GetInProgressAchievementData();
    }

    public override void CreateDefault()
    {
        Clear();
        InitAchievementData();
    }

    void GetInProgressAchievementData()
    {
        foreach (var item in AchievementDatabase.Inst.DefaultAchievements())
        {
            var temp = GetProgressAchievementData(item.ApiKey, "Achievements", "APIKey");
            // The stored value may be null for an achievement with no saved progress; it is still
            // added under its key.
            AchievementDatabase.Inst.ProgressDataList.Add(item.ApiKey, temp);
        }
    }

    void InitAchievementData()
    {
        AchievementDatabase.Inst.ProgressDataList.Clear();
        var dataChanged = false;
        foreach (var item in AchievementDatabase.Inst.DefaultAchievements())
        {
            // Only achievements with no stored entry get a new one, so existing progress survives.
            if (!IsDatabaseContainEntry("Achievements", item.ApiKey))
            {
                AddNewProgressData(item);
                dataChanged = true;
            }
        }
        // AutoSave runs even when nothing changed; SetDataChanged runs only when at least one
        // entry was added.
        if (dataChanged) SetDataChanged();
        AutoSave();
    }

    ProgressAchievementData AddNewProgressData(AchievementData data)
    {
        // Copies each required item ID with amount 0, in the definition's order, so progress
        // starts at zero for every requirement.
        List<RequireItem> requireItems = new List<RequireItem>();
        for (int i = 0; i < data.RequireItems.Count; i++)
        {
            requireItems.Add(new RequireItem(data.RequireItems[i].ItemID, 0));
        }
        ProgressAchievementData newData = new ProgressAchievementData(data.ApiKey, requireItems, data.TriggerType, false);

        SetProgressAchievementData(newData.APIKey, "Achievements", "APIKey", newData);
        AchievementDatabase.Inst.ProgressDataList[newData.APIKey] = newData;
        return newData;
    }

    public bool CheckPlayerAchievementByType(string itemID, AchievementType triggerType, bool blockAutoSave = false)
    {
        bool result = false;
        foreach (var item in AchievementDatabase.Inst.DefaultAchievements())
        {
            if (item.TriggerType != triggerType) continue;

            if (!item.RequireItems.Any(x => x.ItemID == itemID)) continue;

            //check for OnGoing data in PlayerManager, if no data in OnGoing
            //Find data in database
            //         in database - set as OnGoing
            //         not in database - create new Entry
            //set ItemAmount to 1
            ProgressAchievementData onGoingData = GetProgressAchievementData(item.ApiKey, "Achievements", "APIKey");
            if (onGoingData != null)
            {
                // Already achieved entries are skipped and do not set result.
                if (onGoingData.IsAchieved) continue;

                // Adds one to the stored amount; e.g. a requirement of 3 with 2 recorded becomes 3
                // here, and the check below then completes the achievement.
                UpdateItemAmount(itemID, 1, ref onGoingData);
            }
            else
            {
                // With no stored entry yet, a zeroed one is created and stored first, then
                // receives its first unit.
                onGoingData = AddNewProgressData(item);
                UpdateItemAmount(itemID, 1, ref onGoingData);
            }

            //check if all requirements are achieved
            if (IsAllRequirementsAreAchieved(item, onGoingData) && !onGoingData.IsAchieved)
            {
                //All achieved
                TriggerAchievedAchievement(onGoingData, false);
            }
            var isExistCheck= AchievementDatabase.Inst.ProgressDataList.TryGetValue(onGoingData.APIKey, out var kv) && kv != null;
            if (isExistCheck)
            {
                AchievementDatabase.Inst.ProgressDataList[onGoingData.APIKey] = onGoingData;
            }
            // result becomes true for each matching achievement that was not already achieved,
            // whether or not it completed.
            result = true;
        }

        // The trigger above is called without a forced save, so this AutoSave is the method's only
        // save; callers updating several items can pass blockAutoSave and save once themselves.
        if (!blockAutoSave)
        {
            if (result)
            {
                SetDataChanged();
            }
            AutoSave();
        }
        return result;
        
    }

    // OverrideAmountFromItemLo - take the amount from the matching items in the treasury of the active ship instead of the amount parameter
    // The amount will be compare the require item data's amount before SETTING IT IN DATABASE
    // Ex. Parameter's amout = 5 compare to data's amount = 3 -> It will sets 5  // Parameter's amout = 3 compare to data's amount = 5 -> Nothing happen
    public bool CheckPlayerAchievementItemAmount(string itemID, int amount, bool OverrideAmountFromItemLo = false, bool blockAutoSave = false)
    {
        bool result = false;
        foreach (var item in AchievementDatabase.Inst.DefaultAchievements())
        {
            if (item.TriggerType != AchievementType.Item_Amount) continue;

            if (!item.RequireItems.Any(x => x.ItemID == itemID)) continue;

            ProgressAchievementData onGoingData = GetProgressAchievementData(item.ApiKey, "Achievements", "APIKey");

            // Recounts the item each iteration, skipping null entries, and overwrites the amount
            // parameter for every later achievement too.
            if (OverrideAmountFromItemLo)
                amount = PlayerManager.Inst.Inventory.GetItemInLocation(    new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Treasury, PlayerManager.Inst.Profile.ActiveShip))
                                                    .FindAll(x => x != null && x.Id == itemID)
                                                    .Count;

            if (onGoingData != null)
            {
                if (onGoingData.IsAchieved) continue;

                // replaceAmount keeps the larger of the old and new amounts instead of summing
                // them, so repeated calls with the same count do not inflate progress.
                UpdateItemAmount(itemID, amount, ref onGoingData, true);
            }
            else
            {
                onGoingData = AddNewProgressData(item);
                UpdateItemAmount(itemID, amount, ref onGoingData, true);
            }

            //If all achieved then trigger
            if (IsAllRequirementsAreAchieved(item, onGoingData) && !onGoingData.IsAchieved)
            {
                //All achieved
                TriggerAchievedAchievement(onGoingData, false);
                
            }
            result = true;
            var isExistCheck= AchievementDatabase.Inst.ProgressDataList.TryGetValue(onGoingData.APIKey, out var kv) && kv != null;
            if (isExistCheck)
            {
                AchievementDatabase.Inst.ProgressDataList[onGoingData.APIKey] = onGoingData;
            }
        }
        // Same save rule as the by-type check: blockAutoSave skips both the changed flag and
        // AutoSave.
        if (!blockAutoSave)
        { 
        if(result)
        {
            SetDataChanged();
        }
        AutoSave();
        }
        return result;
    }

    void UpdateItemAmount(string itemID, int amount, ref ProgressAchievementData target, bool replaceAmount = false)
    {
        // Stays -1 when the list had to be created, so the item is appended below.
        int idx = -1;
        if (target.RequireItems == null)
        {
            target.RequireItems = new List<RequireItem>();
        }
        else
        {
            idx = target.RequireItems.FindIndex(x => x.ItemID == itemID);
        }

        if (idx > -1)
        {
            if(replaceAmount)
            {
                // e.g. stored 2 with amount 4 becomes 4, while stored 4 with amount 4 stays
                // unchanged.
                if (amount > target.RequireItems[idx].ItemAmount)
                {
                    target.RequireItems[idx] = new RequireItem(itemID, amount);
                }
            }
            else
            {
                amount += target.RequireItems[idx].ItemAmount;
                target.RequireItems[idx] = new RequireItem(itemID, amount);
            }
            
        }
        else
        {
            // An item the entry does not track yet is appended, with the given amount as its
            // starting value.
            target.RequireItems.Add(new RequireItem(itemID, amount));
        }
        // Every call writes the entry back to storage, even when the replace path changed nothing.
        SetProgressAchievementData(target.APIKey, "Achievements", "APIKey", target);
    }

    public void TriggerCustomAchievementOnAPIKey(string apiKey)
    {
        ProgressAchievementData onGoingData = GetProgressAchievementData(apiKey, "Achievements", "APIKey");
        // Stored progress is triggered only if not yet achieved. With no stored entry, the key is
        // looked up among the default achievements, and an unknown key does nothing.
        if(onGoingData != null)
        {
            if(!onGoingData.IsAchieved)
            {
                TriggerAchievedAchievement(onGoingData);
            }
        }
        else
        {
            //check whether data with the APIKey exist in AchievementList - the list contain all achievements - if exist, return the list if not, return null
            var _data = AchievementDatabase.Inst.DefaultAchievements().Find(x => x.ApiKey == apiKey);
            if(_data != null)
            {
                // The new entry starts with zeroed requirements but is triggered regardless of
                // them.
                var newData = AddNewProgressData(_data);
                TriggerAchievedAchievement(newData);
            }
        }
    }

    void TriggerAchievedAchievement(ProgressAchievementData onGoingData, bool forceAutoSave = true)
    {
        // IsAchieved takes SetAchievement's return value, so a false result leaves the entry
        // unachieved and later calls will try again.
        onGoingData.IsAchieved = AirshipStoreManager.Inst.SteamAchievements.SetAchievement(onGoingData.APIKey);
        SetProgressAchievementData(onGoingData.APIKey, "Achievements", "APIKey", onGoingData);
        if (forceAutoSave) AutoSave(true);
    }

    public void OnTriggerAchievementSuccess() //will set state on PlayerManager from hidden to hidden(false)
    {
        if (OnGoingData == null) return;
        OnGoingData.IsAchieved = true;
        SetProgressAchievementData(PlayerManager.Inst.achievements.OnGoingData.APIKey, "Achievements", "APIKey", PlayerManager.Inst.achievements.OnGoingData);
        // Cleared so a repeated call returns at the guard above.
        OnGoingData = null;
        AutoSave(true);
    }


    bool IsAllRequirementsAreAchieved(AchievementData baseData, ProgressAchievementData onGoingData)
    {
        // Each requirement in the definition needs a progress entry of at least its amount. A
        // missing entry fails, extra progress items are ignored, and an empty requirement list
        // counts as met; e.g. needing A×3 and B×1 with progress A 3 and B 0 returns false at B.
        for (int i = 0; i < baseData.RequireItems.Count; i++)
        {
            int idx = -1;
            idx = onGoingData.RequireItems.FindIndex(x => x.ItemID == baseData.RequireItems[i].ItemID);
            if (idx != -1)
            {
                if (onGoingData.RequireItems[idx].ItemAmount < baseData.RequireItems[i].ItemAmount)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    public bool IsAchievementAlreadyAchieved(string apiKey)
    {
        ProgressAchievementData database = GetProgressAchievementData(apiKey, "Achievements", "APIKey");
        // A missing stored entry counts as not achieved.
        if (database != null) return database.IsAchieved;
        return false;
    }
}
