/*
 * Harvestable flock: visibility spawns or despawns boids through the BoidSpawner instead of
 * toggling the GameObject, and harvesting despawns them.
 */
using UnityEngine;

public class SkyCreatures : AbstractHarvestableObject
{
    [SerializeField]
    private BoidSpawner boidSpawner;
    public override void Harvest()
    {
        PlayHarvest();
    }

    private void PlayHarvest()
    {
        this.boidSpawner.Despawn();
    }

    public override void SetVisible(bool visible)
    {
        if (visible)
            boidSpawner.Spawn();
        else
            boidSpawner.Despawn();
    }
}
