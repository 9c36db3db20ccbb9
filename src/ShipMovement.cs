/*
 * Moves a ship's rigidbody with forces, either from held keys or by steering itself toward a
 * target point set through SetTargetVector. Awake finds the rigidbody, and Start derives top
 * speeds from its drag and mass. Update reads W/A/S/D, applies thrust, feeds the animators and
 * records whether any key is down. FixedUpdate runs the autopilot only when no key was down. It
 * turns the target direction into local forward and sideways commands, lets
 * CalculateShipAcceleration scale each axis so the ship brakes in time, and applies the resulting
 * forces. Any key press drops the target.
 */
using UnityEngine;

public partial class ShipMovement : MonoBehaviour
{
    /// <summary>
    /// Target point in world space; Vector3.zero means no target, so the autopilot is idle while it
    /// holds that value and a target exactly at the origin cannot be set.
    /// </summary>
    private Vector3 tVec;
    [HideInInspector]
    public Rigidbody rb;
    float heading;
    float bearing;

    /// <summary>
    /// Used as a force in newtons, not a speed: forward thrust applied with ForceMode.Force, so
    /// ForwardSpeed / mass is the forward acceleration in m/s².
    /// </summary>
    public float ForwardSpeed = 2000;
    /// <summary>
    /// Force for sideways and reverse thrust, from keys and autopilot alike; its ratio to
    /// ForwardSpeed weights the autopilot's forward component.
    /// </summary>
    public float ManoeuvringSpeed = 500;
    public float StopThreshold = 0.5f;
    /// <summary>
    /// Speed magnitude sampled each physics step for the float overload of
    /// CalculateShipAcceleration.
    /// </summary>
    float currentSpeed;
    public Animator baseAnimator;
    public Animator propellerAnimator;
    public Animator trailAnimator;
    /// <summary>
    /// Overwritten in Start, so any inspector value is lost; UpdateAnimation divides by it and
    /// sideMaxSpeed to normalise speeds.
    /// </summary>
    public float maxSpeed;
    public float sideMaxSpeed;
    /// <summary>
    /// Signed forward thrust command: -1, 0 or 1 from keys, or a scaled value from the autopilot;
    /// also drives the propeller animation.
    /// </summary>
    float currentAcceleration;
    /// <summary>
    /// Signed sideways command set only by the autopilot, positive toward the ship's right.
    /// </summary>
    float currentPortStarBoardSpeed;

    float smoothAccelAnim; // Use a delayed dynamic acceleration for the animation
    float smoothAccelVelo; // Required by SmoothDamp

    // Used to inverse StopThreshold measure when there is player input
    bool isInput;

    /// <summary>
    /// GetComponentInChildren also checks this GameObject first; every other method uses rb, so it
    /// must be found before Start.
    /// </summary>
    void Awake()
    {
        // Assign the child GameObject that has the needed rigidbody and collider:
        rb = GetComponentInChildren<Rigidbody>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Approximate terminal speed under full forward force, less one step of drag loss.
        // Example: 2000 N, drag 1, mass 1000 kg and a 0.02 s step give (2000 - 40) / 1000 = 1.96
        // m/s. A drag of 0 makes this infinite, which turns the animator speed ratios into 0.
        maxSpeed = (ForwardSpeed / rb.drag - Time.fixedDeltaTime * ForwardSpeed) / rb.mass;
        sideMaxSpeed = (ManoeuvringSpeed / rb.drag - Time.fixedDeltaTime * ManoeuvringSpeed) / rb.mass;
        // Multiplying m/s by 3.6 gives km/h.
        Debug.Log("Max. Speed: " + (maxSpeed * 3.6f).ToString() + " Km/H");
        Debug.Log("Max. Acceleration: " + (ForwardSpeed / rb.mass).ToString("F2") + "m/s².");
        tVec = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        // Any key at all, not only the movement keys, counts as input and cancels the autopilot in
        // the next FixedUpdate.
        isInput = Input.anyKey;
        // Forces added here accumulate until the next physics step, so each frame adds its share.
        float frameScale = Time.deltaTime / Time.fixedDeltaTime;
        if (Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.D))
        {
            // A wins when A and D are both held; sideways force uses ManoeuvringSpeed along the
            // ship's right axis.
            if (Input.GetKey (KeyCode.A))
                rb.AddForce (rb.transform.right * -1 * ManoeuvringSpeed * frameScale, ForceMode.Force);
            else if (Input.GetKey (KeyCode.D))
                rb.AddForce (rb.transform.right * ManoeuvringSpeed * frameScale, ForceMode.Force);
        }

