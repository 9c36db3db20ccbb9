/*
 * Shared base for captain tactics. Each fixed tick it either runs a subclass's distance
 * calculation and then its movement, or hands the ship to battle avoidance while the navigator is
 * not back on its normal routine or is dodging a projectile. Subclasses fill disFromEngagedHostile
 * in CalculateDisFromEngagedHostile, usually from one of the distance helpers here, and read it in
 * MoveAndTurn, so the two must run in that order. Every distance helper except
 * OutsideHostileFiringRange ends in CapDistanceFromHostile, which also writes the result into the
 * ship's nav data. The engage-side helpers choose a hull section and store it both on the state
 * controller and as the nav focus orientation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    public abstract class BaseCaptainTacticAction : BaseTacticAction
    {
        /// <summary>
        /// Obstacle mask that the boarding and evasion subclasses apply on activation through
        /// OverrideAllObstacleFlags.
        /// </summary>
        public ObstacleFlags ObstacleFlags;

        /// <summary>
        /// Lower bound that OnActivate enforces on FocusFirePowerPercent, so at runtime the
        /// inspector's minimum of 1 is raised to this value.
        /// </summary>
        public int MinimumFirePowerPercent = 20;
        
        [Range(1, 100)]
        [Tooltip("Focus fire power percent will be cap minimum by 'MinimumFirePowerPercent'")]
        public  float FocusFirePowerPercent = 50f;

        /// <summary>
        /// Holding distance from the engaged hostile, set by CalculateDisFromEngagedHostile on
        /// fixed ticks; it stays at float.MaxValue until a subclass computes it.
        /// </summary>
        protected float disFromEngagedHostile = float.MaxValue;
        
        protected abstract void CalculateDisFromEngagedHostile( Airship airship );

        public override void OnActivate( Airship airship )
        {
            base.OnActivate(airship);
            // The clamped value is written back into the field, so it persists for later
            // activations. Example: with MinimumFirePowerPercent 20, a value of 10 becomes 20 and
            // 120 becomes 100.
            FocusFirePowerPercent = Mathf.Clamp(FocusFirePowerPercent, MinimumFirePowerPercent, 100f);

        }

        public override void ActFixedUpdate( Airship airship )
        {
            // The distance is recalculated only on the normal routine, so during avoidance
            // disFromEngagedHostile keeps its last value.
            if (airship.NavData.IsBackToNormalRoutine && !airship.navData.IsAvoidingProjectile)
            {
                CalculateDisFromEngagedHostile(airship);
                MoveAndTurn(airship);
            }
            else
            {
                BattleAiNavigator.BattleOptimizedAvoidance(airship);
            }
        }

        /// <summary>
        /// The default does nothing; subclasses that move the ship override it.
        /// </summary>
        protected override void MoveAndTurn( Airship airship ) { }

        /// <summary>
        /// Range that keeps the ship beyond the target's maximum weapon distance, with its own
        /// boarding range as extra margin, e.g. 400 + 50 = 450. This value is not capped.
        /// </summary>
        protected float OutsideHostileFiringRange( Airship airship, Airship engagedTarget )
        {
            return engagedTarget.PerformanceSystem.MaximumDistance + airship.PerformanceSystem.GetCurrentBoardingRange();
        }

        /// <summary>
        /// Boarding distance plus the coverage for the fixed engage side at FocusFirePowerPercent.
        /// A missing side falls back to the enum's default value. The sum is then capped and
        /// floored by CapDistanceFromHostile.
        /// </summary>
        protected float OutsideBoardingPlusFirePowerCoverage( Airship airship)
        {
            float finalDistance = BoardingActionManager.BOARDING_DISTANCE;
            finalDistance += airship.PerformanceSystem.GetCoverageDistanceBasedOnWeaponRange(
                    airship.StateController.FixedEngageSide.GetValueOrDefault(), FocusFirePowerPercent);

            finalDistance = CapDistanceFromHostile(airship, airship.StateController.GetEngagedTarget(), finalDistance);
            
            return finalDistance;
        }

        /// <summary>
        /// Computes the same sum and cap as OutsideBoardingPlusFirePowerCoverage.
        /// </summary>
        protected float OutsideBoardingPlusRangeCoverageToFirepower(Airship airship)
        {
            float finalDistance = BoardingActionManager.BOARDING_DISTANCE;
            finalDistance += airship.PerformanceSystem.GetCoverageDistanceBasedOnWeaponRange(
                    airship.StateController.FixedEngageSide.GetValueOrDefault(), FocusFirePowerPercent);
            
            finalDistance = CapDistanceFromHostile(airship, airship.StateController.GetEngagedTarget(), finalDistance);
            return finalDistance;
        }

        /// <summary>
        /// Like the two helpers above but without the boarding distance term, so it can be shorter
        /// before capping; the cap still floors it at the boarding distance.
        /// </summary>
        protected float GetCoverageDistanceViaSectionFirePower(Airship airship)
        {
            var distance = airship.PerformanceSystem.GetCoverageDistanceBasedOnWeaponRange(
                    airship.StateController.FixedEngageSide.GetValueOrDefault(), FocusFirePowerPercent);

            distance = CapDistanceFromHostile(airship, airship.StateController.GetEngagedTarget(), distance);
            return distance;
        }

        /// <summary>
        /// Keeps a holding distance within the ship's own maximum weapon distance and never below
        /// the boarding distance. It stores the result in navData.DisFromEngagedHostile as a side
        /// effect for every helper that calls it.
        /// </summary>
        private static float CapDistanceFromHostile(Airship airship, Airship engagedTarget, float _dis)
        {
            float resultDis = _dis;
            if (resultDis > airship.PerformanceSystem.MaximumDistance)
            {
                if (engagedTarget == null)
                {
                    resultDis = airship.PerformanceSystem.MaximumDistance;
                }
                else
                {
                    // With a target, two of its deck widths are subtracted. Example:
                    // MaximumDistance 500, target deck width 20 and a requested 600 give 460.
                    resultDis = airship.PerformanceSystem.MaximumDistance - engagedTarget.GetShipDeckWidth() - engagedTarget.GetShipDeckWidth();
                }
            }

            // The floor is applied after the cap, so if the capped value falls below the boarding
            // distance, the boarding distance wins.
            if (resultDis < BoardingActionManager.BOARDING_DISTANCE)
            {
                resultDis = BoardingActionManager.BOARDING_DISTANCE;
            }

            airship.navData.DisFromEngagedHostile = resultDis;
            
            return resultDis;
        }
        
        /// <summary>
        /// Close-in distance for boarding. It starts from the ship's minimum weapon distance less
        /// twice the target's deck width. It is clamped between twice the ship's own deck width and
        /// the boarding distance plus boarding range, then passed through the cap.
        /// </summary>
        protected float BoardingPlusCollider(Airship airship, Airship engagedTarget)
        {
            float minimumRange =
                 airship.PerformanceSystem.MinimumDistance - engagedTarget.GetShipDeckWidth() - engagedTarget.GetShipDeckWidth();

            float collider = airship.GetShipDeckWidth() + airship.GetShipDeckWidth();
            
            // Example: MinimumDistance 100 and target width 15 give 70. With an own width of 10
            // and a boarding distance plus range of 50, the clamp returns 50.
            float dis = Mathf.Clamp(minimumRange, 
                            collider,
                            BoardingActionManager.BOARDING_DISTANCE + airship.PerformanceSystem.GetCurrentBoardingRange()  );

            
            dis = CapDistanceFromHostile(airship, engagedTarget, dis);
         

            return dis;
        }

        /// <summary>
        /// Picks the section to engage with from the quadrant the target lies in; with no target
        /// the engage side is left as it is.
        /// </summary>
        protected void MaintainHighFirePowerEngageSide(Airship airship)
        {
            Airship engagedTarget = airship.StateController.GetEngagedTarget();
            if ( engagedTarget == null ) return;
            OrientationTypes orientation = OrientationTypes.Bow;
            var direction = engagedTarget.transform.position - airship.transform.position;
            //Cal angle
            float angle = Vector3.Angle(airship.transform.forward, direction); //0->180
            // Vector3.Angle only gives 0 to 180, so a target on the left (more than 90 degrees
            // from the right vector) is mirrored to 360 minus the angle, giving a clockwise
            // bearing from the bow. Example: a target straight to port gives 90, then 360 - 90 =
            // 270.
            angle = Vector3.Angle(airship.transform.right, direction) > 90 ? 360 - angle : angle;

            // The ranges share their edges and later checks overwrite earlier ones, so 45 counts
            // as Starboard, 135 as Stern, and 225 and 315 as Port.
            if (angle >= 315 && angle <= 360 || angle >= 0 && angle <= 45)
            {
                orientation = OrientationTypes.Bow;
            }

            if (angle >= 45 && angle <= 135)
            {
                orientation = OrientationTypes.Starboard;
            }

            if (angle >= 135 && angle <= 225)
            {
                orientation = OrientationTypes.Stern;
            }

            if (angle >= 225 && angle <= 315)
            {
                orientation = OrientationTypes.Port;
            }
            
            // The quadrant facing the target is handed to the performance system, and its answer
            // becomes the engage side.
            var highestSection =  airship.PerformanceSystem.FindCurrentHighestPotencySection(orientation);
            SetEngagedSide(airship, highestSection);
        }

        /// <summary>
        /// Both stores are set together so the state controller and navigation agree on the focus
        /// side.
        /// </summary>
        protected void SetEngagedSide(Airship airship, OrientationTypes type)
        {
            airship.StateController.FixedEngageSide = type;
            airship.navData.SetFocusOrientation(type);
        }
        
        /// <summary>
        /// Turns the section opposite the most damaged one towards the enemy. An unmatched result
        /// leaves FixedEngageSide unchanged, and a null side is passed on as the enum's default
        /// value.
        /// </summary>
        protected void MaintainTheOppositeSideOfMostDamaged(Airship airship)
        {
            switch ( airship.PerformanceSystem.FindMostDamagedSection() )
            {
                case OrientationTypes.Bow:
                    airship.StateController.FixedEngageSide = OrientationTypes.Stern;

                    break;

                case OrientationTypes.Starboard:
                    airship.StateController.FixedEngageSide = OrientationTypes.Port;

                    break;

                case OrientationTypes.Stern:
                    airship.StateController.FixedEngageSide = OrientationTypes.Bow;

                    break;

                case OrientationTypes.Port:
                    airship.StateController.FixedEngageSide = OrientationTypes.Starboard;

                    break;
            }
            SetEngagedSide(airship, airship.StateController.FixedEngageSide.GetValueOrDefault());
        }

        protected void MaintainHighestIntegritySection(Airship airship)
        {
            // Reselects only when no side is set or the current side has 30 percent or less of its
            // maximum hit points. Example: with a maximum of 1000, 300 left triggers a switch and
            // 301 does not.
            if ( !airship.StateController.FixedEngageSide.HasValue || airship.PerformanceSystem.GetHitPointOfSection((OrientationTypes)airship.StateController.FixedEngageSide) <= 0.3f * airship.PerformanceSystem.GetMaxHitPointOfSection((OrientationTypes)airship.StateController.FixedEngageSide) )
            {
                SetEngagedSide(airship, airship.PerformanceSystem.FindSectionWithHighestIntegrity());
            }                
        }
        
    }
}
