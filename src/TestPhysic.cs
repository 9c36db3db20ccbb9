/*
 * Logs a step-by-step prediction of how far a body travels in three seconds under a constant force
 * with per-step velocity damping. It also logs the transform's forward vector on every physics
 * step.
 */
using UnityEngine;

public class TestPhysic : MonoBehaviour
{

    public float initialVelocity;
    public float force;
    public float time;

    Rigidbody ballRigidbody;
    // Start is called before the first frame update
    void Start()
    {
        ballRigidbody = transform.GetComponent<Rigidbody>();
        CalculateDisplacement(force / ballRigidbody.mass, 3f);
    }

    void FixedUpdate()
    {
        Debug.Log("forward : " + transform.forward);
        Debug.Log("back at 9.0 : " + -transform.forward * 9.0f);
    }

    float CalculateDisplacement(float acceleration, float time)
    {
        float curVelocity = 0;
        float dragResistence = Mathf.Clamp01(1 - 0.8f * Time.fixedDeltaTime);
        float currentConstV = acceleration * Time.fixedDeltaTime;
        float displacement = 0;
        for (float i = 0; i < time / Time.fixedDeltaTime; i++) {
            // Each fixed step adds acceleration times the step length, then scales velocity by 1 -
            // 0.8 * step; with a step of 0.02 that factor is 0.984, applied about time / step
            // times.
            curVelocity = (curVelocity + currentConstV) * dragResistence;
            displacement += curVelocity * Time.fixedDeltaTime;
        }
        Debug.Log("Predict displacement : " + displacement);
        return displacement;
    }
}
