/*
 * Aims every ready weapon part at enemy weapon parts while the gunner flag is set. For each part,
 * enemy ships inside its firing arc supply their weapon parts as candidates, ranked closest first.
 * If none qualifies, one available part is drawn at random across all enemy ships. Parts with a
 * target receive the ship's accuracy and fire. Rider bays then update, and a single opening-fire
 * event is raised if any part fired.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Gunnery/TargetGunsAction")]
    public class TargetGunsAction : BaseGunnerAction
    {
        public override void Act(Airship airship)
        {
            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.Gunner))
                return;

            Shoot(airship);
        }

        private void Shoot(Airship airship)
        {
            // A false result from the enemy-state check ends targeting for this tick before any
            // part is touched.
            if (!CheckEnemyStateAndStopFire(airship))
                return;

            List<Airship> targetAirships = airship.StateController.GetEnemyShips();
            int officerAccuracy = airship.PerformanceSystem.CurrentShipAccuracy;
            List<WeaponPart> activeWeaponParts = airship.PartSystem.GetWeaponParts();
            bool isOpenFire = false;

            foreach (WeaponPart part in activeWeaponParts)
            {
                if (!CheckWeaponState(airship, part))
                    continue;

                // Clearing the candidate list first keeps the previous tick's entries out of the
                // ranking.
                part.TargetAvailableList.Clear();
                // Priority is reset once, so the parts of every ship in the arc are weighed
                // together.
                part.ResetPriority();

                Vector3 originPos = part.CacheTransform.position;
                Vector3 originDirection = part.CacheTransform.forward;

                foreach (Airship targetAirship in targetAirships)
                {
                    // Downed ships, null entries and ships outside this part's arc add no
                    // candidates.
                    if (targetAirship == null || targetAirship.IsShipDown() || !part.IsShipCollideInFiringArc(targetAirship))
                        continue;

                    List<WeaponPart> targetWeaponParts = targetAirship.PartSystem.GetWeaponParts();

                    foreach (WeaponPart other in targetWeaponParts)
                    {
                        part.ProcessTargetAvailable(other, originPos, originDirection, TargetPriority.Closest);
                    }
                }

                var target = part.GetFirstPriorityTarget();

                // Go Random when No Target found
                if (target == null)
                {
                    // The fallback widens the search to all enemy ships with no ordering, then
                    // draws one at random, and it may still find nothing.
                    part.ProcessAllTargetAvailable(targetAirships, TargetPriority.None);
                    target = part.GetRandomAvailablePart();
                }

                // SetWeaponTarget receives the result even when it is null.
                part.SetWeaponTarget(target);

                if (target != null)
                {
                    part.SetGunnerAccuracy(officerAccuracy);


                    part.SetTriggerFire(target, IsPredictionAimimg);


                    isOpenFire = true;
                }
            }
            UpdateRiderbay(airship, targetAirships);

            if (isOpenFire)
                airship.ShipEventSystem.onOpeningFire?.Invoke();
        }
    }
}
