/*
 * Base class for scene-level mode controllers. In Awake it registers itself with the scene
 * controller, in Start it subscribes to global UI visibility, and it deactivates its sceneObjects
 * unless it is the active controller. The current and next game mode are static, so every
 * controller reads and writes the same values. Canvas visibility comes from two flags: the global
 * one and uiShouldVisible, which the canvas transition-in and transition-out methods set.
 * Subclasses supply the transition coroutines and call PlayBGM and StopBGM, which track the
 * playing track index in currentBGM, with -1 meaning none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractGameModeController : MonoBehaviour 
{
    public enum GameMode
    {
        NONE,
        TITLESCREEN,
        PORT,
        TRAVEL,
        BATTLE,
        MAINMENU,
        PVP,
        PVPMenu,
        TRAVELEDITOR,
        TUTORIAL_COMBAT,
        TUTORIAL_SHIPYARD,
        ShipEditor
    };

    public abstract string ControllerName { get; }
    public abstract void BeforeSceneTransition();
    public abstract void AfterSceneTransition();

    /// <summary>
    /// Static, so it is shared by all controllers and keeps its value across scene loads; it starts
    /// at TITLESCREEN.
    /// </summary>
    protected static GameMode currentGameMode = GameMode.TITLESCREEN;
    public GameMode CurrentGameMode { get { return currentGameMode; } }

    /// <summary>
    /// Set only by SetTransitionToGameMode and shared by every controller, like currentGameMode.
    /// </summary>
    protected static GameMode nextGamemode;
    public GameMode NextGameMode { get { return nextGamemode; } }

    [Header("--AbstractGameModeController--")]
    public List<Transform> sceneObjects;
    public Canvas SceneCanvas;

    /// <summary>
    /// Passed to CameraManager in TriggerTransitionIn to choose whether the persistent environment
    /// renders in this mode.
    /// </summary>
    [SerializeField]
    private bool renderPersistenceEnvironment = false;

    [SerializeField]
    protected SceneBGM sceneBGMWwiseEvents;
    /// <summary>
    /// Index into sceneBGMWwiseEvents.bgmWwiseEvents of the playing track, or -1 when none is
    /// playing; Awake resets it.
    /// </summary>
    protected int currentBGM;

    [SerializeField]
    [Header("UiTransition")]
    private UiTransitionComponent[] uiTransitionList;
    /// <summary>
    /// Delay in seconds between each element started by the staggered canvas transition-in.
    /// </summary>
    protected float transitionInterval = 0.05f;
    /// <summary>
    /// Kept so that a new canvas transition, in or out, can stop a staggered sequence that is still
    /// running.
    /// </summary>
    private Coroutine transitionCoroutine;
    /// <summary>
    /// This controller's own wish for the canvas to show; ApplyProperCanvasVisibility combines it
    /// with the global flag.
    /// </summary>
    private bool uiShouldVisible;

    protected SceneController sceneController;

    #region System
    protected virtual void Awake()
    {
        currentBGM = -1;
        sceneController = SceneController.Inst;
        if (sceneController != null)
        {
            // The controller is registered under ControllerName.
            sceneController.AddGameController(ControllerName, this);
        }
    }

    protected virtual void OnDestroy()
    {
        // With no visibility manager there is nothing to unsubscribe from, and the method returns
        // here.
        if (GlobalUiVisibilityManager.inst == null)
        {
            return;
        }

        GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisibilityChanged;
        if (sceneController != null)
        {
            sceneController.RemoveGameController(gameObject.scene.name);
        }
    }

    protected virtual void Start()
    {
        if (GlobalUiVisibilityManager.inst != null)
        {
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisibilityChanged;
        }

        // Seeded from the canvas's authored state, so a canvas that starts hidden stays hidden
        // when the global visibility changes.
        uiShouldVisible = SceneCanvas.enabled;
        // Runs only when some controller is already active; otherwise the scene objects keep their
        // authored state.
        if (sceneController != null && sceneController.GetCurrentActiveController() != null)
        {
            // Controllers that are not active hide their scene objects, so only the active mode's
            // objects show.
            SetEnableSceneObjects(this == sceneController.GetCurrentActiveController());
        }
    }

    private void OnGlobalUiVisibilityChanged(bool newVisibility)
    {
        ApplyProperCanvasVisibility();
    }

    private void ApplyProperCanvasVisibility()
    {
        // The canvas shows only when both flags are true; for example, with global visibility off
        // it stays hidden even after a transition in.
        SceneCanvas.enabled = GlobalUiVisibilityManager.inst.globalUiVisibility && uiShouldVisible;
    }

    public virtual void UpdateController()
    {
        
    }

    public static GameMode GetCurrentGameMode()
    {
        return currentGameMode;
    }
    #endregion

    #region Transition

    protected virtual void TriggerTransitionIn()
    {
        CameraManager.Inst.SetEnableEnvironment(renderPersistenceEnvironment);
        StartCoroutine(TransitionTransitionIn());
    }

    public virtual void TriggerTransitionOut()
    {     
        StartCoroutine(TransitionTransitionOut());
    }

    protected virtual void SetEnableSceneObjects(bool enable)
    {
        foreach (Transform t in sceneObjects)
        {
            t.gameObject.SetActive(enable);
        }
    }

    public void SetTransitionToGameMode(GameMode gamemode)
    {
        nextGamemode = gamemode;
    }

    public virtual void TriggerTimeMinute(int minute)
    {
        return;
    }

    protected virtual IEnumerator TransitionTransitionIn()
    {
        yield break;
    }

    protected virtual IEnumerator TransitionTransitionOut()
    {
        yield break;
    }

    /// <summary>
    /// The canvas is enabled before the elements animate, and any running staggered sequence is
    /// stopped before a new one starts.
    /// </summary>
    public virtual void SceneCanvasPlayTransitionIn()
    {
        uiShouldVisible = true;
        ApplyProperCanvasVisibility();

        if (transitionCoroutine != null)
        {
            StopCoroutine(transitionCoroutine);
        }
        transitionCoroutine = StartCoroutine(SceneCanvasPlayTransitionInCoroutine());
    }

    private IEnumerator SceneCanvasPlayTransitionInCoroutine()
    {
        WaitForSeconds wait = new WaitForSeconds(transitionInterval);
        // Only elements flagged VisibleWhenStart play, and each is followed by a wait; for
        // example, three flagged elements at 0.05 s start at 0, 0.05 and 0.10 s.
        foreach (var ui in uiTransitionList)
        {
            if (ui.VisibleWhenStart)
            {
                ui.PlayTransitionIn(null, false);
                yield return wait;
            }
        }
    }

    public virtual void SceneCanvasPlayTransitionOut()
    {
        if (transitionCoroutine != null)
        {
            StopCoroutine(transitionCoroutine);
        }
        // All elements play out at once, and only the last one gets a callback that hides the
        // canvas when it finishes; with an empty list nothing plays and the canvas stays enabled.
        for (int i = 0; i < uiTransitionList.Length; ++i)
        {
            if (i == uiTransitionList.Length - 1)
            {
                uiTransitionList[i].PlayTransitionOut(() =>
                {
                    uiShouldVisible = false;
                    ApplyProperCanvasVisibility();
                });
            }
            else
            {
                uiTransitionList[i].PlayTransitionOut();
            }
        }
    }

    protected void PlayBGM(int bgm)
    {
        // Requesting the track that is already playing does nothing, so the music does not
        // restart.
        if (currentBGM == bgm)
        {
            return;
        }
        // The previous track's stop event is posted before the new play event; both are posted on
        // the main camera's object.
        if (currentBGM != -1)
        {
            StopBGM();
        }
        AkSoundEngine.PostEvent(
            sceneBGMWwiseEvents.bgmWwiseEvents[bgm].playEvent,
            CameraManager.Inst.MainCamera.gameObject);
        currentBGM = bgm;
    }

    protected void StopBGM()
    {
        // Returns early when nothing is playing, so no stop event is posted.
        if (currentBGM == -1)
        {
            return;
        }
        AkSoundEngine.PostEvent(
            sceneBGMWwiseEvents.bgmWwiseEvents[currentBGM].stopEvent,
            CameraManager.Inst.MainCamera.gameObject);
        currentBGM = -1;
    }
    #endregion

    /// <summary>
    /// Changes the shared static mode, which affects every controller.
    /// </summary>
    public void SetCurrentGameModeToTitleScreen()
    {
        currentGameMode = GameMode.TITLESCREEN;
    }

    public virtual void RefreshOfficerNotification()
    {
        
    }
}
