/*
 * Leaves a running game for the main menu as a coroutine, and also offers quitting. The mode being
 * left is captured first and drives every branch. In PVP with a live runner, the runner is shut
 * down and the coroutine stops. Otherwise it clears quests, objectives, controls, UI and audio,
 * then either autosaves or cleans battle UI depending on the mode. After a one-second real-time
 * wait it unloads game scenes, resets the player except in tutorials, and loads the MAINMENU
 * overlay. It polls each frame for the main menu controller, reopens tutorials when leaving one,
 * and removes the loading screen a second later.
 */
using System.Collections;
using UnityEngine;

public class SettingActions : MonoBehaviour
{
    /// <summary>
    /// The threshold in minutes for autosaving on exit.
    /// </summary>
    private const int AUTOSAVE_DELAY_MINUTE = 1;

    public IEnumerator TransitionToMainMenuSequence()
    {
        PlayerManager.Inst.Officers.CheckAllOfficerChapterRegister();
        AbstractGameModeController gameController = SceneController.Inst.GetCurrentActiveController();

        gameController.SetTransitionToGameMode(AbstractGameModeController.GameMode.MAINMENU);
        // Read after SetTransitionToGameMode; every branch below keys off this value.
        AbstractGameModeController.GameMode previousGameMode = gameController.CurrentGameMode;
        if (previousGameMode == AbstractGameModeController.GameMode.PVP)
        {
            PVPAirship LocalPVPPlayer = ((PVPController)gameController).LocalPlayer;
            if (LocalPVPPlayer.Runner != null)
            {
                if (!LocalPVPPlayer.Runner.IsShutdown)
                {
                    LocalPVPPlayer.Runner.Shutdown();
                    // Nothing after this line runs when the runner was still active.
                    yield break;
                }
            }
        }
        QuestLogManager.Inst.ClearAllList();
        if (ObjectivePanel.Inst)
        {
            ObjectivePanel.Inst.ClearCurrentObjectiveData();
        }

        PlayerManager.Inst.Input.SetShipControlEnable(false);
        AAFreeCamera.SetAllowFreeCamMode(false);
        SceneController.Inst.ShowLoadingScreen();
        SceneController.Inst.GetCurrentActiveController().SceneCanvasPlayTransitionOut();
        PersistencePanel.Inst.EnemyOfficerTabsPanel.PlayTransitionOut();
        PersistencePanel.Inst.FullScreenVFX.ResetFullScreenVFX();
        AkSoundEngine.StopAll(CameraManager.Inst.MainCamera.gameObject);
        PersistencePanel.Inst.ContextSensitivePanel.CancelCurrentTriggerEvent();

        if (previousGameMode == AbstractGameModeController.GameMode.PORT || previousGameMode == AbstractGameModeController.GameMode.TRAVEL)
        {
            System.DateTime time = PlayerManager.Inst.GetLastAutoSaveTime();
            // Uses local time. For example, a last autosave 90 seconds ago gives TotalMinutes 1.5,
            // which is above 1 and saves; exactly 60 seconds gives 1.0 and does not.
            System.TimeSpan timePassed = System.DateTime.Now - time;

            if (timePassed.TotalMinutes > AUTOSAVE_DELAY_MINUTE)
            {
                PlayerManager.Inst.TriggerAutoSave();
            }
        }
        else if (previousGameMode == AbstractGameModeController.GameMode.BATTLE)
        {
            GameManager.inst.CleanupUiFromBattleScene(true);
        }
        else if (previousGameMode == AbstractGameModeController.GameMode.PVP)
        {
            PVPBattleManager.inst.CleanupUiFromBattleScene(true);
        }
        if (ShipControllerCanvas.inst) { ShipControllerCanvas.inst.CleanupPlayerEndangerArrow(); }

        // Real time, so the sequence keeps going while the side panel holds the time scale at X0.
        yield return new WaitForSecondsRealtime(1f);
        SceneController.Inst.UnloadAllGameScene(true);
        if (previousGameMode != AbstractGameModeController.GameMode.TUTORIAL_COMBAT && previousGameMode != AbstractGameModeController.GameMode.TUTORIAL_SHIPYARD)
        {
            // Tutorial modes keep the player's state so the tutorials can reopen.
            PlayerManager.Inst.ResetPlayer();
        }

        if (Narrative.NarrativeManager.Inst)
        {
            Narrative.NarrativeManager.Inst.ClearDialogueQueueOnDeathLoadMainMenu();
        }
        SceneController.Inst.LoadSceneOverlay("MAINMENU");
        PersistencePanel.Inst.PlayTransitionOut();
        MainMenuController mainMenuController;   // waiting for Main Menu complete loading
        // GameMode.MAINMENU.ToString() gives "MAINMENU", the same name as the overlay loaded
        // above; the loop yields a frame at a time until that controller is registered.
        while ((mainMenuController = SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.MAINMENU.ToString()) as MainMenuController) == null)
        {
            yield return null;
        }
        if (previousGameMode == AbstractGameModeController.GameMode.TUTORIAL_COMBAT 
            || previousGameMode == AbstractGameModeController.GameMode.TUTORIAL_SHIPYARD)
        {// open tutorials again
            // Before the tutorial list reopens, this restores the movement flags, all input
            // mappings and the save and load buttons, and clears the side panel's close callback.
            PlayerManager.Inst.Input.IsAllowBackward = true;
            PlayerManager.Inst.Input.IsAllowForward = true;
            InputSystemManager.Inst.SetAllMapping(true);
            PersistencePanel.Inst.SetEnableUIForTutorial(false);
            PersistencePanel.Inst.InGameSideSettingsPanel.SetEnableLoadSaveBtn(true); // will be disabled to prevent tutorial bug
            PersistencePanel.Inst.InGameSideSettingsPanel.SetOnCloseCallback(null);
            mainMenuController.OpenTutorials();
        }
        PersistencePanel.Inst.PlayTransitionOut();
        
        mainMenuController.AfterSceneTransition();
        // A second real-time pause after AfterSceneTransition, before the loading screen is
        // removed.
        yield return new WaitForSecondsRealtime(1f);
        SceneController.Inst.RemoveLoadingScreen();
    }

    public void QuitToDesktop()
    {
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }
}
