/*
 * Tests merchant price rules against item, store and airframe rows written into a headless game
 * data center. The fixture adds the table managers after the data center that they read. Item and
 * Store add rows, and the tests price them through MerchantExtension's static methods. The restock
 * tests work on weekday lists alone and need no fixture.
 */
using System;
using System.Collections.Generic;
using GameData.Item;
using Xunit;

// Merchant prices (buying, selling to a store with its purchase bias, ships) and restock days.
public class EconomyFixture : IDisposable
{
    public readonly GameDataCenter gdc;

    public EconomyFixture()
    {
        gdc = Stage.Center<GameDataCenter>("gameitem", "store", "airframe", "ship_default");
        Stage.Add<GameItemManager>();
        Stage.Add<StoreManager>();
        Stage.Add<AirframesManager>();
        Stage.Add<ShipDefaultDataManager>();
        Stage.Add<AirshipManager>();
    }

    /// <summary>
    /// Adds an item row with its median price, subtype and type, and the type goes in through
    /// AddData as an ItemEnumType value.
    /// </summary>
    public void Item(string id, ItemTypes type, int price, string subType = "")
    {
        gdc.SetInt("gameitem", id, "ItemTable", "MedianPrice", price);
        gdc.SetString("gameitem", id, "ItemTable", "SubType", subType);
        Stage.Db(gdc, "gameitem").AddData("ItemTable", id, "Type", new ItemEnumType { ItemType = type });
    }

