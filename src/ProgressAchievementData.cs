/*
 * Holds one achievement as a serializable Databox record: its API key, the items it requires, what
 * triggers it and whether it is achieved.
 */
using Databox;
using System.Collections.Generic;

[System.Serializable]
public class ProgressAchievementData : DataboxType
{
    public string APIKey;
    public List<RequireItem> RequireItems = new List<RequireItem>();
    public AchievementType TriggerType;
    public bool IsAchieved;

    public ProgressAchievementData(string apiKey, List<RequireItem> items, AchievementType triggerType, bool isAchieved)
    {
        APIKey = apiKey;
        IsAchieved = isAchieved;
        RequireItems = items;
        TriggerType = triggerType;
    }
}
