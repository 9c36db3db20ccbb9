/*
 * Places and sizes the shield's visual sphere from a box or capsule collider, and plays particle
 * effects when the shield blocks a hit or breaks.
 */
using static ResourceSystem;
using UnityEngine;

public class ProjectileShieldVFX : MonoBehaviour
{
    [SerializeField, Header("Shield Particles")] public ParticleSystem ShieldBlockParticle = null;

    [SerializeField] public ParticleSystem ShieldBreakParticle = null;

    public void SetupShieldPosAndScaleFromBoxOrCapsuleCollider(Collider collider)
    {
        // Any other collider type leaves the transform as it is.
        if (collider is BoxCollider boxCollider)
        {
            // The sphere is centered on the collider's x and z, with y held at zero.
            transform.localPosition = new Vector3(boxCollider.center.x, 0, boxCollider.center.z);

            // Adds 1 / lossyScale.x to the half size, then doubles it into a diameter; a 4 by 2
            // box on an object scaled 2 gives (2 + 0.5) × 2 = 5.
            float compensationDist = 1 / boxCollider.transform.lossyScale.x;
            float maxDim = Mathf.Max(boxCollider.size.x, boxCollider.size.z) * 0.5f + compensationDist;

            maxDim *= 2;
            
            transform.localScale = Vector3.one * maxDim;
        }
        else if (collider is CapsuleCollider cCollider)
        {
            transform.localPosition = new Vector3(cCollider.center.x, 0, cCollider.center.z);

            float compensationDist = 1 / cCollider.transform.lossyScale.x;
            // A capsule uses the larger of its diameter and its height in the same way.
            float maxDim = Mathf.Max(cCollider.radius * 2, cCollider.height) * 0.5f + compensationDist;

            maxDim *= 2;

            transform.localScale = Vector3.one * maxDim;
        }
    }

    public void PlayShieldBlock(Vector3 ImpactPoint, float damageDealt)
    {
        // Turns the block particles to face from the shield center toward the impact point.
        Quaternion rot = Quaternion.LookRotation(Vector3.Normalize(ImpactPoint - transform.position), UnityEngine.Vector3.up);

        ShieldBlockParticle.transform.rotation = rot;

        ShieldBlockParticle.Play();
    }

    public void ShieldBroken()
    {
        ShieldBreakParticle.Stop();

        if (!ShieldBreakParticle.isPlaying)
        {
            ShieldBreakParticle.Play();
        }
    }

    public void ChangeShieldState(ShieldStates fromState, ShieldStates toState)
    {
        switch (toState)
        {
            case ShieldStates.None:
                break;
            case ShieldStates.Full:
                break;
            case ShieldStates.Low:
                break;
            case ShieldStates.Depleted:
                break;
            case ShieldStates.Off:
                break;
        }
    }
}
