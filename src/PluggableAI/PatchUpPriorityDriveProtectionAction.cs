/*
 * While active, makes repairs favour engines first and protection second. Activation hands the
 * resource system a fixed order of part types, and deactivation restores its default repair
 * policy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Engineer/PatchUpPriorityDriveProtectionAction")]
    public class PatchUpPriorityDriveProtectionAction : BaseTalentAction
    {
        private List<PartTypes> DriveProtectionRepairPolicy;

        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);
            // The list is built only on the first activation, or after it has been emptied, and
            // later activations pass the same list instance again. The order is engines,
            // protection, power plant, command, utility, storage, weapons, then rider bays.
            if (DriveProtectionRepairPolicy == null || DriveProtectionRepairPolicy.Count == 0)
                DriveProtectionRepairPolicy = new List<PartTypes>()
                {
                    PartTypes.Engine,
                    PartTypes.Protection,
                    PartTypes.PowerPlant,
                    PartTypes.Command,
                    PartTypes.Utility,
                    PartTypes.Storage,
                    PartTypes.Weapon,
                    PartTypes.RiderBay
                };
            airship.ResourceSystem.OverrideRepairPolicy(DriveProtectionRepairPolicy);
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);
            airship.ResourceSystem.ResetToDefaultRepairPolicy();
        }

    }
}
