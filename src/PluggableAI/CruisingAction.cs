/*
 * Cruising tactic: while active it marks the player ship's cruising processor as active and holds
 * full forward acceleration each fixed tick, skipping the base class's avoidance and distance
 * steps.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/CruisingAction")]
    public class CruisingAction : BaseCaptainTacticAction
    {
        public override void OnActivate(Airship airship)
        {            
            base.OnActivate( airship );

            // The flag is set on the player's airship, not on the airship passed in.
            PlayerManager.Inst.Airship.CruisingProcesser.SetCruisingActionActivate(true);
        }

        public override void ActFixedUpdate( Airship airship )
        {
            airship.MovementSystem.ControlAcceleration(1); 
        }

        public override void OnDeactivate( Airship airship )
        {
            base.OnDeactivate(airship);
            PlayerManager.Inst.Airship.CruisingProcesser.SetCruisingActionActivate(false);
        }

        protected override void CalculateDisFromEngagedHostile( Airship airship ){ }

    }
}
