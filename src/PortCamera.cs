/*
 * Port-scene camera that follows the player ship in one of three modes chosen by public flags.
 * When panningToShip is set, Move blends x and z from a captured start toward the ship by
 * panEvaluation. When manualControl is set, it tracks the ship in x and z and blends height toward
 * a stored target by scrollEvaluation. Otherwise it smooth-damps toward desiredPosition.
 * PanToShip, ScrollToDock and ScrollToSky capture the start these blends begin from, and each mode
 * publishes desiredPosition as AbstractCamera.blurFocusPos.
 */
using UnityEngine;

public class PortCamera : AAFreeCamera
{
    [Header("PortCamera")]
    public float panEvaluation;
    public float scrollEvaluation;
    public bool panningToShip;
    public bool lockOnShip;

    public bool manualControl = false;

    /// <summary>
    /// Pull-back distance along the main camera's local -z, recomputed on enable and whenever
    /// ScreenEdgeBuffer changes.
    /// </summary>
    private float fixedSize;
    private Vector3 shipPosition;
    private Vector3 cameraOriginalPosition;
    private Vector3 targetPosition;

    protected override void Update()
    {
        base.Update();

        if (isOnFreeCamControl)
            return;

        // currentScreenEdge holds the buffer fixedSize was computed with, so a runtime edit
        // triggers exactly one recompute.
        if (currentScreenEdge != ScreenEdgeBuffer)
        {
            fixedSize = FindRequireDistance();
            currentScreenEdge = ScreenEdgeBuffer;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each enable resets the camera to ship-locked smooth following, which drops any pan or
        // scroll in progress.
        fixedSize = FindRequireDistance();
        panningToShip = false;
        manualControl = false;
        lockOnShip = true;
    }


    protected override void Move(float unscaledDt)
    {
        base.Move(unscaledDt);

        if (isOnFreeCamControl)
            return;

        if (panningToShip)
        {
            // At panEvaluation 0.25 the camera sits a quarter of the way from the captured start
            // to the ship in x and z, while its height snaps to the ship's height.
            shipPosition = PlayerManager.Inst.Airship.GetPlayerShip().Position() + offsetPosition;
            desiredPosition.x = Mathf.Lerp(cameraOriginalPosition.x, shipPosition.x, panEvaluation);
            desiredPosition.y = shipPosition.y;
            desiredPosition.z = Mathf.Lerp(cameraOriginalPosition.z,  shipPosition.z, panEvaluation);
            transform.position = desiredPosition;
        }
        else if (manualControl)
        {
            shipPosition = PlayerManager.Inst.Airship.GetPlayerShip().Position() + offsetPosition;
            desiredPosition.x = shipPosition.x;
            // Only height blends here, from the captured start height toward the dock or sky
            // target's y.
            desiredPosition.y = Mathf.Lerp(cameraOriginalPosition.y, targetPosition.y, scrollEvaluation);
            desiredPosition.z = shipPosition.z;
            transform.position = desiredPosition;
        }
        else
        {
            // Without the lock, desiredPosition keeps its last value and the camera settles there.
            if (lockOnShip)
                FindAveragePosition();
            
            transform.position = Vector3.SmoothDamp(transform.position, desiredPosition, ref moveVelocity, MoveDampTime, Mathf.Infinity, unscaledDt);
        }
        
        // Publishes the target rather than the damped camera position, so the focus point leads
        // the camera.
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
        transform.position = PlayerManager.Inst.Airship.GetPlayerShip().Position() + offsetPosition;
        moveVelocity = Vector3.zero;
    }

    public override void TransitionIn()
    {       
        DoTransition(DefaultAngle);
    }

    public override void TransitionOut()
    {
        DoTransition(new Vector3(90, 0, 0));
    }

    /// <summary>
    /// For a 20-unit ship, buffer 1 and a 60° field of view, the frustum height is 2·tan30° ≈ 1.155
    /// per unit of distance, which gives 20/1.155 + 10 ≈ 27.3.
    /// </summary>
    private float FindRequireDistance()
    {
        if (FixedByMinDistance)
            return MinDistance;

        Vector3 extents = PlayerManager.Inst.Airship.GetPlayerShip().MasterCollider.size;
        float largestExtent = Mathf.Max(extents.x, extents.z);
        float frustrumHeight = 2 * Mathf.Tan(Mathf.Deg2Rad * (mainCamera.fieldOfView / 2));

        return (ScreenEdgeBuffer * largestExtent / frustrumHeight) + (0.5f * largestExtent);
    }

    private void FindAveragePosition()
    {
        desiredPosition = PlayerManager.Inst.Airship.GetPlayerShip().Position() + offsetPosition;
    }

    #region Port stuffs for spline
    public void PanToShip()
    {
        if (!Application.isPlaying)
            return;

        cameraOriginalPosition = transform.position;
    }

    //called when the player is at the docking port
    public void RequestDockPosition()
    {
        if (!Application.isPlaying)
            return;

        PlayerManager.Inst.Airship.PlayerAnimation.PortLandingInformation(this);
    }

    // player requesting camera to point to dock
    public void ScrollToDock(Vector3 dockPosition)
    {
        if (!Application.isPlaying)
            return;

        cameraOriginalPosition = transform.position;
        targetPosition = dockPosition + offsetPosition;
    }

    // player requesting camera to point to sky
    public void ScrollToSky()
    {
        if (!Application.isPlaying)
            return;

        cameraOriginalPosition = transform.position;
        // Only the y of this target is used, so the camera rises to offsetPosition.y.
        targetPosition = Vector3.zero + offsetPosition;
    }

    public void CloudSound()
    {
        if (Application.isPlaying)
            AkSoundEngine.PostEvent("Play_Transit_White_Swoosh", CameraManager.Inst.MainCamera.gameObject);
    }
    #endregion
}
