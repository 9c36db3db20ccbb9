/*
 * Tests LocalTimeManager's speed modes by reading the global Time.timeScale after each call, and
 * ServerTime's mapping from session time to time of day. The constructor puts a camera, player
 * airship and player manager on the Stage, clears the sound log and enables time at normal speed.
 * Dispose puts back normal speed, disables time and clears the scene, because the manager's state
 * and Time.timeScale outlive each test.
 */
using System;
using UnityEngine;
using Xunit;

// Job 10: the game clock and its speed control. The light that follows the time of day needs the scene.
[Collection("Game")]
public class ClockTests : IDisposable
{
    public ClockTests()
    {
        Stage.Add<CameraManager>().MainCamera = Scene.Part<Camera>();
        Stage.Add<PlayerManager>(Stage.Add<PlayerAirship>().gameObject);
        // Cleared so that the check for the stop sound only sees events posted during this test.
        AkSoundEngine.PostedEvents.Clear();
        LocalTimeManager.SetTimeEnable(true);
        LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, false);
    }

    public void Dispose()
    {
        // Going back to X1 before disabling time leaves Time.timeScale at 1 for the next test.
        LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1, false);
        LocalTimeManager.SetTimeEnable(false);
        Scene.Clear();
    }

    [Fact]
    public void PauseAndResumeGoBackToTheChosenSpeed()
    {
        // Speeding up gives a scale of 3; pausing sets 0 and posts the stop sound, and resuming
        // goes back to 3, not to 1.
        LocalTimeManager.SpeedUpTime(true);
        Assert.Equal(3f, Time.timeScale);
        LocalTimeManager.ToggleTimePause();
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains(AkSoundEngine.PostedEvents, e => e.eventName == "Play_GUI_Time_Stop");
        LocalTimeManager.ToggleTimePause();
        Assert.Equal(3f, Time.timeScale);
    }

    [Fact]
    public void SpeedKeysDoNothingWhileTimeIsDisabled()
    {
        LocalTimeManager.SetTimeEnable(false);
        // With time disabled, neither the speed switch nor the pause changes the scale, so it
        // stays at 1.
        LocalTimeManager.SwitchTimeSpeed();
        LocalTimeManager.ToggleTimePause();
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SwitchSpeedTogglesBetweenNormalAndTenTimes()
    {
        LocalTimeManager.SwitchTimeSpeed();
        Assert.Equal(10f, Time.timeScale);
        LocalTimeManager.SwitchTimeSpeed();
        Assert.Equal(1f, Time.timeScale);
        LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X0, false);
        // Starting from X0, which is stopped at scale 0, leaving travel or port brings the scale
        // back to 1.
        LocalTimeManager.SetTimeScaleForTravelAndPortTransitionOut();
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SessionTimeRunsTheEraClockThreeTimesFaster()
    {
        var clock = Stage.Add<ServerTime>();
        clock.ResetTime();
        // The era starts at 05:45; one hour of session is three hours of game time.
        Assert.Equal(8.75f, clock.GetTimeOfDay(TimeSpan.FromHours(1).Ticks), 3);
        Assert.Equal(TimeSpan.FromHours(1), clock.GetSessionDateTime());
    }
}