    // A store that buys item "wine" at +50 %, subtype "Spice" at +20 %, type Goods at -10 %, airframe 7 at +30 %.
    public void Store(string id)
    {
        gdc.SetStringList("store", id, "StoreData", "PurchaseIDTable", new List<string> { "wine" });
        gdc.SetFloatList("store", id, "StoreData", "PurchaseIDOffset", new List<float> { 50f });
        // Types and subtypes share one table and are paired by position with the offsets, so Goods
        // gets -10 and Spice gets +20.
        gdc.SetStringList("store", id, "StoreData", "PurchaseTypeAndSubTypeTable", new List<string> { "Goods", "Spice" });
        gdc.SetFloatList("store", id, "StoreData", "PurchaseTypeOffset", new List<float> { -10f, 20f });
        gdc.SetIntList("store", id, "StoreData", "PurchaseAirframeIDTable", new List<int> { 7 });
        gdc.SetFloatList("store", id, "StoreData", "PurchaseAirframeIDOffset", new List<float> { 30f });
    }

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class EconomyTests
{
    [Fact]
    public void BuyPriceIsTheMedianMovedByTheOfferAndTraitPercent()
    {
        using var f = new EconomyFixture();
        f.Item("rope", ItemTypes.Goods, 200);
        // 180 is 200 less 10 %, with the offer's -15 and the trait's +5 summed first; multiplying
        // the two factors would give 178.5 instead.
        Assert.Equal(180, MerchantExtension.GetBuyPrice("rope", ItemQuality.I, ItemCondition.Regula, -15f, 5f));
    }

    [Fact]
    public void SellPriceTakesTheStoreBiasByItemThenSubtypeThenType()
    {
        using var f = new EconomyFixture();
        f.Store("s1");
        f.Item("wine", ItemTypes.Goods, 100, "Spice");
        f.Item("pepper", ItemTypes.Goods, 100, "Spice");
        f.Item("rope", ItemTypes.Goods, 100);
        f.Item("ore", ItemTypes.Material, 100);

        // The local helper fixes the store, the Goods type, quality I, condition Regula and zero
        // extra offsets, so only the store bias moves the price.
        int Sell(string id) => MerchantExtension.GetSellPrice("s1", id, ItemTypes.Goods, ItemQuality.I, ItemCondition.Regula, 0f, 0f, 0);
        // Each item's median is 100. Wine matches by id (+50) for 150, and pepper has no id match,
        // so its Spice subtype (+20) wins over Goods for 120. Rope has no subtype, so it falls
        // back to Goods (-10) for 90.
        Assert.Equal(150, Sell("wine"));
        Assert.Equal(120, Sell("pepper"));
        Assert.Equal(90, Sell("rope"));
        // Material has no entry in the store's tables, so the median passes through unchanged.
        Assert.Equal(100, MerchantExtension.GetSellPrice("s1", "ore", ItemTypes.Material, ItemQuality.I, ItemCondition.Regula, 0f, 0f, 0));
        // A type match is enough for the merchant to want an item, while an item with no match in
        // any table is not wanted.
        Assert.True(MerchantExtension.IsMerchantNeed("s1", "rope", ItemTypes.Goods, 0));
        Assert.False(MerchantExtension.IsMerchantNeed("s1", "ore", ItemTypes.Material, 0));
    }

    [Fact]
    public void UnknownItemsSellForNothingAndOfficersForAFixedPrice()
    {
        using var f = new EconomyFixture();
        f.Store("s1");
        // No item row exists for id x, yet the Unknown type still prices at 0 and the Officer type
        // at a fixed 10000.
        Assert.Equal(0, MerchantExtension.GetSellPrice("s1", "x", ItemTypes.Unknown, ItemQuality.I, ItemCondition.Regula, 0f, 0f, 0));
        Assert.Equal(10000, MerchantExtension.GetSellPrice("s1", "x", ItemTypes.Officer, ItemQuality.I, ItemCondition.Regula, 0f, 0f, 0));
    }

    [Fact]
    public void ShipSellsAtItsFrameMedianWithTheStoreAirframeBias()
    {
        using var f = new EconomyFixture();
        f.Store("s1");
        f.gdc.SetInt("airframe", "7", "AirframesData", "MedianPrice", 1000);
        // Frame 3 sits at index 0 and frame 7 at index 1, so a lookup by list position can be told
        // apart from one by frame id.
        ShipDefaultDataManager.Inst.Ships = new List<ShipData> { new ShipData { FrameId = 3 }, new ShipData { FrameId = 7 } };

        Assert.Equal(1000, MerchantExtension.CalculateShipSellPrice(7));
        // The Tship_1 reference resolves to frame 7, whose median of 1000 plus the store's
        // airframe bias of +30 % gives 1300.
        Assert.Equal(1300, MerchantExtension.GetSellPrice("s1", "Tship_1", ItemTypes.Airframe, ItemQuality.I, ItemCondition.Regula, 0f, 0f, 0));
        // With no number after the prefix, no ship is found and the frame id is -1.
        Assert.Equal(-1, MerchantExtension.GetShipFrameIDFromRefID("Tship_", 0));
    }

    [Fact]
    public void RestockPicksTheNearestLaterWeekdayAndAFullWeekForTheSameDay()
    {
        // The list is unsorted on purpose, and the lookup must still find the nearest weekday
        // after the current one.
        var list = new List<RestockInterval> { RestockInterval.Friday, RestockInterval.Monday, RestockInterval.Wednesday };
        // From Monday, Monday itself is skipped and Wednesday is the next later day.
        Assert.Equal(RestockInterval.Wednesday, MerchantExtension.GetNextRestockInterval(list, DayOfWeek.Monday));
        // From Saturday no later day remains in the week, so the search wraps round to Monday.
        Assert.Equal(RestockInterval.Monday, MerchantExtension.GetNextRestockInterval(list, DayOfWeek.Saturday));
        // A restock day equal to today counts as a full week away, not zero days.
        Assert.Equal(7, MerchantExtension.GetDiffRestockDay(RestockInterval.Monday, DayOfWeek.Monday));
        // Friday to Monday spans the weekend: Saturday, Sunday, Monday, which is 3 days.
        Assert.Equal(3, MerchantExtension.GetDiffRestockDay(RestockInterval.Monday, DayOfWeek.Friday));
    }
}
