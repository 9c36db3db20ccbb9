/*
 * Passes after the player strafes long enough, far enough, or both, as configured. The onStrafing
 * event sets isPressing for any non-zero input, UpdateAction adds unscaled time while it is set
 * and compares the straight-line distance from the activation position, and deactivation
 * unsubscribes and cancels manual control.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/ShipStrafeControlAction")]
    public class ShipStrafeControlAction : TutorialAction
    {
        /// <summary>
        /// Compared squared against the offset from startPostion; with 8, sqrMagnitude must reach
        /// 64. Zero disables the check.
        /// </summary>
        [SerializeField]
        private float holdDistance; //if 0 = no checking
        [SerializeField]
        private float holdTime; //if 0 = no checking
        
        /// <summary>
        /// Not reset on release, so several short strafes add up toward holdTime.
        /// </summary>
        private float holdingTiming;
        private bool isPressing;
        private bool isPassed;
        private Vector3 startPostion;
        public override void OnActivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onStrafing += OnPressStrafing;
            isPassed = isPressing = false;
            holdingTiming = 0;

            if(controller is TutorialCombatController combatController)
            {
                 startPostion = combatController.PlayerAirship.Position();
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            if(isPassed)
                return;
            bool checkTime = true;
            bool checkPosition = true;

            if(isPressing)
            {
                holdingTiming += Time.unscaledDeltaTime;
            }            

            if(holdTime > 0 && holdingTiming < holdTime)
            {
                checkTime = false;
            }

            if(holdDistance > 0)
            {
                if(controller is TutorialCombatController combatController)
                {
                    Vector3 currentPosition = combatController.PlayerAirship.Position();
                    if((startPostion - currentPosition).sqrMagnitude < holdDistance * holdDistance)
                    {
                        checkPosition = false;
                    }
                }
            }

            // With both checks disabled the step passes on its first update; the distance check
            // also passes without a combat controller.
            if(checkTime && checkPosition)
            {
                isPassed = true;
            }
        }
        public override void OnDeactivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onStrafing -= OnPressStrafing;
            PlayerManager.Inst.Input.CancelManualControl();
        }

        public override bool IsPassed() => isPassed;

        private void OnPressStrafing(InputValue value)
        {
            float currentValue = value.Get<float>();
            // A strafe in either direction counts, since only a non-zero value is checked.
            if(currentValue != 0)
            {
                isPressing = true;
            }
            else
            {
                isPressing = false;
            }
        }

    }
}
