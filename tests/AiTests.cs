using System;
using System.Collections.Generic;
using PluggableAI;
using UnityEngine;
using Xunit;

// Job 14: the ships' AI as states and transitions. The state machine and its geometry run headless;
// the actions and most decisions steer and read a live airship in a battle scene.
[Collection("Game")]
public class AiTests : IDisposable
{
    public void Dispose() => Scene.Clear();

    class Answer : Decision
    {
        public bool value;
        public override bool Decide(Airship airship) => value;
    }

    static State Go(State from, Decision decision, State whenTrue, State whenFalse)
    {
        from.transitions = new[] { new Transition { decision = decision, trueState = whenTrue, falseState = whenFalse } };
        return from;
    }

    static (StateController ai, State patrol, State engage, State remain) Setup()
    {
        var patrol = ScriptableObject.CreateInstance<State>();
        var engage = ScriptableObject.CreateInstance<State>();
        var remain = ScriptableObject.CreateInstance<State>();
        var airshipState = ScriptableObject.CreateInstance<AirshipState>();
        airshipState.defaultState = patrol;
        airshipState.remainState = remain;
        var ai = new StateController(null);
        ai.SetAirshipState(airshipState);
        return (ai, patrol, engage, remain);
    }

    [Fact]
    public void AShipMovesToTheStateItsDecisionPicksAndStaysWhenItPicksRemain()
    {
        var (ai, patrol, engage, remain) = Setup();
        var sighted = ScriptableObject.CreateInstance<Answer>();
        Go(patrol, sighted, engage, remain);
        Go(engage, ScriptableObject.CreateInstance<ActiveStateDecision>(), patrol, remain);

        ai.UpdateState(0.02f);
        Assert.Same(patrol, ai.GetCurrentState());
        sighted.value = true;
        ai.UpdateState(0.02f);
        Assert.Same(engage, ai.GetCurrentState());
        ai.UpdateState(0.02f);
        Assert.Same(engage, ai.GetCurrentState());
    }

    [Fact]
    public void WhenSeveralTransitionsFireTheLastOneWins()
    {
        var (ai, patrol, engage, remain) = Setup();
        var flee = ScriptableObject.CreateInstance<State>();
        var yes = ScriptableObject.CreateInstance<Answer>();
        yes.value = true;
        patrol.transitions = new[]
        {
            new Transition { decision = yes, trueState = engage, falseState = remain },
            new Transition { decision = yes, trueState = flee, falseState = remain },
        };
        ai.UpdateState(0.02f);
        Assert.Same(flee, ai.GetCurrentState());
    }

    [Fact]
    public void TheGapToTheEngagementCircleFollowsTheTurningRadius()
    {
        var ai = new StateController(null);
        Assert.Equal(22.54f, ai.CalculateDistanceFromCircleWhileTurning(100f, 20f), 2);
        Assert.True(float.IsNaN(ai.CalculateDistanceFromCircleWhileTurning(30f, 20f)));
    }

    // A ship in a scene without the AI nav manager (no travel or battle navigation) still runs its states.
    [Fact]
    public void AShipsStatesRunInASceneWithoutTheNavManager()
    {
        var (_, patrol, engage, remain) = Setup();
        var sighted = ScriptableObject.CreateInstance<Answer>();
        sighted.value = true;
        Go(patrol, sighted, engage, remain);
        var ship = Scene.Airship();
        var airshipState = ScriptableObject.CreateInstance<AirshipState>();
        airshipState.defaultState = patrol;
        airshipState.remainState = remain;
        ship.StateController.SetAirshipState(airshipState);

        ship.StateController.UpdateState(0.02f);
        Assert.Same(engage, ship.StateController.GetCurrentState());
    }

    // A ship whose engage side is taken back while it circles its target on port keeps circling.
    [Fact]
    public void AShipWhoseEngageSideIsClearedKeepsCirclingItsTarget()
    {
        var ship = Scene.Airship();
        var target = Scene.Airship();
        target.transform.position = new Vector3(-100f, 0f, 0f);
        ship.PerformanceSystem.MinimumDistance = 100f;
        ship.StateController.SetEngagedTarget(target);
        var action = ScriptableObject.CreateInstance<DefaultNoNavigatorThreeAction>();
        ship.StateController.FixedEngageSide = OrientationTypes.Port;
        action.ActFixedUpdate(ship);
        float turning = ship.StateController.GetCurrentTurning();

        ship.StateController.FixedEngageSide = null;
        action.ActFixedUpdate(ship);
        Assert.Equal(turning, ship.StateController.GetCurrentTurning());
    }

