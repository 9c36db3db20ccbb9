/*
 * Hands firing over to manual control. Activation enables manual fire on the player's own ship,
 * and deactivation disables it. Each Act call reads the quick-fire flags for each side: if any
 * flag is set, only weapons on the flagged sides fire; otherwise every weapon follows the fire
 * button. Targets are still assigned to every eligible weapon even when nothing fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Gunnery/OnMyMarkAction")]
    public class OnMyMarkAction : BaseGunnerAction
    {
        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);
            // Only the ship returned as the player ship is changed, and other ships running this
            // talent are not affected.
            if(airship == PlayerManager.Inst.Airship.GetPlayerShip())
                airship.StateController.SetManualFireEnable(true);
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);
            if(airship == PlayerManager.Inst.Airship.GetPlayerShip())
                 airship.StateController.SetManualFireEnable(false);
        }

        public override void Act(Airship airship)
        {
            bool[] quickFiring = airship.StateController.GetQuickFiring();
            // An index above -1 means at least one side is flagged, and quick firing then shoots
            // whether or not the fire button is pressed.
            if (Array.IndexOf(quickFiring, true) > -1)
            {
                CalculateWeaponTargetAndShoot(airship, true, quickFiring);
            }
            else
            {
                CalculateWeaponTargetAndShoot(airship, airship.StateController.GetFiringPressed());
            }
        }
        private void CalculateWeaponTargetAndShoot(Airship airship, bool isShoot, bool[] quickFiring = null)
        {
            if (!CheckEnemyStateAndStopFire(airship))
                return;

            List<Airship> targets = airship.StateController.GetEnemyShips();
            List<WeaponPart> weaponParts = airship.PartSystem.GetWeaponParts();
            int gunnerAccuracy = airship.PerformanceSystem.CurrentShipAccuracy;
            bool isFireShoot = false;

            foreach (WeaponPart turret in weaponParts)
            {
                // Check the weapon state
                if (quickFiring == null || quickFiring[(int)turret.OrientationType])
                {
                    if (CheckWeaponState(airship, turret))
                    {

                        turret.ProcessAllTargetAvailable(targets, TargetPriority.Center);
                        TargetAbleObject priorityTarget = turret.GetFirstPriorityTarget();
                        turret.SetWeaponTarget(priorityTarget);
                        if (isShoot)
                        {
                            // Missiles that don't turn, and mine weapons, may fire with a null
                            // target. For example, a missile whose projectile turn rate is 0
                            // launches even when no target was found.
                            if (priorityTarget != null || IsProjectileTorpido(turret) || turret is MineWeaponPart )
                            {
                                turret.SetGunnerAccuracy(gunnerAccuracy);
                                turret.SetTriggerFire(priorityTarget, IsPredictionAimimg);
                                isFireShoot = true;
                            }
                                
                        }
                    }
                }
            }

            UpdateRiderbay(airship, targets);
            if (isFireShoot)
            {
                airship.ShipEventSystem.onOpeningFire?.Invoke();
            }
        }

        /// <summary>
        /// Returns true only for missile projectiles whose turn rate, looked up by projectile ID,
        /// is exactly zero.
        /// </summary>
        private bool IsProjectileTorpido(WeaponPart turret)
        {
            if(turret.ProjectileType != ProjectileTypes.Missile)
                return false;
            else
            {
                return ProjectilesDataManager.Inst.GetTurnRateByID(turret.ProjectileID) == 0;
            }
        }
    }
}
