/*
 * Runs quest lines through PlayerQuests. QuestFixture writes two two-quest lines, stages the quest
 * data manager, the quest manager and server time, runs one frame, then creates the player's quest
 * data. Progress reads a line's demand counts as strings.
 */
using System;
using System.Collections.Generic;
using GameData.Item;
using PlayerData.Inventory;
using QuestSystem;
using UnityEngine;
using Xunit;

// Quests: accepting a line, progress on its demands, completing quests, the end of a line or its repeat with a countdown.
public class QuestFixture : IDisposable
{
    internal readonly World w = new World();
    public PlayerQuests quests => w.pm.Quests;

    public QuestFixture()
    {
        // The line ql has repeating point -1 and no countdown; daily repeats from quest 0 after 24
        // hours.
        Line("ql", -1, 0);
        Line("daily", 0, 24);
        Stage.Add<QuestListDataManager>();
        Stage.Add<QuestManager>();
        Stage.Add<ServerTime>();
        Engine.RunFrames(1);
        quests.CreateDefault();
        w.Item("rope", ItemTypes.Goods);
    }

    // A line of two quests: bring 2 rope, then 1 ore.
    void Line(string id, int repeatingPoint, int countdownHours)
    {
        w.gdc.SetInt("quest", id, "QuestData", "RepeatingPoint", repeatingPoint);
        w.gdc.SetInt("quest", id, "QuestData", "CountDownTime", countdownHours);
        // The quest rows are keyed "questlist:" plus the line id, with one row per quest index,
        // "0" and "1".
        Stage.Managed(w.gdc, "questlist", id);
        w.gdc.SetStringList("questlist:" + id, "0", "QuestList", "Demands", new List<string> { "rope", "2" });
        w.gdc.SetStringList("questlist:" + id, "1", "QuestList", "Demands", new List<string> { "ore", "1" });
    }

    public Dictionary<string, string> Progress(string line) => quests.GetDictionaryString("QuestProgress", line, "Demands");

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class QuestTests
{
    [Fact]
    public void AcceptedLineCountsTreasuryItemsAndEndsAfterItsLastQuest()
    {
        using var f = new QuestFixture();
        f.w.pm.Inventory.Add("rope", LOCATION_TYPES.Treasury, 0);
        var line = QuestManager.Inst.GetQuestListByID("ql");
        Assert.Equal(2, line.QuestCount());

        f.quests.AddNewQuestLineData(line);
        // Accepting the line counts the rope already in the treasury, which is 1 of the 2
        // demanded.
        Assert.Equal("1", f.Progress("ql")["rope"]);

        f.quests.MarkNewQuestComplete(line, 0);
        Assert.Equal(1, f.quests.GetQuestSaveByID("ql").CurrentQuest);
        // Completing quest 0 moves the line on, and progress switches to the ore demand, starting
        // at 0.
        Assert.Equal("0", f.Progress("ql")["ore"]);

        f.quests.MarkNewQuestComplete(line, 1);
        // After the last quest the progress entry is gone, but the line's save remains.
        Assert.False(f.quests.IsDatabaseContainEntry("QuestProgress", "ql"));
        Assert.NotNull(f.quests.GetQuestSaveByID("ql"));
    }

    [Fact]
    public void ARepeatingLineWrapsToItsRepeatPointWithACountdown()
    {
        using var f = new QuestFixture();
        var line = QuestManager.Inst.GetQuestListByID("daily");
        // The second argument starts daily at its second quest, index 1.
        f.quests.AddNewQuestLineData(line, 1);
        f.quests.MarkNewQuestComplete(line, 1);
        var save = f.quests.GetQuestSaveByID("daily");
        Assert.Equal(0, save.CurrentQuest);
        // Finishing the last quest wraps to quest 0 with a countdown of server era time plus 24
        // hours, in ticks, and the rope progress starts again at 0.
        Assert.Equal(ServerTime.Inst.GetEraDateTime().AddHours(24).Ticks, save.CountdownTimeStamp);
        Assert.Equal("0", f.Progress("daily")["rope"]);
    }

    [Fact]
    public void DeliveredItemsAddToTheProgressOfEveryLineThatDemandsThem()
    {
        using var f = new QuestFixture();
        f.quests.AddNewQuestLineData(QuestManager.Inst.GetQuestListByID("ql"));
        f.quests.AddNewQuestLineData(QuestManager.Inst.GetQuestListByID("daily"), 1);
        // The line ql is on its rope quest and daily on its ore quest. The ore call with no amount
        // counts 1, and daily gets no rope key because its current quest asks only for ore.
        f.quests.UpdateProgressQuestItem("rope", 2);
        f.quests.UpdateProgressQuestItem("ore");
        Assert.Equal("2", f.Progress("ql")["rope"]);
        Assert.Equal("1", f.Progress("daily")["ore"]);
        Assert.False(f.Progress("daily").ContainsKey("rope"));
    }
}
