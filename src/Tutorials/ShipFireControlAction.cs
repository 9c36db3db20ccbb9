/*
 * Passes the first time any enemy ship in the combat tutorial takes damage, through each enemy's
 * ShipEventSystem.onTakingDamage event, attached on activation and detached on deactivation for
 * the ships in EnemyAirships at those moments.
 */
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/ShipFireControlAction")]
    public class ShipFireControlAction : TutorialAction
    {
        private bool isPassed;
        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
            if(controller is TutorialCombatController combatController)
            {
                foreach(Airship airship in combatController.EnemyAirships)
                {
                    airship.ShipEventSystem.onTakingDamage += OnTakingDamage;
                }
                
            }

        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            
        }
        public override void OnDeactivate(AbstractGameModeController controller)
        {
            if(controller is TutorialCombatController combatController)
            {
                foreach(Airship airship in combatController.EnemyAirships)
                {
                    airship.ShipEventSystem.onTakingDamage -= OnTakingDamage;
                }
                
            }
        }
        public override bool IsPassed() => isPassed;

        private void OnTakingDamage(GenericPart part)
        {
            // A hit part left destroyed or rebooting gets back 30 percent of its FinalIntegrity:
            // with FinalIntegrity 200, RepairPart receives 6000 / 100 = 60, as multiplication
            // comes before division.
            if(part.IsDestroyedOrReboot())
            {
                part.RepairPart((part.FinalIntegrity * 30) / 100);
            }
            // Any damage passes, whether or not the part was destroyed.
            isPassed = true;
        }
    }
}
