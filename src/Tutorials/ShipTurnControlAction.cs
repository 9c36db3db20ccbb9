/*
 * Passes once the turn input has been held for more than two seconds of unscaled time in total.
 * OnPressTurn, fed by onTurnDirection, flags any non-zero value as pressing, and UpdateAction adds
 * frame time while the flag is set.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/ShipTurnControlAction")]
    public class ShipTurnControlAction : TutorialAction
    {
        /// <summary>
        /// Never reset except on activation, so a 1.5 s turn and a 0.6 s turn together pass the
        /// step.
        /// </summary>
        private float holdTiming;
        private bool isPressing;
        private bool isPassed;
        public override void OnActivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onTurnDirection += OnPressTurn;
            isPassed = isPressing = false;
            holdTiming = 0;
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            if(isPassed)
                return;

            if(isPressing)
            {
                holdTiming += Time.unscaledDeltaTime;
            }

            if(holdTiming > 2)
            {
                isPassed = true;
            }
        }
        public override void OnDeactivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onTurnDirection -= OnPressTurn;
            // Deactivation also cancels the player input's manual control.
            PlayerManager.Inst.Input.CancelManualControl();
        }
        public override bool IsPassed() => isPassed;

        private void OnPressTurn(InputValue value)
        {
            float currentValue = value.Get<float>();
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
