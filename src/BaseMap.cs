/*
 * Shared world-map popup logic that owns five markers on a WorldMapModule: the ship indicator,
 * plus a line and a pin for each of a previewed and a confirmed destination. Init creates the
 * markers, and Update does nothing until it has run; DeInit tears them down and clears both
 * destinations. While the popup canvas is enabled in TRAVEL mode, Update moves the ship marker
 * every frame and refreshes the destination markers on a 0.1 s unscaled timer. Subclasses hook in
 * through the virtual update and display-mode methods.
 */
using Databox;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class BaseMap : BaseFullScreenPopup
{
    /// <summary>
    /// Static, so every BaseMap instance reads and writes the same preview and confirmed
    /// destinations; null hides the matching line and pin on the next interval update.
    /// </summary>
    protected static MapLocationData previewDestinationData;
    protected static MapLocationData confirmedDestinationData;
    [SerializeField] protected WorldMapModule mapModule;
    protected WorldMapModule.MapMarkerData shipIndicatorMarker;
    protected WorldMapModule.MapMarkerData previewLineMarker;
    [HideInInspector] public WorldMapModule.MapMarkerData previewPinMarker;
    protected WorldMapModule.MapMarkerData travelLineMarker;
    protected WorldMapModule.MapMarkerData travelPinMarker;
    const float INTERVAL_TIME = 0.1f;
    /// <summary>
    /// Starts at -1, so IntervalUpdate runs once per frame on the first eligible frames until the
    /// countdown climbs above zero. At 16 ms frames it gains about 0.084 per frame, which takes
    /// roughly 12 frames; after that it runs about every 0.1 s.
    /// </summary>
    float intervalCd = -1;
    public UiTransitionComponent MainUiTransition { get { return mainUiTransition; } }
    public bool isEditor;
    protected bool isInit;
    protected EMode mode;

    public virtual void Init()
    {

        if (SceneManager.GetActiveScene().name == "UserShipEditorStandAlone")
        {
            isEditor = true;
        }

        // AddMapMarker returns data whose refObject is used straight away to hide every marker
        // except the ship indicator; all markers start at default WorldCoords.
        shipIndicatorMarker = mapModule.AddMapMarker("Ship", "ShipIndicator", new WorldCoords(), 0);
        previewLineMarker = mapModule.AddMapMarker("PreviewLine", "PreviewLine", new WorldCoords(), 0);
        previewPinMarker = mapModule.AddMapMarker("PreviewPin", "Pin", new WorldCoords(), 0);
        travelLineMarker = mapModule.AddMapMarker("TravelLine", "TravelLine", new WorldCoords(), 0);
        travelPinMarker = mapModule.AddMapMarker("TravelPin", "Pin", new WorldCoords(), 0);
        previewLineMarker.refObject.gameObject.SetActive(false);
        previewPinMarker.refObject.gameObject.SetActive(false);
        travelLineMarker.refObject.gameObject.SetActive(false);
        travelPinMarker.refObject.gameObject.SetActive(false);

        mapModule.Init();
        // Set last, so Update skips all work until the markers exist.
        isInit = true;
    }

    public virtual void DeInit()
    {
        mapModule.DeInit();

        previewDestinationData = null;
        confirmedDestinationData = null;
        shipIndicatorMarker = null;
        previewLineMarker = null;
        previewPinMarker = null;
        travelLineMarker = null;
        travelPinMarker = null;
        isInit = false;
    }

    void Update()
    {
        if (isEditor)
        {
            return;
        }
        if (!isInit)
        {
            return;
        }

        // The gates run in order: editor scene, initialised, popup canvas enabled, TRAVEL game
        // mode. If any one fails, both the per-frame and the interval work are skipped and the
        // countdown stays frozen.
        if (!mainUiTransition.Canvas.enabled)
        {
            return;
        }

        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL)
        {
            return;
        }

        EveryFrameUpdate();

        // Unscaled time keeps the timer running while Time.timeScale is zero. Adding INTERVAL_TIME
        // rather than resetting keeps the average rate, so after a long hitch IntervalUpdate runs
        // on several following frames to catch up.
        intervalCd -= Time.unscaledDeltaTime;

        if (intervalCd > 0)
        {
            return;
        }

        intervalCd += INTERVAL_TIME;
        IntervalUpdate();
    }

    protected virtual void EveryFrameUpdate()
    {
        RefreshShipIndicatorMarker();
    }

    protected virtual void IntervalUpdate()
    {
        RefreshPreviewMarkers();
        RefreshTravelMarkers();
    }

    public bool IsCanvasActive()
    {
        // True only once the transition has fully reached In, so it is false while the popup is
        // transitioning in or out.
        return mainUiTransition.transitionState == UiTransitionState.In;
    }

    protected virtual void RefreshTravelMarkers()
    {
        if (confirmedDestinationData != null)
        {
            // Location-backed destinations are re-read each tick so the line and pin follow a
            // moving point; custom destinations with no refLocationPoint keep their stored
            // worldCoords.
            if (confirmedDestinationData.refLocationPoint != null)
            {
                confirmedDestinationData.worldCoords = confirmedDestinationData.refLocationPoint.WorldCoords;
            }

            // SetActive is called only when the state differs, which avoids repeat activation
            // calls every tick.
            if (!travelLineMarker.refObject.gameObject.activeSelf)
            {
                travelLineMarker.refObject.gameObject.SetActive(true);
            }

            if (!travelPinMarker.refObject.gameObject.activeSelf)
            {
                travelPinMarker.refObject.gameObject.SetActive(true);
            }

            mapModule.EditMapMarker(travelLineMarker, confirmedDestinationData.worldCoords);
            mapModule.EditMapMarker(travelPinMarker, confirmedDestinationData.worldCoords);
        }
        else
        {
            if (travelLineMarker.refObject.gameObject.activeSelf)
            {
                travelLineMarker.refObject.gameObject.SetActive(false);
            }

            if (travelPinMarker.refObject.gameObject.activeSelf)
            {
                travelPinMarker.refObject.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void RefreshPreviewMarkers()
    {
        if (previewDestinationData != null)
        {
            if (previewDestinationData.refLocationPoint != null)
            {
                previewDestinationData.worldCoords = previewDestinationData.refLocationPoint.WorldCoords;
            }

            if (!previewLineMarker.refObject.gameObject.activeSelf)
            {
                previewLineMarker.refObject.gameObject.SetActive(true);
            }

            if (!previewPinMarker.refObject.gameObject.activeSelf)
            {
                previewPinMarker.refObject.gameObject.SetActive(true);
            }

            mapModule.EditMapMarker(previewLineMarker, previewDestinationData.worldCoords);
            mapModule.EditMapMarker(previewPinMarker, previewDestinationData.worldCoords);
        }
        else
        {
            if (previewLineMarker.refObject.gameObject.activeSelf)
            {
                previewLineMarker.refObject.gameObject.SetActive(false);
            }

            if (previewPinMarker.refObject.gameObject.activeSelf)
            {
                previewPinMarker.refObject.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same as RefreshPreviewMarkers, but it drives only the pin; the preview line is neither shown
    /// nor hidden here.
    /// </summary>
    protected void RefreshPreviewMarkersInEditor()
    {
        if (previewDestinationData != null)
        {
            if (previewDestinationData.refLocationPoint != null)
            {
                previewDestinationData.worldCoords = previewDestinationData.refLocationPoint.WorldCoords;
            }

            if (!previewPinMarker.refObject.gameObject.activeSelf)
            {
                previewPinMarker.refObject.gameObject.SetActive(true);
            }
            mapModule.EditMapMarker(previewPinMarker, previewDestinationData.worldCoords);
        }
        else
        {
            if (previewPinMarker.refObject.gameObject.activeSelf)
            {
                previewPinMarker.refObject.gameObject.SetActive(false);
            }
        }
    }

    void RefreshShipIndicatorMarker()
    {
        var shipCoords = WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position());
        // The world Y rotation is negated for the marker angle, so a ship yaw of 90 degrees gives
        // a marker angle of -90.
        var shipAngle = -PlayerManager.Inst.Airship.GetPlayerShip().Rotation().eulerAngles.y;
        mapModule.EditMapMarker(shipIndicatorMarker, shipCoords, shipAngle);
    }

    /// <summary>
    /// Runs both updates immediately, bypassing the Update gates and the interval timer without
    /// changing intervalCd.
    /// </summary>
    public void ForceUpdateCall()
    {
        EveryFrameUpdate();
        IntervalUpdate();
    }

    public void SwitchDisplayMode(EMode inMode)
    {
        // mode is stored before OnSwitchDisplayMode so overrides see the new value, and the hook
        // runs before mapModule switches.
        mode = inMode;
        OnSwitchDisplayMode();
        mapModule.SwitchDisplayMode(mode);
    }

    protected virtual void OnSwitchDisplayMode()
    {

    }

    public class MapLocationData
    {
        public AbstractLocationPoint.LocationType type;
        public string name;
        public string des;
        public WorldCoords worldCoords;
        public AbstractLocationPoint refLocationPoint;
        public MapLocationData(AbstractLocationPoint locationPoint)
        {
            //setup data
            name = locationPoint.LocationName;
            type = locationPoint.Type;
            des = locationPoint.LocationDescription;
            worldCoords = locationPoint.WorldCoords;
            refLocationPoint = locationPoint;
        }

        /// <summary>
        /// Used for destinations that have no location point: type is UNKNOWN, des stays null and
        /// refLocationPoint is null, and LocationDetailPanel routes this case to
        /// CustomLocationDetailPanel.
        /// </summary>
        public MapLocationData(string in_name, WorldCoords in_worldCoords)
        {
            name = in_name;
            type = AbstractLocationPoint.LocationType.UNKNOWN;
            worldCoords = in_worldCoords;
            refLocationPoint = null;
        }
    }

    public enum EMode
    {
        None,
        Port,
        Travel,
    }
}
