/*
 * Spawns a random-sized group of pooled boids around a point and wires each boid to the spawner's
 * shared boids and obstacles lists, with the spawner's transform as its center. It also despawns
 * boids back to the pool. The parameterless Spawn then calls Flock.OnSpawned, so the Flock's job
 * buffers are sized to the boids present at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoidSpawner : MonoBehaviour
{
    public string poolName;
    /// <summary>
    /// Assigned by Flock in Awake to its own copy of the settings.
    /// </summary>
    [HideInInspector] public BoidSettings settings;

    [MinMaxInt(0, 100)]
    public Vector2Int minMaxBoids;

    public readonly List<Boid> boids = new List<Boid>();
    public readonly List<GameObject> obstacles = new List<GameObject>();

    Flock flock;

    private void Awake()
    {
        flock = GetComponent<Flock>();
    }

    public void Spawn()
    {
        Spawn(transform.position);
        flock.OnSpawned();
    }
    public List<Boid> Spawn(Vector3 point)
    {
        // Integer Random.Range excludes the upper bound, so (5, 10) yields 5 to 9 boids.
        int count = Random.Range(minMaxBoids.x, minMaxBoids.y);

        // One heading is shared by the whole group so its members start aligned.
        Vector3 eulerAngles = Vector3.up * Random.Range(0.0f, 360.0f);
        for (int i = 0; i < count; i++)
        {
            Vector2 randomPos = Random.insideUnitCircle;
            // Scatters spawn points over a 30-unit-radius disc on the XZ plane around the point.
            Vector3 spawnPos = point + new Vector3(randomPos.x, 0.0f, randomPos.y) * 30.0f;

            Boid boid = SpawnBoid(spawnPos, eulerAngles);
            // Ids restart at 0 on each call.
            boid.Id = i;
        }

        return boids;
    }
    public Boid SpawnBoid(Vector3 position, Vector3 eulerAngles)
    {
        Boid boid = ObjectPoolManager.instance.SpawnPooledObject(poolName).GetComponent<Boid>();
        boid.transform.position = position;
        boid.transform.localEulerAngles = eulerAngles;

        float radian = eulerAngles.y * Mathf.Deg2Rad;
        boid.velocity = new Vector3(Mathf.Cos(radian), Mathf.Sin(radian)).normalized * settings.maxSpeed;

        boid.center = transform;
        boid.boids = boids;
        boid.obstacles = obstacles;

        boids.Add(boid);

        return boid;
    }

    public void Despawn()
    {
        // Walks backward because each Despawn removes the boid from this same list.
        for (int i = boids.Count - 1; i >= 0; i--)
        {
            Boid boid = boids[i];
            Despawn(boid);
        }
    }
    public void Despawn(Boid boid)
    {
        boid.transform.rotation = Quaternion.identity;
        // Resets the pooled object before deactivating it so its next use starts from a neutral
        // transform.
        boid.transform.localPosition = Vector3.zero;
        boid.gameObject.SetActive(false);
        boids.Remove(boid);
    }
}
