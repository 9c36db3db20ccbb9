using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using AirshipDLC;
using Narrative;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class MainMenuController : AbstractGameModeController
{
    [Header("GUI")]
    [SerializeField]
    UiTransitionComponent startMenuLeftTransition;
    [SerializeField]
    UiTransitionComponent startMenuTopTransition;
    [SerializeField]
    GameObject backgroundPort;
    [SerializeField]
    CareerProfileCreation careerProfileCreation;
    [SerializeField]
    SettingMenuPanel settingMenuPanel;
    [SerializeField]
    MainMenuDisclaimerUI disclaimerUI;
    [SerializeField]
    CreditScreen creditScreen;
    [SerializeField]
    SaveLoadPanel loadGamePanel;
    [SerializeField]
    TutorialsPanel tutorialsPanel;
    [SerializeField]
    DLCManagerPanel dlcManagerPanel;
    [SerializeField]
    DLCDetectedPanel dlcDetectedPanel;
    [SerializeField]
    Button loadButton;
    [SerializeField]
    Button continueButton;
    [SerializeField]
    Button onlineButton;
    [SerializeField]
    Button newGameButton;
    [SerializeField]
    Button disclaimerButton;
    [SerializeField]
    Button tutorialButton;
    [SerializeField]
    Button dlcButton;
    [SerializeField]
    DLCMissingWarningIcon dlcMissingWarningIcon;
    [SerializeField]
    ButtonExtraDecorToggle continueBtnDecor;
    [SerializeField]
    ButtonExtraDecorToggle newgameBtnDecor;
    [SerializeField]
    ButtonExtraDecorToggle tutorialBtnDecor;
    [SerializeField]
    TextMeshProUGUI versionTxt;

    bool isWaitToTransition = false;
    Coroutine transitioningToGameplay;

    public Button autoSelectedBtn { get; private set; }
    public ButtonExtraDecorToggle autoSelectedDecor { get; private set; }
    public override string ControllerName => GameMode.MAINMENU.ToString();
    public bool MainMenuIsFinishedTransition { get; private set; } = false;

    protected override void Start()
    {
        loadButton.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
        newGameButton.gameObject.SetActive(false);

        //set callbacks
        creditScreen.OnClosePopup += OpenMainMenu;
        loadGamePanel.OnClosePopup += OpenMainMenu;
        settingMenuPanel.OnClosePopup += OpenMainMenu;
        careerProfileCreation.OnClosePopup += OpenMainMenu;
        tutorialsPanel.OnCloseTutorialPanel += OpenMainMenu;
        dlcManagerPanel.OnCloseTutorialPanel += OpenMainMenu;
        disclaimerUI.OnClosePopup += OpenMainMenu;

        disclaimerUI.Initialize();

        disclaimerButton.onClick.AddListener(() =>
        {
            Application.OpenURL(GlobalData.GetPatchNotesUrl());
        });

        tutorialButton.onClick.RemoveAllListeners();
        tutorialButton.onClick.AddListener(OpenTutorials);

        dlcButton.onClick.RemoveAllListeners();
        dlcButton.onClick.AddListener(OpenDLCManagerPanel);

        CameraManager.Inst.SetCameraForMainMenuPort(true);
    }

    protected override IEnumerator TransitionTransitionOut()
    {
        sceneController.UnLoadStreamingScene("MAINMENU");
        DebugConsoleManager.Inst.IsEnableGamePlayCommand = true;

        PersistencePanel.Inst.SetMainMenuTransitioningDone(true);

        yield break;
    }

    protected override IEnumerator TransitionTransitionIn()
    {
        // Save a bool flag to know that the main menu is being transition to
        PersistencePanel.Inst.SetMainMenuTransitioningDone(false);

        //always clear achievement when switching to main menu
        AchievementDatabase.Inst.ProgressDataList.Clear();

        if (this.gameObject.scene != SceneManager.GetActiveScene())
            yield break;

        MessageSystem.GetInstance().ClearMessage();

        PlayerManager.Inst.IsSaveDataExists();

        AkSoundEngine.SetState(SoundManager.MAIN_AUDIO_STATE, SoundManager.MainAudioState.Town);

        DebugConsoleManager.Inst.IsEnableGamePlayCommand = false;

        InputSystemManager.Inst.SetInternalGeneralControl(false);
        InputSystemManager.Inst.SetInternalCameraControl(false);

        WorldOriginManager.ResetWorldCoordsAndUpdateSkyboxOrigin(true);

        loadGamePanel.InitSaveSlotData();

        RefreshOnlineMenu();
        RefreshStoryMode();

        SceneCanvasPlayTransitionIn();

        bool alreadyPlayingWelcome = false;
        uint idWelcome = AkSoundEngine.GetIDFromString("Play_Welcome");
        uint[] uPlayingIDs = new uint[50];
        uint uMaxIDs = (uint)uPlayingIDs.Length;
        AkSoundEngine.GetPlayingIDsFromGameObject(CameraManager.Inst.MainCamera.gameObject, ref uMaxIDs, uPlayingIDs);
        for (int i = 0; i < uMaxIDs; i++)
        {
            if (AkSoundEngine.GetEventIDFromPlayingID(uPlayingIDs[i]) == idWelcome)
            {
                alreadyPlayingWelcome = true;
            }
        }

        if (!alreadyPlayingWelcome)
        {
            AkSoundEngine.PostEvent("Play_Welcome", CameraManager.Inst.MainCamera.gameObject);
        }

        yield return new WaitForEndOfFrame();

        OpenMainMenu();

        OpenDLCDetectedPanel();

        InputSystemManager.Inst.SetGlobalInputControl(true);
    }

    void SetAutoHighlight()
    {
        if (!PlayerManager.Inst.IsSaveDataExists())
        {
            if (!PlayerManager.Inst.Tutorials.IsAnyTutorialCompleted())
            {
                tutorialBtnDecor.EnableDecor(true);
                tutorialBtnDecor.IsSelected = true;
                tutorialButton.Select();

                autoSelectedBtn = tutorialButton;
                autoSelectedDecor = tutorialBtnDecor;
            }
            else
            {
                newgameBtnDecor.EnableDecor(true);
                newgameBtnDecor.IsSelected = true;
                newGameButton.Select();

                autoSelectedBtn = newGameButton;
                autoSelectedDecor = newgameBtnDecor;
            }
        }
        else
        {
            continueBtnDecor.EnableDecor(true);
            continueBtnDecor.IsSelected = true;
            continueButton.Select();

            autoSelectedBtn = continueButton;
            autoSelectedDecor = continueBtnDecor;
        }
    }
    #region Controller Transition
    public override void BeforeSceneTransition()
    {

    }

    public override void AfterSceneTransition()
    {
        //always play transition for mainmenu
        TriggerTransitionIn();

        currentGameMode = GameMode.MAINMENU;
        SceneController.Inst.SetSceneActive(GameMode.MAINMENU.ToString());

        // finished transitioning to main menu the saved bool flag
        PersistencePanel.Inst.SetMainMenuTransitioningDone(true);
    }
    #endregion

    public void NewGame()
    {
        if (PlayerManager.Inst.IsSaveDataExists())
        {
            PersistencePanel.Inst.OpenConfirmationPanel(LocalizationManager.Inst.GetLocalizedValue("option_save_startingnewgamewilloverwritethesavefile"),
                LocalizationManager.Inst.GetLocalizedValue("option_save_wouldyouliketocontinue"),
                LocalizationManager.Inst.GetLocalizedValue("button_overwrite"),
                LocalizationManager.Inst.GetLocalizedValue("button_cancel"),
                OpenCareerProfileCreation);
        }
        else
        {
            OpenCareerProfileCreation();
        }
    }

    public void ContinueGame()
    {
        continueButton.interactable = false;

        var lastSaveSlot = loadGamePanel.GetLastestSaveSlot();
        LoadGame(lastSaveSlot, () => 
        {
            loadGamePanel.AddInstalledDLCItemToLastestSaveSlot();
            if (continueButton)
            {
                continueButton.interactable = true;
            }
        });
    }

    public void LoadGame(string slot, UnityAction callback)
    {
        if (loadButton)
        {
            loadButton.interactable = false;
        }

        if (transitioningToGameplay != null)
        {
            StopCoroutine(transitioningToGameplay);
            transitioningToGameplay = null;
        }

        transitioningToGameplay = StartCoroutine(OnClickLoadGame(slot, () =>
        {
            if (loadButton)
            {
                loadButton.interactable = true;
            }
            callback?.Invoke();
        }));
    }

    private IEnumerator OnClickLoadGame(string slot, UnityAction callback)
    {
        if (loadGamePanel)
        {
            loadGamePanel.ClosePopup();
        }

        PlayerManager.Inst.LoadAllPlayerData(slot);

        MessageSystem.GetInstance().ClearMessage();

        CloseMainMenu();

        yield return StartCoroutine(TransitionToGamePlay(false));

        callback?.Invoke();
    }

    public void OnlineGame()
    {
        CloseMainMenu();

        StartCoroutine(TransitionToPVPMenu());
    }

    public void OpenTutorials()
    {
        tutorialsPanel.OpenPopup();
    }

    public void OpenDLCManagerPanel()
    {
        dlcManagerPanel.OpenPopup();
    }

    public void OpenDLCDetectedPanel()
    {
        var isNewDLCInstalled = DLCManager.Inst.DLCList.Count > 0;
        if (isNewDLCInstalled)
        {
            int newDLCIndex = DLCManager.Inst.DLCList.FindIndex(d => d.Available);
            bool newDLCFound = newDLCIndex != -1;
            if (newDLCFound)
            {
                dlcDetectedPanel.OpenPopup();
                dlcButton.gameObject.SetActive(true);
            }
        }
    }

    public void BeginTutorial(Tutorials.TutorialLesson lesson)
    {
        StartCoroutine(TransitionToTutorial(lesson));
    }

    public void OpenSettingMenu()
    {
        CloseMainMenu();

        settingMenuPanel.OpenPopup();
    }

    public void OpenCredit()
    {
        CloseMainMenu();

        creditScreen.OpenPopup();
    }

    public void CloseCredit()
    {
        creditScreen.ClosePopup();
    }

    public void OpenLoadGameMenu()
    {
        CloseMainMenu();

        loadGamePanel.OpenPopup();
    }

    public void CloseLoadGameMenu()
    {
        loadGamePanel.ClosePopup();
    }

    public void OnJoinUsOnDiscord()
    {
        var communityUrl = GlobalData.GetCommunityUrlFromCurrentLocale();
        Application.OpenURL(communityUrl);
    }

    public void CreatingNewPlayerProfile(
        string firstName,
        string middleName,
        string lastName,
        string alias,
        int nationalityId,
        int careerBackgroundId)
    {
        PlayerManager.Inst.CreateAllPlayerDefaultData();

        PlayerManager.Inst.Commander.FirstName = firstName;
        PlayerManager.Inst.Commander.MiddleName = middleName;
        PlayerManager.Inst.Commander.LastName = lastName;
        PlayerManager.Inst.Commander.Alias = alias;
        PlayerManager.Inst.Commander.CareerCreated = System.DateTime.Now.ToFileTime();
        PlayerManager.Inst.Commander.NationalityId = nationalityId;
        PlayerManager.Inst.Commander.CareerBackgroundId = careerBackgroundId;

        PlayerManager.Inst.Airship.CreateStarterAirship();
        PlayerManager.Inst.InitPlayerInGameData(true);

        #region StartingItem
        var startingItemDataList = new List<StartingItemData>();

        switch (careerBackgroundId)
        {
            case 0: //combatant
                startingItemDataList = BackgroundCareerPanel.Inst.backgroundCareerData.item_Combatant;
                break;
            case 1: //logis
                startingItemDataList = BackgroundCareerPanel.Inst.backgroundCareerData.item_Logistician;
                break;
            case 2: //indu
                startingItemDataList = BackgroundCareerPanel.Inst.backgroundCareerData.item_Industrialist;
                break;
        }

        foreach (var itemData in startingItemDataList)
        {
            PlayerManager.Inst.Inventory.Add(itemData.itemId, itemData.locationType, 0);
        }
        #endregion

        isWaitToTransition = true;

        StartCoroutine(TransitionToGamePlay(true));
    }

    public void BeginNewGame()
    {
        sceneController.ShowLoadingScreen(() =>
        {
            isWaitToTransition = false;
        });

        NarrativeManager.Inst.IsPlayDramatic = false;
        TimelineManager.Inst.PlayTimeline(TimelineManager.TimelineType.StartGame);
    }

    public void RefreshOnlineMenu()
    {
        onlineButton.gameObject.SetActive(Debug.isDebugBuild || DebugConsoleManager.Inst.IsOpenOnlineMode);
    }

    public void RefreshStoryMode()
    {
        if (DebugConsoleManager.Inst.IsUnlockedStoryMode)
        {
            continueButton.gameObject.SetActive(PlayerManager.Inst.IsSaveDataExists());
            loadButton.gameObject.SetActive(PlayerManager.Inst.IsSaveDataExists());
            newGameButton.gameObject.SetActive(true);

            var missingDLCItems = loadGamePanel.GetLastestSaveSlotMissingDLCItems();
            continueButton.interactable = missingDLCItems.Count == 0;
            dlcMissingWarningIcon.gameObject.SetActive(missingDLCItems.Count > 0);
            dlcMissingWarningIcon.SetMissingDLCItems(missingDLCItems);
        }
        else
        {
            continueButton.gameObject.SetActive(false);
            loadButton.gameObject.SetActive(false);
            newGameButton.gameObject.SetActive(false);
        }
    }

    public void OnClickExitToDesktop()
    {
        PersistencePanel.Inst.OpenConfirmationPanel(LocalizationManager.Inst.GetLocalizedValue("option_quit_quitthegame"),
            LocalizationManager.Inst.GetLocalizedValue("option_quit_areyousurequit"),
            LocalizationManager.Inst.GetLocalizedValue("button_yes"),
            LocalizationManager.Inst.GetLocalizedValue("button_no"),
            () => { Application.Quit(); });
    }

    void OpenMainMenu()
    {
        versionTxt.SetText($"v{Application.version}");

        startMenuLeftTransition.PlayTransitionIn();
        startMenuTopTransition.PlayTransitionIn();
        SetAutoHighlight();

        CameraManager.Inst.SetCameraForMainMenuPort(true);
    }

    void CloseMainMenu()
    {
        //Close the main menu which means leaving, close the flag to indicate not finisished transitioning to main menu
        PersistencePanel.Inst.SetMainMenuTransitioningDone(false);
        PersistencePanel.Inst.CloseConfirmationPanel();

        startMenuLeftTransition.PlayTransitionOut();
        startMenuTopTransition.PlayTransitionOut();
    }

    void OpenCareerProfileCreation()
    {
        CloseMainMenu();

        careerProfileCreation.OpenPopup();
    }

    IEnumerator TransitionToGamePlay(bool forNewGame)
    {
        PersistencePanel.Inst.EnableQuestLogButton(true);

        if (!forNewGame)
        {
            SceneController.Inst.ShowLoadingScreen(null);
        }

        yield return new WaitForSecondsRealtime(1f);

        if (!forNewGame)
        {
            PlayerManager.Inst.InitPlayerInGameData(false);
        }

        const string loadScene = "TRAVEL";
        SceneController.Inst.LoadStreamingScene(loadScene);

        TravelController travelController;
        while (true)
        {
            travelController = SceneController.Inst.GetGameController(loadScene) as TravelController;
            if (travelController == null)
                yield return null;
            else
                break;
        }

        if (forNewGame || PlayerManager.Inst.GameSession.LastLocation == 200060)
        {
            travelController.SetTravelIntro();
        }

        yield return new WaitUntil(() => travelController.IsInitialized);

        CameraManager.Inst.SwitchModeCamera(GameMode.TRAVEL);
        CameraManager.Inst.GetCurrentCamera().SetUpdateMode(AbstractCamera.UPDATE_MODE.FixedUpdate);

        SceneController.Inst.SetSceneActive(GameMode.TRAVEL.ToString());

        ItemTrackingManager.Inst.TrackingPlayerVisitedPortMerchant();

        var startGameMode = (GameMode)PlayerManager.Inst.GameSession.CurrentGameMode;
        switch (startGameMode)
        {
            case GameMode.PORT:
                yield return StartCoroutine(StartGameAtPort());
                break;

            case GameMode.BATTLE:
                yield return StartCoroutine(StartGameAtBattle());
                break;
        }

        float startSwitchValue = 0f;
        switch (startGameMode)
        {
            case GameMode.TITLESCREEN:
            case GameMode.PORT:
            case GameMode.MAINMENU:
                startSwitchValue = -1f;
                break;
            case GameMode.TRAVEL:
            case GameMode.BATTLE:
                startSwitchValue = 1f;
                break;
        }

        PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetActiveInActiveValueOverDuration(startSwitchValue, 0f);

        careerProfileCreation.SetCreateProfileFinished();
        yield return new WaitUntil(() => !isWaitToTransition);
        careerProfileCreation.ClosePopupAndBeginAGame();

        // Stop the Welcome music in Main Menu
        AkSoundEngine.PostEvent("Stop_Welcome", CameraManager.Inst.MainCamera.gameObject);

        // Enable the engine sound back after stopping it in Main Menu
        PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetEngineSoundState(true);

        CloseMainMenu();
        yield return new WaitForSecondsRealtime(1f);

        if (!forNewGame)
        {
            SceneController.Inst.RemoveLoadingScreen();
        }

        CameraManager.Inst.SetCameraForMainMenuPort(false);
        ShowPortModel(false);

        yield return new WaitForSecondsRealtime(.5f);

        SoundManager.Inst.PlayGUISfx(SfxEnum.Play_Transit_Start_Game);

        yield return new WaitForSecondsRealtime(1f);

        PersistencePanel.Inst.PlayTransitionIn();

        var startGameController = SceneController.Inst.GetCurrentActiveController();

        if (startGameMode == GameMode.PORT)
        {
            yield return new WaitForSecondsRealtime(1f);
        }

        InputSystemManager.Inst.SetInternalGeneralControl(true);
        InputSystemManager.Inst.SetInternalCameraControl(true);

        ObjectivePanel.Inst.ShowCurrentObjectiveOnLoad();
        startGameController.SetTransitionToGameMode(startGameMode);
        startGameController.AfterSceneTransition();

        TriggerTransitionOut();
    }

    IEnumerator StartGameAtPort()
    {
        CameraManager.Inst.SetEnableEnvironment(false);

        var travel = SceneController.Inst.GetGameController<TravelController>();
        yield return new WaitUntil(() => travel.IsInitialized);

        PlayerManager.Inst.Airship.Location.LocationPoint = travel.GetLocationById(PlayerManager.Inst.GameSession.LastLocation);

        while (SceneController.Inst.GetGameController<PortController>() == null)
        {
            yield return new WaitForSecondsRealtime(1f);
        }

        var portTravelLoc = PlayerManager.Inst.Airship.Location.LocationPoint as PortLocationPoint;

        PlayerManager.Inst.Airship.GetPlayerShip().MovementSystem.SetRotation(portTravelLoc.DockPoint.rotation);
        PlayerManager.Inst.Airship.PlayerAnimation.transform.position = portTravelLoc.DockPoint.position;

        sceneController.SetSceneActive(GameMode.PORT.ToString());

        var isLoadPortFinished = false;
        var port = SceneController.Inst.GetCurrentActiveController() as PortController;

        //start to load port streamassets files, this process has to be load once only, so it has to be here instead of port controller
        var streamAssetsName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portTravelLoc.PortID);
        if (!port.IsStreamload) { port.StartLoadStreamAssets(streamAssetsName); }
        port.StartRenderPort(streamAssetsName, () => isLoadPortFinished = true);

        while (!isLoadPortFinished)
        {
            yield return null;
        }

        CameraManager.Inst.SwitchModeCamera(GameMode.PORT);
    }

    IEnumerator StartGameAtBattle()
    {
		CameraManager.Inst.SetEnableEnvironment(false);

		var travel = SceneController.Inst.GetGameController<TravelController>();
        yield return new WaitUntil(() => travel.IsInitialized);

        travel.encounterManager.InitEncounterLocations(false);

        PlayerManager.Inst.Airship.Location.LocationPoint = travel.GetLocationById(PlayerManager.Inst.GameSession.LastLocation);

        if (PlayerManager.Inst.Airship.Location.LocationPoint == null)
        {
            //if last travel points are encounter, player have to interact right away, couldn't spawn them at encounter start up
            if (PlayerManager.Inst.GameSession.LastLocation % 300000 < 100000)
            {
                var randomData = RandomEncounterDataManager.Inst.RandomEncounterDataList[PlayerManager.Inst.GameSession.LastLocation - 300000];
                var randomEncounterLocations = travel.encounterManager.CreateEncounterLocation(randomData);
                if (!travel.encounterManager.RandomEncounterLocations.ContainsKey(randomEncounterLocations.BaseId))
                {
                    travel.encounterManager.RandomEncounterLocations.Add(randomEncounterLocations.BaseId, randomEncounterLocations);
                }

                randomEncounterLocations.SetWorldCoordOriginPosition(travel.encounterManager.GetWorldCoordRandomAroundPlayer(randomEncounterLocations.InteractRange));
                PlayerManager.Inst.Airship.Location.LocationPoint = randomEncounterLocations;
            }
            else if (PlayerManager.Inst.GameSession.LastLocation % 200000 < 100000)
            {
                var scriptedData = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList[PlayerManager.Inst.GameSession.LastLocation - 200000];
                var scriptedEncounterLocations = travel.encounterManager.CreateEncounterLocation(scriptedData);
                if (!travel.encounterManager.ScriptedEncounterLocations.ContainsKey(scriptedEncounterLocations.BaseId))
                {
                    travel.encounterManager.ScriptedEncounterLocations.Add(scriptedEncounterLocations.BaseId, scriptedEncounterLocations);
                }

                scriptedEncounterLocations.SetWorldCoordOriginPosition(travel.encounterManager.GetWorldCoordRandomAroundPlayer(scriptedEncounterLocations.InteractRange));
                PlayerManager.Inst.Airship.Location.LocationPoint = scriptedEncounterLocations;
            }
        }
        else
        {
            PlayerManager.Inst.Airship.Location.LocationPoint.SetWorldCoordOriginPosition(travel.encounterManager.GetWorldCoordRandomAroundPlayer(PlayerManager.Inst.Airship.Location.LocationPoint.InteractRange));
        }

        while (SceneController.Inst.GetGameController<BattleController>() == null)
        {
            yield return new WaitForSecondsRealtime(1f);
        }

        var encounterTravelLoc = PlayerManager.Inst.Airship.Location.LocationPoint as EncounterLocationPoint;
        var battleTravelLoc = encounterTravelLoc as BattleLocationPoint;
        if (battleTravelLoc != null)
        {
            if (battleTravelLoc.EncounterType == EncounterLocationPoint.EncounterTypes.CONVERSATION)
            {
                battleTravelLoc.Interaction(EncounterLocationPoint.EncounterTypes.CONVERSATION);
            }
            else
            {
                battleTravelLoc.Interaction(EncounterLocationPoint.EncounterTypes.BATTLE);
            }
        }
        else
        {
            encounterTravelLoc.Interaction();
        }

        sceneController.SetSceneActive(GameMode.BATTLE.ToString());
        CameraManager.Inst.SwitchModeCamera(GameMode.BATTLE);
    }

    private IEnumerator TransitionToPVPMenu()
    {
        CloseMainMenu();

        sceneController.ShowLoadingScreen(null);
        yield return new WaitForSecondsRealtime(1f);

        CameraManager.Inst.SetCameraForMainMenuPort(false);

        var loadScene = GameMode.PVPMenu.ToString();
        SceneController.Inst.LoadStreamingScene(loadScene);
        PVPMenuController pvpMenuController;

        while (true)
        {
            pvpMenuController = SceneController.Inst.GetGameController(loadScene) as PVPMenuController;

            if (pvpMenuController == null)
            
                yield return null;

            else break;
        }

        SceneController.Inst.SetSceneActive(GameMode.PVPMenu.ToString());

        yield return new WaitForSecondsRealtime(1f);
        sceneController.RemoveLoadingScreen();

        yield return new WaitForSecondsRealtime(1f);
        ShowPortModel(false);

        //set transition is long duration behind hidden model
        pvpMenuController.SetTransitionToGameMode(GameMode.PVPMenu);
        pvpMenuController.AfterSceneTransition();

        TriggerTransitionOut();
    }

    IEnumerator TransitionToTutorial(Tutorials.TutorialLesson lesson)
    {
        CloseMainMenu();

        SceneController.Inst.ShowLoadingScreen(null);
        yield return new WaitForSeconds(1f);

        CameraManager.Inst.SetCameraForMainMenuPort(false);
        WorldOriginManager.ResetWorldCoordsAndUpdateSkyboxOrigin(true);

        string tutorialGamemode = string.Empty;

        switch (lesson.TutorialType)
        {
            case Tutorials.TutorialTypes.Combat:

                SceneController.Inst.LoadStreamingScene("Tutorial_Combat");
                tutorialGamemode = GameMode.TUTORIAL_COMBAT.ToString();

                TutorialCombatController tutorialCombatController;
                while (true)
                {
                    tutorialCombatController = SceneController.Inst.GetGameController(tutorialGamemode) as TutorialCombatController;
                    if (tutorialCombatController == null)
                        yield return null;
                    else
                        break;
                }

                tutorialCombatController.SetTutorialLesson(lesson);
                break;
            case Tutorials.TutorialTypes.Shipyard:
                SceneController.Inst.LoadStreamingScene("Tutorial_Shipyard");
                tutorialGamemode = GameMode.TUTORIAL_SHIPYARD.ToString();

                TutorialShipyardController tutorialShipyardController;
                while (true)
                {
                    tutorialShipyardController = SceneController.Inst.GetGameController(tutorialGamemode) as TutorialShipyardController;
                    if (tutorialShipyardController == null)
                        yield return null;
                    else
                        break;
                }

                tutorialShipyardController.SetTutorialLesson(lesson);
                break;
        }

        yield return null;

        // Stop the Welcome music in Main Menu
        AkSoundEngine.PostEvent("Stop_Welcome", CameraManager.Inst.MainCamera.gameObject);

        yield return new WaitForSeconds(.5f);

        SoundManager.Inst.PlayGUISfx(SfxEnum.Play_Transit_Start_Game);
        yield return new WaitForSeconds(1f);

        InputSystemManager.Inst.SetInternalGeneralControl(true);

        var tutorialController = SceneController.Inst.GetGameController(tutorialGamemode);
        tutorialController.SetTransitionToGameMode(tutorialGamemode == GameMode.TUTORIAL_SHIPYARD.ToString() ? GameMode.TUTORIAL_SHIPYARD : GameMode.TUTORIAL_COMBAT);
        tutorialController.AfterSceneTransition();

        TriggerTransitionOut();
    }

    public void ShowPortModel(bool toShow)
    {
        backgroundPort.SetActive(toShow);
    }

    void DebugCheckMerchant()
    {
        var openblePortIDList = PortsTravelDataManager.Inst.GetPortIDList();
        StringBuilder txtConstructor = new StringBuilder();

        foreach (var portID in openblePortIDList)
        {
            int iPortID = int.Parse(portID);
            string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(iPortID);

            var currentPortFacilityTable = Facilities.PortFacilities.GetPortFacilitie(portName);

            List<string> purchaseMerchantListFacility = new List<string>();
            List<string> purchaseMerchantListItemID = new List<string>();
            List<float> purchaseMerchantListPriceOffset = new List<float>();
            foreach (Facilities.FacilityTypes facilityType in Enum.GetValues(typeof(Facilities.FacilityTypes)))
            {
                //check each type of building,
                var facilityTypeName = facilityType.ToString();
                if (currentPortFacilityTable.IsHasBuildingTable(facilityTypeName))
                {
                    var portPurchaseMerchantList = currentPortFacilityTable.GetFacilitiesList(facilityTypeName);
                    foreach (var facilityIndex in portPurchaseMerchantList)
                    {
                        var facilityData = currentPortFacilityTable.GetFacilityDataByIndex(facilityIndex);
                        if (facilityData != null)
                        {
                            if (facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Merchant))
                            {
                                int dataindex = facilityData.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Merchant);
                                string merchantID = facilityData.Arrivalconnectionids[dataindex];
                                var storeIDs = MerchantManager.Inst.GetStoreIDByID(merchantID);
                                for (int i = storeIDs.Count - 1; i >= 0; i--)
                                {
                                    var storeKey = storeIDs[i];
                                    var currentOfferedInventory_ItemCodes = StoreManager.Inst.GetOfferTableByID(storeKey);
                                    var currentOfferedInventory_PriceOffsets = StoreManager.Inst.GetOfferPriceOffsetListByID(storeKey);

                                    for (int j = 0; j < currentOfferedInventory_ItemCodes.Count; j++)
                                    {
                                        purchaseMerchantListFacility.Add(facilityData.Name);
                                        purchaseMerchantListItemID.Add(currentOfferedInventory_ItemCodes[j]);
                                        purchaseMerchantListPriceOffset.Add(currentOfferedInventory_PriceOffsets[j]);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (Facilities.FacilityTypes facilityType in Enum.GetValues(typeof(Facilities.FacilityTypes)))
            {
                //check each type of building,
                var facilityTypeName = facilityType.ToString();
                if (currentPortFacilityTable.IsHasBuildingTable(facilityTypeName))
                {
                    var portPurchaseMerchantList = currentPortFacilityTable.GetFacilitiesList(facilityTypeName);
                    foreach (var facilityIndex in portPurchaseMerchantList)
                    {
                        var facilityData = currentPortFacilityTable.GetFacilityDataByIndex(facilityIndex);
                        if (facilityData != null)
                        {
                            if (facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Merchant))
                            {
                                int dataindex = facilityData.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Merchant);
                                string merchantID = facilityData.Arrivalconnectionids[dataindex];

                                var storeIDs = MerchantManager.Inst.GetStoreIDByID(merchantID);
                                for (int i = storeIDs.Count - 1; i >= 0; i--)
                                {
                                    bool dup = false;
                                    var storeKey = storeIDs[i];
                                    List<string> purchaseItemIDs = StoreManager.Inst.GetPurchaseIDTableByID(storeKey);
                                    List<float> purchaseItemOffsets = StoreManager.Inst.GetPurchaseIDOffsetByID(storeKey);

                                    for (int j = 0; j < purchaseMerchantListItemID.Count; j++)
                                    {
                                        for (int chk = purchaseItemIDs.Count - 1; chk >= 0; chk--)
                                        {
                                            if (purchaseItemIDs[chk] == purchaseMerchantListItemID[j] && purchaseItemOffsets[chk] > purchaseMerchantListPriceOffset[j] - 10f)
                                            {
                                                purchaseItemOffsets[chk] = -10f;
                                                dup = true;
                                            }
                                        }
                                    }
                                    if (dup == true)
                                    {
                                        txtConstructor.Clear();
                                        for (int vitem = 0; vitem < purchaseItemIDs.Count; vitem++)
                                        {
                                            txtConstructor.Append(purchaseItemIDs[vitem]);
                                            txtConstructor.Append(",");
                                        }

                                        if (txtConstructor.Length > 0) // remove last ,
                                        {
                                            txtConstructor.Remove(txtConstructor.Length - 1, 1);
                                        }
                                        var tableOffered = txtConstructor.ToString();


                                        txtConstructor.Clear();
                                        for (int vitem = 0; vitem < purchaseItemOffsets.Count; vitem++)
                                        {
                                            txtConstructor.Append(purchaseItemOffsets[vitem]);
                                            txtConstructor.Append(",");
                                        }

                                        if (txtConstructor.Length > 0) // remove last ,
                                        {
                                            txtConstructor.Remove(txtConstructor.Length - 1, 1);
                                        }
                                        var tablePriceOffsets = txtConstructor.ToString();

                                        Debug.Log(portName + "|" + storeKey + "|" + tableOffered + "|" + tablePriceOffsets + "\n");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            txtConstructor.Clear();
            txtConstructor.Append("purchaseList : " + portName + "|");
            List<string> listConstructor = new List<string>();
            foreach (Facilities.FacilityTypes facilityType in Enum.GetValues(typeof(Facilities.FacilityTypes)))
            {
                //check each type of building,
                var facilityTypeName = facilityType.ToString();
                if (currentPortFacilityTable.IsHasBuildingTable(facilityTypeName))
                {
                    var portPurchaseMerchantList = currentPortFacilityTable.GetFacilitiesList(facilityTypeName);
                    foreach (var facilityIndex in portPurchaseMerchantList)
                    {
                        var facilityData = currentPortFacilityTable.GetFacilityDataByIndex(facilityIndex);
                        if (facilityData != null)
                        {
                            if (facilityData.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Merchant))
                            {
                                int dataindex = facilityData.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Merchant);
                                string merchantID = facilityData.Arrivalconnectionids[dataindex];
                                var storeIDs = MerchantManager.Inst.GetStoreIDByID(merchantID);
                                for (int i = storeIDs.Count - 1; i >= 0; i--)
                                {
                                    if (!storeIDs[i].Contains("SupplyStore") && !storeIDs[i].Contains("GoodsRetailer") && !storeIDs[i].Contains("Hub"))
                                    {
                                        var storeKey = storeIDs[i];
                                        var purchaseTables = StoreManager.Inst.GetPurchaseIDTableByID(storeKey);
                                        for (int tRow = 0; tRow < purchaseTables.Count; tRow++)
                                        {
                                            if (!listConstructor.Contains(purchaseTables[tRow]))
                                            {
                                                listConstructor.Add(purchaseTables[tRow]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            for (int itr1 = 0; itr1 < listConstructor.Count; itr1++)
            {
                txtConstructor.Append(listConstructor[itr1]);
                txtConstructor.Append(",");
            }
            if (txtConstructor.Length > 0) // remove last ,
            {
                txtConstructor.Remove(txtConstructor.Length - 1, 1);
            }

            Debug.Log(txtConstructor.ToString());
        }
    }

    void DebugCheckFacilities()
    {
        //CHECK IS THERE ANY FACILITIES
        var openblePortIDList = PortsTravelDataManager.Inst.GetPortIDList();
        Dictionary<int, string> listAllFacilities = new Dictionary<int, string>();
        foreach (var portID in openblePortIDList)
        {
            int iPortID = int.Parse(portID);
            string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(iPortID);

            var currentPortFacilityTable = Facilities.PortFacilities.GetPortFacilitie(portName);
            print("<color=#00ff00>---" + iPortID.ToString() + " : " + portName + "---</color>");

            int facilityCount = 0;
            listAllFacilities.Clear();
            for (int portFac = 0; portFac < currentPortFacilityTable.facilitiesData.Count; portFac++)
            {
                var data = currentPortFacilityTable.facilitiesData[portFac];

                listAllFacilities.Add(portFac, data.Name);

                facilityCount++;
            }

            print("Total Facilities : " + facilityCount);

            Facilities.FacilityTypes[] valNames = (Facilities.FacilityTypes[])Enum.GetValues(typeof(Facilities.FacilityTypes));
            Dictionary<int, int> facUsed = new Dictionary<int, int>();

            foreach (Facilities.FacilityTypes facilityType in valNames)
            {
                var facilityTypeName = facilityType.ToString();
                if (currentPortFacilityTable.IsHasBuildingTable(facilityTypeName))
                {
                    var portTable = currentPortFacilityTable.GetFacilitiesList(facilityTypeName);
                    foreach (var tableData in portTable)
                    {
                        if (!facUsed.ContainsKey(tableData))
                        {
                            facUsed.Add(tableData, 1);
                        }
                        else
                        {
                            facUsed[tableData]++;
                        }

                        if (listAllFacilities.ContainsKey(tableData))
                        {
                            listAllFacilities.Remove(tableData);
                        }
                        else
                        {
                            if (facUsed[tableData] == 1)
                            {
                                print("<color=#ffff00>Missing ID " + tableData + " Requested from " + facilityTypeName + "</color>");
                            }
                        }
                    }
                }
            }
            foreach (KeyValuePair<int, int> item in facUsed)
            {
                if (item.Value >= 2)
                {
                    print("<color=#ffff00>Duplication ID " + item.Key + " : " + currentPortFacilityTable.facilitiesData[item.Key].Name + "</color>");
                    foreach (Facilities.FacilityTypes facilityType in valNames)
                    {
                        var facilityTypeName = facilityType.ToString();
                        if (currentPortFacilityTable.IsHasBuildingTable(facilityTypeName))
                        {
                            var portTable = currentPortFacilityTable.GetFacilitiesList(facilityTypeName);
                            foreach (var tableData in portTable)
                            {
                                if (tableData == item.Key)
                                {
                                    print(facilityTypeName);
                                }
                            }
                        }
                    }
                }
            }

            if (listAllFacilities.Count > 0)
            {
                print("<color=#ffff00>Unused</color>");
                foreach (KeyValuePair<int, string> item in listAllFacilities)
                {
                    print(item.Key + " : " + item.Value);
                }
            }

            print("-----------------");
        }
    }
}
