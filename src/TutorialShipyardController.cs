/*
 * Runs the shipyard tutorial as a game mode, handing the ship editor work to a
 * ShipEditorTutorialManager. Transition in only proceeds when its own scene is active. It starts
 * the music, puts the persistent UI in tutorial mode, clears every glow and whitelist entry and
 * resets the lesson. A frame after the loading screen is removed, it starts the lesson and the
 * editor tutorial. Public methods pass airframe, officer, cargo, whitelist and glow requests
 * through to the editor manager, and TransitionToMainMenuSequence loads the main menu, opens its
 * tutorials list and triggers this controller's transition out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ShipEditor;

public class TutorialShipyardController : BaseTutorialController {

    public override string ControllerName => AbstractGameModeController.GameMode.TUTORIAL_SHIPYARD.ToString();

    [SerializeField]
    [Header("GUI")]
    private ShipEditorTutorialManager shipEditorManager;
    /// <summary>
    /// Toggled together with the persistent settings button whenever the Settings flag is set.
    /// </summary>
    [SerializeField]
    private Button settingButton;
    public ShipEditorTutorialManager ShipEditorManager {
        get { return shipEditorManager; }
        set { shipEditorManager = value; }
    }

    protected override IEnumerator TransitionTransitionOut() {
        // Reverses the tutorial UI state set on the way in and unloads this scene.
        PersistencePanel.Inst.SetEnableUIForTutorial(false);
        sceneController.UnLoadStreamingScene(ControllerName);
        PersistencePanel.Inst.InGameSideSettingsPanel.SetEnableLoadSaveBtn(true);
        PersistencePanel.Inst.InGameSideSettingsPanel.SetOnCloseCallback(null);
        yield break;
    }

    protected override IEnumerator TransitionTransitionIn() {
        // Should only start the tutorial if this tutorial scene is currently active
        if (this.gameObject.scene != SceneManager.GetActiveScene()) {
            yield break;
        }
        
        PersistencePanel.Inst.EnableQuestLogButton(false);
        PlayBGM(0);
        PersistencePanel.Inst.SetEnableUIForTutorial(true);
        PersistencePanel.Inst.InGameSideSettingsPanel.SetEnableLoadSaveBtn(false);
        PersistencePanel.Inst.InGameSideSettingsPanel.SetOnCloseCallback(SetupWhitelistKeyFromCurrentTutorialStep);
        SetUIGlow(Shipyard_UI_Flag.All, false);
        SetUIWhiteList(Shipyard_UI_Flag.All, false);

        currentLesson.ResetData();

        AbstractGameModeController.currentGameMode = AbstractGameModeController.GameMode.TUTORIAL_SHIPYARD;
        sceneController.RemoveLoadingScreen();
        yield return 0;
        StartShipyardTutorial();
    }

    public override void BeforeSceneTransition() {}

    public override void AfterSceneTransition() {
        // SetSceneActive must come before TriggerTransitionIn, since TransitionTransitionIn
        // returns at once when this scene is not active.
        SceneController.Inst.SetSceneActive(ControllerName);
        TriggerTransitionIn();
        AbstractGameModeController.currentGameMode = AbstractGameModeController.GameMode.TUTORIAL_SHIPYARD;
    }

    private void StartShipyardTutorial() {
        // The lesson is started before the canvas transition and the editor's tutorial setup.
        currentLesson.StartTutorial(this);
        SceneCanvasPlayTransitionIn();

        shipEditorManager.StartTutorialShipyard();
    }

    /// <summary>
    /// Unlike the combat tutorial, this exit does not reset the player or autosave. It shows an
    /// empty summary text, stops the music and always opens the tutorials list once the main menu
    /// controller exists.
    /// </summary>
    protected override IEnumerator TransitionToMainMenuSequence() {
        // Transition game to main menu
        SceneController.Inst.GetCurrentActiveController().SetTransitionToGameMode(AbstractGameModeController.GameMode.MAINMENU);

        SceneController.Inst.ShowLoadingScreen();
        SceneController.Inst.GetCurrentActiveController().SceneCanvasPlayTransitionOut();

        yield return new WaitForSeconds(1f);

        PersistencePanel.Inst.DisplayBattleSummaryPanel(true, null, 0f, "");

        SceneController.Inst.UnloadAllGameScene();
        SceneController.Inst.LoadSceneOverlay(AbstractGameModeController.GameMode.MAINMENU.ToString());
        PersistencePanel.Inst.PlayTransitionOut();
        StopBGM();
        MainMenuController mainMenu;
        // Polls each frame until the main menu controller is registered and is a
        // MainMenuController.
        while ((mainMenu = SceneController.Inst.GetGameController(AbstractGameModeController.GameMode.MAINMENU.ToString()) as MainMenuController) == null) {
            yield return null;
        }
        mainMenu.OpenTutorials();
        
        PersistencePanel.Inst.PlayTransitionOut();
        InputSystemManager.Inst.SetAllMapping(true);
        mainMenu.AfterSceneTransition();

        yield return new WaitForSeconds(1);
        TriggerTransitionOut();
        SceneController.Inst.RemoveLoadingScreen();
    }

    /// <summary>
    /// Bit flags for shipyard UI elements, using bits 0 to 19; All is ~0 and so matches every one,
    /// including bits without a name.
    /// </summary>
    [System.Flags]
    public enum Shipyard_UI_Flag {
        None = 0,
        All = ~0,
        Settings = 1 << 0,
        FinishedButton = 1 << 1,
        Cargo = 1 << 2,
        Warehouse = 1 << 3,
        FiringArc = 1 << 4,
        FiringPresets = 1 << 5,
        Weapon = 1 << 6,
        PowerPlant = 1 << 7,
        Storage = 1 << 8,
        Command = 1 << 9,
        Engine = 1 << 10,
        Protection = 1 << 11,
        Utility = 1 << 12,
        Officer = 1 << 13,
        ShipNameInput = 1 << 14,
        RemovePart = 1 << 15,
        RemoveOfficer = 1 << 16,
        ShipColor = 1 << 17,
        RemoveAllPart = 1 << 18,
        RiderBay = 1 << 19
    }

    public void SetUIWhiteList(Shipyard_UI_Flag uiflag, bool enable) {
        // Only Settings is handled here; the full flag set, Settings included, is also passed to
        // the editor manager.
        if (uiflag.HasFlag(Shipyard_UI_Flag.Settings)) {
            settingButton.interactable = enable;
            PersistencePanel.Inst.SetInteractableSettingButton(enable);
        }
        shipEditorManager.SetupWhiteList(uiflag, enable);
    }

    public void SetUIGlow(Shipyard_UI_Flag uiflag, bool enable) {
        // Glow handling is left entirely to the editor manager.
        shipEditorManager.SetupUIGlow(uiflag, enable);
    }

    public void SetPlayerAirframe(string shipName, int frameId) {
        shipEditorManager.SetPlayerAirframe(shipName, frameId);
    }

    public void AddOfficerInventory(List<int> officerIds, List<int> levels) {
        shipEditorManager.AddOfficerInventory(officerIds, levels);
    }

    public void AddItemCargo(List<string> itemIds) {
        shipEditorManager.AddItemCargo(itemIds);
    }

    public void OpenSettingPanel() {
        PersistencePanel.Inst.OpenSettingPanel();
    }

    public ShipData GetShipTutorialData() {
        return shipEditorManager.GetShipData();
    }
}
