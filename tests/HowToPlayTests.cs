/*
 * Sets up a player's game session and notification data, then uses a scene-built HowToPlayPanel to
 * check that a page raises its how-to-play badge only on the first visit.
 */
using System;
using Xunit;

// Job 42: how-to-play pages. The first meeting of a page raises its badge once; the pages' display needs the scene.
[Collection("Game")]
public class HowToPlayTests : IDisposable
{
    readonly PlayerManager pm;

    public HowToPlayTests()
    {
        Stage.Center<PlayerDataCenter>("GameSession", "Notification");
        pm = Stage.Add<PlayerManager>();
        pm.GameSession.InitData("GameSession");
        pm.Notification.InitData("Notification");
    }

    public void Dispose() => Scene.Clear();

    /// <summary>
    /// Counts only the HowToPlay notifications of subtype Complete.
    /// </summary>
    int Badges => pm.Notification.GetNotificationCount(GUINotificationManager.NotifyType.HowToPlay, GUINotificationManager.NotifySubType.Complete);

    [Fact]
    public void APageRaisesItsBadgeTheFirstTimeOnly()
    {
        var help = Scene.Built<HowToPlayPanel>();
        help.AddNotifyIfFirstTime("Map");
        Assert.Equal(1, Badges);
        // The first visit records progress 1 for the page, and this is what blocks a second badge.
        Assert.Equal(1, pm.GameSession.GetUnlockPageProgress("Map"));

        GUINotificationManager.Inst.RemoveHowToplayNotify("Map", null);
        Assert.Equal(0, Badges);
        // The badge was removed, but Map's recorded progress means a second visit raises nothing,
        // while the unvisited Port page raises one.
        help.AddNotifyIfFirstTime("Map");
        Assert.Equal(0, Badges);
        help.AddNotifyIfFirstTime("Port");
        Assert.Equal(1, Badges);
    }
}
