/*
 * Shows the player's current voyage destination during travel, with its distance and ETA. Ports
 * and encounters add extra details such as threat level and fleet perk icons. Either
 * SetupPointOfInterest or SetupCustomWorldCoords fills the panel and marks it set up; only then
 * does EnableExteriorTravelInfo(true) slide it in and Update start refreshing distance and ETA
 * once per second. Initialize must run first, since it wires the pause and cancel buttons and
 * finds the travel controller. The pause button asks the world map to toggle the voyage and
 * mirrors the result in its sprite and the ETA text, and a paused panel stops refreshing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static BaseMap;

public class ExteriorTravelInfoPanel : MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshProUGUI etaTimeText;

    [Header("BUttons")]
    [SerializeField] private Button pauseVoyageButton;
    [SerializeField] private Button cancelVoyageButton;

    [Header("Encounter Type")]
    [SerializeField] private GameObject                 encounterUIGroup;
    [SerializeField] private Image                      encounterActivityBG;
    [SerializeField] private TMPro.TextMeshProUGUI      encounterActivityText;    //ENCOUNTER
    [SerializeField] private GameObject                 threatGroup;
    [SerializeField] private TMPro.TextMeshProUGUI      threatLevelText;
    [SerializeField] private GameObject                 perkGroup;
   
    [Header("Port Type")]
    [SerializeField] private GameObject                 portUIGroup;
    [SerializeField] private GlobalTooltipTriggerArea   perkIconTemp;
    [SerializeField] private Transform                  perkTransform;

    [SerializeField] private LocationInformation        destinationInfo;

    /// <summary>
    /// Target of the voyage. It is used for the ETA in every case, and for the distance when no
    /// location point is referenced.
    /// </summary>
    private WorldCoords                                 currentTargetCoords;
    /// <summary>
    /// Null for a custom destination, which makes Update measure the distance from the player's
    /// ship instead.
    /// </summary>
    private AbstractLocationPoint                       localRefLocationPoint;

    [SerializeField] private UiTransitionComponent      uiTransition;

    public bool IsShowing { get; private set; }
    /// <summary>
    /// Set by either setup method and cleared by CancelCurrentSetup. It gates both Update and
    /// showing the panel.
    /// </summary>
    private bool isAlreadySetup = false;

    /// <summary>
    /// Seconds until the next text refresh. Starting at 0 makes the first Update after setup
    /// refresh at once.
    /// </summary>
    private float updateTextInterval = 0;

    [Header("Sprites")]
    [SerializeField] private Sprite resumeVoyage;
    [SerializeField] private Sprite pauseVoyage;

    private bool isPausedVoyage = false;

    private TravelController travelController;

    /// <summary>
    /// Listeners are removed before being added, so repeated calls leave a single handler on each
    /// button.
    /// </summary>
    public void Initialize()
    {
        SetupPauseVoyageButton();
        
        cancelVoyageButton.onClick.RemoveAllListeners();
        cancelVoyageButton.onClick.AddListener(() => { PersistencePanel.Inst.worldmap.CancelVoyage(); });

        travelController = SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.TRAVEL.ToString()) as TravelController;

        IsShowing = false;
    }

    void Update()
    {
        if (!isAlreadySetup) return;

        // Unscaled time keeps the refresh running even when the game's time scale is 0. While
        // paused the countdown keeps falling below zero, so the first unpaused frame refreshes
        // immediately.
        updateTextInterval -= Time.unscaledDeltaTime;
        if (updateTextInterval <= 0 && !isPausedVoyage)
        {
            if(localRefLocationPoint != null)
            {
                destinationInfo.SetDistance(localRefLocationPoint.PlayerDistance, true);
            }
            else
            {
                SetDistanceTextFromCustomDest();
            }

            etaTimeText.SetText(WorldMap.GetEtaText(currentTargetCoords));
            updateTextInterval = 1f;
        }
    }

    /// <summary>
    /// Hiding keeps isAlreadySetup, so enabling again shows the same destination without a new
    /// setup. Enabling before any setup does nothing.
    /// </summary>
    public void EnableExteriorTravelInfo(bool enable)
    {
        if (enable)
        {
            if (isAlreadySetup)
            {
                PlayTransitionIn();
            }
        }
        else
        {
            PlayTransitionOut();
        }
    }

    /// <summary>
    /// Fills the panel for an arbitrary map point. The distance comes from the ship's position, the
    /// location shows as unknown with the custom destination icon, and port and encounter details
    /// are hidden. It marks the panel set up and resets the pause state but does not show the
    /// panel.
    /// </summary>
    public void SetupCustomWorldCoords(WorldCoords worldCoords)
    {
        localRefLocationPoint = null;
        currentTargetCoords = worldCoords;

        SetDistanceTextFromCustomDest();
        etaTimeText.SetText(WorldMap.GetEtaText(currentTargetCoords));
        destinationInfo.SetUnknownLocation(worldCoords);

        destinationInfo.SetLocationIcon(IconSpriteManager.Inst.GetQuestGuideIcon("Custom_Dest"));

        encounterUIGroup.SetActive(false);
        portUIGroup.SetActive(false);

        isPausedVoyage = false;
        isAlreadySetup = true;
        ResumeVoyage();
    }

    /// <summary>
    /// Fills the panel from a known location point. Distance later comes from its PlayerDistance,
    /// and HandleLocationType picks the port or encounter details. Like the custom setup, it resets
    /// the pause state and leaves showing the panel to EnableExteriorTravelInfo.
    /// </summary>
    public void SetupPointOfInterest(AbstractLocationPoint locationPoint)
    {
        localRefLocationPoint = locationPoint;

        destinationInfo.SetupLocation(localRefLocationPoint, false);
        destinationInfo.SetLocationIcon(IconSpriteManager.Inst.GetMapIcon(localRefLocationPoint));
        currentTargetCoords = localRefLocationPoint.WorldCoords;
        HandleLocationType();

        etaTimeText.SetText(WorldMap.GetEtaText(localRefLocationPoint));

        isPausedVoyage = false;
        isAlreadySetup = true;
        ResumeVoyage();
    }

    private void SetDistanceTextFromCustomDest()
    {
        // Without a player ship, the previous distance text stays as it was.
        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        if(playerShip != null)
        {
            WorldCoords currentPlayerWorldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(playerShip.Position());
            destinationInfo.SetDistance(WorldCoords.Distance(currentPlayerWorldCoords, currentTargetCoords));
        }
    }

    private void SetupPauseVoyageButton()
    {
        pauseVoyageButton.onClick.RemoveAllListeners();
        pauseVoyageButton.onClick.AddListener(() => {
            // Falls back to a fresh lookup if travelController is still null when the button is
            // clicked.
            if(travelController == null)
            {
                travelController = SceneController.Inst.GetGameController<TravelController>();
            }
            // A true result from PauseResumeVoyage is treated as the voyage now being paused;
            // false as resumed.
            if (PersistencePanel.Inst.worldmap.PauseResumeVoyage())
                PauseVoyage();
            else
                ResumeVoyage();
        });
    }

    public void ResumeVoyage()
    {
        etaTimeText.SetText(WorldMap.GetEtaText(currentTargetCoords));
         
        pauseVoyageButton.image.sprite = pauseVoyage;

        isPausedVoyage = false;
    }

    /// <summary>
    /// The button swaps to the resume sprite, and the ETA shows the localized on-hold message until
    /// ResumeVoyage rewrites it.
    /// </summary>
    public void PauseVoyage()
    {
        pauseVoyageButton.image.sprite = resumeVoyage;
        isPausedVoyage = true;

        etaTimeText.SetText("<style=\"tomato\"> (" + LocalizationManager.Inst.GetLocalizedValue("ui_autopilot_onhold") + ")</style>");
    }

    private void HandleLocationType()
    {
        if (localRefLocationPoint.Type == AbstractLocationPoint.LocationType.PORT)
        {
            encounterUIGroup.SetActive(false);
            portUIGroup.SetActive(true);

            string portAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(localRefLocationPoint.BaseId);
            Facilities.PortFacilities facilities = (localRefLocationPoint as PortLocationPoint).Facilities;
            // Raises the player's warehouse storage level at this port to the facility's start
            // level when it is lower. A level already at or above the start level is left
            // unchanged.
            if (PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(portAssetsName) < facilities.warehouseData.StartLevel)
            {
                PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(portAssetsName, facilities.warehouseData.StartLevel);
            }
        }
        else
        {
            EncounterLocationPoint locationPoint = localRefLocationPoint as EncounterLocationPoint;
            if (locationPoint != null)
            {
                encounterActivityText.text = LocalizationManager.Inst.GetLocalizedValue(locationPoint.EncounterData.Activity);

                // Only battle or trade encounters get perk icons and a threat level. Other
                // encounters show the group with a green background and no threat or perks.
                if (locationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) ||
                    locationPoint.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE))
                {
                    SetupPerkIcon(locationPoint);

                    encounterUIGroup.SetActive(true);
                    portUIGroup.SetActive(false);

                    // Hostility takes priority over Guarded. A hostile guarded encounter is red, a
                    // guarded non-hostile one is yellow, and anything else is green.
                    if (locationPoint.Hostility)
                    {
                        encounterActivityBG.color = Color.red;
                    }
                    else if (locationPoint.Guarded)
                    {
                        encounterActivityBG.color = Color.yellow;
                    }
                    else
                    {
                        encounterActivityBG.color = Color.green;
                    }

                    // The threat level shown is the summed fleet power of the encounter's fleet.
                    threatLevelText.SetText(FleetDataManager.Inst.GetSumFleetPower(locationPoint.EncounterData.Fleetid).ToString());
                    threatGroup.SetActive(true);

                }
                else
                {
                    encounterUIGroup.SetActive(true);
                    portUIGroup.SetActive(false);
                    threatGroup.SetActive(false);
                    perkGroup.SetActive(false);
                    encounterActivityBG.color = Color.green;
                }
            }
        }
    }

    private void SetupPerkIcon(EncounterLocationPoint encounterLocation)
    {
        // List Icon Base on FleetPerk
        List<string> fleetIconIndex = FleetDataManager.Inst.GetStatusIconinfo(encounterLocation.EncounterData.Fleetid);

        if (fleetIconIndex.Count <= 0)
        {
            return;
        }

        ClearPerkIcons();
        foreach (string iconIndex in fleetIconIndex)
        {
            // Perk keys missing from the header panel's dictionary are skipped, so the icon count
            // can be lower than the list length.
            if (travelController.TravelLocationHeaderPanel.fleetIconInfoDict.ContainsKey(iconIndex))
            {
                TravelLocationHeaderPanel.FleetIconInformation fleetIconInfo =
                    travelController.TravelLocationHeaderPanel.fleetIconInfoDict[iconIndex];

                // Each perk clones the perkIconTemp template under perkTransform. images[1], the
                // second Image found in the clone's hierarchy, gets the perk sprite.
                GlobalTooltipTriggerArea perkIcon = Instantiate(perkIconTemp, perkTransform);
                perkIcon.gameObject.SetActive(true);
                Image[] images = perkIcon.GetComponentsInChildren<Image>();

                // Perk Information
                perkIcon.SetTooltipMessage(fleetIconInfo.HoverText, true);
                images[1].sprite = fleetIconInfo.IconPrefab;
                perkIcon.name = "Slot_" + fleetIconInfo.ToString() + (1).ToString();
            }
        }

        perkGroup.SetActive(false);
    }

    private void ClearPerkIcons()
    {
        // Starts at index 1, so the first child of perkTransform is kept and only later ones are
        // destroyed. Destroy is deferred to the end of the frame, so childCount does not shrink
        // during the loop.
        for (int i = 1; i < perkTransform.childCount; i++)
        {
            Destroy(perkTransform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Unlike a plain hide, this drops the setup, so EnableExteriorTravelInfo(true) will not show
    /// the panel again until another setup call.
    /// </summary>
    public void CancelCurrentSetup()
    {
        isAlreadySetup = false;
        PlayTransitionOut();
    }

    public void PlayTransitionOut()
    {
        uiTransition.PlayTransitionOut();
        IsShowing = false;
    }

    private void PlayTransitionIn()
    {
        // Guarded so that a panel already showing is not transitioned in again, and a panel that
        // was never set up never appears.
        if (!IsShowing && isAlreadySetup)
        {
            uiTransition.PlayTransitionIn();
            IsShowing = true;
        }
    }



}
