/*
 * Steers the player airship toward either a location point or plain world coordinates, and keeps
 * the profile's saved destination in step with the ship's state controller. The saved destination
 * has two parts: coordinates, and a location id where -1 means none. GotoInterestPoint goes
 * through GotoDestinationPoint, which clears the id, and then writes the id back.
 * ContinueShipVoyage resumes a voyage from the saved values. The travel controller is looked up
 * lazily and cached, and info-panel updates are skipped when no controller exists.
 */
using UnityEngine;

public class AirshipLocation
{
    private AbstractLocationPoint currentLocationPoint;
    private TravelController travelController;

    #region Properties

    public AbstractLocationPoint LocationPoint
    {
        get { return currentLocationPoint; }
        set { currentLocationPoint = value; }
    }

    #endregion

    public void GotoInterestPoint(AbstractLocationPoint interestPoint)
    {
        // GotoDestinationPoint sets DestinationLocationId to -1, so the id has to be written after
        // this call; swapping the two lines would lose the interest point.
        GotoDestinationPoint(interestPoint.WorldCoords);
        PlayerManager.Inst.Profile.DestinationLocationId = interestPoint.LocationId;

        if (GetTravelController())
        {
            // This runs after GotoDestinationPoint has already set up the panel for custom
            // coordinates, so the point-of-interest setup is applied last.
            travelController.ExteriorTravelInfoPanel.SetupPointOfInterest(interestPoint);
        }
    }

    public void GotoDestinationPoint(WorldCoords destination)
    {
        // Any running cruise is cancelled and its interrupt flag is cleared before the new
        // destination takes over.
        if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising(false);
        }
        PlayerManager.Inst.Airship.CruisingProcesser.ResetCruisingShipUIIndicator();
        if (PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();
        }
        // Clear interest point.
        PlayerManager.Inst.Profile.DestinationLocationId = -1;
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(destination);
        PlayerManager.Inst.Profile.DestinationCoords = destination;
        
        if (GetTravelController())
        {
            travelController.ExteriorTravelInfoPanel.SetupCustomWorldCoords(destination);
            travelController.ExteriorTravelInfoPanel.EnableExteriorTravelInfo(true);
        }
        
        AINavManager.Inst.DisableAllowManualCruising();
    }
    
    public void HoldOnShipVoyage()
    {
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(null);
    }
    
    public void SetShipDestToForwardForManualCruising()
    {
        // Picks a point 2000 units ahead of the ship in scene space, then adds that offset to the
        // world origin coordinates so it becomes a WorldCoords value.
        var vectorForward = PlayerManager.Inst.Airship.GetPlayerShip().transform.position + PlayerManager.Inst.Airship.GetPlayerShip().transform.forward * 2000f;
        var iRelative = WorldOriginManager.worldCoords;
        iRelative += vectorForward;
        iRelative.ValidateTilePosition();
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(iRelative);
    }

    public void ContinueShipVoyage()
    {
        // With saved coordinates, manual control is dropped and the voyage is re-issued through
        // the Goto methods, which also refresh the profile and the panel.
        if(PlayerManager.Inst.Profile.DestinationCoords != null)
        {
            PlayerManager.Inst.Input.CancelManualControl();
        
            WorldMap.OverrideIsPauseOnContinueShipYoyageFromBattle();

            if (PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint)
            {
                PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();
            }

            // An id above -1 means the voyage was aimed at a location point rather than at raw
            // coordinates.
            if(PlayerManager.Inst.Profile.DestinationLocationId > -1)
            {
                bool hasTravelController = GetTravelController();
                // If no travel controller is available or the saved id no longer resolves to a
                // location, the saved coordinates are used instead.
                var interestPoint = hasTravelController ? travelController.GetLocationById(PlayerManager.Inst.Profile.DestinationLocationId) : null;
                if(interestPoint != null)
                {
                    GotoInterestPoint(interestPoint);
                }
                else
                {
                    GotoDestinationPoint(PlayerManager.Inst.Profile.DestinationCoords.Value);
                }
            }
            else
            {
                GotoDestinationPoint(PlayerManager.Inst.Profile.DestinationCoords.Value);
            }
        }
        else
        {
            // DestinationCoords is null here, so this clears the ship's destination in the same
            // way as HoldOnShipVoyage.
            PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(PlayerManager.Inst.Profile.DestinationCoords);
        }
    }

    public void UpdateWorldMoveDestinationPoint(Vector3 vector)
    {
        // Requires a current destination, because Value on an empty one throws. The vector's x and
        // z are subtracted: for example, (100, 5, -50) moves currentCoordinate by (-100, +50).
        var currentDestination = PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetDestinationPos().Value;
        currentDestination.currentCoordinate -= new Vector2(vector.x, vector.z);
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(currentDestination);
        PlayerManager.Inst.Profile.DestinationCoords = currentDestination;
    }

    public void ResetVoyageDestination()
    {
        // Both saved parts are cleared before the world map refetches its voyage data.
        PlayerManager.Inst.Profile.DestinationCoords = null;
        PlayerManager.Inst.Profile.DestinationLocationId = -1;
        WorldMap.FetchVoyageData();
    }

    /// <summary>
    /// Caches the controller on the first successful lookup and retries while it is still null;
    /// returns whether one is available.
    /// </summary>
    private bool GetTravelController()
    {
        if (travelController == null)
        {
            travelController = SceneController.Inst.GetGameController<TravelController>();
        }

        return travelController != null;
    }
}
