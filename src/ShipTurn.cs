/*
 * Turns a ship's rigidbody about the vertical axis, either by Q/E torque or by steering itself to
 * face a target point set through SetTargetVector. Start derives angular acceleration and top turn
 * rate in degrees from MaxTorque and the rigidbody's inertia. Update applies key torque and
 * records whether any key is down. FixedUpdate, when no key was down, compares current and target
 * headings, chooses a torque factor that turns toward the target and brakes in time to stop on it,
 * and applies it while feeding the animators.
 */
using UnityEngine;

public partial class ShipTurn : MonoBehaviour
{
    /// <summary>
    /// Target point in world space; Vector3.zero means no target.
    /// </summary>
    private Vector3 tVec;
    [HideInInspector]
    public Rigidbody rb;
    float heading;
    float bearing;

    /// <summary>
    /// Degrees per second squared under full torque, set in Start.
    /// </summary>
    float angularAcceleration;
    /// <summary>
    /// Current yaw rate in degrees per second, sampled each physics step.
    /// </summary>
    float turnSpeed;
    /// <summary>
    /// Torque in N·m about the world up axis; the autopilot applies it times a factor in [-1, 1].
    /// </summary>
    public float MaxTorque=7.5f;
    public float StopThreshold = 0.5f;
    public Animator baseAnimator;
    public Animator propellerAnimator;
    public Animator trailAnimator;

    /// <summary>
    /// Approximate top yaw rate in degrees per second, used to normalise the animator turn values.
    /// </summary>
    float topAngularVelocity;
    private float smoothTurnAnim; // Use a delayed turning value for the animation
    private float smoothTurnVelo; // Required by SmoothDamp
    // Used to inverse StopThreshold measure when there is player input
    bool isInput;

    void Awake()
    {
        // Assign the child GameObject that has the needed rigidbody and collider:
        rb = GetComponentInChildren<Rigidbody>();
    }

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Inertia: " + rb.inertiaTensor.z.ToString("F2") + " kg*m²");
        Debug.Log("Max. Torque: " + MaxTorque.ToString() + " N*m");
        // Torque over the Y inertia gives rad/s², converted to degrees: 7.5 N·m over 1.5 kg·m² is
        // 5 rad/s², about 286.5°/s².
        angularAcceleration = MaxTorque / rb.inertiaTensor.y * Mathf.Rad2Deg;
        Debug.Log("Max. Angular Acceleration: " + angularAcceleration.ToString("F2") + "°/s².");
        // Same terminal-rate estimate as the ship's top speed, using angularDrag; an angular drag
        // of 0 makes it infinite and the animator turn values 0.
        topAngularVelocity =
            ((MaxTorque / rb.angularDrag) - Time.fixedDeltaTime * MaxTorque) / rb.inertiaTensor.y * Mathf.Rad2Deg;//in Degrees
        tVec = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        // Any key counts as input and cancels the autopilot in the next FixedUpdate.
        isInput = Input.anyKey;
        if (Input.GetKey (KeyCode.Q) || Input.GetKey (KeyCode.E))
        {
            // Q wins when both are held; torque added in Update accumulates until the next physics
            // step, hence the scaling by frame time.
            if (Input.GetKey (KeyCode.Q))
                rb.AddTorque (Vector3.up * -1 * MaxTorque * Time.deltaTime / Time.fixedDeltaTime);
            else if (Input.GetKey (KeyCode.E))
                rb.AddTorque (Vector3.up * 1 * MaxTorque * Time.deltaTime / Time.fixedDeltaTime);
        }

