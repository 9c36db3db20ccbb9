/*
 * On activation for a player ship, adds a fixed fuel amount plus a percentage of the ship's fuel
 * storage to the fleet's fuel.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Logistic/UnpackingAction")]
    public class UnpackingAction : BaseTalentAction
    {
        #region Process

        public override void OnActivate(Airship airship)
        {
            if (airship.navData.IsPlayer)
            {
                PlayerManager.Inst.Airship.FleetResource.AddFuel((int)airship.OfficerSkillSystem.ActiveShipSupplyAmount);
                // Each term is truncated to an int separately, so 12.5% of 300 gives 37.
                PlayerManager.Inst.Airship.FleetResource.AddFuel(
                    (int)((airship.OfficerSkillSystem.ActiveShipSupplyPercent / 100f) * airship.PerformanceSystem.CurrentFuelStorage));
            }
        }
        #endregion
    }
}
