/*
 * Runs the world-map popup. It keeps one location button per port or encounter on the map module,
 * the minimap and the side list. It turns location buttons into quest or item guide icons and adds
 * guide circles for quests and items. It lets the player preview a destination by clicking the map
 * or a list entry, then start, pause, resume or cancel the voyage. Init and DeInit bracket event
 * subscriptions, and OpenPopup and ClosePopup bracket each viewing. Shared marker keys join the
 * stores: "LocationName_BaseId" for locations, "ItemId|UUID" for item circles and
 * "QuestLineID|QuestID" for quest entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuestSystem;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

/// <summary>
/// Members used here without being declared, such as mapModule, isEditor, isInit,
/// previewDestinationData and confirmedDestinationData, come from BaseMap. IPointerClickHandler
/// makes the EventSystem route clicks on this object to OnPointerClick.
/// </summary>
public class WorldMap : BaseMap, IPointerClickHandler
{
    #region MEMBER VARIABLES
    // Constant String
    private const string KM_STRING = "metric_kilometer";
    /// <summary>
    /// Localization keys that CacheDistanceText turns into the unit suffixes returned by
    /// GetUnitText.
    /// </summary>
    private const string M_STRING = "metric_shortmeter";
    /// <summary>
    /// Prefab keys passed to mapModule.AddMapMarker. Ports use the first, and scripted or random
    /// encounters use the battle one.
    /// </summary>
    private const string LOCATIONBUTTON_PORT = "LocationButton_Port";
    private const string LOCATIONBUTTON_BATTLE = "LocationButton_Battle";

    // prefab reference
    [SerializeField]
    private ToggleGroup sideButtonToggleGroup;

    [Header("GUI")]
    [SerializeField] public MapLocationPanel mapLocationPanel;
    [SerializeField] private WorldMapTravelInfoPanel travelInfoPanel;
    [SerializeField] public WorldMapConfirmationPanel confirmationPanel;
    [SerializeField] private Toggle legendDropDown;
    [SerializeField] private RectTransform overlayToggleGrp;
    /// <summary>
    /// Each overlay toggle changes the map module overlay mode only when it is switched on.
    /// Listeners are added in Init and stripped in DeInit.
    /// </summary>
    [SerializeField] private Toggle overlayToggle1;
    [SerializeField] private Toggle overlayToggle2;
    [SerializeField] private Toggle overlayToggle3;

    [Header("Ref outside Prefab")]
    [SerializeField] private Minimap minimap;

    // Runtime data
    private static string cacheUnitText_KM;
    private static string cacheUnitText_M;
    /// <summary>
    /// Static so that the static helpers such as FetchVoyageData can use it without an instance. It
    /// outlives any one map, which is why DeInit sets it back to null.
    /// </summary>
    private static TravelController travelController;
    /// <summary>
    /// Scratch value written only by SetupETAString, holding the distance left once fuel coverage
    /// is taken off.
    /// </summary>
    private static float remainingDistance;

    [Header("QuestLog")]
    [SerializeField] private WorldmapQuestLogGroup questlogGroup;

    // Map Marker

    private Dictionary<int, LocationPointButton> mapButtons = new Dictionary<int, LocationPointButton>();
    /// <summary>
    /// Editor-only spectacle markers, kept apart from mapButtons so that
    /// RemoveUnlistedLocationButton and the interval updates never iterate them.
    /// </summary>
    private Dictionary<int, LocationPointButton> spectacleButtons = new Dictionary<int, LocationPointButton>();
    /// <summary>
    /// Guide circle objects created by ProcessQuestMarker, keyed "QuestLineID|QuestID". An entry is
    /// destroyed once its quest line is gone or has moved to another quest.
    /// </summary>
    private Dictionary<string, QuestGuideLocation> questGuideMarkers = new Dictionary<string, QuestGuideLocation>();
    /// <summary>
    /// For each "QuestLineID|QuestID", the existing location buttons switched to that quest's icon.
    /// This lets them be reverted when the quest changes.
    /// </summary>
    private Dictionary<string, List<LocationPointButton>> questLocationMarkers = new Dictionary<string, List<LocationPointButton>>();
    /// <summary>
    /// Item UUID mapped to the marker key the item uses. The key is either the name of a location
    /// marker it restyled or its own "Id|UUID" circle marker. RemoveItemMarker reads this to know
    /// which kind to undo.
    /// </summary>
    private Dictionary<int, string> itemMarkerDict = new Dictionary<int, string>();
    /// <summary>
    /// Reusable buffer for RemoveUnlistedLocationButton, emptied at the end of each call.
    /// </summary>
    private List<int> removeList = new List<int>();

    //Map LocationDB
    private List<PlayerData.Inventory.ItemSaveData> tmpLocationitems = new List<PlayerData.Inventory.ItemSaveData>();
    /// <summary>
    /// Ids of every guide item found in the treasury or the active ship, blacklisted ones included.
    /// It serves as the filter that waiting-queue entries must pass.
    /// </summary>
    private List<string> tmpLocationItemIDs = new List<string>();
    /// <summary>
    /// Replaced on each ProcessAllItemMarkers call with the quests' waiting-for-removal list, so
    /// the same items can then be struck from both pending lists.
    /// </summary>
    private List<PlayerData.Inventory.ItemSaveData> OnRemovingItemMarkerList = new List<PlayerData.Inventory.ItemSaveData>();

    // Status and parameters
    public static bool IsPauseOrCancelVoyage { get; private set; }

    /// <summary>
    /// Set only through SetPauseVoyageOnHarvesting.
    /// </summary>
    public static bool IsPauseOnHarvesting { get; private set; }

    /// <summary>
    /// True from OpenPopup or OpenPopupWithCustomFocus until ClosePopup. The stop-cruising
    /// callback, StartVoyage and ResumeVoyage branch on it.
    /// </summary>
    public static bool IsShowingWorldmap { get; private set; }
    public Dictionary<int, LocationPointButton> MapButtons => mapButtons;
    public Dictionary<int, LocationPointButton> SpectacleButtons => spectacleButtons;
    public WorldMapTravelInfoPanel TravelInfoPanel => travelInfoPanel;

    public WorldmapQuestLogGroup QuestLogGroup => questlogGroup;

    #endregion
    #region Methods
    /// <summary>
    /// Must run before the map is shown and be paired with DeInit. It hooks the stop-cruising
    /// input, ties the confirmation panel position to zooming and panning, caches unit text and
    /// wires the overlay toggles.
    /// </summary>
    public override void Init()
    {
        base.Init();
        InputSystemManager imanager = InputSystemManager.Inst;
        imanager.onStopCruising += OnStopCruisingCallback;

        mapModule.OnMapZoomingOrPanning += confirmationPanel.UpdatePanelPosition;
        // Unit suffixes are localized once here, so GetUnitText returns the text current at the
        // last Init.
        CacheDistanceText();
        mapLocationPanel.Init();

        // Turning a toggle off does nothing. The overlay mode only changes when another toggle is
        // switched on.
        overlayToggle1.onValueChanged.AddListener((b) =>
        {
            if (b)
            {
                mapModule.SetOverlayMode(WorldMapModule.OverlayMode.Default);
            }
        });
        overlayToggle2.onValueChanged.AddListener((b) =>
        {
            if (b)
            {
                mapModule.SetOverlayMode(WorldMapModule.OverlayMode.Criminal);
            }
        });
        overlayToggle3.onValueChanged.AddListener((b) =>
        {
            if (b)
            {
                mapModule.SetOverlayMode(WorldMapModule.OverlayMode.Law);
            }
        });

        // Outside the editor the travel controller is fetched and its exterior panel initialized.
        // In editor mode neither happens, so members that use travelController directly need it
        // fetched elsewhere first.
        if (!isEditor)
        {
            GetTravelController();
            travelController.ExteriorTravelInfoPanel.Initialize();
        }
    }

    /// <summary>
    /// Undoes Init and resets the static flags and controller, because statics would otherwise
    /// carry this instance's state into the next map.
    /// </summary>
    public override void DeInit()
    {
        base.DeInit();
        InputSystemManager imanager = InputSystemManager.Inst;
        imanager.onStopCruising -= OnStopCruisingCallback;

        mapLocationPanel.DeInit();

        // reset parameters
        IsPauseOrCancelVoyage = false;
        IsShowingWorldmap = false;
        travelController = null;
        tmpLocationitems.Clear();
        removeList.Clear();
        mapButtons.Clear();
        spectacleButtons.Clear();
        questGuideMarkers.Clear();
        questLocationMarkers.Clear();
        itemMarkerDict.Clear();

        // RemoveAllListeners drops every listener on these toggles, not just the three lambdas
        // added in Init.
        overlayToggle1.onValueChanged.RemoveAllListeners();
        overlayToggle2.onValueChanged.RemoveAllListeners();
        overlayToggle3.onValueChanged.RemoveAllListeners();
    }

    // 處理物品地點類海圖標記
    public void ProcessAllItemMarkers()
    {
        // Handle item removed from all treasure/ship which still waiting for process marker
        OnRemovingItemsFromWaitingForRemoving();

        // Remove all preparing item markers from adding list
        foreach (var wait2removeSaveData in OnRemovingItemMarkerList)
        {
            // Each item just removed is struck from both pending lists, so the deferred add pass
            // below cannot pick it up again from the waiting queue.
            PlayerManager.Inst.Quests.RemoveItemFromRemovingList(wait2removeSaveData);
            PlayerManager.Inst.Quests.RemoveItemFromAddingList(wait2removeSaveData);
        }

        // start to add item map marker
        StartCoroutine(DelayAddMarker(AddMarkerFromAllFilteredItems));
    }

    // Give extra time to handle removing task
    private IEnumerator DelayAddMarker(UnityAction callback)
    {
        // Waits until the end of the current frame before the add pass, so that work started by
        // the removals above in this frame completes first.
        yield return new WaitForEndOfFrame();
        callback?.Invoke();
    }

    /// <summary>
    /// Gathers every held item whose data has a guide location and is not blacklisted by item id.
    /// It looks in the treasury and the active ship, then in the quests' waiting queue, and runs
    /// ProcessItemMarker on each gathered item.
    /// </summary>
    private void AddMarkerFromAllFilteredItems()
    {
        // Find all target item from treasury
        tmpLocationitems.Clear();
        tmpLocationItemIDs.Clear();
        var allTreasuryItems = PlayerManager.Inst.Inventory.GetAllTreasuryItems();
        foreach (PlayerData.Inventory.ItemSaveData iteminfo in allTreasuryItems)
        {
            GameData.Item.ItemData itemdata = GameItemManager.Inst.GetItemData(iteminfo.Id);
            if (itemdata != null && itemdata.GuideLocationID != -1)//item with guide location info
            {
                // The id is recorded even for blacklisted items. The list then only limits which
                // waiting entries may be considered.
                tmpLocationItemIDs.Add(itemdata.Id);
                if (!PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Contains(itemdata.Id)) // need to be in a location list
                {
                    tmpLocationitems.Add(iteminfo);
                }
            }
        }

        // Find all target item from alr ship
        List<PlayerData.Inventory.ItemSaveData> playerShip =
            PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(
                        PlayerData.Inventory.LOCATION_TYPES.Ship,
                        PlayerManager.Inst.Profile.ActiveShip));
        foreach (PlayerData.Inventory.ItemSaveData iteminfo in playerShip)
        {
            GameData.Item.ItemData itemdata = GameItemManager.Inst.GetItemData(iteminfo.Id);
            if (itemdata != null && itemdata.GuideLocationID != -1)
            {
                tmpLocationItemIDs.Add(itemdata.Id);
                if (!PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Contains(itemdata.Id)) // need to be in a location list
                {
                    tmpLocationitems.Add(iteminfo);
                }
            }
        }

        // Finding waiting items in waiting queue
        List<PlayerData.Inventory.ItemSaveData> itemIDsWaiting2Process = PlayerManager.Inst.Quests.GetItemIDsWaitingForProcess();
        // A waiting entry is taken only when an item with the same id is held in the treasury or
        // ship, the entry is not already gathered, and its id is not blacklisted.
        if (itemIDsWaiting2Process.Count > 0)
        {
            foreach (var itemIDSaveData in itemIDsWaiting2Process)
            {
                if (tmpLocationItemIDs.Contains(itemIDSaveData.Id) &&
                    itemIDSaveData != null &&
                    !tmpLocationitems.Contains(itemIDSaveData) &&
                    !PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Contains(itemIDSaveData.Id))
                {
                    tmpLocationitems.Add(itemIDSaveData);
                }
            }
        }

        // ProcessItemMarker repeats the blacklist and guide-location checks, so the filtering
        // above only narrows the work.
        if (tmpLocationitems.Count > 0)
        {
            // Process List Item
            foreach (PlayerData.Inventory.ItemSaveData item in tmpLocationitems)
            {
                ProcessItemMarker(item);
            }
        }
    }

    /// <summary>
    /// Keeps the fetched list in a field because ProcessAllItemMarkers goes on to clear those same
    /// items from the pending lists.
    /// </summary>
    private void OnRemovingItemsFromWaitingForRemoving()
    {
        OnRemovingItemMarkerList = PlayerManager.Inst.Quests.GetItemIdsWaitingForRemoving();
        foreach (var itemSaveData in OnRemovingItemMarkerList)
        {
            RemoveItemMarker(itemSaveData);
        }
    }

    private void CacheDistanceText()
    {
        // The leading space lets callers append the suffix straight after a number.
        cacheUnitText_KM = " " + LocalizationManager.Inst.GetLocalizedValue(KM_STRING);
        cacheUnitText_M = " " + LocalizationManager.Inst.GetLocalizedValue(M_STRING);
    }

    private void GetTravelController()
    {
        // Lazy lookup cached in the static field. DeInit nulls it, so the next call fetches it
        // again from the SceneController.
        if (travelController == null)
        {
            travelController = SceneController.Inst.GetGameController<TravelController>();
        }
    }

    /// <summary>
    /// Order matters. Voyage data is fetched into the travel panel before the map fixes on the ship
    /// icon, the map is flagged as showing before item markers are processed, and the quest log is
    /// filled last.
    /// </summary>
    public override void OpenPopup()
    {
        base.OpenPopup();
        InputSystemManager imanager = InputSystemManager.Inst;
        // ClosePopup removes this handler, so each open needs a matching close or the panning
        // handler is added twice.
        imanager.onMapPanning += mapModule.OnMapPanning;

        mainUiTransition.PlayTransitionIn();
        minimap.ClosePopup();

        InitTravelInfoPanel();

        // fixated on ship icon
        mapModule.SetFixated(shipIndicatorMarker);
        // Ensures the controller exists before its exterior panel is hidden, since Init skips the
        // lookup in the editor.
        GetTravelController();
        travelController.ExteriorTravelInfoPanel.PlayTransitionOut();

        IsShowingWorldmap = true;

        mapLocationPanel.UpdatePortLocationInfo();

        ProcessAllItemMarkers();

        questlogGroup.PopulateWorldmapQuestLog();
    }

    /// <summary>
    /// Opens the map centred on a port. The port is looked up by portId + 100000, and its marker by
    /// the same "LocationName_BaseId" key that AddLocationPoint registers. If either lookup fails
    /// it falls back to the plain OpenPopup focused on the ship.
    /// </summary>
    public void OpenPopupWithCustomFocus(int portId)
    {
        PortLocationPoint p = travelController.portManager.GetPortByLocationID(portId + 100000);
        if (p == null)
        {
            OpenPopup();
            return;
        }

        // Built exactly as AddLocationPoint names location markers, so a hit means the port
        // already has a button on the map.
        string addressName = p.LocationName + "_" + p.BaseId;
        WorldMapModule.MapMarkerData markerData = mapModule.GetMapMarker(addressName);
        if (markerData == null)
        {
            OpenPopup();
            return;
        }

        base.OpenPopup();
        InputSystemManager imanager = InputSystemManager.Inst;
        imanager.onMapPanning += mapModule.OnMapPanning;

        mainUiTransition.PlayTransitionIn();
        minimap.ClosePopup();

        InitTravelInfoPanel();

        // fixated on port marker
        mapModule.SetFixated(markerData);
        // Zoom is forced after fixating, so the view settles on the port marker at that zoom
        // level.
        mapModule.ForceZoom(2);
        GetTravelController();
        travelController.ExteriorTravelInfoPanel.PlayTransitionOut();

        IsShowingWorldmap = true;

        mapLocationPanel.UpdatePortLocationInfo();

        ProcessAllItemMarkers();

        questlogGroup.PopulateWorldmapQuestLog();
    }

    /// <summary>
    /// Reverses OpenPopup: it unhooks panning, brings the minimap back and re-enables the exterior
    /// travel info. It then resets the legend, the search box and any preview. A confirmed
    /// destination is left in place.
    /// </summary>
    public override void ClosePopup()
    {
        base.ClosePopup();
        InputSystemManager imanager = InputSystemManager.Inst;
        imanager.onMapPanning -= mapModule.OnMapPanning;
        minimap.OpenPopup();
        mainUiTransition.PlayTransitionOut();

        GetTravelController();
        
        //传送门关闭worldmap后 重开激活外置航程
        travelController.ExteriorTravelInfoPanel.EnableExteriorTravelInfo(true);
        
        IsShowingWorldmap = false;

        legendDropDown.isOn = false;
        mapLocationPanel.Search.OnReset();

        // Clears the preview and, through the default argument, turns all side toggles off.
        CancelPreviewDestination();
    }

    /// <summary>
    /// Handles the stop-cruising input. It does nothing while the ship is in battle or while the
    /// pointer is not over the ship controller canvas, and acts only on a release that is not part
    /// of a drag with right-click-to-stop enabled.
    /// </summary>
    private void OnStopCruisingCallback(Hashtable tempData)
    {
        // 戦闘中に停船してはならない
        if (PlayerManager.Inst.Airship.GetPlayerShip().NavData.IsInBattle)
            return;
        // ドラッグ中に停船してはならない
        if (!ShipControllerCanvas.inst.IsMouseOverOnCanvas())
            return;

        // The hashtable must hold bool values under both keys. A missing key yields null, and
        // unboxing null to bool throws.
        bool isPressed = (bool)tempData["isPressed"];
        bool isReleased = (bool)tempData["isReleased"];

        if (!isPressed && isReleased && ShipControllerCanvas.inst.IsRightClickToStop && !ShipControllerCanvas.inst.IsMouseDragging) // ブレーキ,ホールド
        {
            // Under autopilot the voyage is paused whenever it is not already paused. The one
            // exception is while the map is open with a preview destination chosen, where the
            // release is left to the map.
            if (ShipControllerCanvas.inst.IsAutoPilotMode)
            {
                if (!IsShowingWorldmap && !IsPauseOrCancelVoyage) // 航行中
                {
                    PauseVoyage();
                }
                else
                {
                    if (previewDestinationData == null &&
                        !IsPauseOrCancelVoyage) // 停船中
                    {
                        PauseVoyage();
                    }
                }
            }
            else // 手動
            {
                // In manual mode a resume needs the map hidden and the controller fetched. Then
                // either the ship state has a destination position, or a saved destination exists
                // while the voyage is paused (&& binds before ||).
                if (!IsShowingWorldmap && travelController != null) // 航行中
                {
                    if (PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetDestinationPos() != null ||
                        PlayerManager.Inst.Profile.DestinationCoords != null && IsPauseOrCancelVoyage) // 停船中
                    {
                        ResumeVoyage();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the destination from the saved profile. With no saved coordinates it clears
    /// confirmedDestinationData, leaves the preview as it was and returns false. Otherwise it
    /// resolves the saved location id to a location point when it can, falls back to the raw
    /// coordinates named by their ToString, and returns true.
    /// </summary>
    public static bool FetchVoyageData()
    {
        if (PlayerManager.Inst.Profile.DestinationCoords != null) // 航程確定済み
        {
            if (PlayerManager.Inst.Profile.DestinationLocationId != -1)
            {
                if (travelController == null)
                {
                    travelController = SceneController.Inst.GetGameController<TravelController>();
                }

                AbstractLocationPoint locationPoint = travelController.GetLocationById(PlayerManager.Inst.Profile.DestinationLocationId);
                if (locationPoint != null)
                {
                    // A resolved location point is preferred, so distance and ETA come from the
                    // point's own PlayerDistance.
                    previewDestinationData = new MapLocationData(locationPoint);
                }
                else
                {
                    var desWorldCoords = (WorldCoords)PlayerManager.Inst.Profile.DestinationCoords;
                    previewDestinationData = new MapLocationData(desWorldCoords.ToString(), desWorldCoords);
                }
            }
            else
            {
                var desWorldCoords = (WorldCoords)PlayerManager.Inst.Profile.DestinationCoords;
                previewDestinationData = new MapLocationData(desWorldCoords.ToString(), desWorldCoords);
            }
            // Preview and confirmed destinations end up as the same object until the player picks
            // a new preview.
            confirmedDestinationData = previewDestinationData;
            return true;
        }

        confirmedDestinationData = null;
        return false;
    }

    /// <summary>
    /// The travel panel is shown only when a saved voyage exists and the ship still has a
    /// destination position. It is hidden when no voyage is saved, and left as it is when a voyage
    /// is saved but the ship has no position.
    /// </summary>
    private void InitTravelInfoPanel()
    {
        if (FetchVoyageData())
        {
            if (PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetDestinationPos() != null)
            {
                SetupTravelInfoPanel();
            }
        }
        else
        {
            travelInfoPanel.PlayTransitionOut();
        }

        // Called with true when opening, while IntervalUpdate refreshes the side list with false.
        mapLocationPanel.UpdateSideButtonsDistanceAndOrder(true);
    }

    /// <summary>
    /// Uses previewDestinationData, which FetchVoyageData has just set from the saved voyage.
    /// </summary>
    private void SetupTravelInfoPanel()
    {
        travelInfoPanel.PlayTransitionIn();
        travelInfoPanel.SetupPanel(this, previewDestinationData);
        travelInfoPanel.SetPanelState(WorldMapTravelInfoPanel.PanelState.Active);
    }

    /// <summary>
    /// Periodic refresh driven by the base class. It updates side-list distances, moves each
    /// location marker to its point's current world coordinates and turns enemy-ship arrows.
    /// </summary>
    protected override void IntervalUpdate()
    {
        base.IntervalUpdate();
        mapLocationPanel.UpdateSideButtonsDistanceAndOrder(false);
        UpdateLocationPosition();
        UpdateEnemyShipFacingDirection();
    }

    #region PORT
    /// <summary>
    /// Adds or updates a button for each port, then drops port buttons not in this set. Removal
    /// matches a button's LocationId, minus the port type's numeric value, against these dictionary
    /// keys.
    /// </summary>
    public void ProcessPortLocation(Dictionary<int, PortLocationPoint> portLocationPoints)
    {
        foreach (int id in portLocationPoints.Keys)
        {
            AbstractLocationPoint locationPoint = portLocationPoints[id];
            ProcessLocation(locationPoint);
        }

        RemoveUnlistedLocationButton(AbstractLocationPoint.LocationType.PORT, portLocationPoints.Keys.ToList());
    }
    #endregion
    #region ScriptedEncounter
    /// <summary>
    /// Same add-or-update then prune pass as for ports, limited to the scripted encounter id range.
    /// </summary>
    public void ProcessScriptedEncounterLocation(Dictionary<int, EncounterLocationPoint> encounterLocationPoints)
    {
        foreach (int id in encounterLocationPoints.Keys)
        {
            AbstractLocationPoint locationPoint = encounterLocationPoints[id];
            ProcessLocation(locationPoint);
        }

        RemoveUnlistedLocationButton(AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER, encounterLocationPoints.Keys.ToList());
    }
    #endregion
    #region RandomEncounter
    /// <summary>
    /// Same add-or-update then prune pass, limited to the random encounter id range.
    /// </summary>
    public void ProcessRandomEncounterLocation(Dictionary<int, EncounterLocationPoint> randomLocationPoints)
    {
        foreach (int id in randomLocationPoints.Keys)
        {
            AbstractLocationPoint locationPoint = randomLocationPoints[id];
            ProcessLocation(locationPoint);
        }

        RemoveUnlistedLocationButton(AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER, randomLocationPoints.Keys.ToList());
    }
    #endregion
    #region PORT For Editor
    /// <summary>
    /// Editor pass that only adds. There is no pruning or update, so each LocationId must not
    /// already be in mapButtons or Dictionary.Add throws.
    /// </summary>
    public void ProcessPortLocationInEditor(Dictionary<int, PortLocationPoint> portLocationPoints)
    {
        foreach (int id in portLocationPoints.Keys)
        {
            AbstractLocationPoint locationPoint = portLocationPoints[id];
            AddLocationPointInEditor(locationPoint);
        }
    }
    #endregion
    #region Encounter For Editor
    /// <summary>
    /// Editor encounters share mapButtons with ports, so ids across both calls must be distinct.
    /// </summary>
    public void ProcessEncounterLocationInEditor(Dictionary<int, EncounterLocationPoint> locationPoints)
    {
        foreach (int id in locationPoints.Keys)
        {
            AbstractLocationPoint locationPoint = locationPoints[id];
            AddLocationPointInEditor(locationPoint);
        }
    }
    #endregion
    #region Spectacle For Editor
    /// <summary>
    /// Spectacle points go into spectacleButtons and the spectacle side list instead of mapButtons.
    /// </summary>
    public void ProcessSpectacleLocationInEditor(Dictionary<int, EncounterLocationPoint> locationPoints)
    {
        foreach (int id in locationPoints.Keys)
        {
            AbstractLocationPoint locationPoint = locationPoints[id];
            AddSpectaclePointInEditor(locationPoint);
        }
    }
    #endregion
    /// <summary>
    /// New ids get a full button via AddLocationPoint. For a known id, the button is rebound when
    /// the point object changed or was destroyed (UnityEngine.Object equality treats a destroyed
    /// object as null), and both markers are moved to the point's current coordinates.
    /// </summary>
    private void ProcessLocation(AbstractLocationPoint locationPoint)
    {
        if (!mapButtons.ContainsKey(locationPoint.LocationId)) // New Location Point
        {
            AddLocationPoint(locationPoint);
        }
        else // Existed Location Point
        {
            if (mapButtons[locationPoint.LocationId].ReferenceLocationPoint == null
                || mapButtons[locationPoint.LocationId].ReferenceLocationPoint != locationPoint)
            {
                mapButtons[locationPoint.LocationId].ReferenceLocationPoint = locationPoint;

                minimap.ReplaceExistedLocation(locationPoint.LocationName + "_" + locationPoint.BaseId, locationPoint);
            }

            // The marker is found by the button's GameObject name, which AddLocationPoint set to
            // the marker key.
            mapModule.EditMapMarker(mapButtons[locationPoint.LocationId].name, locationPoint.WorldCoords);
            minimap.EditMapMarker(mapButtons[locationPoint.LocationId].name, locationPoint.WorldCoords);
        }
    }

    #region PORT QUEST MARKER
    /// <summary>
    /// Gives an item one of three outcomes. If its guide location already has a marker, that marker
    /// becomes a quest icon. If the item has its own coordinates, a guide circle is created.
    /// Otherwise it is registered to be resolved later. Items flagged for the quest log are added
    /// to it either way.
    /// </summary>
    public void ProcessItemMarker(PlayerData.Inventory.ItemSaveData targetItem)
    {
        if (PlayerManager.Inst.Profile.BlackListedGuidLocationIDList.Contains(targetItem.Id)) return;
        GameData.Item.ItemData data = GameItemManager.Inst.GetItemData(targetItem.Id);
        if (data == null) return;
        if (data.GuideLocationID == -1) return;
        string name = GetMarkerKeyFromLocationType(data);
        WorldMapModule.MapMarkerData markerData = mapModule.GetMapMarker(name);

        //CheckIfIsQuestLogItem adding to waypoint display
        if (data.IsQuestLogItem)
        {
            QuestLogManager.Inst.AddNewQuestLogItem(data, targetItem.UUID);
        }

        // 添加物品的地點類型標記
        if (markerData != null)
        {
            // The first time a UUID is seen, it is recorded against the marker name. For a known
            // UUID, the quest icon is reapplied only if the button lost its quest state, for
            // instance after RemoveItemMarker or ProcessQuestMarker reset it.
            if (itemMarkerDict.ContainsKey(targetItem.UUID))
            {
                if (!markerData.button.IsQuestMarker)
                {
                    markerData.button.ChangeToQuestIcon(data.GuideMapIconID, data.IconVisualID);
                    markerData.button.IsQuestMarker = true;
                    minimap.EditQuestMarker(name, true, data.GuideMapIconID, data.IconVisualID);
                }
            }
            else
            {
                markerData.button.ChangeToQuestIcon(data.GuideMapIconID, data.IconVisualID);
                markerData.button.IsQuestMarker = true;
                minimap.EditQuestMarker(name, true, data.GuideMapIconID, data.IconVisualID);
                itemMarkerDict.Add(targetItem.UUID, name);
            }
            // Both marker branches take the item out of the pending add list, so only the
            // register-for-later path leaves it queued.
            PlayerManager.Inst.Quests.RemoveItemFromAddingList(targetItem);
            return;
        }

        // 添加物品的地圖標記
        string key = string.Format("{0}|{1}", targetItem.Id, targetItem.UUID);
        // A non-zero coordinate means the item carries its own guide point. The circle is keyed
        // "Id|UUID", which lets RemoveItemMarker tell it apart from a restyled location marker.
        if (data.GuideMapWorldCoord.currentCoordinate != Vector2.zero)
        {
            QuestGuideLocation location = mapModule.AddMapMarker(key, "QuestGuide", data.GuideMapWorldCoord).refObject.GetComponent<QuestGuideLocation>();
            // The radius is doubled and divided by 1000 before the km-to-pixel conversion. For
            // example, a radius of 1500 gives a diameter of 3.
            float diameter = ((float)data.GuideMapRadius * 2) / 1000;
            location.InitIcon(data.GuideMapIconID, mapModule.ConvertKmToPixel(diameter));
            minimap.AddQuestMapMarker(key, "QuestGuide", data.GuideMapWorldCoord, data.GuideMapIconID, data.GuideMapRadius);
            if (!itemMarkerDict.ContainsKey(targetItem.UUID))
            {
                itemMarkerDict.Add(targetItem.UUID, key);
            }
            PlayerManager.Inst.Quests.RemoveItemFromAddingList(targetItem);
            return;
        }

        // 如果地圖座標沒有指定座標，則從起始位置尋找
        PlayerManager.Inst.Quests.RegisterToProcessItemMarker(targetItem);
    }

    /// <summary>
    /// Returns true only when a marker was undone. A null item, an unknown UUID or an empty item id
    /// returns false. An "Id|UUID" circle is removed outright, and a restyled location marker is
    /// put back to its normal icon.
    /// </summary>
    public bool RemoveItemMarker(PlayerData.Inventory.ItemSaveData itemSaveData)
    {
        if (itemSaveData == null)
        {
            return false;
        }
        string itemid = itemSaveData.Id;
        if (itemMarkerDict.ContainsKey(itemSaveData.UUID))
        {
            if (string.IsNullOrEmpty(itemid))
            {
                return false;
            }

            string key = string.Format("{0}|{1}", itemid, itemSaveData.UUID);

            // 如果是地圖標記(item marker)就直接移除
            if (mapModule.GetMapMarker(key) != null)
            {
                mapModule.RemoveMapMarker(key);
                minimap.RemoveMapMarker(key);
                itemMarkerDict.Remove(itemSaveData.UUID);
                return true;
            }

            // 如果是海圖的地區地點標記
            WorldMapModule.MapMarkerData markerData = mapModule.GetMapMarker(itemMarkerDict[itemSaveData.UUID]);
            if (markerData != null)
            {
                QuestGuideLocation location = markerData.refObject.GetComponent<QuestGuideLocation>();
                // Location buttons may not carry a QuestGuideLocation component, so the radius
                // image is hidden only when one is found.
                if (location != null) location.HideRadiusImg();
                markerData.button.InitIcon();
                markerData.button.ForceSetIsQuestSprite(false);
                markerData.button.IsQuestMarker = false;
                minimap.EditQuestMarker(itemMarkerDict[itemSaveData.UUID], false, GuideMapIconType.MSQ);
                itemMarkerDict.Remove(itemSaveData.UUID);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds the location marker name an item guides to. Ports use the short name; for example, a
    /// scripted guide id of 3 with five entries gives entry 3's Introducetext plus "_3". An index
    /// at or past the list end, a null list or another location type leaves the name empty.
    /// </summary>
    private string GetMarkerKeyFromLocationType(GameData.Item.ItemData item)
    {
        string name = "";
        switch (item.GuideLocation)
        {
            case AbstractLocationPoint.LocationType.PORT:
                name = PortsTravelDataManager.Inst.GetShortNameByID(item.GuideLocationID) + "_" + item.GuideLocationID;
                break;
            case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                List<ScriptedEncounterData> scriptedEncounterDataList = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList;
                if (scriptedEncounterDataList != null && item.GuideLocationID < scriptedEncounterDataList.Count)
                {
                    name = scriptedEncounterDataList[item.GuideLocationID].Introducetext + "_" + item.GuideLocationID;
                }
                break;
        }

        return name;
    }
    #endregion

    #region QUEST MARKER
    /// <summary>
    /// Syncs quest guidance with the current quest per quest line, in three passes. The first
    /// reverts location buttons whose quest line is gone or has advanced. The second marks each
    /// current quest's location button and creates its guide circle once. The third destroys guide
    /// circles whose keys are stale.
    /// </summary>
    public void ProcessQuestMarker(Dictionary<string, QuestList.Quest> quests)
    {
        List<string> removingKeyList = new List<string>();

        foreach (KeyValuePair<string, List<LocationPointButton>> pair in questLocationMarkers)
        {
            // Keys are split on '|', so neither id may contain that character, or the line and
            // quest ids come out wrong.
            string questlineid = pair.Key.Split('|')[0];
            string questid = pair.Key.Split('|')[1];

            // An entry survives only while its line still exists with the same current quest. For
            // example, "L1|Q2" stays while quests["L1"].QuestID is "Q2" and is reverted once it
            // becomes "Q3".
            if (quests.ContainsKey(questlineid))
            {
                QuestList.Quest questData = quests[questlineid];
                if (questData.QuestID == questid)
                    continue;
            }
            // quest removed
            foreach (LocationPointButton button in pair.Value)
            {
                if (button != null)
                {
                    button.IsQuestMarker = false;
                    button.InitIcon();
                    // The minimap key is rebuilt from the button's reference point in the same
                    // "LocationName_BaseId" form used when the marker was added.
                    minimap.EditQuestMarker(button.ReferenceLocationPoint.LocationName + "_" + button.ReferenceLocationPoint.BaseId,
                        false,
                        GuideMapIconType.MSQ, -1);
                }
            }
            removingKeyList.Add(pair.Key);
        }

        // Removal is deferred because the dictionary cannot be changed while the foreach above
        // enumerates it.
        foreach (var removingKey in removingKeyList)
        {
            if (questLocationMarkers.ContainsKey(removingKey))
            {
                questLocationMarkers.Remove(removingKey);
            }
        }

        foreach (KeyValuePair<string, QuestList.Quest> quest in quests)
        {
            QuestList.Quest questData = quest.Value;
            string markerKey = string.Empty;
            switch (questData.GuideLocation)
            {
                case AbstractLocationPoint.LocationType.PORT:
                    markerKey = PortsTravelDataManager.Inst.GetShortNameByID(questData.GuideLocationID) + "_" + questData.GuideLocationID;
                    break;
                case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                    markerKey = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList[questData.GuideLocationID].Introducetext + "_" + questData.GuideLocationID;
                    break;
            }

            //Waypoints of MAP
            WorldMapModule.MapMarkerData markerData = mapModule.GetMapMarker(markerKey);
            //Quest Unique string
            string questLocationMarkerKey = quest.Key + "|" + questData.QuestID;

            //Set MapMarkerLog
            QuestLogManager.Inst.AddQuestGuideData(quest);

            // Set location button into quest
            if (markerData != null)
            {
                // The list is created on first use, so one quest can collect buttons across calls.
                if (!questLocationMarkers.ContainsKey(questLocationMarkerKey))
                {
                    questLocationMarkers.Add(questLocationMarkerKey, new List<LocationPointButton>());
                }

                // A button already listed that still shows the quest icon needs nothing more. The
                // continue also skips the guide-circle step below for this quest.
                if (questLocationMarkers[questLocationMarkerKey].Contains(markerData.button))
                {
                    if (markerData.button.IsQuestMarker)
                    {
                        continue;
                    }
                    else
                    {
                        markerData.button.IsQuestMarker = false;
                        markerData.button.ChangeToQuestIcon(questData.GuideMapIconID, questData.IconVisualID);
                        markerData.button.IsQuestMarker = true;
                        minimap.EditQuestMarker(markerKey, true, questData.GuideMapIconID, questData.IconVisualID);
                    }
                }

                // Records the button under this quest and shows the quest icon on both the world
                // map and the minimap.
                questLocationMarkers[questLocationMarkerKey].Add(markerData.button);
                markerData.button.ChangeToQuestIcon(questData.GuideMapIconID, questData.IconVisualID);
                markerData.button.IsQuestMarker = true;
                minimap.EditQuestMarker(markerKey, true, questData.GuideMapIconID, questData.IconVisualID);
            }

            // Each quest key gets one guide circle. It stays until the cleanup pass below finds
            // the key stale.
            if (!questGuideMarkers.ContainsKey(questLocationMarkerKey))
            {
                QuestGuideLocation location = mapModule.AddMapMarker(questLocationMarkerKey, "QuestGuide", questData.GuideMapWorldCoord).refObject.GetComponent<QuestGuideLocation>();
                float diameter = ((float)questData.GuideMapRadius * 2) / 1000;
                location.InitIcon(questData.GuideMapIconID, mapModule.ConvertKmToPixel(diameter));
                questGuideMarkers.Add(questLocationMarkerKey, location);
                minimap.AddQuestMapMarker(questLocationMarkerKey, "QuestGuide", questData.GuideMapWorldCoord, questData.GuideMapIconID, questData.GuideMapRadius);
            }
        }

        // Remove invalid quest marker
        foreach (KeyValuePair<string, QuestGuideLocation> pair in questGuideMarkers)
        {
            // Uses the same survival rule as the first pass: the line must exist and its current
            // quest must match the key.
            string questlineid = pair.Key.Split('|')[0];
            string questid = pair.Key.Split('|')[1];
            if (quests.ContainsKey(questlineid))
            {
                QuestList.Quest quest = quests[questlineid];
                if (quest.QuestID == questid)
                    continue;
            }
            // removingKeyList still holds the first pass's keys. Those are only acted on below if
            // a guide circle exists under the same key.
            removingKeyList.Add(pair.Key);
        }

        foreach (string removingKey in removingKeyList)
        {
            if (questGuideMarkers.ContainsKey(removingKey))
            {
                // The circle's GameObject is destroyed before its entry is dropped from this
                // dictionary, the map module and the minimap.
                Destroy(questGuideMarkers[removingKey].gameObject);
                questGuideMarkers.Remove(removingKey);
                mapModule.RemoveMapMarker(removingKey);

                minimap.RemoveMapMarker(removingKey);
            }
        }
    }
    #endregion

    /// <summary>
    /// Prunes buttons of one location type whose id is no longer listed. With T as the type's
    /// numeric value, a key of T + 42 gives id 42 and is removed if 42 is not in the list. Keys
    /// below T, or T + 100000 and above, are outside this type's range and left alone.
    /// </summary>
    private void RemoveUnlistedLocationButton(AbstractLocationPoint.LocationType type, List<int> locationIDList)
    {
        foreach (var pair in mapButtons)
        {
            if (pair.Key >= (int)type)
            {
                int id = pair.Key - (int)type;
                if (id < 100000 && !locationIDList.Contains(id)) // within a same location type
                {
                    removeList.Add(pair.Key);
                }
            }
        }

        // RemoveLocationPoint changes mapButtons, so keys are gathered first. Changing a
        // Dictionary during foreach would throw InvalidOperationException.
        foreach (int key in removeList)
        {
            RemoveLocationPoint(key);
        }

        removeList.Clear();
    }

    /// <summary>
    /// Creates the full set for one location: the world-map marker and button, the minimap marker,
    /// and the side-list entry. It links their clicks and applies the quest icon of any active
    /// quest whose current step guides to this location's type and base id.
    /// </summary>
    private void AddLocationPoint(AbstractLocationPoint location)
    {
        // create location data
        MapLocationData locationData = new MapLocationData(location);
        string markerKey = location.LocationName + "_" + location.BaseId;

        // create marker
        string markerBtmPrefabKey = LOCATIONBUTTON_PORT;
        if (location.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER ||
            location.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
        {
            markerBtmPrefabKey = LOCATIONBUTTON_BATTLE;
        }

        WorldMapModule.MapMarkerData markerData = mapModule.GetMapMarker(markerKey);
        // Any old marker under the same key is removed from the map and minimap first, so the new
        // one does not collide with it.
        if (markerData != null)
        {
            mapModule.RemoveMapMarker(markerKey);
            minimap.RemoveMapMarker(markerKey);
        }

        markerData = mapModule.AddMapMarker(markerKey, markerBtmPrefabKey, locationData.worldCoords);
        LocationPointButton mapButton = markerData.button;
        if (location != null)
        {
            mapButton.ReferenceLocationPoint = location;
            // The button starts inactive. Showing it is left to other code.
            mapButton.gameObject.SetActive(false);
        }

        // The name doubles as the marker key that ProcessLocation and RemoveLocationPoint use to
        // find the marker again.
        mapButton.name = markerKey;
        mapButton.worldMap = this;
        mapButton.InitIcon();

        //MapButtonsUpdate
        mapButtons.Add(location.LocationId, mapButton);

        mapModule.EditMapMarker(markerKey, locationData.worldCoords);

        if (markerData.notify != null)
        {
            markerData.notify.SetNotifyKey(location.LocationId.ToString());
            markerData.notify.TriggerDisplayNotify();
        }

        minimap.AddMapMarker(markerKey, markerBtmPrefabKey, locationData.worldCoords, location);
        minimap.EditMapMarker(markerKey, locationData.worldCoords);

        // create side button
        LocationInformation sideButton = mapLocationPanel.AddLocation(location);
        // Sharing one group makes side entries mutually exclusive. Turning one on turns the
        // previous one off, which fires that entry's off listener.
        sideButton.toggle.group = sideButtonToggleGroup;

        // link button event
        mapButton.AddListener(() => { sideButton.toggle.isOn = true; });
        sideButton.toggle.onValueChanged.AddListener((b) =>
        {
            if (b)
            {
                MapLocationData data = new MapLocationData(mapButton.ReferenceLocationPoint);
                // The route is clamped first. Null means no reachable point, so nothing is
                // previewed. An unchanged result previews the location itself next to the button,
                // and a clamped result previews the raw reachable coordinates instead.
                WorldCoords? travelingdata = ProcessTravelingLine(data.worldCoords);
                if (travelingdata == null)
                {
                    return;
                }
                else
                {
                    if ((WorldCoords)travelingdata == data.worldCoords)
                    {
                        DoPreviewDestination(data, mapButton.transform.position);
                    }
                    else
                    {
                        DoPreviewDestination(new MapLocationData(((WorldCoords)travelingdata).ToString(), (WorldCoords)travelingdata));
                    }
                }
            }
            else
            {
                // Passes false so a toggle turned off by the group switching to another entry does
                // not switch every toggle off again.
                CancelPreviewDestination(false);
            }
        });

        // Setup QuestMarker
        var questSaveData = PlayerManager.Inst.Quests.GetAllPlayerQuestSave();
        foreach (var quest in questSaveData)
        {
            var questLine = QuestManager.Inst.GetQuestListByID(quest.QuestLineID);
            var questReference = questLine.GetQuest(quest.CurrentQuest);
            // A quest matches only when its current step has a guide id, and that id and type
            // equal this location's base id and type.
            if (questReference.GuideLocationID != -1 &&
                questReference.GuideLocation == location.Type &&
                questReference.GuideLocationID == location.BaseId)
            {
                mapButton.ChangeToQuestIcon(questReference.GuideMapIconID, questReference.IconVisualID);
                mapButton.IsQuestMarker = true;
                // Uses the same "QuestLineID|QuestID" form as ProcessQuestMarker, so that method
                // can later revert this button.
                string questLocationMarkerKey = questLine.QuestLineID + "|" + questReference.QuestID;

                minimap.EditQuestMarker(markerKey, true, questReference.GuideMapIconID, questReference.IconVisualID);

                if (!questLocationMarkers.ContainsKey(questLocationMarkerKey))
                {
                    questLocationMarkers.Add(questLocationMarkerKey, new List<LocationPointButton>());
                }

                questLocationMarkers[questLocationMarkerKey].Add(mapButton);
            }
        }
    }

    /// <summary>
    /// Editor variant. It does not clear an existing marker, touches no minimap and applies no
    /// quest icons. It shows the spawn range and reports clicks to WorldMapEditor, and the preview
    /// skips route clamping.
    /// </summary>
    public void AddLocationPointInEditor(AbstractLocationPoint location)
    {
        // create location data
        MapLocationData locationData = new MapLocationData(location);
        string markerKey = location.LocationName + "_" + location.BaseId;

        // create marker
        string markerBtmPrefabKey = LOCATIONBUTTON_PORT;
        if (location.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER ||
            location.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
        {
            markerBtmPrefabKey = LOCATIONBUTTON_BATTLE;
        }

        WorldMapModule.MapMarkerData markerData = mapModule.GetMapMarker(markerKey);
        markerData = mapModule.AddMapMarker(markerKey, markerBtmPrefabKey, locationData.worldCoords);
        LocationPointButton mapButton = markerData.button;
        if (location != null)
        {
            mapButton.ReferenceLocationPoint = location;
            mapButton.gameObject.SetActive(false);
        }

        mapButton.name = markerKey;
        mapButton.worldMap = this;
        mapButton.InitIcon();
        mapButton.ActiveSpawnRangeImg();
        mapButtons.Add(location.LocationId, mapButton);

        // The arrow is hidden when the created button is also a MinimapLocationIcon.
        if (mapButton is MinimapLocationIcon)
        {
            ((MinimapLocationIcon)mapButton).directionArrowImg.gameObject.SetActive(false);
        }

        mapModule.EditMapMarker(markerKey, locationData.worldCoords);

        if (markerData.notify != null)
        {
            markerData.notify.SetNotifyKey(location.LocationId.ToString());
            markerData.notify.TriggerDisplayNotify();
        }

        // create side button
        LocationInformation sideButton = mapLocationPanel.AddLocationInEditor(location);
        sideButton.toggle.group = sideButtonToggleGroup;

        // link button event
        mapButton.AddListener(() => { 
            sideButton.toggle.isOn = true;
            // The editor is told about the selected encounter both on a marker click and when the
            // side entry turns on.
            WorldMapEditor.inst.OnClickEncounterMarker(location);
        });
        sideButton.toggle.onValueChanged.AddListener((b) =>
        {
            if (b)
            {
                MapLocationData data = new MapLocationData(mapButton.ReferenceLocationPoint);
                DoPreviewDestinationInEditor(data, mapButton.transform.position);
                WorldMapEditor.inst.OnClickEncounterMarker(location);
            }
            else
            {
                CancelPreviewDestination(false);
            }
        });

    }

    /// <summary>
    /// Same as AddLocationPointInEditor, except that it stores into spectacleButtons, uses the
    /// spectacle side list and notifies the editor of spectacle selection.
    /// </summary>
    public void AddSpectaclePointInEditor(AbstractLocationPoint location)
    {
        // create location data
        MapLocationData locationData = new MapLocationData(location);
        string markerKey = location.LocationName + "_" + location.BaseId;

        // create marker
        string markerBtmPrefabKey = LOCATIONBUTTON_PORT;
        if (location.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER ||
            location.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
        {
            markerBtmPrefabKey = LOCATIONBUTTON_BATTLE;
        }

        WorldMapModule.MapMarkerData markerData = mapModule.GetMapMarker(markerKey);
        markerData = mapModule.AddMapMarker(markerKey, markerBtmPrefabKey, locationData.worldCoords);
        LocationPointButton mapButton = markerData.button;
        if (location != null)
        {
            mapButton.ReferenceLocationPoint = location;
            mapButton.gameObject.SetActive(false);
        }

        mapButton.name = markerKey;
        mapButton.worldMap = this;
        mapButton.InitIcon();
        mapButton.ActiveSpawnRangeImg();
        spectacleButtons.Add(location.LocationId, mapButton);

        if (mapButton is MinimapLocationIcon)
        {
            ((MinimapLocationIcon)mapButton).directionArrowImg.gameObject.SetActive(false);
        }

        mapModule.EditMapMarker(markerKey, locationData.worldCoords);

        if (markerData.notify != null)
        {
            markerData.notify.SetNotifyKey(location.LocationId.ToString());
            markerData.notify.TriggerDisplayNotify();
        }

        // create side button
        LocationInformation sideButton = mapLocationPanel.AddSpectacleInEditor(location);
        sideButton.toggle.group = sideButtonToggleGroup;

        // link button event
        mapButton.AddListener(() => {
            sideButton.toggle.isOn = true;
            WorldMapEditor.inst.OnClickSpectacleMarker(location);
        });
        sideButton.toggle.onValueChanged.AddListener((b) =>
        {
            if (b)
            {
                MapLocationData data = new MapLocationData(mapButton.ReferenceLocationPoint);
                DoPreviewDestinationInEditor(data, mapButton.transform.position);
                WorldMapEditor.inst.OnClickSpectacleMarker(location);
            }
            else
            {
                CancelPreviewDestination(false);
            }
        });
    }

    /// <summary>
    /// The side entry is removed even for unknown ids. The minimap marker is skipped in the editor,
    /// because the editor add paths never create one.
    /// </summary>
    public void RemoveLocationPoint(int locationId)
    {
        mapLocationPanel.RemoveLocation(locationId);

        if (mapButtons.ContainsKey(locationId))
        {
            mapModule.RemoveMapMarker(mapButtons[locationId].name);
            if (!isEditor)
            {
                minimap.RemoveMapMarker(mapButtons[locationId].name);
            }
            Destroy(mapButtons[locationId].gameObject);
            mapButtons.Remove(locationId);
        }
    }

    /// <summary>
    /// Mirror of RemoveLocationPoint for spectacleButtons and the spectacle side list.
    /// </summary>
    public void RemoveSpectaclePoint(int locationId)
    {
        mapLocationPanel.RemoveSpectacle(locationId);

        if (spectacleButtons.ContainsKey(locationId))
        {
            mapModule.RemoveMapMarker(spectacleButtons[locationId].name);
            if (!isEditor)
            {
                minimap.RemoveMapMarker(spectacleButtons[locationId].name);
            }
            Destroy(spectacleButtons[locationId].gameObject);
            spectacleButtons.Remove(locationId);
        }
    }

    /// <summary>
    /// Moves each tracked marker, found by its button's CacheName, to its point's current world
    /// coordinates, so moving locations stay in place on the map.
    /// </summary>
    private void UpdateLocationPosition()
    {
        foreach (var pair in mapButtons)
        {
            var locationRef = pair.Value.ReferenceLocationPoint;
            if (locationRef != null && pair.Value != null)
                mapModule.EditMapMarker(pair.Value.CacheName, locationRef.WorldCoords);
        }
    }

    /// <summary>
    /// Only buttons bound to a BattleLocationPoint are considered. Their arrow is turned toward the
    /// point's scene position when the marker's icon has a valid arrow.
    /// </summary>
    private void UpdateEnemyShipFacingDirection()
    {
        foreach (var pair in mapButtons)
        {
            if (pair.Value != null)
            {
                if (pair.Value.ReferenceLocationPoint is BattleLocationPoint)
                {
                    var mmIcon = mapModule.GetMapMarker(pair.Value.CacheName).refObject.GetComponent<MinimapLocationIcon>();
                    if (mmIcon != null && mmIcon.hasValidDirectionArrow)
                    {
                        mmIcon.UpdateEnemyShipDirectionArrow(pair.Value.ReferenceLocationPoint.transform.position);
                    }
                }
            }
        }
    }

    #region CLICK EVENT
    /// <summary>
    /// Clicks that hit anything other than the map's clickable area, such as markers or panels, are
    /// ignored. A left click previews a free destination, and a right click cancels the preview.
    /// </summary>
    public void OnPointerClick(PointerEventData dat)
    {
        if (dat.pointerCurrentRaycast.gameObject != mapModule.GetClickableAreaObject())
            return;

        if (dat.button == PointerEventData.InputButton.Left)
        {
            SoundManager.Inst.PlayGUISfx(SfxEnum.Play_GUI_Click);

            // Null when the click position does not map to world coordinates.
            WorldCoords? inCoords = mapModule.PositionToWorldCoords(dat.position);

            if (inCoords == null)
                return;

            if (isEditor)
            {
                sideButtonToggleGroup.SetAllTogglesOff();
                DoPreviewDestinationInEditor(new MapLocationData(((WorldCoords)inCoords).ToString(), (WorldCoords)inCoords));
            }
            else
            {
                inCoords = ProcessTravelingLine(inCoords);
                if (inCoords == null)
                {
                    return;
                }
                else
                {
                    // Toggles are cleared before the preview is set. Their off listeners call
                    // CancelPreviewDestination(false), which would otherwise wipe the new preview.
                    sideButtonToggleGroup.SetAllTogglesOff();
                    DoPreviewDestination(new MapLocationData(((WorldCoords)inCoords).ToString(), (WorldCoords)inCoords));
                }
            }
        }
        else if (dat.button == PointerEventData.InputButton.Right)
        {
            SoundManager.Inst.PlayGUISfx(SfxEnum.Play_GUI_Close);
            CancelPreviewDestination();
        }
    }

    /// <summary>
    /// Finds how far toward the target the ship may go by hopping between landmass boundary
    /// circles. Each step looks up the landmass nearest the current point. If that landmass lies
    /// within PLAYER_MAXIMUM_BOUNDARY of the target, the target is accepted. Otherwise the point
    /// moves to where the player-to-target line leaves that landmass's circle. It returns null when
    /// no point beyond the player's own position is found.
    /// </summary>
    private WorldCoords? ProcessTravelingLine(WorldCoords? inCoords)
    {
        Vector3 playerVec = PlayerManager.Inst.Airship.GetPlayerShip().Position();
        WorldCoords playerWC = WorldOriginManager.GetWorldCoordsFromScenePos(playerVec);
        Vector3 desVec = WorldOriginManager.GetScenePosFromWorldCoords((WorldCoords)inCoords);

        WorldCoords? currentParos = playerWC;
        WorldCoords? previousParos = null;
        int i = 0;
        do
        {
            WorldCoords? nearestLandmass = LandscapeManager.Inst.GetNearestAllLandmassByWorldCoords((WorldCoords)currentParos);
            // Meeting the previous landmass again means no further progress, so the point reached
            // so far is returned.
            if (previousParos != null && nearestLandmass != null && (WorldCoords)previousParos == (WorldCoords)nearestLandmass)
            {
                return (WorldCoords)currentParos;
            }

            if (nearestLandmass != null)
            {
                if (WorldCoords.Distance((WorldCoords)nearestLandmass, (WorldCoords)inCoords) <
                    StreamingIslandLocationPoint.PLAYER_MAXIMUM_BOUNDARY) // distance between des and nearestLandmass < min distance between island and player
                {
                    currentParos = (WorldCoords)inCoords;
                }
                else
                {
                    Vector3 landsVec = WorldOriginManager.GetScenePosFromWorldCoords((WorldCoords)nearestLandmass);
                    // The line always starts at the player's position, not at the current point,
                    // and the far exit from the circle is taken.
                    Vector3? toD = CalculateMovementVector(playerVec, desVec, landsVec, StreamingIslandLocationPoint.PLAYER_MAXIMUM_BOUNDARY);
                    if (toD == null)
                    {
                        // With no intersection, progress so far is returned, or null if the point
                        // never left the player's position.
                        WorldCoords playerWorldCord = playerWC;
                        if (currentParos != playerWorldCord)
                            return currentParos;
                        return null;
                    }
                    else
                    {
                        currentParos = WorldOriginManager.GetWorldCoordsFromScenePos((Vector3)toD);
                        if ((Vector3)toD == desVec)
                        {
                            return currentParos;
                        }
                    }
                }

                previousParos = nearestLandmass;
            }
            else
            {
                WorldCoords playerWorldCord = playerWC;
                if (currentParos != playerWorldCord)
                    return currentParos;
                return null;
            }

            ++i;
        } while ((WorldCoords)currentParos != inCoords && i < 1000);

        if (i >= 1000)
        {
            Debug.LogError("ProcessTravelingLine loop exceed");
        }

        {
            // The same rule as the early exits: a point other than the player's own position, or
            // null.
            WorldCoords playerWorldCord = playerWC;
            if (currentParos != playerWorldCord)
                return currentParos;
            return null;
        }
    }

    /// <summary>
    /// Commits the preview as the voyage. It sets up the panel, copies the preview to confirmed,
    /// clears the preview and sends the ship to a location point or raw coordinates. It then resets
    /// cruising interrupts and closes the map if open. A preview must exist, since its fields are
    /// read after the copy.
    /// </summary>
    public void StartVoyage()
    {
        IsPauseOrCancelVoyage = false;
        travelInfoPanel.PlayTransitionIn();
        travelInfoPanel.SetupPanel(this, previewDestinationData);
        // The copy must come before CancelPreviewDestination, which nulls previewDestinationData.
        confirmedDestinationData = previewDestinationData;
        CancelPreviewDestination();
        RefreshTravelMarkers();

        travelPinMarker.animator.Play(0);

        PlayerManager.Inst.Input.CancelManualControl();
        if (confirmedDestinationData.refLocationPoint != null)
        {
            PlayerManager.Inst.Airship.Location.GotoInterestPoint(confirmedDestinationData.refLocationPoint);
        }
        else
        {
            PlayerManager.Inst.Airship.Location.GotoDestinationPoint(confirmedDestinationData.worldCoords);
        }

        // 巡航狀態的速度變化模式
        SetupAirshipSpeedSFX();

        PlayerManager.Inst.Airship.CruisingProcesser.ResetInterrupt();
        // The location-point interrupt is cleared separately, after the general reset.
        if (PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();
        }

        if (IsShowingWorldmap)
            ClosePopup();
        
        AINavManager.Inst.DisableAllowManualCruising();

        // Sensors are re-enabled when a voyage starts.
        if (PlayerManager.Inst.Airship.GetPlayerShip().navData.DisableSensors)
        {
            PlayerManager.Inst.Airship.GetPlayerShip().navData.SetDisableSensors(false);
        }
    }

    public void SetupAirshipSpeedSFX()
    {
        ShipControllerCanvas.inst.ChangeColorMode(1, true);
        ShipControllerCanvas.inst.SetSpeedMaterialParameters(1f, 1f, true);
    }

    /// <summary>
    /// Toggles between pause and resume and returns the resulting flag, so true means the voyage is
    /// now paused.
    /// </summary>
    public bool PauseResumeVoyage()
    {
        if (!IsPauseOrCancelVoyage)
        {
            PauseVoyage();
        }
        else
        {
            ResumeVoyage();
        }

        return IsPauseOrCancelVoyage;
    }

    /// <summary>
    /// Changes only the flag. Panels, ship and cruising state are left untouched.
    /// </summary>
    public static void OverrideIsPauseVoyage(bool pause)
    {
        IsPauseOrCancelVoyage = pause;
    }

    /// <summary>
    /// Uses travelController directly, so it must have been fetched by Init, OpenPopup or
    /// ClosePopup first. Cruising is interrupted only if it is not interrupted already.
    /// </summary>
    public void PauseVoyage()
    {
        IsPauseOrCancelVoyage = true;
        travelInfoPanel.SetPanelState(WorldMapTravelInfoPanel.PanelState.Pause);
        PlayerManager.Inst.Airship.Location.HoldOnShipVoyage();
        travelController.ExteriorTravelInfoPanel.PauseVoyage();
        
        if (!PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising(false);
        }
    }

    /// <summary>
    /// Clears the pause flag before closing the map, then resumes the ship and clears cruising
    /// interrupts. Like PauseVoyage, it needs travelController already fetched.
    /// </summary>
    public void ResumeVoyage()
    {
        AINavManager.Inst.DisableAllowManualCruising();

        IsPauseOrCancelVoyage = false;
        if (IsShowingWorldmap)
            ClosePopup();
        travelInfoPanel.SetPanelState(WorldMapTravelInfoPanel.PanelState.Active);
        PlayerManager.Inst.Airship.Location.ContinueShipVoyage();
        
        travelController.ExteriorTravelInfoPanel.ResumeVoyage();
        PlayerManager.Inst.Airship.CruisingProcesser.ResetInterrupt();
        if (PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();
        }

        if (PlayerManager.Inst.Airship.GetPlayerShip().navData.DisableSensors)
        {
            PlayerManager.Inst.Airship.GetPlayerShip().navData.SetDisableSensors(false);
        }
    }

    /// <summary>
    /// Clears the pause flag only.
    /// </summary>
    public static void OverrideIsPauseOnContinueShipYoyageFromBattle()
    {
        IsPauseOrCancelVoyage = false;
    }

    /// <summary>
    /// Does nothing before the base class has initialized. The pause flag is left true, so a later
    /// PauseResumeVoyage takes the resume branch.
    /// </summary>
    public void CancelVoyage()
    {
        if (!isInit)
            return;
        IsPauseOrCancelVoyage = true;
        confirmedDestinationData = null;
        RefreshTravelMarkers();
        travelInfoPanel.PlayTransitionOut();

        PlayerManager.Inst.Airship.Location.ResetVoyageDestination();
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(null);

        if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
        {
            PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising(false);
        }

        // 外部ナビ情報パネルのクリーンアップ
        GetTravelController();
        travelController.ExteriorTravelInfoPanel.CancelCurrentSetup();
    }
    #endregion

    /// <summary>
    /// Listeners pass false when their toggle is being turned off by the group, so switching does
    /// not clear every toggle again.
    /// </summary>
    public void CancelPreviewDestination(bool forceSideButtonsToggleOff = true)
    {
        if (forceSideButtonsToggleOff)
            sideButtonToggleGroup.SetAllTogglesOff();

        previewDestinationData = null;
        RefreshPreviewMarkers();
        confirmationPanel.PlayTransitionOut();
    }

    /// <summary>
    /// Sets the preview first, so RefreshPreviewMarkers places the pin from it. The pin animation
    /// is then restarted, and the confirmation panel is filled and shown.
    /// </summary>
    public void DoPreviewDestination(MapLocationData destData, Vector3? panelPosition = null)
    {
        previewDestinationData = destData;
        RefreshPreviewMarkers();
        previewPinMarker.animator.Play(0);

        // Hide Location Tooltip
        GlobalTooltipPanel.inst.HideTooltip();

        confirmationPanel.SetupPanel(destData);
        confirmationPanel.PlayTransitionIn();
    }

    /// <summary>
    /// Editor variant with editor marker refresh and panel setup.
    /// </summary>
    public void DoPreviewDestinationInEditor(MapLocationData destData, Vector3? panelPosition = null)
    {
        previewDestinationData = destData;
        RefreshPreviewMarkersInEditor();
        previewPinMarker.animator.Play(0);

        // Hide Location Tooltip
        GlobalTooltipPanel.inst.HideTooltip();

        confirmationPanel.SetupPanelInEditor(destData);
        confirmationPanel.PlayTransitionIn();
    }

    public void SetPauseVoyageOnHarvesting(bool harvesting)
    {
        IsPauseOnHarvesting = harvesting;
    }
    #region Tool
    /// <summary>
    /// Free coordinates are measured from the player ship's current position. Location points use
    /// their own PlayerDistance.
    /// </summary>
    public static float GetDistance(MapLocationData data)
    {
        if (data.refLocationPoint == null)
        {
            return
                    WorldCoords.Distance(WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position()), data.worldCoords);
        }
        else
        {
            return data.refLocationPoint.PlayerDistance;
        }
    }

    /// <summary>
    /// 1000 is the switch point. For example, 999.9 gets the meter suffix and 1000 the kilometer
    /// suffix. Only the suffix is returned, and any scaling of the number is up to the caller.
    /// </summary>
    public static string GetUnitText(float distanceM)
    {
        if (distanceM >= 1000)
        {
            return cacheUnitText_KM;
        }
        else
        {
            return cacheUnitText_M;
        }
    }

    /// <summary>
    /// Like the other two overloads, this ends in SetupETAString. They differ only in where the
    /// distance comes from.
    /// </summary>
    public static string GetEtaText(MapLocationData data)
    {
        float distanceM;
        if (data.refLocationPoint == null)
        {
            distanceM =
                WorldCoords.Distance(WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position()), data.worldCoords);
        }
        else
        {
            distanceM = data.refLocationPoint.PlayerDistance;
        }

        return SetupETAString(distanceM);
    }

    public static string GetEtaText(WorldCoords worldCoords)
    {
        float distanceM = WorldCoords.Distance(WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position()), worldCoords);

        return SetupETAString(distanceM);
    }
    public static string GetEtaText(AbstractLocationPoint locationPoint)
    {
        float distanceM = locationPoint.PlayerDistance;

        return SetupETAString(distanceM);
    }

    /// <summary>
    /// Starts from the full-fleet cruising ETA. When fuel is below one cruising cost, fuel coverage
    /// works out to zero. For example, fuel 50 and cost 100 give -0.5 runs, clamped to 0. The whole
    /// distance is then timed at max speed instead. The largest non-zero unit picks the format, so
    /// 1h 5m 3s prints hours, minutes and seconds.
    /// </summary>
    private static string SetupETAString(float distanceM)
    {
        TimeSpan span;
        float fuelDistanceCoverage;
        span = GetCruisingFuelETAWithDistanceCoverage(distanceM, out fuelDistanceCoverage);

        if (PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel <
            PlayerManager.Inst.Airship.CruisingProcesser.GetCruisingCost())
        {
            remainingDistance = distanceM - fuelDistanceCoverage;
            if (remainingDistance < 0)
            {
                remainingDistance = 0;
            }

            if (remainingDistance > 0)
                span = GetMaxspeedETA(remainingDistance);
        }

        if (span.Days > 0)
        {
            return string.Format(
                    "<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortday") +
                    " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") +
                    " {2}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") +
                    " {3}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>",
                    span.Days, span.Hours, span.Minutes, span.Seconds);
        }
        else if (span.Hours > 0)
        {
            return string.Format(
                    "<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") +
                    " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") +
                    " {2}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>",
                    span.Hours, span.Minutes, span.Seconds);
        }
        else if (span.Minutes > 0)
        {
            return string.Format(
                    "<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") +
                    " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>",
                    span.Minutes, span.Seconds);
        }
        else
        {
            return string.Format(
                    "<style=\"palegreen2\">{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec") + "</style>",
                    span.Seconds);
        }
    }

    /// <summary>
    /// Seconds come from distance divided by max forward speed, times the world time scale. For
    /// example, 1200 at speed 20 gives 60 times the scale.
    /// </summary>
    public static TimeSpan GetMaxspeedETA(float distanceM)
    {
        float maxSpeed = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetMaxForwardSpeed();

        return TimeSpan.FromSeconds((distanceM / maxSpeed) * ServerTime.GAME_WORLD_TIME_SACLE);
    }

    /// <summary>
    /// The returned span ignores fuel. Coverage is speed × ((fuel − cost) / cost) × 60 / 3, floored
    /// at 0. For example, speed 30, fuel 400 and cost 100 give 3 runs and a coverage of 1800. One
    /// cost is held back.
    /// </summary>
    public static TimeSpan GetCruisingFuelETAWithDistanceCoverage(float distanceM, out float fuelDistanceCoverage)
    {
        fuelDistanceCoverage = 0;

        float maxPotentialSpeed = PlayerManager.Inst.Airship.CruisingProcesser.GetFullFleetPotentialCruisingMaxSpeed();
        TimeSpan span = TimeSpan.FromSeconds((distanceM / maxPotentialSpeed) * ServerTime.GAME_WORLD_TIME_SACLE);

        float cruisingCost = PlayerManager.Inst.Airship.CruisingProcesser.GetCruisingCost();
        float potentialRunningTimes = ((float)PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel - cruisingCost) / cruisingCost;

        fuelDistanceCoverage = (maxPotentialSpeed) * potentialRunningTimes * 60 / 3;
        if (fuelDistanceCoverage < 0)
        {
            fuelDistanceCoverage = 0;
        }

        return span;
    }

    /// <summary>
    /// "N0" prints whole numbers with group separators. For example, fuel 12345, 3 crates and
    /// morale 80 give "12,345 (3) / 80" under a culture using commas.
    /// </summary>
    public static string GetSupplyDetailText()
    {
        int currentFuel = PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel;
        int fuelCrateAmount = PlayerManager.Inst.Airship.FleetResource.FleetFuelCrateAmount;
        int morale = PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.GetCurrentMorale();

        return currentFuel.ToString("N0") + " (" + fuelCrateAmount.ToString("N0") + ") / " + morale.ToString("N0");
    }
    #endregion
    /// <summary>
    /// Port mode hides the legend and the confirm button and shifts the overlay toggles to x −1060.
    /// Travel mode shows both and uses x −420. Y is kept, and other modes only get the base
    /// behaviour.
    /// </summary>
    protected override void OnSwitchDisplayMode()
    {
        base.OnSwitchDisplayMode();
        switch (mode)
        {
            case EMode.Port:
                legendDropDown.gameObject.SetActive(false);
                confirmationPanel.ShowButton(false);
                mapLocationPanel.SwitchDisplayMode(mode);
                overlayToggleGrp.anchoredPosition = new Vector2(-1060, overlayToggleGrp.anchoredPosition.y);
                break;
            case EMode.Travel:
                legendDropDown.gameObject.SetActive(true);
                confirmationPanel.ShowButton(true);
                mapLocationPanel.SwitchDisplayMode(mode);
                overlayToggleGrp.anchoredPosition = new Vector2(-420, overlayToggleGrp.anchoredPosition.y);
                break;
        }
    }

    /// <summary>
    /// Solves |p1 + t·d − center|² = radius² for t and returns the point at the larger root. With
    /// p1 at the origin, p2 at (10,0,0), the centre at the origin and a radius of 4: a = 100, b =
    /// 0, c = −16, t = 0.4 and the point is (4,0,0). It returns null when p1 equals p2 or the line
    /// misses the circle, and t above 1 puts the point beyond p2.
    /// </summary>
    public static Vector3? CalculateMovementVector(Vector3 p1, Vector3 p2, Vector3 center, float radius)
    {
        Vector3 d = p2 - p1;

        // 计算二次方程的系数
        float a = Vector3.Dot(d, d);
        float b = 2f * Vector3.Dot(d, p1 - center);
        float c = Vector3.Dot(center, center) - 2f * Vector3.Dot(center, p1) + Vector3.Dot(p1, p1) - radius * radius;

        // 计算方程的判别式
        float determinant = b * b - 4f * a * c;

        // 检查是否有解
        if (Mathf.Abs(a) < float.Epsilon || determinant < 0)
        {
            // 理论上这种情况不应该发生，因为p1和园心距离小于radius
            return null;
        }
        else
        {
            // 计算交点的参数t
            float t = (-b + Mathf.Sqrt(determinant)) / (2f * a);

            // 使用参数t计算交点坐标
            Vector3 intersectionPoint = p1 + t * d;

            // Because the larger root is taken, a start inside the circle gives the forward exit
            // point.
            return intersectionPoint;
        }
    }
    #endregion
}
