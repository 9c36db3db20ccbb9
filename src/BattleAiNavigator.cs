/*
 * Runs one step of battle-time obstacle and projectile avoidance for an AI airship fighting an
 * engaged target, built on the base movement helpers. A call with an engaged target first
 * refreshes contact and enemy-bearing flags on the ship's navData. It then follows a free
 * direction found by FindFreeDir, holds the ship's focus orientation toward the enemy, or, once
 * the sensors read clear, checks whether avoidance can end and resets the navigation state. All
 * state between calls lives in navData, so flags such as NoContact and FinishedRotating carry over
 * from one call to the next.
 */
using UnityEngine;

public class BattleAiNavigator : BaseAiNavigator
{
    public static void BattleOptimizedAvoidance(Airship targetShip)
    {
        // Without an engaged target nothing is updated, since every later step measures against
        // the target's position.
        if (targetShip == null || targetShip.StateController.GetEngagedTarget() == null)
        {
            return;
        }

        // Contact flags are refreshed first because the movement helpers called below read
        // IsFrontInContact and IsBackInContact during this same call.
        targetShip.navData.IsFrontInContact =
            AINavigationSensors.IsStillInContactRayNonAlloc(targetShip, true);
        targetShip.navData.IsBackInContact =
            AINavigationSensors.IsStillInContactRayNonAlloc(targetShip, false);
        
        // The dot product is of forward against the direction to the enemy, so it holds when the
        // enemy lies nearly straight ahead.
        targetShip.navData.EnemyInFront = Vector3.Dot(targetShip.transform.forward,(targetShip.StateController.GetEngagedTarget().transform.position - targetShip.transform.position).normalized) > 0.9f;
         // A negative result from FindAngleDirBetweenTwoPos about the ship's up axis counts as
         // right. EnemyInFront's 0.9 threshold above is about 25.8 degrees either side of the bow.
         targetShip.navData.EnemyIsAtRight = AINavHelper.FindAngleDirBetweenTwoPos(targetShip.transform.forward,targetShip.StateController.GetEngagedTarget().transform.position - targetShip.transform.position,targetShip.transform.up) < 0;

        // Both checks run before AllSensorsBoolClear is read below.
        targetShip.navData.CheckAllSensorsBoolClear();
        targetShip.navData.CheckDictClear();
        // The player's cruise is halted on every call that gets this far, whichever AI ship is
        // being steered.
        CancelPlayerCruising();

        if (!targetShip.navData.AllSensorsBoolClear)
        {
            // A new free direction is searched for when a projectile search is pending, a new one
            // is requested, or the ship is not yet on an avoiding path. FindFreeDir sets the
            // avoiding-path flag on both outcomes, so the test below holds right after a search.
            if (targetShip.navData.isFindingFreeDirFromProjectile || targetShip.navData.IsNeedNewFreeDir ||
                !targetShip.navData.IsGoingOnAvoidingPath)
            {
                FindFreeDir(targetShip);
            }

            if (targetShip.navData.IsGoingOnAvoidingPath)
            {
                // Projectile avoidance: with a usable free direction the ship follows it and
                // returns. With none found, it holds its focus orientation only when a fixed
                // engage side is set; otherwise no input is issued on this call.
                if (targetShip.navData.IsAvoidingProjectile)
                {
                    if (!targetShip.NavData.FreeDirIsNull() && !targetShip.navData.CantFindFreeDir &&
                        targetShip.navData.IsGoingOnAvoidingPath)
                    {
                        // The rotation check runs only until it first succeeds, within a tolerance
                        // of 35; once the flag is set, this line no longer re-checks it.
                        if (!targetShip.navData.FinishedRotating)
                        {
                            targetShip.navData.FinishedRotating = AINavHelper.CheckRotationTowardTarget(targetShip,
                                targetShip.navData.currentFreeDir, 35);
                        }

                        MoveWhileHavingFreeDir(targetShip);
                        return;
                    }
                    if (targetShip.NavData.FreeDirIsNull() && targetShip.navData.CantFindFreeDir)
                    {
                        if (targetShip.StateController.FixedEngageSide != null)
                        {
                            HandleShipFocusingOrientation(targetShip);
                            return;
                        }
                    }
                }
                else
                {
                    // When only the front is blocked, the free direction is skipped and the ship
                    // holds its focus orientation instead. With side obstacles, it follows the
                    // free direction first.
                    if (!targetShip.navData.OnlyFrontDetected())
                    {
                         if (!targetShip.NavData.FreeDirIsNull() && !targetShip.navData.CantFindFreeDir &&
                            targetShip.navData.IsGoingOnAvoidingPath)
                        {
                            if (!targetShip.navData.FinishedRotating)
                            {
                                targetShip.navData.FinishedRotating = AINavHelper.CheckRotationTowardTarget(targetShip,
                                    targetShip.navData.currentFreeDir, 35);
                            }

                            MoveWhileHavingFreeDir(targetShip);
                            return;
                        }

                        if (targetShip.StateController.FixedEngageSide != null)
                        {
                            HandleShipFocusingOrientation(targetShip);
                            return;
                        }
                    }
                    else
                    {
                        if (targetShip.StateController.FixedEngageSide != null)
                        {
                            HandleShipFocusingOrientation(targetShip);
                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Measured before this call's movement, so it reflects the heading left by earlier
            // calls.
            var isNearFrontRightCenter = AINavHelper.IsNearFreeDir(targetShip);
            
            // Here the orientation fallback runs without checking for a fixed engage side.
            if (!targetShip.NavData.FreeDirIsNull())
            {
                MoveWhileHavingFreeDir(targetShip);
            }
            else
            {
                HandleShipFocusingOrientation(targetShip);
            }

            // NoContact here is the value stored by an earlier call, since it is refreshed only
            // further down.
            if (!targetShip.navData.IsFrontInContact || targetShip.navData.NoContact)
            {
                // Near the free direction with rotation done, avoidance ends, unless the ship is
                // inside the battle minimum distance; there it backs up and stays in avoidance.
                if (isNearFrontRightCenter && targetShip.navData.FinishedRotating)
                {
                    if (targetShip.navData.IsInvadingBattleMinimumDistance())
                    {
                        GoBackwardOnConditions(targetShip); 
                        return;
                    }

                    // CheckBackToNormalRoutine runs before the reset, and the reset itself is
                    // skipped while IsBackToNormalRoutine is set.
                    targetShip.navData.CheckBackToNormalRoutine();
                    ResetAirshipBackToNormal(targetShip,
                        $"{targetShip.name} AINavigationSensors false > Already going > no contact > finished rotate > proceed to back to normal...",
                        new Color(.17f, 1, .24f));
                    return;
                }

                // The front is probed out to the optimal distance. The result also feeds the next
                // call's test above.
                targetShip.navData.NoContact =
                    AINavigationSensors.NoContactFront(targetShip, targetShip.navData.GetOptimalDis());

                // CheckAllSensorsBoolClear is called again only when NoContact is false, because
                // || stops at a true left side.
                if (targetShip.navData.NoContact || (targetShip.navData.CheckAllSensorsBoolClear() &&
                                                     !targetShip.navData.IsFrontInContact && !targetShip.navData.FrontDetected))
                {
                    if (targetShip.navData.IsAvoidingProjectile)
                    {
                        // Projectile avoidance ends only when CheckDisableAvoidingOnNoneInList
                        // reports true; until then the ship stays in avoidance.
                        if (targetShip.navData.CheckDisableAvoidingOnNoneInList())
                        {
                            targetShip.navData.CheckBackToNormalRoutine();
                            ResetAirshipBackToNormal(targetShip,
                                $"{targetShip.name} AINavigationSensors false > Already going > no contact > no projectiles > all bool cleared > proceed to back to normal...",
                                new Color(.4f, 1, .55f));
                        }
                    }
                    else
                    {
                        targetShip.navData.CheckBackToNormalRoutine();
                        ResetAirshipBackToNormal(targetShip,
                            $"{targetShip.name} AINavigationSensors false > Already going > no contact > all bool cleared > proceed to back to normal...",
                            new Color(1, .92f, .47f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses thrust, drift and turning from navData.CurrentFocusOrientation, not from the state
    /// controller's FixedEngageSide that some callers test. An orientation outside the four cases
    /// issues nothing.
    /// </summary>
    private static void HandleShipFocusingOrientation(Airship targetShip)
    {
        switch (targetShip.navData.CurrentFocusOrientation)
        {
            case OrientationTypes.Bow:
            {
                // Bow: thrust is full with the enemy nearly ahead and 0.3 otherwise. Inside the
                // battle minimum distance the ship backs up instead.
                if (!targetShip.navData.IsInvadingBattleMinimumDistance())
                {
                    if (!targetShip.navData.EnemyInFront)
                    {
                        GoForwardOnConditions(targetShip, 0.3f);
                    }
                    else
                    {
                        GoForwardOnConditions(targetShip);
                    }
                }
                else
                {
                    GoBackwardOnConditions(targetShip);
                }

                // Only one of the left and right checks applies: a starboard obstacle moves the ship
                // left, otherwise a port obstacle moves it right, and with neither the enemy's side
                // decides.
                if (targetShip.navData.AnyStarboardBoolDetected() || (targetShip.navData.EnemyIsAtRight && !targetShip.navData.AnyPortSideBoolDetected()))
                {
                    MoveShipToLeft(targetShip);
                    // Drift and rotation share a sign here, left with -1 and right with +1, and
                    // rotation is added only while the front is blocked.
                    if (targetShip.navData.FrontDetected)
                    {
                        RotateShip(targetShip, -1);
                    }
                }
                else if (!targetShip.navData.EnemyIsAtRight || targetShip.navData.AnyPortSideBoolDetected())
                {
                    MoveShipToRight(targetShip);
                    if (targetShip.navData.FrontDetected)
                    {
                        RotateShip(targetShip, 1);
                    }
                }

                break;
            }
            case OrientationTypes.Starboard:
            { 
                // Starboard: forward while the front is clear. With the front blocked, thrust is
                // sent only when a back-up is forced.
                if (!targetShip.navData.FrontDetected)
                {
                    GoForwardOnConditions(targetShip);
                }
                else
                {
                    if (targetShip.navData.NeedForceBackUp)
                    {
                        GoBackwardOnConditions(targetShip);
                    }
                }
                
                // ControlTurning sets the turning input before the drift code below, so any
                // rotation sent there comes after it.
                ControlTurning(targetShip,float.MaxValue);
               
                if (!targetShip.navData.IsInvadingBattleMinimumDistance())
                {
                    // These two tests are not exclusive. With the enemy at right and a port
                    // obstacle, the ship is sent right then left, and, with the front blocked, +1
                    // then -1.
                    if (!targetShip.navData.EnemyIsAtRight || targetShip.navData.AnyPortSideBoolDetected())
                    {
                        MoveShipToRight(targetShip);
                        if (targetShip.navData.FrontDetected)
                        {
                            RotateShip(targetShip, 1);
                        }
                    }
                 
                    if (targetShip.navData.EnemyIsAtRight || targetShip.navData.AnyStarboardBoolDetected())
                    {
                        MoveShipToLeft(targetShip);
                        if (targetShip.navData.FrontDetected)
                        {
                            RotateShip(targetShip, -1);
                        }
                    }
                }
                else
                {
                    // Inside the battle minimum distance, Starboard drifts left, while Port below
                    // drifts right.
                    MoveShipToLeft(targetShip);
                    if (targetShip.navData.FrontDetected)
                    {
                        RotateShip(targetShip, -1);
                    }
                }
                break;
            }
            case OrientationTypes.Port:
            {
                // Port repeats the Starboard steps and differs only in the drift direction inside
                // the minimum distance.
                if (!targetShip.navData.FrontDetected)
                {
                    GoForwardOnConditions(targetShip);
                }
                else
                {
                    if (targetShip.navData.NeedForceBackUp)
                    {
                        GoBackwardOnConditions(targetShip);
                    }
                }
                
                ControlTurning(targetShip,float.MaxValue);

                if (!targetShip.navData.IsInvadingBattleMinimumDistance())
                {
                    if (!targetShip.navData.EnemyIsAtRight || targetShip.navData.AnyPortSideBoolDetected())
                    {
                        MoveShipToRight(targetShip);
                        if (targetShip.navData.FrontDetected)
                        {
                            RotateShip(targetShip, 1);
                        }
                    }
                 
                    if (targetShip.navData.EnemyIsAtRight || targetShip.navData.AnyStarboardBoolDetected())
                    {
                        MoveShipToLeft(targetShip);
                        if (targetShip.navData.FrontDetected)
                        {
                            RotateShip(targetShip, -1);
                        }
                    }
                }
                else
                {
                    MoveShipToRight(targetShip);
                    if (targetShip.navData.FrontDetected)
                    {
                        RotateShip(targetShip, 1);
                    }
                }
                break;
            }
            case OrientationTypes.Stern:
            {
                // Stern: forward thrust comes first when the enemy is not nearly ahead. With both
                // sides detected, the accelerations below are sent after it, so forward and
                // backward can both be sent in one call.
                if (!targetShip.navData.EnemyInFront)
                {
                    GoForwardOnConditions(targetShip);
                }

                if (targetShip.navData.IsBothSideDetected())
                {
                    // Backing up needs a clear stern and either room beyond the minimum distance
                    // or something ahead. Even then, a forced forward or an enemy nearly ahead
                    // sends forward instead. For example, both sides blocked, outside the minimum
                    // distance, stern clear, no force flags and enemy not ahead gives forward
                    // first, then -1.
                    if ((!targetShip.navData.IsInvadingBattleMinimumDistance() || targetShip.navData.IsFrontInContact || targetShip.navData.FrontDetected) &&
                        !targetShip.navData.IsBackInContact)
                    {
                        if (!targetShip.navData.NeedForceForward && !targetShip.navData.EnemyInFront)
                        {
                            GoBackwardUsingAccel(targetShip);
                        }
                        else
                        {
                            GoForwardUsingAccel(targetShip);
                        }
                    }
                    else
                    {
                        // Otherwise forward, unless a back-up is forced and the enemy is not
                        // ahead.
                        if (!targetShip.navData.NeedForceBackUp || targetShip.navData.EnemyInFront)
                        {
                            GoForwardUsingAccel(targetShip);
                        }
                        else
                        {
                            GoBackwardUsingAccel(targetShip); 
                        }
                    }
                }
                else
                {
                    // With at least one side free, the base side handler picks the drift, using
                    // the flagship distance when both sides are free.
                    HandleSideUsingAccelOnNoneDetect(targetShip);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Searches for a contact-free angle toward the engaged target; callers must have checked that
    /// the target exists.
    /// </summary>
    private static void FindFreeDir(Airship targetShip)
    {
        
        AINavigationSensors.FindingNoContactAngle(targetShip,targetShip.StateController.GetEngagedTarget().transform.position);
        
        if (!targetShip.navData.FreeDirIsNull())
        {
            // The free direction holds the scene-space end point of the free ray, which becomes the
            // new destination, and rotation toward it restarts.
            AINavHelper.SetTargetDesAsNewDestination(targetShip,
                targetShip.NavData.currentFreeDir);
            targetShip.navData.FinishedRotating = false;
            targetShip.navData.DisableNeedNewFreeDir();
            targetShip.navData.SetFindingFreeDirProjectile(false);
        }
        else
        {
            // With no free direction, the can't-find flag lets the projectile branch fall back to
            // the focus orientation.
            targetShip.navData.SetCantFindFreeDir(true);
            if (targetShip.navData.CantFindFreeDir)
            {
                targetShip.navData.SetCantFindFreeDir(true);
            }
        }

        // Set on both outcomes, so the avoidance branch is entered right after even a failed
        // search.
        targetShip.navData.SetGoingOnAvoidPath(true);
    }
}
