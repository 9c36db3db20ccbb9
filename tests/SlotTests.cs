/*
 * Exercises whole-game saving and loading through PlayerManager, where saves finish asynchronously
 * and are only checked after frames have run. SlotFixture clears the save root, registers the
 * managers the save path touches, names the commander and attaches a tiny camera, then undoes all
 * of that on Dispose. Finished is the shared completion signal: a save is done once its temp
 * folder is gone. The tests check the rotating autosave slots, the manual-save callback and slot
 * deletion, and that loading a slot restores the player and suppresses the next autosave.
 */
using System;
using System.IO;
using Xunit;

// Whole-game saves through PlayerManager: every saved part of the player and the world writes to the temp folder and reports
// back, then the temp folder is emptied into the slot (for autosaves the oldest of the rotating slots a1..a5).
public class SlotFixture : IDisposable
{
    internal readonly World w = new World();
    public string Root => w.pm.SaveInfo.saveDirectory;

    public SlotFixture()
    {
        // Any save root left from an earlier run is removed so every test starts with no slots.
        if (System.IO.Directory.Exists(Root)) System.IO.Directory.Delete(Root, true);
        Stage.Add<MerchantWorldManager>();
        Stage.Add<TransactionRecordManager>();
        Stage.Add<IndustryProductionManager>().Init();
        Stage.Add<ServerTime>();
        w.pm.Commander.InitData("Commander");
        // The camera renders into a 4 by 4 texture and is placed in CameraManager's ssCamera
        // field, giving the save path a camera to use without a display.
        var camera = CameraManager.Inst.gameObject.AddComponent<UnityEngine.Camera>();
        camera.targetTexture = new UnityEngine.RenderTexture(4, 4, 0);
        Stage.Set(CameraManager.Inst, "ssCamera", camera);
    }

    // Writes a small game into a slot the way each part saves itself: a commander, a rope in the treasury, one officer.
    public void SaveGameInto(string slot)
    {
        // Before anything is saved, game data for a rope item, an empty storyline unlock list and
        // an officer named Bo is written so that the later loads can resolve them.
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
        // Each save object writes its own part into the slot, followed by the world and record
        // data centers.
        foreach (BasePlayerSaveObject part in new BasePlayerSaveObject[] { pm.Profile, pm.GameSession, pm.Notification, pm.PortFacilities,
            pm.Inventory, pm.Quests, pm.Officers, pm.Commander })
            part.ManualSave(slot);
        WorldDataCenter.Inst.ManualSave(slot);
        RecordDataCenter.Inst.ManualSave(slot);
        // Afterwards the commander, inventory and item world are reset, so Ada, the rope and the
        // officer can only come back by loading the slot.
        pm.Commander.CreateDefault();
        pm.Inventory.Clear();
        ItemWorldManager.Inst.Clear();
    }

    public bool Finished => !Directory.Exists(Root + PlayerManager.TEMP_SAVE_DIRECTORY_NAME + "/");

    public void Dispose()
    {
        UnityEngine.Object.DestroyImmediate(CameraManager.Inst.gameObject);
        // CameraManager's static isInit is cleared because the camera object was destroyed, so the
        // next fixture's CameraManager sets itself up again.
        typeof(CameraManager).GetField("isInit", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        if (System.IO.Directory.Exists(Root)) System.IO.Directory.Delete(Root, true);
        Stage.Reset();
    }
}

[Collection("Game")]
public class SlotTests
{
    [Fact]
    public void EachAutosaveCompletesIntoTheNextRotatingSlot()
    {
        using var f = new SlotFixture();
        // The save completes only after two frames; the first autosave goes to a1, the next to a2,
        // and each leaves no temp folder.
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
    public void AManualSaveCallsBackOnceEveryPartIsWrittenAndItsSlotCanBeDeleted()
    {
        using var f = new SlotFixture();
        int done = 0;
        // The callback is not run during the call itself; it runs once, after the frames in which
        // every part is written.
        f.w.pm.SavePlayerManually("s2", () => done++);
        Assert.Equal(0, done);
        UnityEngine.Engine.RunFrames(2);
        Assert.Equal(1, done);
        Assert.True(f.Finished);
        Assert.True(Directory.Exists(f.Root + "s2/"));

        f.w.pm.DeleteSaveSlot("s2");
        Assert.False(Directory.Exists(f.Root + "s2/"));
    }

    [Fact]
    public void LoadingASlotRestoresThePlayerAndSkipsTheNextAutosave()
    {
        using var f = new SlotFixture();
        f.SaveGameInto("s1");
        f.w.pm.LoadAllPlayerData("s1");

        Assert.Equal("Ada", f.w.pm.Commander.FirstName);
        Assert.Equal("rope", Assert.Single(f.w.pm.Inventory.GetAllTreasuryItems()).Id);
        Assert.Single(f.w.pm.Officers.GetAllOfficers());

        // The first autosave request after a load picks no slot, and only the second one writes to
        // a1.
        f.w.pm.TriggerAutoSave();
        Assert.Null(f.w.pm.AutoSaveSlot);
        f.w.pm.TriggerAutoSave();
        Assert.Equal("a1", f.w.pm.AutoSaveSlot);
    }
}
