/*
 * Tests how officers gain experience, level up and are promoted, using a fixture that gives
 * officer row 0 an item requirement for a promotion and adds one such officer to the warehouse.
 * IncreaseOfficerPoint returns the officer's new level, and the tests read the saved officer back
 * by UUID to check the experience left over. Each test builds its own fixture and disposes it,
 * which resets the stage.
 */
using System;
using System.Collections.Generic;
using GameData.Item;
using GameData.Officers;
using PlayerData.Inventory;
using Xunit;

// Officers: experience and promotion, promotions that need items, where officers are kept.
public class OfficerFixture : IDisposable
{
    internal readonly World w = new World();
    public OfficerSaveData officer;

    public OfficerFixture()
    {
        // Only the step to level 3 needs items: two medals, the count the later tests add before
        // that promotion.
        w.gdc.SetStringList("officer_detail", "0", "OfficersData", "PromoteRequirements", new List<string> { "3-medal:2" });
        Stage.Add<OfficerDataManager>();
        w.Item("medal", ItemTypes.KeyItem);
        // Placed in warehouse 100000, where the move test expects to find no officer afterwards.
        officer = w.pm.Officers.Add(OfficersManager.Inst.GetOfficerData(0), LOCATION_TYPES.Warehouse, 100000, true);
    }

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class OfficerTests
{
    [Fact]
    public void ExperiencePromotesAndKeepsTheRemainder()
    {
        using var f = new OfficerFixture();
        Assert.Equal(1, f.officer.CurrentLevel);
        // Level 1 costs 5 experience, so 7 gives level 2 with 2 left over.
        Assert.Equal(2, f.w.pm.Officers.IncreaseOfficerPoint(f.officer.UUID, 7));
        var saved = f.w.pm.Officers.GetOfficerSaveByUUID(f.officer.UUID);
        Assert.Equal(2, saved.CurrentEXP);
        // An unknown UUID gives -1 instead of a level.
        Assert.Equal(-1, f.w.pm.Officers.IncreaseOfficerPoint("nobody", 7));
    }

    [Fact]
    public void ExperienceForSeveralLevelsPaysEachLevelInTurn()
    {
        using var f = new OfficerFixture();
        f.w.pm.Officers.SetOfficerLevelAndEXP(f.officer.UUID, 3, 0);
        // From level 3, the 70 pays two levels costing 60 in all and leaves 10.
        Assert.Equal(5, f.w.pm.Officers.IncreaseOfficerPoint(f.officer.UUID, 70));
        Assert.Equal(10, f.w.pm.Officers.GetOfficerSaveByUUID(f.officer.UUID).CurrentEXP);
    }

    [Fact]
    public void ExperienceForSeveralLevelsStopsAtALevelThatNeedsItems()
    {
        using var f = new OfficerFixture();
        // The 15 pays the 5 for level 2; the 10 left would reach level 3, but its medals are
        // missing, so it stays as experience.
        Assert.Equal(2, f.w.pm.Officers.IncreaseOfficerPoint(f.officer.UUID, 15));
        Assert.Equal(10, f.w.pm.Officers.GetOfficerSaveByUUID(f.officer.UUID).CurrentEXP);
    }

    [Fact]
    public void APromotionThatNeedsItemsWaitsForThemAndTakesThem()
    {
        using var f = new OfficerFixture();
        var officers = f.w.pm.Officers;
        officers.IncreaseOfficerPoint(f.officer.UUID, 5);
        Assert.Equal(2, officers.IncreaseOfficerPoint(f.officer.UUID, 10));
        var saved = officers.GetOfficerSaveByUUID(f.officer.UUID);
        // The experience for level 3 is there; only the medals are not.
        Assert.False(officers.CheckAllPromoteRequirementMet(saved));

        // One medal in the treasury and one on the ship together meet the requirement of two.
        f.w.pm.Inventory.Add("medal", LOCATION_TYPES.Treasury, 0);
        f.w.pm.Inventory.Add("medal", LOCATION_TYPES.Ship, 0);
        Assert.True(officers.CheckAllPromoteRequirementMet(saved));
        // This recalculation both promotes the officer and takes the medals out of the inventory.
        saved = officers.CalculateOfficerPoint(saved, true, false, true);
        Assert.Equal(3, saved.CurrentLevel);
        Assert.False(f.w.pm.Inventory.IsPlayerHasItem("medal", 1));
    }

    // Experience won (a battle's) that reaches a level whose items the player holds promotes and takes the items.
    [Fact]
    public void ExperienceThatReachesALevelWhoseItemsAreHeldTakesThem()
    {
        using var f = new OfficerFixture();
        f.w.pm.Inventory.Add("medal", LOCATION_TYPES.Treasury, 0);
        f.w.pm.Inventory.Add("medal", LOCATION_TYPES.Ship, 0);
        // One point short of level 3, so a single point reaches it.
        f.w.pm.Officers.SetOfficerLevelAndEXP(f.officer.UUID, 2, 9);
        Assert.Equal(3, f.w.pm.Officers.IncreaseOfficerPoint(f.officer.UUID, 1));
        Assert.False(f.w.pm.Inventory.IsPlayerHasItem("medal", 1));
    }

    // A new game whose design data gives no default officers: the roster loads empty, and saving a ship in the shipyard moves
    // the VIPs (none) to the flagship.
    [Fact]
    public void ARosterWithNoDefaultOfficersLoadsEmpty()
    {
        using var f = new OfficerFixture();
        var gdc = Stage.Center<GameDataCenter>("officer_save_default");
        Stage.Db(gdc, "officer_save_default").AddDatabaseTable("Officers");
        Stage.Add<OfficerSaveDefaultDataManager>();
        var officers = f.w.pm.Officers;
        // The load replaces the fixture's officer, so the roster is empty afterwards.
        officers.Load(f.w.pm.SaveInfo.saveDirectory + "Empty/");
        officers.ForceMoveVIPToFlagship();
        Assert.Empty(officers.GetAllOfficers());
    }

    [Fact]
    public void OfficersAreFoundWhereTheyWereMoved()
    {
        using var f = new OfficerFixture();
        var officers = f.w.pm.Officers;
        officers.MoveLocation(f.officer.UUID, new ItemLocation(LOCATION_TYPES.Ship, 1));
        Assert.Empty(officers.GetOfficerInLocation(LOCATION_TYPES.Warehouse, 100000));
        Assert.Equal(f.officer.UUID, Assert.Single(officers.GetOfficerInLocation(LOCATION_TYPES.Ship, 1)).UUID);
        officers.Remove(f.officer.UUID);
        Assert.Null(officers.GetOfficerSaveByUUID(f.officer.UUID));
    }
}
