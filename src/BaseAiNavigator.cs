/*
 * Static steering helpers for AI airships, turning sensor flags kept on each ship's navData into
 * lateral, thrust and turning inputs on its MovementSystem. The higher-level handlers read
 * detection, contact and force flags, then call the small Move, Go and Rotate helpers. Several of
 * those handlers can fire more than one helper per call, so one call may send two commands on the
 * same control, in the order written. Turning either aims at a scene point and keeps
 * navData.FinishedRotating in step, turns by the free-direction side, or, in ControlTurning, holds
 * a fixed engage side toward the engaged target.
 */
using UnityEngine;
public class BaseAiNavigator
{
    public static void HandleSideUsingAccelOnDetect(Airship targetShip)
    {
        // && binds tighter than ||, so this reads as (port only) or (free direction right), and
        // the next test as (starboard only) or (free direction left). The free-direction flag
        // alone satisfies one of them, so every call sends at least one lateral command. Port-only
        // detection with a left free direction, or starboard-only with a right one, fires both,
        // right first.
        if (targetShip.navData.AnyPortSideBoolDetected() && !targetShip.navData.AnyStarboardBoolDetected() || targetShip.navData.currentFreeDirIsRight)
        {
            MoveShipToRight(targetShip);
        }

        if (!targetShip.navData.AnyPortSideBoolDetected() && targetShip.navData.AnyStarboardBoolDetected() || !targetShip.navData.currentFreeDirIsRight)
        {
            MoveShipToLeft(targetShip);
        }
    }

    /// <summary>
    /// Acts only while obstacles are seen on both sides. It tries forward, and backs up if forward
    /// was refused. Front-port and front-starboard detections then turn +1 and -1; when both are
    /// set, both turning calls are made, -1 last.
    /// </summary>
    public static void HandleBothSideDetectedWithOutFreeDir(Airship targetShip)
    {
        if (targetShip.navData.AnyPortSideBoolDetected() &&
            targetShip.navData.AnyStarboardBoolDetected())
        {
            if (!GoForwardOnConditions(targetShip))
            {
                GoBackwardOnConditions(targetShip);
            }
            
            if (targetShip.navData.Front_PortDetected)
            {
                RotateShip(targetShip, 1);
            }

            if (targetShip.navData.Front_StarboardDetected)
            {
                RotateShip(targetShip, -1);
            }
        }
    }

    public static void HandleSideUsingAccelOnNoneDetect(Airship targetShip)
    {
        if (targetShip.navData.BothSideFree())
        {
            // With both sides free, the flagship distance picks the side: more than 80 from the
            // flagship moves right, while 80 or less, or having no flagship, moves left. Any
            // detection hands the choice to the detection-based handler instead.
            if ((targetShip.StateController.GetFlagShip() != null &&
                 AINavHelper.GetDistance(targetShip.transform.position,
                     targetShip.StateController.GetFlagShip().transform.position) > 80))
            {
                MoveShipToRight(targetShip);
            }
            else
            {
                MoveShipToLeft(targetShip);
            }
        }
        else
        {
            HandleSideUsingAccelOnDetect(targetShip);
        }
    }

