/*
 * Spawns a boid group at start and provides helpers that spawn or remove boids and place pooled
 * obstacles. Placement uses mouse-ray hits against colliders. Obstacles are kept in a local list
 * and mirrored into the BoidSpawner's shared obstacles list. Those present at Start are copied
 * once, and later ones are forwarded by AddObstacle as they spawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class FlockController : MonoBehaviour
{
    public BoidSpawner boidSpawner;
    private readonly List<GameObject> obstacles = new List<GameObject>();
    /// <summary>
    /// Set after Start's bulk copy so AddObstacle forwards later obstacles without duplicating
    /// earlier ones.
    /// </summary>
    private bool obstaclesShared;

    public enum SpawnMode
    {
        Boid,
        Obstacle,
    }
    SpawnMode spawnMode;

    private void Start()
    {
        // Copies whatever the list holds at Start. Obstacles added later are passed on as they spawn.
        boidSpawner.obstacles.AddRange(obstacles);
        obstaclesShared = true;

        // The parameterless Spawn also sets up the Flock's job buffers.
        boidSpawner.Spawn();
    }

    void SpawnBoid()
    {
        Ray ray = Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue());
        // Nothing spawns when the ray hits no collider.
        if (Physics.Raycast(ray, out var hitInfo))
        {
            boidSpawner.SpawnBoid(hitInfo.point, Vector3.up * Random.Range(0.0f, 360.0f));
        }
    }
    void DespawnBoid()
    {
        // Integer Random.Range excludes the maximum, so the index stays within the list.
        Boid boid = boidSpawner.boids[Random.Range(0, boidSpawner.boids.Count)];
        boidSpawner.Despawn(boid);
    }
    void SpawnObstacle()
    {
        Ray ray = Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue());
        if (Physics.Raycast(ray, out var hitInfo))
        {
            GameObject obstacle = ObjectPoolManager.instance.SpawnPooledObject("Obstacles");
            obstacle.transform.position = hitInfo.point;
            AddObstacle(obstacle);
        }
    }

    private void AddObstacle(GameObject obstacle)
    {
        obstacles.Add(obstacle);
        if (obstaclesShared)
        {
            boidSpawner.obstacles.Add(obstacle);
        }
    }

    void SpawnObstacles()
    {
        // Builds a rectangular border at 0.35-unit spacing: two rows of 51 along x at z = ±4.8 and
        // two columns of 31 along z at x = ±8.7, 164 obstacles in all.
        for (int x = -25; x <= 25; x++)
        {
            GameObject go = ObjectPoolManager.instance.SpawnPooledObject("Obstacles");
            go.transform.position = new Vector3(0.35f * x, 0.0f, -4.8f);
            AddObstacle(go);
        }
        for (int x = -25; x <= 25; x++)
        {
            GameObject go = ObjectPoolManager.instance.SpawnPooledObject("Obstacles");
            go.transform.position = new Vector3(0.35f * x, 0.0f, 4.8f);
            AddObstacle(go);
        }

        for (int z = -15; z <= 15; z++)
        {
            GameObject go = ObjectPoolManager.instance.SpawnPooledObject("Obstacles");
            go.transform.position = new Vector3(-8.7f, 0.0f, 0.35f * z);
            AddObstacle(go);
        }
        for (int z = -15; z <= 15; z++)
        {
            GameObject go = ObjectPoolManager.instance.SpawnPooledObject("Obstacles");
            go.transform.position = new Vector3(8.7f, 0.0f, 0.35f * z);
            AddObstacle(go);
        }
    }
}
