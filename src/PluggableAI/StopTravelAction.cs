using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    /// <summary>
    /// Ends the current voyage. It does nothing while the ship is being steered by a manual
    /// direction.
    /// </summary>
    [CreateAssetMenu (menuName = "PluggableAI/Actions/StopTravelAction")]
    public class StopTravelAction : BaseTalentAction
    {
        public override void Act(Airship airship)
        {
            // A nonzero manual direction means someone is steering by hand, so the stop is skipped
            // and the route is left intact.
            if (airship.StateController.GetManualDirection() != Vector3.zero)
                return;

            if (airship == PlayerManager.Inst.Airship.GetPlayerShip())
            {
                // Only the player ship owns a voyage destination, so escorts and enemies never
                // reset it.
                PlayerManager.Inst.Airship.Location.ResetVoyageDestination();
            }

            airship.StateController.SetDestinationPos(null);

            SceneController.Inst.GetGameController<TravelController>().ExteriorTravelInfoPanel.CancelCurrentSetup();

            // Hack! as Voyage UI need old destination value
            PersistencePanel.Inst.worldmap.CancelVoyage();

            // Time is reset to normal speed only when the game is not heading into port, so port
            // entry keeps its own time mode.
            if (!PortController.IsInteractingPortLocation && SceneController.Inst.GetCurrentActiveController().NextGameMode != AbstractGameModeController.GameMode.PORT)
            {
                LocalTimeManager.SetTimeScaleMode(LocalTimeManager.TIME_MODE.X1);
            }

            // if travel was interrupted by surprise, set the first reached waypoint transition value false to resume normal travelling
            if (airship.navData.IsGoingOnAvoidingPath)
                airship.navData.SetStopTravelReached(true);
        }
    }
}
