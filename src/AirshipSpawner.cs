/*
 * Keeps a population of pooled airships around a circle. After the base start-up delay it places a
 * random number of ships inside the circle. It then keeps adding ships on the circle forever, at
 * random intervals, while fewer than maxSpawn are tracked.
 */
using UnityEngine;
using System.Collections;

public class AirshipSpawner : CircularSpawner<EnvironmentalAirship> {
    [MinMaxAttribute(0, 200)]
    public Vector2 minMaxDelay;
    public int maxSpawn;

    protected override IEnumerator Spawn() {
        yield return base.Spawn();
        yield return DelaySpawn();
    }

    protected override void SpawnObjectsAtStart() {
        // Random.Range with ints excludes the upper bound, so x=2, y=5 gives 2 to 4 ships; equal
        // bounds give exactly x.
        int spawnCount = Random.Range(minMaxStartSpawn.x, minMaxStartSpawn.y);
        for (int i = 0; i < spawnCount; ++i) {
            SpawnObjectInsideCircle();
        }
    }


    protected override Transform GetSpawnedObjectTransform(EnvironmentalAirship spawnedObject) {
        return spawnedObject?.airship?.transform;
    }

    private IEnumerator DelaySpawn() {
        while (true) {
            float delay = Random.Range(minMaxDelay.x, minMaxDelay.y);
            yield return new WaitForSeconds(delay);
            if (spawnedObjects.Count < maxSpawn) {
                SpawnObjectOnCircleAndRotateTowardCenter();
            }
        }
    }
}
