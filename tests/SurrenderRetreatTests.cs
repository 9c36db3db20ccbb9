/*
 * Checks the captain talents surrender and retreat on airships built without parts, driven
 * directly through their PluggableAI actions. The static world origin is saved when the test
 * object is built and restored on Dispose because the retreat test overwrites it, and the scene is
 * cleared after every test.
 */
using System;
using System.Collections.Generic;
using PluggableAI;
using UnityEngine;
using Xunit;

// Job 17: parley, surrender and retreat as captain talents on airships without parts. The surrender
// payment panel, the retreat range indicator and the battle result need the battle scene.
[Collection("Game")]
public class SurrenderRetreatTests : IDisposable
{
    readonly WorldCoords savedOrigin = WorldOriginManager.worldCoords;

    public void Dispose()
    {
        WorldOriginManager.worldCoords = savedOrigin;
        Scene.Clear();
    }

    [Fact]
    public void SurrenderingGivesUpTheOfficersAndEndingItLiftsOnlyTheSurrender()
    {
        var ship = Scene.Airship();
        // The captain flag is set first so the test can see that surrendering takes it away.
        ship.StateController.SetFlag(BattleOfficerActiveStates.Captain);
        var surrender = ScriptableObject.CreateInstance<SurrenderAction>();
        surrender.OnActivate(ship);
        Assert.True(ship.StateController.IsSurrender);
        Assert.False(ship.StateController.HasFlag(BattleOfficerActiveStates.Captain));
        // Deactivating lifts only the surrender; the captain flag stays cleared.
        surrender.OnDeactivate(ship);
        Assert.False(ship.StateController.IsSurrender);
        Assert.False(ship.StateController.HasFlag(BattleOfficerActiveStates.Captain));
    }

    [Fact]
    public void ARetreatingShipHeadsAwayFromTheEnemies()
    {
        // The origin is reset so the conversion of the destination back to scene space starts from
        // a known origin.
        WorldOriginManager.worldCoords = new WorldCoords();
        var ship = Scene.Airship();
        var enemy = Scene.Airship();
        // The only enemy sits 200 units along positive x, so heading away from it means moving to
        // x below 500.
        ship.transform.position = new Vector3(500, 0, 0);
        enemy.transform.position = new Vector3(700, 0, 0);
        ship.StateController.SetupEnemyShip(new List<Airship> { enemy });
        ship.StateController.SetEngagedTarget(enemy);

        ScriptableObject.CreateInstance<RetreatAction>().OnActivate(ship);
        Assert.True(ship.StateController.IsRetreating);
        // GetDestinationPos returns a nullable value, and Value throws if the retreat set no
        // destination.
        Vector3 destination = WorldOriginManager.GetScenePosFromWorldCoords(ship.StateController.GetDestinationPos().Value);
        Assert.True(destination.x < 500, "destination " + destination);
    }
}
