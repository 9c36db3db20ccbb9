/*
 * Steers a parasite fighter around its engaged enemy ship. Each Act rebuilds a ring of waypoints
 * around the target at weapon range and picks which ring node to head for. It also fixes an engage
 * side when none is set yet. Each ActFixedUpdate then turns the chosen destination into throttle,
 * strafe and turning inputs. These steps share state through the fighter's StateController:
 * ActionWaypoints, WaypointProgress, NodeDistance, the destination position and FixedEngageSide.
 * Act must run before the fixed update, because the ring and the destination it writes are what
 * the movement reads.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Unity.Mathematics;
using UnityEngine;

namespace PluggableAI
{
    /// <summary>
    /// BasicMoveToDestinationPos
    /// </summary>
    [CreateAssetMenu(menuName = "PluggableAI/ParasiteFighter/Action/BasicFighterMovementAction")]
    public class BasicFighterMovementAction : ParasiteAction
    {
        /// <summary>
        /// When true, ring nodes that lie near the target's bow, stern or beam axes are skipped, so
        /// the fighter does not aim for points in those arcs.
        /// </summary>
        public bool isAvoidFireArcNode = true;
        /// <summary>
        /// Full width of the cone ahead of the fighter in which a node counts as a front node; only
        /// half of it, 10 degrees, is used on each side.
        /// </summary>
        protected float frontNodeAngle = 20f;
        /// <summary>
        /// Number of nodes on the ring; changing it makes the next UpdateActionWaypoints reallocate
        /// the array and reset progress.
        /// </summary>
        public int waypointAmount = 1;

        protected BattleAiNavigator nav;
        public ObstacleFlags flags;

        public override void OnActivate(ParasiteFighter fighter)
        {
            base.OnActivate(fighter);

        }

        public override void Act(ParasiteFighter fighter)
        {
            Airship target = fighter.StateController.GetEngagedTarget();
            if (target == null)
            {
                return;
            }
            // Ring radius beyond the hull: for example, weapon range 300 and deck width 40 give
            // 260.
            int checkDistance = fighter.WeaponRange - target.GetShipDeckWidth();

            // Order matters: the ring is rebuilt first, then a destination is chosen from it, and
            // the engage side is fixed last.
            UpdateActionWaypoints(fighter, checkDistance);
            FindCurrentDestinationPoint(fighter);
            MaintainHighFirePowerEngageSide(fighter);
        }

        public override void ActFixedUpdate(ParasiteFighter fighter)
        {

            MoveAndTurn(fighter);
        }

        protected virtual void MoveAndTurn(ParasiteFighter fighter)
        {
            Airship target = fighter.StateController.GetEngagedTarget();
            if (target == null)
            {
                return;
            }

            // Centre-to-centre distance, which ControlTurning compares against the ring radius
            // plus turning buffers.
            float distance = Vector3.Distance(target.transform.position, fighter.transform.position);

            int checkDistance = fighter.WeaponRange - target.GetShipDeckWidth();


            MoveToDestinationPos(fighter, checkDistance);
            ControlTurning(fighter, distance, checkDistance);
        }

        protected virtual void MoveToDestinationPos(ParasiteFighter fighter, float checkDistance = float.MaxValue)
        {
            Airship target = fighter.StateController.GetEngagedTarget();

            //2023_10_11 - Changed to also get the Y value. Set to the fighter's Y value for now to preserve former behavior.
            Vector3 pos = WorldOriginManager.GetScenePosFromWorldCoords(fighter.StateController.GetDestinationPos().GetValueOrDefault());
            // Height is flattened to the fighter's own, so only horizontal offset drives the
            // inputs.
            pos.y = fighter.CacheTransform.position.y;

            Vector3 direction = pos - fighter.CacheTransform.position;
            // Rotates the world direction into the fighter's frame, so z is forward or back and x
            // is sideways, and normalizes it.
            Vector3 vectorInput = (Quaternion.Euler(-fighter.CacheTransform.eulerAngles) * direction).normalized;

            if (vectorInput.z != 0)
            {
                // With a Bow engage side, forward throttle stays proportional; otherwise it is
                // snapped to full forward or full reverse.
                if (fighter.StateController.FixedEngageSide != OrientationTypes.Bow)
                {
                    vectorInput.z = Mathf.Sign(vectorInput.z);
                }
            }
            if (vectorInput.x != 0)
            {
                // Sideways input is always snapped to full left or full right.
                vectorInput.x = Mathf.Sign(vectorInput.x);
            }

            float radY = target.transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
            // Tests whether the fighter is inside the ellipse around the target whose half-axes
            // are the deck size plus checkDistance, rotated by the target's heading.
            if (IsPointInsideDistance(fighter.transform.position, target.transform.position, target.GetShipDeckWidth() + checkDistance, target.GetShipDeckLength() + checkDistance, radY))
            {
                // Local vector pointing from the target toward the fighter, used to push the
                // fighter outward.
                Vector3 res = -fighter.CacheTransform.InverseTransformDirection(fighter.StateController.GetEngagedTarget().Position() - fighter.CacheTransform.position);
                // The x axis reaches this branch only when it was exactly 0, because any other
                // value was already snapped to plus or minus 1. The z axis reaches the branch when
                // it was 0 or kept proportional under Bow. In those cases the axis is driven away
                // from the target.
                if (vectorInput.x > -1 && vectorInput.x < 1)
                {
                    vectorInput.x = Mathf.Sign(res.x);
                }
                if (vectorInput.z > -1 && vectorInput.z < 1)
                {
                    vectorInput.z = Mathf.Sign(res.z);
                }
            }

            fighter.ControlAcceleration(vectorInput.z);
            fighter.ControlPortStarboard(vectorInput.x);
            Debug.DrawLine(fighter.transform.position, WorldOriginManager.GetScenePosFromWorldCoords(fighter.StateController.GetDestinationPos().GetValueOrDefault()), new Color(250f / 255f, 94f / 255f, 1f));
        }

        protected virtual void MoveByStateController(ParasiteFighter fighter)
        {
            fighter.ControlAcceleration(fighter.StateController.GetCurrentForwardAcceleration());
            fighter.ControlPortStarboard(fighter.StateController.GetCurrentPortStarboardAcceleration());
        }

        /// <summary>
        /// With a fixed engage side, it either turns freely toward the destination while still far
        /// out, or swings that side of the fighter onto the target. Without one, it uses the
        /// controller's current turning value.
        /// </summary>
        protected virtual void ControlTurning(ParasiteFighter fighter, float distance, float checkDistance = float.MaxValue)
        {
            //the fixed engageSide is also the turningSide
            if (fighter.StateController.FixedEngageSide != null)
            {
                Airship target = fighter.StateController.GetEngagedTarget();
                if (target == null)
                {
                    return;
                }
                else
                {
                    Vector3 dir = WorldOriginManager.GetScenePosFromWorldCoords(fighter.StateController.GetDestinationPos().GetValueOrDefault()) - fighter.transform.position;
                    // A destination keeps no height; it lies level with the fighter, as in MoveToDestinationPos.
                    dir.y = 0;
                    // Closing speed of the fighter relative to the target along the horizontal
                    // direction to the destination.
                    float flightOffsetCircle = Vector3.Dot(fighter.Rigid.velocity - target.ShipRigidbody.velocity, dir.normalized);

                    Vector3 forward = new Vector3();
                    switch (fighter.StateController.FixedEngageSide)
                    {
                        case OrientationTypes.Starboard:
                            // Maps the engage side to the fighter axis that should face the
                            // target; Starboard uses the negative right axis and Port the positive
                            // one.
                            forward = -fighter.transform.right;
                            break;
                        case OrientationTypes.Port:
                            forward = fighter.transform.right;
                            break;
                        case OrientationTypes.Bow:
                            forward = fighter.transform.forward;
                            break;
                        case OrientationTypes.Stern:
                            forward = -fighter.transform.forward;
                            break;
                        default:
                            break;
                    }
                    float angle = Vector3.Angle(target.transform.position - fighter.transform.position, forward);

                    // Turn radius from speed over turn rate in radians. For example, a closing
                    // speed of 20 with Torque 40 gives 40 × 0.01745 ≈ 0.698, so the radius is
                    // about 28.6.
                    float turnCircle = flightOffsetCircle / (fighter.Torque * Mathf.Deg2Rad);
                    // The buffer grows as the facing axis points closer to the target: an angle of
                    // 60 degrees gives 28.6 × 1.5 ≈ 42.9, and 90 degrees leaves it unchanged.
                    float offsetBufferCircle = turnCircle * (90f / angle);

                    // Outside range plus twice the buffer, a non-Bow fighter turns freely. Inside
                    // it, or always for Bow, the fighter rotates so the engage side points at the
                    // target.
                    if (fighter.StateController.FixedEngageSide != OrientationTypes.Bow && distance > (checkDistance + offsetBufferCircle + offsetBufferCircle))
                    {
                        fighter.ControlTurning(PhysicsHelper.CalculateFighterTurning(fighter));
                    }
                    else
                    {
                        Quaternion quat = Quaternion.LookRotation(target.transform.position - fighter.transform.position);
                        // LookRotation points the nose at the target; the extra engage-side
                        // rotation turns the chosen side toward it instead.
                        quat = quat * PathfindingHelper.GetEngageSideRotation(fighter.StateController.FixedEngageSide.Value);

                        fighter.StateController.SetTargetRotation(quat);
                        fighter.ControlTurning(PhysicsHelper.CalculateFighterTurning(fighter, quat, 0f));
                    }

                    // Editor-only debug drawing of the buffer circle; it does not change
                    // behaviour.
                    if (Application.isEditor && (fighter.StateController.FixedEngageSide != OrientationTypes.Bow && distance > checkDistance))
                    {
                        float extraAngle = 0f;

                        switch (fighter.StateController.FixedEngageSide)
                        {
                            case OrientationTypes.Starboard:
                                extraAngle = 270f;
                                break;
                            case OrientationTypes.Port:
                                extraAngle = 90f;
                                break;
                            default:
                                break;
                        }

                        Vector3 dest = Quaternion.Euler(0, extraAngle, 0) * dir.normalized;

                        WorldCoords destPos = fighter.StateController.GetDestinationPos().GetValueOrDefault() - dir.normalized * turnCircle + dest * offsetBufferCircle;
                        PathfindingHelper.DrawCircle(offsetBufferCircle, WorldOriginManager.GetScenePosFromWorldCoords(destPos), Color.white);
                    }
                }
            }
            else
            {
                fighter.ControlTurning(fighter.StateController.GetCurrentTurning());
            }
        }

        /// <summary>
        /// Lays waypointAmount nodes evenly by angle on an ellipse around the target, with
        /// half-axes equal to deck width or length plus checkDistance. Each node stores a rotation
        /// along the ring tangent.
        /// </summary>
        protected virtual void UpdateActionWaypoints(ParasiteFighter fighter, float checkDistance = -1)
        {
            Airship target = fighter.StateController.GetEngagedTarget();

            if (target == null)
            {
                return;
            }
            // The array is reallocated only when missing or resized, and progress restarts at 0
            // then, since old indices would point at different nodes.
            if (fighter.StateController.ActionWaypoints == null || fighter.StateController.ActionWaypoints.Length != waypointAmount)
            {
                fighter.StateController.ActionWaypoints = new CustomTransform[waypointAmount];
                fighter.StateController.WaypointProgress = 0;
            }
            int order = 1;

            if (fighter.StateController.FixedEngageSide != null)
            {
                // Order -1 walks the ring the other way. With a fixed side, only Port reverses.
                if (fighter.StateController.FixedEngageSide == OrientationTypes.Port)
                    order = -1;
            }
            else
            {
                // Without a fixed side, the cross product sign tells which side the target is on:
                // a negative result means the target is on the fighter's left, so the ring is
                // reversed.
                if (Vector3.Dot(Vector3.Cross(fighter.transform.forward, target.transform.position - fighter.transform.position), fighter.transform.up) < 0)
                    order = -1;
            }

            // Angular step between nodes: with 4 nodes it is π/2.
            float radianStep = 360f * Mathf.Deg2Rad / waypointAmount;
            float radian;

            Vector3 waypoint;

            Vector3 scale = new Vector3(target.GetShipDeckWidth() + checkDistance, 0, target.GetShipDeckLength() + checkDistance);

            //Offset rotation
            float yRad = -target.transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
            float sinX = Mathf.Sin(yRad);
            float cosX = Mathf.Cos(yRad);
            Vector3 dirX = new Vector3(cosX, 0, sinX);
            Vector3 dirZ = new Vector3(-sinX, 0, cosX);

            // Spacing between nodes, taken from the circle of radius checkDistance: 260 with 8
            // nodes gives about 204. FindCurrentDestinationPoint uses it as an arrival radius.
            fighter.StateController.NodeDistance = 2 * Mathf.PI * checkDistance / waypointAmount; //Circumference
            for (int i = 0; i < waypointAmount; i++)
            {
                // With 4 nodes, order 1 gives angles 0, π/2, π, 3π/2, and order -1 gives 2π, 3π/2,
                // π, π/2, so both start at the same point but go opposite ways.
                if (order == 1)
                    radian = radianStep * i;
                else
                    radian = radianStep * (waypointAmount - i);

                waypoint = new Vector3(Mathf.Sin(radian + yRad) * scale.x, 0, Mathf.Cos(radian + yRad) * scale.z);
                waypoint = target.Position() + dirX * waypoint.x + dirZ * waypoint.z;

                // The radial vector is turned 90 degrees in the ring's direction, so each node
                // faces along the path.
                Quaternion quat = Quaternion.LookRotation(PathfindingHelper.RotateVector(waypoint - target.Position(), order * 90).normalized);

                if (fighter.StateController.ActionWaypoints[i] != null)
                {
                    fighter.StateController.ActionWaypoints[i] = new CustomTransform(waypoint, quat);
                }
                else
                {
                    fighter.StateController.ActionWaypoints[i] = new CustomTransform()
                    {
                        position = waypoint,
                        rotation = quat
                    };
                }
            }

            // Debug lines join consecutive nodes; the last node is not joined back to the first.
            for (int i = 1; i < waypointAmount; i++)
            {
                Debug.DrawLine(fighter.StateController.ActionWaypoints[i - 1].position, fighter.StateController.ActionWaypoints[i].position, Color.cyan);
            }
        }

        /// <summary>
        /// Picks which ring node the fighter should head for, advancing WaypointProgress, and
        /// writes that node's position as the destination. Candidates are scanned from index 1, so
        /// node 0 becomes current only through the initial progress value or by wrapping.
        /// </summary>
        protected virtual void FindCurrentDestinationPoint(ParasiteFighter fighter)
        {
            Airship target = fighter.StateController.GetEngagedTarget();

            if (target == null)
            {
                return;
            }

            Vector3 engageDirection = target.Position() - fighter.transform.position;

            CustomTransform[] nodes = fighter.StateController.ActionWaypoints;

            int backNodeIndex = -1;
            int frontNodeIndex = -1;

            int nodeLength = nodes.Length;
            Vector3 nodesToParasite;
            Vector3 parasiteForward;

            nodesToParasite = default;

            if (nodes != null && nodeLength > 0)
            {
                // A candidate back node must be closer than the current progress node, so this
                // distance starts as the baseline.
                float shortestDistanceFromBackNode = Vector3.Distance(fighter.transform.position, nodes[fighter.StateController.WaypointProgress].position);
                float shortestDistanceFromFrontNode = float.MaxValue;

                for (int i = 1; i < nodeLength; i++)
                {
                    nodesToParasite = nodes[i].position;

                    if (isAvoidFireArcNode)
                    {
                        float diff = Vector3.Angle(nodesToParasite - target.transform.position, target.transform.forward);
                        // Nodes whose bearing from the target's forward axis is within 22.5
                        // degrees of 0, 90 or 180 degrees are skipped. Only the 22.5 to 67.5 and
                        // 112.5 to 157.5 bands remain usable.
                        if (diff <= 22.5f || diff >= 67.5f && diff <= 112.5f || diff >= 157.5f)
                        {
                            // If the skipped node is the current one, progress moves to the next
                            // index, wrapping at the end, and the baseline distance is taken from
                            // that node.
                            if (fighter.StateController.WaypointProgress == i)
                            {
                                fighter.StateController.WaypointProgress = (fighter.StateController.WaypointProgress + 1) % nodeLength;
                                shortestDistanceFromBackNode = Vector3.Distance(fighter.transform.position, nodes[fighter.StateController.WaypointProgress].position);
                            }
                            continue;
                        }
                    }

                    Vector3 parasiteToNodes = nodesToParasite - fighter.transform.position;

                    float sqrMag = parasiteToNodes.sqrMagnitude;
                    // Which fighter axis counts as ahead: forward normally, the negative right
                    // axis for a Bow side, and the right axis for a Stern side.
                    parasiteForward = fighter.transform.forward;
                    if (fighter.StateController.FixedEngageSide != null)
                    {
                        if (fighter.StateController.FixedEngageSide == OrientationTypes.Bow)
                            parasiteForward = -fighter.transform.right;
                        else if (fighter.StateController.FixedEngageSide == OrientationTypes.Stern)
                            parasiteForward = fighter.transform.right;
                    }
                    float anglesDiff = Vector3.Angle(parasiteToNodes, parasiteForward);

                    // A front node lies within 10 degrees of that axis. It only counts if it is
                    // not within 45 degrees of the direction to the target, and the nearest such
                    // node wins.
                    if (anglesDiff <= (frontNodeAngle * 0.5f))
                    {
                        float nodeToEnemyAngle = Vector3.Angle(parasiteToNodes, engageDirection);
                        bool isRightWay = false;
                        if (nodeToEnemyAngle <= 45.0f)
                        {
                            isRightWay = true;
                        }

                        if (!isRightWay && sqrMag < shortestDistanceFromFrontNode * shortestDistanceFromFrontNode)
                        {
                            frontNodeIndex = i;
                            shortestDistanceFromFrontNode = parasiteToNodes.magnitude;
                        }
                    }

                    // A back node is any node within 90 degrees of that axis that is nearer than
                    // the best found so far.
                    if (anglesDiff < 90f && sqrMag < shortestDistanceFromBackNode * shortestDistanceFromBackNode)
                    {

                        backNodeIndex = i;
                        shortestDistanceFromBackNode = parasiteToNodes.magnitude;
                    }
                }

                if (frontNodeIndex != -1)
                {
                    // A front node ahead of current progress is taken at once and ends the method;
                    // otherwise it stands in for the back node.
                    if (fighter.StateController.WaypointProgress < frontNodeIndex)
                    {
                        fighter.StateController.WaypointProgress = frontNodeIndex;
                        fighter.StateController.SetDestinationPos(nodes[fighter.StateController.WaypointProgress].position);
                        return;
                    }
                    else
                    {
                        backNodeIndex = frontNodeIndex;
                    }
                }

                if (backNodeIndex == -1)
                {
                    backNodeIndex = fighter.StateController.WaypointProgress;
                }

                // Progress moves forward only when the new index is not behind it, or when it
                // wraps from the last node to node 0.
                if (fighter.StateController.WaypointProgress <= backNodeIndex ||
                    (fighter.StateController.WaypointProgress == nodeLength - 1 && backNodeIndex == 0))
                {

                    Vector3 posDif = WorldOriginManager.GetScenePosFromWorldCoords(fighter.StateController.GetDestinationPos().GetValueOrDefault()) - fighter.transform.position;
                    posDif.y = 0;
                    float radSize = fighter.StateController.NodeDistance * 0.75f;

                    // Once the current destination is within 0.75 of the node spacing
                    // horizontally, the index steps one further, wrapping modulo the node count.
                    if (posDif.sqrMagnitude < radSize * radSize)
                    {
                        backNodeIndex = (backNodeIndex + 1) % nodeLength;
                    }
                    if (backNodeIndex != fighter.StateController.WaypointProgress)
                    {
                        fighter.StateController.WaypointProgress = backNodeIndex;
                    }
                }
                else if (backNodeIndex != fighter.StateController.WaypointProgress)
                {
                    //Checks if the destination is actually in the target node frontcone
                    Vector3 destDiff = WorldOriginManager.GetScenePosFromWorldCoords(fighter.StateController.GetDestinationPos().GetValueOrDefault());
                    destDiff.y = fighter.transform.position.y;
                    Vector3 backNodeDiff = nodes[backNodeIndex].position;

                    float angleDest = Vector3.Angle(destDiff - fighter.transform.position, fighter.transform.forward);
                    float angleNode = Vector3.Angle(backNodeDiff - fighter.transform.position, fighter.transform.forward);

                    if (angleDest > angleNode)
                    {
                        fighter.StateController.WaypointProgress = backNodeIndex;
                    }
                }

                fighter.StateController.SetDestinationPos(nodes[fighter.StateController.WaypointProgress].position);
            }
        }

        //For fast turning engage targets (Highly in favor of turning to engage spare side always)
        protected void MaintainHighFirePowerEngageSide(ParasiteFighter fighter)
        {
            if (fighter.StateController.FixedEngageSide == null)
            {
                Airship target = fighter.StateController.GetEngagedTarget();

                if (target == null)
                {
                    return;
                }

                OrientationTypes engageSide = OrientationTypes.Bow;

                Vector3 direction = target.transform.position - fighter.transform.position;
                float angle = Vector3.Angle(fighter.transform.forward, direction);
                // Vector3.Angle only gives 0 to 180 degrees, so a target on the left is mirrored
                // to 360 minus the angle, giving a clockwise bearing. For example, 100 degrees on
                // the left becomes 260, which is Port.
                angle = Vector3.Angle(fighter.transform.right, direction) > 90 ? 360f - angle : angle;

                // The bands share their edges, and later checks override earlier ones: 45 gives
                // Starboard, 135 gives Stern, and 225 and 315 give Port.
                if (angle >= 315f && angle <= 360f ||
                    angle >= 0 && angle <= 45f)
                {
                    engageSide = OrientationTypes.Bow;
                }

                if (angle >= 45 && angle <= 135f)
                {
                    engageSide = OrientationTypes.Starboard;
                }

                if (angle >= 135f && angle <= 225f)
                {
                    engageSide = OrientationTypes.Stern;
                }

                if (angle >= 225f && angle <= 315f)
                {
                    engageSide = OrientationTypes.Port;
                }
                fighter.StateController.FixedEngageSide = engageSide;
            }
        }


        /// <summary>
        /// Tests, on the XZ plane, whether pos lies within an ellipse centred on enemy with
        /// half-axes width along x and length along z, turned by rotationRad. Points exactly on the
        /// edge count as inside. For example, width 300, length 400 and an unrotated offset of
        /// (150, 0) give 0.25, which is inside.
        /// </summary>
        private bool IsPointInsideDistance(Vector3 pos, Vector3 enemy, float width, float length, float rotationRad)
        {
            float cosRot = Mathf.Cos(rotationRad);
            float sinRot = Mathf.Sin(rotationRad);

            // Translate the point to the center of the ellipse
            float translatedX = pos.x - enemy.x;
            float translatedY = pos.z - enemy.z;

            // Calculate the transformed coordinates
            float transformedX = enemy.x + (translatedX * cosRot - translatedY * sinRot);
            float transformedY = enemy.z + (translatedX * sinRot + translatedY * cosRot);

            // Check if the transformed point is inside the ellipse
            float result = ((transformedX - enemy.x) * (transformedX - enemy.x)) / (width * width) +
                           ((transformedY - enemy.z) * (transformedY - enemy.z)) / (length * length);

            return result <= 1;
        }
    }
}
