/*
 * Shows the detail panel for one selected map location. SetupLocation fills the shared detail
 * view, the interaction buttons and the port tracking image from a location point. The watch
 * button aims the travel camera's binocular view at that location. UpdateActionButtonState
 * refreshes both the destination pin and the interaction buttons, and transitioning out also
 * transitions out all action buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using static BaseMap;

public class InteractionLocationDetailPanel : MonoBehaviour
{
    /// <summary>
    /// Fixed camera target heights for the watch button. Ports use portHigh and every other
    /// location type uses shipHigh; only x and z come from the location.
    /// </summary>
    const float portHigh = -2427f;
    const float shipHigh = 0;

    [SerializeField] private UiTransitionComponent uiTransitionComponent;

    [SerializeField] private LocationDetailPanel   locationDetail;
    [SerializeField] private Button                backButton;
    [SerializeField] private Button                watchButton;
    [SerializeField] private Image                 emblem;
    [SerializeField] private GameObject            pinLoop;

    [SerializeField] private LocationInteractionButtonPanel locationInteractionPanel;
    [SerializeField] private PortTrackingImage     portTrackingImg;
    private MapLocationData                        locationData;
    private AbstractLocationPoint                  refLocationPoint;
    public AbstractLocationPoint                   CurrentLocationPoint
    {
        get { return refLocationPoint; }
        set { refLocationPoint =  value; }
    }

    private Sprite playerPinSprite = null;

    private Sprite encounterTargetSprite = null;

    private bool showingPin = false;

    public void Start()
    {
        pinLoop.SetActive(false);

        // Reads refLocationPoint when clicked, so the camera follows whichever location the latest
        // SetupLocation set.
        watchButton.onClick.AddListener(() => {
            TravelCamera cam = (TravelCamera)CameraManager.Inst.GetGameModeCamera(AbstractGameModeController.GameMode.TRAVEL);

            Vector3 worldPos = WorldOriginManager.GetScenePosFromWorldCoords(refLocationPoint.WorldCoords);

            if(refLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
            {
                worldPos = new Vector3(worldPos.x, portHigh, worldPos.z);
            }
            else
            {
                worldPos = new Vector3(worldPos.x, shipHigh, worldPos.z);
            }

            cam.BinocularLookAt(worldPos);
        });  
    }
      
    public void SetupLocation(AbstractLocationPoint locationPoint, UnityEngine.Events.UnityAction clickActionCallback)
    {
        refLocationPoint = locationPoint;           
        playerPinSprite = null;
        encounterTargetSprite = null;

        locationData = new BaseMap.MapLocationData(refLocationPoint);
        locationDetail.SetupPanel(locationData);
        locationDetail.HideTracking();

        locationInteractionPanel.InitLocationInterctionButton(refLocationPoint, clickActionCallback);

        // Ports set the tracked port id, and any other location turns port tracking off.
        if(refLocationPoint is PortLocationPoint)
        {
            portTrackingImg.PortId = refLocationPoint.BaseId;
        }
        else
        {
            portTrackingImg.SetPortIsTracking(false);
        }
    }

    /// <summary>
    /// Adds to the existing listeners, so each call stacks another callback on the back button.
    /// </summary>
    public void SetBackButtonListener(UnityEngine.Events.UnityAction callback)
    {
        backButton.onClick.AddListener(callback);
    }

    public void UpdateActionButtonState()
    {
        UpdatePinLocation();
        locationInteractionPanel.UpdateActionButtonState();
    }

    /// <summary>
    /// Shows pinLoop only when this location is the player's destination. The early returns skip
    /// SetActive when the object and showingPin already agree. If they disagree, the state is
    /// applied again.
    /// </summary>
    private void UpdatePinLocation()
    {
        if (refLocationPoint == null)
        {
            return;
        }
        if (refLocationPoint.LocationId == PlayerManager.Inst.Profile.DestinationLocationId)
        {
            if (pinLoop.activeSelf && showingPin)
            {
                return;
            }
            else
            {
                pinLoop.SetActive(true);
                showingPin = true;
            }
        }
        else
        {
            if (!pinLoop.activeSelf && !showingPin)
            {
                return;
            }
            else
            {
                pinLoop.SetActive(false);
                showingPin = false;
            }
        }
    }

    public bool IsStateTransitionIn()
    {
        return uiTransitionComponent.transitionState == UiTransitionState.In;
    }

    public void PlayTransitionIn()
    {
        uiTransitionComponent.PlayTransitionIn();
    }

    public void PlayTransitionOut() 
    {
        uiTransitionComponent.PlayTransitionOut();
        locationInteractionPanel.TransitionOutAllActionButtons();
    }
}
