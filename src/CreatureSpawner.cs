/*
 * Spawns BoidSpawner groups on the edge of the spawn circle, facing roughly inward. After the
 * start-up batch it adds one after each random delay while fewer than maxSpawn are tracked. Each
 * new spawner immediately spawns its boids, and each despawning one removes them.
 */
using System.Collections;
using UnityEngine;

public class CreatureSpawner : CircularSpawner<BoidSpawner>
{
    [MinMax(0.0f, 200.0f)]
    public Vector2 minMaxDelay;
    public int maxSpawn;

    protected override IEnumerator Spawn()
    {
        yield return base.Spawn();
        yield return DelaySpawn();
    }
    protected override void SpawnObjectsAtStart()
    {
        int count = Random.Range(minMaxStartSpawn.x, minMaxStartSpawn.y);
        for (int i = 0; i < count; i++)
        {
            SpawnObjectOnCircleAndRotateTowardCenter();
        }
    }
    public override void OnObjectSpawned(BoidSpawner boidSpawner)
    {
        boidSpawner.Spawn();
    }
    public override void OnObjectDespawning(BoidSpawner boidSpawner)
    {
        boidSpawner.Despawn();
    }

    IEnumerator DelaySpawn()
    {
        while (true)
        {
            float delay = Random.Range(minMaxDelay.x, minMaxDelay.y);
            yield return new WaitForSeconds(delay);

            // The cap is checked only after the wait, so a full spawner still sits through a whole
            // delay before checking again.
            if (spawnedObjects.Count < maxSpawn)
            {
                SpawnObjectOnCircleAndRotateTowardCenter();
            }
        }
    }
}
