/*
 * Runs the travel minimap on top of BaseMap. It tracks marker keys against their location points,
 * and quest markers are stored with a null point. Init creates three range rings, their labels and
 * a camera-facing marker around the player. Each frame it then moves in-range markers, recentres
 * the rings on the player's ship and plays a one-time pop animation when a marker nears the ring
 * centre. At a slower interval it turns enemy direction arrows. DeInit clears the tracked keys and
 * drops the marker references.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Minimap : BaseMap
{
    WorldMapModule.MapMarkerData playerRangeIndicator1;
    WorldMapModule.MapMarkerData playerRangeIndicatorText1;

    WorldMapModule.MapMarkerData playerRangeIndicator2;
    WorldMapModule.MapMarkerData playerRangeIndicatorText2;

    WorldMapModule.MapMarkerData playerRangeIndicator3;
    WorldMapModule.MapMarkerData playerRangeIndicatorText3;

    WorldMapModule.MapMarkerData facingCameraIndicator;

    /// <summary>
    /// Scratch reference reused by DistanceInsideMask for the marker being checked.
    /// </summary>
    WorldMapModule.MapMarkerData templocation;

    /// <summary>
    /// Maps a marker key to its location point. Quest markers hold null, so position and direction
    /// updates skip them, but the pop check still sees them.
    /// </summary>
    Dictionary<string, AbstractLocationPoint> locations = new Dictionary<string, AbstractLocationPoint>();

    /// <summary>
    /// Compared with PlayerDistance; points beyond it are neither moved nor popped.
    /// </summary>
    private const int MINIMAP_RANGE = 5000;

    private TravelController travelController;

    public override void Init()
    {
        travelController = SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.TRAVEL.ToString()) as TravelController;

        locations = new Dictionary<string, AbstractLocationPoint>();

        playerRangeIndicator1 = mapModule.AddMapMarker("playerRange1", "MinimapPlayerRange0.5km", new WorldCoords());
        playerRangeIndicator2 = mapModule.AddMapMarker("playerRange2", "MinimapPlayerRange1km", new WorldCoords());
        playerRangeIndicator3 = mapModule.AddMapMarker("playerRange3", "MinimapPlayerRange2.5km", new WorldCoords());

        playerRangeIndicatorText1 = mapModule.AddMapMarker("playerRangeText1", "MinimapPlayerRangeText0.5km", new WorldCoords());
        playerRangeIndicatorText2 = mapModule.AddMapMarker("playerRangeText2", "MinimapPlayerRangeText1km", new WorldCoords());
        playerRangeIndicatorText3 = mapModule.AddMapMarker("playerRangeText3", "MinimapPlayerRangeText2.5km", new WorldCoords());

        // Label texts match the ring radii in kilometres.
        playerRangeIndicatorText1.refObject.Find("Text").GetComponent<TextMeshProUGUI>().SetText("0.5");
        playerRangeIndicatorText2.refObject.Find("Text").GetComponent<TextMeshProUGUI>().SetText("1.0");
        playerRangeIndicatorText3.refObject.Find("Text").GetComponent<TextMeshProUGUI>().SetText("2.5");

        facingCameraIndicator = mapModule.AddMapMarker("facingCamera", "MinimapFacingCamera", new WorldCoords());

        base.Init();

        // sizeDelta is a diameter, so the 0.5, 1 and 2.5 km rings get 1, 2 and 5 km of pixels.
        // These sizes are set after base.Init has run.
        playerRangeIndicator1.refObject.sizeDelta = new Vector2(1, 1) * mapModule.ConvertKmToPixel(1);
        playerRangeIndicator2.refObject.sizeDelta = new Vector2(1, 1) * mapModule.ConvertKmToPixel(2);
        playerRangeIndicator3.refObject.sizeDelta = new Vector2(1, 1) * mapModule.ConvertKmToPixel(5);
    }

    public override void DeInit()
    {
        locations.Clear();
        base.DeInit();

        playerRangeIndicator1 = null;
        playerRangeIndicator2 = null;
        playerRangeIndicator3 = null;
        playerRangeIndicatorText1 = null;
        playerRangeIndicatorText2 = null;
        playerRangeIndicatorText3 = null;

        playerRangeIndicatorText1 = null;
        playerRangeIndicatorText2 = null;
        playerRangeIndicatorText3 = null;

        facingCameraIndicator = null;

        templocation = null;
    }

    /// <summary>
    /// Markers are moved first and the rings next, so the pop check measures against this frame's
    /// positions.
    /// </summary>
    protected override void EveryFrameUpdate()
    {
        base.EveryFrameUpdate();
        UpdateLocationPosition();
        UpdatePlayerRangeIndicatorMarkers();
        DistanceInsideMask();
    }

    protected override void IntervalUpdate()
    {
        base.IntervalUpdate();
        UpdateEnemyShipFacingDirection();
    }

    public override void OpenPopup()
    {
        mainUiTransition.PlayTransitionIn();
    }

    public override void ClosePopup()
    {
        mainUiTransition.PlayTransitionOut();
    }

    public void ZoomIn()
    {
        mapModule.ZoomIn();
    }

    public void ZoomOut()
    {
        mapModule.ZoomOut();
    }

    /// <summary>
    /// Unknown keys are ignored, so this can only swap the point behind an existing marker.
    /// </summary>
    public void ReplaceExistedLocation(string key, AbstractLocationPoint locationPoint)
    {
        if (locations.ContainsKey(key))
        {
            locations[key] = locationPoint;
        }
    }

    /// <summary>
    /// Dictionary.Add throws if the key is already tracked. The icon is made non-clickable and then
    /// initialised from the point, and any notify badge is keyed by the point's LocationId.
    /// </summary>
    public void AddMapMarker(string key, string mapMarkerTypeKey, WorldCoords coords, AbstractLocationPoint locationPoint = null)
    {
        WorldMapModule.MapMarkerData temp = mapModule.AddMapMarker(key, mapMarkerTypeKey, coords);
        
        temp.button.ReferenceLocationPoint = locationPoint;
        temp.button.SetButtonUnInteractable();
        temp.button.InitIcon();

        if (temp.notify != null)
        {
            temp.notify.SetNotifyKey(locationPoint.LocationId.ToString());
            temp.notify.TriggerDisplayNotify();
        }

        locations.Add(key, locationPoint);
    }

    public void AddQuestMapMarker(string key, string mapMarkerTypeKey, WorldCoords coords, GuideMapIconType mapIconID, int radius)
    {
        WorldMapModule.MapMarkerData temp = mapModule.AddMapMarker(key, mapMarkerTypeKey, coords);

        QuestGuideLocation guideLocation = temp.refObject.GetComponent<QuestGuideLocation>();
        // radius is scaled by 1/1000 into kilometres and doubled into a diameter. Example: radius
        // 1500 gives 3 km, passed on as ConvertKmToPixel(3).
        float distanceCompensation = (radius * 2) / 1000f; 
        
        guideLocation.InitIcon(mapIconID, mapModule.ConvertKmToPixel(distanceCompensation));

        // Each key is registered only once, with a null point, so it joins the pop check without
        // position updates.
        if (!locations.ContainsKey(key) && locations != null && !string.IsNullOrEmpty(key))
            locations.Add(key, null);
    }

    public void EditMapMarker(string key, WorldCoords? newCoords = null, float? newAngle = null)
    {
        mapModule.EditMapMarker(key, newCoords, newAngle);
    }

    public void RemoveMapMarker(string key)
    {
        mapModule.RemoveMapMarker(key);
        locations.Remove(key);
    }

    /// <summary>
    /// A missing marker is ignored. isQuest false reverts to the regular icon through InitIcon,
    /// which also clears the stored quest state.
    /// </summary>
    public void EditQuestMarker(string key, bool isQuest, GuideMapIconType mapIconID = GuideMapIconType.MSQ, int visualID = -1)
    {
        WorldMapModule.MapMarkerData mapMarkerData = mapModule.GetMapMarker(key);
        
        if (mapMarkerData != null)
        {
            if (isQuest)
            {
                mapMarkerData.button.ChangeToQuestIcon(mapIconID, visualID);
            }
            else
            {
                mapMarkerData.button.InitIcon();
            }
        }
    }

    protected override void RefreshPreviewMarkers()
    {
    }

    /// <summary>
    /// Skipped markers keep their last position on the map.
    /// </summary>
    private void UpdateLocationPosition()
    {
        foreach (var location in locations)
        {
            if (location.Value == null)
            {
                continue;
            }
            else if(location.Value.PlayerDistance > MINIMAP_RANGE)
            {
                continue;
            }
            mapModule.EditMapMarker(location.Key, location.Value.WorldCoords, null);
        }
    }

    /// <summary>
    /// The world-space gap between a marker and the first ring, which sits at the player, is
    /// divided by lossyScale.x to give minimap units. Under 260 units, each marker pops once,
    /// tracked by isAlreadyPlayPopAnimation. The sound plays at most once per frame and only while
    /// the minimap transition is In.
    /// </summary>
    private void DistanceInsideMask()
    {
        bool isPlayedThisFrame = false;
        foreach (var location in locations)
        {
            if (location.Value != null && location.Value.PlayerDistance > MINIMAP_RANGE)
            {
                continue;
            }

            templocation = mapModule.GetMapMarker(location.Key);

            //magnitude == distance between 2 things
            if ((templocation.refObject.transform.position - playerRangeIndicator1.refObject.transform.position).magnitude / transform.lossyScale.x < 260f && templocation.popAnimator != null && !templocation.isAlreadyPlayPopAnimation)
            {
                templocation.popAnimator.SetTrigger("pop");
                if (isPlayedThisFrame == false)
                {
                    if (mainUiTransition.transitionState == UiTransitionState.In)
                    {
                        travelController?.RequestPlayMinimapPopSfx();
                    }
                    isPlayedThisFrame = true;
                }
                
                templocation.isAlreadyPlayPopAnimation = true;
            }
        }
    }


    /// <summary>
    /// Only battle points with a valid arrow are turned toward the enemy ship's current scene
    /// position.
    /// </summary>
    private void UpdateEnemyShipFacingDirection()
    {
        foreach (var location in locations)
        {
            if (location.Value == null)
            {
                continue;
            }

            if (location.Value is BattleLocationPoint)
            {
                MinimapLocationIcon icon = mapModule.GetMapMarker(location.Key).refObject.GetComponent<MinimapLocationIcon>();
                if (icon != null && icon.hasValidDirectionArrow)
                {
                    icon.UpdateEnemyShipDirectionArrow(location.Value.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// The rings are centred on the player's ship with no rotation. The labels sit 500, 1000 and
    /// 2500 scene units toward world -Z, on each ring's edge.
    /// </summary>
    private void UpdatePlayerRangeIndicatorMarkers()
    {
        WorldCoords coords = WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position());

        mapModule.EditMapMarker(playerRangeIndicator1, coords, 0);
        mapModule.EditMapMarker(playerRangeIndicator2, coords, 0);
        mapModule.EditMapMarker(playerRangeIndicator3, coords, 0);

        //Range text position set
        WorldCoords coordsTextPos1 = WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position() + Vector3.forward * -500);
        WorldCoords coordsTextPos2 = WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position() + Vector3.forward * -1000);
        WorldCoords coordsTextPos3 = WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position() + Vector3.forward * -2500);

        mapModule.EditMapMarker(playerRangeIndicatorText1, coordsTextPos1, 0);
        mapModule.EditMapMarker(playerRangeIndicatorText2, coordsTextPos2, 0);
        mapModule.EditMapMarker(playerRangeIndicatorText3, coordsTextPos3, 0);

        // The facing marker's angle is the negated camera yaw: a yaw of 90 degrees gives -90.
        mapModule.EditMapMarker(facingCameraIndicator, coords, - CameraManager.Inst.GetCurrentCamera().Pivot.eulerAngles.y);
    }
}
