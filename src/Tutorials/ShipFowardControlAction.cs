/*
 * Teaches moving the ship along one configured direction. The input manager's onForward event sets
 * isPressing while the input value equals direction, UpdateAction adds unscaled time while
 * pressing and measures distance from the start position, and the step passes when both enabled
 * checks hold. Activation also blocks the opposite movement direction on the player input, and
 * deactivation lifts that block and cancels manual control.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/ShipFowardControlAction")]
    public class ShipFowardControlAction : TutorialAction
    {
        /// <summary>
        /// Sign picks which way is locked out: positive blocks backward, negative blocks forward,
        /// zero blocks neither. Input must equal this value exactly to count as pressing.
        /// </summary>
        [SerializeField]
        private float direction;
        [SerializeField]
        private float holdDistance; //if 0 = no checking
        [SerializeField]
        private float holdTime; //if 0 = no checking
        
        /// <summary>
        /// Accumulates over every press since activation; releasing does not reset it.
        /// </summary>
        private float holdingTiming;
        private bool isPressing;
        private bool isPassed;
        private Vector3 startPostion;
        public override void OnActivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onForward += OnPressForward;
            isPassed = isPressing = false;
            holdingTiming = 0;

            if(controller is TutorialCombatController combatController)
            {
                 // Distance is later measured from here as a straight line, not along the path
                 // travelled.
                 startPostion = combatController.PlayerAirship.Position();
            }
            if(direction > 0)
            {
                PlayerManager.Inst.Input.IsAllowBackward = false;
            }
            if(direction < 0)
            {
                PlayerManager.Inst.Input.IsAllowForward = false;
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

            // With holdTime 3, the time check fails until three seconds of pressing have added up;
            // holdTime 0 skips it.
            if(holdTime > 0 && holdingTiming < holdTime)
            {
                checkTime = false;
            }

            if(holdDistance > 0)
            {
                if(controller is TutorialCombatController combatController)
                {
                    Vector3 currentPosition = combatController.PlayerAirship.Position();
                    // Squared lengths avoid a square root: with holdDistance 10, sqrMagnitude must
                    // reach 100, that is 10 units away.
                    if((startPostion - currentPosition).sqrMagnitude < holdDistance * holdDistance)
                    {
                        checkPosition = false;
                    }
                }
            }

            // With both settings at 0 the step passes on its first update.
            if(checkTime && checkPosition)
            {
                isPassed = true;
            }
        }
        public override void OnDeactivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onForward -= OnPressForward;
            if(direction > 0)
            {
                PlayerManager.Inst.Input.IsAllowBackward = true;
            }
            if(direction < 0)
            {
                PlayerManager.Inst.Input.IsAllowForward = true;
            }
            PlayerManager.Inst.Input.CancelManualControl();
        }

        public override bool IsPassed() => isPassed;

        private void OnPressForward(InputValue value)
        {
            float currentValue = value.Get<float>();
            if(currentValue == direction)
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
