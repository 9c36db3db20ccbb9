/*
 * Steers the airship around the enemy group on a ring of waypoints at a keep-away distance. Each
 * Act retargets the nearest living enemy, then, for a flagship or a ship not regrouping, rebuilds
 * the ring around the target and nearby enemies and picks the current destination.
 * CalculateDisFromEngagedHostile sets the ring radius from the enemy with the largest
 * MaximumDistance and records the nearest enemy. MoveToDestinationPos uses that nearest enemy to
 * push input away from it. IsFullEvasion is set on activation and cleared on deactivation, and
 * each rebuild sets FixedEngageSide to Port or Starboard by which side the group centre lies on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/FullEvasionAction")]
    public class FullEvasionAction : BaseCaptainTacticAction
    {
        /// <summary>
        /// Percentage applied to the keep-away distance. 100 keeps it as computed, 150 makes it 1.5
        /// times larger, and 0 collapses it to 0.
        /// </summary>
        [SerializeField] private int evasionBufferDistancePercent;
        /// <summary>
        /// The nearest living enemy and its distance from the last CalculateDisFromEngagedHostile
        /// run. nearestEnemy keeps its old value when no living enemy is found.
        /// </summary>
        private float nearestEnemyDistance;
        private Airship nearestEnemy;
        /// <summary>
        /// Reused on every rebuild. It holds the engaged target's position first, then each nearby
        /// living enemy, and serves both as the circle centres and as the set checked for overlap.
        /// </summary>
        private List<Vector3> enemyPosList = new List<Vector3>();

        /// <summary>
        /// Returns true when a's angle about center in the XZ plane, taken as Atan2 of z over x,
        /// exceeds b's. With it, InsertionSort orders waypoints by ascending angle from -π to π.
        /// </summary>
        private static readonly Func<CustomTransform, CustomTransform, Vector3, bool> CompareRadians =
            (CustomTransform a, CustomTransform b, Vector3 center) =>
            {
                return Mathf.Atan2(a.position.z - center.z, a.position.x - center.x) > Mathf.Atan2(b.position.z - center.z, b.position.x - center.x);
            };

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
            airship.StateController.IsFullEvasion = true;
            airship.StateController.FixedEngageSide = null;
        }

        public override void OnDeactivate(Airship airship)
        {
            airship.StateController.IsFullEvasion = false;
        }

        public override void Act(Airship airship)
        {
            // Retargeting runs before the regroup check. So a non-flagship that is regrouping
            // still changes its engaged target, while its waypoints are left alone.
            FindClosestTarget(airship);

            if (airship.navData.IsFlagShip)
            {
                OnFullEvasionAct(airship);
                return;
            }

            if (!airship.StateController.IsRegrouping)
            {
                OnFullEvasionAct(airship);
            }
        }

        private void OnFullEvasionAct(Airship airship)
        {
            // The ring radius is this action's own disFromEngagedHostile field, and false is
            // passed for the battle-border flag.
            UpdateActionWaypoints(airship, disFromEngagedHostile);
            FindCurrentDestinationPoint(airship, false);
        }

        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            var todoTarget = airship.StateController.GetEngagedTarget();
            if (todoTarget == null)
            {
                return;
            }
            var enemyList = airship.StateController.GetEnemyShips();

            // The range search starts from the engaged target, which is compared even if it is
            // down, and moves to any living enemy with a larger MaximumDistance.
            // nearestEnemyDistance resets on each run, so the closest living enemy is found
            // afresh.
            Airship furthestEnemy = todoTarget;
            nearestEnemyDistance = float.MaxValue;
            foreach (var enemy in enemyList)
            {
                if (enemy.IsShipDown())
                {
                    continue;
                }
                float dist = Vector3.Distance(enemy.transform.position, airship.transform.position);
                if (dist < nearestEnemyDistance)
                {
                    nearestEnemy = enemy;
                    nearestEnemyDistance = dist;
                }
                if (enemy.PerformanceSystem.MaximumDistance > furthestEnemy.PerformanceSystem.MaximumDistance)
                {
                    furthestEnemy = enemy;
                }
            }

            disFromEngagedHostile = OutsideHostileFiringRange(airship, furthestEnemy);
            // For example, a firing-range distance of 400 with evasionBufferDistancePercent 150
            // gives 600. Dividing by 100f keeps integer percentages from truncating.
            disFromEngagedHostile *= (evasionBufferDistancePercent / 100f);
        }

        protected override void MoveAndTurn(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null)
            {
                return;
            }

            MoveToDestinationPos(airship, 1);
            ControlTurning(airship, disFromEngagedHostile);
        }

        protected override void MoveToDestinationPos(Airship airship, float ratio, bool cantGoForward = false)
        {
            var diff = WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()) - airship.transform.position;
            var localDestination = (Quaternion.Euler(-airship.transform.eulerAngles) * diff).normalized;
            // This is the negated local direction to the nearest enemy, not the engaged target, so
            // its signs point away from whichever enemy is closest.
            var diffEnemy = -airship.transform.InverseTransformDirection(nearestEnemy.Position() - airship.transform.position);

            if (localDestination.z != 0)
            {
                if (cantGoForward)
                {
                    airship.MovementSystem.ControlAcceleration(-localDestination.z); //Reverse if detected obstacle
                }
                else
                {
                    // Inside the keep-away distance a partial input becomes full input away from
                    // the nearest enemy, before the input is forced to plus or minus ratio.
                    if (nearestEnemyDistance < disFromEngagedHostile && localDestination.z > -1 && localDestination.z < 1)
                    {
                        localDestination.z = Mathf.Sign(diffEnemy.z);
                    }

                    // A Bow side keeps the value left by the override. Other sides snap to plus or
                    // minus ratio, so 0.3 becomes 1 with ratio 1.
                    if (airship.StateController.FixedEngageSide == OrientationTypes.Bow)
                    {
                        // Do nothing.
                    }
                    else
                    {
                        localDestination.z = localDestination.z > 0 ? ratio : -ratio;
                    }

                    airship.MovementSystem.ControlAcceleration(localDestination.z);
                }
            }

            if (localDestination.x != 0)
            {
                // A port detection, or a starboard detection while forward motion is allowed, goes
                // to the shared accelerate-on-detect handler. Sideways input below is issued only
                // when no side reports a detection.
                if (airship.navData.AnyPortSideBoolDetected() || (airship.navData.AnyStarboardBoolDetected() && !cantGoForward))
                {
                    BaseAiNavigator.HandleSideUsingAccelOnDetect(airship);
                }

                if (!airship.navData.AnyPortSideBoolDetected() && !airship.navData.AnyStarboardBoolDetected())
                {
                    // The lateral axis follows the same order as the forward axis. The
                    // away-from-enemy override applies to a fractional value first, and then the
                    // value is snapped to plus or minus ratio.
                    if (nearestEnemyDistance < disFromEngagedHostile && localDestination.x > -1 && localDestination.x < 1)
                    {
                        localDestination.x = Mathf.Sign(diffEnemy.x);
                    }

                    localDestination.x = localDestination.x > 0 ? ratio : -ratio;

                    airship.MovementSystem.ControlPortStarboard(localDestination.x);
                }
            }

            Debug.DrawLine(
                airship.transform.position,
                WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()),
                new Color(0.98f, 0.37f, 1f));
        }
        /// <summary>
        /// In-place insertion sort. Each item is swapped down while compare(item, previous) is
        /// false, so it settles right after the first earlier item it compares greater than. An
        /// already ordered list costs one comparison per item, and equal angles may swap places.
        /// </summary>
        private void InsertionSort<Vector3>(List<CustomTransform> items, Vector3 center, Func<CustomTransform, CustomTransform, Vector3, bool> compare)
        {
            var count = items.Count;

            for (int i = 0; i < count; i++)
            {
                var v = items[i];
                int j;

                for (j = i - 1; j >= 0 && !compare(v, items[j], center); j--)
                {
                    items[j + 1] = items[j];
                    items[j] = v;
                }
            }
        }

        protected override void UpdateActionWaypoints(Airship airship, float checkDistance = -1)
        {
            var engagedTarget = airship.StateController.GetEngagedTarget();
            if (engagedTarget == null)
            {
                return;
            }

            var target = engagedTarget.transform;
            var centerPosition = target.position;
            var enemyList = airship.StateController.GetEnemyShips();
            // The engaged target is always the first centre and is counted once before the loop.
            var numOfEnemies = 1;
            enemyPosList.Clear();
            enemyPosList.Add(target.position);

            foreach (var enemy in enemyList)
            {
                var enemyTransform = enemy.transform;

                // An enemy more than two radii from the target is skipped, because its circle
                // could not touch the target's circle. With the default radius of -1, every other
                // enemy is skipped.
                if (enemyTransform == target ||
                    enemy.IsShipDown() ||
                    Vector3.Distance(target.position, enemyTransform.position) > checkDistance * 2) //To check allied position that too far away
                {
                    continue;
                }
                enemyPosList.Add(enemyTransform.position);

                centerPosition += enemyTransform.position;
                numOfEnemies++;
            }
            // The centre is the mean of all counted positions. For example, a target at (0,0,0)
            // and one enemy at (200,0,0) give (100,0,0).
            centerPosition /= numOfEnemies;

            var clockWiseRotate = 1;
            var diffPos = centerPosition - airship.transform.position;
            // In Unity's left-handed frame, forward crossed with a direction to the left points
            // down. So a centre on the left gives a negative dot with up, which selects Port and
            // reverses the generation order.
            if (Vector3.Dot(Vector3.Cross(airship.transform.forward, diffPos), airship.transform.up) < 0)
            {
                airship.StateController.FixedEngageSide = OrientationTypes.Port;
                clockWiseRotate = -1;
            }
            else
            {
                airship.StateController.FixedEngageSide = OrientationTypes.Starboard;
            }

            // Waypoints are shared out per circle by integer division. For example, 12 waypoints
            // and 3 centres give 4 points each and an angle step of π/2. NodeDistance is then the
            // arc between neighbours, 2π × checkDistance / 4.
            int actionPointCount = waypointAmount / numOfEnemies;
            float angleDiff = (2 * Mathf.PI) / actionPointCount;
            int k = 0;
            airship.StateController.NodeDistance = (2 * Mathf.PI * checkDistance) / actionPointCount;
            foreach (var enemy in enemyPosList)
            {
                for (int i = 0; i < actionPointCount; i++)
                {
                    float angle = clockWiseRotate == 1 ? angleDiff * i : angleDiff * (actionPointCount - i);
                    // Angle 0 lies on +z and x uses sine, so increasing angle runs clockwise when
                    // seen from above. The other branch walks the same points in reverse.
                    Vector3 circularPos = enemy + checkDistance * new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
                    // With several enemies, points that lie within any other circle (1 unit tolerance)
                    // are dropped, which leaves the outer hull around the group.
                    if (enemyPosList.Count == 1 || IsInsideAnyCircular(enemyPosList, circularPos, checkDistance) == false)
                    {
                        // customTransforms is reused across calls. Existing entries are
                        // overwritten in place, only missing ones are allocated, and k counts the
                        // points kept.
                        if (customTransforms.Count > k)
                        {
                            customTransforms[k].position = circularPos;
                        }
                        else
                        {
                            customTransforms.Add(new CustomTransform { position = circularPos });
                        }
                        k++;
                    }
                }
            }

            // The waypoint array is replaced, and WaypointProgress reset to 0, only when the
            // kept-point count changes. Otherwise the existing objects are updated and progress
            // carries over.
            if (airship.StateController.ActionWaypoints == null ||
                airship.StateController.ActionWaypoints.Length != k)
            {
                airship.StateController.ActionWaypoints = new CustomTransform[k];
                airship.StateController.WaypointProgress = 0;
            }

            // Trimming to k drops leftovers from a larger earlier ring, so the sort and the copy
            // see only this call's points.
            if (customTransforms.Count > k)
            {
                customTransforms.RemoveRange(k, customTransforms.Count - k);
            }

            //used insertion sort becasue wps would not not be so large and the wps would be already sorted most of the time
            InsertionSort<Vector3>(customTransforms, centerPosition, CompareRadians);

            // Position and rotation are copied into the state's own waypoint objects, so these
            // objects are separate from the customTransforms entries.
            for (int i = 0; i < k; i++)
            {
                if (airship.StateController.ActionWaypoints[i] == null)
                {
                    airship.StateController.ActionWaypoints[i] = new CustomTransform(customTransforms[i].position, customTransforms[i].rotation);
                }
                else
                {
                    airship.StateController.ActionWaypoints[i].position = customTransforms[i].position;
                    airship.StateController.ActionWaypoints[i].rotation = customTransforms[i].rotation;
                }
            }
        }

        /// <summary>
        /// A point counts as inside a circle when it is more than 1 unit closer than checkDistance
        /// to any centre. Its own centre is exactly checkDistance away, so it is not rejected by
        /// its own circle. With radius 100, the test is distance &lt; 99.
        /// </summary>
        public bool IsInsideAnyCircular(List<Vector3> enemyPosList, Vector3 checkPos, float checkDistance)
        {
            bool isInsideAny = false;

            foreach (Vector3 item in enemyPosList)
            {
                if (Vector3.Distance(checkPos, item) < checkDistance - 1f)
                {
                    isInsideAny = true;
                    break;
                }
            }

            return isInsideAny;
        }

        /// <summary>
        /// With one enemy or none, the target is left as it is. Otherwise, the living enemy with
        /// the smallest GetTargetDistance becomes the engaged target. If every enemy is null or
        /// down, the current target is set again.
        /// </summary>
        private void FindClosestTarget(Airship airship)
        {
            Airship closestTarget = airship.StateController.GetEngagedTarget();
            var ssc = airship.StateController;

            if (ssc.GetEnemyShips().Count <= 1)
            {
                return;
            }

            float closestDistance = float.MaxValue;
            foreach (var enemy in ssc.GetEnemyShips())
            {
                if (enemy == null || enemy.IsShipDown())
                {
                    continue;
                }
                var distance = ssc.GetTargetDistance(enemy);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestTarget = enemy;
                }
            }
            
            if (closestTarget != null)
            {
                airship.StateController.SetEngagedTarget(closestTarget);
            }
        }
    }
}
