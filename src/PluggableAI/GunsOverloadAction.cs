/*
 * While the talent is active, each Act call builds a power priority list that puts weapons third,
 * after the power plant and command, and hands it to the resource system. Deactivation restores
 * the resource system's own order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Engineer/GunsOverloadAction")]
    public class GunsOverloadAction : BaseTalentAction
    {
        public override void Act(Airship airship)
        {
            SetPowerPolicyOrder(airship);
        }

        private void SetPowerPolicyOrder(Airship airship)
        {
            // A new list is built on every call. The order of the entries is the priority order
            // passed on.
            List<PartTypes> PowerPolicyOrderList = new List<PartTypes>
            {
                PartTypes.PowerPlant,
                PartTypes.Command,
                PartTypes.Weapon,
                PartTypes.RiderBay,
                PartTypes.Engine,
                PartTypes.Protection,
                PartTypes.Utility,
                PartTypes.Storage
            };
            airship.ResourceSystem.SetPowerPolicyOrder(PowerPolicyOrderList);
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);
            airship.ResourceSystem.ResetPowerPolicyOrder();
        }

    }
}
