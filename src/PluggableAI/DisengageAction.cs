/*
 * Turns a VIP-flagged ship away from its enemies. Activation clears the captain, navigator and
 * gunner flags and sets IsRetreating, and deactivation clears IsRetreating again. While the VIP
 * flag is held, Act recomputes a retreat destination on the StateController and ActFixedUpdate
 * steers toward it, taking acceleration and turning values from PhysicsHelper.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/VIP/DisengageAction")]
    public class DisengageAction : BaseTalentAction
    {
        public override void OnActivate(Airship airship)
        {
            airship.StateController.UnsetFlag(BattleOfficerActiveStates.Captain);
            airship.StateController.UnsetFlag(BattleOfficerActiveStates.Navigator);
            airship.StateController.UnsetFlag(BattleOfficerActiveStates.Gunner);
            airship.StateController.IsRetreating = true;
        }
        public override void OnDeactivate(Airship airship)
        {
            airship.StateController.IsRetreating = false;
        }

        public override void Act(Airship airship)
        {
            if (airship.StateController.HasFlag(BattleOfficerActiveStates.VIP))
            {
                FindRetreatDestination(airship);
            }
        }

        public override void ActFixedUpdate(Airship airship)
        {
            if (airship.StateController.HasFlag(BattleOfficerActiveStates.VIP))
            {
                Move(airship);
                Rotate(airship);
            }
        }

        private void FindRetreatDestination(Airship airship)
        {
            // Starting the sum at the ship's own position anchors the average to the ship. With no
            // active enemies the centre stays here, so the retreat point is the ship's own
            // position.
            Vector3 center = airship.transform.position;

            var ships = airship.StateController.GetEnemyShips();
            // pointCount starts at 1 because the ship's own position is already in the sum. With two
            // enemies, the centre is the mean of three points.
            int pointCount = 1;
            for (int i = 0; i < ships.Count; ++i)
            {
                // Null and inactive enemy ships are left out of the average.
                if (ships[i] != null && ships[i].gameObject.activeSelf)
                {
                    center += ships[i].Position();
                    ++pointCount;
                }
            }

            if (pointCount > 0)
            {
                center /= pointCount;
            }

            // Compute opposite direction so we fly straight away
            Vector3 localPos = airship.transform.InverseTransformPoint(center);
            // Negating the local offset mirrors the centre through the ship. A centre 100 ahead
            // and 20 to the right, local (20, 0, 100), becomes (-20, 0, -100), which is behind and
            // to the left at the same distance.
            localPos *= -1;
            Vector3 newPos = airship.transform.TransformPoint(localPos);

            // The destination is stored in world coordinates, so the scene position is converted
            // first.
            airship.StateController.SetDestinationPos(WorldOriginManager.GetWorldCoordsFromScenePos(newPos));
        }

        private void Move(Airship airship)
        {
            Vector3 acc = PhysicsHelper.CalculateShipAcceleration(airship);

            // The x component drives sideways thrust and the z component drives forward thrust.
            airship.MovementSystem.ControlPortStarboard(acc.x);
            airship.MovementSystem.ControlAcceleration(acc.z);
        }

        private void Rotate(Airship airship)
        {
            airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, 0f));
        }
    }
}
