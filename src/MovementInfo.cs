using UnityEngine;

/// <summary>
/// One turn-straight-turn path: the turning circles, where the straight leg leaves the first
/// circle and meets the second, and how long the whole path takes.
/// </summary>
public class MovementInfo
{
    public MovementType mmType = MovementType.None;
    public Transform startTransform;
    public CustomTransform endTransform;
    public Vector3 startCenter;
    public Vector3 endCenter;
    public Vector3 departurePoint;
    public Vector3 reentryPoint;
    public float travelTime = float.MaxValue;
}
