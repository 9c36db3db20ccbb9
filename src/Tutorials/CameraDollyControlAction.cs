/*
 * Passes once the player has sent enough non-zero dolly inputs: activation subscribes to the input
 * manager's onDolly event and resets the counter, and deactivation unsubscribes.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/CameraDollyControlAction")]
    public class CameraDollyControlAction : TutorialAction
    {
        /// <summary>
        /// Threshold that the count must exceed; with 3, the fourth non-zero scroll passes the
        /// step.
        /// </summary>
        [SerializeField]
        private int scrollCount;
        private bool isPassed;
        private int currentCount;
        public override void OnActivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onDolly += OnPressDolly;
            isPassed = false;
            currentCount = 0;
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onDolly -= OnPressDolly;
        }

        public override bool IsPassed() => isPassed;

        private void OnPressDolly(InputValue value)
        {
            float currentValue = value.Get<float>();
            // Zero values are not counted.
            if(currentValue != 0)
            {
                currentCount++;
            }

            // Checked on each event rather than in UpdateAction, which is empty.
            if(currentCount > scrollCount)
            {
                isPassed = true;
            }
        }
    }
}
