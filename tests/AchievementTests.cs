/*
 * Tests achievement progress against a fresh World built by the fixture, which writes the
 * achievement rows into the game data config, then initializes AchievementDatabase and loads saved
 * progress, then defines the items. Each test changes the player's inventory and reads the count
 * stored on the achievement's first required item. Disposing the fixture resets the Stage, so no
 * test sees another's world or progress. Because rows are only read in that setup, a test that
 * adds a row later repeats Initialize and Load.
 */
using System;
using System.Collections.Generic;
using GameData.Item;
using PlayerData.Inventory;
using Xunit;

// Achievements: progress counted from items gained and amounts held; unlocking goes through the store, which is not there.
public class AchievementFixture : IDisposable
{
    internal readonly World w = new World();
    public PlayerAchievement ach => w.pm.achievements;

    /// <summary>
    /// Rows must be written before Initialize, and Load must come after it, so the loaded progress
    /// has entries for these keys.
    /// </summary>
    public AchievementFixture()
    {
        Achievement("ACH_GEMS", "add_item", "gem", 2);
        Achievement("ACH_RICH", "item_amount", "currency1", 1000);
        AchievementDatabase.Inst.Initialize();
        ach.Load(w.pm.SaveInfo.saveDirectory);
        w.Item("gem", ItemTypes.Valuable);
        w.Item("currency1", ItemTypes.Currency);
    }

    /// <summary>
    /// Each row gets a single item and a single amount, so RequireItems[0] is the only requirement
    /// Progress needs to read.
    /// </summary>
    public void Achievement(string key, string trigger, string item, int amount)
    {
        w.gdc.SetStringList("achievement", key, "Achievements", "ItemID", new List<string> { item });
        w.gdc.SetIntList("achievement", key, "Achievements", "StatAmount", new List<int> { amount });
        w.gdc.SetString("achievement", key, "Achievements", "TriggerType", trigger);
    }

    /// <summary>
    /// GetProgressAchievementData gives null for a key it does not know (see the last test), so
    /// calling this with such a key throws.
    /// </summary>
    public int Progress(string key) => ach.GetProgressAchievementData(key, "Achievements", "APIKey").RequireItems[0].ItemAmount;

    public void Dispose() => Stage.Reset();
}

/// <summary>
/// xUnit runs the tests of one collection one after another, which matters here because Stage and
/// AchievementDatabase.Inst are shared.
/// </summary>
[Collection("Game")]
public class AchievementTests
{
    [Fact]
    public void ItemsGainedCountTowardsAnAchievementThatStaysLockedWithoutTheStore()
    {
        using var f = new AchievementFixture();
        Assert.Equal(0, f.Progress("ACH_GEMS"));
        // Each add counts once: two adds reach the target of 2, yet the achievement stays
        // unachieved even though its progress data exists.
        f.w.pm.Inventory.Add("gem", LOCATION_TYPES.Treasury, 0);
        f.w.pm.Inventory.Add("gem", LOCATION_TYPES.Treasury, 0);
        Assert.Equal(2, f.Progress("ACH_GEMS"));
        Assert.False(f.ach.IsAchievementAlreadyAchieved("ACH_GEMS"));
        Assert.True(AchievementDatabase.Inst.ProgressDataList.ContainsKey("ACH_GEMS"));
    }

    [Fact]
    public void AmountAchievementsKeepTheHighestAmountHeld()
    {
        using var f = new AchievementFixture();
        f.w.pm.Inventory.SetCurrency("currency1", 500);
        // The later, smaller amount does not lower the count: 500 then 300 keeps 500, which is
        // still short of the 1000 target.
        f.w.pm.Inventory.SetCurrency("currency1", 300);
        Assert.Equal(500, f.Progress("ACH_RICH"));
        // No gem was added in this test, so holding at least 5 fails.
        Assert.False(f.ach.CheckPlayerAchievementItemAmount("gem", 5));
    }

    // An achievement the saved progress has no entry for yet (added after that save) starts counting on its first item.
    [Fact]
    public void AnAchievementMissingFromTheLoadedProgressCountsItsFirstItem()
    {
        using var f = new AchievementFixture();
        f.Achievement("ACH_PEARLS", "add_item", "pearl", 5);
        // Initialize and Load run again so the new row is known to the database and missing from
        // the loaded progress.
        AchievementDatabase.Inst.Initialize();
        f.ach.Load(f.w.pm.SaveInfo.saveDirectory);
        f.w.Item("pearl", ItemTypes.Valuable);
        f.w.pm.Inventory.Add("pearl", LOCATION_TYPES.Treasury, 0);
        Assert.Equal(1, f.Progress("ACH_PEARLS"));
    }

    [Fact]
    public void ACustomTriggerForAnUnknownKeyRecordsNothing()
    {
        using var f = new AchievementFixture();
        // A key with no row leaves no progress data behind, and the custom trigger on an add_item
        // achievement does not unlock it either.
        f.ach.TriggerCustomAchievementOnAPIKey("ACH_NONE");
        Assert.Null(f.ach.GetProgressAchievementData("ACH_NONE", "Achievements", "APIKey"));
        f.ach.TriggerCustomAchievementOnAPIKey("ACH_GEMS");
        Assert.False(f.ach.IsAchievementAlreadyAchieved("ACH_GEMS"));
    }
}
