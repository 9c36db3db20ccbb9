/*
 * Builds the default achievement list from the "achievement" data through GameDataCenter, and
 * answers whether a key is marked achieved in ProgressDataList. Initialize must run before
 * DefaultAchievements returns anything, and each call rebuilds the list from scratch.
 */
using System.Collections.Generic;
using System.Text;
using Databox;
using Newtonsoft.Json;
using UnityEngine;

public class AchievementDatabase : MonoBehaviour
{
    public static AchievementDatabase Inst;

    readonly string refName = "achievement";

    [SerializeField] List<AchievementData> defaultAchievements = new();
    [SerializeField] public Dictionary<string, ProgressAchievementData> ProgressDataList = new();

    private void Awake()
    {
        // Each new instance overwrites Inst, so the last one awakened wins.
        Inst = this;
    }

    public void Initialize()
    {
        GameDataCenter.Inst.Load(refName);

        var entryList = GameDataCenter.Inst.GetEntryList(refName, "Achievements");
        defaultAchievements.Clear();

        // Each entry name of the Achievements table becomes that achievement's ApiKey.
        foreach (var entry in entryList)
        {
            var itemIDlist = GameDataCenter.Inst.GetStringList(refName, entry, "Achievements", "ItemID");
            var statAmountlist = GameDataCenter.Inst.GetIntList(refName, entry, "Achievements", "StatAmount");
            var triggertType = GameDataCenter.Inst.GetString(refName, entry, "Achievements", "TriggerType", "");

            List<RequireItem> requireItems = new();
            // ItemID and StatAmount are paired by position, so StatAmount needs at least as many
            // values as ItemID; extra amounts are ignored.
            for (int i = 0; i < itemIDlist.Count; i++)
            {
                requireItems.Add(new RequireItem(itemIDlist[i], statAmountlist[i]));
            }
            var ach = new AchievementData(entry, triggertType, requireItems);
            defaultAchievements.Add(ach);
        }
    }

    public List<AchievementData> DefaultAchievements()
    {
        // Returns the internal list, not a copy.
        return defaultAchievements;
    }

    public bool IsAchievementAlreadyTriggeredInDatabase(string apiKey)
    {
        if (ProgressDataList.ContainsKey(apiKey))
        {
            // A key that is absent or maps to null counts as not achieved.
            ProgressDataList.TryGetValue(apiKey, out var progress);
            if (progress != null)
            {
                return progress.IsAchieved;
            }
        }

        return false;
    }
}
