/*
 * Asset holding the speed, neighbour radii and rule weights read by Boid, BoidSpawner and Flock.
 * Radii are in world units and are squared before distance comparisons.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BoidSettings", menuName = "Boid Settings")]
public class BoidSettings : ScriptableObject
{
    public float maxSpeed;
    public float alignmentRadius;
    public float separationRadius;
    public float cohesionRadius;
    public float obstacleRadius;
    public float boundRadius;

    public float alignmentWeight;
    public float separationWeight;
    public float cohesionWeight;
    public float avoidanceWeight;
    public float attractionWeight;
}
