using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    /// <summary>
    /// Turrets aim at the closest enemy engine part, and fall back to a random part when no engine
    /// is in reach.
    /// </summary>
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Gunnery/TargetDriveAction")]
    public class TargetDriveAction : BaseGunnerAction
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
                    // Initialize all targets for weapon
                    turret.TargetAvailableList.Clear();
                    // Priority is reset once, so the engines of every ship in the arc are ranked
                    // together by Closest from the turret's position and facing.
                    turret.ResetPriority();

                    var weaponPos = turret.CacheTransform.position;
                    var fwdDir = turret.CacheTransform.forward;
                    // Get all engine and thruster parts of enemy ships
                    foreach (Airship enemyAirship in targets)
                    {
                        // Ships that are null, down or outside this turret's firing arc contribute
                        // no engines.
                        if (enemyAirship == null || enemyAirship.IsShipDown() || !turret.IsShipCollideInFiringArc(enemyAirship))
                            continue;

                        List<EnginePart> weaponPartList = enemyAirship.PartSystem.GetEngineParts();

                        foreach (EnginePart shootablePart in weaponPartList)
                        {
                            // Process for all the targetAbleWeapon
                            turret.ProcessTargetAvailable(shootablePart, weaponPos, fwdDir, TargetPriority.Closest);
                        }
                    }

                    // Get priority target for turret
                    TargetAbleObject priorityTarget = turret.GetFirstPriorityTarget();
                    if (priorityTarget == null)
                    {
                        // The fallback rebuilds the list from all parts on every enemy and picks
                        // one at random.
                        turret.ProcessAllTargetAvailable(targets, TargetPriority.None);
                        priorityTarget = turret.GetRandomAvailablePart();
                    }

                    // Set weapon target
                    turret.SetWeaponTarget(priorityTarget);
                    if (priorityTarget != null)
                    {
                        turret.SetGunnerAccuracy(gunnerAccuracy);
                        turret.SetTriggerFire(priorityTarget, IsPredictionAimimg);
                        isFireShoot = true;
                    }
                }
            }
            // Call method on riderbay turret to shoot
            UpdateRiderbay(airship, targets);

            if (isFireShoot)
            {
                // Raised once per tick only if at least one turret fired.
                airship.ShipEventSystem.onOpeningFire?.Invoke();
            }
        }
    }
}
