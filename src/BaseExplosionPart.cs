/*
 * Keeps the explosion stats of a part: damage, blast radius and falloff factor, each behind a
 * plain read-write property.
 */
using Databox;
using UnityEngine;

public class BaseExplosionPart: GenericPart
{
    protected int explosionDamage;
    protected int blastRadius;
    protected float fallOffFactor;

    public int ExplosionDamage { get { return explosionDamage; } set { explosionDamage = value; } }
    public int BlastRadius { get { return blastRadius; } set { blastRadius = value; } }
    public float FallOffFactor { get { return fallOffFactor; } set { fallOffFactor = value; } }

    /// <summary>
    /// A part counts as explosive only while its explosion damage is above zero, so zero or
    /// negative damage returns false.
    /// </summary>
    public bool IsExplode()
    {
        return explosionDamage > 0;
    }

    public override void DestroyPart()
    {
        Destroy(gameObject);
    }
}
