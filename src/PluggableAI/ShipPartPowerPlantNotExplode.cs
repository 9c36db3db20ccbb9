/*
 * Activation turns on the airship's power-plant proof setting after the base activation has run.
 * Deactivation turns the setting off again.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Engineer/ShipPartPowerPlantNotExplode")]
    public class ShipPartPowerPlantNotExplode : BaseTalentAction
    {
        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);
            airship.SetPowerPlantProof(true);
        }

        public override void OnDeactivate(Airship airship)
        {
            airship.SetPowerPlantProof(false);            
        }

    }
}
