/*
 * Plays the intro video while the main menu scene streams in, then hands over to the welcome
 * screen and finally to whichever game controller is active. Start begins loading MAINMENU, and
 * one second after that scene loads the video plays; its started event starts audio, subtitles and
 * TransitionToMainMenu. That coroutine waits for the main menu controller, for the video to end or
 * be skipped, and for the welcome animation before setting isVideoStopped. Only then does a skip
 * key press start TransitionOut, which destroys this object and runs the active controller's
 * transition.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

using TMPro;

public class PreCutsceneController : MonoBehaviour
{
    #region Attributes

    #region Private

    [SerializeField]
    private Canvas persistenceCanvas;

    [SerializeField]
    private VideoPlayer videoPlayer;
    [SerializeField]
    private Image blockingImage;
    [SerializeField]
    private RawImage videoImage;
    [SerializeField]
    private Animator welcomeScreenAnimator;
    [SerializeField]
    private TextMeshProUGUI subtitle;

    [SerializeField]
    private string pathToVp8File;
    /// <summary>
    /// It is appended directly to the streaming assets path, so it must begin with its own path
    /// separator.
    /// </summary>
    [SerializeField]
    private string pathToMP4File;

    [SerializeField]
    private GameObject skipPrompt;
    /// <summary>
    /// Handle to the running prompt coroutine, so that a repeated key press restarts its
    /// three-second timer.
    /// </summary>
    private Coroutine skipPromptCr;

    private bool isSceneLoading;    //used to keep the loop active until scene is loaded
    /// <summary>
    /// Set only at the very end of TransitionToMainMenu, after the welcome animation; Update uses
    /// it to allow TransitionOut.
    /// </summary>
    private bool isVideoStopped;

    /// <summary>
    /// Indicator to prevent the skipping text from appearing when the scene loaded but the video hasn't start. Also used to
    /// disable the skip ability after we begin our transition out.
    /// </summary>
    private bool isTransitioning;   

    /// <summary>
    /// Set by the close action; TransitionToMainMenu reads it to stop the video instead of waiting
    /// for it to end.
    /// </summary>
    private bool isSkiped = false;

    // for the case where sceneMain is load & video started twice (because it's loaded again through Title & then Travel).
    private bool isVideoAlreadyStarted = false;

    #endregion

    #endregion

    #region MonoBehaviours

    private void Awake()
    {
        persistenceCanvas.gameObject.SetActive(true);
        skipPrompt.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        InputSystemManager.Inst.onClose -= SkipIntro;
    }

    private void Start()
    {
        SceneController.Inst.LoadStreamingScene(AbstractGameModeController.GameMode.MAINMENU.ToString());

        SceneManager.sceneLoaded += PlayIntroVideoAfterSceneLoaded;

        isVideoStopped = false;
        isSceneLoading = true;

        SetupMovieFile();

        videoPlayer.started += OnVideoStarted;

        InputSystemManager.Inst.onClose += SkipIntro;
    }

    private void PlayIntroVideoAfterSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Other scene loads are ignored; the handler unsubscribes after the first MAINMENU load,
        // so the video is started from here only once.
        if (scene.name == "MAINMENU")
        {
            StartCoroutine(DelayStartVideoCoroutine());

            SceneManager.sceneLoaded -= PlayIntroVideoAfterSceneLoaded;
        }
    }

    IEnumerator DelayStartVideoCoroutine()
    {
        // A realtime wait, so it is unaffected by time scale.
        yield return new WaitForSecondsRealtime(1.0f);
        videoPlayer.Play();
    }

    void SetupMovieFile()
    {
        videoPlayer.url = Application.streamingAssetsPath + pathToMP4File;
    }

    void SkipIntro()
    {
        isSkiped = true;
        // While loading, the skip is only recorded; TransitionToMainMenu acts on it later.
        if (isSceneLoading)
        {
            return;
        }

        // Stopping the video, subtitle timeline and sounds lets the WaitUntil in
        // TransitionToMainMenu finish.
        if (videoPlayer.isPlaying)
        {
            // force the "press skip key to skip cutscene" text to be hidden
            skipPrompt.SetActive(false);

            videoPlayer.Stop();

            TimelineManager.Inst.StopTimeline();
            AkSoundEngine.StopAll(CameraManager.Inst.MainCamera.gameObject);
        }
    }

    void Update()
    {
        // The skip key is polled here, apart from the close action subscribed in Start.
        if(InputSystemManager.WasSkipKeyPressedThisFrame())
        {
            if(isVideoStopped && !isTransitioning)
            {
                isTransitioning = true;
                skipPrompt.SetActive(false);
                StartCoroutine(TransitionOut());
            }
            // We only should show the skip prompt if the video is playing. We don't want it if the scene is just loaded.
            else if(!isVideoStopped && videoPlayer.isPlaying)
            {
                if (skipPromptCr != null)
                {
                    StopCoroutine(skipPromptCr);
                }

                skipPromptCr = StartCoroutine(DisplaySkipPromptThenDelayHidden());
            }
        }
    }

    IEnumerator DisplaySkipPromptThenDelayHidden()
    {
        skipPrompt.SetActive(true);
        // A scaled wait, unlike the realtime delay before playback.
        yield return new WaitForSeconds(3.0f);
        skipPrompt.SetActive(false);
        skipPromptCr = null;
    }

    IEnumerator TransitionToMainMenu()
    {
        MainMenuController mainMenuController;
        // Polls once per frame until the main menu controller is registered.
        while (true)
        {
            mainMenuController = SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.MAINMENU.ToString()) as MainMenuController;
            if (mainMenuController != null)
            {
                break;
            }
            yield return null;
        }
        
        mainMenuController.ShowPortModel(false);
        
        blockingImage.gameObject.SetActive(false);
        welcomeScreenAnimator.gameObject.SetActive(true);
        welcomeScreenAnimator.SetTrigger("TransitionIn");

        // After this point, SkipIntro stops the video directly instead of only recording the skip.
        isSceneLoading = false;

        if(!isSkiped)
        {
            // Waits until the video has ended or is paused.
            yield return new WaitUntil(() => !videoPlayer.isPlaying || videoPlayer.isPaused);
        }
        else
        {
            videoPlayer.Stop();
            AkSoundEngine.StopAll(CameraManager.Inst.MainCamera.gameObject);
        }

        mainMenuController.ShowPortModel(true);

        CameraManager.Inst.SetEnableEnvironment(false);
        skipPrompt.SetActive(false);
        videoImage.gameObject.SetActive(false);
        subtitle.gameObject.SetActive(false);
        // Reset so that a later started event runs its setup again.
        isVideoAlreadyStarted = false;

        SceneController.Inst.SetSceneActive(AbstractGameModeController.GameMode.MAINMENU.ToString());
        AkSoundEngine.PostEvent("Play_Welcome", CameraManager.Inst.MainCamera.gameObject);

        welcomeScreenAnimator.SetTrigger("Welcome");
        yield return AnimatorHelper.WaitForState(welcomeScreenAnimator, "Welcome", 1);

        // Only now can the skip key begin TransitionOut.
        isVideoStopped = true;
    }
    IEnumerator TransitionOut()
    {
        skipPrompt.SetActive(false);

        var currentController = SceneController.Inst.GetCurrentActiveController();
        // The main menu stays silent here; other controllers get the start sound and the welcome
        // sound is stopped.
        if (!(currentController is MainMenuController))
        {
            SoundManager.Inst.PlayGUISfx(SfxEnum.Play_Transit_Start_Game);
            AkSoundEngine.PostEvent("Stop_Welcome", CameraManager.Inst.MainCamera.gameObject);
        }

        welcomeScreenAnimator.SetTrigger("TransitionOut");

        // wait for animation to end before starting to destroy screens used for intro
        yield return AnimatorHelper.WaitForState(welcomeScreenAnimator, "TransitionOut", 1);

        // Destroy takes effect at the end of the frame, so the rest of this coroutine still runs.
        Destroy(gameObject);
        PlayerManager.Inst.Init();

        if (currentController is MainMenuController)
        {
            currentController.SetTransitionToGameMode(AbstractGameModeController.GameMode.MAINMENU);
            currentController.AfterSceneTransition();
        } else {
            if (currentController is PortController)
            {
                currentController.SetTransitionToGameMode(AbstractGameModeController.GameMode.PORT);
            }

            if (currentController is TravelController)
            {
                currentController.SetTransitionToGameMode(AbstractGameModeController.GameMode.TRAVEL);
            }

            currentController.AfterSceneTransition();
            PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetEngineSoundState(true);
            PersistencePanel.Inst.PlayTransitionIn();
        }

        PersistencePanel.Inst.BindOnEscape();
    }

    void OnVideoStarted(UnityEngine.Video.VideoPlayer vp)
    {
        // Guards against the started event firing more than once.
        if (isVideoAlreadyStarted)
            return;

        isVideoAlreadyStarted = true;

        AkSoundEngine.SetState(SoundManager.MAIN_AUDIO_STATE, SoundManager.MainAudioState.Default);
        AkSoundEngine.PostEvent("Play_Intro_Cutscene", CameraManager.Inst.MainCamera.gameObject);

        TimelineManager.Inst.PlayTimeline(TimelineManager.TimelineType.IntroVideoSubtitle);

        StartCoroutine(TransitionToMainMenu());
    }

    #endregion MonoBehaviours
}
