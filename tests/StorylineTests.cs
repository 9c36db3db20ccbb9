/*
 * Checks storyline progress against in-memory game data: acts unlock once every listed item is
 * held, and the current act then moves to the next one. StorylineFixture writes two acts (A1 needs
 * key1 and key2, A2 needs key3), registers those three ids as key items, adds the storyline table
 * to the game session and then builds the storyline. Act can add further entries, but
 * CreateDefault must run again before the storyline sees them.
 */
using System;
using System.Collections.Generic;
using GameData.Item;
using PlayerData.Inventory;
using Xunit;

// Storyline progress: acts unlock when the player holds all their items, and the current act moves on.
public class StorylineFixture : IDisposable
{
    internal readonly World w = new World();
    public StoryLineManager story => StoryLineManager.Inst;

    public StorylineFixture()
    {
        // An unlock list is a single string whose item ids are separated by colons, so "key1:key2"
        // makes A1 need both keys.
        Act("0", "A1", "key1:key2");
        Act("1", "A2", "key3");
        foreach (var id in new[] { "key1", "key2", "key3" }) w.Item(id, ItemTypes.KeyItem);
        w.pm.GameSession.AddDatabaseTable(StoryLineManager.TableName);
        story.CreateDefault();
    }

    public void Act(string entry, string id, string unlockItems)
    {
        w.gdc.SetString("storyline", entry, StoryLineManager.TableName, "ActID", id);
        w.gdc.SetStringList("storyline", entry, StoryLineManager.TableName, "ActUnlockItemIds", new List<string> { unlockItems });
    }

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class StorylineTests
{
    [Fact]
    public void AnActUnlocksOnceAllItsItemsAreHeldAndTheNextBecomesCurrent()
    {
        using var f = new StorylineFixture();
        Assert.Equal("A1", f.story.currentAct.ActID);

        // Holding key1 alone leaves A1 locked and current; adding key2 unlocks it, and A2 becomes
        // current while its own session record stays locked.
        f.w.pm.Inventory.Add("key1", LOCATION_TYPES.Treasury, 0);
        Assert.False(f.story.currentAct.IsUnlockedAct);
        Assert.Equal("A1", f.story.currentAct.ActID);

        f.w.pm.Inventory.Add("key2", LOCATION_TYPES.Treasury, 0);
        Assert.Equal("A2", f.story.currentAct.ActID);
        Assert.True(f.w.pm.GameSession.GetStoryLineProgressViaActID("A1").IsUnlockedAct);
        Assert.False(f.w.pm.GameSession.GetStoryLineProgressViaActID("A2").IsUnlockedAct);
    }

    [Fact]
    public void AfterTheLastActUnlocksNoActIsCurrent()
    {
        using var f = new StorylineFixture();
        // The keys are checked in reverse order, so A2's key3 arrives while A1 is still current;
        // once all three have been seen, every act is unlocked and currentAct is null.
        foreach (var id in new[] { "key3", "key2", "key1" }) f.story.CheckUpdateStoryLineItem(id);
        Assert.Null(f.story.currentAct);
        Assert.All(f.story.GetStoryline(), a => Assert.True(a.IsUnlockedAct));
    }

    // A ship that meets one condition each of two later acts, both still locked, leaves the current act current.
    [Fact]
    public void AShipMeetingPartOfLaterActsLeavesTheCurrentAct()
    {
        using var f = new StorylineFixture();
        f.Act("2", "A3", "Tship_0:key1");
        f.Act("3", "A4", "Tship_0:key2");
        // The only default ship has FrameId 3, the id passed to CheckUpdateStorylineShipAcquire
        // below.
        Stage.Add<ShipDefaultDataManager>().Ships = new List<ShipData> { new ShipData { FrameId = 3 } };
        Stage.Add<AirshipManager>();
        // CreateDefault runs again so the storyline also reads A3 and A4, which were added after
        // the fixture built it.
        f.story.CreateDefault();
        f.story.CheckUpdateStorylineShipAcquire(3);
        Assert.Equal("A1", f.story.currentAct.ActID);
        // Besides currentAct itself, no act may carry the IsCurrentAct flag.
        Assert.DoesNotContain(f.story.GetStoryline(), a => a.IsCurrentAct && a != f.story.currentAct);
    }
}
