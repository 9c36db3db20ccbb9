/*
 * Screen-based counterpart of the circle airship spawner. After the base start-up delay it places
 * a random number of ships inside the screen, then keeps adding ships at random delays while fewer
 * than maxSpawn are tracked. An airship is despawned once its rendering bounds fail the camera
 * view check.
 */
using UnityEngine;
using System.Collections;

public class AirshipVisibleSpawner : VisibleSpawner<EnvironmentalAirship> {
    [MinMaxAttribute(0, 200)]
    public Vector2 minMaxDelay;
    public int maxSpawn;

    protected override IEnumerator Spawn() {
        yield return base.Spawn();
        yield return DelaySpawn();
    }

    protected override void SpawnObjectsAtStart() {
        int spawnCount = Random.Range(minMaxStartSpawn.x, minMaxStartSpawn.y);
        for (int i = 0; i < spawnCount; ++i) {
            SpawnObjectInsideScreen();
        }
    }

    protected override Transform GetSpawnedObjectTransform(EnvironmentalAirship spawnedObject) {
        return spawnedObject?.airship?.transform;
    }

    protected override bool IsOutOfRange(EnvironmentalAirship spawnedObject) {
    	Bounds renderingBound = spawnedObject.RenderingBounds();
    	// Called every frame through the base Update; the value 200 is passed to the camera check
    	// as given, and failing the check means out of range.
    	return !CameraManager.Inst.IsBoundsInsideCameraView(renderingBound, 200);
    }

    private IEnumerator DelaySpawn() {
        while (true) {
            float delay = Random.Range(minMaxDelay.x, minMaxDelay.y);
            yield return new WaitForSeconds(delay);
            if (spawnedObjects.Count < maxSpawn) {
                SpawnObjectOnScreenAndRotateTowardCenter();
            }
        }
    }
}
