/*
 * Tests IndustryProductionManager's order queue for factory f1 at port Sil, where facility 0 is at
 * level 2 and the player holds 0 currency1. Order queues an order through AddOrder, which gives it
 * a queue position and starts it if a slot is free. The tests then move time with
 * UpdateProduceTime and stop orders by their queue position.
 */
using System;
using System.Linq;
using GameData.Item;
using Xunit;

// Production orders at a factory: slots from the facility level, the queue, countdown, pause, stopping with refunds.
public class IndustryFixture : IDisposable
{
    internal readonly World w = new World();
    public readonly IndustryProductionManager ipm;

    public IndustryFixture()
    {
        w.Port(100000, "Sil");
        w.Item("rope", ItemTypes.Goods);
        w.pm.Inventory.SetCurrency("currency1", 0);
        // Level 2 gives this factory two production slots, as the queue test shows.
        w.pm.PortFacilities.SetUpgradableFacilityUpgradeTime("Sil", 0, 2);
        ipm = Stage.Add<IndustryProductionManager>();
        // Init must run before any order is added.
        ipm.Init();
    }

    // An order whose inputs are already paid (as after a start that found no free slot).
    public IndustryProductOrder Order(ProduceProcessStatus status = ProduceProcessStatus.OnHold, int cost = 40)
    {
        // inputCost is what a stop refunds, and produceTime counts down from maxProduceTime.
        var o = new IndustryProductOrder { factoryID = "f1", portName = "Sil", facilityId = 0, itemID = "rope", amount = 1,
            produceTime = 100f, maxProduceTime = 100f, status = status, inputCost = cost, locationId = 100000 };
        ipm.AddOrder("f1", o);
        return o;
    }

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class IndustryTests
{
    [Fact]
    public void PaidOrdersTakeTheFactorySlotsInQueueOrderAndCountDown()
    {
        using var f = new IndustryFixture();
        var a = f.Order();
        var b = f.Order();
        var c = f.Order();
        // Queue positions follow the order of adding, and only the first two get the two slots.
        Assert.Equal(new[] { 0, 1, 2 }, new[] { a.order, b.order, c.order });
        Assert.Equal(ProduceProcessStatus.InProgress, a.status);
        Assert.Equal(ProduceProcessStatus.InProgress, b.status);
        Assert.Equal(ProduceProcessStatus.OnHold, c.status);

        // Only running orders count down, so 100 - 30 = 70 while the held order stays at 100.
        f.ipm.UpdateProduceTime(30f);
        Assert.Equal(70f, a.produceTime);
        Assert.Equal(100f, c.produceTime);
    }

    [Fact]
    public void StoppingARunningOrderRefundsItAndFreesItsSlot()
    {
        using var f = new IndustryFixture();
        f.Order();
        f.Order();
        var c = f.Order();
        // Stopping position 0 refunds its 40 into currency1, which goes from 0 to 40. The held
        // order moves up to position 1 and takes the freed slot.
        f.ipm.StopOrder("f1", 0);
        Assert.Equal(40, f.w.pm.Inventory.GetCurrency("currency1"));
        Assert.Equal(2, f.ipm.GetFactoryOrderList("f1").Count);
        Assert.Equal(1, c.order);
        Assert.Equal(ProduceProcessStatus.InProgress, c.status);
    }

    [Fact]
    public void AWaitingOrderThePlayerCannotPayForIsNotStartedNorRefundedWhenStopped()
    {
        using var f = new IndustryFixture();
        var a = f.Order(ProduceProcessStatus.Waiting, cost: 10);
        // A waiting order costing 10 cannot be paid from 0 currency, so it is marked
        // NotSufficientMat instead of starting.
        Assert.Equal(ProduceProcessStatus.NotSufficientMat, a.status);
        // Nothing was paid, so stopping refunds nothing and simply removes the order.
        f.ipm.StopOrder("f1", 0);
        Assert.Equal(0, f.w.pm.Inventory.GetCurrency("currency1"));
        Assert.Empty(f.ipm.orderList);
    }

    [Fact]
    public void PausedProductionDoesNotFinishWhileThePanelIsClosed()
    {
        using var f = new IndustryFixture();
        var a = f.Order();
        f.ipm.isPauseProduct = true;
        // While paused, the countdown goes past zero (100 - 150 = -50), but the order stays
        // InProgress rather than finishing.
        f.ipm.UpdateProduceTime(150f);
        Assert.Equal(ProduceProcessStatus.InProgress, a.status);
        Assert.Equal(-50f, a.produceTime);
    }
}
