/*
 * Moves the object each physics step by force divided by mass, applied directly as a displacement
 * rate without a Rigidbody.
 */
using UnityEngine;

public partial class Cloud : MonoBehaviour
{
    [Min(0.0001f)]
    public float mass;

    [HideInInspector]
    public Vector3 force;

    private void FixedUpdate()
    {
        Vector3 acceleration = force / mass;
        transform.position = transform.position + acceleration * Time.fixedDeltaTime;
    }
}
