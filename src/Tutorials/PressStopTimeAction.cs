/*
 * Passes when the player picks the X0 time mode, heard through the static
 * LocalTimeManager.onPressTimeButton event, which is subscribed on activation and unsubscribed on
 * deactivation.
 */
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/PressStopTimeAction")]
    public class PressStopTimeAction : TutorialAction
    {
        private bool isPassed;
        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
            // Static event, so this works under any controller type.
            LocalTimeManager.onPressTimeButton += OnPressTimeButton;
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            if(isPassed)
                return;
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            LocalTimeManager.onPressTimeButton -= OnPressTimeButton;
        }

        public override bool IsPassed() => isPassed;

        private void OnPressTimeButton(LocalTimeManager.TIME_MODE mode)
        {
            // Other modes leave the flag as it is; a pass is not undone.
            if(mode == LocalTimeManager.TIME_MODE.X0)
            {
                isPassed = true;
            }
        }
    }
}
