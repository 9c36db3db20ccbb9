using System;
using System.IO;
using Xunit;

// Save slots, autosave and load, through PlayerManager and the save objects over PlayerDataCenter.
public class SaveFixture : IDisposable
{
    public readonly PlayerManager pm;

    public SaveFixture(string slot)
    {
        Stage.Center<PlayerDataCenter>("Commander", "Profile");
        pm = Stage.Add<PlayerManager>();
        pm.InitSaveInfo();
        Stage.Wipe(pm.SaveInfo.saveDirectory);
        pm.Commander.InitData("Commander");
        pm.Commander.CreateDefault();
        Slot = pm.SaveInfo.saveDirectory + slot + "\\";
    }

    public string Slot { get; }
    public string FileOf(string slot) => pm.SaveInfo.saveDirectory + slot + "\\Commander";

    public void Dispose()
    {
        Stage.Wipe(pm.SaveInfo.saveDirectory);
        Stage.Reset();
    }
}

// The autosave through PlayerManager.TriggerAutoSave: every saved part of the player and the world reports back, then the
// temp folder is emptied into the oldest of the rotating slots a1..a5.
public class AutosaveFixture : IDisposable
{
    internal readonly World w = new World();
    public string Root => w.pm.SaveInfo.saveDirectory;

    public AutosaveFixture()
    {
        Stage.Wipe(Root);
        Stage.Add<MerchantWorldManager>();
        Stage.Add<TransactionRecordManager>();
        Stage.Add<IndustryProductionManager>().Init();
        Stage.Add<ServerTime>();
        w.pm.Commander.InitData("Commander");
        var camera = CameraManager.Inst.gameObject.AddComponent<UnityEngine.Camera>();
        camera.targetTexture = new UnityEngine.RenderTexture(4, 4, 0);
        Stage.Set(CameraManager.Inst, "ssCamera", camera);
    }

    // Writes a small game into a slot the way each part saves itself: a commander, a rope in the treasury, one officer.
    public void SaveGameInto(string slot)
    {
        var pm = w.pm;
        w.Item("rope", GameData.Item.ItemTypes.Goods);
        w.gdc.SetStringList("storyline", "0", StoryLineManager.TableName, "ActUnlockItemIds", new System.Collections.Generic.List<string>());
        w.gdc.SetString("officer_detail", "0", "OfficersData", "Name", "Bo");
        Stage.Add<OfficerDataManager>();
        pm.Profile.CreateDefault();
        pm.GameSession.CreateDefault();
        pm.Quests.CreateDefault();
        pm.Commander.CreateDefault();
        pm.Commander.FirstName = "Ada";
        pm.Inventory.Add("rope", PlayerData.Inventory.LOCATION_TYPES.Treasury, 0);
        pm.Officers.Add(OfficersManager.Inst.GetOfficerData(0), PlayerData.Inventory.LOCATION_TYPES.Warehouse, 100000, true);
        foreach (BasePlayerSaveObject part in new BasePlayerSaveObject[] { pm.Profile, pm.GameSession, pm.Notification, pm.PortFacilities,
            pm.Inventory, pm.Quests, pm.Officers, pm.Commander })
            part.ManualSave(slot);
        WorldDataCenter.Inst.ManualSave(slot);
        RecordDataCenter.Inst.ManualSave(slot);
        pm.Commander.CreateDefault();
        pm.Inventory.Clear();
        ItemWorldManager.Inst.Clear();
    }

    public bool Finished => !Directory.Exists(Root + PlayerManager.TEMP_SAVE_DIRECTORY_NAME + "\\");

    public void Dispose()
    {
        UnityEngine.Object.DestroyImmediate(CameraManager.Inst.gameObject);
        typeof(CameraManager).GetField("isInit", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        Stage.Wipe(Root);
        Stage.Reset();
    }
}

[Collection("Game")]
public class SaveTests
{
    static void Done() { }

