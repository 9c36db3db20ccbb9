/*
 * Shared weapon handling for gunner actions on an airship. Deactivation stops every weapon's
 * trigger, and CheckEnemyStateAndStopFire also stops firing once no live enemy remains.
 * CheckWeaponState decides whether one weapon may fire under the airship's firing chain, and
 * UpdateRiderbay hands the enemy list to each working rider bay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    public abstract class BaseGunnerAction : BaseTalentAction
    {
        public bool IsPredictionAimimg;

        public override void OnDeactivate(Airship airship)
        {
            List<WeaponPart> weapons = airship.PartSystem.GetWeaponParts();

            foreach (WeaponPart weapon in weapons)
            {
                weapon.StopTriggerFiring();
            }
        }

        /// <summary>
        /// Returns true at the first non-null enemy that is not down; an empty or all-down list
        /// stops every non-idle weapon and returns false.
        /// </summary>
        protected bool CheckEnemyStateAndStopFire(Airship airship)
        {
            List<WeaponPart> weapons = airship.PartSystem.GetWeaponParts();
            List<Airship> enemies = airship.StateController.GetEnemyShips();
            foreach (Airship target in enemies)
            {
                if (target != null)
                { 
                    if (!target.IsShipDown())
                    {
                        return true;
                    }

                }
            }

            // Stop fire when no enemy aviable
            foreach (WeaponPart weapon in weapons)
            {
                if (weapon.FiringState != FiringStates.Idle)
                {
                    weapon.StopTriggerFiring();
                }
            }

            return false;
        }
        
        protected bool CheckWeaponState(Airship airship, WeaponPart weapon)
        {
            if (!weapon.IsPowered)
            {
                return false;
            }

            if (weapon.IsDestroyedOrReboot())
            {
                return false;
            }

            // Beam weapons pass while in any firing state; other weapons pass only when idle or
            // reloading.
            if (!(weapon is BeamWeaponPart) && weapon.FiringState != FiringStates.Idle && weapon.FiringState != FiringStates.Reloading)
            {
                return false;
            }

            if (weapon.PayloadState == PayloadStates.Insufficient)
            {
                return false;
            }

            var firingChain = airship.StateController.GetFiringChain(weapon.OrientationType);

            // A chain of All accepts every weapon. Otherwise a weapon typed exactly DirectFire,
            // Missile, Torpedo or Mine needs that flag in the chain, while a combined
            // DirectFire|Missile weapon, or any other type, passes. Example: with the chain All
            // minus Mine, a Mine weapon returns false and a Torpedo weapon returns true.
            if (firingChain != FiringChainTypes.All)
            {
                switch (weapon.FiringChainType)
                {
                    case FiringChainTypes.DirectFire | FiringChainTypes.Missile:
                        break;
                    case FiringChainTypes.DirectFire:
                        return firingChain.HasFlag(FiringChainTypes.DirectFire);
                    case FiringChainTypes.Missile:
                        return firingChain.HasFlag(FiringChainTypes.Missile);
                    case FiringChainTypes.Torpedo:
                        return firingChain.HasFlag(FiringChainTypes.Torpedo);
                    case FiringChainTypes.Mine:
                        return firingChain.HasFlag(FiringChainTypes.Mine);
                }
            }

            return true;
        }

        protected void UpdateRiderbay(Airship airship, List<Airship> enemyAirships)
        {
            List<RiderBayPart> riderBayParts = airship.PartSystem.GetRiderBayParts();
            foreach (var bay in riderBayParts)
            {
                // Unpowered bays and bays that are destroyed or rebooting are skipped.
                if (!bay.IsPowered) continue;
                if (bay.IsDestroyedOrReboot()) continue;
                bay.ProcessEnemyInrange(enemyAirships);
            }
        }
    }
}
