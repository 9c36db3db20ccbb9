/*
 * Spawns clouds with random mass. The base start-up spawn runs first, then an endless loop adds
 * one cloud on the spawn circle after each random delay.
 */
using System.Collections;
using UnityEngine;

public class CloudSpawner : CircularSpawner<Cloud>
{
    [MinMax(0.0f, 200.0f)]
    public Vector2 minMaxDelay;
    [MinMax(0.01f, 10.0f)]
    public Vector2 minMaxMass;

    protected override IEnumerator Spawn()
    {
        // Waiting on the base coroutine makes the delayed loop start only after it finishes.
        yield return base.Spawn();
        yield return DelaySpawn();
    }
    public override void OnObjectSpawned(Cloud cloud)
    {
        cloud.mass = Random.Range(minMaxMass.x, minMaxMass.y);
    }

    IEnumerator DelaySpawn()
    {
        while (true)
        {
            float delay = Random.Range(minMaxDelay.x, minMaxDelay.y);
            yield return new WaitForSeconds(delay);

            Cloud cloud = SpawnObjectOnCircle();
            OnObjectSpawned(cloud);
        }
    }
}
