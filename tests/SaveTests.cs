/*
 * Checks saving and loading of the Commander object over PlayerDataCenter, in real directories on
 * disk. SaveFixture stages the data centre and PlayerManager, wipes the save directory, and
 * creates default Commander data. It also builds slot paths, and it wipes the directory again on
 * Dispose.
 */
using System;
using System.IO;
using Xunit;

// Save slots, autosave and load: the rules of one save object (the commander) over PlayerDataCenter.
public class SaveFixture : IDisposable
{
    public readonly PlayerManager pm;

    public SaveFixture(string slot)
    {
        Stage.Center<PlayerDataCenter>("Commander", "Profile");
        pm = Stage.Add<PlayerManager>();
        pm.InitSaveInfo();
        // Deleting the save directory gives each test an empty root; the last test shows the
        // directory exists again once the fixture is built.
        if (System.IO.Directory.Exists(pm.SaveInfo.saveDirectory)) System.IO.Directory.Delete(pm.SaveInfo.saveDirectory, true);
        pm.Commander.InitData("Commander");
        pm.Commander.CreateDefault();
        // The slot path ends with a slash, and FileOf points at the Commander file inside a given
        // slot.
        Slot = pm.SaveInfo.saveDirectory + slot + "/";
    }

    public string Slot { get; }
    public string FileOf(string slot) => pm.SaveInfo.saveDirectory + slot + "/Commander";

    public void Dispose()
    {
        if (System.IO.Directory.Exists(pm.SaveInfo.saveDirectory)) System.IO.Directory.Delete(pm.SaveInfo.saveDirectory, true);
        Stage.Reset();
    }
}

[Collection("Game")]
public class SaveTests
{
    /// <summary>
    /// This is a callback that does nothing, for autosave calls that need one.
    /// </summary>
    static void Done() { }

    [Fact]
    public void LoadingAnEmptySlotGivesDefaultsAndTheNextAutosaveWritesThem()
    {
        using var f = new SaveFixture("none");
        f.pm.Commander.FirstName = "Stale";
        // Loading a slot with no file replaces the stale name with the default.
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
        // Nothing has changed since the last autosave, so the deleted file is not written again;
        // passing true forces the write.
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
        // The callback runs exactly once, and the file lands in the temp save directory.
        f.pm.Commander.SaveToTemp(() => called++);
        Assert.Equal(1, called);
        Assert.True(File.Exists(f.FileOf(PlayerManager.TEMP_SAVE_DIRECTORY_NAME)));

        f.pm.AutoSaveSlot = "a3";
        f.pm.Commander.AutoSave(Done);
        // After the temp save, a plain autosave writes nothing to the new slot.
        Assert.False(File.Exists(f.FileOf("a3")));
    }

    [Fact]
    public void SaveRootIsCreatedEmptyAndHasNoAutosave()
    {
        using var f = new SaveFixture("s1");
        Assert.False(f.pm.IsSaveDataExists());
        Assert.True(Directory.Exists(f.pm.SaveInfo.saveDirectory));
        // With no autosave yet, the last autosave time is the default DateTime.
        Assert.Equal(default(DateTime), f.pm.GetLastAutoSaveTime());
    }
}
