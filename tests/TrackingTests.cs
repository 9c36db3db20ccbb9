/*
 * Checks item tracking: highlights register with ItemTrackingManager under an item id, and setting
 * or dropping the tracked id switches them on or off. The fixture's Highlight is a test double
 * that only records whether it is lit; its subscribe and destroy hooks do nothing, so the manager
 * alone decides what is registered.
 */
using System;
using System.Collections.Generic;
using Xunit;

// Item tracking: tracked items light every highlight registered for them, until it is untracked.
public class TrackingFixture : IDisposable
{
    internal readonly World w = new World();
    public readonly ItemTrackingManager tracking = Stage.Add<ItemTrackingManager>();

    public class Highlight : IItemHighlight
    {
        public string HighlightItemID { get; set; }
        public bool lit;
        public void SubToItemHighlightDict() { }
        public void OnDestroy() { }
        public void EnableHighlight() { lit = true; }
        public void DisableHighlight() { lit = false; }
    }

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class TrackingTests
{
    [Fact]
    public void TrackingAnItemLightsOnlyItsHighlightsUntilUntracked()
    {
        using var f = new TrackingFixture();
        var rope = new TrackingFixture.Highlight { HighlightItemID = "rope" };
        var ore = new TrackingFixture.Highlight { HighlightItemID = "ore" };
        // Both highlights are registered before any item is tracked, so tracking rope must tell
        // them apart by their ids.
        f.tracking.SupToTrackedUI(rope);
        f.tracking.SupToTrackedUI(ore);

        f.tracking.SetCurrentTrackedItemID("rope");
        Assert.True(rope.lit);
        Assert.False(ore.lit);
        Assert.True(f.tracking.IsTrackingItemID("rope"));

        // Untracking turns off the rope highlight that was lit and also clears the tracked state.
        f.tracking.UntrackItemID("rope");
        Assert.False(rope.lit);
        Assert.False(f.tracking.IsTrackingItemID("rope"));
    }

    [Fact]
    public void AReleasedHighlightIsTurnedOffAndNoLongerLit()
    {
        using var f = new TrackingFixture();
        var rope = new TrackingFixture.Highlight { HighlightItemID = "rope" };
        f.tracking.SupToTrackedUI(rope);
        f.tracking.SetCurrentTrackedItemID("rope");
        // Releasing a lit highlight turns it off, and tracking rope again does not light it, since
        // it is no longer registered.
        f.tracking.UnSubToTrackedUI(rope);
        Assert.False(rope.lit);
        f.tracking.SetCurrentTrackedItemID("rope");
        Assert.False(rope.lit);
    }
}
