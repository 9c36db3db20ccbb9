using UnityEngine;

namespace PluggableAI
{
    /// <summary>
    /// Navigator that circles the engaged target at the ship's minimum distance, keeping the fixed
    /// engage side pointed at it.
    /// </summary>
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Default/DefaultNoNavigationThreeAction")]
    public class DefaultNoNavigatorThreeAction : BaseTalentAction
    {
        // Runtime Value
        private Airship engagedTarget;
        /// <summary>
        /// Retains its last value when FixedEngageSide is null; before it is first set it holds the
        /// enum default.
        /// </summary>
        private OrientationTypes section;
        private float minimumDistance;
        private float distanceFromTarget;
        private Vector3 directionToTarget;
        private float errorDistance;
        private float errorAngle;

        private float currentAcceleration;
        private float currentPortStarboard;
        private float currentTurning;

        // Default method for Navigation actions
        public override void ActFixedUpdate(Airship airship)
        {
            MoveAndRotate(airship);

            // Draw a conceptual circle
            PathfindingHelper.DrawCircle(airship.PerformanceSystem.MinimumDistance, airship);
        }

        // Control moving and rotation
        private void MoveAndRotate(Airship airship)
        {
            #region Initialize Variable

            // Get variable
            engagedTarget = airship.StateController.GetEngagedTarget();

            // Only a non-null fixed side updates the section. Otherwise the value from an earlier
            // call, or the enum default, is used.
            if (airship.StateController.FixedEngageSide != null)
            {
                section = (OrientationTypes)airship.StateController.FixedEngageSide;
            }

            minimumDistance = airship.PerformanceSystem.MinimumDistance;
            // errorDistance and errorAngle are the tolerances used below to count as on the circle
            // and facing the target.
            errorDistance = ErrorCheckHelper.GetErrorDistance();
            errorAngle = ErrorCheckHelper.GetErrorAngle();

            // Calculate distance between airship and target
            distanceFromTarget = Vector3.Distance(airship.transform.position, engagedTarget.transform.position);

            // Calculate the direction to the target
            directionToTarget = engagedTarget.transform.position - airship.transform.position;
            #endregion

            #region Initialize Variable
            // Calculate turning radius
            float turningRadius = airship.PerformanceSystem.GetMaxForwardSpeed() / (airship.PerformanceSystem.GetMaxTurn() * Mathf.Deg2Rad);

            // Calculate distance to the circle's circumference. 
            // If the engineered airship is within this range, it is considered to be close to the circle's circumference.
            // Using the tangent formula to calculate the distance from a point to a circle
            float distanceFromCircle = airship.StateController.CalculateDistanceFromCircleWhileTurning(minimumDistance, turningRadius);
            
            // Adjust calculate predictDistance based on target's velocity
            if (airship.StateController.GetIsApproachingCircle())
            {
                var targetVelocity = engagedTarget.MovementSystem.GetVelocity();
                var airshipVelocity = airship.MovementSystem.GetVelocity();

                // Calculate distance based on velocity; if the target and airship are heading in the same direction, increase the distance; otherwise, decrease it
                float distFromVelocity = (targetVelocity.magnitude == 0) ? 0 : (targetVelocity.magnitude * Vector3.Dot(targetVelocity, directionToTarget) / (targetVelocity.magnitude * directionToTarget.magnitude)) / airshipVelocity.magnitude * Mathf.PI * turningRadius / 2;
                // The correction is flipped when the two ships move in opposite directions, so it
                // adds when they head the same way and subtracts otherwise.
                distFromVelocity *= Mathf.Sign(Vector3.Dot(targetVelocity, airshipVelocity));
                distanceFromCircle += distFromVelocity;
            }


            // The sign makes the band valid for negative distances too: min is always at most
            // minimumDistance and max at least it. For example, minimum 100 with distance from
            // circle -15 gives a band of 85 to 115.
            float signPositive = Mathf.Sign(distanceFromCircle);
            float minPredDistanceFromCircle = minimumDistance - signPositive * distanceFromCircle;
            float maxPredDistanceFromCircle = minimumDistance + signPositive * distanceFromCircle;

            // Calculate the desired orientation
            Vector3 desiredDirection;

            // Picks the ship axis that should point at the target. An unrecognised section falls
            // back to port.
            switch (section)
            {
                case OrientationTypes.Port:
                    desiredDirection = -airship.transform.right;
                    break;
                case OrientationTypes.Starboard:
                    desiredDirection = airship.transform.right;
                    break;
                case OrientationTypes.Bow:
                    desiredDirection = airship.transform.forward;
                    break;
                case OrientationTypes.Stern:
                    desiredDirection = -airship.transform.forward;
                    break;
                default:
                    desiredDirection = -airship.transform.right;
                    break;
            }

            // Angle detalta between desiredDir and our airship direction
            float deltaAngle = Vector3.Angle(desiredDirection, engagedTarget.transform.position - airship.transform.position);

            // Debug Area
            Debug.DrawLine(airship.transform.position, airship.transform.position + 50f * desiredDirection);
            Debug.DrawLine(airship.transform.position, engagedTarget.transform.position);
            
            // Facing correctly and on the circle leads to circling. Facing correctly but outside
            // the band leads to approach. Anything else leads to arcing toward the circle.
            if (ErrorCheckHelper.CheckErrorDistance(deltaAngle, 0, errorAngle))
            {
                // The angle between desiredDirection and our airship's transformVector is within the algorithm error range.
                // Then
                if (ErrorCheckHelper.CheckErrorDistance(distanceFromTarget, minimumDistance, errorDistance))
                {
                    // Destroy the flag: isApproachingCircle
                    airship.StateController.SetIsApproachingCircle(false);

                    // Target's position is within the airship's minimum circle. Thus, we move the airship by a circular path.
                    ControlAirshipMovingInCircle(airship, minimumDistance);
                }
                else if (distanceFromTarget > maxPredDistanceFromCircle || distanceFromTarget < minPredDistanceFromCircle)
                {   
                    // Set the flag: isApproachingCircle
                    airship.StateController.SetIsApproachingCircle(true);
                    
                    // Airship approaches the circle's circumference
                    ControlAirshipToCirclePerimeter(airship, engagedTarget);
                }
                else
                {   
                    // Airship has been close to circle's perimeter
                    // Destroy the flag: isApproachingCircle
                    airship.StateController.SetIsApproachingCircle(false);
                    
                    // Thus, we move it along the circumference of the circle.
                    ControlAirshipMovingInArc(airship, engagedTarget, desiredDirection, Mathf.Abs(distanceFromTarget - minimumDistance), deltaAngle);
                }
            }
            else
            {
                // When the ship is not yet facing correctly, isApproachingCircle is left unchanged
                // inside the band, so the arc logic keeps the mode chosen earlier.
                if(distanceFromTarget > maxPredDistanceFromCircle || distanceFromTarget < minPredDistanceFromCircle){
                    // Airship approaches the circle's perimeter
                    airship.StateController.SetIsApproachingCircle(true);
                    
                    // Airship approaches the circle's circumference
                    ControlAirshipToCirclePerimeter(airship, engagedTarget);
                }else{
                    // Airship's orientation has been in accordance with the desired direction
                    ControlAirshipMovingInArc(airship, engagedTarget, desiredDirection, Mathf.Abs(distanceFromTarget - minimumDistance), deltaAngle);
                }
            }
            #endregion
        }

