/*
 * While active, makes repairs favour protection first and weapons second. Activation hands the
 * resource system a fixed order of part types, and deactivation restores its default repair
 * policy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Engineer/PatchUpPriorityProtectionWeaponAction")]
    public class PatchUpPriorityProtectionWeaponAction : BaseTalentAction
    {
        private List<PartTypes> ProtectionWeaponRepairPolicy;

        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);
            // The list is built only on the first activation, or after it has been emptied, and
            // later activations reuse the same instance. The order is protection, weapons, power
            // plant, command, engines, utility, storage, then rider bays.
            if(ProtectionWeaponRepairPolicy == null || ProtectionWeaponRepairPolicy.Count == 0)
                ProtectionWeaponRepairPolicy = new List<PartTypes>(){
                PartTypes.Protection,
                PartTypes.Weapon,
                PartTypes.PowerPlant,
                PartTypes.Command,
                PartTypes.Engine,
                PartTypes.Utility,
                PartTypes.Storage,
                PartTypes.RiderBay
                };
            airship.ResourceSystem.OverrideRepairPolicy(ProtectionWeaponRepairPolicy);
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);
            airship.ResourceSystem.ResetToDefaultRepairPolicy();
        }

    }
}
