/*
 * Moves a surrendered ship relative to the player ship each physics tick, and does nothing when
 * there is no player ship.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Actions/SurrenderedMovementAction")]
    public class SurrenderedMovementAction : BaseTalentAction
    {
        public override void ActFixedUpdate(Airship airship)
        {
            Airship targetShip = PlayerManager.Inst.Airship.GetPlayerShip();
            if (targetShip == null) return;
            Rigidbody selfBody = airship.ShipRigidbody;
            bool isPathing = false;
            // With the player within 30° of the bow, the ship turns at full input; otherwise it
            // accelerates at full. It therefore keeps turning until the player leaves that cone.
            if (Vector3.Angle(targetShip.Position() - selfBody.transform.position,
                    selfBody.transform.forward) <= 30f)
            {
                isPathing = true;
            }
            if (isPathing == false)
            {
                airship.MovementSystem.ControlAcceleration(1);
            }
            else
            {
                airship.MovementSystem.ControlTurning(1);
            }
        }
    }
}
