/*
 * Firing behaviour for a parasite fighter, run each time the action acts. It first stops the
 * trigger if no live enemy ship remains, then checks that the fighter can fire. It then ranks the
 * enemy ships, points the weapon at the top-priority target and pulls the trigger if one was
 * found.
 */
using UnityEngine;

namespace PluggableAI
{
    /// <summary>
    /// Decide to Shoot or stop fire
    /// </summary>
    [CreateAssetMenu(menuName = "PluggableAI/ParasiteFighter/Action/BasicFighterGunnerAction")]
    public class BasicFighterGunnerAction : ParasiteAction
    {
        public override void Act(ParasiteFighter fighter)
        {
            Shoot(fighter);
        }

        private void Shoot(ParasiteFighter fighter)
        {
            if (!CheckEnemyStateAndStopFire(fighter))
            {
                return;
            }

            if (!CheckFighterFiringState(fighter))
            {
                return;
            }

            // Every enemy ship is evaluated with no priority preference, and that ranking feeds
            // the GetFirstPriorityTarget call below.
            fighter.ProcessAllTargetAvailable(fighter.StateController.GetEnemyShips(), TargetPriority.None);
#pragma warning disable CS0618
            TargetAbleObject target = fighter.GetFirstPriorityTarget();
#pragma warning restore
            // The weapon target is set even when it is null, which clears any earlier aim when no
            // target is ranked.
            fighter.SetWeaponTarget(target);

            if (target != null)
            {
                fighter.SetTriggerFire(target);

            }
        }

        /// <summary>
        /// Returns whether the fighter is able to fire
        /// </summary>
        protected bool CheckFighterFiringState(ParasiteFighter fighter)
        {
            // A fighter may fire only if it is not eliminated, its firing state is Idle or
            // Reloading, and its payload is not Insufficient.
            if (fighter.IsEliminated)
            {
                return false;
            }
            if (fighter.FiringState != FiringStates.Idle && fighter.FiringState != FiringStates.Reloading)
            {
                return false;
            }
            if (fighter.PayloadState == PayloadStates.Insufficient)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has a side effect: when every enemy entry is null or down, including when the list is
        /// empty, it stops trigger firing before returning false.
        /// </summary>
        protected bool CheckEnemyStateAndStopFire(ParasiteFighter fighter)
        {
            ParasiteStateController stateController = fighter.StateController;

            foreach (Airship airship in stateController.GetEnemyShips())
            {
                if (airship != null && !airship.IsShipDown())
                {
                    return true;
                }
            }
            fighter.StopTriggerFiring();

            return false;
        }
    }
}
