/*
 * Plays scene transitions and the opening cinematic through one PlayableDirector, and lets the
 * player skip the opening. PlayTimeline picks an asset by TimelineType; the start-game case first
 * resets skip state through CleanupStartSequenceElementsState. Skipping works only after
 * AllowSkipSequence sets isCanSkip. Update then shows a timed prompt or starts
 * SkipStartSequenceCoroutine, which covers the screen, stops the director, sets up travel and the
 * encounter, and restores UI and input. A PlayerPrefs flag for the tutorial encounter is read in
 * Awake, cleared by SpawnEncounter and set again on the travel-to-port transition.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Playables;


public class TimelineManager : MonoBehaviour
{
    /// <summary>
    /// Set on every Awake, so the latest instance to wake replaces any earlier one.
    /// </summary>
    public static TimelineManager Inst;

    private void Awake()
    {
        Inst = this;
        // A saved 1 sets the flag. Any other value, including a missing key that reads as 0, is
        // flipped to true, so the flag is true after Awake either way.
        IsTutorialEncounterEnded = PlayerPrefs.GetInt(tutorialEnded) == 1;
        if (!IsTutorialEncounterEnded)
        {
            IsTutorialEncounterEnded = !IsTutorialEncounterEnded;
        }
    }

    public enum TimelineType
    {
        PortToTravel,
        TravelToPort,
        BattleToTravel,
        TravelToBattle,
        StartGame,
        IntroVideoSubtitle
    }

    /// <summary>
    /// PlayerPrefs key that holds 1 after the travel-to-port transition and 0 after SpawnEncounter.
    /// </summary>
    private const string tutorialEnded = "TutorialEnded";
    public bool IsTutorialEncounterEnded { get; private set; }

    #region Sequence
    [SerializeField, Header("SceneTimeline")]
    private PlayableAsset PortToTravelTransition;
    [SerializeField]
    private PlayableAsset TravelToPortTransition;
    [SerializeField]
    private PlayableAsset BattleToTravelTransition;
    [SerializeField]
    private PlayableAsset TravelToBattleTransition;
    [SerializeField]
    private PlayableAsset StartGameSequence;
    [SerializeField]
    private PlayableAsset IntroVideoSubtitleSequence;
    [SerializeField]
    private PlayableDirector director;

    // Start Sequence
    [Header("StartSequence GameObject")]
    [SerializeField]
    private GameObject startSequenceGrp; // This group is active until the last skippable sequence is finished
    [SerializeField]
    private UiTransitionComponent[] startSequenceUiTransitionComps;
    [SerializeField]
    private Image fullscreenImage;
    [SerializeField]
    private TestAirshipRigging cinematicDummyShip;
    [SerializeField]
    private GameObject skipPromptText;

    [HideInInspector]
    public bool isInCinematicSequence = false;
    /// <summary>
    /// Gate for the skip handling in Update; only AllowSkipSequence sets it, while cleanup, the
    /// skip coroutine and SpawnEncounter clear it.
    /// </summary>
    private bool isCanSkip = false;
    /// <summary>
    /// A non-null handle means that coroutine is running; each coroutine nulls its own handle at
    /// its end, and cleanup stops and nulls both.
    /// </summary>
    private Coroutine skipStartSequenceCr = null;
    private Coroutine skipPromptTextCr = null;
    #endregion
    /// <summary>
    /// Each case plays its asset once with DirectorWrapMode.None, so the director neither loops nor
    /// holds the last frame.
    /// </summary>
    public void PlayTimeline(TimelineType type)
    {
        switch (type)
        {
            case TimelineType.PortToTravel:
                director.Play(PortToTravelTransition, DirectorWrapMode.None);
                break;
            case TimelineType.TravelToPort:
                director.Play(TravelToPortTransition, DirectorWrapMode.None);

                // Arriving at port saves 1, which undoes the reset done in SpawnEncounter.
                if (!IsTutorialEncounterEnded)
                {
                    IsTutorialEncounterEnded = true;
                    PlayerPrefs.SetInt(tutorialEnded, 1);
                }
                break;
            case TimelineType.BattleToTravel:
                director.Play(BattleToTravelTransition, DirectorWrapMode.None);
                break;
            case TimelineType.TravelToBattle:
                director.Play(TravelToBattleTransition, DirectorWrapMode.None);
                break;
            // Cleanup runs first, so a restarted opening begins with skipping off, both coroutines
            // stopped and the group hidden before it is shown again.
            case TimelineType.StartGame:
                // Element Cache
                CleanupStartSequenceElementsState();
                skipPromptText.SetActive(false);
                startSequenceGrp.SetActive(true);
                // The subtitle child is found by name; if it is renamed, Find returns null and
                // GetComponent throws.
                TextMeshProUGUI textComp = startSequenceGrp.transform.Find("TimelineSubtitleText").GetComponent<TextMeshProUGUI>();
                textComp.SetText(string.Empty);
                director.Play(StartGameSequence, DirectorWrapMode.None);
                break;
            case TimelineType.IntroVideoSubtitle:
                director.Play(IntroVideoSubtitleSequence, DirectorWrapMode.None);
                break;
        }

    }

    public void StopTimeline()
    {
        director.Stop();
    }
    public void PauseTimeline()
    {
        director.Pause();
    }
    public void ResumeTimeline()
    {
        director.Resume();
    }

    /// <summary>
    /// Each handle is checked for null, so with no coroutine running this only resets the flag and
    /// hides both objects.
    /// </summary>
    public void CleanupStartSequenceElementsState()
    {
        isCanSkip = false;
        WorldMap.OverrideIsPauseVoyage(false);
        // Stop Skip Sequence
        if (skipStartSequenceCr != null)
        {
            StopCoroutine(skipStartSequenceCr);
            skipStartSequenceCr = null;
        }
        if (skipPromptTextCr != null)
        {
            StopCoroutine(skipPromptTextCr);
            skipPromptTextCr = null;
        }
        skipPromptText.SetActive(false);
        startSequenceGrp.SetActive(false);
    }

    #region Skip Sequence
    public void Update()
    {

        if (isCanSkip)
        {
            if (InputSystemManager.WasSkipKeyPressedThisFrame())
            {
                // Show Skip Hint
                if (skipStartSequenceCr == null)
                {
                    // Pressing the skip key again while the prompt is visible restarts its
                    // three-second timer.
                    if (skipPromptTextCr != null)
                    {
                        StopCoroutine(skipPromptTextCr);
                    }
                    skipPromptTextCr = StartCoroutine(ShowSkipPromptTextCoroutine());
                }
            }

            // Escape starts the skip only once and hides any visible prompt in the same frame.
            if (Keyboard.current[Key.Escape].wasPressedThisFrame)
            {
                // Skip sequence
                if (skipStartSequenceCr == null)
                {
                    skipStartSequenceCr = StartCoroutine(SkipStartSequenceCoroutine());

                    if (skipPromptTextCr != null)
                    {
                        StopCoroutine(skipPromptTextCr);
                        skipPromptTextCr = null;
                        skipPromptText.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// All waits use real time, so Time.timeScale does not affect them: 1 second under the cover, 2
    /// seconds after setup, then 0.5 seconds after the cover is removed, 3.5 seconds in all.
    /// </summary>
    private IEnumerator SkipStartSequenceCoroutine()
    {
        // Cleared at once, so Update stops reading skip input while the skip runs.
        isCanSkip = false;
        // The loading screen hides the view during the first wait and the setup that follows.
        PlayFullScreenTransition(true);
        yield return new WaitForSecondsRealtime(1);
        director.Stop();
        foreach (UiTransitionComponent c in startSequenceUiTransitionComps)
        {
            c.PlayTransitionOut(null, true);
        }
        // Sets up travel directly: the focus override is cleared, the dummy ship is hidden, travel
        // is stopped, the encounter is spawned and the travel camera is reset.
        FocusPlayer();
        PlayDummyShipSequence(false);
        PlayerStopTravel();
        SpawnEncounter();
        ((TravelCamera)CameraManager.Inst.GetGameModeCamera(AbstractGameModeController.GameMode.TRAVEL)).ResetCameraAfterCinematicSequence();
        // Both music events stop here; battle music starts 2 seconds later with the
        // Battle_Intensity switch set.
        AKPostEvent("Stop_Travel_01");
        AKPostEvent("Stop_Battle_01");
        yield return new WaitForSecondsRealtime(2);
        startSequenceGrp.SetActive(false);
        AKPostEvent("Play_Battle_01");
        BattleBgmSwitch();
        PlayFullScreenTransition(false);
        yield return new WaitForSecondsRealtime(.5f);
        ToggleUiAndPlayerInput(true);
        skipStartSequenceCr = null;
    }

    /// <summary>
    /// Shows the prompt for 3 seconds of real time, then hides it and clears its own handle.
    /// </summary>
    private IEnumerator ShowSkipPromptTextCoroutine()
    {
        skipPromptText.SetActive(true);
        yield return new WaitForSecondsRealtime(3);
        skipPromptText.SetActive(false);
        skipPromptTextCr = null;
    }
    #endregion

    #region Minor Functions
    public bool HasSilberblumInvitationItem()
    {
        // Asks the inventory for item ID keyitem17 with a count of 1.
        return PlayerManager.Inst.Inventory.IsPlayerHasItem("keyitem17", 1);
    }

    /// <summary>
    /// Global UI visibility follows isOn in both cases; turning on re-enables only UI control,
    /// while turning off disables both global input and UI control.
    /// </summary>
    public void ToggleUiAndPlayerInput(bool isOn)
    {
        GlobalUiVisibilityManager.inst.SetGlobalUiVisibility(isOn);

        if (isOn)
        {
            InputSystemManager.Inst.SetActiveUiControl(true);
        }
        else
        {
            InputSystemManager.Inst.SetGlobalInputControl(false);
            InputSystemManager.Inst.SetActiveUiControl(false);
        }
    }

    /// <summary>
    /// Does nothing outside the travel scene, because the cast to TravelController then gives null.
    /// </summary>
    public void PlayerToSilberblumHQ()
    {
        var controller = SceneController.Inst.GetCurrentActiveController() as TravelController;

        if (controller != null)
        {
            // Moves the player ship to the scene origin and resets the dummy ship, then sends the
            // airship to the port with location ID 100000.
            PlayerManager.Inst.Airship.GetPlayerShip().transform.position = Vector3.zero;
            cinematicDummyShip.CinematicResetShipPos();
            PlayerManager.Inst.Airship.Location.GotoInterestPoint(controller.portManager.GetPortByLocationID(100000));
            PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetActiveInActiveValueOverDuration(1, 0);
        }
    }

    /// <summary>
    /// Only in the travel scene: clears the voyage destination and the ship's target position, and
    /// cancels cruising if it has started.
    /// </summary>
    public void PlayerStopTravel()
    {
        // In battle scene there are no travel controller.
        if (SceneController.Inst.GetCurrentActiveController() as TravelController != null)
        {
            PlayerManager.Inst.Airship.Location.ResetVoyageDestination();
            PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(null);
            if (PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted)
            {
                PlayerManager.Inst.Airship.CruisingProcesser.CancelCruising(false);
            }
        }
    }

    /// <summary>
    /// Both focus methods write the same static camera override; FocusPlayer sets it to null.
    /// </summary>
    public void SwitchFocus(Transform t)
    {
        AAFreeCamera.overrideFocusTarget = t;
    }

    public void FocusPlayer()
    {
        AAFreeCamera.overrideFocusTarget = null;
    }

    /// <summary>
    /// Events are posted on the main camera's GameObject, the same object that SoundManager uses
    /// for its volume RTPCs.
    /// </summary>
    public void AKPostEvent(string str)
    {
        AkSoundEngine.PostEvent(str, CameraManager.Inst.MainCamera.gameObject);
    }

    public void BattleBgmSwitch()
    {
        AkSoundEngine.SetSwitch("Battle_Intensity", "sw1", CameraManager.Inst.MainCamera.gameObject);
    }

    /// <summary>
    /// Also clears isCanSkip, so skipping stops once the encounter has been spawned.
    /// </summary>
    public void SpawnEncounter()
    {

        isCanSkip = false;

        // Takes the scripted encounter at index 60, so the list must hold at least 61 entries.
        ScriptedEncounterData data = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList[60];

        // Resets the tutorial flag and saves 0; the TravelToPort transition sets it back to 1.
        IsTutorialEncounterEnded = false;
        PlayerPrefs.SetInt(tutorialEnded, 0);

        TravelController controller = SceneController.Inst.GetGameController<TravelController>();
        EncounterLocationPoint encounterLocation = controller.encounterManager.CreateEncounterLocation(data);
        controller.encounterManager.ScriptedEncounterLocations.Add(data.Encounterid, encounterLocation);
        // Vector2.left times 200 is (-200, 0); mapped to scene space as (x, 0, y) it becomes
        // (-200, 0, 0), so the encounter is placed 200 units along negative X from the player
        // ship.
        Vector2 distance = Vector2.left;
        distance *= 200f;
        var EnemyWorldCoord = WorldOriginManager.GetWorldCoordsFromScenePos(PlayerManager.Inst.Airship.GetPlayerShip().Position() + new Vector3(distance.x, 0, distance.y));
        encounterLocation.SetWorldCoordOriginPosition(EnemyWorldCoord);
        // reset camera position back since it scrolled down during timeline sequence
        ((TravelCamera)CameraManager.Inst.GetGameModeCamera(AbstractGameModeController.GameMode.TRAVEL)).ResetCameraAfterCinematicSequence();
    }

    /// <summary>
    /// Showing resets the position before activating the ship and then turns it forward; hiding
    /// deactivates it first and then resets the position.
    /// </summary>
    public void PlayDummyShipSequence(bool isPlay)
    {
        if (isPlay)
        {
            cinematicDummyShip.CinematicResetShipPos();
            cinematicDummyShip.gameObject.SetActive(true);
            cinematicDummyShip.CinematicSetShipForward();
        }
        else
        {
            cinematicDummyShip.gameObject.SetActive(false);
            cinematicDummyShip.CinematicResetShipPos();
        }
    }

    /// <summary>
    /// The loading screen serves as the fullscreen cover: true shows it and false removes it.
    /// </summary>
    public void PlayFullScreenTransition(bool isTransitionIn)
    {
        if (isTransitionIn)
        {
            SceneController.Inst.ShowLoadingScreen();
        }
        else
        {
            SceneController.Inst.RemoveLoadingScreen();
        }
    }

    /// <summary>
    /// The only place that sets isCanSkip to true; until this is called, Update ignores skip input.
    /// </summary>
    public void AllowSkipSequence()
    {
        isCanSkip = true;
    }

    #endregion
}
