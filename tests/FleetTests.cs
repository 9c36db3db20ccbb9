/*
 * Adding a ship to the player runs against one shared setup: airframe 7 priced at 1000, a layout
 * with a gun part, and two default ships (frames 3 and 7). It also uses an empty airframe
 * whitelist. FleetFixture builds this world, and each test creates its own fixture in a using
 * block, so Dispose clears the scene when the test ends. The tests check that the added ship is
 * placed, equipped and whitelisted, and that it sells at the frame's median price. They also check
 * that opening a crew crate from the flagship's hold adds crew.
 */
using System;
using System.Collections.Generic;
using GameData.Item;
using GameData.ShipParts;
using PlayerData.Inventory;
using UnityEngine;
using Xunit;

// The player's ships: a new ship joins the roster at a port with its parts installed, and sells at its frame's price; a
// crew crate opened from the hold brings its crew aboard.
public class FleetFixture : IDisposable
{
    internal readonly World w = new World();

    public FleetFixture()
    {
        w.gdc.SetInt("airframe", "7", "AirframesData", "MedianPrice", 1000);
        Stage.Db(w.gdc, "shippart_layout").AddData("1", "0", "part", new PartSaveData { PartID = "gun", PosX = 2 });
        Stage.Add<ShipPartLayoutDataManager>();
        // Default ship index 1 is the one with frame 7.
        Stage.Add<ShipDefaultDataManager>().Ships = new List<ShipData> { new ShipData { FrameId = 3 }, new ShipData { FrameId = 7, ShipName = "Kite" } };
        Stage.Add<AirshipManager>();
        Stage.Add<AirframesManager>();
        Stage.Add<ServerTime>();
        w.Item("gun", ItemTypes.ShipPart);
        w.pm.Loadout.InitData("Loadout");
        // The whitelist starts empty, so any frame found in it afterwards was added by
        // AddNewShipToPlayer.
        Stage.Set(w.pm.Loadout, "whiteListAirframeIDs", new List<int>());
    }

    public void Dispose() => Scene.Clear();
}

[Collection("Game")]
public class FleetTests
{
    [Fact]
    public void ANewShipJoinsTheRosterAtThePortWithItsPartsInstalled()
    {
        using var f = new FleetFixture();
        var airship = f.w.pm.Airship;
        // Default ship 1 goes to the warehouse at location 5. As the first ship in the roster it
        // gets index 0.
        int index = airship.AddNewShipToPlayer(1, "", 5, LOCATION_TYPES.Warehouse);

        Assert.Equal(0, index);
        Assert.Equal(7, Assert.Single(airship.AllShipsData()).FrameId);
        Assert.Single(airship.AllAvailableShips());
        Assert.Equal(new ItemLocation(LOCATION_TYPES.Warehouse, 5), airship.AllShipDetailData()[0].Location);
        var part = Assert.Single(airship.GetShipPart(0));
        Assert.Equal("gun", f.w.pm.Inventory.GetItemSaveDataByUUID(part.UUID.ToString()).Id);
        // The installed gun is kept in the Ship location under the ship's index, not in its cargo.
        Assert.Single(f.w.pm.Inventory.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, 0)));
        Assert.Empty(f.w.pm.Inventory.GetShipCargoItems(0));
        Assert.Equal(new List<int> { 7 }, f.w.pm.Loadout.AllWhitelistedAirframes());
    }

    [Fact]
    public void AnOwnedShipSellsAtItsFramePrice()
    {
        using var f = new FleetFixture();
        f.w.pm.Airship.AddNewShipToPlayer(1);
        // Reference "default_x" at 0 resolves to frame 7, and its sell price equals the
        // MedianPrice of 1000 set in the fixture.
        Assert.Equal(7, MerchantExtension.GetShipFrameIDFromRefID("default_x", 0));
        Assert.Equal(1000, MerchantExtension.CalculateShipSellPrice(MerchantExtension.GetShipFrameIDFromRefID("default_x", 0)));
    }

    // A crew crate in the flagship's hold, opened as the fleet's supplies are: the crate leaves the hold and its crew comes
    // aboard the flagship.
    [Fact]
    public void ACrewCrateOpenedFromTheHoldBringsItsCrewAboard()
    {
        using var f = new FleetFixture();
        f.w.Item("consume_crew0", ItemTypes.Consumable, 100, 10);
        f.w.pm.Inventory.Add("consume_crew0", LOCATION_TYPES.Ship, f.w.pm.Profile.ActiveShip);
        var ship = Scene.Airship();
        ship.PerformanceSystem.TotalCrewCapacity = 1000;
        // Current crew capacity has only a backing field, so it is written directly to match the
        // total of 1000.
        Stage.Set(ship.PerformanceSystem, "<CurrentCrewCapacity>k__BackingField", 1000);
        var fleet = f.w.pm.Airship.FleetResource;
        fleet.InitializeFleet(new List<Airship> { ship });
        ship.ResourceSystem.SetFleetResource(fleet);
        // The fleet is given one crate to open.
        Stage.Set(fleet, "crewCrateAmount", 1);
        // These managers are added before the crate is opened. The icon group has an empty sprite
        // list and the localization manager an empty table.
        Stage.Add<FloatingTextManager>();
        Scene.Built<LocalizationManager>(("_dynamicLocalizedStringTable", new UnityEngine.Localization.LocalizedStringTable()));
        var icons = ScriptableObject.CreateInstance<IconSpriteGroup>();
        icons.sprites = new List<Sprite>();
        Stage.Set(Stage.Add<IconSpriteManager>(), "floatingTextGenericSprites", icons);
        Stage.Add<CameraManager>().MainCamera = Scene.Part<Camera>();

        fleet.ConsumeCrewCrate();
        // After the crate is opened the flagship holds 500 crew, and the crate is no longer in its
        // hold.
        Assert.Equal(500, ship.ResourceSystem.GetCurrentCrew());
        Assert.Empty(f.w.pm.Inventory.GetItemInLocation(new ItemLocation(LOCATION_TYPES.Ship, f.w.pm.Profile.ActiveShip)));
    }
}
