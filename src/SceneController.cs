using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Lives in the persistence scene. Keeps the game mode controllers by name, loads and unloads the
/// game scenes additively, drives the controller of the active scene each frame, and shows the
/// loading screens.
/// </summary>
public class SceneController : MonoBehaviour
{
    public static SceneController Inst;

    [Header("Loading")]
    [SerializeField]
    private LoadingScreen loadingScreen;
    [SerializeField]
    private LoadingScreen pvpLoadingScreen;
    [SerializeField]
    private UiTransitionComponent loadingIndicator;

    /// <summary>
    /// Full screen image on top of every canvas; it takes the raycasts while UI transitions play.
    /// </summary>
    [SerializeField]
    private Image raycastBlocker;

    private LoadingScreen currentLoadingScreen;

    /// <summary>
    /// Scene names and controller names differ in case only ("Tutorial_Combat" and
    /// TUTORIAL_COMBAT), so every lookup ignores case.
    /// </summary>
    private Dictionary<string, AbstractGameModeController> gameControllers = new Dictionary<string, AbstractGameModeController>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Scenes whose load or unload is still running, with the last state asked for: true to load,
    /// false to unload.
    /// </summary>
    private Dictionary<string, bool> pendingScenes = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
    private HashSet<string> overlayScenes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Every scene loaded through here: the game scenes, as against the persistence scene and the
    /// language selection.
    /// </summary>
    private HashSet<string> gameScenes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    void Awake()
    {
        Inst = this;
    }

    void Update()
    {
        AbstractGameModeController controller = GetCurrentActiveController();
        if (controller != null)
        {
            controller.UpdateController();
        }
    }

    #region Game Controllers
    public void AddGameController(string controllerName, AbstractGameModeController controller)
    {
        gameControllers[controllerName] = controller;
    }

    public void RemoveGameController(string controllerName)
    {
        gameControllers.Remove(controllerName);
    }

    public AbstractGameModeController GetGameController(string controllerName)
    {
        AbstractGameModeController controller;
        if (gameControllers.TryGetValue(controllerName, out controller) && controller != null)
        {
            return controller;
        }
        return null;
    }

    public T GetGameController<T>() where T : AbstractGameModeController
    {
        foreach (AbstractGameModeController controller in gameControllers.Values)
        {
            if (controller != null && controller is T)
            {
                return (T)controller;
            }
        }
        return null;
    }

    /// <summary>
    /// The controller of the active scene; null while an overlay without a controller (Shipyard,
    /// DriveSimulator) or the persistence scene is active.
    /// </summary>
    public AbstractGameModeController GetCurrentActiveController()
    {
        return GetGameController(SceneManager.GetActiveScene().name);
    }

    public AbstractGameModeController.GameMode GetCurrentGameMode()
    {
        return AbstractGameModeController.GetCurrentGameMode();
    }

    public void UpdateTimeMinute(int minute)
    {
        AbstractGameModeController controller = GetCurrentActiveController();
        if (controller != null)
        {
            controller.TriggerTimeMinute(minute);
        }
    }
    #endregion

    #region Scenes
    /// <summary>
    /// Loads the scene additively and leaves the active scene as it is.
    /// </summary>
    public void LoadStreamingScene(string sceneName)
    {
        gameScenes.Add(sceneName);
        RequestScene(sceneName, true);
    }

    /// <summary>
    /// Loads the scene additively and makes it the active scene once it is loaded.
    /// </summary>
    public void LoadSceneOverlay(string sceneName)
    {
        gameScenes.Add(sceneName);
        if (IsSceneLoaded(sceneName) && !pendingScenes.ContainsKey(sceneName))
        {
            SetSceneActive(sceneName);
            return;
        }
        overlayScenes.Add(sceneName);
        RequestScene(sceneName, true);
    }

    public void UnLoadStreamingScene(string sceneName)
    {
        overlayScenes.Remove(sceneName);
        RequestScene(sceneName, false);
    }

    /// <summary>
    /// Unloads the active scene, then the scene loaded last, the one under it, becomes active.
    /// </summary>
    public void UnLoadCurrentScene()
    {
        StartCoroutine(UnLoadCurrentSceneCoroutine(SceneManager.GetActiveScene().name));
    }

    /// <summary>
    /// Unloads every scene loaded through here. The active scene stays unless includeActiveScene is
    /// set, so a controller that calls this keeps running and unloads its own scene later.
    /// </summary>
    public void UnloadAllGameScene(bool includeActiveScene = false)
    {
        string activeSceneName = SceneManager.GetActiveScene().name;
        foreach (string sceneName in new List<string>(gameScenes))
        {
            if (includeActiveScene || !string.Equals(sceneName, activeSceneName, StringComparison.OrdinalIgnoreCase))
            {
                UnLoadStreamingScene(sceneName);
            }
        }
    }

