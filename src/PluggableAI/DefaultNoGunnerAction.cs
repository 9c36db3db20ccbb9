/*
 * Drives the guns each update while the Gunner flag is set. Every weapon that passes
 * CheckWeaponState gathers the enemy ships' parts with no priority ordering, picks one at random
 * and fires at it with the ship's current accuracy. Rider bays are updated after the gun loop, and
 * one opening-fire event is raised if any turret fired.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Default/DefaultNoGunnerAction")]
    public class DefaultNoGunnerAction : BaseGunnerAction
    {
        // AI calls this method every Update
        public override void Act(Airship airship)
        {
            if (airship.StateController.HasFlag(BattleOfficerActiveStates.Gunner))
            {
                Shoot(airship);
            }
        }

        // Shoot weapon turret of player ship
        private void Shoot(Airship airship)
        {
            // When the enemy-state check fails nothing below runs, so neither the guns nor the
            // rider bays are updated on this call.
            if (!CheckEnemyStateAndStopFire(airship))
                return;

            List<Airship> targets = airship.StateController.GetEnemyShips();
            int gunnerAccuracy = airship.PerformanceSystem.CurrentShipAccuracy;
            List<WeaponPart> weaponParts = airship.PartSystem.GetWeaponParts();
            bool isFireShoot = false;

            foreach (WeaponPart turret in weaponParts)
            {
                // Check if the current weapon can shoot
                if (CheckWeaponState(airship, turret))
                {
                    turret.ProcessAllTargetAvailable(targets, TargetPriority.None);
                    TargetAbleObject priorityTarget = turret.GetRandomAvailablePart();
                    // This is set before the null test, so a turret with nothing available has its
                    // target cleared to null.
                    turret.SetWeaponTarget(priorityTarget);
                    if (priorityTarget != null)
                    {
                        turret.SetGunnerAccuracy(gunnerAccuracy);
                        turret.SetTriggerFire(priorityTarget, IsPredictionAimimg);
                        isFireShoot = true;
                    }
                }
            }

            UpdateRiderbay(airship, targets);

            // The flag is shared by every turret, so onOpeningFire is raised at most once per
            // call, however many guns shot.
            if (isFireShoot)
            {
                airship.ShipEventSystem.onOpeningFire?.Invoke();
            }
        }
    }
}
