using System;
using UnityEngine;
using Xunit;

// The physics the battles rest on, through the game's projectiles and weapons: shells fly on their bodies, meet what the
// project's layers let them meet, and a weapon's arc cast finds a ship's master collider.
[Collection("Game")]
public class PhysicsTests : IDisposable
{
    GameObject pool;

    public PhysicsTests()
    {
        Scene.Built<SceneController>();
        pool = new GameObject("pool");
    }

    public void Dispose()
    {
        UnityEngine.Object.DestroyImmediate(pool);
        Scene.Clear();
    }

    // A pooled shell as the bullet pool hands it out: on the layer of its side, its stats set, then Init.
    GenericProjectile Shell(int layer, Vector3 at, float propulsion, int range = 1000) => Shell<RegularProjectile>(layer, at, propulsion, range);

    T Shell<T>(int layer, Vector3 at, float propulsion, int range = 1000) where T : GenericProjectile
    {
        var go = new GameObject("shell");
        go.SetActive(false);
        go.transform.SetParent(pool.transform);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().useGravity = false;
        var shell = go.AddComponent<T>();
        foreach (var f in typeof(GenericProjectile).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            if (f.FieldType.IsArray && f.GetValue(shell) == null) f.SetValue(shell, Array.CreateInstance(f.FieldType.GetElementType(), 0));
        go.SetActive(true);
        go.transform.position = at;
        go.layer = layer;
        shell.Propulsion = propulsion;
        shell.FinalRange = range;
        shell.Hitpoint = shell.Damage = 10;
        shell.Mass = 1f;
        shell.ResetProjectile();
        shell.Init();
        return shell;
    }

    [Fact]
    public void AShellFliesAtItsPropulsionAndPastItsRangeFallsWithoutItsHitBox()
    {
        var shell = Shell(12, Vector3.zero, 100f, range: 80);
        Engine.RunFrames(30);
        Assert.InRange(shell.transform.position.z, 45f, 55f);
        Assert.Equal(0f, shell.transform.position.y, 3);
        Engine.RunFrames(60);
        Assert.False(shell.GetComponent<BoxCollider>().enabled);
        Assert.True(shell.transform.position.y < -1f, "y " + shell.transform.position.y);
        Assert.InRange(shell.transform.position.z, 90f, 150f);
    }

    [Fact]
    public void AShellBurstsOnTheOtherSidesShellsAndOnWrecksButPassesItsOwnSides()
    {
        var own = Shell(12, new Vector3(0, 0, 20), 0f);
        var other = Shell(13, new Vector3(0, 0, 40), 0f);
        var shell = Shell(12, Vector3.zero, 100f);
        Engine.RunFrames(18);
        Assert.False(own.IsExploded);
        Assert.False(shell.IsExploded);
        Engine.RunFrames(12);
        Assert.True(other.IsExploded);

        var wreck = new GameObject("wreck");
        wreck.transform.SetParent(pool.transform);
        wreck.transform.position = new Vector3(30, 0, 60);
        wreck.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
        wreck.AddComponent<Shipwreck>();
        var next = Shell(13, new Vector3(30, 0, 0), 100f);
        Engine.RunFrames(60);
        Assert.True(next.IsExploded);
        Assert.InRange(next.transform.position.z, 50f, 60f);
    }

    // A mine tracking its target is pushed toward it by its tracking propulsion once a physics step, whatever the frame
    // rate: with its drag off, a second's push takes it from rest to its propulsion over its mass.
    [Fact]
    public void ATrackingMineIsPushedOnceAPhysicsStep()
    {
        var mine = Shell<MineProjectile>(12, Vector3.zero, 0f);
        var target = Scene.Part<EnginePart>();
        target.transform.position = new Vector3(0, 0, 1000);
        mine.TrackingPropulsion = 10;
        mine.GetComponent<Rigidbody>().drag = 0f;
        Stage.Set(mine, "target", target);
        Stage.Set(mine, "currentState", MineProjectile.MineStates.Tracking);
        Engine.RunFrames(60);
        Assert.InRange(mine.GetComponent<Rigidbody>().velocity.z, 9.5f, 10.5f);
    }

    [Fact]
    public void AWeaponsArcCastFindsAShipInFrontWithinRangeOnly()
    {
        var weapon = Scene.Part<WeaponPart>();
        Stage.Set(weapon, "cacheTransform", weapon.transform);
        Stage.Set(weapon, "halfExtents", new Vector3(20, 100, 0.5f));
        Stage.Set(weapon, "finalRange", 500);
        Stage.Set(weapon, "raycastHits", new RaycastHit[100]);
        var ship = Scene.Airship();
        ship.gameObject.layer = LayerMask.NameToLayer("Shuttle");
        var master = ship.gameObject.AddComponent<BoxCollider>();
        master.size = new Vector3(10, 10, 30);
        Stage.Set(ship, "masterCollider", master);

        ship.transform.position = new Vector3(15, 0, 300);
        Assert.True(weapon.IsShipCollideInFiringArc(ship));
        ship.transform.position = new Vector3(0, 0, 600);
        Assert.False(weapon.IsShipCollideInFiringArc(ship));
        ship.transform.position = new Vector3(0, 0, -100);
        Assert.False(weapon.IsShipCollideInFiringArc(ship));
        ship.transform.position = new Vector3(60, 0, 300);
        Assert.False(weapon.IsShipCollideInFiringArc(ship));
    }

    // A shield part that the power policy switches off, then on again (as ResourceSystem.SetPowerPartList does), leaves the
    // ship's shield capacity and cargo space as they were: an unpowered shield keeps them, so its power back adds nothing.
    [Fact]
    public void AShieldPartSwitchedOffAndOnKeepsTheShipsShieldCapacity()
    {
        new World();
        Stage.Add<AirframesManager>();
        var ship = Scene.Airship();
        ship.gameObject.AddComponent<Rigidbody>();
        Stage.Set(ship, "shipRigidbody", ship.GetComponent<Rigidbody>());
        Stage.Set(ship, "fixedInertiaTensor", 1f);
        var shield = Scene.Part<ProtectionPart>();
        shield.PartType = PartTypes.Protection;
        shield.IsShieldActivate = true;
        shield.BaseShieldCapacity = 100;
        shield.BaseCargoSpace = 5;
        shield.SetupPartSection();
        shield.Init(ship);
        Stage.Set(ship.PartSystem, "<PartList>k__BackingField", new System.Collections.Generic.List<GenericPart> { shield });
        var performance = ship.PerformanceSystem;
        performance.InitPerformanceSystem();
        performance.SetupPerformance();
        performance.SetupCurrentPerformance();
        Assert.Equal(100, performance.CurrentShieldCapacity);

        shield.IsPowered = false;
        performance.UpdateShipPerformanceInactivePart(shield);
        shield.IsPowered = true;
        performance.UpdateShipPerformanceActivePart(shield);
        Assert.Equal(100, performance.CurrentShieldCapacity);
        Assert.Equal(5, performance.GetCurrentCargoSpace());
    }
}
