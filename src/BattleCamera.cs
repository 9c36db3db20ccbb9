/*
 * Frames the player ship together with nearby focus targets. Each Update, unless free-cam control
 * is on, grows a box from the ship collider's bounds to each active focus target within
 * engagementArea. It then finds the dolly distance that fits that box, blends it by cameraWeight
 * with the distance for the ship alone, and resets the target angle. Move damps the rig toward a
 * cameraWeight blend of the box centre and the ship plus offset. Dolly damps the camera's local z
 * to minus the distance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleCamera : AAFreeCamera
{
    [Header("BattleCamera")]
    [SerializeField]
    private float battleScreenEdgeBuffer;
    /// <summary>
    /// At 0 the camera frames only the battle box, at 1 only the ship. This is the Lerp factor for
    /// both distance and position, and Lerp clamps it to 0..1.
    /// </summary>
    [SerializeField]
    public float cameraWeight;
    [SerializeField]
    private float engagementArea;

    private Bounds battleBound;
    private float requireDistance;
    private Vector3 heatRigPosition;
    
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying) return;
        if (GameManager.inst == null) return;
        var temp = battleBound;
       
        Gizmos.color = Color.yellow;

        Gizmos.DrawWireCube(temp.center, temp.size);
    }

    protected override void Update()
    {
        base.Update();
        if (isOnFreeCamControl) return;
        CalculateHeatZoneBounds();

        var rqHeatRigDist = 0f;
        {
            // rqHeatRigDist is still 0 here, so the battle distance is always computed.
            if (rqHeatRigDist == 0)
            {
                rqHeatRigDist = BattleRequireDistance();
            }
        }

        // Any positive weight passes. At 0 the ship distance is never computed.
        if (cameraWeight > float.Epsilon)
        {
            var rqShipDist = PlayerRequireDistance();
            requireDistance = Mathf.Lerp(rqHeatRigDist, rqShipDist, cameraWeight);
        }
        else
        {
            requireDistance = rqHeatRigDist;
        }

        targetAngle = DefaultAngle;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void Move(float unscaledDt)
    {
        base.Move(unscaledDt);
        if (isOnFreeCamControl) return;
        UpdateAveragePosition();

        transform.position = Vector3.SmoothDamp(transform.position, desiredPosition, ref AbstractCamera.moveVelocity, MoveDampTime, Mathf.Infinity, unscaledDt);
        AbstractCamera.blurFocusPos = desiredPosition;
    }

    protected override void Dolly(float unscaledDt)
    {
        base.Dolly(unscaledDt);
        if (isOnFreeCamControl) return;
        var dampTime = DollyDampTime;
        var toPos = new Vector3(0, 0, -requireDistance);

        mainCamera.transform.localPosition = Vector3.SmoothDamp(mainCamera.transform.localPosition, toPos, ref AbstractCamera.dollyVelocity, dampTime, Mathf.Infinity, unscaledDt);
    }

    public override void JumpToPlayer()
    {
        base.JumpToPlayer();
        transform.position = PlayerManager.Inst.Airship.GetPlayerShip().Position() + offsetPosition;
        moveVelocity = Vector3.zero;
    }

    /// <summary>
    /// Takes the distance at which the box's largest side fills the view, scales it by the buffer,
    /// and adds half that side to reach the box centre, with MinDistance as the floor. A side of
    /// 20, FOV 60° and buffer 1.5 give 1.5·20/1.155 + 10 ≈ 36.
    /// </summary>
    private float BattleRequireDistance()
    {
        var heatSize = battleBound.max - battleBound.min;
        var temp = Mathf.Max(heatSize.x, heatSize.y, heatSize.z);
        var halfFOV = fixedFOV * 0.5f * Mathf.Deg2Rad;

        var top = 2 * Mathf.Tan(halfFOV);
        var ret = Mathf.Max(battleScreenEdgeBuffer * temp / top + 0.5f * temp, MinDistance);
        return ret;
    }

    private float PlayerRequireDistance()
    {
        if (FixedByMinDistance || PlayerManager.Inst.Airship.GetPlayerShip() == null)
        {
            return MinDistance;
        }

        var heatSize = PlayerManager.Inst.Airship.GetPlayerShip().MasterCollider.size;
        // Only the horizontal footprint counts, and unlike the battle distance there is no
        // MinDistance floor.
        var temp = Mathf.Max(heatSize.x, heatSize.z);
        var halfFOV = Mathf.Deg2Rad * 0.5f * mainCamera.fieldOfView;

        var top = 2 * Mathf.Tan(halfFOV);
        var ret = ScreenEdgeBuffer * temp / top + 0.5f * temp;
        return ret;
    }

    private void UpdateAveragePosition()
    {
        if (DriveSimulatorManager.inst != null)
        {
            desiredPosition = PlayerManager.Inst.Airship.GetPlayerShip().Position() + offsetPosition;
        }
        else
        {
            var playerPos = PlayerManager.Inst.Airship.GetPlayerShip() ? PlayerManager.Inst.Airship.GetPlayerShip().Position() : Vector3.zero;
            var heatRigPosition1 = heatRigPosition;
            // The box centre takes the rig's own height, so at cameraWeight 0 the rig never climbs
            // or drops.
            heatRigPosition1.y = transform.position.y;
            desiredPosition = Vector3.Lerp(heatRigPosition1, playerPos + offsetPosition, cameraWeight);
        }
    }

    private void CalculateHeatZoneBounds()
    {
        Bounds heatBound;

        if (PlayerManager.Inst.Airship.GetPlayerShip() != null)
        {
            heatBound = PlayerManager.Inst.Airship.GetPlayerShip().MasterCollider.bounds;

            battleBound.center = heatBound.center;
            battleBound.size = heatBound.size;

            foreach (var focus in focusTargetList)
            {
                // activeSelf ignores parents, so a target under an inactive parent still counts.
                if (focus == null || !focus.gameObject.activeSelf ||
                    Vector3.Distance(PlayerManager.Inst.Airship.GetPlayerShip().Position(), focus.position) > engagementArea)
                {
                    continue;
                }
                battleBound.Encapsulate(focus.position);
            }
        }
        else
        {
            // With no ship the box is zero-sized at the origin, so the battle distance falls to
            // MinDistance.
            heatBound = new Bounds();

            battleBound.center = heatBound.center;
            battleBound.size = heatBound.size;
        }

        heatRigPosition = battleBound.center;
        heatRigPosition.y = 0;
    }
}