        /// <summary>
        /// Steers toward the nearest point on the circle, which lies along the line from the target
        /// through the ship, at full throttle and with no lateral thrust.
        /// </summary>
        private void ControlAirshipToCirclePerimeter(Airship airship, Airship engagedTarget)
        {
            Vector3 desiredPosition =
                (airship.transform.position - engagedTarget.transform.position).normalized * minimumDistance +
                engagedTarget.transform.position;
            Vector3 directionToTargetOnCircle = desiredPosition - airship.transform.position;
            int directionBasedOnCross =
                (int)Mathf.Sign(Vector3.Cross(airship.transform.forward, directionToTargetOnCircle).y);

            // Check if this angle is more than 0, which means the airship is not facing the target; then we turn off the port starboard
            if (Vector3.Angle(airship.transform.forward, directionToTargetOnCircle) > 0f)
            {
                currentTurning = directionBasedOnCross;
            }
            else
            {
                // The angle is less than equal with 0, which means the target on our forward, we accelerate 
                currentTurning = 0f;
            }

            currentAcceleration = 1f;
            currentPortStarboard = 0f;

            airship.MovementSystem.ControlAcceleration(currentAcceleration);
            airship.MovementSystem.ControlPortStarboard(currentPortStarboard);
            airship.MovementSystem.ControlTurning(currentTurning);


            // The same inputs are mirrored into the state controller so other systems can read the
            // current control values.
            airship.StateController.SetCurrentAcceleration(currentAcceleration);
            airship.StateController.SetCurrentPortStarboard(currentPortStarboard);
            airship.StateController.SetCurrentTurning(currentTurning);

            // Debug: Cast a ray from shape's position = airship's position to the perimeter
            Debug.DrawLine(airship.transform.position, desiredPosition, Color.red);
        }

