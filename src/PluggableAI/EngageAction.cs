/*
 * Puts a ship into combat. Activation sets the captain, navigator and gunner flags, and Act keeps
 * an engaged target by switching to the nearest living enemy whenever the current one is missing
 * or down.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/VIP/EngageAction")]
    public class EngageAction : BaseTalentAction
    {
        public override void OnActivate(Airship airship)
        {
            airship.StateController.SetFlag(BattleOfficerActiveStates.Captain);
            airship.StateController.SetFlag(BattleOfficerActiveStates.Navigator);
            airship.StateController.SetFlag(BattleOfficerActiveStates.Gunner);

            // For the player's own ship, the command is issued to whichever battle UI exists: the
            // GameManager one, the PVP one, or both.
            if (PlayerManager.Inst != null && airship == PlayerManager.Inst.Airship.GetPlayerShip())
            {
                if (GameManager.inst != null)
                    GameManager.inst.BattleUi.IssuePlayerCommand();
                if (PVPBattleManager.inst != null)
                    PVPBattleManager.inst.BattleUi.IssuePlayerCommand();
            }
        }
        public override void Act(Airship airship)
        {
            Airship targetAirship = airship.StateController.GetEngagedTarget();
            // A live target is kept even when a nearer enemy appears; retargeting happens only
            // after it is lost or downed.
            if (targetAirship == null || targetAirship.IsShipDown())
            {
                FindClosestTarget(airship);
            }
        }

        private void FindClosestTarget(Airship airship)
        {
            Airship closestTarget = null;

            StateController stateController = airship.StateController;
            float closestDistance = float.MaxValue;

            foreach (var enemyAirship in stateController.GetEnemyShips())
            {
                if (enemyAirship == null || enemyAirship.IsShipDown())
                {
                    continue;
                }

                var distance = stateController.GetTargetDistance(enemyAirship);
                // The strict comparison keeps the first enemy found among equally distant ones.
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestTarget = enemyAirship;
                }
            }

            // When no living enemy remains, the previous engaged target is left in place.
            if (closestTarget != null)
            {
                airship.StateController.SetEngagedTarget(closestTarget);
            }
        }
    }
}