    protected static void MoveShipOnConditionsDesFocus(Airship targetShip)
    {
        // The free direction holds the scene-space end point of the free ray, and the ship turns
        // toward that point and accelerates toward it.
        TurningShipUsingControlTurningWithTargetPos(targetShip.NavData.currentFreeDir ,targetShip);

        // A forced back-up replaces forward thrust entirely. Otherwise thrust is the z part of the
        // acceleration toward the free point, cut to 30% while anything is detected ahead, so an
        // input of 1.0 becomes 0.3.
        if (targetShip.navData.NeedForceBackUp)
        {
            GoBackwardOnConditions(targetShip);
        }
        else
        {
            var accel = PhysicsHelper.CalculateShipAcceleration(targetShip, targetShip.NavData.currentFreeDir);
            if (targetShip.navData.FrontDetected)
            {
                targetShip.MovementSystem.ControlAcceleration(accel.z *0.3f);
            }
            else
            {
                targetShip.MovementSystem.ControlAcceleration(accel.z);
            }
        }

        if (targetShip.navData.currentFreeDirIsRight)
        {
            HandleSideUsingAccelOnDetect(targetShip);
        }
        else
        {
            HandleSideUsingAccelOnDetect(targetShip);
        }
    }

   
    /// <summary>
    /// Backs up when nothing forces forward and the stern is clear, or whenever a back-up is
    /// forced, which overrides both. The return value lets callers chain a backward attempt after a
    /// refused forward one.
    /// </summary>
    protected static bool GoBackwardOnConditions(Airship targetShip)
    {
        if ((!targetShip.navData.NeedForceForward && !targetShip.navData.IsBackInContact) ||
            targetShip.navData.NeedForceBackUp)
        {
            GoBackwardUsingAccel(targetShip);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Goes forward unless a back-up is forced, with NeedForceForward overriding that. When both
    /// force flags are set, both this and GoBackwardOnConditions would act, so the order a caller
    /// tries them in decides the result; the callers here try forward first.
    /// </summary>
    protected static bool GoForwardOnConditions(Airship targetShip, float val = 1)
    {
        if (!targetShip.navData.NeedForceBackUp|| targetShip.navData.NeedForceForward) 
        {
            GoForwardUsingAccel(targetShip, val);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Left and right are the -1 and +1 ends of the port/starboard input.
    /// </summary>
    protected static void MoveShipToLeft(Airship airship)
    {
        airship.MovementSystem.ControlPortStarboard(-1);
    }

    protected static void MoveShipToRight(Airship airship)
    {
        airship.MovementSystem.ControlPortStarboard(1);
    }
    
    /// <summary>
    /// The ship's navigation data is reset only while no back-to-normal routine is flagged, so
    /// repeated calls during that routine leave the data as it is.
    /// </summary>
    protected static void ResetAirshipBackToNormal(Airship targetShip, string lo = "", Color color = default(Color),
        GameObject loOBj = null)
    {
        if (loOBj == null)
        { 
            loOBj = targetShip.gameObject;
        }

        if (!targetShip.NavData.IsBackToNormalRoutine)
        {
            targetShip.NavData.Reset(targetShip);
        }
    }

    protected static void GoBackwardUsingAccel(Airship airship)
    {
        airship.MovementSystem.ControlAcceleration(-1f);
    }

    /// <summary>
    /// val is passed on unchanged, so callers can ask for partial thrust such as 0.5 or 0.3. The
    /// backward helper always sends a full -1.
    /// </summary>
    protected static void GoForwardUsingAccel(Airship airship, float val = 1f)
    {
        airship.MovementSystem.ControlAcceleration(val);
    }
    
    protected static void TurningShipUsingControlTurningWithTargetPos(Vector3 pos, Airship targetShip)
    {
        // The rotation looks from the ship to pos in scene space, so pos must be a scene point,
        // not a direction.
        var dir = Quaternion.LookRotation(pos - targetShip.transform.position);

        var controlTurning = PhysicsHelper.CalculateShipTurning(targetShip,dir, 0);
        
        // A turning input of 0.2 or less in magnitude counts as rotation done, in either
        // direction.
        if (Mathf.Abs(controlTurning) <= 0.2f)
        {
            // FinishedRotating follows the threshold on every call: a turning input of 0.15 sets
            // it true, and a later -0.5 sets it back to false, so a drifting heading reopens the
            // rotation.
            if (!targetShip.navData.FinishedRotating)
            {
                targetShip.navData.FinishedRotating = true;
            }
        }
        else
        {
            if (targetShip.navData.FinishedRotating)
            {
                targetShip.navData.FinishedRotating = false;
            }
        }

        targetShip.MovementSystem.ControlTurning(controlTurning);
            
    }

    protected static void TurningShipUsingControlTurning(Airship targetShip)
    {
        // The free-direction side maps to a full-rate turn, right to +1 and left to -1, with no
        // easing near the target heading.
        var targetSign = targetShip.navData.currentFreeDirIsRight ? 1 : -1;
        RotateShip(targetShip,targetSign);
    }

    /// <summary>
    /// turnInput is passed on as a full turning input, where +1 and -1 turn at full
    /// rate in opposite directions.
    /// </summary>
    protected static void RotateShip(Airship targetShip, int turnInput)
    {
        targetShip.MovementSystem.ControlTurning(turnInput);
    }
    /// <summary>
    /// Acts on the player's airship, not on the AI ship being steered. A running cruise is
    /// cancelled with a localized floating notice; when no cruise is running, nothing happens.
    /// </summary>
    protected static void CancelPlayerCruising()
    {
        if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
        {
            FloatingTextManager.inst.DisplayTextOverPlayerAirshipInTravel(LocalizationManager.Inst.GetLocalizedValue("travel_floating_cruisinghalted"), false);
            PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising(false);
        }
    }

    protected static void MoveWhileHavingFreeDir(Airship targetShip)
    {
        // Rotation toward the free side is sent only while it is unfinished and something other
        // than the front alone is detected. Lateral drift toward the free side is sent on every
        // call.
        if (!targetShip.navData.FinishedRotating && !targetShip.navData.OnlyFrontDetected())
        {
            TurningShipUsingControlTurning(targetShip);
        }
        if (targetShip.navData.currentFreeDirIsRight)
        {
            MoveShipToRight(targetShip);
        }
        else
        {
            MoveShipToLeft(targetShip);
        }

        // Full forward thrust when the front is free of contact or detection and the enemy is not
        // nearly dead ahead. Otherwise half thrust is tried, and backing up follows when a forced
        // back-up refuses it.
        if ((!targetShip.navData.IsFrontInContact || !targetShip.navData.FrontDetected) && !targetShip.navData.EnemyInFront)
        {
            GoForwardOnConditions(targetShip);
        }
        else
        {
            if (!GoForwardOnConditions(targetShip, .5f))
            {
                GoBackwardOnConditions(targetShip);
            }
        }
    } 
    
    
        
    protected static void ControlTurning(Airship airship, float checkDistance = float.MaxValue)
    {
        // Without a fixed engage side, the ship gets plain turning from CalculateShipTurning. With
        // one, it aims that side at the engaged target, and it returns without any turning input
        // when there is no engaged target.
        if (airship.StateController.FixedEngageSide != null)
        {
            var engagedTarget = airship.StateController.GetEngagedTarget();
            if (engagedTarget == null)
            {
                return;
            }
            
            // flatTargetVelocity holds the scene offset from the ship to the destination, or to a
            // default WorldCoords when none is set. Only its normalized direction is used below.
            var flatTargetVelocity =
                WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos() ?? default(WorldCoords)) - airship.transform.position;

            var distance = Vector3.Distance (engagedTarget.transform.position, airship.transform.position);
            // vt is the ship's speed relative to the target along that direction, and it can be
            // negative.
            var vt = Vector3.Dot(airship.ShipRigidbody.velocity - engagedTarget.ShipRigidbody.velocity, flatTargetVelocity.normalized);

            var orientation = new Vector3();
            // Starboard pairs with -right and Port with +right. A value outside these four cases
            // leaves orientation as a zero vector.
            switch (airship.StateController.FixedEngageSide)
            {
                case OrientationTypes.Starboard:
                {
                    orientation = -airship.transform.right;
                    break;
                }
                case OrientationTypes.Port:
                {
                    orientation = airship.transform.right;
                    break;
                }
                case OrientationTypes.Bow:
                {
                    orientation = airship.transform.forward;
                    break;
                }
                case OrientationTypes.Stern:
                {
                    orientation = -airship.transform.forward;
                    break;
                }
            }
            // relativeAngleOnArc is in degrees, from 0 to 180, between the line to the target and
            // the engage-side vector.
            var relativeAngleOnArc = Vector3.Angle(engagedTarget.transform.position - airship.transform.position, orientation);
            // Radius is speed over turn rate in radians: vt 20 with a turn speed of 10 degrees
            // (about 0.1745 rad) gives about 114.6. At a 45-degree angle, arcRadius doubles that
            // to about 229.2, and an angle of 0 makes it infinite.
            var radius = vt / (airship.PerformanceSystem.CurrentTurnSpeed * Mathf.Deg2Rad);
            var arcRadius = radius * (90.0f / relativeAngleOnArc);

            // The early return needs the target beyond checkDistance plus two arc radii. With
            // float.MaxValue, which both calls in the document pass, any finite arcRadius keeps
            // this from triggering.
            if (distance > checkDistance + arcRadius + arcRadius)
            {
                airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, 0));
                return;
            }
            
            var targetDir = Quaternion.LookRotation(engagedTarget.transform.position - airship.transform.position);
            // The look rotation toward the target is composed with the side's rotation so that the
            // chosen side faces the target. The result is also stored on the state controller
            // before it drives the turning.
            targetDir = targetDir * PathfindingHelper.GetEngageSideRotation((OrientationTypes)airship.StateController.FixedEngageSide);
            airship.StateController.SetTargetRotation(targetDir);
                
            airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship,targetDir, 0));
            
            // Editor-only debug drawing of the approach arc; it sets no control input.
            if (Application.isEditor && distance > checkDistance)
            {
                var erf = 0.0f;
                // Starboard turns the destination direction 270 degrees about Y and Port turns it
                // 90; other sides keep 0.
                switch (airship.StateController.FixedEngageSide)
                {
                    case OrientationTypes.Starboard:
                    {
                        erf = 270;
                        break;
                    }
                    case OrientationTypes.Port:
                    {
                        erf = 90;
                        break;
                    }
                }
                var normal = Quaternion.Euler(0, erf, 0) * flatTargetVelocity.normalized;
                var circleCenter = (airship.StateController.GetDestinationPos() ?? default(WorldCoords))
                    - flatTargetVelocity.normalized * radius + normal * arcRadius;
                
                PathfindingHelper.DrawCircle(arcRadius, WorldOriginManager.GetScenePosFromWorldCoords(circleCenter) , Color.white);
            }
            return;
        }
        
        airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, 0));
    }
}
