/*
 * Holds helpers that scale an airship's throttle, strafe and turn input against its engaged
 * target, holding the ship back whenever it outperforms that target. Both helpers read
 * PerformanceSystem values from the two ships and write to the MovementSystem, and both need an
 * engaged target to exist.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Actions/OrbitMovementAction")]
    public class OrbitMovementAction : BaseTalentAction
    {
        public override void ActFixedUpdate(Airship airship)
        {
        }
        private void Forward(Airship airship)
        {
            Vector3 accel = PhysicsHelper.CalculateShipAcceleration(airship);
            Airship enemyShip = airship.StateController.GetEngagedTarget();
            float forwardPropulsionAlly = airship.PerformanceSystem.FinalForwardPropulsion;
            float forwardPropulsionEnemy = enemyShip.PerformanceSystem.FinalForwardPropulsion;
            float baseManeuvAlly = airship.PerformanceSystem.FinalManeuveringSpeed;
            float baseManeuvEnemy = enemyShip.PerformanceSystem.FinalManeuveringSpeed;

            // Only a faster ship is slowed. Forward input is scaled by the enemy-to-ally
            // propulsion ratio times the ally-to-enemy mass ratio: propulsion 200 vs 100 and mass
            // 50 vs 100 give accel.z × 0.5 × 0.5 = 0.25.
            if (forwardPropulsionAlly > forwardPropulsionEnemy)
            {
                //airship slow down for as much as their accel is higher than enemy
                accel.z *= (forwardPropulsionEnemy / forwardPropulsionAlly)
                //airship strafe speed up to as much as their mass higher than enemy mass
                    * (airship.ShipRigidbody.mass / enemyShip.ShipRigidbody.mass);

                // Strafe uses the maneuvering speed ratio instead, with the same mass factor.
                accel.x *= (baseManeuvEnemy / baseManeuvAlly)
                    * (airship.ShipRigidbody.mass / enemyShip.ShipRigidbody.mass);
            }

            airship.MovementSystem.ControlPortStarboard(accel.x);
            airship.MovementSystem.ControlAcceleration(accel.z);
        }

        private void TurningShip(Airship airship)
        {
            float dist = Vector3.Distance(
                WorldOriginManager.GetScenePosFromWorldCoords((WorldCoords)airship.StateController.GetDestinationPos()),
                airship.transform.position);

            float turnAmnt = PhysicsHelper.CalculateShipTurning(airship, 0);
            Airship enemyShip = airship.StateController.GetEngagedTarget();

            // Within 10 units no turn is set. Beyond that, a ship that turns faster than the enemy
            // is scaled down by the ratio, so a max turn of 40 vs 20 halves turnAmnt.
            if (Mathf.Abs(dist) > 10f)
            {
                float maxTurnAlly = airship.PerformanceSystem.GetMaxTurn();
                float maxTurnEnemy = enemyShip.PerformanceSystem.GetMaxTurn();

                if (maxTurnAlly > maxTurnEnemy)
                {
                    turnAmnt *= maxTurnEnemy / maxTurnAlly;
                }

                airship.MovementSystem.ControlTurning(turnAmnt);
            }
        }
    }
}
