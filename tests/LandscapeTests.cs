using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 57: streaming islands and landmasses. The landscape table is indexed by shard for the
// streaming to look up; loading the landmass prefabs around the player needs the scene.
[Collection("Game")]
public class LandscapeTests : IDisposable
{
    public void Dispose() => Stage.Reset();

    [Fact]
    public void LandscapesAreFoundByTheShardTheyLieIn()
    {
        var gdc = Stage.Center<GameDataCenter>("landscape");
        gdc.SetFloatList("landscape", "isle_a", "GreenBeltData", "Location", new List<float> { 62, -18, 10, 500, 5, 5 });
        gdc.SetFloatList("landscape", "isle_b", "GreenBeltData", "Location", new List<float> { 62, -18, 999, 0, 49, 0 });
        gdc.SetFloatList("landscape", "isle_c", "GreenBeltData", "Location", new List<float> { 63, -18, 0, 0, 0, 0 });

        var landscapes = Stage.Add<LandscapeDataManager>();
        Assert.Equal(new List<string> { "isle_a", "isle_b" }, landscapes.GetShardLandscapeIDs(new Vector2(62, -18)));
        Assert.Equal(new List<string> { "isle_c" }, landscapes.GetShardLandscapeIDs(new Vector2(63, -18)));
        Assert.Empty(landscapes.GetShardLandscapeIDs(new Vector2(0, 0)));
        Assert.Equal(new Vector2(10, 500), landscapes.GetWorldCoords("isle_a").currentTile);
    }

    // A flock's boids are pulled back towards its centre, at the attraction's full weight one bound radius out: harder than a
    // neighbour two units nearer the centre pushes, so the outer of the two turns towards the centre, not away.
    [Fact]
    public void AFlocksOuterBoidTurnsBackTowardsItsCentre()
    {
        var settings = ScriptableObject.CreateInstance<BoidSettings>();
        settings.maxSpeed = 1;
        settings.boundRadius = 10;
        settings.attractionWeight = 1;
        settings.separationRadius = 5;
        settings.separationWeight = 1;
        var spawner = Stage.Add<BoidSpawner>();
        spawner.gameObject.SetActive(false);
        var flock = Stage.Add<Flock>(spawner.gameObject);
        flock.settings = settings;
        flock.period = 100;
        spawner.gameObject.SetActive(true);
        Boid Boid(float x)
        {
            var boid = Stage.Add<Boid>();
            boid.transform.position = new Vector3(x, 0, 0);
            spawner.boids.Add(boid);
            return boid;
        }
        var outer = Boid(10);
        Boid(8);
        flock.OnSpawned();
        Engine.RunFrames(3);
        Assert.True(Mathf.DeltaAngle(0, outer.transform.eulerAngles.y) < 0, outer.transform.eulerAngles.ToString());
    }
}
