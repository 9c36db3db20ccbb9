/*
 * Per-boid steering and movement for a flock. Flock counts down a random 1–2 second cooldown. When
 * it expires, Flock rebuilds velocity from the boid's forward direction plus weighted alignment,
 * separation, cohesion and attraction terms taken from the shared boids list. Move clamps that
 * velocity, eases the yaw toward it and advances the position along the current forward at
 * maxSpeed. Both take the caller's BoidSettings and frame delta, and boids, center and velocity
 * are assigned from outside before either runs.
 */
using UnityEngine;

public partial class Boid : MonoBehaviour
{
    // 공통 참조 정보
    [HideInInspector] public System.Collections.Generic.List<Boid> boids;
    [HideInInspector] public System.Collections.Generic.List<GameObject> obstacles;
    [HideInInspector] public Transform center;

    /// <summary>
    /// Seconds left until the next steering pass; re-rolled at random so boids spawned together do
    /// not all recompute on the same frame.
    /// </summary>
    private float internalFlockUpdateCooldown;
    private int id;
    public int Id { get => id; set => id = value; }

    private Transform cacheTransfrom;
    public Transform CacheTransfrom { get => cacheTransfrom; set => cacheTransfrom = value; }

    [HideInInspector] public Vector3 velocity;
    /// <summary>
    /// Position that Move advances from; it is read from the transform only in Awake and afterwards
    /// written back on each Move.
    /// </summary>
    private Vector3 cachePosition;
    /// <summary>
    /// Only the y component is used, so the boid turns around the up axis alone.
    /// </summary>
    private Vector3 cacheEulerAngles;

    private void Awake()
    {
        cacheTransfrom = transform;
        cachePosition = cacheTransfrom.position;
    }

    private void Start()
    {
        RandomFlockUpdateCooldown();
    }
    private void RandomFlockUpdateCooldown()
    {
        internalFlockUpdateCooldown = Random.Range(1.0f, 2.0f);
    }
    public void Flock(BoidSettings settings, float deltaTime)
    {
        internalFlockUpdateCooldown -= deltaTime;
        if (internalFlockUpdateCooldown > 0) return;
        RandomFlockUpdateCooldown();

        // Starting from the current facing makes the old heading the base the rule terms are added
        // onto, instead of adding onto the previous pass's velocity.
        velocity = cacheTransfrom.forward;
        CalculateVelocity(settings);
    }
    public void Move(BoidSettings settings, float deltaTime)
    {
        velocity = Vector3.ClampMagnitude(velocity, settings.maxSpeed);

        // Signed yaw from world forward to the velocity, measured around up; for example a
        // velocity of (1, 0, 0) gives 90°.
        float targetAngle = Vector3.SignedAngle(Vector3.forward, velocity, Vector3.up);
        // LerpAngle with t = deltaTime closes a deltaTime fraction of the remaining gap each frame
        // and handles the wrap from 359° to 1°.
        cacheEulerAngles = Vector3.up * Mathf.LerpAngle(cacheEulerAngles.y, targetAngle, deltaTime);

        // Movement follows the facing at full maxSpeed, not the velocity's length, so velocity
        // only steers the rotation.
        cachePosition = cachePosition + (deltaTime * settings.maxSpeed * cacheTransfrom.forward);

        cacheTransfrom.SetPositionAndRotation(cachePosition, Quaternion.Euler(cacheEulerAngles));
    }
    private void CalculateVelocity(BoidSettings settings)
    {
        Vector3 alignmentVelocity = Vector3.zero, separationVelocity = Vector3.zero, cohesionVelocity = Vector3.zero;
        int alignmentCount = 0, cohesionCount = 0;

        for (int i = 0; i < boids.Count; i++)
        {
            Boid targetBoid = boids[i];
            // Skips itself so its own velocity and position do not bias the averages.
            if (targetBoid == this) continue;

            Vector3 targetPosition = targetBoid.CacheTransfrom.position;
            Vector3 diff = cacheTransfrom.position - targetPosition;
            // Squared distance avoids a square root, which is why each radius is squared below
            // before comparing.
            float sqrMagnitude = Vector3.SqrMagnitude(diff);

            if (sqrMagnitude < settings.alignmentRadius * settings.alignmentRadius)
            {
                alignmentVelocity += targetBoid.velocity;
                alignmentCount++;
            }
            if (sqrMagnitude < settings.separationRadius * settings.separationRadius)
            {
                // diff / |diff|² points away from the neighbour with length 1/distance, e.g. a
                // neighbour 2 units away adds 0.5, so closer neighbours push harder.
                separationVelocity += diff / sqrMagnitude;
            }
            if (sqrMagnitude < settings.cohesionRadius * settings.cohesionRadius)
            {
                cohesionVelocity += targetPosition;
                cohesionCount++;
            }
        }

        // 나머지 원소끼리 균형 맞추기 (Balancing)
        // 각 보이드의 주변에 있는 다른 보이드들의 평균 가중치를 구합니다.
        if (alignmentCount > 0) alignmentVelocity /= alignmentCount;
        if (cohesionCount > 0)
        {
            cohesionVelocity /= cohesionCount;
            // Turns the neighbours' average position into an offset from this boid toward that
            // centre.
            cohesionVelocity -= cacheTransfrom.position;
        }

        // 나머지 원소와 연산 경중 맞추기 (Scaling)
        // 규칙의 중요도대로 가중치를 둡니다. (원래는 중요도가 없지만 조금 더 현실적인 흐름을 만들기 위해서 이를 둡니다.)
        if (settings.alignmentWeight > 0) velocity += (alignmentVelocity * settings.alignmentWeight);
        if (settings.separationWeight > 0) velocity += (separationVelocity * settings.separationWeight);
        if (settings.cohesionWeight > 0) velocity += (cohesionVelocity * settings.cohesionWeight);

        // Attraction
        if (settings.attractionWeight > 0)
        {
            // Dividing by boundRadius makes the pull 1 at the bound edge, e.g. 20 units from
            // center with boundRadius 40 gives length 0.5.
            Vector3 attractionVelocity = (center.position - cacheTransfrom.position) / settings.boundRadius;
            velocity += (attractionVelocity * settings.attractionWeight);
        }
    }
}
