using System;
using System.Collections.Generic;
using Xunit;

// Job 11: random and scripted encounters. The encounter tables and the hour windows run headless;
// placing the encounters on the map needs the scene's prefabs.
[Collection("Game")]
public class EncounterTests : IDisposable
{
    public void Dispose() => Stage.Reset();

    [Fact]
    public void EncountersAndSpectaclesAreReadFromTheirOwnTables()
    {
        var gdc = Stage.Center<GameDataCenter>("random_encounter", "random_spectacle");
        gdc.SetBool("random_encounter", "12", "RandomEncounterData", "Hostility", true);
        gdc.SetFloat("random_encounter", "12", "RandomEncounterData", "AreaRange", 800f);
        gdc.SetFloatList("random_encounter", "12", "RandomEncounterData", "Location", new List<float> { 1, 2, 3, 4, 5, 6 });
        gdc.SetInt("random_spectacle", "30", "RandomEncounterData", "FleetID", 4);

        var data = Stage.Add<RandomEncounterDataManager>();
        var encounter = Assert.Single(data.RandomEncounterDataList);
        Assert.Equal(12, encounter.Encounterid);
        Assert.True(encounter.Hostility);
        Assert.Equal(800f, encounter.Arearange);
        Assert.Equal(6, encounter.Location.Count);
        var spectacle = Assert.Single(data.RandomSpectacleDataList);
        Assert.Equal(4, spectacle.Fleetid);
        Assert.False(spectacle.Hostility);
    }

    [Theory]
    [InlineData(new int[0], true)]
    [InlineData(new[] { 8, 18 }, true)]
    [InlineData(new[] { 4, 8 }, false)]
    [InlineData(new[] { 22, 9 }, true)]
    [InlineData(new[] { 5, 5 }, true)]
    public void AnEncounterSpawnsOnlyInsideItsHourWindow(int[] window, bool spawns)
    {
        var clock = Stage.Add<ServerTime>();
        clock.ResetTime();
        clock.GetTimeOfDay(TimeSpan.FromHours(1).Ticks); // 08:45
        var encounters = Stage.Add<EncounterManager>();
        Assert.Equal(spawns, encounters.IsTimeToSpawn(new List<int>(window)));
    }
}
