using System;
using Xunit;

// Job 16: boarding. How hard a boarding party hits and holds follows its crew, its morale and the
// officers' boarding bonuses; closing in, the meter and the boarding screen need the battle scene.
[Collection("Game")]
public class BoardingTests : IDisposable
{
    public void Dispose() => Scene.Clear();

    [Fact]
    public void ThirtyCrewHitAndHoldByTheirMorale()
    {
        var ship = Scene.Airship();
        Stage.Set(ship.ResourceSystem, "currentMorale", 100);
        Stage.Set(ship.ResourceSystem, "currentMoraleCapacity", 100);
        Assert.Equal(3.5f, BoardingActionManager.BoardingAction.CalculateBoardingDamage(ship, 30), 3);
        Assert.Equal(2f, BoardingActionManager.BoardingAction.CalculateBoardingDefend(ship, 30), 3);

        Stage.Set(ship.ResourceSystem, "currentMorale", 50);
        Assert.Equal(2.5f, BoardingActionManager.BoardingAction.CalculateBoardingDamage(ship, 30), 3);
        Assert.Equal(1f, BoardingActionManager.BoardingAction.CalculateBoardingDefend(ship, 30), 3);
    }
}
