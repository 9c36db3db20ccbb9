/*
 * Aligns the emitted trail particles with the object's heading each frame.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class SideTrailParticle : MonoBehaviour
{
    ParticleSystem trailsParticle;
    float trailSpeed;
    int speedModifier;

    Vector3 lastPosition = Vector3.zero;

    private void Start()
    {
        trailsParticle = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        var trailsBurstPart = trailsParticle.main;
        // The yaw in radians is multiplied by the x scale. A yaw of 90 with scale -1 gives about
        // -1.57, so mirrored objects emit with the opposite rotation.
        trailsBurstPart.startRotation = transform.localScale.x * transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
    }
}
