/*
 * Fires every ready weapon at the top-ranked enemy part on each update while the Gunner flag is
 * set. Each turret ranks the enemy ships' parts with Center priority and takes the first entry
 * rather than a random one. Rider bays are updated afterwards, and one opening-fire event is
 * raised if any turret shot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Gunnery/FireAtWillAction")]
    public class FireAtWillAction : BaseGunnerAction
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
        protected void Shoot(Airship airship)
        {
            // A failed enemy-state check skips both the guns and the rider bays for this call.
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
                    TargetAbleObject priorityTarget = turret.GetFirstPriorityTarget();
                    // The target is assigned before the null test, so a turret with nothing in
                    // reach has its target cleared.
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

            // The event is raised at most once per call, after every turret has been processed.
            if (isFireShoot)
            {
                airship.ShipEventSystem.onOpeningFire?.Invoke();
            }
        }
    }
}
