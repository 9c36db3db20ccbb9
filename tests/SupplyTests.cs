/*
 * Tests the supply station panel's refill groups and rest manager, each built on its own object
 * with its UI fields filled by hand. Ui adds a component and stores it in the named field of
 * whatever target was set last, so Group and Rest each set target before making their Ui calls.
 * Group sets the unit cost and then the slider, which starts at the owned amount with the given
 * capacity. Rest writes the panel's budget and adds ServerTime before Init.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Supply station: refill costs round up and must stay under the budget; resting waits an hour after the last rest.
public class SupplyFixture : IDisposable
{
    public readonly SupplyStationPanel panel = Stage.Add<SupplyStationPanel>();

    /// <summary>
    /// These two groups are plain objects that the rest manager switches on and off; Dispose
    /// destroys them itself.
    /// </summary>
    public readonly GameObject available = new GameObject("available"), unavailable = new GameObject("unavailable");
    MonoBehaviour target;

    void Ui<T>(string field) where T : MonoBehaviour
    {
        Stage.Set(target, field, Stage.Add<T>());
    }

    public SupplyRefillGroup Group(float unitCost, int owned, int capacity)
    {
        var group = Stage.Add<SupplyRefillGroup>();
        target = group;
        Ui<Slider>("slider");
        Ui<Button>("maxButton");
        foreach (var t in new[] { "unitCostTxt", "amountTxt", "currentFleetAmountTxt", "maxTxt" }) Ui<TextMeshProUGUI>(t);
        group.SetSupplyStation(panel);
        group.InitUnitCost(unitCost);
        group.InitSliderValue(owned, owned, capacity);
        return group;
    }

    public RestManager Rest(int budget)
    {
        var rest = Stage.Add<RestManager>();
        target = rest;
        foreach (var t in new[] { "staticRestCostTxt", "restCostTxt", "restHrAmountTxt", "restAvailableHrTxt", "restHourTxt" }) Ui<TextMeshProUGUI>(t);
        foreach (var t in new[] { "plusHourButton", "minusHourButton", "nightRestButton" }) Ui<Button>(t);
        Stage.Set(rest, "availableGrp", available);
        Stage.Set(rest, "unavailableGrp", unavailable);
        // Writes the budget straight into the storage behind the panel's tempPlayerBudget
        // property.
        Stage.Set(panel, "<tempPlayerBudget>k__BackingField", budget);
        Stage.Add<ServerTime>();
        rest.Init(panel);
        return rest;
    }

    public void Dispose()
    {
        UnityEngine.Object.DestroyImmediate(available);
        UnityEngine.Object.DestroyImmediate(unavailable);
        Stage.Reset();
    }
}

[Collection("Game")]
public class SupplyTests
{
    [Fact]
    public void ARefillCostsItsUnitsRoundedUpAndMustStayUnderTheBudget()
    {
        using var f = new SupplyFixture();
        var fuel = f.Group(0.5f, 40, 100);
        // With a unit cost of 0.5, 40 owned and a capacity of 100, refilling 60 costs 30; a budget
        // of 30 equals the cost rather than exceeding it, so the call fails and leaves
        // RefillAmount at 0.
        Assert.False(fuel.TryManuelSetRefillAmount(30, 60, out int cost));
        Assert.Equal(30, cost);
        Assert.Equal(0, fuel.RefillAmount);

        // A budget of 31 is enough: the refill becomes 60, the total price 30, and since 40 + 60
        // fills the capacity of 100, nothing remains to refill.
        Assert.True(fuel.TryManuelSetRefillAmount(31, 60, out cost));
        Assert.Equal(60, fuel.RefillAmount);
        Assert.Equal(30, fuel.GetTotalPrice());
        Assert.Equal(0, fuel.FullRefillCost());

        var crew = f.Group(0.3f, 0, 10);
        // Seven crew at 0.3 each cost 2.1, which rounds up to 3.
        Assert.True(crew.TryManuelSetRefillAmount(100, 7, out cost));
        Assert.Equal(3, cost);
    }

    // A refill set by hand (a Max button) puts the slider at the owned amount plus the refill; the rest is left to fill.
    [Fact]
    public void ARefillSetByHandPutsTheSliderAtTheOwnedAmountPlusTheRefill()
    {
        using var f = new SupplyFixture();
        var fuel = f.Group(1f, 40, 200);
        // At a unit cost of 1, the 60 refilled on top of 40 owned put the slider at 100, leaving
        // 100 of the 200 capacity, which costs 100.
        Assert.True(fuel.TryManuelSetRefillAmount(100, 60, out _));
        Assert.Equal(100, fuel.FullRefillCost());
    }

    [Fact]
    public void RestingIsOfferedOnlyAnHourAfterTheLastRestEnded()
    {
        using var f = new SupplyFixture();
        var rest = f.Rest(100);
        var now = ServerTime.Inst.GetEraDateTime();

        // A rest that ended 30 minutes ago keeps the night rest unavailable, while exactly one
        // hour ago makes it available, so the full hour already counts.
        ServerTime.Inst.SetLastRestTime(now.AddMinutes(-30));
        rest.CheckEnableNightRestButton();
        Assert.False(f.available.activeSelf);

        ServerTime.Inst.SetLastRestTime(now.AddHours(-1));
        rest.CheckEnableNightRestButton();
        Assert.True(f.available.activeSelf);
    }
}
