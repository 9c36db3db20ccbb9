/*
 * Runs one obstacle-avoidance step for an airship during travel, working on its navData and
 * StateController. OnDetectObstacle refreshes contact state and fixes the destination to return
 * to. While a sensor is tripped it searches for a free direction and moves toward it. Once the
 * sensors are clear during a detour, it keeps moving and decides whether to hand the ship back to
 * normal navigation. HandleObjTooCloseToAirship strafes, pushes forward or back, and rotates
 * according to the side nearest the object. FindFreeDir runs the free-angle search and marks the
 * ship as detouring.
 */
using UnityEngine;
using System;

public class TravelAiNavigator : BaseAiNavigator
{
    /// <summary>
    /// Returns at once for a null ship.
    /// </summary>
    public static void OnDetectObstacle(Airship targetShip)
    {
        if (targetShip == null) return;

        // Player and escort ships cancel player cruising when the front sensor fires. Only the
        // player, and only when AINavManager allows a manual cruising countdown, gets a new
        // destination 2000 units straight ahead of its bow.
        if (targetShip.navData.IsPlayer || targetShip.navData.IsPlayerEscort())
        {
            if (targetShip.navData.FrontDetected)
                CancelPlayerCruising();

            if (AINavManager.Inst.AllowManualCruisingCountdown && targetShip.navData.IsPlayer)
            {
                Vector3 targetTranslate
                 = targetShip.transform.position +
                 (targetShip.transform.forward) * 2000f;

                AINavHelper.SetTargetDesAsNewDestination(targetShip, targetTranslate);
            }
        }

        // Contact is re-read on every call: the true argument fills front contact and false fills
        // back contact.
        targetShip.navData.IsFrontInContact = AINavigationSensors.IsStillInContactRayNonAlloc(targetShip, true);
        targetShip.navData.IsBackInContact = AINavigationSensors.IsStillInContactRayNonAlloc(targetShip, false);

        // Both checks run here, before the branch below reads AllSensorsBoolClear and before the
        // reset tests call CheckDictClear again.
        targetShip.navData.CheckAllSensorsBoolClear();
        targetShip.navData.CheckDictClear();

        // The destination is set only while the ship is not yet on an avoiding path, so it stays
        // fixed for the whole detour.
        if (!targetShip.navData.IsGoingOnAvoidingPath)
        {
            #region Get Ship target Destination
            // The player uses the state controller's destination, or the default value when there
            // is none. A flagship uses its first action waypoint unless the list is null or that
            // waypoint is at the origin. An escort uses the formation offset from
            // FollowFlagshipHelper. Any other ship uses its destination, as the player does.
            if (targetShip.navData.IsPlayer)
                targetShip.navData.SetCurrentDestinationOnAvoiding(targetShip.StateController.GetDestinationPos().GetValueOrDefault().ToWorldPos());
            else if (targetShip.navData.IsFlagShip)
            {
                // When ActionWaypoints is non-null it must hold at least one entry, because index
                // 0 is read directly.
                if (targetShip.StateController.ActionWaypoints != null && targetShip.StateController.ActionWaypoints[0].position != Vector3.zero)
                    targetShip.navData.SetCurrentDestinationOnAvoiding(targetShip.StateController.ActionWaypoints[0].position);
                else
                    targetShip.navData.SetCurrentDestinationOnAvoiding(targetShip.StateController.GetDestinationPos().GetValueOrDefault().ToWorldPos());
            }
            else if (targetShip.StateController.GetFlagShip() != null)
            {
                targetShip.navData.SetCurrentDestinationOnAvoiding(FollowFlagshipHelper.GetFleetFormationPosition
                    (targetShip,
                     targetShip.StateController.GetFlagShip(),
                     FollowFlagshipHelper.FindSelfShipIndex(targetShip)));
            }
            else
                targetShip.navData.SetCurrentDestinationOnAvoiding(targetShip.StateController.GetDestinationPos().GetValueOrDefault().ToWorldPos());
            #endregion
        }

        // A sensor is still tripped. Search for a free direction only when starting a detour or
        // when a new one is flagged as needed. Move only once a free direction exists and the
        // search has not failed.
        if (!targetShip.navData.AllSensorsBoolClear)
        {
            if (!targetShip.navData.IsGoingOnAvoidingPath || targetShip.navData.IsNeedNewFreeDir)
                FindFreeDir(targetShip);

            if (targetShip.navData.IsGoingOnAvoidingPath &&
                   !targetShip.navData.FreeDirIsNull() &&
                   !targetShip.navData.CantFindFreeDir)
                MoveShipOnConditionsDesFocus(targetShip);

        }
        else
        {
            // Checks the line from the ship to the fixed destination; it is computed once and used
            // by both reset paths below.
            bool NotThingInTheWayToTarget
                = AINavigationSensors.NothingInTheWayToTarget(targetShip, targetShip.navData.CurrentDestinationOnAvoiding, false);

            if (targetShip.navData.IsGoingOnAvoidingPath)
            {
                // Read before MoveShipOnConditionsDesFocus moves the ship, so it reflects the
                // position at the start of this call.
                bool nearFreeDir = AINavHelper.IsNearFreeDir(targetShip);

                MoveShipOnConditionsDesFocus(targetShip);

                // A reset is considered only when the front is out of contact or rotation has
                // finished. Even then it also needs the stop distance reached, rotation finished,
                // or the dictionary check passing.
                if (!targetShip.navData.IsFrontInContact || targetShip.navData.FinishedRotating)
                {
                    if ((targetShip.navData.StopTravelIsReached ||
                    targetShip.navData.FinishedRotating ||
                    targetShip.navData.CheckDictClear()))
                    {
                        // The first reset path needs a clear line to the destination, closeness to
                        // the free direction and finished rotation. The return ends this step once
                        // the ship is handed back.
                        if (NotThingInTheWayToTarget && nearFreeDir && targetShip.navData.FinishedRotating)
                        {
                            ResetAirshipBackToNormal(targetShip, $"{targetShip.name} all bool false > Already going > nothing in the way > is near > finished rot > proceed to back to normal...",
                                new Color(0.17f, 1f, 0.24f), null);
                            return;
                        }

                        // The second path recomputes contact on all sides out to the front
                        // sensor's maximum distance. It then demands a clear front, a clear
                        // dictionary, no contact, a clear line and finished rotation.
                        targetShip.navData.NoContact = AINavigationSensors.NoContactAllSides(targetShip, targetShip.navData.GetFrontMaxDis());

                        if ((targetShip.navData.FrontBoolClear() &&
                            targetShip.navData.CheckDictClear() &&
                            targetShip.navData.NoContact)
                            && NotThingInTheWayToTarget
                            && targetShip.navData.FinishedRotating)
                        {

                            if (targetShip.navData.IsPlayer || targetShip.navData.IsPlayerEscort())
                            {
                                Debug.Log(StringExtension.InColor($"{targetShip.name} weird ASS case checked...", new Color(1f, 0.56f, 0.15f)));
                            }

                            ResetAirshipBackToNormal(targetShip, $"{targetShip.name} all bool false > Already going > nothing in the way > dict clear > no contact > proceed to back to normal...",
                                new Color(0.75f, 1f, 0.4f), null);
                            return;
                        }
                        else if (AINavManager.Inst.PrintoutTravelCheckReset)
                        {
                            if (targetShip.navData.IsPlayer || targetShip.navData.IsPlayerEscort())
                                Debug.Log(StringExtension.InColor($"{targetShip.name} still can't reset back to normal > frontbool: {targetShip.navData.FrontBoolClear()} | dictClear: {targetShip.navData.CheckDictClear()} | no contact: {targetShip.navData.NoContact} | notThingInTheWayToTarget: {NotThingInTheWayToTarget} | finishRot: {targetShip.navData.FinishedRotating}", Color.red), targetShip.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles an object inside the ship's close range in a fixed order: re-trigger sides from the
    /// sensors, drop any free direction, face the bow, test the line to a target, then move
    /// according to the side nearest the object.
    /// </summary>
    private static void HandleObjTooCloseToAirship(Airship targetShip)
    {

        #region Detection Update Section
        // Each tripped sensor re-triggers its matching side only when the nearest side is Bow.
        if (targetShip.navData.currentcloseObjSide == AvoidingOrientationType.Bow)
        {
            if (targetShip.navData.FrontDetected)
                targetShip.NavData.TriggerObjectTooCloseToAirshipSide(AvoidingOrientationType.Bow);

            if (targetShip.navData.Front_PortDetected)
                targetShip.NavData.TriggerObjectTooCloseToAirshipSide(AvoidingOrientationType.Bow_Port);

            if (targetShip.navData.Back_PortDetected)
                targetShip.NavData.TriggerObjectTooCloseToAirshipSide(AvoidingOrientationType.Stern_Port);

            if (targetShip.navData.Front_StarboardDetected)
                targetShip.NavData.TriggerObjectTooCloseToAirshipSide(AvoidingOrientationType.Bow_Starboard);

            if (targetShip.navData.Back_StarboardDetected)
                targetShip.NavData.TriggerObjectTooCloseToAirshipSide(AvoidingOrientationType.Stern_Starboard);

            if (targetShip.navData.BackDetected)
                targetShip.NavData.TriggerObjectTooCloseToAirshipSide(AvoidingOrientationType.Stern);
        }
        #endregion

        #region Reset FreeDir Section
        // Reset Freedir So that It won't move to FreeDir instead
        if (!targetShip.navData.FreeDirIsNull())
            targetShip.navData.ResetFreeDirPair();

        bool NothingInTheWayToTarget = true;
        Airship flagShip = targetShip.StateController.GetFlagShip();
        targetShip.navData.SetFocusOrientation(OrientationTypes.Bow);

        // The line check aims at the player's destination or, for any other ship, at the first
        // action waypoint, so non-player ships need at least one waypoint here.
        Vector3 targetPosition = Vector3.zero;

        if (targetShip.navData.IsPlayer)
            targetPosition = targetShip.StateController.GetDestinationPos().GetValueOrDefault().ToWorldPos();
        else
            targetPosition = targetShip.StateController.ActionWaypoints[0].position;

        // An escort checks its line to the flagship's position; the flagship itself and ships with
        // no flagship check toward the target position.
        if (flagShip != null)
        {
            if (targetShip != flagShip)
                NothingInTheWayToTarget = AINavigationSensors.NothingInTheWayToTarget(targetShip,
                    flagShip.transform.position,
                    true);
            else
                NothingInTheWayToTarget = AINavigationSensors.NothingInTheWayToTarget(targetShip,
                    targetPosition,
                    true);
        }
        else
            NothingInTheWayToTarget = AINavigationSensors.NothingInTheWayToTarget(targetShip,
                   targetPosition,
                   true);
        #endregion

        #region Reset Offroad Section

        // For bow-type sides with both sides free, strafe toward the chosen free side and push
        // forward at 0.3 if the line is blocked, or 1 if it is clear. If the forward push is
        // refused, reverse with acceleration.
        if (targetShip.navData.currentcloseObjSide == AvoidingOrientationType.Bow ||
            targetShip.navData.currentcloseObjSide == AvoidingOrientationType.Bow_Port ||
            targetShip.navData.currentcloseObjSide == AvoidingOrientationType.Bow_Starboard)
        {
            if (targetShip.navData.BothSideFree())
            {
                if (!targetShip.navData.currentFreeDirIsRight)
                {
                    MoveShipToLeft(targetShip);

                    if (!NothingInTheWayToTarget)
                    {
                        if (!GoForwardOnConditions(targetShip, 0.3f))
                            GoBackwardUsingAccel(targetShip);
                    }
                    else
                    {
                        if (!GoForwardOnConditions(targetShip, 1f))
                            GoBackwardUsingAccel(targetShip);
                    }
                }
                else
                {
                    MoveShipToRight(targetShip);

                    if (!NothingInTheWayToTarget)
                    {
                        if (!GoForwardOnConditions(targetShip, 0.3f))
                            GoBackwardUsingAccel(targetShip);
                    }
                    else
                    {
                        if (!GoForwardOnConditions(targetShip, 1f))
                            GoBackwardUsingAccel(targetShip);
                    }
                }
            }
            else
            {
                // Not both sides are free: HandleSideUsingAccelOnDetect steers sideways, and a
                // front contact also drops the forward push to 0.3.
                HandleSideUsingAccelOnDetect(targetShip);
                if (!NothingInTheWayToTarget || targetShip.navData.IsFrontInContact)
                {
                    if (!GoForwardOnConditions(targetShip, 0.3f))
                        GoBackwardOnConditions(targetShip);
                }
                else
                {
                    if (!GoForwardOnConditions(targetShip, 1f))
                        GoBackwardOnConditions(targetShip);
                }
            }
        }
        else
        {
            // For a port-side object, go forward unless the front is in contact; in that case
            // rotate with 1 when front and port both detect. Then strafe right. The starboard case
            // below mirrors this with -1 and a left strafe.
            if (targetShip.navData.currentcloseObjSide == AvoidingOrientationType.Port)
            {
                if (!targetShip.navData.IsFrontInContact)
                {
                    if (!GoForwardOnConditions(targetShip, 1f))
                        GoBackwardOnConditions(targetShip);
                }
                else
                {
                    if (targetShip.navData.FrontAndPortDetected())
                        RotateShip(targetShip, 1);
                }

                MoveShipToRight(targetShip);
            }

            if (targetShip.navData.currentcloseObjSide == AvoidingOrientationType.Starboard)
            {
                if (!targetShip.navData.IsFrontInContact)
                {
                    if (!GoForwardOnConditions(targetShip, 1f))
                        GoBackwardOnConditions(targetShip);
                }
                else
                {
                    if (targetShip.navData.FrontAndStarboardDetected())
                        RotateShip(targetShip, -1);
                }

                MoveShipToLeft(targetShip);
            }

            // These side tests are separate ifs, not else-ifs. Stern-type sides try forward first;
            // Stern_Starboard then strafes left, and Stern_Port strafes right but moves forward
            // only when the front is free.
            if (targetShip.navData.currentcloseObjSide == AvoidingOrientationType.Stern)
            {
                if (!GoForwardOnConditions(targetShip, 1f))
                    GoBackwardOnConditions(targetShip);
            }

            if (targetShip.navData.currentcloseObjSide == AvoidingOrientationType.Stern_Starboard)
            {
                if (!GoForwardOnConditions(targetShip, 1f))
                    GoBackwardOnConditions(targetShip);

                MoveShipToLeft(targetShip);
            }

            if (targetShip.navData.currentcloseObjSide == AvoidingOrientationType.Stern_Port)
            {
                if (!targetShip.navData.IsFrontInContact)
                {
                    if (!GoForwardOnConditions(targetShip, 1f))
                        GoBackwardOnConditions(targetShip);
                }

                MoveShipToRight(targetShip);
            }
        }

        #endregion
    }

    /// <summary>
    /// The search writes its result into navData. A found direction resets FinishedRotating, so the
    /// reset paths wait for the new turn, and it clears the need-new flag.
    /// </summary>
    private static void FindFreeDir(Airship targetShip)
    {
        // Finding the freedir when the ship front detected a object
        AINavigationSensors.FindingNoContactAngle(targetShip, default);

        // Free Dir found
        if (!targetShip.navData.FreeDirIsNull())
        {

            // Reset Finished Rotation Trigger Variable
            targetShip.navData.FinishedRotating = false;

            if (targetShip.navData.IsNeedNewFreeDir)
                targetShip.navData.DisableNeedNewFreeDir();

        }
        // Free Dir Not Found
        else if (targetShip.navData.CantFindFreeDir)
        {
            targetShip.navData.SetCantFindFreeDir(true);
        }

        // Set whether or not a direction was found, so OnDetectObstacle treats the ship as
        // detouring either way; its move step still waits for a found direction.
        targetShip.navData.SetGoingOnAvoidPath(true);
    }
}

/// <summary>
/// Marked serializable so Unity can serialize it as a field; it pairs an airship with a
/// stopped-fire flag.
/// </summary>
[Serializable]
public struct StopFireDataPair
{
    public Airship Airship;

    public bool StoppedFire;

    public StopFireDataPair(Airship _airship, bool stop)
    {
        Airship = _airship;
        StoppedFire = stop;
    }
}
