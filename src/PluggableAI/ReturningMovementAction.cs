/*
 * Flies a parasite fighter back to its carrier and retires it there. Each Act moves a single
 * waypoint to the carrier's current position and makes it the destination. The fighter is then
 * deactivated once it is inside an oval around the carrier's hull, or at once if it has no
 * carrier. ActFixedUpdate converts the destination into full-strength throttle, strafe and turning
 * inputs.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenuAttribute(menuName = "PluggableAI/ParasiteFighter/Action/ReturningMovementAction")]
    public class ReturningMovementAction : ParasiteAction
    {
        private const int DESPAWN_OFFSET = 10;
        protected BattleAiNavigator nav;

        public override void OnActivate(ParasiteFighter fighter)
        {
            base.OnActivate(fighter);

        }

        public override void Act(ParasiteFighter fighter)
        {
            // This must run before FindCurrentDestinationPoint, which reads waypoint 0.
            UpdateActionWaypoints(fighter);
            FindCurrentDestinationPoint(fighter);


            if (fighter.CurrentAirship != null)
            {
                Vector3 thisPos = fighter.transform.position;
                Vector3 airshipPos = fighter.CurrentAirship.transform.position;

                CapsuleCollider collider = (CapsuleCollider)fighter.CurrentAirship.BodyCollider;

                // Full width is twice the capsule radius plus the margin, and full length is the
                // capsule height plus the margin; both are halved below. For example, radius 5 and
                // height 40 give half-axes of 10 and 25.
                float semiWidth = collider.radius * 2 + DESPAWN_OFFSET;
                float semiLength = collider.height + DESPAWN_OFFSET;
                Vector3 dimensions = new Vector3(semiWidth, 0, semiLength);


                // The carrier's heading is passed in degrees; the fighter's x and z are tested
                // against the carrier's x and z.
                if (!IsParasiteInsideShipOval(thisPos.x, thisPos.z,
                    airshipPos.x, airshipPos.z,
                    dimensions.x * 0.5f, dimensions.z * 0.5f, fighter.CurrentAirship.CacheTransform.rotation.eulerAngles.y)) {
                    return;
                }

                if (fighter.CurrentAmmo > 0)
                {
                    // Any leftover ammo goes back into the carrier's stock before the fighter is
                    // retired.
                    fighter.CurrentAirship.ResourceSystem.RefillAmmo(fighter.CurrentAmmo);
                }
            }

            // The fighter is marked returned, its volley cooldown is reset to the full value, and
            // its GameObject is disabled.
            fighter.IsReturned = true;
            fighter.CurrentCooldownVolley = fighter.CooldownBetweenVolley;
            fighter.gameObject.SetActive(false);
        }

        public override void ActFixedUpdate(ParasiteFighter fighter)
        {
            MoveAndTurn(fighter);
        }

        protected virtual void MoveAndTurn(ParasiteFighter fighter)
        {
            if (fighter.CurrentAirship == null)
            {
                return;
            }

            MoveToDestinationPos(fighter, 1f);
            ControlTurning(fighter);
        }

        protected virtual void MoveToDestinationPos(ParasiteFighter fighter, float ratio)
        {
            //2023_10_11 - Changed to also get the Y value. Set to the fighter's Y value for now to preserve former behavior.
            Vector3 pos = WorldOriginManager.GetScenePosFromWorldCoords(fighter.StateController.GetDestinationPos().GetValueOrDefault());
            pos.y = fighter.CacheTransform.position.y;

            Vector3 direction = pos - fighter.transform.position;
            Vector3 vectorInput = (Quaternion.Euler(-fighter.transform.eulerAngles) * direction).normalized;

            if (vectorInput.z != 0)
            {
                if (fighter.StateController.FixedEngageSide != null
                    && fighter.StateController.FixedEngageSide == OrientationTypes.Bow)
                {
                    // With a Bow side, throttle stays proportional to the forward part of the
                    // direction; otherwise it is a fixed plus or minus ratio.
                    fighter.ControlAcceleration(vectorInput.z);
                }
                else
                {
                    float result = vectorInput.z > 0 ? ratio : -ratio;
                    fighter.ControlAcceleration(result);
                }
            }
            if (vectorInput.x != 0)
            {
                // Sideways input is always a fixed plus or minus ratio, with no proportional part.
                float result = vectorInput.x > 0 ? ratio : -ratio;
                fighter.ControlPortStarboard(result);
            }
            Debug.DrawLine(fighter.transform.position, pos, new Color(250f / 255f, 94f / 255f, 1f));
        }

        protected virtual void MoveByStateController(ParasiteFighter fighter)
        {
            fighter.ControlAcceleration(fighter.StateController.GetCurrentForwardAcceleration());
            fighter.ControlPortStarboard(fighter.StateController.GetCurrentPortStarboardAcceleration());
        }

        protected virtual void ControlTurning(ParasiteFighter fighter)
        {
            fighter.ControlTurning(PhysicsHelper.CalculateFighterTurning(fighter));
        }

        protected virtual void UpdateActionWaypoints(ParasiteFighter fighter)
        {
            if (fighter.CurrentAirship == null)
            {
                return;
            }
            // Keeps exactly one waypoint; the array is only reallocated, and progress reset, when
            // it has a different size.
            if (fighter.StateController.ActionWaypoints == null || fighter.StateController.ActionWaypoints.Length != 1)
            {
                fighter.StateController.ActionWaypoints = new CustomTransform[1];
                fighter.StateController.WaypointProgress = 0;
            }

            fighter.StateController.ActionWaypoints[0] = new CustomTransform(fighter.CurrentAirship.transform.position, Quaternion.identity);
        }

        protected virtual void FindCurrentDestinationPoint(ParasiteFighter fighter)
        {
            // This assumes waypoint 0 was filled by UpdateActionWaypoints in the same Act.
            fighter.StateController.SetDestinationPos(fighter.StateController.ActionWaypoints[0].position);
        }

        /// <summary>
        /// Here y is the world z coordinate. The point is moved to the oval's centre and rotated by
        /// the given angle in degrees. It is then checked against an ellipse with semiMajorAxis
        /// along x and semiMinorAxis along z, and points on the edge count as inside.
        /// </summary>
        public bool IsParasiteInsideShipOval(float x, float y, float centerX, float centerY, float semiMajorAxis, float semiMinorAxis, float rotationAngleDegrees)
        {
            float rotationAngleRadians = rotationAngleDegrees * Mathf.Deg2Rad;

            float cosRot = Mathf.Cos(rotationAngleRadians);
            float sinRot = Mathf.Sin(rotationAngleRadians);

            // Translate the point to the center of the ellipse
            float translatedX = x - centerX;
            float translatedY = y - centerY;

            // Calculate the transformed coordinates
            float transformedX = centerX + (translatedX * cosRot - translatedY * sinRot);
            float transformedY = centerY + (translatedX * sinRot + translatedY * cosRot);

            // Check if the transformed point is inside the ellipse
            float result = ((transformedX - centerX) * (transformedX - centerX)) / (semiMajorAxis * semiMajorAxis) +
                           ((transformedY - centerY) * (transformedY - centerY)) / (semiMinorAxis * semiMinorAxis);

            if (result <= 1)
            {
                return true;
            }

            return false;
        }

    }
}
