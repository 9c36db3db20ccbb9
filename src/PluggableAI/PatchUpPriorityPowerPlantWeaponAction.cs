/*
 * While active, makes repairs favour the power plant first and weapons second. Activation hands
 * the resource system a fixed order of part types, and deactivation restores its default repair
 * policy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Engineer/PatchUpPriorityPowerPlantWeaponAction")]
    public class PatchUpPriorityPowerPlantWeaponAction : BaseTalentAction
    {
        private List<PartTypes> PowerPlantWeaponRepairPolicy;

        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);
            // The list is built only on the first activation, or after it has been emptied, and
            // later activations reuse the same instance. The order is power plant, weapons,
            // command, engines, protection, utility, storage, then rider bays.
            if(PowerPlantWeaponRepairPolicy == null || PowerPlantWeaponRepairPolicy.Count ==0)
                PowerPlantWeaponRepairPolicy = new List<PartTypes>()
                {
                PartTypes.PowerPlant,
                PartTypes.Weapon,
                PartTypes.Command,
                PartTypes.Engine,
                PartTypes.Protection,
                PartTypes.Utility,
                PartTypes.Storage,
                PartTypes.RiderBay
                };
            airship.ResourceSystem.OverrideRepairPolicy(PowerPlantWeaponRepairPolicy);
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);
            airship.ResourceSystem.ResetToDefaultRepairPolicy();
        }

    }
}
