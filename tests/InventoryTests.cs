/*
 * Tests PlayerInventory over a World with one goods item and one currency item. It covers adding
 * to ship, treasury and warehouse locations, moving items between them, removal order, and
 * currency and item-count conditions. Add returns the new item's UUID, which moves and lookups are
 * keyed by.
 */
using System;
using PlayerData.Inventory;
using GameData.Item;
using Xunit;

// The player's inventory: items by location, moves between cargo and warehouse, removal order, currencies, item conditions.
public class InventoryFixture : IDisposable
{
    internal readonly World w = new World();
    public PlayerInventory inv => w.pm.Inventory;

    public InventoryFixture()
    {
        w.Item("rope", ItemTypes.Goods);
        w.Item("currency1", ItemTypes.Currency);
    }

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class InventoryTests
{
    [Fact]
    public void CargoMovedToAWarehouseLeavesTheShip()
    {
        using var f = new InventoryFixture();
        int uuid = f.inv.Add("rope", LOCATION_TYPES.Ship, 0);
        f.inv.Add("rope", LOCATION_TYPES.Ship, 0);
        Assert.Equal(2, f.inv.GetShipCargoItems(0).Count);

        // The move is keyed by UUID, so only that one rope leaves the ship.
        f.inv.MoveLocation(uuid, new ItemLocation(LOCATION_TYPES.Warehouse, 100000));
        Assert.Single(f.inv.GetShipCargoItems(0));
        // Warehouse items map each UUID to its item id.
        Assert.Equal("rope", f.inv.GetWarehouseItems(100000)[uuid]);
        // The received flag stays set after a move.
        Assert.True(f.inv.IsItemRecieved("rope"));
    }

    [Fact]
    public void RemovingFromCargoTakesTheTreasuryFirst()
    {
        using var f = new InventoryFixture();
        int onShip = f.inv.Add("rope", LOCATION_TYPES.Ship, 0);
        f.inv.Add("rope", LOCATION_TYPES.Treasury, 0);
        // Player totals span ship and treasury, which gives 2 rope here.
        Assert.True(f.inv.IsPlayerHasItem("rope", 2));
        Assert.False(f.inv.IsPlayerHasItem("rope", 3));

        // Removal takes the treasury rope first, leaving the ship's rope with its UUID unchanged.
        f.inv.RemoveItemFromCargo("rope", 1);
        Assert.Empty(f.inv.GetAllTreasuryItems());
        Assert.Equal(onShip, Assert.Single(f.inv.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, 0))).UUID);
        // Removing an item does not clear its received flag.
        Assert.True(f.inv.IsItemRecieved("rope"));
    }

    [Fact]
    public void UnsetCurrencyReadsMinus999AndCurrencyConditionsMeanAtLeast()
    {
        using var f = new InventoryFixture();
        // -999 marks a currency that was never set.
        Assert.Equal(-999, f.inv.GetCurrency("currency1"));
        f.inv.SetCurrency("currency1", 50);
        f.inv.AddCurrency("currency1", 20);
        f.inv.RemoveCurrency("currency1", 5);
        // 50 + 20 - 5 = 65.
        Assert.Equal(65, f.inv.GetCurrency("currency1"));
        // A currency condition means "at least", so ==10 holds with 65, while >=66 fails.
        Assert.True(f.inv.IsPlayerHasItemsInCondition("currency1==10"));
        Assert.False(f.inv.IsPlayerHasItemsInCondition("currency1>=66"));
    }

    [Fact]
    public void ItemConditionsCompareCountsAndAllMustHold()
    {
        using var f = new InventoryFixture();
        f.inv.Add("rope", LOCATION_TYPES.Ship, 0);
        f.inv.Add("rope", LOCATION_TYPES.Treasury, 0);
        // Spaces around the id and the operator are ignored.
        Assert.True(f.inv.IsPlayerHasItemsInCondition(" rope >= 2 "));
        // Conditions separated by | must all hold: 2 == 2 and 2 != 3.
        Assert.True(f.inv.IsPlayerHasItemsInCondition("rope==2|rope!=3"));
        Assert.False(f.inv.IsPlayerHasItemsInCondition("rope>2"));
        // The first part holds but 2 < 2 fails, so the whole condition fails.
        Assert.False(f.inv.IsPlayerHasItemsInCondition("rope<=2|rope<2"));
    }

    // An empty condition (a port's condition row emptied in the places tool) asks for nothing; one without an operator is not met.
    [Fact]
    public void AnEmptyItemConditionIsMetAndOneWithoutAnOperatorIsNot()
    {
        using var f = new InventoryFixture();
        Assert.True(f.inv.IsPlayerHasItemsInCondition(""));
        Assert.False(f.inv.IsPlayerHasItemsInCondition("rope"));
    }
}
