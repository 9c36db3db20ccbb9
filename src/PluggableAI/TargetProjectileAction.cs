/*
 * Points each ready weapon part at projectiles while the gunner flag is set, ranking candidates
 * closest first. A part with a target gets the ship's accuracy and fires; otherwise it is handed a
 * null target. Rider bays then update against the enemy ship list, and the opening-fire event runs
 * once if any part fired.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Gunnery/TargetProjectileAction")]
    public class TargetProjectileAction : BaseGunnerAction
    {
        public override void Act(Airship airship)
        {
            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.Gunner))
                return;

            Shoot(airship);
        }

        private void Shoot(Airship airship)
        {
            if (!CheckEnemyStateAndStopFire(airship))
            {
                return;
            }

            List<Airship> targetAirships = airship.StateController.GetEnemyShips();
            int officerAccuracy = airship.PerformanceSystem.CurrentShipAccuracy;
            List<WeaponPart> activeWeaponParts = airship.PartSystem.GetWeaponParts();
            bool isOpenFire = false;

            foreach (WeaponPart part in activeWeaponParts)
            {
                if (!CheckWeaponState(airship, part))
                    continue;

                // Unlike the ship-targeting actions, candidates come from all available
                // projectiles, not from enemy ships in the part's arc.
                part.ProcessAllProjectileAvailable(TargetPriority.Closest);

                TargetAbleObject target = part.GetFirstPriorityTarget();

                if (target != null)
                {
                    part.SetGunnerAccuracy(officerAccuracy);


                    part.SetTriggerFire(target, IsPredictionAimimg);


                    isOpenFire = true;
                }
                else
                {
                    part.SetWeaponTarget(target);
                }
            }
            UpdateRiderbay(airship, targetAirships);

            if (isOpenFire)
                airship.ShipEventSystem.onOpeningFire?.Invoke();
        }
    }
}
