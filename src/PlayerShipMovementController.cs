/*
 * Drives a player airship's Rigidbody from mouse and keyboard. Update holds a mouse target while
 * the left button is down. Otherwise it turns W/S, A/D and Q/E into impulses for forward or
 * reverse thrust, sideways thrust and yaw. FixedUpdate runs only when no key is held. It steers
 * toward the target by splitting the direction into forward and sideways throttles, which
 * CalculateShipAcceleration trims so the ship brakes instead of overshooting. Keyboard input
 * clears the target, and Start derives speed and turn limits from the body's mass, drag and
 * inertia.
 */
using UnityEngine;


public partial class PlayerShipMovementController : MonoBehaviour
{
    private Vector3 targetPos;
    private Vector3 mousePos;
    [HideInInspector]
    public Rigidbody rb;

    Transform ship;
    bool isDragging = false;
    Camera cam;
    float angularAcceleration;
    float turnSpeed;
    bool isInput;

    public float MaxTorque = 7.5f;
    public float ForwardSpeed = 2000;
    public float ManoeuvringSpeed = 500;

    public float maxSpeed;
    public float sideMaxSpeed;
    float topAngularVelocity;
    float currentSpeed;
    float currentAcceleration;
    float currentPortStarBoardSpeed;

    void Awake()
    {
        // The first active child becomes the ship. If no child is active, ship ends as the last
        // child.
        for (int i = 0; i < transform.childCount; i++)
        {
            ship = transform.GetChild(i);
            if (ship.gameObject.activeInHierarchy)
            {
                break;
            }
        }
        rb = GetComponentInChildren<Rigidbody>();
        Airship airship = ship.GetComponent<Airship>();
        if (airship != null)
        {
            airship.enabled = false;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        isDragging = false;
        cam = Camera.main;

        // Approximate top speed under constant ForwardSpeed force and linear drag. For example,
        // force 2000, drag 1, mass 1000 and a step of 0.02 give (2000 - 40) / 1000 = 1.96 m/s.
        maxSpeed = (ForwardSpeed / rb.drag - Time.fixedDeltaTime * ForwardSpeed) / rb.mass;
        sideMaxSpeed = (ManoeuvringSpeed / rb.drag - Time.fixedDeltaTime * ManoeuvringSpeed) / rb.mass;
        Debug.Log("Max. Speed: " + (maxSpeed * 3.6f).ToString() + " Km/H");
        Debug.Log("Max. Acceleration: " + (ForwardSpeed / rb.mass).ToString("F2") + "m/s².");
        Debug.Log("Inertia: " + rb.inertiaTensor.z.ToString("F2") + " kg*m²");
        Debug.Log("Max. Torque: " + MaxTorque.ToString() + " N*m");
        angularAcceleration = MaxTorque / rb.inertiaTensor.y * Mathf.Rad2Deg;
        Debug.Log("Max. Angular Acceleration: " + angularAcceleration.ToString("F2") + "°/s².");
        // Top yaw rate in degrees per second, worked out the same way from torque, angular drag
        // and Y inertia.
        topAngularVelocity = (MaxTorque / rb.angularDrag - Time.fixedDeltaTime * MaxTorque) / rb.inertiaTensor.y * Mathf.Rad2Deg;
        targetPos = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        // The screen point is projected 200 units from the camera, then moved to the ship's height
        // so the target lies in its plane.
        mousePos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,200f));
        mousePos.y = ship.position.y;

        // anyKey also counts mouse buttons. That is why isInput is forced back to false while the
        // left button steers.
        isInput = Input.anyKey;

