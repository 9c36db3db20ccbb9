using System;
using UnityEngine;
using Xunit;

// Job 58: analytics and the store services. With no store client running, nothing is initialised
// and no achievement is set; analytics reports the running version.
[Collection("Game")]
public class PlatformTests : IDisposable
{
    public void Dispose() => Scene.Clear();

    [Fact]
    public void WithoutTheStoreClientAchievementsAreRefusedAndAnalyticsReportsTheVersion()
    {
        var steam = Scene.Part<AirshipSteamAchievements>();
        var store = Scene.Built<AirshipStoreManager>(("SteamAchievements", steam));
        Scene.Built<AnalyticsManager>();
        Engine.RunFrames(1);

        Assert.Same(store, AirshipStoreManager.Inst);
        Assert.False(SteamManager.Initialized);
        Assert.False(steam.SetAchievement("ACH_FIRST_VOYAGE"));
        Assert.Equal(Application.version, GameAnalyticsSDK.GameAnalytics.SettingsGA.Build[0]);
    }
}