    [Fact]
    public void ManualSaveThenLoadRestoresTheCommander()
    {
        using var f = new SaveFixture("s1");
        f.pm.Commander.FirstName = "Ada";
        f.pm.Commander.NationalityId = 2;
        f.pm.Commander.ManualSave("s1");

        f.pm.Commander.CreateDefault();
        f.pm.Commander.Load(f.Slot);

        Assert.Equal("Ada", f.pm.Commander.FirstName);
        Assert.Equal(2, f.pm.Commander.NationalityId);
    }

    [Fact]
    public void LoadingAnEmptySlotGivesDefaultsAndTheNextAutosaveWritesThem()
    {
        using var f = new SaveFixture("none");
        f.pm.Commander.FirstName = "Stale";
        f.pm.Commander.Load(f.Slot);
        Assert.Equal("", f.pm.Commander.FirstName);

        f.pm.AutoSaveSlot = "a1";
        f.pm.Commander.AutoSave(Done);
        Assert.True(File.Exists(f.FileOf("a1")));
    }

    [Fact]
    public void AutosaveWritesOnlyChangedDataUnlessForced()
    {
        using var f = new SaveFixture("s1");
        f.pm.AutoSaveSlot = "a2";
        f.pm.Commander.AutoSave(Done);
        Assert.True(File.Exists(f.FileOf("a2")));

        File.Delete(f.FileOf("a2"));
        f.pm.Commander.AutoSave(Done);
        Assert.False(File.Exists(f.FileOf("a2")));

        f.pm.Commander.AutoSave(Done, true);
        Assert.True(File.Exists(f.FileOf("a2")));
    }

    [Fact]
    public void SaveToTempWritesTheTempFolderAndCallsBack()
    {
        using var f = new SaveFixture("s1");
        int called = 0;
        f.pm.Commander.SaveToTemp(() => called++);
        Assert.Equal(1, called);
        Assert.True(File.Exists(f.FileOf(PlayerManager.TEMP_SAVE_DIRECTORY_NAME)));

        f.pm.AutoSaveSlot = "a3";
        f.pm.Commander.AutoSave(Done);
        Assert.False(File.Exists(f.FileOf("a3")));
    }

    [Fact]
    public void EachAutosaveCompletesIntoTheNextRotatingSlot()
    {
        using var f = new AutosaveFixture();
        f.w.pm.TriggerAutoSave();
        UnityEngine.Engine.RunFrames(2);
        Assert.Equal("a1", f.w.pm.AutoSaveSlot);
        Assert.True(f.Finished);

        f.w.pm.TriggerAutoSave();
        UnityEngine.Engine.RunFrames(2);
        Assert.Equal("a2", f.w.pm.AutoSaveSlot);
        Assert.True(f.Finished);
        Assert.NotEqual(default(DateTime), f.w.pm.GetLastAutoSaveTime());
    }

    [Fact]
    public void LoadingASlotRestoresThePlayerAndSkipsTheNextAutosave()
    {
        using var f = new AutosaveFixture();
        f.SaveGameInto("s1");
        f.w.pm.LoadAllPlayerData("s1");

        Assert.Equal("Ada", f.w.pm.Commander.FirstName);
        Assert.Equal("rope", Assert.Single(f.w.pm.Inventory.GetAllTreasuryItems()).Id);
        Assert.Single(f.w.pm.Officers.GetAllOfficers());

        f.w.pm.TriggerAutoSave();
        Assert.Null(f.w.pm.AutoSaveSlot);
        f.w.pm.TriggerAutoSave();
        Assert.Equal("a1", f.w.pm.AutoSaveSlot);
    }

    [Fact]
    public void SaveRootIsCreatedEmptyAndHasNoAutosave()
    {
        using var f = new SaveFixture("s1");
        Assert.False(f.pm.IsSaveDataExists());
        Assert.True(Directory.Exists(f.pm.SaveInfo.saveDirectory));
        Assert.Equal(default(DateTime), f.pm.GetLastAutoSaveTime());
    }
}
