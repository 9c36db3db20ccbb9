/*
 * Follows a child of testShipObject and leads it in its direction of travel. Awake gives the ship
 * a BoxCollider fitted to its mesh bounds, and FindRequireDistance uses that collider to set the
 * pull-back distance. Start places the camera and projects two screen corners onto world points to
 * build a four-corner look-ahead area. Each Move picks a look-ahead target from the rigidbody
 * velocity, gated by ValidateShipSpeed, and smooth-damps toward it, keeping targetLookAhead and
 * previousShipVelocity across calls.
 */
using UnityEngine;

public class TestBedCamera : AbstractCamera
{
    [SerializeField]
    private float lookAheadTime;
    /// <summary>
    /// An axis must exceed this fraction of its max speed before look-ahead engages; with a max of
    /// 30 and 0.2, the axis speed must pass 6.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField]
    private float lookAheadThreshold = 0.2f;
    /// <summary>
    /// The smallest relative speed change that keeps an existing look-ahead alive; -0.005 allows a
    /// drop of up to half a percent per Move.
    /// </summary>
    [SerializeField]
    private float decelerationThreshold = -0.005f;
    [SerializeField]
    private float baseShipSpeed = 10;

    [SerializeField]
    private Transform testShipObject;

    private BoxCollider shipCollider;
    private PlayerShipMovementController shipController;
    private ShipTurn turn;
    private float fixedSize;
    private Vector3[] lookAheadVertices;
    private Vector3 targetLookAhead;
    private Vector3 currentLookAhead;
    private Vector3 previousShipVelocity;
    private Vector3 smoothAheadVelocity;

    public TestBedCamera()
    {
        lookAheadVertices = new Vector3[4];
    }

    protected override void Awake()
    {
        base.Awake();

        //grab the first mesh that you can
        Transform secondTransform = null;
        // Takes the first active child. If none is active, the loop ends on the last child; with
        // no children the variable stays null and no collider is made.
        for (int i = 0; i < testShipObject.childCount; ++i)
        {
            secondTransform = testShipObject.GetChild(i);
            if (secondTransform.gameObject.activeInHierarchy)
                break;
        }

        if (secondTransform == null)
            return;

        // The collider must exist before Start calls FindRequireDistance.
        shipCollider = secondTransform.gameObject.AddComponent<BoxCollider>();

        Bounds secondTransformBounds = ModelHelper.RecursiveMeshBB(secondTransform.gameObject);
        shipCollider.center = secondTransformBounds.center;
        shipCollider.size = secondTransformBounds.size;
        shipController = testShipObject.GetComponent<PlayerShipMovementController>();
    }

    protected override void Update()
    {
        base.Update();
        DoTransition(DefaultAngle);
    }

    private void Start()
    {
        fixedSize = FindRequireDistance();

        Vector3 cameraPosition = new Vector3(0, 0, -fixedSize);
        mainCamera.transform.localPosition = cameraPosition;
        
        //find a couple of points just in front of the ship to smooth towards
        Rect area = new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, Screen.height / 2);

        // The angles lie a quarter field of view either side of the pitch. Dividing the camera
        // height by their cosine gives the depth passed to ScreenToWorldPoint for the lower-left
        // and upper-right corners of the central half-screen rectangle.
        float firstTheta = 90f - DefaultAngle.x - (mainCamera.fieldOfView / 4);
        float firstHypotenuse = mainCamera.transform.position.y / Mathf.Cos(firstTheta * Mathf.Deg2Rad);
        Vector3 firstScreenPoint = new Vector3(area.xMin, area.yMin, firstHypotenuse);
        Vector3 firstPlanePoint = mainCamera.ScreenToWorldPoint(firstScreenPoint);

        float secondTheta = 90f - DefaultAngle.x + (mainCamera.fieldOfView / 4);
        float secondHypotenuse = mainCamera.transform.position.y / Mathf.Cos(secondTheta * Mathf.Deg2Rad);
        Vector3 secondScreenPoint = new Vector3(area.xMax, area.yMax, secondHypotenuse);
        Vector3 secondPlanePoint = mainCamera.ScreenToWorldPoint(secondScreenPoint);

