/*
 * Follows the player ship on top of AAFreeCamera's free-camera mode. OnEnable sizes the pull-back
 * distance from the ship collider, Start registers this instance as travelCamera and places the
 * main camera at that distance, and Update recomputes the distance when ScreenEdgeBuffer changes.
 * While free-camera control is off, Move smooth-damps toward the ship plus camOffset. LateUpdate
 * passes the ship's position to the location indicator.
 */
using UnityEngine;
using System;

public class TravelCamera : AAFreeCamera
{
    [SerializeField]
    [Range(0f, 1f)]
    private float lookAheadThreshold = 0.2f;
    [SerializeField]
    private float decelerationThreshold = -0.005f;
    [SerializeField]
    private float baseShipSpeed = 10f;
    [SerializeField]
    [Header("TravelCamera")]
    private float lookAheadTime;

    private float fixedSize;
    
    protected override void Start()
    {
        base.Start();
        travelCamera = this;
        // fixedSize is already set here, because Unity runs OnEnable before Start.
        Vector3 cameraPosition = new Vector3(0, 0, -fixedSize);
        mainCamera.transform.localPosition = cameraPosition;

        Rect area = new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, Screen.height / 2);

        float firstTheta = 90f - DefaultAngle.x - (mainCamera.fieldOfView / 4);
        float firstHypotenuse = mainCamera.transform.position.y / Mathf.Cos(firstTheta * Mathf.Deg2Rad);
        Vector3 firstScreenPoint = new Vector3(area.xMin, area.yMin, firstHypotenuse);
        Vector3 firstPlanePoint = mainCamera.ScreenToWorldPoint(firstScreenPoint);

        float secondTheta = 90f - DefaultAngle.x + (mainCamera.fieldOfView / 4);
        float secondHypotenuse = mainCamera.transform.position.y / Mathf.Cos(secondTheta * Mathf.Deg2Rad);
        Vector3 secondScreenPoint = new Vector3(area.xMax, area.yMax, secondHypotenuse);
        Vector3 secondPlanePoint = mainCamera.ScreenToWorldPoint(secondScreenPoint);
    }

    protected override void Update()
    {
        base.Update();

        if (isOnFreeCamControl)
            return;

        // Only a changed ScreenEdgeBuffer triggers a recompute.
        if (currentScreenEdge != ScreenEdgeBuffer)
        {
            fixedSize = FindRequireDistance();
            currentScreenEdge = ScreenEdgeBuffer;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        fixedSize = FindRequireDistance();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // Skips the update when the indicator or the ship is missing.
        if (PlayerManager.Inst.Airship.LocationIndicator && PlayerManager.Inst.Airship.GetPlayerShip() != null && PlayerManager.Inst.Airship.GetPlayerShip().transform != null)
        {
            PlayerManager.Inst.Airship.LocationIndicator.UpdateLocationDistance(PlayerManager.Inst.Airship.GetPlayerShip().Position());
        }
    }

    protected override void Move(float unscaledDt)
    {
        base.Move(unscaledDt);

        if (isOnFreeCamControl)
            return;

        // Without a ship the last desiredPosition is kept, so the camera settles where the ship
        // was last seen.
        if (PlayerManager.Inst.Airship.GetPlayerShip() != null && PlayerManager.Inst.Airship.GetPlayerShip().transform != null)
        {
            desiredPosition = PlayerManager.Inst.Airship.GetPlayerShip().Position() + offsetPosition;
        }
        // Uses the static AbstractCamera.moveVelocity, so the damping velocity is shared through
        // AbstractCamera rather than held per instance.
        transform.position = Vector3.SmoothDamp(transform.position, desiredPosition + camOffset, ref AbstractCamera.moveVelocity, freeCamFollowDamp, Mathf.Infinity, unscaledDt);
        // camOffset is left out, so the blur focus stays on the ship.
        AbstractCamera.blurFocusPos = desiredPosition;
    }

    protected override void Dolly(float unscaledDt)
    {
        base.Dolly(unscaledDt);

        if (isOnFreeCamControl)
            return;

        Vector3 cameraPosition = new Vector3();
        cameraPosition.z = -fixedSize;
        mainCamera.transform.localPosition = Vector3.SmoothDamp(mainCamera.transform.localPosition, cameraPosition, ref dollyVelocity, DollyDampTime, Mathf.Infinity, unscaledDt);
    }

    public override void JumpToPlayer()
    {
        base.JumpToPlayer();

        // In free-camera mode only the base jump runs.
        if (isOnFreeCamControl)
            return;

        transform.position = PlayerManager.Inst.Airship.GetPlayerShip().Position() + offsetPosition;
    }

    public override void TransitionIn()
    {
        DoTransition(DefaultAngle);
    }

    public override void TransitionOut()
    {
        DoTransition(new Vector3(90, 0, 0));
    }

    private float FindRequireDistance()
    {
        if (FixedByMinDistance)
            return MinDistance;

        // Only the x and z extents count. With a 40-unit collider, buffer 1.5 and a 60° field of
        // view this gives 1.5·40/1.155 + 20 ≈ 72.
        Vector3 extents = PlayerManager.Inst.Airship.GetPlayerShip().MasterCollider.size;
        float largestExtent = Mathf.Max(extents.x, extents.z);
        float frustrumHeight = 2 * Mathf.Tan(Mathf.Deg2Rad * (mainCamera.fieldOfView / 2));

        return (ScreenEdgeBuffer * largestExtent / frustrumHeight) + (0.5f * largestExtent);
    }
}