        if (Input.GetKey (KeyCode.W) || Input.GetKey (KeyCode.S))
        {
            // W wins over S; reverse uses the weaker ManoeuvringSpeed, which GetMaxBackward
            // reports.
            if (Input.GetKey (KeyCode.W))
            {
                currentAcceleration = 1;
                rb.AddForce (rb.transform.forward * ForwardSpeed * frameScale, ForceMode.Force);
            }
            else if (Input.GetKey (KeyCode.S))
            {
                currentAcceleration = -1;
                rb.AddForce (rb.transform.forward * -1 * ManoeuvringSpeed * frameScale, ForceMode.Force);
            }
        }
        else
        {
            // Cleared when neither W nor S is held, so the propeller animation eases back to idle;
            // A and D leave it untouched.
            currentAcceleration = 0;
        }
        UpdateAnimation();
    }

    private void FixedUpdate()
    {
        // Player input overrides the autopilot and clears the target, so steering stays off until
        // SetTargetVector is called again.
        if (isInput == true)
        {
            tVec = Vector3.zero;
            return;
        }

        currentSpeed = rb.velocity.magnitude;

        if (tVec != Vector3.zero)
        {
            Debug.DrawLine(transform.position, tVec);

            Vector3 dirToTVec = tVec - transform.position;
            // Rotating by the negated Euler angles brings the target direction into the ship's
            // frame (exact for a yaw-only rotation), then normalises it.
            Vector3 localVec = (Quaternion.Euler(-transform.eulerAngles) * dirToTVec).normalized;

            // When the target is ahead, z is weighed by ratio and mag rescales the vector so the
            // larger of abs(x) and z times ratio becomes 1. Example: ratio 0.25 and (0.6, 0, 0.8):
            // 0.2 < 0.6, so mag = 1 / 0.6 and the vector becomes (1, 0, 0.333). A target straight
            // ahead (x = 0) gives (0, 0, 1); a target beside or behind keeps the unit vector.
            float ratio = ManoeuvringSpeed / ForwardSpeed;
            float mag = 1;
            if (localVec.z > 0)
            {
                mag = localVec.z * ratio > Mathf.Abs(localVec.x) ? 1 / Mathf.Abs(localVec.z * ratio) : 1 / Mathf.Abs(localVec.x);
                if (localVec.x != 0)
                    localVec.z = localVec.z * ratio;
                else
                    mag = 1 / Mathf.Abs(localVec.z);
            }
            localVec *= mag;
            // Forward components use ForwardSpeed and reverse components ManoeuvringSpeed;
            // invertForce is the push in the opposite direction, which the helper uses for braking
            // distance.
            Vector3 force = new Vector3(ManoeuvringSpeed, 0, localVec.z > 0 ? ForwardSpeed : ManoeuvringSpeed);
            force = Vector3.Scale(force, localVec);
            Vector3 invertForce = new Vector3(ManoeuvringSpeed, 0, -localVec.z > 0 ? ForwardSpeed : ManoeuvringSpeed);
            invertForce = Vector3.Scale(invertForce, -localVec);
            // Returns a per-axis factor that keeps, reverses or tapers the thrust on each local
            // axis.
            Vector3 forceMag = CalculateShipAcceleration(force, invertForce);
            localVec = Vector3.Scale(localVec, forceMag);
            currentAcceleration = localVec.z;
            currentPortStarBoardSpeed = localVec.x;

            // While thrusting forward, the angle between velocity and target direction is
            // multiplied by the cross product's y, which gives it a sign; when that product is
            // nonzero and strictly between -90 and 90, the sideways command becomes full ±1 toward
            // the target's side. With zero velocity the cross product is zero, so nothing changes.
            if (currentAcceleration > 0)
            {
                float angle = Vector3.Angle(rb.velocity.normalized, dirToTVec.normalized);
                angle *= Vector3.Cross(rb.velocity.normalized, dirToTVec.normalized).y;
                if (Mathf.Approximately(angle, 0) == false && angle < 90 && angle > -90)
                {
                    currentPortStarBoardSpeed = Mathf.Sign(angle);
                }
            }

            Debug.DrawRay(transform.position, rb.velocity * 20, Color.red);
            // No frameScale here because FixedUpdate runs once per physics step; reverse thrust
            // uses ManoeuvringSpeed as in Update.
            if (currentAcceleration > 0)
                rb.AddForce (rb.transform.forward * (ForwardSpeed * currentAcceleration), ForceMode.Force);
            else
                rb.AddForce (rb.transform.forward * (ManoeuvringSpeed * currentAcceleration), ForceMode.Force);

            if (currentPortStarBoardSpeed != 0)
            {
                rb.AddForce (rb.transform.right * (ManoeuvringSpeed * currentPortStarBoardSpeed), ForceMode.Force);
            }
        }

    }

    /// <summary>
    /// Expects a world position; passing Vector3.zero clears the target.
    /// </summary>
    public void SetTargetVector(Vector3 newTarget)
    {
        tVec = newTarget;
        Debug.Log("SetTargetVector : " + newTarget.ToString());
    }

    /// <summary>
    /// Simulates motion from rest under constant acceleration, stepping at the physics rate with a
    /// fixed friction factor of 1 - 0.8 times dt rather than rb.drag, and sums each step's travel.
    /// The loop runs ceil(time / dt) steps: time 0.05 s with dt 0.02 s gives 3; time of 0 or less
    /// returns 0.
    /// </summary>
    public float CalculateDisplacement(float acceleration, float time)
    {
        float currentVelo = 0; //Velocity in the end of each frame
        float FrictionControl = Mathf.Clamp01(1 - 0.8f * Time.fixedDeltaTime);
        float invFrameTime = acceleration * Time.fixedDeltaTime;//Invert time to use on MultAdd
        float distance = 0;//Total distance travelled at the end of the frames
        for (float t = 0; t < time / Time.fixedDeltaTime ; t++)
        {
            currentVelo = (currentVelo + (invFrameTime)) * (FrictionControl);
            distance += currentVelo * Time.fixedDeltaTime;//Ammount added on that frame
        }
        return distance;
    }

    /// <summary>
    /// Steps a moving body with the given deceleration and rb.drag until its speed is no longer
    /// positive and returns the distance covered; acceleration is given as a magnitude and negated,
    /// and a starting speed of 0 or less returns 0.
    /// </summary>
    public float CalculateStopDisplacement(float currentVelo, float acceleration)
    {
        acceleration *= -1;//acceleration starting point is 0
        float FrictionControl = Mathf.Clamp01(1 - rb.drag * Time.fixedDeltaTime);
        float invFrameTime = acceleration * Time.fixedDeltaTime;//Invert time to use on MultAdd
        float distance = 0;//Total distance travelled at the end of the frames
        while (currentVelo > 0)
        {
            currentVelo = (currentVelo + (invFrameTime)) * (FrictionControl);
            distance += currentVelo * Time.fixedDeltaTime;//Ammount added on that frame
        }
        return distance;
    }

    /// <summary>
    /// Single-axis braking logic: returns a thrust factor, positive to accelerate toward tVec,
    /// negative to brake, 0 once settled.
    /// </summary>
    private float CalculateShipAcceleration(float force, float invertForce)
    {
        float distance = Vector3.Distance(tVec, transform.position);
        float acceleration = force / rb.mass;
        float invAcceleration = invertForce / rb.mass;
        // Stopping distance v²/2a, with speed scaled by the per-step drag retention.
        float stopDistance = invAcceleration * Mathf.Pow((currentSpeed * (1 - (Time.fixedDeltaTime * rb.drag))) / invAcceleration, 2) / 2;

        // Vector3.Distance is never negative and Mathf.Sign returns 1 for 0, so multiple always
        // starts at 1.
        float multiple = Mathf.Sign(distance);

        // speedDif is this step's travel at current speed; totalSpeed is the extra travel one step
        // of full acceleration adds.
        float speedDif = currentSpeed * Time.fixedDeltaTime;
        float totalSpeed = acceleration *Mathf.Pow(Time.fixedDeltaTime, 2);
        // Within 0.5 m: if the ship is slow enough to stop in one step, velocity is zeroed and 0
        // returned; otherwise a braking factor proportional to this step's overshoot is returned.
        if (Mathf.Abs(distance) < 0.5f)
        {
            if (Mathf.Abs(speedDif) < totalSpeed)
            {
                rb.velocity = Vector3.zero;
            }
            else
            {
                float overSpeed = Mathf.Abs(speedDif) - Mathf.Abs(distance);
                multiple *= -1 * (overSpeed / totalSpeed);
                return multiple;
            }
            return 0;
        }

        float cDist = Mathf.Abs(distance) - (currentSpeed * Time.fixedDeltaTime) - (currentSpeed * multiple * Time.fixedDeltaTime);//distance after displacement
        // Less room than the stopping distance reverses thrust to brake; within one acceleration
        // step of the braking point, thrust is cut to the remaining fraction, weighted by the
        // force ratio.
        if (cDist < stopDistance)
        {
            multiple *= -1;
        }
        else if (totalSpeed > Mathf.Abs(cDist - stopDistance))
        {
            float ratio = Mathf.Abs(force) / Mathf.Abs(invertForce);
            multiple *= Mathf.Abs(cDist - stopDistance) / Mathf.Abs(totalSpeed) * ratio;
        }

        // Forward thrust is halved within 50 m of the target.
        if (Mathf.Abs(distance) < 50 && multiple > 0) multiple *= 0.5f;
        return multiple;
    }

    /// <summary>
    /// Per-axis braking logic in the ship's local frame: returns factors for x and z that keep
    /// thrust toward the target, reverse it to brake, or taper it near the braking point.
    /// </summary>
    private Vector3 CalculateShipAcceleration(Vector3 force, Vector3 invertForce)
    {
        Vector3 acceleration = force / rb.mass;
        Vector3 invAcceleration = invertForce / rb.mass;
        transform.TransformDirection(force);
        // Distance and velocity are put in local axes so they line up with the force components.
        Vector3 distance = transform.InverseTransformDirection(tVec - transform.position);
        Vector3 speed = transform.InverseTransformDirection(rb.velocity);
        Vector3 speedAfterDisplacement = speed * Time.fixedDeltaTime;

        // Stopping distance per axis is v² / (2a), where v is the speed left after one step of
        // drag, written as a times (v / a)² / 2; it is 0 when not moving on that axis. Example: 4
        // m/s, drag 1, dt 0.02 gives 3.92 m/s; braking at 2 m/s² needs about 3.84 m.
        float frictionSpeed = (speed.x * (1 - (Time.fixedDeltaTime * rb.drag))) / invAcceleration.x;
        frictionSpeed = Mathf.Pow(frictionSpeed, 2);
        float xStopDistance = speedAfterDisplacement.x == 0 ? 0 : Mathf.Abs(invAcceleration.x * frictionSpeed / 2);

        frictionSpeed = (speed.z * (1 - (Time.fixedDeltaTime * rb.drag))) / invAcceleration.z;
        frictionSpeed = Mathf.Pow(frictionSpeed, 2);
        float zStopDistance = speedAfterDisplacement.z == 0 ? 0 : Mathf.Abs(invAcceleration.z * frictionSpeed / 2);


        // Starts with full thrust on x and z; y is never changed, so no vertical force is asked
        // for.
        Vector3 multiple = new Vector3(1, 0, 1);
        Vector3 totalSpeed = acceleration*Mathf.Pow(Time.fixedDeltaTime, 2);

        // Settled: within 0.5 m and moving under 0.02 m per step (1 m/s at a 0.02 s step),
        // velocity is zeroed and no thrust returned.
        if (distance.magnitude < 0.5f && speedAfterDisplacement.magnitude < 0.02f)
        {
            rb.velocity = Vector3.zero;
            return Vector3.zero;
        }

        // Close on x (within 1.5 acceleration steps): if moving against the thrust direction or
        // faster than one step adds, the factor becomes a brake proportional to the overshoot,
        // capped at -1; otherwise x thrust stops. Example: step travel 0.1, distance 0.02,
        // totalSpeed 0.04 gives -2, capped to -1.
        if (Mathf.Abs(distance.x) < Mathf.Abs(totalSpeed.x)*1.5f)
        {
            if (Mathf.Sign(speedAfterDisplacement.x) != Mathf.Sign(totalSpeed.x) || Mathf.Abs(speedAfterDisplacement.x) > Mathf.Abs(totalSpeed.x))
            {
                float overSpeed = Mathf.Abs(speedAfterDisplacement.x) - Mathf.Abs(distance.x);
                multiple.x *= Mathf.Max(-1f, -1 * (overSpeed / Mathf.Abs(totalSpeed.x)));
            }
            else
            {
                multiple.x = 0;
            }
        }

        // Same rule on z, with a one-step window instead of 1.5.
        if (Mathf.Abs(distance.z) < Mathf.Abs(totalSpeed.z))
        {
            if (Mathf.Sign(speedAfterDisplacement.z) != Mathf.Sign(totalSpeed.z) || Mathf.Abs(speedAfterDisplacement.z) > Mathf.Abs(totalSpeed.z))
            {
                float overSpeed = Mathf.Abs(speedAfterDisplacement.z) - Mathf.Abs(distance.z);
                multiple.z *= Mathf.Max(-1f, -1 * (overSpeed / Mathf.Abs(totalSpeed.z)));
            }
            else
            {
                multiple.z = 0;
            }
        }

        // Reverses x thrust when the distance left after this step is inside the stopping
        // distance, or scales it to the fraction of a step left before the braking point.
        if (multiple.x != 0)
        {
            float afterDist = distance.x - (speedAfterDisplacement.x + (totalSpeed.x * multiple.x));//distance after displacement
            if (Mathf.Abs (afterDist) < xStopDistance)
            {
                multiple.x *= -1;
            }
            else if (Mathf.Abs(totalSpeed.x) > Mathf.Abs(afterDist - xStopDistance))
            {
                multiple.x *= Mathf.Abs(afterDist - xStopDistance) / Mathf.Abs(totalSpeed.x);
            }
        }

        // Same braking-point check on z.
        if (multiple.z != 0)
        {
            float afterDist = distance.z - (speedAfterDisplacement.z + (totalSpeed.z * multiple.z));//distance after displacement
            if (Mathf.Abs(afterDist) < zStopDistance)
            {
                multiple.z *= -1;
            }
            else
            {
                // On z the taper is also multiplied by ManoeuvringSpeed / ForwardSpeed.
                float ratio = ManoeuvringSpeed/ ForwardSpeed;
                if (Mathf.Abs(totalSpeed.z) > Mathf.Abs(afterDist - zStopDistance))
                {
                   multiple.z *= Mathf.Abs(afterDist - zStopDistance) / Mathf.Abs(totalSpeed.z) * ratio;
                }
            }
        }

        return multiple;
    }

    /// <summary>
    /// Forward acceleration in m/s² under full thrust.
    /// </summary>
    public float GetMaxAcceleration()
    {
        return ForwardSpeed / rb.mass;
    }

    /// <summary>
    /// Reverse acceleration in m/s², from the ManoeuvringSpeed force that S and autopilot reverse
    /// both use.
    /// </summary>
    public float GetMaxBackward()
    {
        return ManoeuvringSpeed / rb.mass;
    }

    /// <summary>
    /// Sends local speeds to the animators as fractions of the maxima from Start, so 1 means top
    /// speed; null animators are skipped.
    /// </summary>
    void UpdateAnimation()
    {
        Vector3 localVelocity = transform.InverseTransformDirection(rb.velocity);
        Vector3 localAngularVelocity = transform.InverseTransformDirection(rb.angularVelocity);
        if (baseAnimator != null)
        {
            baseAnimator.SetFloat("ForwardSpeed", localVelocity.z / maxSpeed);
            // SideOn is set only when drifting sideways with exactly zero yaw rate.
            baseAnimator.SetBool("SideOn", (localAngularVelocity.y == 0 && localVelocity.x != 0) ? true : false);
            baseAnimator.SetFloat("Side", localVelocity.x / sideMaxSpeed);
        }

        if (trailAnimator != null)
        {
            trailAnimator.SetFloat("ForwardSpeed", localVelocity.z / maxSpeed);
            trailAnimator.SetFloat("Side", localVelocity.x / sideMaxSpeed);
        }

        // Eases the propeller value toward the thrust command over about a second; smoothAccelVelo
        // carries SmoothDamp's state between frames.
        smoothAccelAnim = Mathf.SmoothDamp(smoothAccelAnim, currentAcceleration, ref smoothAccelVelo, 1);
        if (propellerAnimator != null)
        {
            propellerAnimator.SetFloat("ForwardRatio", smoothAccelAnim);
        }
    }
}
