/*
 * Destroys an airship's game object once its master collider bounds leave the camera view, with a
 * margin of 200; a ship without a master collider is not removed by this action.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Other/Actions/DestroySelfAction")]
    public class DestroySelfAction : Action
    {
        public override void Act(Airship airship)
        {                                  
            if (airship.MasterCollider != null)
            {
                float distance = airship.StateController.GetTargetDistance();
                // A distance of exactly zero skips the range rule. Otherwise the ship must also be
                // farther than 1800, so at 1500 it survives even off-screen.
                if (distance != 0)
                {
                    if (!CameraManager.Inst.IsBoundsInsideCameraView(airship.MasterCollider.bounds, 200)
                        && distance > 1800)
                    {
                        Destroy(airship.gameObject);
                    }
                }
                else
                {
                    if (!CameraManager.Inst.IsBoundsInsideCameraView(airship.MasterCollider.bounds, 200))
                    {
                        Destroy(airship.gameObject);
                    }
                }
            }
        }
    }
}
