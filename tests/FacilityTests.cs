/*
 * Tests warehouse free slots, the warehouse upgrade table and the per-port facility levels kept in
 * PortFacilities. It uses a World with a goods item, a resource item that stacks to 10 and a port
 * set up with id 100000 and name Sil. Free slots are cached per location and refreshed only by
 * RecalculateWarehouseData.
 */
using System;
using Facilities;
using GameData.Item;
using PlayerData.Inventory;
using Xunit;

// Port facilities: warehouse capacity by upgrade level, its upgrade requirements, and the stored levels.
public class FacilityFixture : IDisposable
{
    internal readonly World w = new World();

    public FacilityFixture()
    {
        w.Item("rope", ItemTypes.Goods);
        // Coal stacks to 10, so several adds can share one slot.
        w.Item("coal", ItemTypes.Resource, stack: 10);
        w.Port(100000, "Sil");
    }

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class FacilityTests
{
    [Fact]
    public void WarehouseFreeSlotsGrowWhenTheWarehouseIsUpgraded()
    {
        using var f = new FacilityFixture();
        var pf = f.w.pm.PortFacilities;
        f.w.pm.Inventory.Add("rope", LOCATION_TYPES.Warehouse, 100000);
        // No level is stored before the first recalculation.
        Assert.Equal(0, pf.GetWarehouseStorageUpgradeLevel("Sil"));

        pf.RecalculateWarehouseData(100000);
        // Recalculating raises the stored level to the table's start level of 1, and the one rope
        // takes one slot, leaving 1 free.
        Assert.Equal(1, pf.GetWarehouseStorageUpgradeLevel("Sil"));
        Assert.Equal(1, pf.GetPreCalculateWarehouseData(100000).availabelSlot);

        // The upgrade adds one level, but the cached count changes only after the next
        // recalculation, which then shows 3 free slots.
        pf.UpdateWarehouseStorageUpgradeTime("Sil");
        pf.RecalculateWarehouseData(100000);
        Assert.Equal(3, pf.GetPreCalculateWarehouseData(100000).availabelSlot);
    }

    [Fact]
    public void PartlyFilledStacksLeaveRoomForTheirItem()
    {
        using var f = new FacilityFixture();
        for (int i = 0; i < 3; i++) f.w.pm.Inventory.Add("coal", LOCATION_TYPES.Warehouse, 100000);
        f.w.pm.PortFacilities.RecalculateWarehouseData(100000);
        var data = f.w.pm.PortFacilities.GetPreCalculateWarehouseData(100000);
        // Three coal share one stack, so one slot is used and 7 more coal fit in it.
        Assert.Equal(1, data.availabelSlot);
        Assert.Equal(7, data.availbleStackByItemID["coal"]);
    }

    [Fact]
    public void UpgradeRequirementsAreReadPerLevel()
    {
        using var f = new FacilityFixture();
        var warehouse = PortFacilities.GetPortFacilitie("Sil").warehouseData;
        Assert.Equal(1, warehouse.StartLevel);
        // The upgrade lists are indexed by level, and ids are paired by position with amounts: 2
        // rope and 500 currency1.
        Assert.Equal(new[] { "rope", "currency1" }, warehouse.ExpansionItemID[1]);
        Assert.Equal(new[] { 2, 500 }, warehouse.ExpansionItemAmount[1]);
        // A port with no row yields an empty list rather than failing.
        Assert.Empty(PortFacilities.GetPortFacilitie("Nowhere").warehouseData.UpgradedValue);
    }

    [Fact]
    public void FacilityLevelsAreKeptPerPortAndFacility()
    {
        using var f = new FacilityFixture();
        var pf = f.w.pm.PortFacilities;
        // The facility starts at level 1 and the update raises it to 2. Facility 1 and the hangar
        // of another port stay at 0, which shows levels are kept per port and per facility id.
        pf.SetUpgradableFacilityUpgradeTime("Sil", 0, 1);
        pf.UpdateUpgradableFacilityUpgradeTime("Sil", 0);
        pf.UpdateHangarUpgradeTime("Sil");
        Assert.Equal(2, pf.GetUpgradableFacilityUpgradeTimeByFacilityId("Sil", 0));
        Assert.Equal(0, pf.GetUpgradableFacilityUpgradeTimeByFacilityId("Sil", 1));
        Assert.Equal(1, pf.GetHangarUpgradeTime("Sil"));
        Assert.Equal(0, pf.GetHangarUpgradeTime("Other"));
    }
}
