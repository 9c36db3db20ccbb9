/*
 * Keeps the airship at a distance from its engaged target while it presents a chosen engage side.
 * Act records the current distance to the target in engagementDistance. When the performance
 * system asks for a potency update, Act refreshes the engage side from fire-power coverage, then
 * rebuilds waypoints and the current destination. MoveAndTurn compares that stored distance with
 * disFromEngagedHostile, which CalculateDisFromEngagedHostile fills, to decide when movement input
 * is pushed away from the target. ControlTurning uses the same stored distance to decide when the
 * hull turns to present FixedEngageSide. OnActivate clears FixedEngageSide, and until a side is
 * set again ControlTurning uses only the plain turning call.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/EvasiveAssaultAction")]
    public class EvasiveAssaultAction : BaseCaptainTacticAction
    {
        /// <summary>
        /// Straight-line distance to the engaged target from the most recent Act call on this
        /// action object. It stays 0 until Act has seen a target. MoveToDestinationPos and
        /// ControlTurning compare it with disFromEngagedHostile and checkDistance.
        /// </summary>
        private float engagementDistance;
        [Header("To prevent fixed engaged Bow to goes within minimum distance from engaged target")]
        public bool PreventGoingIntoMinDis = true;

        /// <summary>
        /// Unless the ship carries the VIP flag, the captain, navigator and gunner roles are
        /// switched on. The obstacle flags are replaced with this action's set, and FixedEngageSide
        /// is cleared so no side carries over from an earlier tactic.
        /// </summary>
        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);

            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.VIP))
            {
                airship.StateController.SetFlag(BattleOfficerActiveStates.Captain);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Navigator);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Gunner);
            }

            airship.StateController.OverrideAllObstacleFlags(ObstacleFlags);
            airship.StateController.FixedEngageSide = null;
        }

        public override void Act(Airship airship)
        {
            var target = airship.StateController.GetEngagedTarget();
            if (target == null)
            {
                return;
            }

            // Recorded before OnEvasiveAssaultAct so the later movement and turning code compares
            // the current separation against the keep-away distances.
            engagementDistance = Vector3.Distance(target.transform.position, airship.transform.position);
            OnEvasiveAssaultAct(airship);
        }


        private void OnEvasiveAssaultAct(Airship airship)
        {
            // The engage side is recomputed only when the performance system flags it. Otherwise
            // the earlier side is kept, while waypoints and destination are rebuilt on every call.
            if (airship.PerformanceSystem.IsNeedUpdatePotencySection)
            {
                SetEngagedSide(airship, airship.PerformanceSystem.GetFurthestFirePowerCoverageEngageSide(FocusFirePowerPercent));
            }
            UpdateActionWaypoints(airship, airship.navData.DisFromEngagedHostile);
            FindCurrentDestinationPoint(airship, airship.navData.IsReachingBattleBorder);
        }

        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null)
            {
                return;
            }

            // With no target, the previous disFromEngagedHostile is kept. Otherwise it is replaced
            // by the base helper's result, which MoveToDestinationPos uses as the distance inside
            // which input is pushed away from the target.
            disFromEngagedHostile = OutsideBoardingPlusFirePowerCoverage(airship);
        }

        protected override void MoveAndTurn(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null)
            {
                return;
            }

            // With PreventGoingIntoMinDis set and a Bow side, the minimum-distance check becomes
            // cantGoForward, so forward input is inverted instead of closing further. A null side
            // is compared as the enum's default value.
            if (PreventGoingIntoMinDis && airship.StateController.FixedEngageSide.GetValueOrDefault() == OrientationTypes.Bow)
            {
                MoveToDestinationPos(airship, 1, airship.navData.IsInvadingBattleMinimumDistance());
            }
            else
            {
                MoveToDestinationPos(airship, 1);
            }

            ControlTurning(airship, airship.navData.DisFromEngagedHostile);
        }

        protected override void MoveToDestinationPos(Airship airship, float ratio, bool cantGoForward = false)
        {
            // diff is the scene-space vector from the ship to the destination, with world
            // coordinates converted first. Rotating it by the negated Euler angles and normalising
            // gives a unit direction whose z drives forward input and whose x drives sideways
            // input.
            var diff = WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()) - airship.transform.position;
            var localDestination = (Quaternion.Euler(-airship.transform.eulerAngles) * diff).normalized;
            var engagedTarget = airship.StateController.GetEngagedTarget();
            // The local direction to the target is negated so its signs point away from the
            // target. It supplies the push-back direction when the ship is inside the keep-away
            // distance.
            var diffFromTarget = -airship.transform.InverseTransformDirection(engagedTarget.Position() - airship.transform.position);

            if (localDestination.z != 0)
            {
                if (cantGoForward)
                {
                    // In the obstacle case the forward component is inverted, so a destination
                    // ahead becomes reverse input of the same size.
                    airship.MovementSystem.ControlAcceleration(-localDestination.z); //Reverse if detected obstacle
                }
                else
                {
                    // Except for a Bow side, the forward input is snapped to plus or minus ratio.
                    // A Bow side keeps the fractional value, so 0.4 stays 0.4.
                    if (airship.StateController.FixedEngageSide == OrientationTypes.Bow)
                    {
                        // Do nothing.
                    }
                    else
                    {
                        localDestination.z = localDestination.z > 0 ? ratio : -ratio;
                    }

                    // Closer than disFromEngagedHostile, a fractional input is replaced by full
                    // input away from the target. With ratio 1 the snap above already gives plus
                    // or minus 1, so this only changes the Bow case. A target behind
                    // (diffFromTarget.z zero or positive) gives +1 and a target ahead gives -1.
                    if (engagementDistance < disFromEngagedHostile && localDestination.z > -1 && localDestination.z < 1)
                    {
                        localDestination.z = Mathf.Sign(diffFromTarget.z);
                    }

                    airship.MovementSystem.ControlAcceleration(localDestination.z);
                }
            }

            if (localDestination.x != 0)
            {
                // A port detection, or a starboard detection while forward motion is allowed,
                // hands sideways control to the shared accelerate-on-detect handler.
                if (airship.navData.AnyPortSideBoolDetected() || (airship.navData.AnyStarboardBoolDetected() && !cantGoForward))
                {
                    BaseAiNavigator.HandleSideUsingAccelOnDetect(airship);
                }

                // Sideways input is issued only when no side reports a detection. A starboard
                // detection while cantGoForward is set takes neither path.
                if (!airship.navData.AnyPortSideBoolDetected() && !airship.navData.AnyStarboardBoolDetected())
                {
                    // The lateral axis uses the same snap-then-override order as the forward axis.
                    // The value becomes plus or minus ratio, and the away-from-target override
                    // only changes a value still strictly between -1 and 1.
                    localDestination.x = localDestination.x > 0 ? ratio : -ratio;

                    if (engagementDistance < disFromEngagedHostile && localDestination.x > -1 && localDestination.x < 1)
                    {
                        localDestination.x = Mathf.Sign(diffFromTarget.x);
                    }

                    airship.MovementSystem.ControlPortStarboard(localDestination.x);
                }
            }

            Debug.DrawLine(
                airship.transform.position,
                WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()),
                new Color(0.98f, 0.37f, 1f));
        }

        /// <summary>
        /// With a fixed side, the ship either uses the plain turning helper or aims that side at
        /// the target, depending on whether engagementDistance lies in a band around checkDistance.
        /// Without a fixed side, only the plain helper is used.
        /// </summary>
        protected override void ControlTurning(Airship airship, float checkDistance = float.MaxValue)
        {
            if (airship.StateController.FixedEngageSide != null)
            {
                var engagedTarget = airship.StateController.GetEngagedTarget();
                if (engagedTarget == null)
                {
                    return;
                }

                var diffPos = WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()) - airship.transform.position ;

                // Closing speed toward the destination: own velocity minus the target's velocity,
                // taken along the destination direction. It is negative while the two are
                // separating.
                float relativeSpeed = Vector3.Dot(airship.ShipRigidbody.velocity - engagedTarget.ShipRigidbody.velocity, diffPos.normalized);

                Vector3 preferredShipSide = new Vector3();
                if (airship.StateController.FixedEngageSide == OrientationTypes.Starboard)
                {
                    preferredShipSide = -airship.transform.right;
                }
                else if (airship.StateController.FixedEngageSide == OrientationTypes.Port)
                {
                    preferredShipSide = airship.transform.right;
                }
                else if (airship.StateController.FixedEngageSide == OrientationTypes.Bow)
                {
                    preferredShipSide = airship.transform.forward;
                }
                else if (airship.StateController.FixedEngageSide == OrientationTypes.Stern)
                {
                    preferredShipSide = -airship.transform.forward;
                }

                float angleTargetToShip = Vector3.Angle(engagedTarget.transform.position - airship.transform.position, preferredShipSide);
                // anglesSwept divides relative speed by turn speed in radians per second, giving
                // the distance covered while turning one radian. preferableDistance scales that by
                // 90 over the angle between the target and the chosen side. For example, 10
                // units/s at 30 deg/s gives 10 / 0.524 ≈ 19.1, and at a 45 degree offset this
                // doubles to about 38.2.
                float anglesSwept = relativeSpeed / (airship.PerformanceSystem.CurrentTurnSpeed * Mathf.Deg2Rad);
                float preferableDistance = anglesSwept * (90 / angleTargetToShip);
                // Outside the band from 0.75 × checkDistance to checkDistance + 2 ×
                // preferableDistance, the plain turning helper is used; inside it, the side is
                // aimed at the target. With checkDistance 300 and preferableDistance 38.2, the
                // band runs from 225 to 376.4.
                if (engagementDistance > checkDistance + preferableDistance + preferableDistance || engagementDistance < checkDistance * 0.75f)
                {
                    airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, 0));
                }
                else
                {
                    // LookRotation toward the target, combined with the side's offset rotation,
                    // gives an orientation that presents FixedEngageSide to the target. It is
                    // stored as the target rotation before the ship turns toward it.
                    var rotation = Quaternion.LookRotation(engagedTarget.transform.position - airship.transform.position);
                    rotation = rotation * PathfindingHelper.GetEngageSideRotation(airship.StateController.FixedEngageSide.Value);
                    airship.StateController.SetTargetRotation(rotation);
                    airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, rotation, 0));
                }

                // In the editor only, beyond checkDistance, a circle of radius preferableDistance
                // is drawn. Its centre is pulled back from the destination by anglesSwept and
                // shifted along a direction rotated 270 degrees for Starboard, 90 for Port, or 0
                // for other sides. It changes no control input.
                if (Application.isEditor && engagementDistance > checkDistance)
                {
                    float angle = 0;
                    if (airship.StateController.FixedEngageSide == OrientationTypes.Starboard)
                    {
                        angle = 270;
                    }
                    else if (airship.StateController.FixedEngageSide == OrientationTypes.Port)
                    {
                        angle = 90;
                    }

                    var perpendicularDirection = Quaternion.Euler(0, angle, 0) * diffPos.normalized;
                    var destination = airship.StateController.GetDestinationPos().GetValueOrDefault() - diffPos.normalized * anglesSwept + perpendicularDirection * preferableDistance;
                    PathfindingHelper.DrawCircle(preferableDistance, WorldOriginManager.GetScenePosFromWorldCoords(destination), Color.white);
                }
            }
            else
            {
                airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, 0));
            }
        }
    }
}
