/*
 * While active, makes repairs favour engines first and weapons second. Activation hands the
 * resource system a fixed order of part types, and deactivation restores its default repair
 * policy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Engineer/PatchUpPriorityDriveWeaponAction")]
    public class PatchUpPriorityDriveWeaponAction : BaseTalentAction
    {
        private List<PartTypes> DriveWeaponRepairPolicy;

        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);
            // The list is built only on the first activation, or after it has been emptied, and
            // later activations reuse the same instance. The order is engines, weapons, power
            // plant, command, protection, utility, storage, then rider bays.
            if(DriveWeaponRepairPolicy == null || DriveWeaponRepairPolicy.Count == 0)
                DriveWeaponRepairPolicy = new List<PartTypes>(){
                PartTypes.Engine,
                PartTypes.Weapon,
                PartTypes.PowerPlant,
                PartTypes.Command,
                PartTypes.Protection,
                PartTypes.Utility,
                PartTypes.Storage,
                PartTypes.RiderBay
                };
            airship.ResourceSystem.OverrideRepairPolicy(DriveWeaponRepairPolicy);
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);
            airship.ResourceSystem.ResetToDefaultRepairPolicy();
        }

    }
}
