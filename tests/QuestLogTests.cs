/*
 * Drives QuestLogManager with quest items built on the fly. QuestItem marks an item as a quest-log
 * item and gives it an officer visual, and Tracked reads the profile's world-map tracking list.
 * Each test starts with an empty log and no TrackNewItem preference.
 */
using System;
using System.Collections.Generic;
using GameData.Item;
using UnityEngine;
using Xunit;

// Job 35: the quest log and the map's guide markers. Quest items join the log in priority order and
// are tracked on the world map while slots are free; the log panel and the markers need the scene.
[Collection("Game")]
public class QuestLogTests : IDisposable
{
    readonly World world = new World();
    readonly QuestLogManager log;

    public QuestLogTests()
    {
        // The TrackNewItem preference is cleared both here and in Dispose, because the second test
        // writes it.
        PlayerPrefs.DeleteKey("TrackNewItem");
        log = QuestLogManager.Inst;
        log.InitializeOnGameLoadInventory(new List<string>());
    }

    public void Dispose()
    {
        PlayerPrefs.DeleteKey("TrackNewItem");
        Stage.Reset();
    }

    ItemData QuestItem(string id, int officerVisual = -1)
    {
        world.Item(id, ItemTypes.Goods);
        world.gdc.SetBool("gameitem", id, "ItemTable", "IsQuestLogItem", true);
        world.gdc.SetInt("gameitem", id, "ItemTable", "OfficerVisualID", officerVisual);
        return GameItemManager.Inst.GetItemData(id);
    }

    List<string> Tracked => world.pm.Profile.WorldmapTrackingItemIDList;

    [Fact]
    public void NewQuestItemsAreLoggedInPriorityOrderAndTrackedWhileSlotsAreFree()
    {
        // Letters with priorities 0 to 5 take all six tracking slots. The orders item, added last
        // with priority 9 and officer visual 3, sorts first but finds no free slot.
        for (int i = 0; i < 6; i++) log.AddNewQuestLogItem(QuestItem("letter" + i), i);
        log.AddNewQuestLogItem(QuestItem("orders", 3), 9);

        Assert.Equal("orders", log.GetSortedQuestLogItemList()[0].Key);
        Assert.Equal(GuideMapIconType.GQ, log.GetQuestlogItemData("letter0").GuideMapIconType);
        Assert.Equal(6, Tracked.Count);
        Assert.False(log.GetQuestlogItemData("orders").IsTrackedInWorldmap);

        // Removing an item drops it from the tracking list as well as from the log.
        log.RemoveQuestLogItem(GameItemManager.Inst.GetItemData("letter0"));
        Assert.DoesNotContain("letter0", Tracked);
        Assert.False(log.ContainedItemID("letter0"));
    }

    [Fact]
    public void WithTrackingOffANewItemIsNeitherTrackedNorGuided()
    {
        // Turning tracking off stores 0 under TrackNewItem, and new items then go on the guide
        // blacklist instead of the tracking list.
        log.SetTrackingNewItem(false);
        log.AddNewQuestLogItem(QuestItem("map"), 1);
        Assert.Empty(Tracked);
        Assert.Contains("map", world.pm.Profile.BlackListedGuidLocationIDList);
        Assert.Equal(0, PlayerPrefs.GetInt("TrackNewItem"));
    }
}