        /// <summary>
        /// Arcs along the circle. Outside the approach mode it steers back to the circle when off
        /// by more than errorDistance, and otherwise turns the engage side onto the target.
        /// </summary>
        private void ControlAirshipMovingInArc(Airship airship, Airship engagedTarget, Vector3 desiredDirection, float deltaDistance, float deltaAngle)
        {
            float directionBasedOnCross;
            // Calculate the turning and moving
            if (!airship.StateController.GetIsApproachingCircle())
            {
                // Calculate cross product 
                if (deltaDistance > errorDistance)
                {
                    Vector3 desiredPosition = (airship.transform.position - engagedTarget.transform.position).normalized * minimumDistance + engagedTarget.transform.position;
                    Vector3 directionToTargetOnCircle = desiredPosition - airship.transform.position;
                    directionBasedOnCross = Mathf.Sign(Vector3.Cross(airship.transform.forward, directionToTargetOnCircle).y);
                }
                else
                {
                    directionBasedOnCross = Mathf.Sign(Vector3.Cross(desiredDirection, engagedTarget.transform.position - airship.transform.position).y);
                }
            }
            else
            {
                // if the dot product of the forward direction and the direction to the target is opposite sign, the target is behind the ship, chang turning direction
                float forwardAndTurning = Vector3.Dot(airship.transform.forward, engagedTarget.transform.position - airship.transform.position) >= 0f ? 1 : -1;
                // Falls back to the section used above when FixedEngageSide is null.
                switch (airship.StateController.FixedEngageSide ?? section)
                {
                    case OrientationTypes.Port:
                        directionBasedOnCross = 1f * forwardAndTurning;
                        break;
                    case OrientationTypes.Starboard:
                        directionBasedOnCross = -1f * forwardAndTurning;
                        break;
                    case OrientationTypes.Bow:
                        if (ErrorCheckHelper.CheckErrorDistance(deltaAngle, 0, errorAngle))
                        {
                            directionBasedOnCross = 0f;
                        }
                        else
                        {
                            directionBasedOnCross = 1f * forwardAndTurning;
                        }
                        break;
                    case OrientationTypes.Stern:
                        if (ErrorCheckHelper.CheckErrorDistance(deltaAngle, 0, errorAngle))
                        {
                            directionBasedOnCross = 0f;
                        }
                        else
                        {
                            directionBasedOnCross = 1f * forwardAndTurning;
                        }
                        break;
                    default:
                        directionBasedOnCross = 1f;
                        break;
                }

                // This only applies when the angle is exactly 0; it then overrides the side rule
                // to steer back onto the circle.
                if (deltaAngle == 0f && deltaDistance >= errorDistance)
                {
                    Vector3 desiredPosition = (airship.transform.position - engagedTarget.transform.position).normalized * minimumDistance + engagedTarget.transform.position;
                    Vector3 directionToTargetOnCircle = desiredPosition - airship.transform.position;
                    directionBasedOnCross = Mathf.Sign(Vector3.Cross(airship.transform.forward, directionToTargetOnCircle).y);
                }

            }
            currentAcceleration = 1f;
            currentTurning = directionBasedOnCross;
            currentPortStarboard = 0f;

            airship.MovementSystem.ControlAcceleration(currentAcceleration);
            airship.MovementSystem.ControlPortStarboard(currentPortStarboard);
            airship.MovementSystem.ControlTurning(currentTurning);

            airship.StateController.SetCurrentAcceleration(currentAcceleration);
            airship.StateController.SetCurrentPortStarboard(currentPortStarboard);
            airship.StateController.SetCurrentTurning(currentTurning);
        }

        /// <summary>
        /// Holds position on the circle. Bow and stern use a destination point on the circle, while
        /// the flanks use circular-motion thrust and turning.
        /// </summary>
        private void ControlAirshipMovingInCircle(Airship airship, float targetDistance)
        {
            // Keeps the section used above when FixedEngageSide is null.
            section = airship.StateController.FixedEngageSide ?? section;
            
            // Check if the section is not the side, then the force should be a constant parameter in order to keep the ship in the certain side
            if (section == OrientationTypes.Bow || section == OrientationTypes.Stern)
            {
                Airship target = airship.StateController.GetEngagedTarget();

                Vector3 direction = (airship.transform.position - target.transform.position).normalized * targetDistance;

                Vector3 targetPoint = target.transform.position + direction;
                // The destination is converted from scene to world coordinates so that
                // PhysicsHelper works in the same space.
                airship.StateController.SetDestinationPos(WorldOriginManager.GetWorldCoordsFromScenePos(targetPoint));

                var desiredAcceleration = PhysicsHelper.CalculateShipAcceleration(airship);

                currentAcceleration = desiredAcceleration.z;
                currentPortStarboard = desiredAcceleration.x;
                currentTurning = 0f;
            }
            else
            {
                // Index 0 of the result is acceleration and index 1 is the turn factor applied to
                // it.
                float[] shipAccelerationParameters = airship.StateController.CalculateShipParameterForCircularMotion(
                    minimumDistance,
                    false
                );

                float desiredAcceleration = shipAccelerationParameters[0];
                float desiredParameter = shipAccelerationParameters[1];

                if (section == OrientationTypes.Starboard)
                {
                    currentAcceleration = desiredAcceleration;
                    // Starboard and port turn in opposite directions so that the chosen flank
                    // stays toward the centre.
                    currentTurning = 1 * desiredParameter * desiredAcceleration;
                    currentPortStarboard = 0f;
                }
                else if (section == OrientationTypes.Port)
                {
                    currentAcceleration = desiredAcceleration;
                    currentTurning = -1 * desiredParameter * desiredAcceleration;
                    currentPortStarboard = 0f;
                }
            }

            airship.MovementSystem.ControlAcceleration(currentAcceleration);
            airship.MovementSystem.ControlPortStarboard(currentPortStarboard);
            airship.MovementSystem.ControlTurning(currentTurning);


            airship.StateController.SetCurrentAcceleration(currentAcceleration);
            airship.StateController.SetCurrentPortStarboard(currentPortStarboard);
            airship.StateController.SetCurrentTurning(currentTurning);
        }
    }
}
