using System;
using UnityEngine;
using Xunit;

// Job 16: boarding. How hard a boarding party hits and holds follows its crew, its morale and the
// officers' boarding bonuses; closing in, the meter and the boarding screen need the battle scene.
[Collection("Game")]
public class BoardingTests : IDisposable
{
    readonly GameObject go = new GameObject("ship");

    public void Dispose()
    {
        UnityEngine.Object.DestroyImmediate(go);
        Scene.Clear();
    }

    Airship Ship(int morale, int moraleCapacity)
    {
        go.SetActive(false);
        go.AddComponent<AirshipAnimation>();
        var ship = go.AddComponent<Airship>();
        Stage.Set(ship, "shipOffsetRig", Scene.Part<Transform>());
        go.SetActive(true);
        Stage.Set(ship.ResourceSystem, "currentMorale", morale);
        Stage.Set(ship.ResourceSystem, "currentMoraleCapacity", moraleCapacity);
        return ship;
    }

    [Fact]
    public void ThirtyCrewHitAndHoldByTheirMorale()
    {
        var ship = Ship(100, 100);
        Assert.Equal(3.5f, BoardingActionManager.BoardingAction.CalculateBoardingDamage(ship, 30), 3);
        Assert.Equal(2f, BoardingActionManager.BoardingAction.CalculateBoardingDefend(ship, 30), 3);

        Stage.Set(ship.ResourceSystem, "currentMorale", 50);
        Assert.Equal(2.5f, BoardingActionManager.BoardingAction.CalculateBoardingDamage(ship, 30), 3);
        Assert.Equal(1f, BoardingActionManager.BoardingAction.CalculateBoardingDefend(ship, 30), 3);
    }
}
