/// <summary>
/// Serializable record of a found obstacle: starting distance, side found and projectile flag.
/// </summary>
[System.Serializable]
public struct FoundObstacle
{
    public float StarterDis;
    public AvoidingOrientationType FoundSide;
    public bool IsProjectile;
}
