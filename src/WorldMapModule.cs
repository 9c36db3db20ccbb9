/*
 * Shows a zoomable, pannable world map in a UI frame, converts between shard/tile/coordinate world
 * positions and positions on the map container, and keeps keyed markers placed on it. Init builds
 * the zoom level list, fits the container to the frame's aspect ratio, clones one image per
 * partial map and jumps to a start zoom level; Update does nothing until Init has run. Each frame
 * Update re-fits on resize, drags the container while panning, follows a fixated marker and turns
 * scrolling into zoom steps. Zoom steps animate in a coroutine that re-clamps the container and
 * refreshes all markers on every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WorldMapModule : MonoBehaviour
{
    #region PARAMETER

    /// <summary>
    /// Selects the zoom key list, whether Start calls Init by itself, whether panning and scroll
    /// zoom are handled, and whether the world map image and label overlays are driven at all.
    /// </summary>
    [SerializeField, Header("Parameter")] private MapMode mapMode;

    #endregion

    #region SERIALFIELD

    /// <summary>
    /// Its rect size drives the frame fit, its pointer-over state gates panning, hover debug output
    /// and scroll zoom, and its world corners are the view that GetNoBoundaryPosition keeps covered
    /// by the map.
    /// </summary>
    [Header("Hook Object")] [SerializeField] private MouseOverCheckerUI mapRaycastArea;
    [SerializeField] private RectTransform mapContainer;
    /// <summary>
    /// Cloned once per PartialMapSetting in Init; the clones are activated, and the template itself
    /// is never changed.
    /// </summary>
    [SerializeField] private Image partialMapTemplate;
    [SerializeField] private RectTransform mapMarkerContainer;
    /// <summary>
    /// Only switched active or inactive by SetWorldMapActiveValue; its colour is read as the start
    /// opacity of a zoom animation but never written here.
    /// </summary>
    [SerializeField] private Image worldMapImage;

    /// <summary>
    /// Paired with partialMapList by index, so entry i sizes and places clone i in
    /// UpdatePartialMapRectTransform; the first entry also sizes the label and overlay containers
    /// in VoyagePlanner mode.
    /// </summary>
    [Header("Setup")] [SerializeField] private PartialMapSetting[] partialMapSetting;
    [SerializeField] private MapMarkerTypeSetting[] mapMarkerTypeSetting;
    [SerializeField] private ZoomSetting[] zoomSetting;

    /// <summary>
    /// Keys into zoomSetting, copied in order into runtimeZoomSetting. ZoomIn steps to the next
    /// index and ZoomOut to the previous one, so the order here is the scroll order. A key with no
    /// matching ZoomSetting puts null into the runtime list.
    /// </summary>
    [SerializeField] private string[] defaultZoomSetting;
    /// <summary>
    /// Index into runtimeZoomSetting that Init jumps to in VoyagePlanner mode; Debug mode always
    /// starts at index 0.
    /// </summary>
    [SerializeField] private int defaultZoomStartIndex;

    /// <summary>
    /// Used instead of defaultZoomSetting when mapMode is Minimap.
    /// </summary>
    [SerializeField] private string[] minimapZoomSetting;
    [SerializeField] private int minimapZoomStartIndex;

    [SerializeField] private RectTransform mainLabelContainer;
    [SerializeField] private Transform primaryLabelTextContainer;
    [SerializeField] private Transform secondaryLabelTextContainer;
    [SerializeField] private RectTransform mainOverlayContainer;
    [SerializeField] private CanvasGroup mainOverlayContainerCanvas;
    [SerializeField] private Transform criminalContainer;
    [SerializeField] private Transform lawContainer;

    [Header("Debug")] [SerializeField] private TextMeshProUGUI debugMapInfoText;
    [SerializeField] private TextMeshProUGUI debugMapCoordText;
    [SerializeField] private GameObject debugMouseHoverInfo;
    [SerializeField] private Image debugShardHighlight;
    [SerializeField] private Image debugTileHighlight;

    /// <summary>
    /// Each entry becomes a "CustomDebug" marker keyed by its array index when the populate methods
    /// run.
    /// </summary>
    [Header("DebugPoint")] [SerializeField]
    private WorldCoords[] debugCoords;

    #endregion

    #region CONST

    /// <summary>
    /// Compared with a location point's PlayerDistance when deciding whether a hidden non-port
    /// marker may be switched on.
    /// </summary>
    protected const float observationRange = 5000f;

    #endregion

    #region EVENT

    /// <summary>
    /// Raised on each panning frame, on every animated zoom frame, once more when a zoom finishes,
    /// and by ForceZoom.
    /// </summary>
    public Action OnMapZoomingOrPanning;

    #endregion

    #region VARIABLE

    // world info
    private Vector2 oldFrameSize = Vector2.zero;
    /// <summary>
    /// Unscaled size of mapContainer after fitting the whole world into the frame; the zoom scale
    /// is applied on top of it.
    /// </summary>
    private Vector2 worldMapSizePixel = Vector2.zero;
    /// <summary>
    /// Half of worldMapSizePixel. Container-local positions have their origin at the map centre, so
    /// conversions add or subtract this to get pixels measured from the map's lower-left corner.
    /// </summary>
    private Vector2 worldCenter = Vector2.zero;

    /// <summary>
    /// These four sizes are recomputed together on every frame fit; each is in unscaled container
    /// pixels, and each level is a fixed fraction of the one above.
    /// </summary>
    private float shardSizePixel;
    private float pixelPerKm;
    private float tileSizePixel;
    private float coordSizePixel;

    // partial map info
    private List<Image> partialMapList = new List<Image>();

    // standard marker info
    public Dictionary<string, MapMarkerData> mapMarkerDict = new Dictionary<string, MapMarkerData>();
    /// <summary>
    /// While set and no zoom is animating, Update recentres the container on this marker every
    /// frame. Panning and most zoom focus choices clear it.
    /// </summary>
    private MapMarkerData fixatedMarker;

    // zoom info
    public List<ZoomSetting> runtimeZoomSetting = new List<ZoomSetting>();
    /// <summary>
    /// Changes only after a zoom has fully finished, so during an animation it still names the
    /// level being left.
    /// </summary>
    public int currentZoomIndex;
    /// <summary>
    /// Null means the map is not zoomed into a partial map; GetNoBoundaryPosition then bounds
    /// against the whole container instead of this image.
    /// </summary>
    private Image currentZoomPartialMap;
    /// <summary>
    /// Upper limit for the value GetClosestPartialMapToMouse compares; partial maps scoring above
    /// it cannot be picked when zooming in at the mouse.
    /// </summary>
    float partialMapSearchThreshold = 10000;

    // zoom animation info
    private Coroutine zoomCr;
    private AnimationCurve zoomEaseAnimation = AnimationCurve.EaseInOut(0, 0, 1, 1);
    /// <summary>
    /// Seconds of unscaled time for one zoom step.
    /// </summary>
    private float zoomDuration = 0.2f;

    // panning info
    private bool isPanning = false;
    /// <summary>
    /// Screen-space mouse position from the previous panning frame; the difference to the current
    /// one is the drag distance applied to the container.
    /// </summary>
    private Vector2 oldMousePos = Vector2.zero;
    private Vector3 panningDelta = Vector3.zero;

    // overlay info
    private List<TextMeshProUGUI> primaryLabelTexts = new List<TextMeshProUGUI>();
    private List<TextMeshProUGUI> secondaryLabelTexts = new List<TextMeshProUGUI>();
    private List<TextMeshProUGUI> overlayFactionTexts = new List<TextMeshProUGUI>();

    #endregion

    #region CONST

    /// <summary>
    /// Size of the whole world in km; its aspect ratio decides how the container fits the frame,
    /// and its width decides pixelPerKm.
    /// </summary>
    private Vector2 WORLDMAPSIZE_KM = new Vector2(11025f, 8100f);
    /// <summary>
    /// Shard index of the map's lower-left pixel origin: pixel shard column 0 is shard x -56 and
    /// row 0 is shard y -110. Added when converting pixels to coords and subtracted the other way.
    /// </summary>
    private Vector2Int SHARD_BIAS = new Vector2Int(-56, -110);

    #endregion

    /// <summary>
    /// Bit set of legend categories currently shown; Start resets it to All, and ToggleLegendType
    /// edits single bits.
    /// </summary>
    public LegendMarkerTypes currentDisplayLegendMarker;
    /// <summary>
    /// Chooses RefreshMapMarkerInEditor instead of RefreshMapMarker for every refresh and adds
    /// ScaleSizeDelta calls in RefreshAllMapMarkers.
    /// </summary>
    private bool isShipEditorStandalone;

    #region UNITY_LIFECYCLE

    private void Awake()
    {
        // Decided once by scene name at Awake, so loading this component in another scene takes
        // the normal marker path.
        if (SceneManager.GetActiveScene().name == "UserShipEditorStandAlone")
        {
            isShipEditorStandalone = true;
        }
    }

    private void Start()
    {
        currentDisplayLegendMarker = LegendMarkerTypes.All;

        // The debug hover and highlight objects exist in every mode but are only visible, and only
        // updated by Update, in Debug mode.
        debugMouseHoverInfo.SetActive(mapMode == MapMode.Debug);
        debugShardHighlight.gameObject.SetActive(mapMode == MapMode.Debug);
        debugTileHighlight.gameObject.SetActive(mapMode == MapMode.Debug);
        debugMapInfoText.gameObject.SetActive(mapMode == MapMode.Debug);
        debugMapCoordText.gameObject.SetActive(mapMode == MapMode.Debug);

        // Other modes wait for an outside Init call, and Update stays idle until then.
        if (mapMode == MapMode.Debug)
        {
            Init();
        }
    }

    /// <summary>
    /// Set at the very end of Init and cleared by DeInit; Update returns immediately while it is
    /// false.
    /// </summary>
    bool isInit;
    private BaseMap.EMode mode;
    private OverlayMode overlayMode = OverlayMode.Default;

    /// <summary>
    /// Switches between the label layer, the law overlay and the criminal overlay. Hidden and
    /// Default leave the law and criminal child containers as they were, since the parent overlay
    /// container is off anyway.
    /// </summary>
    public void SetOverlayMode(OverlayMode setMode)
    {
        overlayMode = setMode;

        switch (overlayMode)
        {
            case OverlayMode.Hidden:
                mainLabelContainer.gameObject.SetActive(false);
                mainOverlayContainer.gameObject.SetActive(false);
                break;
            case OverlayMode.Default:
                mainLabelContainer.gameObject.SetActive(true);
                mainOverlayContainer.gameObject.SetActive(false);
                break;
            case OverlayMode.Law:
                mainLabelContainer.gameObject.SetActive(false);
                mainOverlayContainer.gameObject.SetActive(true);
                lawContainer.gameObject.SetActive(true);
                criminalContainer.gameObject.SetActive(false);
                break;
            case OverlayMode.Criminal:
                mainLabelContainer.gameObject.SetActive(false);
                mainOverlayContainer.gameObject.SetActive(true);
                lawContainer.gameObject.SetActive(false);
                criminalContainer.gameObject.SetActive(true);
                break;
        }
    }

    public void Init()
    {
        // Zoom settings must exist before ForceZoom reads them, and the frame fit must run before
        // UpdatePartialMapRectTransform because it needs pixelPerKm.
        SetupRuntimeZoomSetting();
        CalculateFrameSizeUpdate();

        for (int i = 0; i < partialMapSetting.Length; i++)
        {
            Image obj = Instantiate(partialMapTemplate);
            obj.name = partialMapSetting[i].key;
            obj.gameObject.SetActive(true);
            obj.sprite = partialMapSetting[i].mapSprite;
            obj.rectTransform.SetParent(mapContainer);
            // Every clone is inserted at sibling index 1, so later clones end up before earlier
            // ones. With children [A, B], adding maps 1 and 2 gives [A, map2, map1, B], so earlier
            // settings draw on top.
            obj.rectTransform.SetSiblingIndex(1);
            obj.rectTransform.localScale = Vector3.one;

            partialMapList.Add(obj);
        }

        // Sizes and places the new clones at once; Update repeats this only when the frame size
        // changes.
        UpdatePartialMapRectTransform();

        // force zoom to init
        switch (mapMode)
        {
            case MapMode.Debug:
                ForceZoom(0);
                break;
            case MapMode.VoyagePlanner:
                SetOverlayMode(OverlayMode.Default);

                // VoyagePlanner needs at least one partial map; the label and overlay containers
                // are laid exactly over the first one so their texts line up with it.
                RectTransform firstPartialMapRT = partialMapList[0].rectTransform;

                mainLabelContainer.sizeDelta = firstPartialMapRT.sizeDelta;
                mainLabelContainer.anchoredPosition = firstPartialMapRT.anchoredPosition;

                mainOverlayContainer.sizeDelta = firstPartialMapRT.sizeDelta;
                mainOverlayContainer.anchoredPosition = firstPartialMapRT.anchoredPosition;

                // Texts are gathered including inactive ones, since UpdateAllOverlayElements turns
                // them on and off by opacity and must still reach hidden ones.
                primaryLabelTexts =
                    primaryLabelTextContainer.GetComponentsInChildren<TextMeshProUGUI>(true).ToList();
                secondaryLabelTexts =
                    secondaryLabelTextContainer.GetComponentsInChildren<TextMeshProUGUI>(true).ToList();
                overlayFactionTexts =
                    mainOverlayContainer.GetComponentsInChildren<TextMeshProUGUI>(true).ToList();

                // Applies the start level instantly, including scale, opacity, labels and marker
                // refresh, without an animation.
                ForceZoom(defaultZoomStartIndex);
                break;
            case MapMode.Minimap:
                SetOverlayMode(OverlayMode.Hidden);
                ForceZoom(minimapZoomStartIndex);
                break;
        }

        // Set last so that Update never runs against partially built state.
        isInit = true;
    }

    public void DeInit()
    {
        // Undoes Init so it can run again: zoom levels, partial map clones, markers and gathered
        // label lists are all dropped. The label objects themselves stay in the scene.
        runtimeZoomSetting.Clear();

        for (int i = partialMapList.Count - 1; i >= 0; --i)
        {
            Destroy(partialMapList[i].gameObject);
        }

        partialMapList.Clear();

        // Walks the dictionary backwards by position with ElementAt because RemoveMapMarker
        // deletes entries, which would break a foreach over the same dictionary.
        for (int i = mapMarkerDict.Count - 1; i >= 0; --i)
        {
            KeyValuePair<string, MapMarkerData> markerData = mapMarkerDict.ElementAt(i);
            RemoveMapMarker(markerData.Key);
        }

        primaryLabelTexts.Clear();
        secondaryLabelTexts.Clear();
        overlayFactionTexts.Clear();

        isInit = false;
    }

    /// <summary>
    /// Adds markers for the inspector debug points and for every scripted and random encounter,
    /// only in Debug mode. Keys are prefixed per source, so an existing key returns the existing
    /// marker instead of a second one.
    /// </summary>
    private void PopulateDebugMarkers()
    {
        if (mapMode == MapMode.Debug)
        {
            for (int i = 0; i < debugCoords.Length; i++)
            {
                WorldCoords wc = debugCoords[i];
                AddMapMarker("CustomDebug" + i, "DebugMarker", wc);
            }


            foreach (ScriptedEncounterData item in ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList)
            {
                // Location must hold exactly six numbers: shard x and y, tile x and y, then the
                // coordinate inside the tile; the first four are truncated to ints. Entries of any
                // other length get no marker.
                if (item.Location.Count == 6)
                {
                    AddMapMarker("ScriptedEncounter" + item.Encounterid, "DebugMarker",
                        new WorldCoords(new Vector2Int((int) item.Location[0], (int) item.Location[1]),
                            new Vector2Int((int) item.Location[2], (int) item.Location[3]),
                            new Vector2(item.Location[4], item.Location[5])));
                }
            }

            foreach (RandomEncounterData item in RandomEncounterDataManager.Inst.RandomEncounterDataList)
            {
                if (item.Location.Count == 6)
                {
                    AddMapMarker("RandomEncounter" + item.Encounterid, "DebugMarker",
                        new WorldCoords(new Vector2Int((int) item.Location[0], (int) item.Location[1]),
                            new Vector2Int((int) item.Location[2], (int) item.Location[3]),
                            new Vector2(item.Location[4], item.Location[5])));
                }
            }
        }
    }

    /// <summary>
    /// Same markers as PopulateDebugMarkers, but without the Debug mode check.
    /// </summary>
    private void PopulateMarkersInEditor()
    {
        for (int i = 0; i < debugCoords.Length; i++)
        {
            WorldCoords wc = debugCoords[i];
            AddMapMarker("CustomDebug" + i, "DebugMarker", wc);
        }


        foreach (ScriptedEncounterData item in ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList)
        {
            if (item.Location.Count == 6)
            {
                AddMapMarker("ScriptedEncounter" + item.Encounterid, "DebugMarker",
                    new WorldCoords(new Vector2Int((int) item.Location[0], (int) item.Location[1]),
                        new Vector2Int((int) item.Location[2], (int) item.Location[3]),
                        new Vector2(item.Location[4], item.Location[5])));
            }
        }

        foreach (RandomEncounterData item in RandomEncounterDataManager.Inst.RandomEncounterDataList)
        {
            if (item.Location.Count == 6)
            {
                AddMapMarker("RandomEncounter" + item.Encounterid, "DebugMarker",
                    new WorldCoords(new Vector2Int((int) item.Location[0], (int) item.Location[1]),
                        new Vector2Int((int) item.Location[2], (int) item.Location[3]),
                        new Vector2(item.Location[4], item.Location[5])));
            }
        }
    }

    private void SetupRuntimeZoomSetting()
    {
        runtimeZoomSetting.Clear();

        // Minimap mode reads its own key list; Debug and VoyagePlanner share the default list.
        string[] refDesignTemplate = mapMode == MapMode.Minimap ? minimapZoomSetting : defaultZoomSetting;

        for (int i = 0; i < refDesignTemplate.Length; i++)
        {
            string key = refDesignTemplate[i];
            ZoomSetting findSetting = Array.Find(zoomSetting, s => s.key == key);
            runtimeZoomSetting.Add(findSetting);
        }
    }

    #endregion

    /// <summary>
    /// Stores the display mode used by the legend and quest checks, then re-evaluates every
    /// marker's visibility under it.
    /// </summary>
    public void SwitchDisplayMode(BaseMap.EMode inMode)
    {
        mode = inMode;
        RefreshAllMapMarkers();
    }

    #region MARKER

    public MapMarkerData AddMapMarker(string key, string mapMarkerTypeKey, WorldCoords coords, float angle = 0)
    {
        // A repeated key returns the existing marker unchanged apart from resetting its pop
        // animation flag; the new type, coords and angle are ignored.
        if (mapMarkerDict.ContainsKey(key))
        {
            MapMarkerData returnData = mapMarkerDict[key];
            returnData.isAlreadyPlayPopAnimation = false;

            return returnData;
        }

        // MapMarkerTypeSetting is a struct, so Array.Find alone would return a default value for
        // an unknown key; checking Exists first lets an unknown type return null without creating
        // anything.
        MapMarkerTypeSetting? getSetting = Array.Exists(mapMarkerTypeSetting, d => d.key == mapMarkerTypeKey)
            ? Array.Find(mapMarkerTypeSetting, d => d.key == mapMarkerTypeKey)
            : (MapMarkerTypeSetting?) null;
        if (!getSetting.HasValue)
            return null;

        // The prefab clone is parented to the marker container and given scale 1 before the
        // refresh sets its real scale and position.
        RectTransform rt = Instantiate(getSetting.Value.prefab);
        rt.name = key;
        rt.SetParent(mapMarkerContainer);
        rt.localScale = Vector3.one;

        MapMarkerData data = new MapMarkerData(key, rt, getSetting.Value, this, coords, angle);
        mapMarkerDict.Add(key, data);

        // refresh sort order
        List<MapMarkerData> sortedList = mapMarkerDict.Values.ToList();
        // Markers are moved to the end of the sibling list in ascending sortOrder, so a higher
        // sortOrder draws on top. List.Sort is not stable, so markers with equal sortOrder may
        // swap their draw order.
        sortedList.Sort((x, y) => x.markerType.sortOrder.CompareTo(y.markerType.sortOrder));

        for (int i = 0; i < sortedList.Count; i++)
        {
            sortedList[i].refObject.SetAsLastSibling();
        }

        // The new marker is positioned immediately rather than waiting for the next zoom or
        // resize.
        if (isShipEditorStandalone)
        {
            RefreshMapMarkerInEditor(data);
        }
        else
        {
            RefreshMapMarker(data);
        }


        return data;
    }

    /// <summary>
    /// An unknown key does nothing; otherwise the marker's object is destroyed and its entry
    /// removed.
    /// </summary>
    public void RemoveMapMarker(string key)
    {
        if (mapMarkerDict.ContainsKey(key))
        {
            Destroy(GetMapMarker(key).refObject.gameObject);
            mapMarkerDict.Remove(key);
        }
    }

    /// <summary>
    /// An unknown key does nothing.
    /// </summary>
    public void EditMapMarker(string key, WorldCoords? newCoords = null, float? newAngle = null)
    {
        MapMarkerData data = GetMapMarker(key);
        if (data != null)
        {
            EditMapMarker(data, newCoords, newAngle);
        }
    }

    /// <summary>
    /// A null argument keeps the stored value, so a caller can change only the angle or only the
    /// coords; either way the marker is refreshed.
    /// </summary>
    public void EditMapMarker(MapMarkerData data, WorldCoords? newCoords = null, float? newAngle = null)
    {
        if (newCoords.HasValue)
            data.coords = newCoords.Value;

        if (newAngle.HasValue)
            data.angle = newAngle.Value;

        if (isShipEditorStandalone)
        {
            RefreshMapMarkerInEditor(data);
        }
        else
        {
            RefreshMapMarker(data);
        }
    }

    /// <summary>
    /// Returns null for an unknown key instead of throwing.
    /// </summary>
    public MapMarkerData GetMapMarker(string key)
    {
        if (!mapMarkerDict.ContainsKey(key))
            return null;

        MapMarkerData returnValue = mapMarkerDict[key];
        return returnValue == null ? null : returnValue;
    }

    /// <summary>
    /// Sets or clears one bit and refreshes all markers. With All, turning Quest off leaves every
    /// bit but Quest set, so quest-only markers hide while the others stay.
    /// </summary>
    public void ToggleLegendType(LegendMarkerTypes markerType, bool isOn)
    {
        if (isOn)
            currentDisplayLegendMarker |= markerType;
        else
            currentDisplayLegendMarker &= ~markerType;

        RefreshAllMapMarkers();
    }

    /// <summary>
    /// Decides a marker's visibility and then positions, rotates and scales it. Markers with a
    /// location button follow the legend, quest and proximity rules; quest guides follow the Quest
    /// flag; other markers are skipped while inactive. An early return leaves position and scale as
    /// they were.
    /// </summary>
    private void RefreshMapMarker(MapMarkerData data)
    {
        if (data.button != null && data.button.ReferenceLocationPoint != null)
        {
            // mark as quest
            bool isQuestMarker = data.button.IsQuestMarker;
            // Quest markers are always shown in Port mode, whatever the legend says.
            bool displayQuestMarker = currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.Quest) ||
                                       mode == BaseMap.EMode.Port;

            if (isQuestMarker)
            {
                if (displayQuestMarker)
                {
                    data.button.ChangeToQuestIcon();
                }
                else
                {
                    data.button.InitIcon(true);
                }
            }

            // toggle visibility
            bool isLegendLocationDisplay = IsLegendLocationDisplay(data.button.ReferenceLocationPoint);
            // A quest marker may be displayed through either the legend rule or the quest rule;
            // any other marker only through the legend rule.
            bool isDisplayable =
                !isQuestMarker ? isLegendLocationDisplay : isLegendLocationDisplay || displayQuestMarker;
            if (!isDisplayable)
            {
                data.button.gameObject.SetActive(false);
                return;
            }

            // Ports are always switched on once displayable and are dimmed until their BaseId is
            // in the player's visited list.
            if (data.button.ReferenceLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
            {
                data.button.gameObject.SetActive(true);
                bool playerVisitPort = PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList.Contains(
                    data.button.ReferenceLocationPoint.BaseId);
                data.button.SetButtonDimmed(!playerVisitPort);
            }
            else // enable disable by proximity
            {
                // activeInHierarchy is also false while any parent is inactive, for example while
                // the marker container is switched off, so such markers take the "off to on"
                // branch below.
                if (data.button.gameObject.activeInHierarchy) // from on to off
                {
                    if (data.button.ReferenceLocationPoint.CurrentState ==
                        AbstractLocationPoint.LocationStates.HIDDEN)
                    {
                        data.button.gameObject.SetActive(false);
                        return;
                    }
                }
                else // from off to on
                {
                    // Beyond observationRange the marker stays off and keeps its last position,
                    // scale and rotation.
                    if (data.button.ReferenceLocationPoint.PlayerDistance < observationRange)
                    {
                        data.button.gameObject.SetActive(true);
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        else if (data.questGuide != null)
        {
            // Quest guides show when the Quest legend bit is set or the display mode is Port, and
            // hide otherwise.
            if (!(currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.Quest) || mode == BaseMap.EMode.Port))
            {
                data.questGuide.gameObject.SetActive(false);
                return;
            }
            else
            {
                data.questGuide.gameObject.SetActive(true);
            }
        }
        else
        {
            // Markers without a button or quest guide are not repositioned while inactive.
            if (!data.refObject.gameObject.activeInHierarchy)
                return;
        }

        // A marker type without lineOrigin is a plain icon: it is placed at its coords and rotated
        // by its stored angle around the z axis.
        if (string.IsNullOrEmpty(data.markerType.lineOrigin))
        {
            data.refObject.localEulerAngles = new Vector3(0, 0, data.angle);
            data.refObject.position = WorldCoordsToPosition(data.coords, PositionType.WorldPosition);
        }
        else
        {
            // lineOrigin is the key of another marker in mapMarkerDict, not a type key; the two
            // markers' positions define a line.
            MapMarkerData targetData = mapMarkerDict[data.markerType.lineOrigin];
            if (targetData != null)
            {
                // Preview lines are anchored at the origin marker and drawn toward this marker's
                // coords; the line component receives the world-coords distance from the player's
                // ship to this marker, the local direction vector, the drawn length and the
                // container scale.
                if (data.refObject.TryGetComponent(out PreviewLineWithDatail previewLine))
                {
                    data.refObject.position = WorldCoordsToPosition(targetData.coords, PositionType.WorldPosition);

                    // This distance is measured in world coordinates between the player ship and
                    // the marker, not in map pixels.
                    float previewLineDistance = WorldCoords.Distance(
                        WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip()
                            .Position()), data.coords);
                    Vector2 targetPosition = WorldCoordsToPosition(data.coords, PositionType.LocalPosition);
                    Vector2 startPosition = data.refObject.localPosition;
                    // With retainRelativeSize the pixel length is multiplied by the container
                    // scale, which balances the 1/scale applied to localScale at the end of this
                    // method.
                    float dist = data.markerType.retainRelativeSize
                        ? Vector2.Distance(targetPosition, startPosition) * mapContainer.localScale.x
                        : Vector2.Distance(targetPosition, startPosition);

                    previewLine.SetupPreviewLineWithDetail(previewLineDistance,
                        targetPosition - startPosition, dist,
                        mapContainer.localScale.x);
                }
                else
                {
                    // Other line markers sit at their own coords and point toward the origin
                    // marker.
                    data.refObject.position = WorldCoordsToPosition(data.coords, PositionType.WorldPosition);
                    Vector2 targetPosition = WorldCoordsToPosition(targetData.coords, PositionType.LocalPosition);
                    Vector2 startPosition = data.refObject.localPosition;

                    // LookRotation with forward along z and the target direction as up turns the
                    // object so that its local up axis points at the target.
                    data.refObject.localRotation = Quaternion.LookRotation(new Vector3(0, 0, 1),
                        targetPosition - startPosition);

                    // Only the height changes: it becomes the distance to the target, so the line
                    // reaches it. For example, a distance of 100 at container scale 4 with
                    // retainRelativeSize gives a height of 400.
                    data.refObject.sizeDelta = new Vector2(data.refObject.sizeDelta.x,
                        data.markerType.retainRelativeSize
                            ? Vector2.Distance(targetPosition, startPosition) * mapContainer.localScale.x
                            : Vector2.Distance(targetPosition, startPosition));
                }
            }
        }

        // Dividing by the container's x scale keeps the marker's size steady while zooming: at
        // scale 4 and type scale 1 its localScale becomes 0.25. Without the flag the marker grows
        // and shrinks with the map.
        if (data.markerType.retainRelativeSize)
        {
            float inverseScale = 1 / mapContainer.localScale.x;
            data.refObject.localScale = Vector3.one * inverseScale * data.markerType.scale;
        }
        else
        {
            data.refObject.localScale = Vector3.one * data.markerType.scale;
        }
    }

    /// <summary>
    /// Ship editor variant of RefreshMapMarker: quest display depends only on the legend bit, ports
    /// and other points are both switched on once displayable with no visited or proximity check,
    /// and line markers are never given preview line handling.
    /// </summary>
    private void RefreshMapMarkerInEditor(MapMarkerData data)
    {
        if (data.button != null && data.button.ReferenceLocationPoint != null)
        {
            // mark as quest
            bool isQuestMarker = data.button.IsQuestMarker;
            bool displayQuestMarker = currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.Quest);

            if (isQuestMarker)
            {
                if (displayQuestMarker)
                {
                    data.button.ChangeToQuestIcon();
                }
                else
                {
                    // Passes false where the normal refresh path passes true.
                    data.button.InitIcon(false);
                }
            }

            // toggle visibility
            bool isLegendLocationDisplay = IsLegendLocationDisplay(data.button.ReferenceLocationPoint);
            bool isDisplayable =
                !isQuestMarker ? isLegendLocationDisplay : isLegendLocationDisplay || displayQuestMarker;
            if (!isDisplayable)
            {
                data.button.gameObject.SetActive(false);
                return;
            }

            // Both branches switch the marker on, so displayable markers always show in this path.
            if (data.button.ReferenceLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
            {
                data.button.gameObject.SetActive(true);
            }
            else
            {
                data.button.gameObject.SetActive(true);
            }
        }
        else if (data.questGuide != null)
        {
            if (!currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.Quest))
            {
                data.questGuide.gameObject.SetActive(false);
                return;
            }
            else
            {
                data.questGuide.gameObject.SetActive(true);
            }
        }
        else
        {
            if (!data.refObject.gameObject.activeInHierarchy)
                return;
        }

        // Unlike the normal path, every marker is placed at its own coords before rotation,
        // including line markers.
        data.refObject.position = WorldCoordsToPosition(data.coords, PositionType.WorldPosition);

        if (string.IsNullOrEmpty(data.markerType.lineOrigin))
        {
            data.refObject.localEulerAngles = new Vector3(0, 0, data.angle);
        }
        else
        {
            MapMarkerData targetData = mapMarkerDict[data.markerType.lineOrigin];
            if (targetData != null)
            {
                Vector2 targetPosition = WorldCoordsToPosition(targetData.coords, PositionType.LocalPosition);
                Vector2 startPosition = data.refObject.localPosition;

                data.refObject.localRotation = Quaternion.LookRotation(new Vector3(0, 0, 1),
                    targetPosition - startPosition);

                data.refObject.sizeDelta = new Vector2(data.refObject.sizeDelta.x,
                    data.markerType.retainRelativeSize
                        ? Vector2.Distance(targetPosition, startPosition) * mapContainer.localScale.x
                        : Vector2.Distance(targetPosition, startPosition));
            }
        }

        if (data.markerType.retainRelativeSize)
        {
            float inverseScale = 1 / mapContainer.localScale.x;
            data.refObject.localScale = Vector3.one * inverseScale * data.markerType.scale;
        }
        else
        {
            data.refObject.localScale = Vector3.one * data.markerType.scale;
        }
    }

    /// <summary>
    /// Called after every zoom frame, frame resize, legend toggle and mode switch; the ship editor
    /// path also rescales location icons after refreshing them.
    /// </summary>
    public void RefreshAllMapMarkers()
    {
        if (isShipEditorStandalone)
        {
            foreach (KeyValuePair<string, MapMarkerData> item in mapMarkerDict)
            {
                MapMarkerData data = item.Value;
                RefreshMapMarkerInEditor(data);

                if (data.button is MinimapLocationIcon location)
                {
                    location.ScaleSizeDelta();
                }
            }
        }
        else
        {
            foreach (KeyValuePair<string, MapMarkerData> item in mapMarkerDict)
            {
                MapMarkerData data = item.Value;
                RefreshMapMarker(data);
            }
        }
    }

    /// <summary>
    /// Lets every pursue ring image under a marker recompute its material parameters after a zoom
    /// or resize. Inactive children are not found, because GetComponentsInChildren is called
    /// without includeInactive.
    /// </summary>
    public void RefreshAllPursueRange()
    {
        foreach (KeyValuePair<string, MapMarkerData> item in mapMarkerDict)
        {
            PursueRingImage[] mats = item.Value.refObject.GetComponentsInChildren<PursueRingImage>();

            if (mats.Length != 0)
            {
                foreach (PursueRingImage mat in mats)
                {
                    mat.UpdateMaterialParam();
                }
            }
        }
    }

    /// <summary>
    /// Only markers whose button is a MinimapLocationIcon have a spawn range image to toggle;
    /// others are skipped.
    /// </summary>
    public void ToggleEncounterRange(bool isOn)
    {
        foreach (KeyValuePair<string, MapMarkerData> item in mapMarkerDict)
        {
            MapMarkerData data = item.Value;
            if (data.button is MinimapLocationIcon location)
            {
                location.spawnRangeImg.gameObject.SetActive(isOn);
            }
        }
    }

    #region HELPERS

    /// <summary>
    /// Legend filter for location markers. In Travel mode ports follow the Port bit, encounters
    /// need both a category bit and a scripted or random bit, and any other point type is shown. In
    /// every other mode only ports are shown.
    /// </summary>
    private bool IsLegendLocationDisplay(AbstractLocationPoint locationPoint)
    {
        if (mode == BaseMap.EMode.Travel)
        {
            if (locationPoint is PortLocationPoint)
            {
                return currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.Port);
            }
            else if (locationPoint is EncounterLocationPoint encounterLocationPoint)
            {
                // Stays false for an encounter that is neither scripted nor random, which hides it
                // under any category below.
                bool isEncounterTypeCorrect = false;

                if (encounterLocationPoint.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
                    isEncounterTypeCorrect =
                        currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.ScriptedEncounter);
                else if (encounterLocationPoint.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
                    isEncounterTypeCorrect = currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.RandomEncounter);

                // Checks run in order, so an encounter flagged BATTLE and HARVEST is governed by
                // the Fleet bit, not Harvestable. An encounter with none of the listed type flags
                // falls through to return true.
                if (encounterLocationPoint.EncounterType.HasFlag(
                        EncounterLocationPoint.EncounterTypes.BATTLE) ||
                    encounterLocationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE))
                {
                    return currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.Fleet) &&
                           isEncounterTypeCorrect;
                }
                else if (encounterLocationPoint.EncounterType.HasFlag(
                             EncounterLocationPoint.EncounterTypes.HARVEST))
                {
                    return currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.Harvestable) &&
                           isEncounterTypeCorrect;
                }
                else if (encounterLocationPoint.EncounterType.HasFlag(
                             EncounterLocationPoint.EncounterTypes.SPECTACLES))
                {
                    return currentDisplayLegendMarker.HasFlag(LegendMarkerTypes.Spectacle) &&
                           isEncounterTypeCorrect;
                }
            }

            return true;
        }
        else
        {
            if (locationPoint is PortLocationPoint)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    #endregion

    #endregion

    #region FRAME_SIZE

    /// <summary>
    /// Fits the whole world into the frame without distortion and derives every pixel size from
    /// that fit. For a 1920x1080 frame the frame is wider than the world's 1.361 ratio, so height
    /// wins: 1470x1080 px, pixelPerKm 0.1333, shard 6.667 px, tile 0.006667 px, and worldCenter
    /// (735, 540).
    /// </summary>
    private void CalculateFrameSizeUpdate()
    {
        Vector2 newSize = mapRaycastArea.RectTransform.rect.size;

        worldMapSizePixel = Vector2.zero;
        float newSizeRatio = newSize.x / newSize.y;
        float worldMapRatio = WORLDMAPSIZE_KM.x / WORLDMAPSIZE_KM.y;

        // A frame wider than the world keeps full height and leaves empty space at the sides; a
        // narrower frame keeps full width.
        if (newSizeRatio > worldMapRatio)
        {
            worldMapSizePixel.y = newSize.y;
            worldMapSizePixel.x = newSize.y * worldMapRatio;
            mapContainer.sizeDelta = worldMapSizePixel;
        }
        else
        {
            worldMapSizePixel.x = newSize.x;
            worldMapSizePixel.y = newSize.x / worldMapRatio;
            mapContainer.sizeDelta = worldMapSizePixel;
        }

        // A shard is 50 km, a shard holds 1000 tiles per side and a tile 50 coordinates per side,
        // so each size is a fixed fraction of the one above.
        pixelPerKm = worldMapSizePixel.x / WORLDMAPSIZE_KM.x;
        shardSizePixel = pixelPerKm * 50f;
        tileSizePixel = shardSizePixel / 1000;
        coordSizePixel = tileSizePixel / 50;

        worldCenter = worldMapSizePixel * 0.5f;
        // Stored so that Update can detect a resize by comparing against the current frame size.
        oldFrameSize = mapRaycastArea.RectTransform.rect.size;

        if (mapMode == MapMode.Debug)
        {
            debugMapInfoText.SetText($@"=====Map Info=====
worldMapSizePixel : {worldMapSizePixel}
worldMapSizeKm (constant) : {WORLDMAPSIZE_KM}
pixelPerKm : {pixelPerKm}
shardSizePixel : {shardSizePixel}
totalShard : {(worldMapSizePixel / shardSizePixel)}
tileSizePixel : {tileSizePixel}
coordSizePixel : {coordSizePixel}
worldCenter : {worldCenter}");
        }
    }

    /// <summary>
    /// Sizes each partial map clone from its km size and places it from its shard index; it must
    /// run after each frame fit, since pixelPerKm and worldCenter change.
    /// </summary>
    private void UpdatePartialMapRectTransform()
    {
        for (int i = 0; i < partialMapList.Count; i++)
        {
            Image img = partialMapList[i];
            img.rectTransform.sizeDelta = partialMapSetting[i].mapSizeKm *
                                          pixelPerKm;
            // Gives the local position of the shard's lower-left corner, measured from the map
            // centre.
            img.rectTransform.localPosition = WorldCoordsToPosition(
                new WorldCoords((Vector2) partialMapSetting[i].shard, Vector2.zero, Vector2.zero),
                PositionType.LocalPosition);

            // Moving by half its size makes the shard the image's lower-left corner, provided the
            // image pivot is centred.
            img.rectTransform.localPosition += (Vector3) img.rectTransform.sizeDelta * 0.5f;
        }
    }

    #endregion

    #region HOOK_FUNCTION

    /// <summary>
    /// Exposes the raycast area's object, for example to hook input or hover handlers onto the map.
    /// </summary>
    public GameObject GetClickableAreaObject()
    {
        return mapRaycastArea.gameObject;
    }

    /// <summary>
    /// Input System callback for the pan button. Minimap mode never pans.
    /// </summary>
    public void OnMapPanning(InputValue value)
    {
        if (mapMode == MapMode.Minimap)
            return;

        // A release ends panning even when the pointer has left the map, so a drag that ends
        // outside the frame does not leave panning stuck on.
        if (!value.isPressed)
        {
            isPanning = false;
        }

        // A press only starts panning inside the map; it also drops any fixated marker so the
        // follow logic in Update does not fight the drag.
        if (!mapRaycastArea.IsPointerOver())
            return;

        if (value.isPressed)
        {
            ClearFixated();

            isPanning = true;
            oldMousePos = Mouse.current.position.ReadValue();
        }
    }

    #endregion

    #region UPDATE

    /// <summary>
    /// Order each frame: re-fit on resize, pan, follow a fixated marker, then hover debug output
    /// and scroll zoom. Nothing runs before Init.
    /// </summary>
    private void Update()
    {
        if (!isInit)
            return;

        // Any change of the frame's rect size repeats the full fit: pixel sizes, partial map
        // rects, marker placement and pursue rings.
        if (oldFrameSize != mapRaycastArea.RectTransform.rect.size) // trigger per frame size update
        {
            CalculateFrameSizeUpdate();
            UpdatePartialMapRectTransform();
            RefreshAllMapMarkers();

            RefreshAllPursueRange();
        }

        if (mapMode != MapMode.Minimap)
        {
            if (isPanning) // background map panning
            {
                // Levels that forbid panning cancel an ongoing drag as soon as they become
                // current.
                if (GetRuntimeZoomSetting(currentZoomIndex).disablePanning)
                {
                    isPanning = false;
                }
                else
                {
                    Vector2 newMousePos = Mouse.current.position.ReadValue();
                    panningDelta = newMousePos - oldMousePos;
                    // The screen-space mouse delta is added to the container's world position and
                    // then clamped so the map keeps covering the view.
                    mapContainer.position = GetNoBoundaryPosition(mapContainer.position + panningDelta,
                        PositionType.WorldPosition,
                        PositionType.WorldPosition);

                    oldMousePos = newMousePos;
                    OnMapZoomingOrPanning?.Invoke();

                    OnMapZoomingOrPanning_Internal();
                }
            }
        }

        if (mapMode != MapMode.Debug)
        {
            // The fixated marker is followed outside Debug mode and only while no zoom is
            // animating, since the zoom coroutine sets the position itself.
            if (fixatedMarker != null)
            {
                if (zoomCr == null)
                {
                    // The marker's container-local position times the current zoom scale, negated,
                    // is the container position that puts the marker at the origin of the frame's
                    // space. For example, a marker at local (100, 50) at scale 4 gives (-400,
                    // -200) before clamping.
                    mapContainer.localPosition = GetNoBoundaryPosition(
                        WorldCoordsToPosition(fixatedMarker.coords, PositionType.LocalPosition) *
                        GetRuntimeZoomSetting(currentZoomIndex).GetZoomScale(pixelPerKm)
                        * -1, PositionType.LocalPosition, PositionType.LocalPosition);
                }
            }
        }

        if (mapRaycastArea.IsPointerOver())
        {
            if (mapMode == MapMode.Debug)
            {
                DebugDataPayload debugData;
                // The screen-space mouse position is converted as a world position.
                WorldCoords coords =
                    PositionToWorldCoords(Mouse.current.position.ReadValue(), PositionType.WorldPosition, out debugData);

                // Origins of the hovered shard and tile, used to place the highlight squares on
                // their lower-left corners.
                WorldCoords coordOrigin = new WorldCoords(coords.currentShard, Vector2Int.zero, Vector2.zero);
                WorldCoords tileOrigin = new WorldCoords(coords.currentShard, coords.currentTile, Vector2.zero);

                debugShardHighlight.rectTransform.sizeDelta = Vector2.one * shardSizePixel;
                debugShardHighlight.rectTransform.position =
                    WorldCoordsToPosition(coordOrigin, PositionType.WorldPosition);
                debugShardHighlight.rectTransform.localScale = mapContainer.localScale;

                debugTileHighlight.rectTransform.sizeDelta = Vector2.one * tileSizePixel;
                debugTileHighlight.rectTransform.position =
                    WorldCoordsToPosition(tileOrigin, PositionType.WorldPosition);
                debugTileHighlight.rectTransform.localScale = mapContainer.localScale;

                debugMouseHoverInfo.transform.position = Mouse.current.position.ReadValue();
                debugMapCoordText.SetText($@"<color=#00ff00>Shard Index : {coords.currentShard}</color>
<color=#00ff00>Tile Index : {coords.currentTile}</color>
<color=#00ff00>Coord Index : {coords.currentCoordinate:0}</color>
World Pixel : {debugData.worldPixel}
Shard Origin Local Pos: {debugData.shardOriginLocalPos:F2}
Shard Pixel : {debugData.shardPixel}
Tile Origin Local Pos: {debugData.tileOriginLocalPos:F2}
Tile Pixel : {debugData.tilePixel:F6}");
            }

            // zooming
            if (mapMode != MapMode.Minimap)
            {
                // One zoom step per frame with scroll input, in either direction; further scroll
                // frames are ignored while the zoom coroutine runs.
                float scrollDelta = Mouse.current.scroll.y.ReadValue();

                if (scrollDelta < 0)
                {
                    ZoomOut();
                }

                if (scrollDelta > 0)
                {
                    ZoomIn();
                }
            }
        }
    }

    #endregion

    #region DATA_QUERY

    /// <summary>
    /// Returns a container position adjusted so the bounding rect (the current partial map, or else
    /// the whole container) still covers the frame after the move. Local input and output are in
    /// mapRaycastArea's space.
    /// </summary>
    private Vector3 GetNoBoundaryPosition(Vector3 newPosition, PositionType inputPosType = PositionType.WorldPosition,
        PositionType outputPosType = PositionType.WorldPosition)
    {
        newPosition = inputPosType == PositionType.WorldPosition
            ? newPosition
            : mapRaycastArea.RectTransform.localToWorldMatrix.MultiplyPoint3x4(newPosition);

        // The move is expressed as an offset from the container's current position, so bounding
        // rect corners measured now can be shifted to where the move would put them.
        Vector3 worldMapOffset = newPosition - mapContainer.position;

        Vector3[] worldCorners = new Vector3[4];
        mapRaycastArea.RectTransform.GetWorldCorners(worldCorners);

        // outer rect
        Vector4 outerView = new Vector4(
            worldCorners[0].x, worldCorners[2].x,
            worldCorners[0].y, worldCorners[2].y);

        // if we zoom in to a partial map, move it to match outer rect
        if (currentZoomPartialMap != null)
        {
            // The corners are measured at the container's current scale, so callers set the scale
            // before asking for a position.
            currentZoomPartialMap.rectTransform.GetWorldCorners(worldCorners);
        }
        else // else fallback to infinite zooming
        {
            mapContainer.GetWorldCorners(worldCorners);
        }

        // inner rect + offset
        Vector4 innerView = new Vector4(
            worldCorners[0].x + worldMapOffset.x, worldCorners[2].x + worldMapOffset.x,
            worldCorners[0].y + worldMapOffset.y, worldCorners[2].y + worldMapOffset.y);

        // bind positions so outer rect is not bigger than inner rect
        float leftOffset = Mathf.Min(0, outerView.x - innerView.x);
        float rightOffset = Mathf.Max(0, outerView.y - innerView.y);
        float botOffset = Mathf.Min(0, outerView.z - innerView.z);
        float topOffset = Mathf.Max(0, outerView.w - innerView.w);

        // Example with the frame spanning x 0 to 1000: a shifted bounding rect from 50 to 1500
        // gives leftOffset -50 and rightOffset 0, so the position moves 50 left and the rect spans
        // 0 to 1450. When the rect is narrower than the frame, both offsets apply and their sum is
        // the shift.
        Vector3 outVector3 = new Vector3(leftOffset + rightOffset, botOffset + topOffset);

        newPosition += outVector3;

        return outputPosType == PositionType.WorldPosition
            ? newPosition
            : mapRaycastArea.RectTransform.worldToLocalMatrix.MultiplyPoint3x4(newPosition);
    }

    /// <summary>
    /// No range check: an index outside the runtime list throws.
    /// </summary>
    private ZoomSetting GetRuntimeZoomSetting(int zoomIndex)
    {
        return runtimeZoomSetting[zoomIndex];
    }

    /// <summary>
    /// Returns the partial map nearest the mouse whose score is within the threshold, or null. A
    /// mouse inside a map scores 0; ties keep the earlier map in the list.
    /// </summary>
    private Image GetClosestPartialMapToMouse(float threshold)
    {
        Image partialMap = null;

        float minDistance = float.MaxValue;

        foreach (Image img in partialMapList)
        {
            // The mouse is moved into the image's local space and its squared distance to the rect
            // is multiplied once by the x scale. For example, 30 local units outside at lossyScale
            // 2 gives 900 * 2 = 1800.
            float d = SqrDistanceToRectInLocalSpace(img.rectTransform.rect,
                img.rectTransform.worldToLocalMatrix
                    .MultiplyPoint3x4(Mouse.current.position.ReadValue())) * img.rectTransform.lossyScale.x;

            if (d <= threshold)
            {
                if (d < minDistance)
                {
                    minDistance = d;
                    partialMap = img;
                }
            }
        }

        return partialMap;
    }

    #endregion

    #region ZOOM

    /// <summary>
    /// Returns the point, in unscaled container-local space, that the target level should centre
    /// on, and sets or clears the fixated marker to match. Debug mode uses the mouse instead of a
    /// marker, and VoyagePlanner uses the mouse when no marker is fixated.
    /// </summary>
    private Vector2 GetZoomFocusLocalPos(int zoomIndex)
    {
        ZoomSetting setting = GetRuntimeZoomSetting(zoomIndex);

        Vector2 defaultVector = Vector2.zero;
        ZoomSetting.FocusOn focusOn = setting.focusOn;

        if (mapMode == MapMode.Debug && focusOn == ZoomSetting.FocusOn.MapMarker)
            focusOn = ZoomSetting.FocusOn.Mouse;

        if (mapMode == MapMode.VoyagePlanner && fixatedMarker == null)
            focusOn = ZoomSetting.FocusOn.Mouse;

        switch (focusOn)
        {
            case ZoomSetting.FocusOn.TrueCenter:
                defaultVector = Vector2.zero;
                ClearFixated();
                break;
            case ZoomSetting.FocusOn.FocusCoords:
                defaultVector = WorldCoordsToPosition(setting.focusCoords, PositionType.LocalPosition);
                ClearFixated();
                break;
            case ZoomSetting.FocusOn.Mouse:
                defaultVector =
                    mapContainer.worldToLocalMatrix.MultiplyPoint3x4(Mouse.current.position.ReadValue());
                ClearFixated();
                break;
            case ZoomSetting.FocusOn.MapMarker:
                // VoyagePlanner centres on whichever marker is already fixated; other modes look
                // up the level's focusMarkerKey, and that marker becomes fixated.
                MapMarkerData targetMarker = mapMode == MapMode.VoyagePlanner
                    ? fixatedMarker
                    : GetMapMarker(setting.focusMarkerKey);
                defaultVector =
                    WorldCoordsToPosition(targetMarker.coords, PositionType.LocalPosition);
                SetFixated(targetMarker);
                break;
            // Requires currentZoomPartialMap to be set, as ZoomIn and ForceZoom do for partial map
            // levels.
            case ZoomSetting.FocusOn.PartialMapCenter:
                defaultVector = mapContainer.worldToLocalMatrix.MultiplyPoint3x4(
                    currentZoomPartialMap.rectTransform.position);
                ClearFixated();
                break;
        }

        return defaultVector;
    }

    /// <summary>
    /// Returns the centre of the current partial map in container-local space whatever focusOn
    /// says, and drops the fixated marker. Requires currentZoomPartialMap to be set.
    /// </summary>
    private Vector2 GetZoomFocusPartialMapCenter(int zoomIndex)
    {
        ZoomSetting setting = GetRuntimeZoomSetting(zoomIndex);

        Vector2 defaultVector = Vector2.zero;
        ZoomSetting.FocusOn focusOn = setting.focusOn;

        defaultVector = mapContainer.worldToLocalMatrix.MultiplyPoint3x4(
            currentZoomPartialMap.rectTransform.position);
        ClearFixated();

        return defaultVector;
    }

    /// <summary>
    /// Steps one level forward. At the last index the clamp returns the same index and nothing
    /// happens: with three levels, index 2 + 1 clamps back to 2.
    /// </summary>
    public void ZoomIn()
    {
        int newZoomIndex = Mathf.Clamp(currentZoomIndex + 1, 0, runtimeZoomSetting.Count - 1);
        if (newZoomIndex == currentZoomIndex)
            return;

        // Requests arriving while a zoom animates are dropped, not queued.
        if (zoomCr != null)
            return;

        ZoomSetting setting = GetRuntimeZoomSetting(newZoomIndex);
        // Entering a partial map level picks the map to bound against: the one nearest the mouse
        // for mouse-focused levels, otherwise the first partial map. No partial map near enough
        // cancels the step.
        if (setting.inPartialMapZone)
        {
            if (setting.focusOn == ZoomSetting.FocusOn.Mouse)
            {
                Image closestPartialMap = GetClosestPartialMapToMouse(partialMapSearchThreshold);
                if (closestPartialMap == null)
                    return;

                currentZoomPartialMap = closestPartialMap;
            }
            else
            {
                currentZoomPartialMap = partialMapList[0];
            }
        }
        else
        {
            currentZoomPartialMap = null; // signal to infinity zoom out mode
        }

        StartZoomProcess(newZoomIndex);
    }

    /// <summary>
    /// Steps one level back. Staying inside the partial map zone keeps the current partial map;
    /// leaving it clears the partial map so the whole container bounds panning again.
    /// </summary>
    public void ZoomOut()
    {
        int newZoomIndex = Mathf.Clamp(currentZoomIndex - 1, 0, runtimeZoomSetting.Count - 1);
        if (newZoomIndex == currentZoomIndex)
            return;

        if (zoomCr != null)
            return;

        if (!GetRuntimeZoomSetting(newZoomIndex).inPartialMapZone)
        {
            currentZoomPartialMap = null; // signal to infinity zoom out mode
        }

        StartZoomProcess(newZoomIndex);
    }

    /// <summary>
    /// Stores the coroutine handle so further zoom requests are refused until it finishes.
    /// </summary>
    private void StartZoomProcess(int targetZoomIndex)
    {
        zoomCr = StartCoroutine(ZoomCoroutine(targetZoomIndex));
    }

    /// <summary>
    /// Applies a level instantly with the same steps as the last frame of ZoomCoroutine, then
    /// clears zoomCr. A target outside the partial map zone keeps whatever partial map was set
    /// before.
    /// </summary>
    public void ForceZoom(int targetZoomIndex)
    {
        ZoomSetting targetSetting = GetRuntimeZoomSetting(targetZoomIndex);

        if (targetSetting.inPartialMapZone)
        {
            currentZoomPartialMap = partialMapList[0];
        }

        float newMapSize = targetSetting.GetZoomScale(pixelPerKm);
        // The focus point times the new scale, negated, is the container position that puts that
        // point at the origin of the frame's space.
        Vector2 newPosition = GetZoomFocusLocalPos(targetZoomIndex) * newMapSize * -1;

        float worldOpacity = targetSetting.inPartialMapZone ? 0f : 1;
        float partialMapOpacity = targetSetting.inPartialMapZone ? 1 : 0;

        ZoomSetting.LabelSetting labelSetting = targetSetting.labelSetting;

        // apply
        mapContainer.localScale = Vector3.one * newMapSize;
        // The scale is set before this call so the boundary check measures corners at the new
        // size.
        mapContainer.localPosition = GetNoBoundaryPosition(newPosition, PositionType.LocalPosition,
            PositionType.LocalPosition);

        // World map first, then partial maps: both write the marker container's active state, and
        // the partial map call wins.
        SetWorldMapActiveValue(worldOpacity);
        SetPartialMapActiveValue(partialMapOpacity);
        UpdateAllOverlayElements(labelSetting);
        RefreshAllMapMarkers();
        RefreshAllPursueRange();

        // apply local data
        currentZoomIndex = targetZoomIndex;

        OnMapZoomingOrPanning?.Invoke();
        OnMapZoomingOrPanning_Internal();

        // finish
        zoomCr = null;
    }

    /// <summary>
    /// Animates from the current scale, position, opacities and labels to the target level's
    /// values, clamping and refreshing markers on every frame. The focus point is chosen once at
    /// the start, so fixation changes in GetZoomFocusLocalPos happen before the first frame.
    /// </summary>
    private IEnumerator ZoomCoroutine(int targetZoomIndex)
    {
        ZoomSetting prevSetting = GetRuntimeZoomSetting(currentZoomIndex);
        ZoomSetting newSetting = GetRuntimeZoomSetting(targetZoomIndex);

        // transform local
        float mapSizeSrc = mapContainer.localScale.x;
        // Source values are read from the live container and images, so a zoom started after
        // panning animates from where the map is now.
        float mapSizeDst = newSetting.GetZoomScale(pixelPerKm);

        Vector2 mapPosSrc = mapContainer.localPosition;
        Vector2 mapPosDst = GetZoomFocusLocalPos(targetZoomIndex) * mapSizeDst
                            * -1;

        // The world map's alpha is never written, so this start value stays whatever the image was
        // authored with.
        float worldOpacitySrc = worldMapImage.color.a;
        float worldOpacityDst = newSetting.inPartialMapZone ? 0f : 1;

        // The first partial map stands for all of them, since SetPartialMapActiveValue gives every
        // clone the same colour.
        float partialOpacitySrc = partialMapList[0].color.a;
        float partialOpacityDst = newSetting.inPartialMapZone ? 1 : 0f;

        ZoomSetting.LabelSetting labelSrc = prevSetting.labelSetting;
        ZoomSetting.LabelSetting labelDst = newSetting.labelSetting;

        var time = 0.0f;
        // Unscaled delta time keeps the zoom running while the game's time scale is 0. At 60
        // frames per second each frame adds about 0.0167 / 0.2 = 0.083, so the loop takes about 12
        // frames.
        while (time < 1.0f)
        {
            time = Mathf.Clamp01(time + Time.unscaledDeltaTime / zoomDuration);
            float easeTime = zoomEaseAnimation.Evaluate(time);

            float currentValue = Mathf.Lerp(mapSizeSrc, mapSizeDst, easeTime);
            float opacityValueWorld =
                Mathf.Lerp(worldOpacitySrc, worldOpacityDst, easeTime);
            float opacityValuePartial =
                Mathf.Lerp(partialOpacitySrc, partialOpacityDst, easeTime);

            // A fresh zeroed label setting is filled by interpolation each frame, so nothing
            // carries over from the previous frame.
            ZoomSetting.LabelSetting labelCurrent = new ZoomSetting.LabelSetting(0);
            labelCurrent.Lerp(labelSrc, labelDst, easeTime);

            // apply
            mapContainer.localScale = Vector3.one * currentValue;
            // The position is clamped against corners measured at the scale just set, which keeps
            // the view covered while shrinking.
            mapContainer.localPosition =
                GetNoBoundaryPosition(Vector2.Lerp(mapPosSrc, mapPosDst, easeTime), PositionType.LocalPosition,
                    PositionType.LocalPosition);

            SetWorldMapActiveValue(opacityValueWorld);
            SetPartialMapActiveValue(opacityValuePartial);
            UpdateAllOverlayElements(labelCurrent);
            RefreshAllMapMarkers();
            RefreshAllPursueRange();

            OnMapZoomingOrPanning?.Invoke();
            OnMapZoomingOrPanning_Internal();

            yield return null;
        }

        // Applies the exact end state once more at time 1 after the loop.
        time = 1.0f;

        {
            float easeTime = zoomEaseAnimation.Evaluate(time);

            float currentValue = Mathf.Lerp(mapSizeSrc, mapSizeDst, easeTime);
            float opacityValueWorld =
                Mathf.Lerp(worldOpacitySrc, worldOpacityDst, easeTime);
            float opacityValuePartial =
                Mathf.Lerp(partialOpacitySrc, partialOpacityDst, easeTime);

            ZoomSetting.LabelSetting labelCurrent = new ZoomSetting.LabelSetting(0);
            labelCurrent.Lerp(labelSrc, labelDst, easeTime);

            // apply
            mapContainer.localScale = Vector3.one * currentValue;
            mapContainer.localPosition =
                GetNoBoundaryPosition(Vector2.Lerp(mapPosSrc, mapPosDst, easeTime), PositionType.LocalPosition,
                    PositionType.LocalPosition);

            SetWorldMapActiveValue(opacityValueWorld);
            SetPartialMapActiveValue(opacityValuePartial);
            UpdateAllOverlayElements(labelCurrent);
            RefreshAllMapMarkers();
            RefreshAllPursueRange();
        }

        // apply local data
        currentZoomIndex = targetZoomIndex;

        // Listeners are notified only after currentZoomIndex names the new level.
        OnMapZoomingOrPanning?.Invoke();
        OnMapZoomingOrPanning_Internal();

        // finish
        zoomCr = null;
    }

    /// <summary>
    /// Opacity here also decides whether the partial maps exist at all. Anything not approximately
    /// zero keeps them and the marker container active, so markers are only shown while partial
    /// maps are visible.
    /// </summary>
    private void SetPartialMapActiveValue(float val)
    {
        // The colour is reset to white with the given alpha, so any tint set on the clones
        // elsewhere is overwritten.
        val = Mathf.Clamp01(val);

        Color grayscaleColor = new Color(1, 1, 1, val);
        bool isVisible = !Mathf.Approximately(val, 0f);


        foreach (Image img in partialMapList)
        {
            img.gameObject.SetActive(isVisible);
            img.color = grayscaleColor;
        }

        // Marker visibility is tied to partial map visibility.
        mapMarkerContainer.gameObject.SetActive(isVisible);
    }

    private void SetWorldMapActiveValue(float val)
    {
        // In Debug mode the world map image and marker container are left alone, so only the
        // partial map call controls markers.
        if (mapMode == MapMode.Debug)
            return;
        val = Mathf.Clamp01(val);

        bool isVisible = !Mathf.Approximately(val, 0f);

        worldMapImage.gameObject.SetActive(isVisible);
        // The marker container is hidden while the world map shows; callers then call
        // SetPartialMapActiveValue, which sets it again.
        mapMarkerContainer.gameObject.SetActive(!isVisible);
    }

    /// <summary>
    /// Only VoyagePlanner fills the label lists, so other modes return at once. Texts keep their
    /// RGB colour and only alpha changes.
    /// </summary>
    private void UpdateAllOverlayElements(ZoomSetting.LabelSetting labelSetting)
    {
        if (mapMode != MapMode.VoyagePlanner)
            return;

        Color partialMapLabelColor = Color.white;
        foreach (TextMeshProUGUI element in primaryLabelTexts)
        {
            // Texts with opacity at or below 0.01 are switched off instead of drawn transparent.
            element.gameObject.SetActive(labelSetting.primaryLayerOpacity > 0.01f);
            partialMapLabelColor = element.color;
            partialMapLabelColor.a = labelSetting.primaryLayerOpacity;
            element.color = partialMapLabelColor;

            element.transform.localScale = Vector3.one * labelSetting.primaryLayerScale;
        }

        foreach (TextMeshProUGUI element in secondaryLabelTexts)
        {
            element.gameObject.SetActive(labelSetting.secondaryLayerOpacity > 0.01f);
            partialMapLabelColor = element.color;
            partialMapLabelColor.a = labelSetting.secondaryLayerOpacity;
            element.color = partialMapLabelColor;

            element.transform.localScale = Vector3.one * labelSetting.secondaryLayerScale;
        }

        // main overlay
        mainOverlayContainerCanvas.alpha = labelSetting.factionOverlayOpacity;

        // Faction texts fade separately from the overlay container's own alpha and are not scaled.
        foreach (TextMeshProUGUI element in overlayFactionTexts)
        {
            element.gameObject.SetActive(labelSetting.factionTextOpacity > 0.01f);
            partialMapLabelColor = element.color;
            partialMapLabelColor.a = labelSetting.factionTextOpacity;
            element.color = partialMapLabelColor;
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Updates the range visuals only for markers whose object carries a MinimapLocationIcon that
    /// is currently showing its range indicator.
    /// </summary>
    private void OnMapZoomingOrPanning_Internal()
    {
        foreach (KeyValuePair<string, MapMarkerData> item in mapMarkerDict)
        {
            MapMarkerData data = item.Value;
            MinimapLocationIcon locationIcon = data.refObject.GetComponent<MinimapLocationIcon>();
            if (locationIcon != null && locationIcon.isShowingRangeIndicator)
            {
                locationIcon.UpdatePursueRangeVisual();
                locationIcon.UpdateInteractionRangeVisual();
                locationIcon.UpdateSpawnRangeVisual();
            }
        }
    }

    #endregion

    #region COORDINATE_CONVERSION

    /// <summary>
    /// An unknown key sets null, which has the same effect as ClearFixated.
    /// </summary>
    public void SetFixated(string markerKey)
    {
        MapMarkerData data = GetMapMarker(markerKey);
        SetFixated(data);
    }

    public void SetFixated(MapMarkerData marker)
    {
        fixatedMarker = marker;
    }

    public void ClearFixated()
    {
        fixatedMarker = null;
    }

    /// <summary>
    /// Convenience overload that discards the debug breakdown.
    /// </summary>
    public WorldCoords PositionToWorldCoords(Vector2 pos, PositionType inputPositionType = PositionType.WorldPosition)
    {
        DebugDataPayload dummy;
        return PositionToWorldCoords(pos, inputPositionType, out dummy);
    }

    /// <summary>
    /// Inverse of WorldCoordsToPosition. Local input is in container-local space, whose origin is
    /// the map centre; adding worldCenter gives pixels from the lower-left corner, which are split
    /// into shard, tile and coordinate by floor division.
    /// </summary>
    public WorldCoords PositionToWorldCoords(Vector2 pos, PositionType inputPositionType,
        out DebugDataPayload debugData)
    {
        if (inputPositionType == PositionType.WorldPosition)
        {
            // World input is mapped back through the container's transform, so the current zoom
            // and pan are taken out.
            pos = mapContainer.worldToLocalMatrix.MultiplyPoint3x4(pos);
        }

        Vector2 coordVectorPixel = pos + worldCenter;

        // With worldCenter (735, 540) and shard 6.667 px, local (10, -22) gives pixel (745, 518),
        // floor division gives (111, 77), and the bias turns that into shard (55, -33).
        Vector2Int currentShard = new Vector2Int(Mathf.FloorToInt(coordVectorPixel.x / shardSizePixel),
            Mathf.FloorToInt(coordVectorPixel.y / shardSizePixel)) + SHARD_BIAS;

        // The bias is removed again to find the shard's pixel origin; here (111, 77) * 6.667 =
        // (740, 513.3).
        Vector2 originPixel = ((Vector2) currentShard - (Vector2) SHARD_BIAS) * shardSizePixel;
        Vector2 posInsideShardPixel = coordVectorPixel - originPixel;

        Vector2Int currentTile = new Vector2Int(Mathf.FloorToInt(posInsideShardPixel.x / tileSizePixel),
            Mathf.FloorToInt(posInsideShardPixel.y / tileSizePixel));
        Vector2 tileOriginPixel = originPixel + (Vector2) currentTile * tileSizePixel;
        Vector2 posInsideTilePixel = coordVectorPixel - tileOriginPixel;

        // The coordinate is floored but kept as a float vector.
        Vector2 currentCoordinate = new Vector2(Mathf.Floor(posInsideTilePixel.x / coordSizePixel),
            Mathf.Floor(posInsideTilePixel.y / coordSizePixel));

        // The payload slots receive, in order: the pixel from the corner, the shard origin pixel,
        // the position inside the shard, the tile origin pixel and the position inside the tile.
        debugData = new DebugDataPayload(coordVectorPixel, originPixel, posInsideShardPixel, tileOriginPixel,
            posInsideTilePixel);
        return new WorldCoords(currentShard, currentTile, currentCoordinate);
    }

    /// <summary>
    /// Sums the shard, tile and coordinate pixel sizes, measured from the lower-left corner, then
    /// subtracts worldCenter to get container-local space. For example, shard (55, -33) with tile
    /// and coordinate 0 gives (111, 77) * 6.667 - (735, 540) = (5, -26.7).
    /// </summary>
    public Vector2 WorldCoordsToPosition(WorldCoords worldCoords, PositionType outputPositionType)
    {
        Vector2 currentShard = worldCoords.currentShard - SHARD_BIAS;
        Vector2 currentTile = worldCoords.currentTile;
        Vector2 currentCoordinate = worldCoords.currentCoordinate;

        Vector2 returnVector = (currentShard * shardSizePixel) + (currentTile * tileSizePixel) +
                               (currentCoordinate * coordSizePixel) - worldCenter;

        if (outputPositionType == PositionType.WorldPosition)
        {
            // World output is passed through the container's transform, so it includes the current
            // zoom and pan.
            returnVector = mapContainer.localToWorldMatrix.MultiplyPoint3x4(returnVector);
        }

        return returnVector;
    }

    /// <summary>
    /// Gives unscaled container pixels; at pixelPerKm 0.1333, 50 km gives 6.67, one shard.
    /// </summary>
    public float ConvertKmToPixel(float km)
    {
        return pixelPerKm * km;
    }

    #endregion

    #region ENUM

    public enum MapMode
    {
        Debug,
        VoyagePlanner,
        Minimap
    }

    /// <summary>
    /// Bit flags combined and tested with HasFlag by the legend logic.
    /// </summary>
    [Flags]
    public enum LegendMarkerTypes
    {
        None = 0,
        Port = 1 << 0,
        Fleet = 1 << 1,
        Harvestable = 1 << 2,
        Quest = 1 << 3,
        Spectacle = 1 << 4,
        ScriptedEncounter = 1 << 5,
        RandomEncounter = 1 << 6,

        /// <summary>
        /// Sets every bit, including unused ones, so HasFlag on All is true for every category.
        /// </summary>
        All = ~0,
    }

    /// <summary>
    /// Chooses between container-local coordinates and world (transform) coordinates in the
    /// conversion methods.
    /// </summary>
    public enum PositionType
    {
        LocalPosition,
        WorldPosition
    }

    public enum OverlayMode
    {
        Hidden,
        Default,
        Law,
        Criminal
    }

    #endregion

    #region STRUCT

    /// <summary>
    /// One zoom level: its target pixels per km, whether it lives inside a partial map, what it
    /// centres on, whether panning is allowed and how labels look at that level.
    /// </summary>
    [Serializable]
    public class ZoomSetting
    {
        public enum FocusOn
        {
            TrueCenter,
            FocusCoords,
            Mouse,
            MapMarker,
            PartialMapCenter,
        }

        [Serializable]
        public struct LabelSetting
        {
            public float primaryLayerOpacity;
            public float primaryLayerScale;

            public float secondaryLayerOpacity;
            public float secondaryLayerScale;
            public float factionOverlayOpacity;
            public float factionTextOpacity;

            /// <summary>
            /// Fills every field with one value; ZoomCoroutine starts from 0 before interpolating.
            /// </summary>
            public LabelSetting(float defaultVal)
            {
                primaryLayerOpacity = defaultVal;
                primaryLayerScale = defaultVal;
                secondaryLayerOpacity = defaultVal;
                secondaryLayerScale = defaultVal;
                factionOverlayOpacity = defaultVal;
                factionTextOpacity = defaultVal;
            }

            /// <summary>
            /// Writes the interpolated values into this instance. Since LabelSetting is a struct,
            /// calling it on a copy, such as a value read from a property, would leave the original
            /// unchanged.
            /// </summary>
            public void Lerp(LabelSetting a, LabelSetting b, float t)
            {
                this.primaryLayerOpacity = Mathf.Lerp(a.primaryLayerOpacity, b.primaryLayerOpacity, t);
                this.primaryLayerScale = Mathf.Lerp(a.primaryLayerScale, b.primaryLayerScale, t);
                this.secondaryLayerOpacity = Mathf.Lerp(a.secondaryLayerOpacity, b.secondaryLayerOpacity, t);
                this.secondaryLayerScale = Mathf.Lerp(a.secondaryLayerScale, b.secondaryLayerScale, t);
                this.factionOverlayOpacity = Mathf.Lerp(a.factionOverlayOpacity, b.factionOverlayOpacity, t);
                this.factionTextOpacity = Mathf.Lerp(a.factionTextOpacity, b.factionTextOpacity, t);
            }
        }

        public string key;
        /// <summary>
        /// Pixels per km the map should show at this level, independent of frame size.
        /// </summary>
        public float desiredPixelPerKm;

        [Multiline] public string comment;

        /// <summary>
        /// Partial map levels hide the world map, show the partial maps and markers, and bound
        /// panning by one partial map.
        /// </summary>
        public bool inPartialMapZone;
        public FocusOn focusOn;
        public WorldCoords focusCoords;
        public string focusMarkerKey;

        public bool disablePanning;
        public LabelSetting labelSetting;

        /// <summary>
        /// Turns the target density into a container scale for the current fit: desired 1.0 at
        /// pixelPerKm 0.1333 gives scale 7.5. A resize changes pixelPerKm, so the same level then
        /// yields a different scale.
        /// </summary>
        public float GetZoomScale(float mapPixelPerKm)
        {
            return desiredPixelPerKm / mapPixelPerKm;
        }
    }

    [Serializable]
    public class ZoomPreset
    {
        public string zoomSettingKey;
    }

    [Serializable]
    public class PartialMapSetting
    {
        public string key;
        public Sprite mapSprite;
        /// <summary>
        /// Multiplied by pixelPerKm to give the image's unscaled size.
        /// </summary>
        public Vector2 mapSizeKm;
        /// <summary>
        /// Shard whose lower-left corner the image's lower-left corner is placed on.
        /// </summary>
        public Vector2Int shard;
    }

    /// <summary>
    /// Runtime state of one placed marker: its instantiated object, type settings, position and
    /// angle, plus components found on the object's root when created.
    /// </summary>
    [Serializable]
    public class MapMarkerData
    {
        public string key;
        public RectTransform refObject;
        public MapMarkerTypeSetting markerType;
        public WorldCoords coords;
        public float angle;

        public WorldMapModule module;

        public CanvasGroup canvasGrp;
        public Animator animator;
        public LocationPointButton button;
        public QuestGuideLocation questGuide;
        public ClearAbleNotifyUI notify;

        public Animator popAnimator;
        /// <summary>
        /// Reset to false whenever AddMapMarker is called again for an existing key.
        /// </summary>
        public bool isAlreadyPlayPopAnimation;


        public MapMarkerData(string key, RectTransform refObject, MapMarkerTypeSetting markerType,
            WorldMapModule module, WorldCoords coords = new WorldCoords(), float angle = 0)
        {
            this.key = key;
            this.refObject = refObject;
            this.markerType = markerType;

            this.coords = coords;
            this.angle = angle;

            this.module = module;

            canvasGrp = refObject.GetComponent<CanvasGroup>();
            animator = refObject.GetComponent<Animator>();
            button = refObject.GetComponent<LocationPointButton>();
            // Location buttons get the marker key as their name and a reference back to this
            // module.
            if (button != null)
            {
                button.SetName(key);
                button.module = module;
            }

            notify = refObject.GetComponent<ClearAbleNotifyUI>();
            questGuide = refObject.GetComponent<QuestGuideLocation>();

            // A child animator is only looked up when the root has no Animator.
            if (animator == null)
            {
                popAnimator = refObject.GetComponentInChildren<Animator>();
            }

            isAlreadyPlayPopAnimation = false;
        }
    }

    [Serializable]
    public struct MapMarkerTypeSetting
    {
        public string key;
        public RectTransform prefab;
        public float scale;
        /// <summary>
        /// When set, the marker's scale is divided by the container scale so it keeps its size on
        /// screen while zooming, and line lengths are corrected to match.
        /// </summary>
        public bool retainRelativeSize;
        /// <summary>
        /// Higher values are placed later among the marker container's children and so draw on top.
        /// </summary>
        public int sortOrder;
        /// <summary>
        /// Key of another marker (not of a marker type) whose coords form the other end of a line;
        /// empty for a plain icon.
        /// </summary>
        public string lineOrigin;
    }
    
    /// <summary>
    /// Intermediate pixel values from PositionToWorldCoords, shown by the Debug mode hover text.
    /// </summary>
    public struct DebugDataPayload
    {
        public Vector2 worldPixel;
        public Vector2 shardOriginLocalPos;
        public Vector2 shardPixel;
        public Vector2 tileOriginLocalPos;
        public Vector2 tilePixel;
    
        public DebugDataPayload(Vector2 worldPixel, Vector2 shardOriginLocalPos, Vector2 shardPixel, Vector2 tileOriginLocalPos, Vector2 tilePixel)
        {
            this.worldPixel = worldPixel;
            this.shardOriginLocalPos = shardOriginLocalPos;
            this.shardPixel = shardPixel;
            this.tileOriginLocalPos = tileOriginLocalPos;
            this.tilePixel = tilePixel;
        }
    }

    #endregion

    #region MATH_STUFF

    /// <summary>
    /// Squared distance from a point to the nearest edge of a rect, 0 when the point is inside. For
    /// a rect from (0, 0) to (100, 50) and point (130, 20): dx = max(-130, 0, 30) = 30 and dy = 0,
    /// so the result is 900.
    /// </summary>
    private float SqrDistanceToRectInLocalSpace(Rect rect, Vector2 p)
    {
        float dx = Mathf.Max(rect.min.x - p.x, 0, p.x - rect.max.x);
        float dy = Mathf.Max(rect.min.y - p.y, 0, p.y - rect.max.y);
        return dx * dx + dy * dy;
    }

    #endregion
}
