/*
 * Keeps the player's game state as a set of parts and saves or loads them as folders under one
 * root save directory. Awake builds the parts, Init sets the root path and loads the parts that
 * are not tied to a slot, and LoadAllPlayerData or CreateAllPlayerDefaultData fills the per-slot
 * parts before InitPlayerInGameData pushes them into the live ships, camera origin and UI.
 * Autosaves and manual saves have each part write into a shared temp folder and call back when
 * done. The twelfth callback moves the staged files into the target slot, so only one save may be
 * running at a time.
 */
using System.Collections;
using System.IO;
using System.Text;
using PlayerData.Inventory;
using PlayerData.Officers;
using PlayerData.PortFacilities;
using Narrative;
using UnityEngine;
using UnityEngine.Events;

public class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// Staging folder under the root where a save's files collect until all twelve writers have
    /// finished.
    /// </summary>
    public const string TEMP_SAVE_DIRECTORY_NAME = ".tmpSave";
    public static PlayerManager Inst;
    public bool isSimulation;
    public PlayerCommander Commander { get; private set; }
    public PlayerAirship Airship { get; private set; }
    public PlayerProfile Profile { get; private set; }
    public PlayerInventory Inventory { get; private set; }
    public PlayerOfficers Officers { get; private set; }
    public PlayerQuests Quests { get; private set; }
    public PlayerGameSession GameSession { get; private set; }
    public PlayerInputController Input { get; private set; }
    public PlayerNotification Notification { get; private set; }
    public PlayerPortFacilities PortFacilities { get; private set; }
    public PlayerLoadout Loadout { get; private set; }
    public SaveInfoData SaveInfo { get; private set; }
    public PlayerAchievement achievements { get; private set; }
    public PlayerTutorials Tutorials { get; private set; }

    public struct SaveInfoData
    {
        /// <summary>
        /// Root path ending in "/", so slot names and file names can be appended directly.
        /// </summary>
        public string saveDirectory;

        public SaveInfoData(string saveDirectory)
        {
            this.saveDirectory = saveDirectory;
        }
    }

    /// <summary>
    /// Set by LoadAllPlayerData so that the first autosave after loading a slot does nothing, then
    /// cleared by that autosave.
    /// </summary>
    private bool skipNextAutosave;

    /// <summary>
    /// Name of the autosave slot folder ("a1" to "a5") picked by the most recent autosave;
    /// OnAutoSaved reads it to know where to move the staged files.
    /// </summary>
    private string autoSaveSlot;

    public string AutoSaveSlot
    {
        get => autoSaveSlot;
        set => autoSaveSlot = value;
    }

    /// <summary>
    /// Counts finished writers for the running save; both callbacks act only when it reaches
    /// exactly 12, one per writer started in TriggerAutoSave or SavePlayerManually.
    /// </summary>
    private int currentSavedCount;
    private DirectoryInfo currentSavedDirectory;
    private UnityAction onSavedManualSaved;

    private void Awake()
    {
        // Only the first instance becomes Inst; any later instance still builds its own parts but
        // cannot be reached through Inst.
        if (Inst == null)
        {
            Inst = this;
        }

        Commander = new PlayerCommander();
        Profile = new PlayerProfile();
        Inventory = new PlayerInventory();
        Quests = new PlayerQuests();
        Officers = new PlayerOfficers();
        GameSession = new PlayerGameSession();
        Notification = new PlayerNotification();
        PortFacilities = new PlayerPortFacilities();
        Loadout = new PlayerLoadout();
        achievements = new PlayerAchievement();
        Tutorials = new PlayerTutorials();
        // Airship and Input are looked up as components on this GameObject rather than
        // constructed.
        Airship = gameObject.GetComponent<PlayerAirship>();
        Input = gameObject.GetComponent<PlayerInputController>();
    }

    public void Init()
    {
        // SaveInfo must be set before anything below reads saveDirectory.
        InitSaveInfo();

        // Called only to create the root folder when it is missing; the result is ignored.
        IsSaveDataExists();

        Profile.InitData("Profile");
        Inventory.InitData("Inventory");
        Officers.InitData("Officers");
        Quests.InitData("Quests");
        Commander.InitData("Commander");
        GameSession.InitData("GameSession");
        Notification.InitData("Notification");
        PortFacilities.InitData("PortFacilities");
        Loadout.InitData("Loadout");
        achievements.InitData("Achievements");
        Tutorials.InitData("Tutorials");
        Airship.InitData();
        
        string rootPath = SaveInfo.saveDirectory;
        
        // Achievements, Loadout and Tutorials load from the root rather than from a slot, so they
        // are shared by every save slot.
        achievements.Load(rootPath);
        
        Loadout.Load(rootPath);

        Tutorials.Load(rootPath);
    }

    public void InitSaveInfo()
    {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            SaveInfo = new SaveInfoData(Application.dataPath + "/../../Documents/AKA/");
        }
        else
        {
            SaveInfo = new SaveInfoData(Application.persistentDataPath + "/AKA/");
        }
    }

    public void LoadAllPlayerData(string slot)
    {
        // Example: slot "a2" gives root + "a2/", the same folder the autosave writes to.
        string rootPath = SaveInfo.saveDirectory + slot + "/";

        WorldDataCenter.Inst.LoadAllWorldData(rootPath);
        RecordDataCenter.Inst.LoadAllRecordData(rootPath);
        Profile.Load(rootPath);
        GameSession.Load(rootPath);
        Notification.Load(rootPath);
        PortFacilities.Load(rootPath);
        Inventory.Load(rootPath);
        Quests.Load(rootPath);
        Officers.Load(rootPath);
        Commander.Load(rootPath);
        Airship.Load(slot, rootPath);

        // Loading a slot should not be followed at once by an autosave that would overwrite the
        // oldest slot with the state just loaded.
        skipNextAutosave = true;
    }
    
    public void CreateAllPlayerDefaultData()
    {
        // Resets the slot-bound parts; Airship, Loadout, achievements and Tutorials are not reset
        // here.
        WorldDataCenter.Inst.CreateDefault();
        RecordDataCenter.Inst.CreateDefault();
        Profile.CreateDefault();
        Quests.CreateDefault();
        GameSession.CreateDefault();
        Notification.CreateDefault();
        PortFacilities.CreateDefault();
        Officers.CreateDefault();
        Inventory.CreateDefault();
        Commander.CreateDefault();
    }

    public void TriggerAutoSave()
    {
        if (skipNextAutosave)
        {
            skipNextAutosave = false;
            return;
        }
        
        // Clears files left in the temp folder by an earlier save, so that only this save's files
        // are moved.
        CreateTempDirectory();

        currentSavedCount = 0;

        // Must run before any writer finishes, because OnAutoSaved moves files into the
        // autoSaveSlot chosen here, which is already empty or new.
        MoveAutoSaveSlotToOldestDirectory();

        // Play time and session time go into Profile before Profile writes its file.
        Profile.SessionTimestamp = ServerTime.Inst.GetSessionTimeTicks();
        Profile.TotalPlayTime = ServerTime.Inst.GetPlayTime();
        Profile.SaveToTemp(OnAutoSaved);
        Inventory.SaveToTemp(OnAutoSaved);
        PortFacilities.SaveToTemp(OnAutoSaved);
        Notification.SaveToTemp(OnAutoSaved);
        Officers.SaveToTemp(OnAutoSaved);
        Quests.SaveToTemp(OnAutoSaved);
        Airship.AutoSave(OnAutoSaved, true);
        Commander.SaveToTemp(OnAutoSaved);
        GameSession.SaveToTemp(OnAutoSaved);
        WorldDataCenter.Inst.TriggerAutoSave(OnAutoSaved);
        RecordDataCenter.Inst.TriggerAutoSave(OnAutoSaved);
        // The screenshot is the twelfth writer; it counts toward the 12 callbacks like the data
        // parts.
        StartCoroutine(TakeScreenshotCoroutine(SaveInfo.saveDirectory + TEMP_SAVE_DIRECTORY_NAME + "/", OnAutoSaved));

        // Stamping the slot folder with the current time makes it the newest slot, so later
        // autosaves rotate to the other slots first.
        currentSavedDirectory = new DirectoryInfo(SaveInfo.saveDirectory + autoSaveSlot + "/")
        {
            LastWriteTime = System.DateTime.Now
        };

        currentSavedDirectory.Refresh();
    }

    private void OnAutoSaved()
    {
        currentSavedCount++;
        if (currentSavedCount == 12)
        {
            string saveDirectoryPath = SaveInfo.saveDirectory + autoSaveSlot + "/";

            DirectoryInfo tempDirectory = new DirectoryInfo(SaveInfo.saveDirectory + TEMP_SAVE_DIRECTORY_NAME + "/");
            // The target slot was emptied or freshly created by MoveAutoSaveSlotToOldestDirectory,
            // so MoveTo meets no existing files of the same name.
            if (tempDirectory.Exists && tempDirectory.GetFiles().Length > 0)
            {
                foreach (var file in tempDirectory.GetFiles())
                {
                    file.MoveTo(saveDirectoryPath + file.Name);
                }
            }

            // A non-recursive delete, which works because every file has just been moved out.
            tempDirectory.Delete();
        }
    }

    private void CreateTempDirectory()
    {
        DirectoryInfo tempDirectory = new DirectoryInfo(SaveInfo.saveDirectory + TEMP_SAVE_DIRECTORY_NAME + "/");
        if (!tempDirectory.Exists)
        {
            tempDirectory.Create();
        }
        else
        {
            // Existing files are deleted one by one and the folder itself is kept.
            if (tempDirectory.GetFiles().Length > 0)
            {
                foreach (var file in tempDirectory.GetFiles())
                {
                    file.Delete();
                }
            }
        }
    }

    private void MoveAutoSaveSlotToOldestDirectory()
    {
        // Starting from the latest possible time means every existing slot is older than this, so
        // one is always picked, even when slots are stamped in the future.
        System.DateTime earliestTime = System.DateTime.MaxValue;

        string saveSlotName = string.Empty;

        const int nAutoSaveSlots = 5;

        // The first missing slot is created and used at once. For example, with a1 and a2 present,
        // a3 is created and chosen without the others being compared.
        for (int i = 1; i <= nAutoSaveSlots; i++)
        {
            string saveSlot = "a" + i;

            DirectoryInfo directory = new DirectoryInfo(SaveInfo.saveDirectory + saveSlot + "/");
            if (!directory.Exists)
            {
                autoSaveSlot = saveSlot;
                directory.Create();
                return;
            }

            // Strict less-than keeps the lowest-numbered slot when two folders share the same
            // time.
            if (directory.LastWriteTime < earliestTime)
            {
                earliestTime = directory.LastWriteTime;
                saveSlotName = saveSlot;
            }
        }

        DirectoryInfo oldestDirectory = new DirectoryInfo(SaveInfo.saveDirectory + saveSlotName + "/");
        if (oldestDirectory.Exists)
        {
            // The reused slot is emptied so the moves in OnAutoSaved do not collide with the
            // previous autosave's files.
            if (oldestDirectory.GetFiles().Length > 0)
            {
                foreach (var file in oldestDirectory.GetFiles())
                {
                    file.Delete();
                }
            }
        }

        autoSaveSlot = saveSlotName;
    }

    public System.DateTime GetLastAutoSaveTime()
    {
        // Starts at DateTime's default (its minimum value), which is returned when no autosave
        // slot exists.
        System.DateTime lastDateTime = new System.DateTime();

        const int nAutoSaveSlots = 5;

        for (int i = 1; i <= nAutoSaveSlots; i++)
        {
            string saveSlot = "a" + i;

            DirectoryInfo directory = new DirectoryInfo(SaveInfo.saveDirectory + saveSlot + "/");
            if (directory.Exists)
            {
                if (directory.LastWriteTime > lastDateTime)
                {
                    lastDateTime = directory.LastWriteTime;
                }
            }
        }

        return lastDateTime;
    }

    public void SavePlayerManually(string slot, UnityAction onSavedManualSaved)
    {
        // Kept in a field because OnManualSaved runs later, once all twelve writers have called
        // back; a second call before then replaces it.
        this.onSavedManualSaved = onSavedManualSaved;
        
        CreateTempDirectory();

        currentSavedCount = 0;

        string outputPath = SaveInfo.saveDirectory + slot + "/";

        currentSavedDirectory = new DirectoryInfo(outputPath);
        // Unlike autosave, an existing manual slot is not emptied, so OnManualSaved removes each
        // old file before moving the new one in.
        if (!currentSavedDirectory.Exists)
        {
            currentSavedDirectory.Create();
        }

        Profile.SaveToTemp(OnManualSaved);
        Inventory.SaveToTemp(OnManualSaved);
        PortFacilities.SaveToTemp(OnManualSaved);
        Notification.SaveToTemp(OnManualSaved);
        Officers.SaveToTemp(OnManualSaved);
        Quests.SaveToTemp(OnManualSaved);
        // Airship uses ManualSave here instead of AutoSave; it still counts as one of the twelve
        // callbacks.
        Airship.ManualSave(OnManualSaved);
        Commander.SaveToTemp(OnManualSaved);
        GameSession.SaveToTemp(OnManualSaved);
        WorldDataCenter.Inst.TriggerAutoSave(OnManualSaved);
        RecordDataCenter.Inst.TriggerAutoSave(OnManualSaved);
        StartCoroutine(TakeScreenshotCoroutine(SaveInfo.saveDirectory + TEMP_SAVE_DIRECTORY_NAME + "/", OnManualSaved));

        currentSavedDirectory.LastWriteTime = System.DateTime.Now;
        currentSavedDirectory.Refresh();
    }

    private void OnManualSaved()
    {
        currentSavedCount++;
        if (currentSavedCount == 12)
        {
            DirectoryInfo tempDirectory = new DirectoryInfo(SaveInfo.saveDirectory + TEMP_SAVE_DIRECTORY_NAME + "/");
            if (tempDirectory.Exists && tempDirectory.GetFiles().Length > 0)
            {
                foreach (var file in tempDirectory.GetFiles())
                {
                    // FullName is used without a separator. This relies on outputPath ending with
                    // a separator, which DirectoryInfo keeps in FullName.
                    File.Delete(currentSavedDirectory.FullName + file.Name);
                    file.MoveTo(currentSavedDirectory.FullName + file.Name);
                }
            }

            tempDirectory.Delete();
            // The caller is told only after all files have been moved into the slot.
            onSavedManualSaved?.Invoke();
        }
    }

    public void DeleteSaveSlot(string slot)
    {
        DirectoryInfo directory = new DirectoryInfo(SaveInfo.saveDirectory + slot + "/");
        if (directory.Exists)
        {
            // Recursive delete removes the slot and all its files; a missing slot is ignored.
            directory.Delete(true);
        }
    }

    public void InitPlayerInGameData(bool newSave = false)
    {
        // The clock is restored from Profile, so this must run after the slot is loaded or
        // defaulted.
        ServerTime.Inst.Init(Profile.SessionTimestamp, Profile.TotalPlayTime);
        ServerTime.Inst.SetLastRestTimeOnInitData(GameSession.GetInitRestTime());

        Airship.InitInGame();
        // Session entry 0 belongs to the player's own ship, and escort i uses entry i + 1.
        Airship.GetPlayerShip().PartSystem.SetPartIntegrity(GameSession.PlayerAirshipGameSessions[0].PartsIntegrity);
        Airship.GetPlayerShip().ResourceSystem.SetAllResourceSaveData(GameSession.PlayerAirshipGameSessions[0], newSave);
        var airships = Airship.GetEscortShipsPointer();
        for (int i = 0; i < airships.Count; i++)
        {
            var airship = airships[i].GetShip();
            // A null escort is skipped, but the index still advances, so entries stay matched to
            // escort positions.
            if (airship == null) continue;
            airship.PartSystem.SetPartIntegrity(GameSession.PlayerAirshipGameSessions[i + 1].PartsIntegrity);
            airship.ResourceSystem.SetAllResourceSaveData(GameSession.PlayerAirshipGameSessions[i + 1], newSave);
        }

        Input.SetupAirshipPointer(Airship.GetPlayerShipPointer());

        WorldOriginManager.worldCoords = Profile.LastCoords;
        WorldOriginManager.UpdateSkyboxOrigin();

        // A new save builds fleet resources from the session data; a loaded save recomputes
        // capacity and remainder from the ships already set up above.
        if (newSave)
        {
            Airship.FleetResource.InitFleetResource(GameSession.PlayerFleetResourceGameSession);
        }
        else
        {
            Airship.FleetResource.CalculateTotalFleetResourceCapacity();
            Airship.FleetResource.RecalculateFleetResourceRemain();
        }

        // The panel and NarrativeManager may be absent; Unity's object truth test also treats
        // destroyed ones as absent.
        if (PersistencePanel.Inst)
        {
            PersistencePanel.Inst.InitPlayerAirshipData(Airship.CurrentShipData());
            // Example: "Ann", "", "Lee" gives "Ann Lee"; with middle name "B" it gives "Ann B
            // Lee".
            StringBuilder fullName = new StringBuilder(50);
            fullName.Append(Commander.FirstName);
            fullName.Append(" ");
            if (!string.IsNullOrEmpty(Commander.MiddleName))
            {
                fullName.Append(Commander.MiddleName);
                fullName.Append(" ");
            }
            fullName.Append(Commander.LastName);
            PersistencePanel.Inst.SetCommanderName(fullName.ToString());
            PersistencePanel.Inst.SetCurrencyAmount(Inventory.GetCurrency("currency1"));
            PersistencePanel.Inst.FetchPlayerEmblem();
        }

        if (NarrativeManager.Inst)
        {
            NarrativeManager.Inst.SetupPlayerShip(Airship.GetPlayerShip().OfficerSkillSystem.Officers);
        }
    }

    public bool IsSaveDataExists()
    {
        DirectoryInfo directory = new DirectoryInfo(SaveInfo.saveDirectory);
        bool isSaveDirectoryExists = directory.Exists;
        if (!isSaveDirectoryExists)
        {
            // A missing root is created and reported as having no save data.
            directory.Create();
            return false;
        }

        bool isSaveSlotExists = false;
        // Any subfolder counts as a slot, including the temp folder if it was left behind.
        if (directory.GetDirectories().Length > 0)
        {
            isSaveSlotExists = true;
        }

        return isSaveDirectoryExists && isSaveSlotExists;
    }

    public void ResetPlayer()
    {
        ServerTime.Inst.ResetTime();
        // Input and the current camera are disabled; the airship is reset only when the component
        // exists.
        Input.enabled = false;
        CameraManager.Inst.GetCurrentCamera().enabled = false;
        if (Airship)
        {
            Airship.ResetAirship();
        }

        FiringArcManager.inst.ShowFiringArc(false);
    }

    private IEnumerator TakeScreenshotCoroutine(string savePath, DataCenterBase.DataCenterEvents onSavedCallback)
    {
        var camera = CameraManager.Inst.GetScreenshotCamera();
        // Renders the screenshot camera into its target texture so the pixels can be read back.
        camera.Render();
        RenderTexture activeCache = RenderTexture.active;
        // ReadPixels reads from the active render texture, so the camera's texture is made active
        // for the read and the previous one restored afterward.
        RenderTexture.active = camera.targetTexture;
        Texture2D Image2D = new Texture2D(camera.targetTexture.width, camera.targetTexture.height);
        Image2D.ReadPixels(new Rect(0f, 0f, camera.targetTexture.width, camera.targetTexture.height), 0, 0);
        Image2D.Apply();
        RenderTexture.active = activeCache; //reset the active camera texture
        byte[] byteArray = Image2D.EncodeToPNG();
        // The Texture2D is destroyed once encoded so each save does not leave a texture behind.
        Destroy(Image2D);
        // Written straight into the temp folder, so it moves into the slot with the data files.
        File.WriteAllBytes(savePath + "ss.png", byteArray);

        // Everything above runs inside StartCoroutine; the callback is delayed to the next frame.
        yield return null;
        
        onSavedCallback?.Invoke();
    }
}
