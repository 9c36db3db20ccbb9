/*
 * Sets up account-level loadout data for a player. It checks that designed loadouts save to and
 * reload from the save directory, take free names, and keep a sorted airframe whitelist. The
 * constructor sets the three stored lists to empty ones so each test starts without loadouts.
 */
using System;
using System.Collections.Generic;
using GameData.ShipParts;
using Xunit;

// Job 50: PvP loadouts kept in the account data beside the save slots. The loadout shipyard scene
// is the ship editor's (job 29); what it stores and reloads runs headless.
[Collection("Game")]
public class LoadoutTests : IDisposable
{
    readonly PlayerManager pm;

    public LoadoutTests()
    {
        Stage.Center<AccountDataCenter>("Loadout");
        pm = Stage.Add<PlayerManager>();
        pm.InitSaveInfo();
        pm.Loadout.InitData("Loadout");
        Stage.Set(pm.Loadout, "loadoutShips", new List<ShipData>());
        Stage.Set(pm.Loadout, "loadoutShipDetails", new List<ShipDetailData>());
        Stage.Set(pm.Loadout, "whiteListAirframeIDs", new List<int>());
    }

    public void Dispose()
    {
        // AutoSave writes to the save directory, so it is deleted to keep files from carrying over
        // into later tests.
        if (System.IO.Directory.Exists(pm.SaveInfo.saveDirectory)) System.IO.Directory.Delete(pm.SaveInfo.saveDirectory, true);
        Stage.Reset();
    }

    /// <summary>
    /// Creates a loadout with a weapon at (1, 2) followed by an engine at (0, 0) on the given
    /// frame.
    /// </summary>
    void Design(string origin, int frame)
    {
        var parts = new List<PartSaveData>
        {
            new PartSaveData { PartID = "gun", PosX = 1, PosY = 2, Type = PartTypes.Weapon },
            new PartSaveData { PartID = "engine", PosX = 0, PosY = 0, Type = PartTypes.Engine }
        };
        pm.Loadout.CreateNewLoadoutFromAirframeData(new ShipData { OriginId = origin, FrameId = frame, ShipCost = 500 }, new ShipDetailData(), parts);
    }

    [Fact]
    public void ADesignedLoadoutIsSavedAndReloadedWithItsPartsAndAirframe()
    {
        Design("loadout_0", 7);
        // AutoSave writes to the directory that Load then reads from.
        pm.Loadout.AutoSave();

        pm.Loadout.Load(pm.SaveInfo.saveDirectory);
        var ship = Assert.Single(pm.Loadout.AllLoadoutData());
        Assert.Equal("loadout_0", ship.OriginId);
        Assert.Equal(new List<int> { 7 }, pm.Loadout.AllWhitelistedAirframes());
        var parts = pm.Loadout.GetPartSaveDataList(0);
        // Parts come back in their saved order and keep their positions.
        Assert.Equal(new[] { "gun", "engine" }, parts.ConvertAll(p => p.PartID));
        Assert.Equal(2, parts[0].PosY);
    }

    [Fact]
    public void ANewLoadoutTakesTheFirstFreeNameAndARemovedOneStaysAsObsolete()
    {
        Design("loadout_0", 7);
        Design("loadout_1", 7);
        // loadout_0 and loadout_1 are taken, so the first free name is loadout_2.
        Assert.Equal("loadout_2", pm.Loadout.GenerateShipOriginName("loadout_"));
        // Two loadouts on frame 7 still add that frame only once.
        Assert.Single(pm.Loadout.AllWhitelistedAirframes());

        // The removed loadout stays at index 0, flagged obsolete, and only its parts list is
        // emptied.
        pm.Loadout.RemoveLoadoutByShipID(0);
        Assert.Equal(2, pm.Loadout.AllLoadoutData().Count);
        Assert.True(pm.Loadout.AllLoadoutData()[0].isObsolete);
        Assert.Empty(pm.Loadout.GetPartSaveDataList(0));
    }

    [Fact]
    public void AnAirframeIsWhitelistedOnceAndTheListStaysSorted()
    {
        pm.Loadout.AddAirframeToWhitelist(9);
        pm.Loadout.AddAirframeToWhitelist(3);
        pm.Loadout.AddAirframeToWhitelist(9);
        // The repeated 9 is ignored and the list is kept in ascending order.
        Assert.Equal(new List<int> { 3, 9 }, pm.Loadout.AllWhitelistedAirframes());
    }
}
