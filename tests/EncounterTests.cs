/*
 * Encounter data is read from the game data center's tables into RandomEncounterDataManager, and
 * EncounterManager decides when and which encounters are placed. Each test fills only the tables
 * it needs with Stage.Center, adds the managers that read them, and asserts on their lists or
 * answers. Dispose resets the stage, so no table or manager carries over to the next test.
 */
using System;
using System.Collections.Generic;
using Xunit;

// Job 11: random and scripted encounters. The encounter tables, the keys they wait for and the hour
// windows run headless; placing the encounters on the map needs the scene's prefabs. Job 55: the
// world map editor's save of an encounter (its panel and markers need the scene).
[Collection("Game")]
public class EncounterTests : IDisposable
{
    public void Dispose() => Stage.Reset();

    [Fact]
    public void EncountersAndSpectaclesAreReadFromTheirOwnTables()
    {
        // Only the two random tables exist here, so the manager reads encounters from one table
        // and spectacles from the other.
        var gdc = Stage.Center<GameDataCenter>("random_encounter", "random_spectacle");
        gdc.SetBool("random_encounter", "12", "RandomEncounterData", "Hostility", true);
        gdc.SetFloat("random_encounter", "12", "RandomEncounterData", "AreaRange", 800f);
        gdc.SetFloatList("random_encounter", "12", "RandomEncounterData", "Location", new List<float> { 1, 2, 3, 4, 5, 6 });
        gdc.SetInt("random_spectacle", "30", "RandomEncounterData", "FleetID", 4);

        var data = Stage.Add<RandomEncounterDataManager>();
        // One entry per table: the encounter comes only from random_encounter and the spectacle
        // only from random_spectacle.
        var encounter = Assert.Single(data.RandomEncounterDataList);
        Assert.Equal(12, encounter.Encounterid);
        Assert.True(encounter.Hostility);
        Assert.Equal(800f, encounter.Arearange);
        Assert.Equal(6, encounter.Location.Count);
        var spectacle = Assert.Single(data.RandomSpectacleDataList);
        Assert.Equal(4, spectacle.Fleetid);
        // Hostility was never set for the spectacle, so it reads as false.
        Assert.False(spectacle.Hostility);
    }

    /// <summary>
    /// At 08:45, an empty window is expected to spawn and 4 to 8 is not. The window 22 to 9 spawns,
    /// so a start later than its end runs past midnight, and equal bounds like 5 to 5 are expected
    /// to spawn too.
    /// </summary>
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

    [Fact]
    public void AnEncounterMovedInTheWorldMapEditorIsSavedToItsTableFile()
    {
        var gdc = Stage.Center<GameDataCenter>("random_encounter", "random_spectacle");
        // Pointing the table at a file under editor/ gives Save a place to write to.
        Stage.Db(gdc, "random_encounter").fileName = "editor/random_encounter.json";
        gdc.SetFloat("random_encounter", "12", "RandomEncounterData", "AreaRange", 800f);
        var encounter = Stage.Add<RandomEncounterDataManager>().RandomEncounterDataList[0];

        encounter.SetLocation(new List<float> { 62, -18, 10, 20, 30, 40 });
        encounter.SetArearange(1200f);
        encounter.Save();
        // Clearing the table first means the values read back can only have come from the saved
        // file.
        gdc.Clear("random_encounter");
        encounter.Load();

        // A fresh RandomEncounterData built from the table sees what Load brought back, not the
        // edited object in memory.
        var reread = new RandomEncounterData("random_encounter", "12");
        Assert.Equal(1200f, reread.Arearange);
        Assert.Equal(new List<float> { 62, -18, 10, 20, 30, 40 }, reread.Location);
    }

    // Random encounters that ask for one key among their key lists (here only the second list is set): the one whose key
    // the treasury holds is placed, the other is not.
    [Fact]
    public void AnEncounterWhoseKeyIsInASecondListWaitsForThatKey()
    {
        var w = new World();
        // Both spawned-encounter records start empty, so no encounter counts as already placed.
        w.pm.GameSession.SetAndSaveSpawnedEncounter(new Dictionary<int, DateTime>(), new Dictionary<int, DateTime>());
        w.Item("medal", GameData.Item.ItemTypes.KeyItem);
        w.pm.Inventory.Add("medal", PlayerData.Inventory.LOCATION_TYPES.Treasury, 0);
        var gdc = Stage.Center<GameDataCenter>("random_encounter", "random_spectacle", "scripted_encounter", "scripted_spectacle");
        // Encounter 12 waits for the medal the treasury holds, and encounter 13 for a seal that
        // nobody owns.
        foreach (var (id, key) in new[] { ("12", "medal"), ("13", "seal") })
        {
            gdc.SetFloatList("random_encounter", id, "RandomEncounterData", "Location", new List<float> { 1, 2, 3, 4, 5, 6 });
            gdc.SetStringList("random_encounter", id, "RandomEncounterData", "KeyItem1", new List<string> { key });
        }
        gdc.SetFloatList("random_spectacle", "30", "RandomEncounterData", "Location", new List<float> { 1, 2, 3, 4, 5, 6 });
        // Each scripted table holds one entry, and that entry is flagged isObsolete.
        foreach (var table in new[] { "scripted_encounter", "scripted_spectacle" }) gdc.SetBool(table, "60", "ScriptedEncounterData", "isObsolete", true);
        Stage.Add<RandomEncounterDataManager>();
        Stage.Add<ScriptedEncounterDataManager>();
        Stage.Add<ServerTime>();
        var encounters = Stage.Add<EncounterManager>();

        encounters.InitEncounterLocations();
        // Only the random battle encounters are checked, and only 12 is placed.
        Assert.Equal(new[] { 12 }, encounters.BattleRandomEncounters.Keys);
    }
}