    /// <summary>
    /// The current controller gets BeforeSceneTransition, the named scene becomes active, then its
    /// controller gets AfterSceneTransition. The scene must already be loaded.
    /// </summary>
    public void TransistionAndSwitchScene(string sceneName)
    {
        AbstractGameModeController currentController = GetCurrentActiveController();
        if (currentController != null)
        {
            currentController.BeforeSceneTransition();
        }
        SetSceneActive(sceneName);
        GetGameController(sceneName).AfterSceneTransition();
    }

    public void SetSceneActive(string sceneName)
    {
        Scene scene = GetLoadedScene(sceneName);
        if (scene.isLoaded)
        {
            SceneManager.SetActiveScene(scene);
        }
    }

    /// <summary>
    /// A scene that is still loading counts as loaded, and one that is unloading as not loaded, so
    /// a caller that asks every frame starts each load or unload once.
    /// </summary>
    public bool IsSceneLoaded(string sceneName)
    {
        bool toLoad;
        if (pendingScenes.TryGetValue(sceneName, out toLoad))
        {
            return toLoad;
        }
        return GetLoadedScene(sceneName).isLoaded;
    }

    private void RequestScene(string sceneName, bool toLoad)
    {
        if (IsSceneLoaded(sceneName) == toLoad)
        {
            return;
        }
        bool isRunning = pendingScenes.ContainsKey(sceneName);
        pendingScenes[sceneName] = toLoad;
        if (!isRunning)
        {
            StartCoroutine(ProcessSceneRequest(sceneName));
        }
    }

    /// <summary>
    /// One load or unload runs at a time per scene; a request made meanwhile runs after it.
    /// </summary>
    private IEnumerator ProcessSceneRequest(string sceneName)
    {
        bool toLoad;
        while (pendingScenes.TryGetValue(sceneName, out toLoad))
        {
            Scene scene = GetLoadedScene(sceneName);
            if (toLoad && !scene.isLoaded)
            {
                yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            }
            else if (!toLoad && scene.isLoaded)
            {
                yield return SceneManager.UnloadSceneAsync(scene.name);
            }

            if (pendingScenes[sceneName] == toLoad)
            {
                pendingScenes.Remove(sceneName);
                if (toLoad && overlayScenes.Remove(sceneName))
                {
                    SetSceneActive(sceneName);
                }
            }
        }
    }

    private IEnumerator UnLoadCurrentSceneCoroutine(string sceneName)
    {
        UnLoadStreamingScene(sceneName);
        while (pendingScenes.ContainsKey(sceneName))
        {
            yield return null;
        }
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));
    }

    private Scene GetLoadedScene(string sceneName)
    {
        for (int i = 0; i < SceneManager.sceneCount; ++i)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.isLoaded && string.Equals(scene.name, sceneName, StringComparison.OrdinalIgnoreCase))
            {
                return scene;
            }
        }
        return default(Scene);
    }
    #endregion

    #region Loading Screen
    public void ShowLoadingScreen(Action onFinishTransitionInCallback = null)
    {
        PlayLoadingScreen(loadingScreen, onFinishTransitionInCallback);
    }

    public void ShowPVPLoadingScreen()
    {
        PlayLoadingScreen(pvpLoadingScreen, null);
    }

    private void PlayLoadingScreen(LoadingScreen screen, Action onFinishTransitionInCallback)
    {
        if (currentLoadingScreen != null && currentLoadingScreen != screen)
        {
            currentLoadingScreen.PlayTransitionOut();
        }
        currentLoadingScreen = screen;
        currentLoadingScreen.PlayTransitionIn(onFinishTransitionInCallback);
    }

    public void RemoveLoadingScreen()
    {
        if (currentLoadingScreen != null)
        {
            currentLoadingScreen.PlayTransitionOut();
            currentLoadingScreen = null;
        }
    }

    public void SetLoadingScreenText(string text)
    {
        if (currentLoadingScreen != null)
        {
            currentLoadingScreen.SetLoadingScreenText(text);
        }
    }

    public void ShowLoadingIndicator(Action onFinishTransitionInCallback = null)
    {
        loadingIndicator.PlayTransitionIn(onFinishTransitionInCallback);
    }

    public void RemoveLoadingIndicator()
    {
        loadingIndicator.PlayTransitionOut();
    }

    public void BlockRaycastFromUiTransitionComponentClass(bool isBlock)
    {
        raycastBlocker.raycastTarget = isBlock;
    }
    #endregion
}