        if (Input.GetMouseButton(0))
        {
            SetTargetVector(mousePos);
            isInput = false;
        }
        else
        {
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D))
            {
                if (Input.GetKey(KeyCode.A))
                {
                    // A wins over D when both are held. The impulse is scaled by frame time.
                    rb.AddForce(rb.transform.right * -1f * ManoeuvringSpeed * Time.deltaTime, ForceMode.Impulse);
                }
                else if (Input.GetKey(KeyCode.D))
                {
                    rb.AddForce(rb.transform.right * ManoeuvringSpeed * Time.deltaTime, ForceMode.Impulse);
                }
            }
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S))
            {
                if (Input.GetKey(KeyCode.W))
                {
                    // Reverse thrust uses the weaker ManoeuvringSpeed. currentAcceleration records
                    // the direction as 1 or -1.
                    currentAcceleration = 1;
                    rb.AddForce(rb.transform.forward * ForwardSpeed * Time.deltaTime, ForceMode.Impulse);
                }
                else if (Input.GetKey(KeyCode.S))
                {
                    currentAcceleration = -1;
                    rb.AddForce(rb.transform.forward * -1f * ManoeuvringSpeed * Time.deltaTime, ForceMode.Impulse);
                }
            }
            else
            {
                // Throttle is zeroed only when no mouse target is pending.
                if (targetPos == Vector3.zero)
                {
                    currentAcceleration = 0f;
                }
            }
            if (Input.GetKey(KeyCode.Q) || Input.GetKey(KeyCode.E))
            {
                if (Input.GetKey(KeyCode.Q))
                {
                    // Q yaws one way and E the other, about world up. Q wins when both are held.
                    rb.AddTorque(Vector3.up * -1 * MaxTorque * Time.deltaTime, ForceMode.Impulse);
                }
                else if (Input.GetKey(KeyCode.E))
                {
                    rb.AddTorque(Vector3.up * 1 * MaxTorque * Time.deltaTime, ForceMode.Impulse);
                }
            }
        }
    }

    public void SetTargetVector(Vector3 newTarget)
    {
        targetPos = newTarget;
    }

    void FixedUpdate()
    {
        turnSpeed = rb.angularVelocity.y * Mathf.Rad2Deg;
        currentSpeed = rb.velocity.magnitude;

        Vector3 localVel = rb.transform.InverseTransformDirection(rb.velocity);
        Vector3 localAngVel = rb.transform.InverseTransformDirection(rb.angularVelocity);

        // Holding any key skips the autopilot and clears the target below, so keyboard control
        // cancels a mouse move.
        if (!isInput) // false if no keyboard input exists
        {
            // Vector3.zero stands for no target, so a target exactly at the origin is ignored.
            if (targetPos != Vector3.zero)
            {
                Debug.DrawLine(ship.position, targetPos);

                Vector3 diff = targetPos - ship.position;

                // Negating the Euler angles brings the offset into the ship's heading frame, so z
                // is the forward share and x the sideways share.
                Vector3 rotatedPos = (Quaternion.Euler(-ship.eulerAngles) * diff).normalized;

                float sideRatio = ManoeuvringSpeed / ForwardSpeed;
                float directionRatio = 1f;

                if (rotatedPos.z >0)
                {
                    // For a target ahead, the vector is rescaled so its larger component is 1,
                    // with z weighted by sideRatio. With speeds 500/2000, sideRatio is 0.25. For
                    // (0.6,0,0.8), z becomes 0.2 and directionRatio 1/0.6, giving (1,0,0.33). A
                    // target straight ahead gets z = 1.
                    directionRatio = rotatedPos.z * sideRatio > Mathf.Abs(rotatedPos.x) ? 1 / Mathf.Abs(rotatedPos.z * sideRatio) : 1 / Mathf.Abs(rotatedPos.x);
                    if (rotatedPos.x != 0)
                    {
                        rotatedPos.z = rotatedPos.z * sideRatio;
                    }
                    else
                    {
                        directionRatio = 1 / Mathf.Abs(rotatedPos.z);
                    }
                }

                rotatedPos = rotatedPos * directionRatio;

                // Forward force uses ForwardSpeed only for a target ahead. invertForce mirrors it
                // for the opposite direction and feeds the braking estimate.
                Vector3 directionForce = new Vector3(ManoeuvringSpeed, 0, rotatedPos.z > 0 ? ForwardSpeed : ManoeuvringSpeed);
                directionForce = Vector3.Scale(directionForce, rotatedPos);
                
                Vector3 invertForce = new Vector3(ManoeuvringSpeed, 0, -rotatedPos.z > 0 ? ForwardSpeed : ManoeuvringSpeed);
                invertForce = Vector3.Scale(invertForce, -rotatedPos);

                // The per-axis factors turn rotatedPos into throttles that can flip sign to brake.
                Vector3 maxAccel = CalculateShipAcceleration(directionForce, invertForce);
                rotatedPos = Vector3.Scale(rotatedPos, maxAccel);

                currentAcceleration = rotatedPos.z;
                currentPortStarBoardSpeed = rotatedPos.x;

                if (currentAcceleration > 0f)
                {
                    // The angle is multiplied by the cross product's y, so its sign gives the turn
                    // side. Inside the ±90 check, full sideways thrust toward that side replaces
                    // the computed sideways throttle.
                    float currentSteeringAngle = Vector3.Angle(rb.velocity.normalized, (diff).normalized);
                    currentSteeringAngle *= Vector3.Cross(rb.velocity.normalized, (diff).normalized).y;
                    
                    if (!Mathf.Approximately(currentSteeringAngle, 0f) && currentSteeringAngle < 90f && currentSteeringAngle > -90f)
                    {
                        currentPortStarBoardSpeed = Mathf.Sign(currentSteeringAngle);
                    }
                }

                Debug.DrawRay(ship.position, rb.velocity * 20, Color.red);

                if (currentAcceleration > 0)
                {
                    // Positive throttle uses ForwardSpeed, and zero or reverse throttle uses
                    // ManoeuvringSpeed. Both apply as continuous force each physics step.
                    rb.AddForce(rb.transform.forward * (ForwardSpeed * currentAcceleration), ForceMode.Force);
                }
                else
                {
                    rb.AddForce(rb.transform.forward * (ManoeuvringSpeed * currentAcceleration), ForceMode.Force);
                }
                
                if (currentPortStarBoardSpeed != 0f)
                {
                    rb.AddForce(rb.transform.right * (ManoeuvringSpeed * currentPortStarBoardSpeed), ForceMode.Force);
                }
            }
        }
        else
        {
            targetPos = Vector3.zero;
        }
    }

    /// <summary>
    /// Returns sideways (x) and forward (z) factors that start at 1 and are cut, zeroed or reversed
    /// so the ship stops at targetPos. actualMove is the distance one step of full acceleration
    /// adds. The reverse ranges estimate braking distance as v²/(2a), using the drag-damped local
    /// velocity.
    /// </summary>
    Vector3 CalculateShipAcceleration(Vector3 force, Vector3 invertForce)
    {
        Vector3 maxAcceleration = force / rb.mass;
        Vector3 maxReverseAcceleration = invertForce / rb.mass;

        ship.TransformDirection(force);

        Vector3 shipPos = ship.InverseTransformDirection(targetPos-ship.position);
        Vector3 shipVel = ship.InverseTransformDirection(rb.velocity);

        Vector3 moveDir = shipVel * Time.fixedDeltaTime;

        // For example, a local speed of 10, a reverse acceleration of 0.5 and a damping factor of
        // 0.98 give 0.5 × (9.8 / 0.5)² / 2 = 96.04 units.
        float xReverseRange = moveDir.x == 0 ? 0f : Mathf.Abs(maxReverseAcceleration.x * Mathf.Pow((shipVel.x * (1 - Time.fixedDeltaTime * rb.drag)) / maxReverseAcceleration.x, 2f) / 2);
        float zReverseRange = moveDir.z == 0 ? 0f : Mathf.Abs(maxReverseAcceleration.z * Mathf.Pow((shipVel.z * (1 - Time.fixedDeltaTime * rb.drag)) / maxReverseAcceleration.z, 2f) / 2);

        Vector3 result = new Vector3(1, 0, 1);
        Vector3 actualMove = maxAcceleration * Mathf.Pow(Time.fixedDeltaTime, 2);

        // Within 0.5 units and nearly still, the ship is stopped outright and gets zero throttle.
        if (shipPos.magnitude < 0.5f && moveDir.magnitude < 0.02f)
        {
            rb.velocity = Vector3.zero;
            return Vector3.zero;
        }

        // Near the target sideways (within 1.5 steps): moving away or too fast reverses thrust in
        // proportion to the overrun, capped at -1. Otherwise sideways thrust stops. The z check
        // below uses a single step.
        if (Mathf.Abs(shipPos.x) < Mathf.Abs(actualMove.x) * 1.5f)
        {
            if ((Mathf.Sign(moveDir.x) != Mathf.Sign(actualMove.x)) || (Mathf.Abs(moveDir.x) > Mathf.Abs(actualMove.x)))
            {
                float targetOverRun = Mathf.Abs(moveDir.x) - Mathf.Abs(shipPos.x);
                result.x *= Mathf.Max(-1f, -1 * (targetOverRun / Mathf.Abs(actualMove.x)));
            }
            else
            {
                result.x = 0;
            }
        }

        if (Mathf.Abs(shipPos.z) < Mathf.Abs(actualMove.z))
        {
            if ((Mathf.Sign(moveDir.z) != Mathf.Sign(actualMove.z)) || (Mathf.Abs(moveDir.z) > Mathf.Abs(actualMove.z)))
            {
                float targetOverRun = Mathf.Abs(moveDir.z) - Mathf.Abs(shipPos.z);
                result.z *= Mathf.Max(-1.0f, -1 * (targetOverRun / Mathf.Abs(actualMove.z)));
            }
            else
            {
                result.z = 0;
            }
        }

        if (result.x != 0)
        {
            float xDiff = shipPos.x - (moveDir.x + actualMove.x * result.x);
            // A gap after this step that lies inside braking distance flips thrust to brake. A
            // step that would pass the braking point is scaled down to just reach it.
            if (Mathf.Abs(xDiff) < xReverseRange)
            {
                result.x *= -1f;
            }
            else if (Mathf.Abs(actualMove.x) > Mathf.Abs(xDiff - xReverseRange))
            {
                result.x *= (Mathf.Abs(xDiff - xReverseRange)) / Mathf.Abs(actualMove.x);
            }
        }

        if (result.z != 0)
        {
            float ratio = ManoeuvringSpeed / ForwardSpeed;
            float zDiff = shipPos.z - (moveDir.z + actualMove.z * result.z);
            if (Mathf.Abs(zDiff) < zReverseRange)
            {
                result.z *= -1f;
            }
            else if (Mathf.Abs(actualMove.z) > Mathf.Abs(zDiff - zReverseRange))
            {
                // The forward factor is also scaled by ManoeuvringSpeed/ForwardSpeed.
                result.z *= (Mathf.Abs(zDiff - zReverseRange)) / Mathf.Abs(actualMove.z) * ratio;
            }
        }

        return result;

    }

    void UpdateAnimation()
    {
    }
}
