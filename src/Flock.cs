/*
 * Runs a flock of boids through Unity's job system. Awake clones the settings asset so this
 * flock's changes stay local, and hands the copy to the BoidSpawner. OnSpawned sizes a
 * TransformAccessArray and two persistent native buffers to the boids present at that call. Update
 * moves the flock's own transform forward, eases the cohesion weight toward a target re-rolled
 * every period seconds, and schedules one of two jobs over those buffers. LateUpdate completes the
 * job each frame, and OnDespawned disposes the buffers.
 */
using System.Collections;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Jobs;

public partial class Flock : MonoBehaviour
{
    public BoidSpawner spawner;
    public BoidSettings settings;
    public float moveSpeed;
    [MinMax(0.0f, 4.0f)]
    public Vector2 minMaxWeight;
    /// <summary>
    /// Seconds between new cohesion-weight targets.
    /// </summary>
    public float period;
    /// <summary>
    /// Rate at which the blend timer rises from 0 to 1; for example 0.5 reaches the target after 2
    /// seconds.
    /// </summary>
    public float changeSpeed;

    System.Collections.Generic.List<Boid> boids;
    /// <summary>
    /// Private copy whose cohesionWeight Update rewrites every frame.
    /// </summary>
    BoidSettings settingsInstance;

    float targetWeight;
    float currentWeight;
    float timer;

    private Quaternion cacheRotation;
    private Transform cacheTransform;
    private bool isSpawned;

    TransformAccessArray transformAccessArray;
    JobHandle jobHandle;
    NativeArray<Vector3> velocities;
    NativeArray<Vector3> positions;
    Vector3 cacheForward;
    VelocityCalculationJob velocityCalculationJob;
    PositionUpdateJob positionUpdateJob;

    private void Awake()
    {
        cacheTransform = transform;

        if (spawner == null)
        {
            spawner = GetComponent<BoidSpawner>();
        }
        boids = spawner.boids;

        settingsInstance = Instantiate(settings);
        spawner.settings = settingsInstance;
    }
    private void OnEnable()
    {
        StartCoroutine(DelayUpdateWeight());
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    private void OnDestroy()
    {
        if (isSpawned)
        {
            OnDespawned();
        }
    }

    public void OnSpawned()
    {
        // Disposing first keeps a repeated spawn from leaving the previous persistent buffers
        // allocated.
        if (isSpawned)
        {
            OnDespawned();
        }

        transformAccessArray = new TransformAccessArray(boids.Count);
        // Allocator.Persistent memory is not freed automatically, which is why OnDespawned and
        // OnDestroy dispose it.
        velocities = new NativeArray<Vector3>(boids.Count, Allocator.Persistent, NativeArrayOptions.ClearMemory);
        positions = new NativeArray<Vector3>(boids.Count, Allocator.Persistent, NativeArrayOptions.ClearMemory);

        int index = 0;
        for (int i = 0; i < boids.Count; i++)
        {
            transformAccessArray.Add(boids[i].CacheTransfrom);
            positions[index] = boids[i].CacheTransfrom.position;
            velocities[index] = Vector3.zero;
            index++;
        }

        isSpawned = true;
    }
    public void OnDespawned()
    {
        if (isSpawned)
        {
            // A scheduled job may still be reading these buffers, so it must finish before they
            // are disposed.
            jobHandle.Complete();

            transformAccessArray.Dispose();
            velocities.Dispose();
            positions.Dispose();

            isSpawned = false;
        }
    }

    private void Update()
    {
        if (!isSpawned)
        {
            return;
        }

        // Move Flock
        if (cacheRotation != cacheTransform.rotation)
        {
            cacheRotation = cacheTransform.rotation;
            cacheForward = cacheTransform.forward;
        }

        float deltaTime = Time.deltaTime;
        cacheTransform.Translate(deltaTime * moveSpeed * cacheForward, Space.World);

        // timer is not clamped, but Lerp clamps t to 0–1, so the weight holds at the target once
        // timer passes 1.
        float weight = Mathf.Lerp(currentWeight, targetWeight, timer);
        // The blended value is written back, so the next period's blend starts from whatever
        // weight was reached here.
        settingsInstance.cohesionWeight = weight;
        timer += deltaTime * changeSpeed;

        if (!transformAccessArray.isCreated)
        {
            return;
        }

        int frameCount = Time.frameCount;
        // The two jobs alternate: even frames compute velocity and odd frames move. At 60 fps each
        // runs at 30 Hz. The neighbour radii are squared before being passed in.
        if (frameCount % 2 == 0)
        {
            velocityCalculationJob = new VelocityCalculationJob()
            {
                objectVelocities = velocities,
                objectPositions = positions,

                alignmentRadius = settingsInstance.alignmentRadius * settingsInstance.alignmentRadius,
                separationRadius = settingsInstance.separationRadius * settingsInstance.separationRadius,
                cohesionRadius = settingsInstance.cohesionRadius * settingsInstance.cohesionRadius,
                boundRadius = settingsInstance.boundRadius,

                alignmentWeight = settingsInstance.alignmentWeight,
                separationWeight = settingsInstance.separationWeight,
                cohesionWeight = settingsInstance.cohesionWeight,
                attractionWeight = settingsInstance.attractionWeight,

                center = cacheTransform.position
            };

            // Both jobs share the same buffers, and the Complete call in LateUpdate makes one
            // frame's job finish before the next frame schedules the other.
            jobHandle = velocityCalculationJob.Schedule(transformAccessArray);
        }
        else
        {
            positionUpdateJob = new PositionUpdateJob()
            {
                objectVelocities = velocities,
                objectPositions = positions,

                jobDeltaTime = deltaTime,
                maxSpeed = settingsInstance.maxSpeed,
            };

            jobHandle = positionUpdateJob.Schedule(transformAccessArray);
        }
    }

    private void LateUpdate()
    {
        // Forces the scheduled job to finish within the same frame, before the transforms are
        // rendered.
        jobHandle.Complete();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, settingsInstance.boundRadius);
    }

    IEnumerator DelayUpdateWeight()
    {
        while (true)
        {
            // Starting from the current weight makes each new blend continue from where the last
            // one stopped.
            currentWeight = settingsInstance.cohesionWeight;
            targetWeight = Random.Range(minMaxWeight.x, minMaxWeight.y);
            timer = 0.0f;

            yield return new WaitForSeconds(period);
        }
    }

    void AllFlock(float deltaTime)
    {
        foreach (var boid in boids)
        {
            boid.Flock(settingsInstance, deltaTime);
        }
    }
    void AllMove(float deltaTime)
    {
        foreach (var boid in boids)
        {
            boid.Move(settingsInstance, deltaTime);
        }
    }
}
