/*
 * Holds one achievement definition: its key, a trigger type parsed from text, and the required
 * item IDs with amounts.
 */
using System;
using System.Collections.Generic;
using Databox;
using UnityEngine;

[Serializable]
public class AchievementData : DataboxType
{
    public string ApiKey;
    public AchievementType TriggerType;

    public List<RequireItem> RequireItems = new List<RequireItem>();

    public AchievementData(string apiKey, string triggerType, List<RequireItem> items)
    {
        ApiKey = apiKey;
        TriggerType = InventoryExtension.GetAchievementDataType(triggerType);
        // Keeps the caller's list itself, replacing the initial empty list.
        RequireItems = items;
    }
}

[Serializable]
public struct RequireItem
{
    public string ItemID;
    public int ItemAmount;

    public RequireItem(string id, int amount)
    {
        ItemID = id;
        ItemAmount = amount;
    }
}
