/*
 * Passes once the player holds the orbit input for over one second of unscaled time. OnPressOrbit,
 * fed by the input manager's onOrbitCamera event, marks a hold by storing the mouse position and
 * clears it on release, while UpdateAction adds frame time only during a hold.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Tutorials
{
    [CreateAssetMenuAttribute(menuName = "Tutorials/Actions/Combat/CameraOrbitControlAction")]
    public class CameraOrbitControlAction : TutorialAction
    {
        private float orbitTiming;
        private bool isPassed;
        /// <summary>
        /// Zero means no orbit input is held; any stored position marks a hold.
        /// </summary>
        private Vector2 cacheMousePos;
        public override void OnActivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onOrbitCamera += OnPressOrbit;
            isPassed = false;
            cacheMousePos = Vector2.zero;
            orbitTiming = 0;
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            if(isPassed)
                return;
            if(cacheMousePos != Vector2.zero)
            {
                // Unscaled, so the timer still runs when game time is slowed or stopped.
                orbitTiming += Time.unscaledDeltaTime;
            }

            if(orbitTiming > 1)
            {
                isPassed = true;
            }
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            InputSystemManager.Inst.onOrbitCamera -= OnPressOrbit;
        }

        public override bool IsPassed() => isPassed;

        private void OnPressOrbit(InputValue value)
        {
            if(value.isPressed)
            {
                cacheMousePos = Mouse.current.position.ReadValue();
                // Each new press restarts the timer, so one continuous hold of over a second is
                // needed.
                orbitTiming = 0;
            }
            else
            {
                cacheMousePos = Vector2.zero;
            }
        }
    }
}
