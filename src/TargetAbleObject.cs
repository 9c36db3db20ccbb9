using UnityEngine;

/// <summary>
/// Base for anything that can be aimed at. It caches its Transform on Awake and holds a targetable
/// flag, and subclasses report availability and velocity.
/// </summary>
public abstract class TargetAbleObject : MonoBehaviour
{
    protected Transform cacheTransform;
    protected bool isTargetAble = true;

    public Transform CacheTransform { get => cacheTransform; }
    public bool IsTargetAble { get => isTargetAble; set => isTargetAble = value; }

    /// <summary>
    /// A subclass that overrides this must call the base, or CacheTransform stays null.
    /// </summary>
    protected virtual void Awake()
    {
        cacheTransform = transform;
    }

    protected virtual void Start() { }

    public void SetTargetAble(bool targetAble)
    {
        isTargetAble = targetAble;
    }
    public abstract bool IsTargetAvailable();
    public abstract Vector3 GetVelocity();
}