        currentLookAhead = default;
        targetLookAhead = currentLookAhead;
        lookAheadVertices[0] = firstPlanePoint;
        // Mirroring the two points in x supplies the other two corners, so vertices 0 and 1 share
        // one depth and vertices 2 and 3 share the other.
        lookAheadVertices[1] = new Vector3(-firstPlanePoint.x, firstPlanePoint.y, firstPlanePoint.z);
        lookAheadVertices[2] = new Vector3(-secondPlanePoint.x, secondPlanePoint.y, secondPlanePoint.z);
        lookAheadVertices[3] = secondPlanePoint;
    }

    protected void OnDisable()
    {
        currentLookAhead = Vector3.zero;
        targetLookAhead = Vector3.zero;
    }

    //repositions the camera
    protected override void Move(float deltaTime)
    {
        desiredPosition = testShipObject.GetChild(0).position;

        //find look ahead
        Vector3 currentShipVelocity = shipController.rb.velocity;
        float maxShipSpeed = shipController.maxSpeed;
        float maxSideShipSpeed = shipController.sideMaxSpeed;
        // Look-ahead needs zero vertical velocity and a passing speed check on either horizontal
        // axis; otherwise the target returns to zero.
        if (currentShipVelocity.y == 0 && (ValidateShipSpeed(Mathf.Abs(currentShipVelocity.x), Mathf.Abs(previousShipVelocity.x), maxSideShipSpeed) || 
                                        ValidateShipSpeed(Mathf.Abs(currentShipVelocity.z), Mathf.Abs(previousShipVelocity.z), maxShipSpeed)))
        {
            // (n+1)/2 maps a normalized component from -1..1 to a 0..1 blend between corners. For
            // velocity (0,0,10), x is 0, so the x target is 0, and z takes the negated z of the
            // midpoint of vertices 0 and 1.
            if (currentShipVelocity.normalized.x < 0)
                targetLookAhead.x = currentShipVelocity.normalized.x * 
                                    Vector3.Lerp(lookAheadVertices[1], lookAheadVertices[3], (currentShipVelocity.normalized.z + 1) / 2).x;
            else
                targetLookAhead.x = currentShipVelocity.normalized.x *
                                    -Vector3.Lerp(lookAheadVertices[0], lookAheadVertices[2], (currentShipVelocity.normalized.z + 1) / 2).x;

            if (currentShipVelocity.normalized.z < 0)
                targetLookAhead.z = currentShipVelocity.normalized.z * 
                                    Vector3.Lerp(lookAheadVertices[2], lookAheadVertices[3], (currentShipVelocity.normalized.x + 1) / 2).z;
            else
                targetLookAhead.z = currentShipVelocity.normalized.z *
                                    -Vector3.Lerp(lookAheadVertices[0], lookAheadVertices[1], (currentShipVelocity.normalized.x + 1) / 2).z;
        }
        else
            targetLookAhead = Vector3.zero;
        
        //wiggle room for ship speed
        currentLookAhead = Vector3.SmoothDamp(currentLookAhead, targetLookAhead, ref smoothAheadVelocity, currentShipVelocity.magnitude > 0 ? (lookAheadTime * baseShipSpeed) / currentShipVelocity.magnitude : lookAheadTime);

        // The damping time above is lookAheadTime·baseShipSpeed/speed; with 0.5, 10 and speed 20
        // it is 0.25, so faster ships reach the lead sooner, and at rest it is lookAheadTime.
        desiredPosition += currentLookAhead;
        transform.position = desiredPosition;
        // Kept for the next call's acceleration and deceleration checks.
        previousShipVelocity = currentShipVelocity;
    }

    //updates z position of the camera
    protected override void Dolly(float deltaTime)
    {
        Vector3 cameraPosition = new Vector3();
        cameraPosition.z = -fixedSize;
        // This SmoothDamp overload uses Time.deltaTime rather than the passed value.
        mainCamera.transform.localPosition = Vector3.SmoothDamp(mainCamera.transform.localPosition, cameraPosition, ref dollyVelocity, DollyDampTime);
    }

    //updates the rotation of the camera object
    protected override void Rotation(float deltaTime)
    {
        Quaternion targetRotation = Quaternion.Euler(currentAngle);
        // Lerping by TurnSpeed·deltaTime each frame closes that fraction of the remaining angle,
        // an eased approach rather than a fixed rate.
        Pivot.rotation = Quaternion.Lerp(Pivot.rotation, targetRotation, TurnSpeed * deltaTime);
    }

    public override void JumpToPlayer()
    {
        transform.position = testShipObject.GetChild(0).position;
        // Clears only the damping velocity; currentLookAhead is kept and applied again on the next
        // Move.
        smoothAheadVelocity = Vector3.zero;
    }

    public override void TransitionIn()
    {
        DoTransition(DefaultAngle);
    }

    public override void TransitionOut() 
    {
        DoTransition(new Vector3(90, 0, 0));
    }

    //based off the size of the collider
    private float FindRequireDistance()
    {
        //length = (100% span * 'collider' height) / (2 * tan (fov / 2))
        Bounds bounds = shipCollider.bounds;
        // Uses the largest of all three extents in buffer·extent/(2·tan(fov/2)) + extent/2.
        Vector3 extents = bounds.max - bounds.min;
        float maxExt = Mathf.Max(new float[] { extents.x, extents.y, extents.z}); //current just grab the widest way to keep the ship in view
        float frustumHeight = 2 * Mathf.Tan(Mathf.Deg2Rad * (mainCamera.fieldOfView / 2));

        return ((ScreenEdgeBuffer * maxExt) / frustumHeight) + (0.5f * maxExt);
    }

    /// <summary>
    /// True when the speed exceeds the threshold fraction of max speed and either rises, or a
    /// look-ahead is already set and the relative change is at least decelerationThreshold. For
    /// example, going from 10 to 9.96 gives -0.004, which passes, while 9.9 gives -0.01, which
    /// fails.
    /// </summary>
    bool ValidateShipSpeed(float shipSpeed, float previousShipSpeed, float maxSpeed) //if the mag is over threshold and it's accelerating or has had a decceleration recently
    {
        bool conditionOne = Mathf.Abs(shipSpeed) > (maxSpeed * lookAheadThreshold);
        bool conditionTwo = shipSpeed > previousShipSpeed;
        bool conditionThree = targetLookAhead.sqrMagnitude > 0;
        bool conditionFour = (shipSpeed - previousShipSpeed) / previousShipSpeed >= decelerationThreshold;
        return conditionOne && (conditionTwo || conditionThree && conditionFour);
    }
}
