/*
 * Aims each ready weapon part at the protection parts of enemy ships in its firing arc while the
 * gunner flag is set. Candidates are ranked closest first. A part with a target gets the ship's
 * accuracy and fires, while a part without one receives a null target; there is no random
 * fallback. Rider bays then update, and the opening-fire event runs once if any part fired.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Gunnery/TargetProtectionAction")]
    public class TargetProtectionAction : BaseGunnerAction
    {
        public override void Act(Airship airship)
        {
            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.Gunner))
                return;

            Shoot(airship);
        }

        private void Shoot(Airship airship)
        {
            // A false enemy-state check ends the whole tick, skipping the rider bay update and the
            // fire event as well.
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

                Vector3 originPos = part.CacheTransform.position;
                Vector3 originDirection = part.CacheTransform.forward;
                // Priority is reset once, the same as in the weapon-part targeting action.
                part.ResetPriority();

                foreach (Airship targetAirship in targetAirships)
                {
                    // Null, downed or out-of-arc ships contribute no protection parts to the
                    // ranking.
                    if (targetAirship == null || targetAirship.IsShipDown() || !part.IsShipCollideInFiringArc(targetAirship))
                        continue;

                    List<ProtectionPart> targetWeaponParts = targetAirship.PartSystem.GetProtectionParts();
                    foreach (ProtectionPart other in targetWeaponParts)
                    {
                        part.ProcessTargetAvailable(other, originPos, originDirection, TargetPriority.Closest);
                    }
                }

                var target = part.GetFirstPriorityTarget();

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
            // Rider bays update on every tick the enemy check passes, whether or not any part
            // found a target.
            UpdateRiderbay(airship, targetAirships);

            if (isOpenFire)
                airship.ShipEventSystem.onOpeningFire?.Invoke();
        }
    }
}
