/*
 * Lists the save folders in the save directory newest first, drops invalid ones, and builds one
 * slot widget per folder for the current page. Each slot is built by loading that folder's files
 * into six shared runtime data objects and copying out the values it shows. panelMode switches the
 * panel between saving and loading; Start reads it once for page size and layout, and OpenPopup,
 * page moves and finished saves each end with PopulateSaveSlot followed by
 * UpdatePageButtonAndInfo. Selecting a slot fills the detail pane and enables the action button,
 * which saves to a new or overwritten folder or loads the chosen one. Any folder name containing
 * "a" is treated as an autosave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using AirshipDLC;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

public class SaveLoadPanel : BaseFullScreenPopup {
    public enum PanelMode
    {
        Save = 0,
        Load = 1,
    }

    /// <summary>
    /// IsValidSave lists a folder only if every one of these files exists in it and none of them is
    /// zero bytes long.
    /// </summary>
    private readonly string[] SAVE_FILE_NAME = new string[]
    {
        "Commander",
        "GameSession",
        "IndustryWorld",
        "Inventory",
        "ItemWorld",
        "MerchantWorld",
        "Notification",
        "Officers",
        "OfficerWorld",
        "PortFacilities",
        "Profile",
        "Quests",
        "ShipDetails",
        "ShipPart",
        "Ships",
        "TransactionRecord",
    };

    [Header("Config")]
    [SerializeField] private PanelMode panelMode;

    [Header("Setup")]
    [SerializeField] private SaveLoadSlot slotTemplate;
    [SerializeField] private RectTransform slotParent;
    [SerializeField] private ToggleGroup saveSlotGroup;
    [SerializeField] private Button prevButton;
    [SerializeField] private Button nextButton;
    [SerializeField] private Button saveLoadButton;
    [SerializeField] private TextMeshProUGUI saveLoadButtonText;
    [SerializeField] private TextMeshProUGUI pageText;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private Toggle newSaveSlot;

    [SerializeField] private TextMeshProUGUI detailLocationText;
    [SerializeField] private TextMeshProUGUI detailWealthText;
    [SerializeField] private ShipSlot[] detailShipSlot;
    [SerializeField] private TextMeshProUGUI detailTimePlayedText;
    [SerializeField] private TextMeshProUGUI manualSaveQuotaText;
    [SerializeField] private RawImage screenshotImg;
    [SerializeField] private Texture2D defaultScreenshot;
    [SerializeField] private DLCMissingWarningIcon dlcWarningIcon;
    [SerializeField] private TextMeshProUGUI detailVersionText;

    /// <summary>
    /// Holds only the widgets for the current page; PopulateSaveSlot destroys and rebuilds them on
    /// every call.
    /// </summary>
    protected List<SaveLoadSlot> saveLoadSlotList = new List<SaveLoadSlot>();

    [Header("Runtime")]
    public SaveLoadSlot currentSelectSlot;
    protected int currentPage = 0;
    protected int maxSaveSlotPerPage;
    protected int maxPage = 0;
    protected int manualSaveCount;
    /// <summary>
    /// Limits folders whose names lack "a"; the count covers every page, not just the visible one.
    /// </summary>
    protected const int maxManualSaveSlot = 30;

    /// <summary>
    /// Folder names after filtering, newest first, so index 0 is the latest save.
    /// </summary>
    protected List<string> saveSlotSorted = new List<string>();
    /// <summary>
    /// Set to "0" when no valid save folder is found.
    /// </summary>
    protected string lastestSaveSlot;

    /// <summary>
    /// These act as scratch buffers: each slot's files are loaded into them in turn, so they only
    /// ever hold the folder loaded last, and the DLC helpers read whatever that is.
    /// </summary>
    protected PlayerCommander commanderDatabox;
    protected PlayerProfile playerProfileDatabox;
    protected PlayerData.Inventory.PlayerInventory playerInventoryDatabox;
    protected PlayerGameSession playerSessionDatabox;
    protected PlayerShip playerShipsDatabox;
    protected PlayerShipDetail playerShipDetailsDatabox;
    private bool isLoadingInProcess;

    /// <summary>
    /// Reused for the player name and then the date, so it is cleared before each use.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    public UnityAction OnClosePopup { get; set; }
    
    /// <summary>
    /// Creates the scratch data objects, each with its own key, before any slot is loaded into
    /// them.
    /// </summary>
    void Start()
    {
        commanderDatabox = new PlayerCommander();
        commanderDatabox.InitData("commander_runtime");
        playerProfileDatabox = new PlayerProfile();
        playerProfileDatabox.InitData("profile_runtime");
        playerInventoryDatabox = new PlayerData.Inventory.PlayerInventory();
        playerInventoryDatabox.InitData("inventory_runtime");
        playerSessionDatabox = new PlayerGameSession();
        playerSessionDatabox.InitData("gamesession_runtime");
        playerShipsDatabox = new PlayerShip();
        playerShipsDatabox.InitData("ship_runtime");
        playerShipDetailsDatabox = new PlayerShipDetail();
        playerShipDetailsDatabox.InitData("shipdetail_runtime");
        // Save mode shows the new-save toggle and fits seven rows; Load mode hides it and moves
        // and enlarges the slot area to fit eight.
        switch (panelMode)
        {
            case PanelMode.Save:
                maxSaveSlotPerPage = 7;
                slotParent.anchoredPosition = new Vector2(0, -26.3427f);
                slotParent.sizeDelta = new Vector2(0, -375.1854f);
                newSaveSlot.gameObject.SetActive(true);
                break;
            case PanelMode.Load:
                maxSaveSlotPerPage = 8;
                slotParent.anchoredPosition = new Vector2(0, 66.659f);
                slotParent.sizeDelta = new Vector2(0, -189.18f);
                newSaveSlot.gameObject.SetActive(false);
                break;
        }
    }

    public override void OpenPopup()
    {
        OpenPopupWithoutForceCloseOthers();
        switch (panelMode)
        {
            case PanelMode.Save:
                titleText.SetText(LocalizationManager.Inst.GetLocalizedValue("saveload_savegame"));

                saveLoadButtonText.SetText(LocalizationManager.Inst.GetLocalizedValue("button_save"));
                break;
            case PanelMode.Load:
                titleText.SetText(LocalizationManager.Inst.GetLocalizedValue("saveload_loadgame"));

                saveLoadButtonText.SetText(LocalizationManager.Inst.GetLocalizedValue("button_load"));
                break;
        }

            mainUiTransition.PlayTransitionIn();

        // No slot is selected after repopulating, so the detail pane is reset to placeholders
        // first.
        SetBlankDetail();
        currentPage = 0;
        PopulateSaveSlot();
        UpdatePageButtonAndInfo();
    }

    /// <summary>
    /// Rebuilds saveSlotSorted and lastestSaveSlot from disk on every call.
    /// </summary>
    public virtual void InitSaveSlotData()
    {
        saveSlotSorted.Clear();

        DirectoryInfo dir = new DirectoryInfo(PlayerManager.Inst.SaveInfo.saveDirectory);
        if (dir.Exists && dir.GetDirectories().Count() > 0)
        {
            // Sorts by last write time, newest first, and falls back to creation time when the
            // write time's year is 1601 or earlier, the Windows file-time epoch that signals an
            // unknown time.
            foreach (var item in dir.GetDirectories().OrderByDescending(f =>
            {
                if (f.LastWriteTime.Year <= 1601)
                    return f.CreationTime;// if last access is under 1601 or 1600 or something like that
                else
                    return f.LastWriteTime;
            }).ToList())
            {
                saveSlotSorted.Add(item.Name);
            }

            for (int i = saveSlotSorted.Count - 1; i >= 0; i--)// reverse loop to avoid missing out when list count change
            {
                string slot = saveSlotSorted[i];
                // Folder names are unique, so Remove deletes exactly the entry at index i; hidden
                // folders starting with "." are dropped along with incomplete saves.
                if (slot.StartsWith(".") || IsValidSave(slot) == false)//hide invalid save folder or invalid save file
                {
                    saveSlotSorted.Remove(slot);
                }
            }

            // Because the list is sorted newest first, index 0 is the latest valid save; "0"
            // covers an empty list or a missing directory.
            if (saveSlotSorted.Count > 0)
                lastestSaveSlot = saveSlotSorted[0];
            else
                lastestSaveSlot = "0";
        }
        else
        {
            lastestSaveSlot = "0";
        }
    }

    public override void ClosePopup()
    {
        // The close callback runs before the base class closes the popup.
        OnClosePopup?.Invoke();
        base.ClosePopup();
        
        mainUiTransition.PlayTransitionOut();
    }

    #region pagenavigation
    /// <summary>
    /// No bounds check happens here; the page stays in range only because UpdatePageButtonAndInfo
    /// disables nextButton on the last page.
    /// </summary>
    public void NextPage()
    {
        currentPage++;
        PopulateSaveSlot();
        UpdatePageButtonAndInfo();
    }

    public void PrevPage()
    {
        // Likewise relies on prevButton being disabled on page 0.
        currentPage--;
        PopulateSaveSlot();
        UpdatePageButtonAndInfo();
    }
    #endregion
    #region populatesaveslot
    /// <summary>
    /// Rereads the directory on every call, so the list always reflects the disk, including folders
    /// written by a save that just finished.
    /// </summary>
    public void PopulateSaveSlot()
    {
        InitSaveSlotData();

            foreach (var item in saveLoadSlotList)
            {
                Destroy(item.gameObject);
            }
        saveLoadSlotList.Clear();

        // With 7 slots per page, page 1 covers indexes 7 to 13; the loop stops early once the list
        // runs out.
        int firstIndexInPage = currentPage * maxSaveSlotPerPage;
        for (int i = firstIndexInPage; i < firstIndexInPage + maxSaveSlotPerPage; i++)
        {
            if (i >= saveSlotSorted.Count)
                break;

            // Slot paths are built by joining the save directory, the folder name and a separator,
            // so the save directory must already end in a separator.
            string path = PlayerManager.Inst.SaveInfo.saveDirectory + saveSlotSorted[i] + "/";
            if (new DirectoryInfo(path).Exists)
            {

                // The shown date comes from the Profile file's time, not the folder's, with the
                // same 1601 fallback.
                FileInfo fileInfo = new FileInfo(path + "Profile");
                DateTime lastSaveDateTime;
                if (fileInfo.LastWriteTime.Year <= 1601)
                    lastSaveDateTime = fileInfo.CreationTime;// if last access is under 1601 or 1600 or something like that
                else
                    lastSaveDateTime = fileInfo.LastWriteTime;

                #region setAllData
                // These loads must come before SetupSlot, because GetCurrentLocation and the three
                // DLC helpers read the data objects just loaded.
                commanderDatabox.LoadRuntime(path, "Commander");
                playerProfileDatabox.LoadRuntime(path, "Profile");
                playerSessionDatabox.LoadRuntime(path, "GameSession");
                playerShipsDatabox.LoadRuntime(path, "Ships");
                playerShipDetailsDatabox.LoadRuntime(path, "ShipDetails");
                playerInventoryDatabox.LoadRuntime(path, "Inventory");
                #endregion

                // Any "a" in the folder name marks an autosave; SaveGameToNewSlot only ever
                // creates purely numeric names.
                bool isAutoSaveSlot = saveSlotSorted[i].Contains("a");

                #region setupUI
                // Joins first, optional middle, last and optional alias; "Ann", empty, "Lee",
                // "Red" gives "Ann Lee Red".
                sb.Clear();
                sb.Append(commanderDatabox.FirstName);
                sb.Append(" ");

                if (!string.IsNullOrEmpty(commanderDatabox.MiddleName))
                {
                    sb.Append(commanderDatabox.MiddleName);
                    sb.Append(" ");
                }

                sb.Append(commanderDatabox.LastName);

                if (!string.IsNullOrEmpty(commanderDatabox.Alias))
                {
                    sb.Append(" ");
                    sb.Append(commanderDatabox.Alias);
                }

                string playerName = sb.ToString();

                sb.Clear();
                sb.Append(lastSaveDateTime.ToString("dd-MM-yyyy HH:mm"));

                string lastSaveTime = sb.ToString();
                SaveLoadSlot script = Instantiate(slotTemplate, slotParent);
                script.gameObject.SetActive(true);
                script.SetSlotDirectory(saveSlotSorted[i]);
                // The last two arguments are isAutoSaveSlot and its negation.
                script.SetupSlot(playerName, commanderDatabox.NationalityId, commanderDatabox.CareerBackgroundId, GetCurrentLocation(), lastSaveTime, isAutoSaveSlot, !isAutoSaveSlot);
                script.SetDLCInstalled(IsSaveSlotAnDLC(), GetSaveSlotDLCNoneInstalledItem(),GetSaveSlotDLCToAdded()) ;
                // "N0" adds group separators and drops decimals, e.g. 1234567 becomes "1,234,567"
                // in an English culture.
                script.Currency = playerInventoryDatabox.GetCurrency("currency1").ToString("N0");
                script.TotalPlayTime = playerProfileDatabox.TotalPlayTime;
                // Clamps the active ship index to the last ship-detail index; ActiveShip 3 with
                // two details gives 1.
                int attachedShip=Mathf.Min(playerProfileDatabox.ActiveShip, playerShipDetailsDatabox.GetAllShipDetails().Count-1);
                script.FlagFrameId = playerShipsDatabox.GetShip(attachedShip).FrameId;
                // An escort index of -1 stores -1, which UpdateSaveInfoPanel reads as "hide this
                // escort icon".
                script.Escort1FrameId = playerProfileDatabox.FirstEscortShipIndex != -1 ? playerShipsDatabox.GetShip(playerProfileDatabox.FirstEscortShipIndex).FrameId : -1;
                script.Escort2FrameId = playerProfileDatabox.SecondEscortShipIndex != -1 ? playerShipsDatabox.GetShip(playerProfileDatabox.SecondEscortShipIndex).FrameId : -1;
                
                if (!string.IsNullOrEmpty(playerProfileDatabox.GameVersion))
                {
                    script.GameVersion = "v" + playerProfileDatabox.GameVersion;

                }
                else
                    script.GameVersion = "";
                #endregion
                saveLoadSlotList.Add(script);
            }
        }

        // Counts manual saves across the whole list, not just the visible page, to fill the quota
        // text such as "12/30".
        manualSaveCount = 0;
        for (int i = 0; i < saveSlotSorted.Count; i++)
        {
            if (!saveSlotSorted[i].Contains("a"))
                manualSaveCount++;
        }
        manualSaveQuotaText.SetText(manualSaveCount.ToString() + "/" + maxManualSaveSlot);

        if (panelMode == PanelMode.Save)
        {
            // At 30 manual saves the new-save toggle becomes non-interactable.
            newSaveSlot.interactable = manualSaveCount < maxManualSaveSlot;
        }

        // allowSwitchOff must be true for SetAllTogglesOff to clear the group; the action button
        // stays disabled until OnSelectedSlot runs.
        saveSlotGroup.allowSwitchOff = true;
        saveSlotGroup.SetAllTogglesOff();
        saveLoadButton.interactable = false;
    }

    public void UpdatePageButtonAndInfo()
    {
        if (saveSlotSorted.Count > 0)
        {
            // With 15 saves and 7 per page, CeilToInt(2.14) is 3, so maxPage is 2 and the text
            // reads "1/3" on the first page.
            maxPage = Mathf.CeilToInt((float)(saveSlotSorted.Count) / (float)(maxSaveSlotPerPage)) - 1;//include autosave,-1 to make 0 base

            nextButton.interactable = !(currentPage == maxPage);

            prevButton.interactable = currentPage != 0 ? true : false;

            pageText.SetText((currentPage + 1).ToString() + "/" + (maxPage + 1).ToString());
        }
        else
        {
            // With no saves, both buttons are disabled and the text is fixed at "1/1".
            maxPage = 1;
            nextButton.interactable = false;
            prevButton.interactable = false;
            pageText.SetText("1/1");
        }
    }
    #endregion

    /// <summary>
    /// In Save mode a new slot is saved immediately, while an existing slot first asks for
    /// confirmation and runs SaveGameToSelectedSlot only on confirm. In Load mode the button stays
    /// disabled until the load callback turns it back on.
    /// </summary>
    public void OnSaveLoadButtonClicked()
    {
        if (panelMode == PanelMode.Save)
        {
            if (currentSelectSlot.isNewSaveFileSlot)
            {
                SaveGameToNewSlot();
            }
            else
            {
                PersistencePanel.Inst.OpenConfirmationPanel(
                LocalizationManager.Inst.GetLocalizedValue("saveload_overwritethesavefile"),
                LocalizationManager.Inst.GetLocalizedValue("saveload_overwritesaveslot"),
                LocalizationManager.Inst.GetLocalizedValue("button_overwrite"),
                LocalizationManager.Inst.GetLocalizedValue("button_cancel"),
                new System.Action(SaveGameToSelectedSlot), null);
            }
        }
        else if (panelMode == PanelMode.Load)
        {
            saveLoadButton.interactable = false;
            LoadGameFromSelectedSlot();
        }
    }

    #region saveGame
    private void SaveGameToSelectedSlot()
    {
        // Overwriting an autosave deletes its folder and writes a fresh numbered folder, so the
        // result is a manual save under a new name.
        if (currentSelectSlot.SlotDir.Contains("a"))
        {
            DirectoryInfo destinateDir = new DirectoryInfo(PlayerManager.Inst.SaveInfo.saveDirectory + currentSelectSlot.SlotDir + "/");

            if (destinateDir.Exists)
            {
                destinateDir.Delete(true);
            }

            SaveGameToNewSlot();
        }
        else
        {
            // A manual slot is deleted and then rewritten under the same folder name.
            DirectoryInfo destinateDir = new DirectoryInfo(PlayerManager.Inst.SaveInfo.saveDirectory + currentSelectSlot.SlotDir + "/");

            if (destinateDir.Exists)
            {
                destinateDir.Delete(true);
            }

            PlayerManager.Inst.SavePlayerManually(currentSelectSlot.SlotDir, OnManualSaved);
            saveSlotSorted.Remove(currentSelectSlot.SlotDir);
            // Moves the overwritten name to index 1, or index 0 if the list is empty; [a0, 5, 3]
            // with 3 overwritten becomes [a0, 3, 5] until OnManualSaved rereads the disk.
            saveSlotSorted.Insert(Mathf.Min(1, saveSlotSorted.Count), currentSelectSlot.SlotDir);
            currentPage = 0;
        }
    }

    private void SaveGameToNewSlot()
    {
        
        string directory = "";
        // Picks the lowest unused number from 0 to 999; if folders 0, 1 and 3 exist, the new
        // folder is "2". If all of them exist, directory stays an empty string and is passed on
        // as-is.
        for (int i = 0; i < 1000; i++)
        {
            if (!(new DirectoryInfo(PlayerManager.Inst.SaveInfo.saveDirectory + i.ToString() + "/").Exists))
            {
                directory = i.ToString();
                break;
            }
        }

        PlayerManager.Inst.SavePlayerManually(directory, OnManualSaved);
    }

    private void OnManualSaved()
    {
        // Shows a saved notice, then rebuilds the slots and paging so the new or rewritten folder
        // appears.
        PersistencePanel.Inst.DisplayNotificationText(LocalizationManager.Inst.GetLocalizedValue("hangar_saved"), 2);
        PopulateSaveSlot();
        UpdatePageButtonAndInfo();
    }
    #endregion

    private void LoadGameFromSelectedSlot()
    {
        isLoadingInProcess = true;
        
        // Battle UI and any endangered-ship arrow are cleaned up before the load starts.
        if (SceneController.Inst.GetCurrentActiveController().CurrentGameMode == AbstractGameModeController.GameMode.BATTLE)
        {
            GameManager.inst.CleanupUiFromBattleScene(true);
        }
        if (ShipControllerCanvas.inst)
        {
            ShipControllerCanvas.inst.CleanupPlayerEndangerArrow();
        }

        // Loads go through the main menu controller when the MAINMENU scene is loaded and through
        // the game-over manager otherwise; a missing controller logs an error and aborts with the
        // button still disabled.
        if (SceneController.Inst.IsSceneLoaded("MAINMENU"))
        {
            MainMenuController mainMenuController = SceneController.Inst.GetGameController<MainMenuController>();
            if(mainMenuController==null)
            {
                Debug.LogError("MainMenuController not found");
                return;
            }
            mainMenuController.LoadGame(currentSelectSlot.SlotDir, () =>
            {
                // After loading, installed DLC items that this save had not yet received are added
                // to the inventory. The button re-enable is guarded because the panel may have
                // been destroyed by the scene change.
                AddDLCItemsToInventory(currentSelectSlot.AddingDLCItem);
                if(saveLoadButton)
                    saveLoadButton.interactable = true;        
            }) ;
            }
        else
        {
            PersistencePanel.Inst.GameOverManager.LoadGame(currentSelectSlot.SlotDir, () =>
            {
                AddDLCItemsToInventory(currentSelectSlot.AddingDLCItem);
                if (saveLoadButton)
                    saveLoadButton.interactable = true;
            });
        }

        // Runs right after the load is requested, not inside the completion callback.
        if (ObjectivePanel.Inst)
            ObjectivePanel.Inst.ClearCurrentObjectiveData();
    }
    
    /// <summary>
    /// Setting allowSwitchOff to false keeps one toggle on from now on. The button starts disabled
    /// and is enabled only by the rules below.
    /// </summary>
    public void OnSelectedSlot(SaveLoadSlot selectedSlot)
    {
        currentSelectSlot = selectedSlot;
        saveSlotGroup.allowSwitchOff = false;
        saveLoadButton.interactable = false;

        if (panelMode == PanelMode.Save)
        {
            // A new slot needs free quota, and in Save mode autosave slots can never be
            // overwritten from here.
            if (selectedSlot.isNewSaveFileSlot)
            {
                if (manualSaveCount < maxManualSaveSlot)
                    saveLoadButton.interactable = true;
            }
            else
            {
                if (!selectedSlot.IsAutoSave)
                    saveLoadButton.interactable = true;
            }
        }
        else
        {
            // Loading is blocked whenever the save holds items from DLC that is not installed; the
            // warning icon lists those items instead.
            if (currentSelectSlot.NoneInstalledDLCItem.Count == 0)
            {
                saveLoadButton.interactable = true;

                dlcWarningIcon.gameObject.SetActive(false);
            }
            else
            {
                dlcWarningIcon.SetMissingDLCItems(currentSelectSlot.NoneInstalledDLCItem);
                dlcWarningIcon.gameObject.SetActive(true);
            }
        }
        UpdateSaveInfoPanel();
    }

    private void UpdateSaveInfoPanel()
    {
        if (!currentSelectSlot.isNewSaveFileSlot)
        {
            string path = PlayerManager.Inst.SaveInfo.saveDirectory + currentSelectSlot.SlotDir + "/";
            DirectoryInfo destinateDir = new DirectoryInfo(path);

            detailWealthText.SetText(currentSelectSlot.Currency);
            detailShipSlot[0].SetAirshipIcon(currentSelectSlot.FlagFrameId);
            if (currentSelectSlot.Escort1FrameId == -1)
            {
                detailShipSlot[1].gameObject.SetActive(false);
            }
            else
            {
                detailShipSlot[1].gameObject.SetActive(true);
                detailShipSlot[1].SetAirshipIcon(currentSelectSlot.Escort1FrameId);
            }
            if (currentSelectSlot.Escort2FrameId == -1)
            {
                detailShipSlot[2].gameObject.SetActive(false);
            }
            else
            {
                detailShipSlot[2].gameObject.SetActive(true);
                detailShipSlot[2].SetAirshipIcon(currentSelectSlot.Escort2FrameId);
            }
            // TotalPlayTime is read as ticks, and hours are not wrapped at 24: 27 h 5 min 9 s
            // shows as "27:05:09".
            var playPeroidSpan = TimeSpan.FromTicks(currentSelectSlot.TotalPlayTime);
            int totalHours = (int)playPeroidSpan.TotalHours;
            string minSec = string.Format("{0:D2}:{1:D2}", playPeroidSpan.Minutes, playPeroidSpan.Seconds);
            string playTime = string.Format("{0:D2}:{1}", totalHours, minSec);
            detailTimePlayedText.SetText(playTime);
            detailTimePlayedText.SetText(playTime);
            detailLocationText.SetText(currentSelectSlot.Location);
            detailVersionText.SetText(currentSelectSlot.GameVersion);
            // The screenshot is read from ss.png in the slot folder through UnityWebRequest, with
            // a file-system path.
            StartCoroutine(LoadImage(path + "ss.png"));
        }
        else
        {
            SetBlankDetail();
        }
    }

    #region get/set save info
    /// <summary>
    /// Valid only right after a slot's files are loaded into the data objects, since it reads them
    /// and clamps the ship index the same way PopulateSaveSlot does.
    /// </summary>
    private string GetCurrentLocation()
    {
        int shipIndex = Mathf.Min(playerProfileDatabox.ActiveShip, playerShipDetailsDatabox.GetAllShipDetails().Count-1);
        string currentLoc;
        if (playerShipDetailsDatabox.GetShipDetail(shipIndex).Location.LocationType == PlayerData.Inventory.LOCATION_TYPES.WorldMap)
        {
            if (playerSessionDatabox.LastLocation != -1)
            {
                // LastLocation is split by ranges. 300012 % 300000 is 12, which is below 100000,
                // so it selects random encounter index 300012 - 300000 = 12. 200005 % 300000 is
                // 200005, which fails that test, while 200005 % 200000 is 5, so it selects
                // scripted encounter index 5.
                if (playerSessionDatabox.LastLocation % 300000 < 100000)
                {
                    RandomEncounterData randomEncounterData = RandomEncounterDataManager.Inst.RandomEncounterDataList[playerSessionDatabox.LastLocation - 300000];
                    currentLoc = LocalizationManager.Inst.GetLocalizedValue("saveload_approachingenemy");
                    currentLoc += " - " + LocalizationManager.Inst.GetLocalizedValue(randomEncounterData.Introducetext);
                }
                else if (playerSessionDatabox.LastLocation % 200000 < 100000)
                {
                    ScriptedEncounterData scriptedEncounterData = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList[playerSessionDatabox.LastLocation - 200000];
                    currentLoc = LocalizationManager.Inst.GetLocalizedValue("saveload_approachingenemy");
                    currentLoc += " - " + LocalizationManager.Inst.GetLocalizedValue(scriptedEncounterData.Introducetext);
                }
                else
                {
                    currentLoc = LocalizationManager.Inst.GetLocalizedValue("saveload_traversinginthesky");
                }
            }
            else if (playerSessionDatabox.CurrentGameMode == (int)AbstractGameModeController.GameMode.BATTLE)
            {
                currentLoc = LocalizationManager.Inst.GetLocalizedValue("saveload_approachingenemy");
            }
            else
            {
                currentLoc = LocalizationManager.Inst.GetLocalizedValue("saveload_traversinginthesky");
            }
        }
        else
        {
            // When the ship is not on the world map, its LocationId is shown as the port's
            // localized short name.
            currentLoc = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(playerShipDetailsDatabox.GetShipDetail(shipIndex).Location.LocationId));
        }

        return currentLoc;
    }

    /// <summary>
    /// Resets the detail pane to dashes: an empty flagship icon (-1), hidden escorts, the default
    /// screenshot and a blank version.
    /// </summary>
    private void SetBlankDetail()
    {
        detailLocationText.SetText("-----");
        detailWealthText.SetText("-----");
        detailTimePlayedText.SetText("-----");
        detailShipSlot[0].SetAirshipIcon(-1);
        detailShipSlot[1].gameObject.SetActive(false);
        detailShipSlot[2].gameObject.SetActive(false);
        screenshotImg.texture = defaultScreenshot;
        detailVersionText.SetText("");
    }

    private IEnumerator LoadImage(string path)
    {
        UnityWebRequest www = UnityWebRequestTexture.GetTexture(path);
        yield return www.SendWebRequest();

        // A missing or unreadable ss.png falls back to the default screenshot.
        if (www.result != UnityWebRequest.Result.Success)
            screenshotImg.texture = defaultScreenshot;
        else
        {
            Texture currentSaveImg = ((DownloadHandlerTexture)www.downloadHandler).texture;
            screenshotImg.texture = currentSaveImg;
        }
    }

    /// <summary>
    /// Returns the value from the last InitSaveSlotData call, or "0" when there were no saves.
    /// </summary>
    public string GetLastestSaveSlot()
    {
        return lastestSaveSlot;
    }

    bool IsValidSave(string slot)
    {
        DirectoryInfo dir = new System.IO.DirectoryInfo(PlayerManager.Inst.SaveInfo.saveDirectory + slot + "/");
        // A folder that does not exist counts as valid; InitSaveSlotData only passes names of
        // folders it just listed.
        if (dir.Exists)
        {
            foreach (var fileName in SAVE_FILE_NAME)
            {
                // File paths are formed by appending each name directly to the folder's FullName.
                FileInfo fi = new FileInfo(dir.FullName + fileName);
                if (fi.Exists == false)
                    return false;

                if (fi.Length == 0)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Reads the live player inventory, not the scratch data objects, and adds every installed DLC
    /// key item it has not yet received.
    /// </summary>
    public void AddInstalledDLCItemToLastestSaveSlot()
    {
        List<string> notGettingDLCItem = new List<string>();
        List<string> installedDLC = DLCManager.Inst.AllInstalledDLCKeyItems;
        PlayerData.Inventory.PlayerInventory inventory = PlayerManager.Inst.Inventory;
        foreach (var saveDLCItem in installedDLC)
        {
            if (!(inventory.IsItemRecieved(saveDLCItem)))
            {
                notGettingDLCItem.Add(saveDLCItem);

            }
        }
        AddDLCItemsToInventory(notGettingDLCItem);
    }

    private void AddDLCItemsToInventory(List<string> dlcItems)
    {
        // Each item is looked up by key and added to the Treasury.
        foreach (var item in dlcItems)
        {
            GameData.Item.ItemData itemData = GameItemManager.Inst.GetItemData(item);
            PlayerManager.Inst.Inventory.Add(itemData, PlayerData.Inventory.LOCATION_TYPES.Treasury, 0, null);
        }
    }

    /// <summary>
    /// True when the last loaded inventory has received at least one installed DLC key item.
    /// </summary>
    bool IsSaveSlotAnDLC()
    {
        List<string> installedDLC = DLCManager.Inst.AllInstalledDLCKeyItems;       

        foreach (var saveDLCItem in installedDLC)
        {
            if(playerInventoryDatabox.IsItemRecieved(saveDLCItem))
            {
                return true;

            }
        }
        
        return false;

    }

    /// <summary>
    /// Lists installed DLC key items that the last loaded inventory has not received; these are
    /// added when that save is loaded.
    /// </summary>
    List<string> GetSaveSlotDLCToAdded()
    {
        List<string> dlcItem = new List<string>();
        List<string> installedDLC = DLCManager.Inst.AllInstalledDLCKeyItems;

        foreach (var saveDLCItem in installedDLC)
        {
            if (!(playerInventoryDatabox.IsItemRecieved(saveDLCItem)))
            {
                dlcItem.Add(saveDLCItem);

            }
        }

        return dlcItem;

    }
    
    /// <summary>
    /// Lists items from uninstalled DLC that the last loaded inventory has received; a non-empty
    /// result blocks loading and shows the warning.
    /// </summary>
    List<string> GetSaveSlotDLCNoneInstalledItem()
    {
        List<string> noneInstalledDLCItem = new List<string>();
        List<string> noneInstalledDLC = DLCManager.Inst.AllNoneInstalledDLCKeyItems;
        foreach (var saveDLCItem in noneInstalledDLC)
        {
            if (playerInventoryDatabox.IsItemRecieved(saveDLCItem))
            {
                noneInstalledDLCItem.Add(saveDLCItem);
            }
        }
        return noneInstalledDLCItem;
    }
    #endregion

    /// <summary>
    /// Only changes the field; OpenPopup and PopulateSaveSlot use the new mode next time, but the
    /// page size and layout set in Start are not recomputed.
    /// </summary>
    public void SwitchSaveLoadMode(PanelMode target)
    {
        panelMode = target;
    }

    /// <summary>
    /// Overwrites the shared inventory data object with the latest slot's inventory and returns its
    /// uninstalled DLC items. The result is empty when that folder is missing, for example when
    /// lastestSaveSlot is "0" and no folder 0 exists.
    /// </summary>
    public List<string> GetLastestSaveSlotMissingDLCItems()
    {
        string path = PlayerManager.Inst.SaveInfo.saveDirectory + lastestSaveSlot + "/";
        DirectoryInfo destinateDir = new DirectoryInfo(path);
        if (destinateDir.Exists)//startup has save or not
        {
            playerInventoryDatabox.LoadRuntime(path, "Inventory");
            return GetSaveSlotDLCNoneInstalledItem();
        }
      
        return new List<string>();
    }
}