    // An enemy ship for a gun's arc cast to find (on its layer, with a master collider), with an engine, a gun and an
    // armour part where it lies.
    static (Airship ship, GenericPart[] parts) EnemyShip(float x, float z)
    {
        var ship = Scene.Airship();
        ship.gameObject.layer = LayerMask.NameToLayer("Shuttle");
        ship.transform.position = new Vector3(x, 0, z);
        var master = ship.gameObject.AddComponent<BoxCollider>();
        master.size = new Vector3(10, 10, 10);
        Stage.Set(ship, "masterCollider", master);
        var parts = new GenericPart[] { Scene.Part<EnginePart>(), Scene.Part<WeaponPart>(), Scene.Part<ProtectionPart>() };
        foreach (var part in parts) part.transform.position = ship.transform.position;
        Stage.Set(ship.PartSystem, "<PartList>k__BackingField", new List<GenericPart>(parts));
        return (ship, parts);
    }

    // With the gunner's Target Drive (Target Guns, and the armour targeting), a gun with two enemy ships in its arc aims
    // at the closer ship's engine (gun, armour), though that ship comes first in the list of enemies.
    [Fact]
    public void TheGunnersTargetingAimsAtTheClosestPartOfAllTheShipsInTheArc()
    {
        Stage.Center<GameDataCenter>("projectile");
        Stage.Add<ProjectilesDataManager>();
        var ship = Scene.Airship();
        var gun = Scene.Part<WeaponPart>();
        Stage.Set(gun, "cacheTransform", gun.transform);
        Stage.Set(gun, "halfExtents", new Vector3(200, 100, 0.5f));
        Stage.Set(gun, "finalRange", 500);
        Stage.Set(gun, "baseFiringArc", 90);
        Stage.Set(gun, "currentAirship", ship);
        Stage.Set(gun, "skillSystem", ship.OfficerSkillSystem);
        Stage.Set(ship.PartSystem, "<PartList>k__BackingField", new List<GenericPart> { gun });
        var near = EnemyShip(-30, 100);
        var far = EnemyShip(30, 300);
        ship.StateController.SetupEnemyShip(new List<Airship> { near.ship, far.ship });
        ship.StateController.SetFlag(BattleOfficerActiveStates.Gunner);

        PluggableAI.Action[] actions = { ScriptableObject.CreateInstance<TargetDriveAction>(), ScriptableObject.CreateInstance<TargetGunsAction>(),
            ScriptableObject.CreateInstance<TargetProtectionAction>() };
        for (int i = 0; i < actions.Length; i++)
        {
            gun.StopTriggerFiring();
            actions[i].Act(ship);
            Assert.Same(near.parts[i], gun.GetCurrentWeaponTarget());
        }
    }

    // Full evasion around three enemies in a row, the outer two out of each other's reach: no waypoint lies inside an
    // enemy's circle, not even one that only one of the other circles holds.
    [Fact]
    public void FullEvasionWaypointsStayOutsideEveryEnemyCircle()
    {
        var ship = Scene.Airship();
        Stage.Set(ship.PerformanceSystem, "currentSectionPotency", new float[4]);
        var middle = Scene.Airship();
        var west = Scene.Airship();
        var east = Scene.Airship();
        middle.transform.position = new Vector3(0, 0, 500);
        west.transform.position = new Vector3(-120, 0, 500);
        east.transform.position = new Vector3(120, 0, 500);
        ship.StateController.SetupEnemyShip(new List<Airship> { middle, west, east });
        ship.StateController.SetEngagedTarget(middle);
        var action = ScriptableObject.CreateInstance<FullEvasionAction>();
        Stage.Set(action, "disFromEngagedHostile", 100f);

        action.Act(ship);
        var waypoints = ship.StateController.ActionWaypoints;
        Assert.NotEmpty(waypoints);
        foreach (var point in waypoints)
            foreach (var enemy in new[] { middle, west, east })
                Assert.True(Vector3.Distance(point.position, enemy.transform.position) > 99f);
    }
}