        UpdateAnimation();
    }

    void FixedUpdate()
    {
        // Player input clears the target, so turning stays manual until SetTargetVector is called
        // again.
        if (isInput)
        {
            tVec = Vector3.zero;
            return;
        }

        turnSpeed = rb.angularVelocity.y * Mathf.Rad2Deg;//actual rotation speed around Y axis (deg/s)
        UpdateAnimation();

        if (tVec != Vector3.zero)
        {
            Debug.DrawLine(transform.position, tVec);
            Quaternion targetRotation = Quaternion.LookRotation(tVec - transform.position);//Global rotation

            // speedDif is the degrees turned in one step at the current rate; totalSpeed is the
            // degrees one step of full torque adds.
            float speedDif = turnSpeed * Time.fixedDeltaTime;//Actual Angle difference since last frame
            float totalSpeed = angularAcceleration * Mathf.Pow(Time.fixedDeltaTime, 2);//Rotatoin added each frame

            // The cross product's y is positive when the target lies to the right, the side
            // positive torque about up turns toward.
            Vector3 cross = Vector3.Cross(transform.rotation * Vector3.forward, targetRotation * Vector3.forward);
            // Yaw difference wrapped into [-180, 180]; 350 - 10 = 340 becomes -20. Only its size
            // is used below; the side comes from cross.
            float deltaAngle = transform.rotation.eulerAngles.y - targetRotation.eulerAngles.y;
            if (deltaAngle > 180)
                deltaAngle -= 360;
            else if (deltaAngle < -180)
                deltaAngle += 360;

            // Settled within 0.5°: rotation is zeroed on all axes, the animation eases to 0 and no
            // torque is applied.
            if (Mathf.Abs(deltaAngle) < 0.5f && speedDif < totalSpeed)
            {
                rb.angularVelocity = Vector3.zero;
                smoothTurnAnim = Mathf.SmoothDamp(smoothTurnAnim, 0, ref smoothTurnVelo, 0.2f);
                if (propellerAnimator != null)
                {
                    propellerAnimator.SetFloat ("TurnRatio", smoothTurnAnim);
                }
                return;
            }
            // Angle needed to stop from the current rate, ω² / (2α); 60°/s at 286.5°/s² needs
            // about 6.3°.
            float stopDistance = angularAcceleration * Mathf.Pow((turnSpeed / angularAcceleration), 2) / 2;

            // Mathf.Sign gives 1 for 0, so a target dead ahead or behind turns right.
            float multiple = Mathf.Sign(cross.y);//Sets the rotation it will use
            // Within one torque step of the target heading: brake in proportion to the overshoot
            // if turning away or too fast, else stop torquing.
            if (Mathf.Abs(deltaAngle) < Mathf.Abs(totalSpeed))
            {
                if ((Mathf.Sign(speedDif) != Mathf.Sign(totalSpeed))  || (Mathf.Abs(speedDif) > Mathf.Abs(totalSpeed))) //Sets rotation to reduce Actual Speed to 0
                {
                    float overSpeed = Mathf.Abs(speedDif) - Mathf.Abs(deltaAngle);
                    multiple *= overSpeed / Mathf.Abs(totalSpeed);

                    // Values beyond ±1 are clamped to ±1, keeping torque within the
                    // limit.
                    if (multiple > 1 || multiple < -1) multiple = Mathf.Clamp(multiple, -1f, 1f);
                }
                else
                {
                    multiple = 0;
                }
            }

            // Heading gap left after this step, using the factor chosen so far.
            float cAngle = Mathf.Abs(deltaAngle) - (speedDif + totalSpeed * multiple);//Global rotation after displacement
            if (multiple != 0)
            {
                // Too little gap to stop reverses torque; within one step of the braking point,
                // torque is cut to the remaining fraction.
                if (cAngle < stopDistance) //Sets rotation to reduce Actual Speed to 0
                {
                    multiple *= -1;
                }
                else if (Mathf.Abs(totalSpeed) > Mathf.Abs(cAngle - stopDistance))
                {
                    multiple *= (Mathf.Abs (cAngle-stopDistance) / Mathf.Abs(totalSpeed));
                }
            }
            smoothTurnAnim = Mathf.SmoothDamp (smoothTurnAnim, multiple, ref smoothTurnVelo, 1);
            if (propellerAnimator != null)
            {
                propellerAnimator.SetFloat ("TurnRatio", smoothTurnAnim);
            }
            // Applied once per physics step, so no frame scaling.
            rb.AddTorque (Vector3.up * multiple * MaxTorque);
        }
    }

    /// <summary>
    /// Sends the local yaw rate as a fraction of topAngularVelocity; runs from Update and again
    /// from FixedUpdate when no key was down.
    /// </summary>
    void UpdateAnimation()
    {
        Vector3 localAngularVelocity = transform.InverseTransformDirection(rb.angularVelocity);
        if (baseAnimator != null)
        {
            baseAnimator.SetFloat("TurnSpeed", localAngularVelocity.y * Mathf.Rad2Deg / topAngularVelocity);
        }
        if (trailAnimator != null)
        {
            trailAnimator.SetFloat("TurnSpeed", localAngularVelocity.y * Mathf.Rad2Deg / topAngularVelocity);
        }
    }

    /// <summary>
    /// Expects a world position; Vector3.zero clears the target.
    /// </summary>
    public void SetTargetVector(Vector3 newTarget)
    {
        tVec = newTarget;
        Debug.Log("SetTargetVector : " + newTarget.ToString());
    }
}
