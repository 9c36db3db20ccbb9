/*
 * Turns a ship each physics tick so that its highest-potency section faces the engaged target. The
 * look rotation toward the target is combined with that section's side rotation, stored as the
 * target rotation and fed into turning.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Test/RotationArcAction")]
    public class RotationArcAction : BaseTalentAction
    {
        public override void ActFixedUpdate(Airship airship)
        {
            Rotation(airship);
        }

        private void Rotation(Airship airship)
        {
            // An engaged target must exist, since its transform is read directly.
            Quaternion destinationDirection = Quaternion.LookRotation(airship.StateController.
                                                    GetEngagedTarget().transform.position - airship.transform.position);

            destinationDirection *= FindBestPotencyOfSection(airship);

            airship.StateController.SetTargetRotation(destinationDirection);
            airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, destinationDirection));
        }

        private Quaternion FindBestPotencyOfSection(Airship currentShip)
        {
            return PathfindingHelper.GetEngageSideRotation(currentShip.PerformanceSystem.FindCurrentHighestPotencySection());
        }
    }
}
