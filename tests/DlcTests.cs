/*
 * Builds a headless stage with one DLC row naming a key item, a player inventory and the DLC
 * managers. It then checks that, with nothing owned, every DLC list is empty and the save panel
 * hands out no DLC item. The fixture resets the stage on dispose.
 */
using System;
using System.Collections.Generic;
using AirshipDLC;
using UnityEngine;
using Xunit;

// DLC detection: the store answers that nothing is owned, so the game's DLC check grants nothing.
public class DlcFixture : IDisposable
{
    public readonly PlayerManager pm;

    public DlcFixture()
    {
        var gdc = Stage.Center<GameDataCenter>("dlc");
        gdc.SetStringList("dlc", "1234", "DLCData", "DLCKeyItemList", new List<string> { "dlc_key" });
        Stage.Add<DLCDataManager>();
        Stage.Center<PlayerDataCenter>("Inventory");
        pm = Stage.Add<PlayerManager>();
        pm.Inventory.InitData("Inventory");
        Stage.Add<DLCManager>();
        // One engine frame runs after every manager is added, so their per-frame setup has run
        // before the test reads DLCManager.Inst.
        Engine.RunFrames(1);
    }

    public void Dispose() => Stage.Reset();
}

[Collection("Game")]
public class DlcTests
{
    [Fact]
    public void NothingOwnedMeansNoDlcListedAndNoDlcItemGiven()
    {
        using var f = new DlcFixture();
        Assert.Empty(DLCManager.Inst.DLCList);
        Assert.Empty(DLCManager.Inst.AllInstalledDLC);
        Assert.Empty(DLCManager.Inst.AllInstalledDLCKeyItems);

        Stage.Add<SaveLoadPanel>().AddInstalledDLCItemToLastestSaveSlot();
        // The DLC row's key item is not received, because no DLC was listed as installed.
        Assert.False(f.pm.Inventory.IsItemRecieved("dlc_key"));
    }
}
