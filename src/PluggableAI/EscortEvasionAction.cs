/*
 * Full evasion tactic: the ship flees along a fan of waypoints laid on a circle around the average
 * position of its flagship and the enemy ships. Act retargets the closest enemy, then rebuilds the
 * waypoints and picks the next one as destination for the flagship or any ship that is not
 * regrouping. ActFixedUpdate always computes the holding distance and steers, with no avoidance
 * branch. CalculateDisFromEngagedHostile supplies nearestEnemy and nearestEnemyDistance, and
 * UpdateActionWaypoints supplies evasionDistance. MoveToDestinationPos reads both to push the ship
 * away when an enemy is inside that radius.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/EscortEvasionAction")]

    // Full Evasion - Flees the combat/engagement
    public class EscortEvasionAction : BaseCaptainTacticAction
    {
        /// <summary>
        /// Scales the holding distance in percent; for example, 150 makes it 1.5 times the computed
        /// firing range.
        /// </summary>
        [SerializeField] private int evasionBufferDistancePercent;
        /// <summary>
        /// Distance to the closest enemy, recomputed on every fixed tick that has an engaged
        /// target.
        /// </summary>
        private float nearestEnemyDistance;
        /// <summary>
        /// Radius of the waypoint circle: the holding distance plus the widest spread of the ships
        /// around their middle point.
        /// </summary>
        private float  evasionDistance;
        private Airship nearestEnemy;
        /// <summary>
        /// True when a's polar angle around c in the x-z plane, taken with Atan2, is larger than
        /// b's.
        /// </summary>
        private static Func<CustomTransform, CustomTransform, Vector3, bool> CompareRadians  =  (a, b, c)  => 
                                              Mathf.Atan2(a.position.z - c.z, a.position.x - c.x) 
                                              > Mathf.Atan2(b.position.z - c.z, b.position.x - c.x);       
     
        public override void OnActivate( Airship airship )
        {
            base.OnActivate(airship);

            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.VIP))
            {
                airship.StateController.SetFlag(BattleOfficerActiveStates.Captain);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Navigator);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Gunner);
            }

            // Override the Obstacle Flags
            airship.StateController.OverrideAllObstacleFlags(ObstacleFlags);
            // Stays set until OnDeactivate clears it.
            airship.StateController.IsFullEvasion = true;

            // Engage Side and Turn should not be set on evasion
            airship.StateController.FixedEngageSide = null;
        }

        /// <summary>
        /// Only clears the evasion flag; it does not call the base OnDeactivate.
        /// </summary>
        public override void OnDeactivate( Airship airship )
        {
            airship.StateController.IsFullEvasion = false;
        }

        public override void Act( Airship airship )
        {
            // Retargeting happens on every Act, even when the waypoint update below is skipped for
            // a regrouping ship.
            FindClosestTarget(airship);
            if (airship.navData.IsFlagShip)
            {
                    OnFullEvasionAct(airship);
            }
            else
            {
                // A regrouping escort keeps its current waypoints and destination.
                if (!airship.StateController.IsRegrouping)
                {
                    OnFullEvasionAct(airship);
                }
            }
        }

        public override void ActFixedUpdate( Airship airship )
        {
            CalculateDisFromEngagedHostile(airship);
            MoveAndTurn(airship);
        }
        
        private void OnFullEvasionAct(Airship airship)
        {
            UpdateActionWaypoints(airship, disFromEngagedHostile);
            FindCurrentDestinationPoint(airship, airship.navData.IsReachingBattleBorder);
        }

        /// <summary>
        /// Computes the holding distance from the enemy with the largest maximum weapon distance,
        /// starting from the engaged target, and tracks the nearest enemy on the way. With no
        /// target nothing is updated, so nearestEnemy and the distance keep their previous values.
        /// </summary>
        protected override void CalculateDisFromEngagedHostile( Airship airship )
        {
            var target = airship.StateController.GetEngagedTarget();
            if ( target == null ) return;
            var enemyShips = airship.StateController.GetEnemyShips();
            var detecterdAirship = target;
            // Reset on each call. With an empty enemy list it stays at float.MaxValue, so the
            // inbound push in MoveToDestinationPos cannot trigger.
            nearestEnemyDistance = float.MaxValue;
            foreach (var enemyShip in enemyShips)
            {
                var disFromThisEnemy = Vector3.Distance(enemyShip.transform.position, airship.transform.position);
                if (disFromThisEnemy < nearestEnemyDistance)
                {
                    nearestEnemy = enemyShip;
                    nearestEnemyDistance = disFromThisEnemy;
                }
                if (enemyShip.PerformanceSystem.MaximumDistance > detecterdAirship.PerformanceSystem.MaximumDistance)
                {
                    detecterdAirship = enemyShip;
                }
            }

            // Example: a longest enemy range of 400, own boarding range 50 and a 120 percent
            // buffer give (400 + 50) * 1.2 = 540.
            disFromEngagedHostile = OutsideHostileFiringRange(airship, detecterdAirship);
            // The percent is divided as a float, so values under 100 shrink the distance.
            disFromEngagedHostile *= evasionBufferDistancePercent / 100f;


        }
        
        protected override void MoveAndTurn( Airship airship )
        {
            if (airship.StateController.GetEngagedTarget() == null) return;
            // Uses the full ratio with forward allowed, so the cantGoForward branch of
            // MoveToDestinationPos is not used from here.
            MoveToDestinationPos(airship, 1, false); 
            ControlTurning(airship, disFromEngagedHostile);
        }

        /// <summary>
        /// Drives throttle and side thrust towards the destination in the ship's local frame, with
        /// each axis snapped to plus or minus the ratio.
        /// </summary>
        protected override void MoveToDestinationPos( Airship airship, float ratio, bool cantGoForward = false )
        {
            Vector3 destinationVec = WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()) - airship.transform.position;
            // Rotating by the negated Euler angles brings the destination into the ship's axes.
            // After normalising, z is the forward share and x the sideways share.
            var localVec = Quaternion.Euler(-airship.transform.eulerAngles) * destinationVec;

            localVec = localVec.normalized;
            // Negated, so this points away from the nearest enemy in local axes.
            var localEnemyPos = -airship.transform.InverseTransformDirection(nearestEnemy.Position() - airship.transform.position);
            
            if ( localVec.z != 0 )
            {
                if (cantGoForward)
                {
                    airship.MovementSystem.ControlAcceleration(-localVec.z);
                }
                else
                {
                    //Inbound
                    if (nearestEnemyDistance < evasionDistance && localVec.z > -1 && localVec.z < 1)
                    {
                        // Inbound: when the nearest enemy is within evasionDistance and the
                        // destination is not exactly ahead or behind, the forward sign is replaced
                        // by the away-from-enemy sign. Example: an enemy ahead gives a negative z,
                        // so the ship reverses. Mathf.Sign returns 1 for zero.
                        localVec.z = Mathf.Sign(localEnemyPos.z);
                    }

                    if (airship.StateController.FixedEngageSide != OrientationTypes.Bow)
                    {
                        // OnActivate clears the side, and null compares unequal to Bow, so the
                        // throttle is snapped to full forward or full reverse.
                        localVec.z = localVec.z > 0  ? ratio : -ratio;
                    }
                    
                    airship.MovementSystem.ControlAcceleration(localVec.z);
                }
            }

            if ( localVec.x != 0 )
            {
                // A port detection, or a starboard detection while forward is allowed, hands side
                // control to the navigator's detection handler.
                if (airship.navData.AnyPortSideBoolDetected() ||
                    (airship.navData.AnyStarboardBoolDetected() && !cantGoForward))
                {
                    BaseAiNavigator.HandleSideUsingAccelOnDetect(airship);
                }

                // Side thrust is set only when neither side reports a detection, and it is then
                // snapped like the throttle.
                if (!airship.navData.AnyPortSideBoolDetected() && !airship.navData.AnyStarboardBoolDetected())
                {
                    //Inbound
                    if (nearestEnemyDistance < evasionDistance && localVec.x > -1 && localVec.x < 1)
                    {
                        localVec.x = Mathf.Sign(localEnemyPos.x);
                    }
                    localVec.x = localVec.x > 0  ? ratio : -ratio;
                    airship.MovementSystem.ControlPortStarboard(localVec.x);
                }
            }

            // Editor line from the ship to its destination.
            Debug.DrawLine(airship.transform.position, WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()), new Color(0.98f, 0.37f, 1f));
        }




        /// <summary>
        /// Lays waypointAmount points on a circle around the middle point. The array is reallocated
        /// only when its length differs, which also restarts progress. Without a flagship nothing
        /// changes.
        /// </summary>
        protected override void UpdateActionWaypoints( Airship airship, float checkDistance = -1 )
        {
            
            var flagship = airship.StateController.GetFlagShip();
            if ( flagship == null ) return;
            // checkDistance is the holding distance that Act passes in.
            evasionDistance = checkDistance;
            // The evasion distance need to add the distance to the middle point of the enemy ships and the farthest enemy ship 
            Vector3 middlePoint = flagship.Position();
            // Starts at 1 because the flagship is already in the sum.
            int count = 1;
            foreach (var enemyShip in airship.StateController.GetEnemyShips())
            {
                middlePoint += enemyShip.Position();
                count++;
            }

            middlePoint /= count;
            // Example: a flagship at the origin and one enemy at (200, 0, 0) give a middle point
            // of (100, 0, 0) and a spread of 100, so a holding distance of 540 becomes a radius of
            // 640.
            float maxDistance =  Vector3.Distance(middlePoint,flagship.Position());

            foreach (var enemyShip  in airship.StateController.GetEnemyShips())
            {
                var newDis = Vector3.Distance(middlePoint,enemyShip.Position());
                if (newDis > maxDistance)
                {
                    maxDistance = newDis;
                }
            }
            //Additional distance to cover middlePoint deviated by the farthest enemy;
            evasionDistance +=maxDistance;


            // Direction from the flagship to the middle point; its heading sets where the fan
            // starts.
            Vector3 targetPos = middlePoint - flagship.Position();
            
            
            if ( airship.StateController.ActionWaypoints == null || airship.StateController.ActionWaypoints.Length != waypointAmount )
            {
                airship.StateController.ActionWaypoints = new CustomTransform[waypointAmount];
                airship.StateController.WaypointProgress = 0;
            }

            // Point at the radius on the flagship's side of the middle point, used only for the
            // winding test below.
            Vector3 newWaypointPos = middlePoint - ((targetPos).normalized)*evasionDistance;
            
            var position = airship.Position();
            Vector2 positionRelative = new Vector2(newWaypointPos.x - middlePoint.x, newWaypointPos.z - middlePoint.z);
            // The sign of the cross product between that offset and the ship's own world x-z
            // position picks the direction in which the fan is laid out.
            int signClockWiseDirection = positionRelative.x * position.z - positionRelative.y* position.x > 0f ? 1 : -1;

            

            // Evenly-spaced waypoints on a half circle around the middle point
            float radiansPosition = Mathf.Atan2(targetPos.normalized.x , targetPos.normalized.z);
            
            // The heading is measured from +z towards +x, matching the Sin/Cos placement below,
            // and is wrapped into 0 to 2π.
            if (radiansPosition< 0)
            {
                radiansPosition +=2*Mathf.PI;
            }
            // A spacing of π over the count puts the points on a half circle.
            float radiansBetweenEachWaypoint =  Mathf.PI/ (waypointAmount);
            // This is the full circumference over the count, twice the arc between neighbouring
            // points; FindCurrentDestinationPoint scales its thresholds from it.
            airship.StateController.NodeDistance = (2*Mathf.PI*evasionDistance)/ waypointAmount;
            float radians;
            for ( int i = 0; i < waypointAmount; i++ )
            {
                // Both directions start at the heading. With 4 points, one sweeps heading + 0, 45,
                // 90 and 135 degrees. The other, after the extra π, sweeps heading + 360, 315, 270
                // and 225 degrees, the mirrored fan.
                radians =  (signClockWiseDirection == 1) ?  radiansBetweenEachWaypoint*i+radiansPosition : radiansBetweenEachWaypoint*(waypointAmount-i)+radiansPosition ;
                //gen the fan back
                if (signClockWiseDirection !=1)
                {
                    radians += Mathf.PI;
                }
                var pos = middlePoint + evasionDistance * new Vector3 (((float)Mathf.Sin( radians )), 0, ((float)Mathf.Cos( radians )));
              
                // Existing waypoint objects are moved in place rather than replaced.
                if (airship.StateController.ActionWaypoints[i] != null)
                {
                    airship.StateController.ActionWaypoints[i].position = (pos);
                }
                else
                {
                    airship.StateController.ActionWaypoints[i] = new CustomTransform{ position = ( pos ) };
                }
            }

            // Debug Drawn Action Waypoints 
            for ( int i = 1; i < waypointAmount; i++ )
            {
                // Editor lines between consecutive waypoints, shaded from red to green.
                Debug.DrawLine( 
                    airship.StateController.ActionWaypoints[i - 1].position,
                    airship.StateController.ActionWaypoints[i].position,
                    Color.Lerp( Color.red, Color.green, (float)i / waypointAmount ) );
            }
        }

        /// <summary>
        /// Switches the engaged target to the nearest live enemy by GetTargetDistance, skipping
        /// null and downed ships. With one enemy or none the target is left unchanged, and if every
        /// enemy is skipped the current target is set again.
        /// </summary>
        private void FindClosestTarget( Airship airship )
        {
            Airship newTarget = airship.StateController.GetEngagedTarget();
            var stateCtrl = airship.StateController;
            var enemyAmount = stateCtrl.GetEnemyShips().Count;
            if (enemyAmount <= 1) return;
            
            float minDis = float.MaxValue;
            foreach (var enemyShip in stateCtrl.GetEnemyShips())
            {
                if (enemyShip == null || enemyShip.IsShipDown()) continue; 
                var dis = stateCtrl.GetTargetDistance(enemyShip);
                if (dis < minDis)
                {
                    minDis = dis;
                    newTarget = enemyShip;
                }
            }
            
            if(newTarget!=null)
                airship.StateController.SetEngagedTarget(newTarget);
        }

        // Simplified Furthest WP checking for optimization 
        protected override void FindCurrentDestinationPoint( Airship airship, bool checkLeaveBattle = false ) 
        {
            // Picks the waypoint index to head for and stores its position as the destination;
            // ActionWaypoints must already be filled by UpdateActionWaypoints.
            Vector3 pos = airship.Position();                       
            CustomTransform[] waypoints = airship.StateController.ActionWaypoints;
            int waypointFarthest = -1;                                     
            
            int length = waypoints.Length;
            Vector3 airshipForwardDir =  airship.CacheTransform.forward;
            if ( length > 0 )
            {
                int currentProgress = airship.StateController.WaypointProgress;
                // Progress above the array length is reset to the first waypoint.
                if (currentProgress > waypoints.Length)
                {
                    currentProgress = 0;
                    airship.StateController.WaypointProgress = 0;
                }

                // The current waypoint's distance is the bar to beat, so another index is chosen
                // only when strictly nearer; index 0 is left out of the scan.
                float minDistance = float.MaxValue;
                if(waypoints[currentProgress]!=null)                    
                    minDistance = Vector3.Distance( pos, waypoints[currentProgress].position );

                for ( int i = 1; i < length; i++ )
                {
                    if (waypoints[i] == null)
                    {
                        continue;
                    }
                    else
                    {
                        Vector3 destination = waypoints[i].position;

                        // Do not cache waypoints that cross the BracketOfSeaBorder
                        if ( checkLeaveBattle )
                        {
                            var dis = Vector3.Distance(destination,
                                PlayerManager.Inst.Airship.GetPlayerShip().Position());
                            // When leaving battle is checked, waypoints more than 900 units from
                            // the player ship are ignored.
                            if (dis > 900) continue;
                        }

                        var dir = destination - pos;
                        // minDistance holds a plain distance, so it is squared here to compare
                        // it with sqrMagnitude. This picks the nearest waypoint.
                        if ( dir.sqrMagnitude < minDistance * minDistance )
                        {
                            waypointFarthest = i;
                            minDistance = dir.magnitude;
                        }
                    }
                }
        
                // All behind, WP wise
                if ( waypointFarthest == -1)
                {
                    // No nearer waypoint was found, so the current progress stays.
                    waypointFarthest = airship.StateController.WaypointProgress;
                }

                // Compute the next routine Waypoint to go
                if ( airship.StateController.WaypointProgress <= waypointFarthest )
                {
                    // Moving forward: once the destination is within three quarters of
                    // NodeDistance, the choice moves to the next index, wrapping to 0 after the
                    // last. Example: with NodeDistance 200 it advances within 150 units.
                    if (airship.StateController.GetDestinationPos().HasValue)
                    {
                        var vec3Pos =  WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().Value);
                        var dir = vec3Pos - pos;
                        var threshold = airship.StateController.NodeDistance*3.0f/4.0f;
                    
                        if (dir.sqrMagnitude < threshold * threshold  )
                        {
                            waypointFarthest = (waypointFarthest + 1) % (length);
                        }
                    
                        // Chance to use target waypoint
                        if (waypointFarthest != airship.StateController.WaypointProgress)
                        {
                            airship.StateController.WaypointProgress = waypointFarthest;            
                        }
                    }
                
                }
                else
                {
                    // The nearer waypoint lies behind the progress. It is taken only when the
                    // current destination is more than five NodeDistance away and the waypoint is
                    // within 90 degrees of the ship's forward direction, e.g. beyond 1000 units
                    // for NodeDistance 200.
                    if (waypointFarthest != airship.StateController.WaypointProgress)
                    {
                        if (airship.StateController.GetDestinationPos().HasValue)
                        {
                            var destination =
                                WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos()
                                    .Value);
                        
                        
                        
                            var waypointPos = waypoints[waypointFarthest].position;
                            var dir = destination - pos;
                        
                            var threshold = airship.StateController.NodeDistance*5.0f;
                        
                            if (dir.sqrMagnitude > threshold * threshold  )
                            {
                                var target = ( waypointPos - pos ).normalized;
                                if(Vector3.Angle(target, airshipForwardDir)<90)
                                {
                                    airship.StateController.WaypointProgress = waypointFarthest; 
                                }
                            }
                        }
                    }
                }

                // Falls back to waypoint 0 and then to the ship's own position, which holds it in
                // place.
                if (waypoints[airship.StateController.WaypointProgress] == null)
                {
                    if (waypoints[0] == null)
                    {
                        airship.StateController.SetDestinationPos(pos);
                    }
                    else
                    {
                        airship.StateController.SetDestinationPos(waypoints[0].position);
                    }
                }
                else
                {
                    airship.StateController.SetDestinationPos( waypoints[airship.StateController.WaypointProgress].position );
                }
                

            }
        }
        
    }
    
}
