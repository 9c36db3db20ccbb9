/*
 * Shows the current voyage's destination, distance and ETA on the world map, with a pause/resume
 * button. The destination comes either from map location data or directly from a location point;
 * when data is set, it takes priority for distance and ETA. Texts refresh about once per second
 * and on state changes, but only while the panel is shown and the TRAVEL scene is active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
public class WorldMapTravelInfoPanel : MonoBehaviour
{
    public enum PanelState
    {
        None,
        Active,
        Pause,
    }

    [SerializeField] private UiTransitionComponent uiTransition;
    [SerializeField] private LocationInformation destinationInfo;
    [SerializeField] private TextMeshProUGUI etaTimeText;


    [SerializeField] private Image pauseButtonImage;
    [SerializeField, Header("Image Ref")] private Sprite pauseImage;
    [SerializeField] private Sprite resumeImage;
    [SerializeField] private Button pauseButton;

    private bool isActive;
    private PanelState state = PanelState.None;

    private BaseMap.MapLocationData cacheLocationData;
    private AbstractLocationPoint cacheLocationPoint;

    public void SetupPanel(WorldMap map, BaseMap.MapLocationData data)
    {
        cacheLocationData = data;
        cacheLocationPoint = data.refLocationPoint;
        
        if (cacheLocationPoint != null)
        {
            destinationInfo.SetupLocation(cacheLocationPoint);
            destinationInfo.SetLocationIcon(IconSpriteManager.Inst.GetMapIcon(cacheLocationPoint));
        }
        else
        {
            destinationInfo.SetUnknownLocation(data.worldCoords);
        }
        
        // Old listeners are removed so repeated setups don't stack several pause handlers.
        pauseButton.onClick.RemoveAllListeners();
        pauseButton.onClick.AddListener(() =>
        {
            map.PauseResumeVoyage();
        });
    }

    public void SetupPanelWithLocationPoint(AbstractLocationPoint locationPoint)
    {
        cacheLocationPoint = locationPoint;
        // Clearing the data makes distance and ETA come from the location point.
        cacheLocationData = null;
        destinationInfo.SetupLocation(locationPoint);
        destinationInfo.SetLocationIcon(IconSpriteManager.Inst.GetMapIcon(locationPoint));
        SetPanelState(PanelState.Pause);
    }

    public void SetPanelState(PanelState in_state)
    {
        if(state == in_state) { return; }
        state = in_state;
        // Active shows the pause icon and Pause shows the resume icon; None leaves the sprite as
        // it is.
        switch(state)
        {
            case PanelState.Active:
                pauseButtonImage.sprite = pauseImage;
                break;
            case PanelState.Pause:
                pauseButtonImage.sprite = resumeImage;
                break;
        }
        UpdateTravelInfoText();
    }

    public void PlayTransitionIn()
    {
        uiTransition.PlayTransitionIn(null, true);
        // isActive is set before the state change so that change's text refresh is not skipped;
        // PlayTransitionOut clears it first, so no refresh runs there.
        isActive = true;
        SetPanelState(PanelState.Active);
    }

    public void PlayTransitionOut()
    {
        uiTransition.PlayTransitionOut();
        isActive = false;
        SetPanelState(PanelState.None);
    }

    private float updateTextInterval;
    private void Update()
    {
        // Counts down in unscaled time; since it starts at 0, the first frame refreshes at once,
        // then about every second.
        updateTextInterval -= Time.unscaledDeltaTime;
        if (updateTextInterval <= 0)
        {
            UpdateTravelInfoText();
            updateTextInterval = 1f;
        }
    }

    private void UpdateTravelInfoText()
    {
        if (!isActive || SceneManager.GetActiveScene().name != "TRAVEL") { return; }
        UpdateETAText();
        if (cacheLocationData != null)
        {
            destinationInfo.SetDistance(WorldMap.GetDistance(cacheLocationData));
        }
        else if(cacheLocationPoint != null)
        {
            destinationInfo.SetDistance(cacheLocationPoint.PlayerDistance);
        }
    }

    private void UpdateETAText()
    {
        if(state == PanelState.Pause)
        {
            // While paused, the ETA is replaced by the localized on-hold message in the tomato
            // style.
            etaTimeText.SetText("<style=\"tomato\">(" + LocalizationManager.Inst.GetLocalizedValue("travel_onhold") + ")</style>");
            return;
        }
        if (cacheLocationData != null)
        {
            etaTimeText.SetText(WorldMap.GetEtaText(cacheLocationData)); 
        }
        else if (cacheLocationPoint != null)
        {
            etaTimeText.SetText(WorldMap.GetEtaText(cacheLocationPoint));
        }
    }
}
