/*
 * Acts as the scene-wide hub for the persistent in-game HUD: it holds panel references assigned in
 * the inspector, exposes them through the static Inst, and routes open, close and toggle requests
 * to them. Popups report themselves through AddPopupStack and RemovePopupStack, and the resulting
 * list, with the newest entry at index 0, drives toggling, escape handling, mass closing and the
 * how-to-play lookup. Update repaints the date and time labels when the era minute or day changes.
 * The class also builds a preview airship for the generic ship information popup, and runs the
 * death sequence that resets the player and reloads the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using Narrative;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Localization.Settings;
using UnityEngine.Events;
using UnityEngine.Serialization;
using System;
using AirshipDLC;

public class PersistencePanel : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check for an existing instance, so the last PersistencePanel to
    /// wake is the one every caller reaches.
    /// </summary>
    public static PersistencePanel Inst;

    [SerializeField]
    private TextMeshProUGUI dateTimeAText;
    [SerializeField]
    private TextMeshProUGUI dateTimeBText;
    [SerializeField]
    private ActionNotificationPanel actionNotificationPanel;

    /// <summary>
    /// The FormerlySerializedAs names let Unity load scenes and prefabs saved under the older field
    /// names, so the inspector reference survives the renames.
    /// </summary>
    [SerializeField, FormerlySerializedAs("sideSettingsPanel"), FormerlySerializedAs("settingsPanel"), FormerlySerializedAs("inGameSettingPanel")]
    private InGameSideSettingsPanel inGameSideSettingsPanel;

    [SerializeField]
    private FullScreenVFXController fullScreenVFX;
    [SerializeField]
    private ConfirmationPanel confirmationPanel;
    [SerializeField]
    private TextMeshProUGUI currentHeadText;
    [SerializeField]
    private TextMeshProUGUI currentMissionText;
    [SerializeField]
    private RectTransform playerInfoTextGrp;
    [SerializeField]
    private GameObject howToPlayButtonObj;
    [SerializeField]
    private CountNotifyUI howToPlayNoti;
    [SerializeField]
    private Button settingButton;
    [SerializeField]
    private Image emblemIcon;

    /// <summary>
    /// Taken from the same GameObject in Awake; it is switched on and off by Start, the global
    /// visibility event, PlayTransitionIn and the end of PlayTransitionOut.
    /// </summary>
    private Canvas canvas;

    [Header("Persistence panel")]
    [SerializeField]
    private MessagePanel messagePanel;
    [SerializeField]
    private OfficerTabsPanel officerTabsPanel;
    [SerializeField]
    private OfficerTabsPanel enemyOfficerTabsPanel;
    [SerializeField]
    private HowToPlayPanel howToPlayPanel;
    [SerializeField]
    private ContextSensitivePanel contextSensitivePanel;
    
    [Header("Shared panel")]
    [SerializeField]
    private ShipInformationPopup playerShipInformationPopup;
    [SerializeField]
    private ShipInformationPopup enemyShipInformationPopup;
    [SerializeField]
    private ShipInformationPopup shipInformationPopup;
    [SerializeField]
    private ShipsRosterPanel shipsRosterPanel;
    [SerializeField]
    private OfficerRosterPanel officerRosterPanel;
    [SerializeField]
    private MerchantPanel merchantPanel;
    [SerializeField]
    private WarehouseStoragePanel warehouseStoragePanel;
    [SerializeField]
    private ProductionFacilityPanel factoryPanel;
    [SerializeField]
    private OfficerConfirmationPopup officerConfirmation;
    [SerializeField]
    private GameOverManager gameOverManager;
    [SerializeField]
    private PlayerProfilePanel playerProfilePanel;
    [SerializeField]
    public Minimap minimap;
    [SerializeField]
    public WorldMap worldmap;
    [SerializeField]
    private ShipTransferPanel shipTransferPanel;
    [SerializeField]
    private StoryLinePanel storyLinePanel;
    [SerializeField]
    private ItemTrackingPanel trackingPanel;
    [SerializeField]
    private QuestLogPanel questLogPanel;
    [SerializeField]
    private GameObject questlogButton;
    
    [Header("Hover panel")]
    [SerializeField]
    private OfficerHoverDetailPanel officerHoverDetailPanel;
    [SerializeField]
    private PartHoverDetailPanel partHoverDetailPanel;
    [SerializeField]
    private ShipHoverDetailPanel shipHoverDetailPanel;
    [SerializeField]
    private ShipTradingHoverDetailPanel shipTradingHoverDetailPanel;
    [SerializeField]
    private TradingItemHoverPanel tradingItemHoverPanel;
    [SerializeField]
    private RecipeHoverPanel recipeHoverPanel;
    [SerializeField]
    private SkillHoverDetailPanel skillHoverDetailPanel;
    [SerializeField]
    private DLCMissingHoverPanel dlcMissingHoverPanel;
    [SerializeField]
    private SpeedControlPanel speedControlPanel;

    public MessagePanel MessagePanel
    {
        get { return messagePanel; }
        set { messagePanel = value; }
    }

    public OfficerTabsPanel OfficerTabsPanel
    {
        get { return officerTabsPanel; }
        set { officerTabsPanel = value; }
    }

    public OfficerTabsPanel EnemyOfficerTabsPanel
    {
        get { return enemyOfficerTabsPanel; }
        set { enemyOfficerTabsPanel = value; }
    }

    public FullScreenVFXController FullScreenVFX
    {
        get { return fullScreenVFX; }
        set { fullScreenVFX = value; }
    }

    public ContextSensitivePanel ContextSensitivePanel
    {
        get { return contextSensitivePanel; }
    }

    public ItemTrackingPanel TrackingPanel
    {
        get { return trackingPanel; }
    }

    public QuestLogPanel QuestLogPanel
    {
        get { return questLogPanel; }
    }

    public StoryLinePanel StoryLinePanel
    {
        get { return storyLinePanel; }
    }

    public GameOverManager GameOverManager
    {
        get { return gameOverManager; }
    }

    public InGameSideSettingsPanel InGameSideSettingsPanel
    {
        get { return inGameSideSettingsPanel; }
    }

    public WarehouseStoragePanel WarehouseStoragePanel
    {
        get { return warehouseStoragePanel; }
    }

    public OfficerConfirmationPopup OfficerConfirmationPopup
    {
        get { return officerConfirmation; }
    }

    public DemoEndCanvas DemoEndCanvas
    {
        get;
        private set;
    }

    public ShipInformationPopup EnemyShipInformationPopup
    {
        get { return enemyShipInformationPopup; }
    }

    public OfficerHoverDetailPanel OfficerHoverDetailPanel
    {
        get { return officerHoverDetailPanel; }
    }

    public PartHoverDetailPanel PartHoverDetailPanel
    {
        get { return partHoverDetailPanel; }
    }

    public ShipHoverDetailPanel ShipHoverDetailPanel
    {
        get { return shipHoverDetailPanel; }
    }

    public ShipTradingHoverDetailPanel ShipTradingHoverDetailPanel
    {
        get { return shipTradingHoverDetailPanel; }
    }

    public TradingItemHoverPanel TradingItemHoverPanel
    {
        get { return tradingItemHoverPanel; }
    }

    public RecipeHoverPanel RecipeHoverPanel
    {
        get { return recipeHoverPanel; }
    }

    public SkillHoverDetailPanel SkillHoverDetailPanel
    {
        get { return skillHoverDetailPanel; }
    }

    public DLCMissingHoverPanel DLCMissingHoverPanel
    {
        get { return dlcMissingHoverPanel; }
    }

    public SpeedControlPanel SpeedControlPanel
    {
        get { return speedControlPanel; }
    }

    /// <summary>
    /// These three are looked up by child path in Awake and are null when that path is absent.
    /// </summary>
    private UiTransitionComponent topBarTransition;
    private UiTransitionComponent howToPlayTransition;
    private UiTransitionComponent activityTransition;

    public bool MainMenuTransitioningDone { get; private set; }

    /// <summary>
    /// Stack of open popups, top at index 0, each popup present at most once; AddPopupStack and
    /// RemovePopupStack are the only writers shown here.
    /// </summary>
    private List<BaseStackAbleUI> openPopupList;

    [SerializeField]
    private DemoEndCanvas demoEndCanvasPrefab;

    [SerializeField]
    [Header("Tutorial")]
    private GameObject pauseButtonGlow;



    /// <summary>
    /// Only one preview airship exists at a time: opening another destroys the previous one first,
    /// and CloseShipInformationPopup destroys it too.
    /// </summary>
    private Airship tmpAirshipForShipInfo;
    /// <summary>
    /// Created once and then re-pointed with SetShip, so shipInformationPopup keeps the same
    /// pointer object across previews.
    /// </summary>
    private AirshipPointer tmpAirshipPointerForShipInfo;

    /// <summary>
    /// Runs before any Start, so the popup list and transition references already exist when other
    /// components begin pushing popups in their own Start.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        canvas = GetComponent<Canvas>();

        topBarTransition = transform.Find("ForceAspectRatioContainer/TopPanel/TopBar")?.GetComponent<UiTransitionComponent>();
        howToPlayTransition = transform.Find("ForceAspectRatioContainer/HowToPlayPanel/TopBar")?.GetComponent<UiTransitionComponent>();
        activityTransition = transform.Find("ForceAspectRatioContainer/ActivityPanel")?.GetComponent<UiTransitionComponent>();

        openPopupList = new List<BaseStackAbleUI>();
    }

    private void Start()
    {
        // Subscribes only when the visibility manager exists; OnDestroy drops the same handler
        // under the same check, so the pair stays balanced.
        if(GlobalUiVisibilityManager.inst != null)
        {
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisibilityChanged;
        }
        
        canvas.enabled = true;
        
        if(gameOverManager != null)
        {
            gameOverManager.Initialize();
        }
    }

    private void OnGlobalUiVisibilityChanged(bool newVisibility)
    {
        canvas.enabled = newVisibility;
    }

    private void OnDestroy()
    {
        if(GlobalUiVisibilityManager.inst != null)
        {
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisibilityChanged;
        }
    }

    public void CloseCurrentPopup()
    {
        // Expects at least one open popup; OnEscapePressed checks Count before calling, and other
        // callers must do the same.
        openPopupList[0].ClosePopup();
    }

    /// <summary>
    /// Both start at -1, which no real minute or day equals, so the first Update that passes the
    /// frame check always repaints the labels.
    /// </summary>
    private int lastMin = -1;
    private int lastDay = -1;

    private void Update()
    {
        // Checks the clock only on every third frame; the labels show minutes, so this lag is not
        // visible.
        if (Time.frameCount % 3 != 0)
            return;
        var newTime = ServerTime.Inst.GetEraDateTime();
        // Compares both fields because the minute alone can repeat across days: moving from 10:15
        // on one day to 10:15 on a later day leaves the minute at 15 but changes the day.
        if (newTime.Minute != lastMin || newTime.Day != lastDay)
        {
            ForceUpdateDateTimeDisplay();
        }
    }
    public void ForceUpdateDateTimeDisplay()
    {
        // Formats with the culture of the selected localization locale, so weekday and month names
        // follow the game language rather than the system culture.
        var culture = LocalizationSettings.SelectedLocale.Identifier.CultureInfo;
        var newTime = ServerTime.Inst.GetEraDateTime();
        // Label A gets the full weekday name and 24-hour time; the cached minute and day are
        // updated right after each write so Update stops repainting until they change again.
        dateTimeAText.text = newTime.ToString("dddd HH:mm", culture);
        lastMin = newTime.Minute;
        // Label B gets a two-digit day, the full month name and a four-digit year.
        dateTimeBText.text = newTime.ToString("dd MMMM yyyy", culture);
        lastDay = newTime.Day;
    }

    public void BindOnEscape()
    {
        // Each call adds another subscription to onClose; nothing shown here removes it.
        InputSystemManager.Inst.onClose += OnEscapePressed;
    }

    private void SetupPlayerAirshipPointer(AirshipPointer pointer)
    {
        playerShipInformationPopup.SetupAirshipPointer(pointer);
        // The detail data is looked up in the player fleet by the ship's detail ID, so the pointer
        // must already reference a ship in that fleet.
        playerShipInformationPopup.SetupShipDetailData(PlayerManager.Inst.Airship.GetPlayerFleetShipDetailDataByID(pointer.GetShip().GetShipDetailID()));
        officerTabsPanel.SetupAirshipPointer(pointer);
        fullScreenVFX.SetupAirshipPointer(pointer);
    }

    public void SetupEnemyAirshipPointer(AirshipPointer pointer)
    {
        enemyOfficerTabsPanel.SetupAirshipPointer(pointer);
    }

    public void InitPlayerAirshipData(ShipData shipData)
    {
        // The pointer is wired into the popup, officer tabs and VFX before any of them is
        // initialised, so their Init calls see the current player ship.
        SetupPlayerAirshipPointer(PlayerManager.Inst.Airship.GetPlayerShipPointer());

        playerShipInformationPopup.InitAirshipData(shipData);
        officerTabsPanel.Init();
        fullScreenVFX.Init();
    }
    
    /// <summary>
    /// Repeats the popup half of SetupPlayerAirshipPointer and then loads shipData, leaving the
    /// officer tabs and full-screen VFX on whatever ship they already had.
    /// </summary>
    public void SetupShipInformationPopup(AirshipPointer pointer, ShipData shipData)
    {
        playerShipInformationPopup.SetupAirshipPointer(pointer);
        playerShipInformationPopup.SetupShipDetailData(PlayerManager.Inst.Airship.GetPlayerFleetShipDetailDataByID(pointer.GetShip().GetShipDetailID()));
        playerShipInformationPopup.InitAirshipData(shipData);
    }

    public void InitTravelFleetUI()
    {
        InitTravelControllerFleetUI();
        InitPortTravelFleetUI();
    }

    public void InitTravelControllerFleetUI()
    {
        // Either controller may be absent from the loaded scenes; each fleet panel is initialised
        // only when its controller is found.
        TravelController travelController = SceneController.Inst.GetGameController<TravelController>();
        if(travelController != null)
        {
            travelController.TravelFleetPanel.Init();
        }
    }

    public void InitPortTravelFleetUI()
    {
        PortController portController = SceneController.Inst.GetGameController<PortController>();
        if (portController != null)
        {
            portController.TravelFleetPanel.Init();
        }
    }

    public void InitEnemyAirshipData()
    {
        EnemyOfficerTabsPanel.Init();
    }

    public void DisplayNotificationText(string text, float timer = 3)
    {
        actionNotificationPanel.ShowText(text, timer);
    }
    public void DisplayNotificationText(string textMain, string textSub, float timer = 3)
    {
        actionNotificationPanel.ShowText(textMain, textSub, timer);
    }

    public void DisplayPreBattleNotificationText(string textMain, string textSub, float timer = 3)
    {
        actionNotificationPanel.ShowPreBattleText(textMain, textSub, timer);
    }

    public void DisplayBattleSummaryPanel(bool isVictory, UnityAction onHideSummary = null, float timer = 3, string text = "")
    {
        actionNotificationPanel.ShowBattleSummary(isVictory, timer, onHideSummary, text);
    }

    public void AddPopupStack(BaseStackAbleUI popup)
    {
        // Removing first keeps each popup in the list once: with [B, A], adding A gives [A, B]
        // rather than [A, B, A].
        RemovePopupStack(popup);

        openPopupList.Insert(0, popup);
    }

    public void RemovePopupStack(BaseStackAbleUI popup)
    {
        // Does nothing when the popup is not in the list, so a popup may call this on close even
        // if it was never added.
        if(openPopupList.Contains(popup))
        {
            openPopupList.Remove(popup);
        }
    }

    public BaseStackAbleUI GetFirstPopup()
    {
        if(openPopupList.Count > 0)
        {
            return openPopupList[0];
        }

        return null;
    }

    public string GetPredefinedHowToPlayString()
    {
        // Walks from the top of the stack and skips how-to-play panels themselves; with
        // [HowToPlay, Warehouse with an empty string, Merchant with "x"], the result is "x".
        // Returns an empty string when no popup has one.
        for(int i = 0; i < openPopupList.Count; i++)
        {
            BaseStackAbleUI popup = openPopupList[i];
            if(!(popup is HowToPlayPanel))
            {
                if(!string.IsNullOrEmpty(popup.predefinedHowToPlayStr))
                {
                    return popup.predefinedHowToPlayStr;
                }
            }
        }

        return "";
    }

    public bool IsPopupOpened(BaseStackAbleUI check)
    {
        foreach(BaseStackAbleUI popup in openPopupList)
        {
            // Compares references, so only this exact instance counts, wherever it sits in the
            // stack.
            if(check == popup)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsPopupOpenedAndOnTop(BaseStackAbleUI check)
    {
        // Matches only index 0, so a popup buried under another is reported as not on top; the
        // toggle methods below then reopen it instead of closing it.
        BaseStackAbleUI fUI = GetFirstPopup();
        if(fUI != null && fUI == check)
        {
            return true;
        }
        
        return false;
    }

    public void OpenSettingPanel()
    {
        // Nothing happens while the settings button is non-interactable, while the main menu scene
        // is loaded, or in the PVP menu mode.
        if (settingButton.interactable)
        {
            if (!SceneController.Inst.IsSceneLoaded("MAINMENU"))
            {
                AbstractGameModeController.GameMode gameMode = SceneController.Inst.GetCurrentGameMode();
                if (gameMode == AbstractGameModeController.GameMode.PVPMenu)
                    return;
                // All popups close before the mode checks below, so in battle they close even when
                // the settings panel is then not opened.
                CloseAllPopups();
                if (gameMode == AbstractGameModeController.GameMode.BATTLE)
                {
                    BattleController battleController = SceneController.Inst.GetGameController<BattleController>();
                    // With no battle controller in battle mode, settings open without waiting;
                    // with one, they open only after its UI transition has finished and while no
                    // battle result process is playing.
                    if (battleController != null)
                    {
                        if (battleController.BattleUIIsFinishedTransition)
                        {
                            if (!GameManager.inst.IsPlayingBattleResultProcess)
                            {
                                inGameSideSettingsPanel.OpenPopup();
                            }
                        }
                    }
                    else
                    {
                        inGameSideSettingsPanel.OpenPopup();
                    }
                }
                else
                {
                    inGameSideSettingsPanel.OpenPopup();
                }
            }
        }
    }

    public void OpenPlayerShipInformation()
    {
        // Unlike most toggles here, this one closes the popup whenever it is anywhere in the
        // stack, not only when it is on top.
        if(IsPopupOpened(playerShipInformationPopup))
        {
            playerShipInformationPopup.ClosePopup();
        }
        else
        {
            playerShipInformationPopup.OpenPopup(true);
        }
    }

    public void UpdatePlayerShipInformationName()
    {
        playerShipInformationPopup.UpdateShipName(null);
    }

    public void OpenEnemyShipInformation(Airship enemyAirship)
    {
        // The enemy popup is rebuilt only when it has no pointer or points at a different ship, so
        // reopening for the same enemy keeps its current state.
        if(enemyShipInformationPopup.currentPointer == null || enemyShipInformationPopup.currentPointer.GetShip() != enemyAirship)
        {
            enemyShipInformationPopup.SetupAirshipPointer(new AirshipPointer(enemyAirship));
            enemyShipInformationPopup.SetupShipDetailData(null);
            enemyShipInformationPopup.InitAirshipData(null);
        }
        
        // Opening is skipped when the popup is already on the stack, so an open enemy popup is
        // refreshed in place without being moved to the top.
        if (!IsPopupOpened(enemyShipInformationPopup))
        {
            enemyShipInformationPopup.OpenPopup(true);
        }
    }

    public void OpenShipInformationPopup(string shipID, ShipData shipData)
    {
        // Pre builds a fresh preview airship, the frame is initialised between the two steps, and
        // Post wires it into the popup; Init must run after Pre and before Post.
        PreOpenShipInformationPopup(shipData);
        // The ship ID string is read as an integer, so it must hold decimal digits; int.Parse
        // throws on anything else.
        tmpAirshipForShipInfo.Init(shipData.FrameId, int.Parse(shipID));
        PostOpenShipInformationPopup(shipData);
        shipInformationPopup.SetupShipDetailData(null);
        shipInformationPopup.OpenPopup(false);
    }

    /// <summary>
    /// This overload fills the preview from the player's saved parts and officers for the given
    /// ship UUID, and also passes the fleet detail data that the string overload leaves null.
    /// </summary>
    public void OpenShipInformationPopup(int UUID, ShipData shipData)
    {
        PreOpenShipInformationPopup(shipData);

        List<GameData.ShipParts.PartSaveData> parts = PlayerManager.Inst.Airship.GetShipPart(UUID, true);
        List<GameData.Officers.OfficerSaveData> officers = PlayerManager.Inst.Officers.GetOfficerInLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, UUID);
        
        tmpAirshipForShipInfo.Init(shipData.FrameId, parts, officers);

        PostOpenShipInformationPopup(shipData);
        shipInformationPopup.SetupShipDetailData(PlayerManager.Inst.Airship.GetPlayerFleetShipDetailDataByID(UUID));
        shipInformationPopup.OpenPopup(false);
    }

    private void PreOpenShipInformationPopup(ShipData shipData)
    {
        // Destroys the previous preview so only one temporary airship exists at a time.
        if (tmpAirshipForShipInfo != null)
        {
            Destroy(tmpAirshipForShipInfo.gameObject);
        }

        tmpAirshipForShipInfo = AirshipManager.Inst.InstantiateAirship(shipData, default(Color), "", false, false);
        // The preview gets the WhiteFaction tag and no control mode, so it is not driven by input
        // or AI.
        tmpAirshipForShipInfo.transform.tag = "WhiteFaction";
        tmpAirshipForShipInfo.controlMode = AirshipControlMode.None;
    }

    private void PostOpenShipInformationPopup(ShipData shipData)
    {
        // Repairs every part so the preview shows the ship undamaged, then moves the whole
        // hierarchy onto the 3DRenderingUI layer.
        tmpAirshipForShipInfo.PartSystem.RepairAllParts();
        SetLayerRecursively(tmpAirshipForShipInfo.gameObject, LayerMask.NameToLayer("3DRenderingUI"));

        if(tmpAirshipForShipInfo.AirshipEffect != null)
        {
            tmpAirshipForShipInfo.AirshipEffect.Init(tmpAirshipForShipInfo.PartSystem.Parts);
        }

        // The pointer object is created on the first preview and re-pointed with SetShip after
        // that, so the popup's pointer reference stays stable.
        if(tmpAirshipPointerForShipInfo == null)
        {
            tmpAirshipPointerForShipInfo = new AirshipPointer(tmpAirshipForShipInfo);
        }
        else
        {
            tmpAirshipPointerForShipInfo.SetShip(tmpAirshipForShipInfo);
        }

        shipInformationPopup.SetupAirshipPointer(tmpAirshipPointerForShipInfo);
        shipInformationPopup.InitAirshipData(shipData);
    }

    public void CloseShipInformationPopup()
    {
        shipInformationPopup.ClosePopup();

        // The popup closes before the preview airship is destroyed.
        if (tmpAirshipForShipInfo != null)
        {
            Destroy(tmpAirshipForShipInfo.gameObject);
        }
    }

    public void CloseAllShipInformationPopups()
    {
        playerShipInformationPopup.ClosePopup();
        enemyShipInformationPopup.ClosePopup();
    }

    public void OpenTeasuary()
    {
        // Closes only when the warehouse is on top; otherwise it opens at the profile's saved
        // warehouse port with a second argument of true, where OpenShipCargo passes false.
        if (IsPopupOpenedAndOnTop(warehouseStoragePanel))
        {
            warehouseStoragePanel.ClosePopup();
        }
        else
            warehouseStoragePanel.OpenPopup(PlayerManager.Inst.Profile.SaveLastestWarehousePortID, true);
    }

    public void OpenQuestLog()      
    {
        if (IsPopupOpenedAndOnTop(questLogPanel))
            questLogPanel.ClosePopup();
        else
            questLogPanel.OpenPopup();
    }

    /// <summary>
    /// A port ID of -1 falls back to the profile's saved warehouse port; startShipIndex is passed
    /// through unchanged, with -1 as its default.
    /// </summary>
    public void OpenShipCargo(int portId = -1, int startShipIndex = -1)
    {
        if(IsPopupOpenedAndOnTop(warehouseStoragePanel))
        {
            warehouseStoragePanel.ClosePopup();
        }
        else
        warehouseStoragePanel.OpenPopup(portId == -1 ? PlayerManager.Inst.Profile.SaveLastestWarehousePortID : portId, false, startShipIndex);
    }

    public void SetWarehouseOnCloseCallback(UnityAction onCloseCallback)
    {
        warehouseStoragePanel.onCloseCallback = onCloseCallback;
    }

    public void OpenShipRoster()
    {
        if(IsPopupOpenedAndOnTop(shipsRosterPanel))
        {
            shipsRosterPanel.ClosePopup();
        }
        else
        shipsRosterPanel.OpenPopup();
    }

    public void OpenShipTransfer(int index, ShipData data, ShipDetailData detailData, OnTranferShipToLocation onTranferShipToLocation, int selectedPortID = -1)
    {
        if (IsPopupOpenedAndOnTop(shipTransferPanel))
            shipTransferPanel.ClosePopup();
        else
        {
            // The popup opens before SetupCurrentShip runs, so the ship data is applied to an
            // already open panel.
            shipTransferPanel.OpenPopup();

            shipTransferPanel.SetupCurrentShip(index, data, detailData, onTranferShipToLocation, selectedPortID);
        }
    }

    public void OpenOfficerCareer(string officerUUID = "")
    {
        if(IsPopupOpenedAndOnTop(officerRosterPanel))
        {
            officerRosterPanel.ClosePopup();
        }
        else
        officerRosterPanel.OpenPopup(officerUUID);
    }

    public bool IsMerchantPanelActive()
    {
        return merchantPanel.IsPanelActive();
    }

    public void OpenMerchantPanel(string merchantID, bool isRemoteAccessMode, int portID, OnCloseFacilityPopup onCloseMerchantPopup = null, bool isForceCloseOtherPopups = true)
    {
        merchantPanel.OpenPopup(merchantID, isRemoteAccessMode, portID, onCloseMerchantPopup, isForceCloseOtherPopups);
    }

    public void CloseMerchantPanel()
    {
        merchantPanel.ClosePopup();
    }

    public bool IsFactoryPanelActive()
    {
        return factoryPanel.IsPanelActive();
    }

    public void OpenFactoryPanel(string factoryID, int portID, string portName, int facilityId, OnCloseFacilityPopup onCloseProductionPopup = null, bool isViewOnlyMode = false, bool isForceCloseOtherPopups = true)
    {
        factoryPanel.OpenPopup(factoryID, portID, portName, facilityId, onCloseProductionPopup, isViewOnlyMode, isForceCloseOtherPopups);
    }

    public void CloseFactoryPanel()
    {
        factoryPanel.ClosePopup();
    }

    /// <summary>
    /// This walks from the end so that, if ClosePopup takes the popup out of this list, the indices
    /// still to visit stay valid and no entry is skipped. A popup can also close the ones it opened
    /// (the side settings close their save and load panels), so an index past the shortened list is
    /// passed over.
    /// </summary>
    public void CloseAllPopups()
    {
        for (int i = openPopupList.Count - 1; i >= 0; i--)
        {
            if (i >= openPopupList.Count) continue;
            openPopupList[i].ClosePopup();
        }
    }

    public void CloseAllPopupsExcept(Type exceptType)
    {
        // The callback set through SetWarehouseOnCloseCallback is kept only when the warehouse
        // panel is an instance of exceptType, that is, when the warehouse survives this call.
        if (!exceptType.IsInstanceOfType(WarehouseStoragePanel))
            SetWarehouseOnCloseCallback(null);
        // Uses the same reverse walk as CloseAllPopups; IsInstanceOfType also spares popups
        // derived from exceptType.
        for (int i = openPopupList.Count - 1; i >= 0; i--)
        {
            if (i >= openPopupList.Count) continue;
            BaseStackAbleUI popup = openPopupList[i];
            if (!exceptType.IsInstanceOfType(popup))
            {
                popup.ClosePopup();
            }
        }
    }

    private void OnEscapePressed()
    {
        // Escape first closes the top popup; only with an empty stack does it fall through to
        // quitting or settings.
        if(openPopupList.Count > 0)
        {
            CloseCurrentPopup();
        }
        else
        {
            if(SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.MAINMENU)
            {
                // On the main menu, escape is ignored until SetMainMenuTransitioningDone(true) has
                // run, and after that it asks for confirmation before Application.Quit.
                if (!MainMenuTransitioningDone)
                    return;
                Inst.OpenConfirmationPanel(
                   LocalizationManager.Inst.GetLocalizedValue("option_quit_quitthegame"),
                   LocalizationManager.Inst.GetLocalizedValue("option_quit_areyousurequit"),
                   LocalizationManager.Inst.GetLocalizedValue("button_yes"),
                   LocalizationManager.Inst.GetLocalizedValue("button_no"),
                   () =>
                   {
                       Application.Quit();
                   });
            }
            else
            {
                OpenSettingPanel();
            }
        }
    }

    public void FetchPlayerEmblem()
    {
        string id = PlayerManager.Inst.Profile.EmblemID;
        // An empty or null emblem ID falls back to the fixed default emblem key, so the icon is
        // never looked up with an empty ID.
        if (string.IsNullOrEmpty(id))
            id = "CompanyEmblem_1";
        emblemIcon.sprite = IconSpriteManager.Inst.GetEmblemIcon(id);
        emblemIcon.color = PlayerManager.Inst.Profile.EmblemColor;

        // Update Airship Front Flag
        PlayerManager.Inst.Airship.FetchPlayerEmblem();
    }

    public void OpenPlayerProfilePanel()
    {
        playerProfilePanel.OpenPopup();
    }

    public void OpenHowToPlayPanel()
    {
        howToPlayPanel.OpenPopup();
    }
    public HowToPlayPanel GetHowToPlayPanel()
    {
        return howToPlayPanel;
    }

    public void TransitionToMainMenuOnDeath(UnityAction callback)
    {
        StartCoroutine(TransitionToMainMenuOnDeathCoroutine(callback));
    }

    private IEnumerator TransitionToMainMenuOnDeathCoroutine(UnityAction callback)
    {
        // The active controller is pointed at the main menu mode before the scene is cleared, so
        // it already knows where the transition leads.
        SceneController.Inst.GetCurrentActiveController().SetTransitionToGameMode(AbstractGameModeController.GameMode.MAINMENU);
        
        ClearSceneOnDeath();

        // The one-second wait sits between the transition-out calls in ClearSceneOnDeath and the
        // reset and unload steps that follow.
        yield return new WaitForSeconds(1f);
        QuestLogManager.Inst.ClearAllList();
        PlayerManager.Inst.ResetPlayer();
        // The narrative manager is optional here, so its dialogue queue is cleared only when it
        // exists.
        if (NarrativeManager.Inst)
        {
            NarrativeManager.Inst.ClearDialogueQueueOnDeathLoadMainMenu();
        }

        SceneController.Inst.UnloadAllGameScene(true);
        SceneController.Inst.LoadSceneOverlay("MAINMENU");

        MainMenuController mainMenuController = SceneController.Inst.GetGameController<MainMenuController>();
        // Polls once per frame until a MainMenuController appears, trying the scene controller
        // first and then a scene-wide search; there is no timeout, so the coroutine waits for as
        // long as the menu takes to load.
        while(true)
        {
            if(mainMenuController == null)
            {
                mainMenuController = FindObjectOfType<MainMenuController>();
            }

            if(mainMenuController != null)
            {
                break;
            }

            yield return null;
        }

        // The loading screen is removed only after AfterSceneTransition, and the caller's callback
        // runs last.
        mainMenuController.GetComponent<MainMenuController>().AfterSceneTransition();
        SceneController.Inst.RemoveLoadingScreen();

        callback?.Invoke();
    }
    

    public void ClearSceneOnDeath()
    {
        // Turns off ship input and free camera, plays out the scene, enemy officer and persistent
        // UI, resets the full-screen VFX, and stops every Wwise sound on the main camera object.
        PlayerManager.Inst.Input.SetShipControlEnable(false);
        AAFreeCamera.SetAllowFreeCamMode(false);

        SceneController.Inst.GetCurrentActiveController().SceneCanvasPlayTransitionOut();
        EnemyOfficerTabsPanel.PlayTransitionOut();
        // This transition disables the canvas once the activity panel finishes, so
        // PlayTransitionIn must re-enable it.
        PlayTransitionOut();
        FullScreenVFX.ResetFullScreenVFX();

        AkSoundEngine.StopAll(CameraManager.Inst.MainCamera.gameObject);
    }

    #region Confirmation Panel
    public void OpenConfirmationPanel(string header, string subtext, string confirmText, string backText, Action confirmCallback = null, Action onCancel = null)
    {
        // Text and both callbacks are applied before OpenPopup so the panel never shows values
        // from a previous use; either callback may be null.
        confirmationPanel.SetHeaderText(header);
        confirmationPanel.SetSubText(subtext);
        confirmationPanel.SetOnConfirm(confirmCallback);
        confirmationPanel.SetOnCancel(onCancel);
        confirmationPanel.SetButtonText(confirmText, backText);
        confirmationPanel.OpenPopup();
    }

    public void CloseConfirmationPanel()
    {
        // Closes only when the panel reports itself open, so calling this with the panel closed
        // does nothing.
        if (confirmationPanel.IsOpen())
        {
            confirmationPanel.ClosePopup();
        }
    }
    #endregion

    public void PlayTransitionIn()
    {
        // The canvas is re-enabled first because PlayTransitionOut switches it off at the end of
        // its transition.
        canvas.enabled = true;
        topBarTransition.PlayTransitionIn(null, false);
        howToPlayTransition.PlayTransitionIn(null, false);
        howToPlayNoti.TriggerDisplayNotify(null);
        // During a dramatic narrative sequence the officer tabs and activity panel stay hidden
        // while the top bar and how-to-play bar still come in.
        if (!NarrativeManager.Inst.IsPlayDramatic)
        {
            officerTabsPanel.PlayTransitionIn();
            activityTransition.PlayTransitionIn(null, false);
        }
    }

    public void PlayTransitionOut()
    {
        topBarTransition.PlayTransitionOut(null, false);
        howToPlayTransition.PlayTransitionOut(null, false);
        officerTabsPanel.PlayTransitionOut();
        activityTransition.PlayTransitionOut(() => { canvas.enabled = false; }, false);
    }

    public void HidePersistanceUI()
    {
        // Hides only the officer tabs and activity panel; the top bar stays and the canvas remains
        // enabled, unlike PlayTransitionOut.
        officerTabsPanel.PlayTransitionOut();
        activityTransition.PlayTransitionOut(null, false);
    }
    public void SetPlayerDebugOfficerSkill(bool enable)
    {
        officerTabsPanel.SetDebugSkill(enable);
    }

    public void SetCommanderName(string name)
    {
        currentHeadText.text = name;
    }

    public void SetCurrencyAmount(int amount)
    {
        // N0 adds group separators and drops decimals, using the current thread culture, so
        // 1234567 becomes "1,234,567" under an English culture.
        currentMissionText.text = string.Format("{0:N0}", amount);
    }

    public void SetInteractableSettingButton(bool interactable)
    {
        settingButton.interactable = interactable;
    }

    public void SetEnableUIForTutorial(bool isTutorial)
    {
        // Tutorial mode hides the player info text group and the how-to-play notifier, and leaving
        // it shows them again.
        playerInfoTextGrp.gameObject.SetActive(!isTutorial);
        howToPlayNoti.gameObject.SetActive(!isTutorial);
    }

    public void SetPauseButtonGlowForTutorial(bool isShow)
    {
        pauseButtonGlow.SetActive(isShow);
    }

    public void SetHowToPlayButtonActive(bool isActive)
    {
        howToPlayButtonObj.SetActive(isActive);
    }

    private void SetLayerRecursively(GameObject obj, int newLayer)
    {
        // Walks the hierarchy depth first, setting the layer on the object and then on every
        // descendant, and skips null objects and children.
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    public void InitWorldmapAndMinimap()
    {
        worldmap.Init();
        minimap.Init();
    }

    public void DeInitWorldmapAndMinimap()
    {
        // The voyage is cancelled before the world map is deinitialised, and the minimap goes
        // last.
        worldmap.CancelVoyage();
        worldmap.DeInit();
        minimap.DeInit();
    }

    public void ClickMinimap_ButtonComponentOnClick()
    {
        ToggleMinimap();
    }

    public void ToggleMinimap()
    {
        // Toggles the worldmap popup, closing it only when it is on top; each open also passes the
        // fixed how-to-play key, which the panel handles only the first time.
        if (IsPopupOpenedAndOnTop(worldmap))
        {
            worldmap.ClosePopup();
        }
        else
        {
            worldmap.OpenPopup();
            GetHowToPlayPanel().AddNotifyIfFirstTime("211");
        }
    }

    public void OpenMapWithCustomFocus(int portId)
    {
        // When the map is already on top, this closes it and ignores portId; otherwise it opens
        // focused on that port.
        if (IsPopupOpenedAndOnTop(worldmap))
        {
            worldmap.ClosePopup();
        }
        else
        {
            worldmap.OpenPopupWithCustomFocus(portId);
            GetHowToPlayPanel().AddNotifyIfFirstTime("211");
        }
    }

    public void SetMainMenuTransitioningDone(bool isDone)
    {
        MainMenuTransitioningDone = isDone;
    }

    public void OpenQuestLogPanel()
    {
        // Opens the quest log unconditionally, while OpenQuestLog toggles it based on whether it
        // is on top.
        questLogPanel.OpenPopup();
    }

    public void CloseQuestLogPanel()
    {
        questLogPanel.ClosePopup();
    }

    public void EnableQuestLogButton(bool enable)
    {
        questlogButton.gameObject.SetActive(enable);
    }

    public void OpenStoryline()
    {
        storyLinePanel.OpenPopup();
    }
}
