/*
 * Maintains a pool of on-screen headers for port and encounter location points near the player,
 * and switches between that header list and a single location detail panel. Each call to
 * UpdateLocationInArea sorts the given locations into port and encounter lists and creates headers
 * for those within observation range. It then queues stale headers for removal, refreshes port
 * availability and removes the queued headers. Periodically it also reorders headers by distance.
 * The quick-interaction input handler triggers the nearest interactable location. Start must run
 * before any update because it creates the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class TravelLocationHeaderPanel : MonoBehaviour
{
    [SerializeField]
    private FleetIconInformation[] _fleetIconInformations;
    [SerializeField]
    private UiTransitionComponent uiTransitionComponent;
    [SerializeField]
    private InteractionLocationDetailPanel interactionLocationDetailPanel;
    [SerializeField, Header("Action Group")]
    private InteractionLocationHeader actionLocationTemplate;

    /// <summary>
    /// Rebuilt on every update call and drained by ClearActionGroup; it holds locations whose
    /// headers must be removed.
    /// </summary>
    private List<AbstractLocationPoint> clearLocations = new();
    private List<EncounterLocationPoint> encounterLocations = new();
    private List<PortLocationPoint> portLocations = new();
    /// <summary>
    /// Compared against PlayerDistance, and only when deciding whether to create a header, not when
    /// removing one.
    /// </summary>
    const float observationRange = 5000;
    // All key, values mapping resides in runtime
    public Dictionary<string, FleetIconInformation> fleetIconInfoDict = new();

    private List<InteractionLocationHeader> headerPooling;
    /// <summary>
    /// A location has an entry here exactly while its header is shown; GetHeaderFromPooling relies
    /// on removed headers being deactivated.
    /// </summary>
    private Dictionary<AbstractLocationPoint, InteractionLocationHeader> actionLocationDict = new();
    [HideInInspector]
    public bool allowQuickInteraction = false;

    /// <summary>
    /// Starts negative so the first update calls reorder the headers immediately.
    /// </summary>
    float intervalCd = -1f;
    private const float INTERVAL_TIME = 0.5f;

    private void Start()
    {
        headerPooling = new List<InteractionLocationHeader>();
        interactionLocationDetailPanel.SetBackButtonListener(BackToLocationHeader);
        SetupFleetIconInfoDict();
        InputSystemManager.Inst.onQuickInteraction += OnQuickInteractionPressed;
    }

    private void OnDestroy()
    {
        InputSystemManager.Inst.onQuickInteraction -= OnQuickInteractionPressed;
    }

    private void SetupFleetIconInfoDict()
    {
        fleetIconInfoDict.Clear();
        // Dictionary.Add throws if two entries share the same key.
        for (int i = 0; i < _fleetIconInformations.Length; i++)
            fleetIconInfoDict.Add(_fleetIconInformations[i].key, _fleetIconInformations[i]);
    }

    public void UpdateLocationInArea(Dictionary<Collider, AbstractLocationPoint> locationsInArea)
    {
        clearLocations.Clear();
        encounterLocations.Clear();
        portLocations.Clear();

        // Unscaled delta keeps the cooldown running in slow motion, while a time scale of zero
        // freezes it.
        float timeScale = Time.timeScale;
        float deltaTime = Time.unscaledDeltaTime;

        foreach (KeyValuePair<Collider, AbstractLocationPoint> locationKVP in locationsInArea)
        {
            var loactionPoint = locationKVP.Value;
            // Spectacles get no header
            if (loactionPoint is EncounterLocationPoint encounterLocation
                && encounterLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.SPECTACLES))
            {
                continue;
            }
            if (loactionPoint.Type == AbstractLocationPoint.LocationType.PORT ||
                loactionPoint.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER ||
                loactionPoint.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
            {
                switch (loactionPoint.Type)
                {
                    case AbstractLocationPoint.LocationType.PORT:
                        // Add port to port list
                        portLocations.Add((PortLocationPoint)loactionPoint);
                        break;
                    case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                    case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                        encounterLocations.Add((EncounterLocationPoint)loactionPoint);
                        break;
                }
                // A location that moves beyond range while still in the area keeps its existing
                // header.
                if (loactionPoint.PlayerDistance < observationRange && !actionLocationDict.ContainsKey(loactionPoint))
                    CreateActionGroup(loactionPoint);
                continue;
            }
            // Other location types only matter if they already have a header, which is then queued
            // for removal.
            AddLocationToClearList(loactionPoint);
        }

        foreach (KeyValuePair<AbstractLocationPoint, InteractionLocationHeader> locationKVP in actionLocationDict)
        {
            // ContainsValue scans the whole dictionary; headers whose location left the area are
            // queued, the rest are refreshed.
            if (locationsInArea.ContainsValue(locationKVP.Key) == false)
                clearLocations.Add(locationKVP.Key);
            else
            {
                locationKVP.Value.UpdateLocationHeader();
            }
        }
        // Runs after the loop so both the port and encounter lists are complete.
        UpdatePortLocationsAvailability();
        if (interactionLocationDetailPanel.IsStateTransitionIn())
            interactionLocationDetailPanel.UpdateActionButtonState();
        // Removal happens here rather than inside the loop above, because removing entries during
        // enumeration would throw.
        ClearActionGroup();

        // With 0.016 s per call and starting at -1, the value goes -0.516, -0.032, 0.452; the
        // fourth call finds 0.436 and returns early. Reordering then happens roughly every 0.5 s.
        if(timeScale != 0)
            intervalCd -= deltaTime;
        if (intervalCd > 0) return;
        intervalCd += INTERVAL_TIME;

        int i = 0;
        foreach (var button in actionLocationDict.OrderBy(button => button.Key.PlayerDistance))
        {
            // Reorder the buttons so it match the distance
            button.Value.transform.SetSiblingIndex(i);
            // Only the eight nearest headers have their canvas enabled.
            button.Value.SetCanvasEnable(i < 8);
            i++;
        }
    }

    void OnQuickInteractionPressed()
    {
        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL) return;
        if (!allowQuickInteraction) return;
        if (uiTransitionComponent.transitionState == UiTransitionState.In || interactionLocationDetailPanel.IsStateTransitionIn())
        {
            // Locations are sorted by distance so the nearest qualifying one is triggered.
            var list = actionLocationDict.OrderBy(button => button.Key.PlayerDistance).ToDictionary(x => x.Key, x => x.Value);
            for (int i = 0; i < list.Count; i++)
            {
                var locationKVP = list.ElementAt(i);
                var loactionPoint = locationKVP.Key;
                // Ports blocked by UpdatePortLocationsAvailability fail here and are skipped.
                if (loactionPoint.CurrentState == AbstractLocationPoint.LocationStates.INTERACT && loactionPoint.IsLocationAvailable)
                {
                    switch (loactionPoint.Type)
                    {
                        case AbstractLocationPoint.LocationType.PORT:
                            loactionPoint.Interaction();
                            PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising(true);
                            break;
                        case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
                        case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
                            EncounterLocationPoint encounter = (EncounterLocationPoint)loactionPoint;
                            if (encounter.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.HARVEST))
                            {
                                encounter.Interaction(EncounterLocationPoint.EncounterTypes.HARVEST);
                                PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising(true);
                            }
                            break;
                        default:
                            break;
                    }
                    // The search ends at the first location that is in INTERACT state and
                    // available, even if it is an encounter without the HARVEST flag and nothing
                    // is triggered.
                    break;
                }
            }
        }
    }

    public void PlayTransitionIn()
    {
        uiTransitionComponent.PlayTransitionIn();
    }

    public void PlayTransitionOut()
    {
        uiTransitionComponent.PlayTransitionOut();
    }

    public void PlayAllTransitionOut()
    {
        PlayTransitionOut();
        interactionLocationDetailPanel.PlayTransitionOut();
    }

    /// <summary>
    /// Hides headers at once without their out transition, unlike ClearActionGroup.
    /// </summary>
    public void ForceClearActionGroup()
    {
        foreach (KeyValuePair<AbstractLocationPoint, InteractionLocationHeader> locationKVP in actionLocationDict)
        {
            locationKVP.Value.gameObject.SetActive(false);
        }
        actionLocationDict.Clear();
    }

    /// <summary>
    /// If there are attackable encounters in action group, PortLocationPoint is not available.
    /// </summary>
    private void UpdatePortLocationsAvailability()
    {
        // For example, one hostile encounter in INTERACT state plus any number of other encounters
        // makes every port unavailable. With no encounters, every port is available.
        foreach (PortLocationPoint portLocation in portLocations)
        {
            if (encounterLocations.Count == 0)
            {
                portLocation.IsLocationAvailable = true;
                continue;
            }
            // Set true once a hostile encounter in INTERACT state is found.
            bool canAvailable = false;
            foreach (EncounterLocationPoint encounterLocation in encounterLocations)
            {
                if (encounterLocation.CurrentState == AbstractLocationPoint.LocationStates.INTERACT
                    && encounterLocation.Hostility)
                    canAvailable = true;
            }
            portLocation.IsLocationAvailable = !(canAvailable);
        }
    }

    /// <summary>
    /// Add location button into action group
    /// </summary>
    /// <param name="locationPoint"></param>
    private void CreateActionGroup(AbstractLocationPoint locationPoint)
    {
        var newActionLocationButton = GetHeaderFromPooling();
        newActionLocationButton.name = locationPoint.name;
        newActionLocationButton.SetupLocation(locationPoint);
        newActionLocationButton.SetUpPerkIcon(locationPoint, fleetIconInfoDict);
        // The lambda captures this location, so a reused header always opens the location it was
        // last set up for.
        newActionLocationButton.SetButtonListener(() =>
        {
            OpenLocationDetailPanel(locationPoint);
        });
        newActionLocationButton.PlayTransitionIn();

        // Callers check ContainsKey first, since Add throws on a duplicate.
        actionLocationDict.Add(locationPoint, newActionLocationButton);
    }

    private void AddLocationToClearList(AbstractLocationPoint locationPoint)
    {
        if (actionLocationDict.ContainsKey(locationPoint)) clearLocations.Add(locationPoint);
    }

    private void ClearActionGroup()
    {
        foreach (AbstractLocationPoint locationPoint in clearLocations)
        {
            // If the detail panel is showing the location being removed, the view returns to the
            // header list first.
            if (interactionLocationDetailPanel.IsStateTransitionIn() && interactionLocationDetailPanel.CurrentLocationPoint == locationPoint)
                BackToLocationHeader();
            // The object is captured before Remove so the callback can deactivate it after the
            // transition. Until then it stays active and cannot be taken from the pool.
            var headerObject = actionLocationDict[locationPoint].gameObject;
            actionLocationDict[locationPoint].PlayTransitionOut(() => { headerObject.SetActive(false); });
            actionLocationDict.Remove(locationPoint);
        }
    }

    private void BackToLocationHeader()
    {
        PlayTransitionIn();
        interactionLocationDetailPanel.PlayTransitionOut();
    }

    private void OpenLocationDetailPanel(AbstractLocationPoint locationPoint)
    {
        PlayTransitionOut();
        interactionLocationDetailPanel.SetupLocation(locationPoint, BackToLocationHeader);
        interactionLocationDetailPanel.PlayTransitionIn();
    }

    private InteractionLocationHeader GetHeaderFromPooling()
    {
        // The first inactive header is reused, and that header is activated before it is returned.
        foreach (var header in headerPooling)
        {
            if (!header.gameObject.activeInHierarchy)
            {
                header.gameObject.SetActive(true);
                return header;
            }
        }

        // A new header is created next to the template with its canvas off, until the next reorder
        // enables it if it is among the nearest eight.
        var newHeader = Instantiate(actionLocationTemplate, actionLocationTemplate.transform.parent);
        newHeader.gameObject.SetActive(true);
        newHeader.SetCanvasEnable(false);
        headerPooling.Add(newHeader);
        return newHeader;
    }

    /// <summary>
    /// Serialized so entries can be filled in the inspector; key becomes the lookup key in
    /// fleetIconInfoDict.
    /// </summary>
    [System.Serializable]
    public struct FleetIconInformation
    {
        public string key;
        public Sprite IconPrefab;
        public string HoverText;
    }
}
