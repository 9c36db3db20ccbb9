/*
 * Builds store st with two offers, 5 restockable rope and 2 ore that do not restock, restocked on
 * Mondays, and merchant m1 selling from it with an empty store condition. Stock is read through
 * CheckRestockAndGetSellItem while At moves ServerTime's eraTime forward from a fixed Wednesday
 * morning, so At(5) lands on the Monday restock day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameData.Item;
using Xunit;

// A merchant's offers: stock left after sales, restocked on the store's weekday for restockable offers only.
public class MerchantFixture : IDisposable
{
    internal readonly World w = new World();
    static readonly DateTime Wednesday = new DateTime(2026, 12, 16, 10, 0, 0);

    public MerchantFixture()
    {
        var store = Stage.Db(w.gdc, "store");
        // The offer lists are matched by position: rope is first and ore second in each of them.
        w.gdc.SetStringList("store", "st", "StoreData", "OfferTable", new List<string> { "rope", "ore" });
        w.gdc.SetIntList("store", "st", "StoreData", "AmountOffer", new List<int> { 5, 2 });
        w.gdc.SetFloatList("store", "st", "StoreData", "OfferPriceOffset", new List<float> { 0f, 0f });
        store.AddData("StoreData", "st", "OfferRestock", new BoolListType { Value = new List<bool> { true, false } });
        store.AddData("StoreData", "st", "OfferCondition", new ItemConditionEnumListType(new List<ItemCondition> { ItemCondition.Regula, ItemCondition.Regula }));
        store.AddData("StoreData", "st", "OfferQuality", new ItemQualityEnumListType(new List<ItemQuality> { ItemQuality.I, ItemQuality.I }));
        store.AddData("StoreData", "st", "InventoryRestockInterval", new RestockIntervalEnumListType(new List<RestockInterval> { RestockInterval.Monday }));
        store.AddData("StoreData", "st", "BudgetRestockInterval", new RestockIntervalEnumListType(new List<RestockInterval> { RestockInterval.Monday }));
        w.gdc.SetStringList("merchant", "m1", "MerchantData", "StoreID", new List<string> { "st" });
        w.gdc.SetStringList("merchant", "m1", "MerchantData", "StoreCondition", new List<string> { "" });
        w.Item("rope", ItemTypes.Goods);
        w.Item("ore", ItemTypes.Material);
        Stage.Add<StoreManager>();
        Stage.Add<MerchantManager>();
        Stage.Add<MerchantWorldManager>();
        Stage.Add<ServerTime>();
        // The clock is set before the first stock read.
        At(0);
    }

    public void At(int daysAfterWednesday) => Stage.Set(ServerTime.Inst, "eraTime", Wednesday.AddDays(daysAfterWednesday));

    public Dictionary<string, int> Stock() =>
        MerchantExtension.CheckRestockAndGetSellItem("m1", 100000, "Sil", 0, "").ToDictionary(o => o.RefID, o => o.AvailableAmount);

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class MerchantTests
{
    [Fact]
    public void SoldOffersComeBackOnTheRestockDayOnlyIfRestockable()
    {
        using var f = new MerchantFixture();
        Assert.Equal(5, f.Stock()["rope"]);
        // Two rope sales go on the restockable list, so rope shows 5 - 2 = 3, and the one ore sale
        // leaves 1.
        MerchantWorldManager.Inst.AddMerchantRestockableIDList("m1", "rope");
        MerchantWorldManager.Inst.AddMerchantRestockableIDList("m1", "rope");
        MerchantWorldManager.Inst.AddMerchantUnrestockableIDList("m1", "ore");
        Assert.Equal(3, f.Stock()["rope"]);
        Assert.Equal(1, f.Stock()["ore"]);

        // Four days on is Sunday, before the restock day, so the sold rope stays sold.
        f.At(4);
        Assert.Equal(3, f.Stock()["rope"]);

        // On Monday the restockable rope returns to its full 5, while ore stays at 1.
        f.At(5);
        Assert.Equal(5, f.Stock()["rope"]);
        Assert.Equal(1, f.Stock()["ore"]);
    }
}
