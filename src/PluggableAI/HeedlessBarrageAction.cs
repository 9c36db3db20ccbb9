/*
 * Fires each ready weapon at a randomly chosen enemy part on every update while the Gunner flag is
 * set. Candidates are gathered with Center priority, but the pick ignores that ranking. Rider bays
 * are updated afterwards, and one opening-fire event is raised if any turret shot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Gunnery/HeedlessBarrageAction")]
    public class HeedlessBarrageAction : BaseGunnerAction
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
            // If the enemy-state check fails, both the guns and the rider bays are skipped.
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
                    turret.ProcessAllTargetAvailable(targets, TargetPriority.Center);
                    TargetAbleObject priorityTarget = turret.GetRandomAvailablePart();
                    // A part that is found goes straight to SetTriggerFire. SetWeaponTarget is
                    // called only when nothing was found, and then it clears the turret's target
                    // with null.
                    if (priorityTarget != null)
                    {
                        turret.SetGunnerAccuracy(gunnerAccuracy);
                        turret.SetTriggerFire(priorityTarget, IsPredictionAimimg);
                        isFireShoot = true;
                    }
                    else
                    {
                        turret.SetWeaponTarget(priorityTarget);
                    }
                }
            }

            UpdateRiderbay(airship, targets);

            // One event is raised per call, however many turrets fired.
            if (isFireShoot)
            {
                airship.ShipEventSystem.onOpeningFire?.Invoke();
            }
        }
    }
}
