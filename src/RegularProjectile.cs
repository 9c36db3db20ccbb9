/*
 * GenericProjectile subclass whose Awake only calls the base Awake.
 */
using Fusion;
using UnityEngine;

public class RegularProjectile : GenericProjectile
{
    protected override void Awake()
    {
        base.Awake();
    }
}
