/*
 * Base for spawners that place pooled objects around this transform in the XZ plane. At start it
 * spawns a random count inside a circle of spawnRadius. It reports an object as out of range once
 * its horizontal distance from the center exceeds despawnRadius. Subclasses can spawn inside the
 * circle, on its edge, or on the edge turned back inward. Each spawn helper picks an offset, adds
 * this transform's position, then replaces the height with a random value from minMaxY.
 */
using UnityEngine;

public abstract class CircularSpawner<T> : BaseSpawner<T> where T : MonoBehaviour
{
    public float spawnRadius;
    public float despawnRadius;

    protected override void SpawnObjectsAtStart()
    {
        // Integer Random.Range excludes the maximum, so the count runs from x to y − 1.
        int count = Random.Range(minMaxStartSpawn.x, minMaxStartSpawn.y);
        for (int i = 0; i < count; i++)
        {
            SpawnObjectInsideCircle();
        }
    }

    protected override bool IsOutOfRange(T spawnedObject)
    {
        Vector3 spawnedObjectPosition = GetSpawnedObjectTransform(spawnedObject).position;
        // Heights are zeroed on both points so only horizontal distance counts, e.g. an object 30
        // units above the center is still in range.
        spawnedObjectPosition.y = 0.0f;

        Vector3 position = transform.position;
        position.y = 0.0f;

        return ((position - spawnedObjectPosition).magnitude > despawnRadius);
    }

    // 원 위에 무언가를 생성합니다.
    protected T SpawnObjectOnCircle()
    {
        Vector3 randomPosition = GetRandomPositionOnCircle();
        Vector3 randomEulerAngles = GetRandomEulerAngles();

        randomPosition += transform.position;
        // The height is chosen after adding the center, so the spawner's own y is discarded.
        randomPosition.y = Random.Range(minMaxY.x, minMaxY.y);

        T spawninObject = SpawnObject(randomPosition, randomEulerAngles);
        return spawninObject;
    }
    // 원 안에 무언가를 생성합니다.
    protected T SpawnObjectInsideCircle()
    {
        Vector3 randomPosition = GetRandomPositionInsideCircle();
        Vector3 randomEulerAngles = GetRandomEulerAngles();

        randomPosition += transform.position;
        randomPosition.y = Random.Range(minMaxY.x, minMaxY.y);

        T spawninObject = SpawnObject(randomPosition, randomEulerAngles);
        return spawninObject;
    }
    // 원 위에 생성 후 중심을 향해서 회전하도록 합니다.
    protected T SpawnObjectOnCircleAndRotateTowardCenter()
    {
        Vector3 randomPosition = GetRandomPositionOnCircle();
        Quaternion randomRotation = GetRandomRotationTowardCenter(randomPosition);

        randomPosition += transform.position;
        randomPosition.y = Random.Range(minMaxY.x, minMaxY.y);

        T spawninObject = SpawnObject(randomPosition, randomRotation);
        return spawninObject;
    }

    Vector3 GetRandomPositionOnCircle()
    {
        float randomAngle = Random.Range(0.0f, Mathf.PI * 2.0f);
        // Sin for x and Cos for z measure the angle from +z, matching the Atan2(x, z) used for the
        // inward rotation.
        return new Vector3(Mathf.Sin(randomAngle), 0.0f, Mathf.Cos(randomAngle)) * spawnRadius;
    }
    Vector3 GetRandomPositionInsideCircle()
    {
        Vector2 randomPosition = Random.insideUnitCircle;
        // Maps the unit-circle sample onto the XZ plane and scales it to spawnRadius.
        return new Vector3(randomPosition.x, 0.0f, randomPosition.y) * spawnRadius;
    }
    Quaternion GetRandomRotationTowardCenter(Vector3 position)
    {
        // Atan2 returns the angle of the point within -π to π. The heading is then picked 135°
        // to 225° from it, which is within 45° of the opposite direction.
        float angle = Mathf.Atan2(position.x, position.z);
        // Example: a point on +x gives angle π/2, so the heading is drawn from 5π/4 to 7π/4,
        // centred on −x and pointing back toward the center.
        angle = Random.Range(angle + Mathf.PI * 3.0f / 4.0f, angle + Mathf.PI * 5.0f / 4.0f);
        // Only the horizontal offset is used, so the heading ignores the random height set
        // afterward.
        return Quaternion.LookRotation(new Vector3(Mathf.Sin(angle), 0.0f, Mathf.Cos(angle)));
    }

    protected override void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // Green marks where objects appear, red where they are removed.
        Gizmos.DrawWireSphere(transform.position, spawnRadius);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, despawnRadius);
    }
}
