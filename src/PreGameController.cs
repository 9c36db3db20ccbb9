/*
 * Runs the boot sequence that ends on the main menu, then waits for a skip key to hand control to
 * whichever game-mode controller is active. Start sets up the player, shows the persistence
 * canvas, requests the main menu scene and runs the menu transition coroutine. That coroutine
 * polls until the menu controller exists, plays the welcome screen and removes the initializing
 * screen. The component stays disabled until that coroutine ends, so Update cannot start
 * TransitionOut early, and isTransitioning stops TransitionOut from being started a second time.
 */
using System.Collections;
using UnityEngine;

public class PreGameController : MonoBehaviour
{
    [SerializeField] private Canvas persistenceCanvas;
    public Animator initializingScreenAnimator;
    public Animator welcomeScreenAnimator;
    /// <summary>
    /// Set on the first skip press, so a later press while the out animation plays does not start a
    /// second TransitionOut coroutine.
    /// </summary>
    private bool isTransitioning;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine. Setting enabled to false stops Update calls
    /// but not this coroutine, so the sequence below keeps running while skip input is ignored.
    /// </summary>
    private IEnumerator Start()
    {
        enabled = false;
        PlayerManager.Inst.Init();

        persistenceCanvas.gameObject.SetActive(true);

        SceneController.Inst.LoadStreamingScene(AbstractGameModeController.GameMode.MAINMENU.ToString());

        // Yielding the nested enumerator makes Start wait for the whole menu transition, which
        // sets enabled back to true at its end.
        yield return TransitionToMainMenu();
    }

    private void Update()
    {
        // Update only runs after TransitionToMainMenu has set enabled to true, so the skip key has
        // no effect during the boot sequence.
        if (InputSystemManager.WasSkipKeyPressedThisFrame() && !isTransitioning)
        {
            isTransitioning = true;
            StartCoroutine(TransitionOut());
        }
    }

    private IEnumerator TransitionToTravel()
    {
        TravelController travelController;
        while (true)
        {
            travelController = SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.TRAVEL.ToString()) as TravelController;

            if (travelController != null)
            {
                break;
            }

            yield return null;
        }

        yield return new WaitUntil(() =>travelController.IsInitialized);

        CameraManager.Inst.SwitchModeCamera(AbstractGameModeController.GameMode.TRAVEL);

        SceneController.Inst.SetSceneActive(AbstractGameModeController.GameMode.TRAVEL.ToString());

        welcomeScreenAnimator.gameObject.SetActive(true);
        welcomeScreenAnimator.SetTrigger("TransitionIn");

        yield return AnimatorHelper.WaitForState(welcomeScreenAnimator, "TransitionIn");

        Destroy(initializingScreenAnimator.gameObject);

        bool isOnPort = false;
        if (!PlayerManager.Inst.Profile.DestinationCoords.HasValue && PlayerManager.Inst.Profile.DestinationLocationId / 100000 == 1)
        {
            isOnPort = true;
            CameraManager.Inst.SetEnableEnvironment(false);

            var travel = SceneController.Inst.GetGameController<TravelController>();
            PlayerManager.Inst.Airship.Location.LocationPoint = travel.GetLocationById(PlayerManager.Inst.Profile.DestinationLocationId);

            while (SceneController.Inst.GetGameController<PortController>() == null)
            {
                yield return new WaitForSeconds(1);
            }

            var portPoint = (PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint);
            PlayerManager.Inst.Airship.GetPlayerShip().MovementSystem.SetRotation(portPoint.DockPoint.rotation);
            PlayerManager.Inst.Airship.PlayerAnimation.transform.position = (portPoint.DockPoint.position);
            SceneController.Inst.SetSceneActive(nameof(AbstractGameModeController.GameMode.PORT));
            (SceneController.Inst.GetCurrentActiveController() as PortController).StartRenderPort(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portPoint.PortID));


            CameraManager.Inst.SwitchModeCamera(AbstractGameModeController.GameMode.PORT);
        }

        PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetActiveInActiveValueOverDuration(
            isOnPort? -1: 1, 0);

        yield return new WaitForSeconds(1);
        AkSoundEngine.PostEvent("Play_Welcome", CameraManager.Inst.MainCamera.gameObject);

        welcomeScreenAnimator.SetTrigger("Welcome");
        yield return AnimatorHelper.WaitForState(welcomeScreenAnimator, "Welcome");

        enabled = true;
    }

    private IEnumerator TransitionToMainMenu()
    {
        // Polls once per frame until the controller registered under the MAINMENU name is a
        // MainMenuController. A missing controller, or one of another type under that name, keeps
        // the loop waiting.
        while (true )
        {
            if ((SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.MAINMENU.ToString()) as MainMenuController) != null )
            {
                break;
            }

            yield return null;
        }
        // Reached only after the menu controller has been found by the loop above.
        SceneController.Inst.SetSceneActive(AbstractGameModeController.GameMode.MAINMENU.ToString());

        welcomeScreenAnimator.gameObject.SetActive(true);
        welcomeScreenAnimator.SetTrigger("TransitionIn");

        yield return AnimatorHelper.WaitForState(welcomeScreenAnimator, "TransitionIn");

        // The initializing screen is destroyed only after the welcome animator reports the
        // TransitionIn state, so it stays in place until the welcome screen has entered that
        // state.
        Destroy(initializingScreenAnimator.gameObject);

        // One-second pause between the welcome screen reaching TransitionIn and the welcome sound
        // and Welcome trigger.
        yield return new WaitForSeconds(1);
        AkSoundEngine.PostEvent("Play_Welcome", CameraManager.Inst.MainCamera.gameObject);

        welcomeScreenAnimator.SetTrigger("Welcome");
        yield return AnimatorHelper.WaitForState(welcomeScreenAnimator, "Welcome");

        // Re-enabling the component lets Update begin polling the skip key.
        enabled = true;
    }

    private IEnumerator TransitionOut()
    {
        // Captured before the out animation, so the hand-off below goes to the controller that was
        // active when skip was pressed.
        var currentController = SceneController.Inst.GetCurrentActiveController();

        // The start-game cue and the stopping of the welcome sound apply only when leaving toward
        // a controller other than the main menu.
        if (!(currentController is MainMenuController))
        {
            SoundManager.Inst.PlayGUISfx(SfxEnum.Play_Transit_Start_Game);
            AkSoundEngine.PostEvent("Stop_Welcome", CameraManager.Inst.MainCamera.gameObject);
        }

        welcomeScreenAnimator.SetTrigger("TransitionOut");
        yield return AnimatorHelper.WaitForState(welcomeScreenAnimator, "TransitionOut");

        // Unity defers Destroy to the end of the frame. With no yield after this point, the
        // hand-off below still runs in this same frame.
        Destroy(gameObject);

        if (currentController is MainMenuController)
        {
            currentController.SetTransitionToGameMode(AbstractGameModeController.GameMode.MAINMENU);
            currentController.AfterSceneTransition();
        }
        else
        {
            // Port and Travel each set their own mode. Any other non-menu controller gets no mode
            // set, but it still receives AfterSceneTransition, and the engine sound and panel
            // calls still run.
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
    }
}
