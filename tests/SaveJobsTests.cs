using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// A new game, moved off its start while the intro plays (left unskipped, so no encounter comes), saved by hand from the in-game
// side settings (slot "0"), then left for the main menu, which autosaves (slot "a1"): made once, each test starts the host
// again on a copy of its save folder.
public class SavedGame : IDisposable
{
    public readonly string Saves = HostRun.Saves();
    public readonly string Output;

    public SavedGame()
    {
        Output = HostRun.Run(Saves, HostRun.NewGame.Concat(new[]
        {
            "frames 300", "call MainMenuController BeginNewGame", "frames 300",
            "key W hold", "frames 300", "key W release", "frames 100", "call Airship@Starter Position",
            "call InGameSideSettingsPanel OnClickSaveGame", "call SaveLoadSlot@newSaveSlot OnSlotToggled true", "call SaveLoadPanel@saveGamePanel OnSaveLoadButtonClicked", "frames 2",
            "call InGameSideSettingsPanel OnClickExitToMainMenu", "call ConfirmationPanel OnClickConfirm", "frames 200", "list continueButton", "quit",
        }).ToArray());
    }

    // A second start on a copy of the saves; check sees its save root (AKA) before and after.
    public string Run(Action<string, bool> check, params string[] commands)
    {
        var copy = HostRun.Saves();
        foreach (var file in Directory.GetFiles(Saves, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(copy, Path.GetRelativePath(Saves, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
            File.SetLastWriteTime(to, File.GetLastWriteTime(file));
        }
        foreach (var dir in Directory.GetDirectories(Saves, "*", SearchOption.AllDirectories))
            Directory.SetLastWriteTime(Path.Combine(copy, Path.GetRelativePath(Saves, dir)), Directory.GetLastWriteTime(dir));
        try
        {
            check?.Invoke(Path.Combine(copy, "AKA"), false);
            var output = HostRun.Run(copy, new[] { "frames 300", "key Space", "frames 300" }.Concat(commands).Append("quit").ToArray());
            check?.Invoke(Path.Combine(copy, "AKA"), true);
            return output;
        }
        finally { Directory.Delete(copy, true); }
    }

    public void Dispose()
    {
        if (Directory.Exists(Saves)) Directory.Delete(Saves, true);
    }
}

public class SaveJobsTests : IClassFixture<SavedGame>
{
    readonly SavedGame game;

    public SaveJobsTests(SavedGame game) { this.game = game; }

    static float Z(string output, string call) =>
        float.Parse(Regex.Match(output, Regex.Escape($"[host] {call} returned (") + @"[-\d.]+, [-\d.]+, ([-\d.]+)\)").Groups[1].Value, CultureInfo.InvariantCulture);

    // The saves land in their slot folders under <persistentDataPath>/AKA (PlayerManager.SavePlayerManually for "0",
    // TriggerAutoSave for the first rotating slot), the temp folder emptied. A second start loads slot "0" from the main menu's
    // load panel (LoadAllPlayerData, then TRAVEL) with the ship where it was saved: the start island as far behind it as it had sailed.
    [Fact]
    public void ASlotSavedInGameLoadsBackWhereItWasSaved()
    {
        Assert.DoesNotContain("Exception", game.Output);
        foreach (var slot in new[] { "0", "a1" })
            Assert.True(File.Exists(Path.Combine(game.Saves, "AKA", slot, "Commander")) && File.Exists(Path.Combine(game.Saves, "AKA", slot, "ss.png")), slot);
        Assert.False(Directory.Exists(Path.Combine(game.Saves, "AKA", ".tmpSave")));
        float sailed = Z(game.Output, "Airship@Starter.Position");
        Assert.True(sailed > 10);

        // The manual save is the older of the two, the second in the list.
        var output = game.Run(null, "call MainMenuController OpenLoadGameMenu", "call SaveLoadSlot@SaveLoadSlot(Clone)#1 get_SlotDir",
            "call SaveLoadSlot@SaveLoadSlot(Clone)#1 OnSlotToggled true", "call SaveLoadPanel@MAINMENU OnSaveLoadButtonClicked", "frames 300",
            "call TravelController get_CurrentGameMode", "call Transform@Streaming_Location_StarterIsland get_position");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] SaveLoadSlot@SaveLoadSlot(Clone)#1.get_SlotDir returned 0", output);
        Assert.Contains("[host] TravelController.get_CurrentGameMode returned TRAVEL", output);
        Assert.InRange(Z(output, "Transform@Streaming_Location_StarterIsland.get_position") + sailed, -1f, 1f);
    }

    // A voyage from the start port burns fuel but leaves the crew's morale; a manual save then (slot "1") keeps the flagship's
    // morale in its session state, as in its ship details.
    [Fact]
    public void ASaveKeepsTheFlagshipsMoraleApartFromTheFleetsFuel()
    {
        var output = game.Run((aka, after) =>
            {
                if (!after) return;
                var session = JObject.Parse(File.ReadAllText(Path.Combine(aka, "1", "GameSession")))["GameSession"];
                int morale = (int)JObject.Parse(File.ReadAllText(Path.Combine(aka, "1", "ShipDetails")))["ShipDetails"]["0"]["ShipDetail"][0]["Morale"];
                Assert.True((int)session["PlayerFleetResourceState"]["FleetFuel"][0]["_value"] < morale);
                Assert.Equal(morale, (int)session["PlayerFlagshipState"]["ShipMorale"][0]["_value"]);
            },
            "call MainMenuController ContinueGame", "frames 400", "call TravelController WarpToSilberblum", "frames 900", "call PortController LeavePort",
            "frames 900", "key M", "frames 60", "call Toggle@Outpost_Information set_isOn true", "frames 10", "call WorldMap StartVoyage",
            "call SpeedControlPanel SetX10Speed true", "frames 700", "call InGameSideSettingsPanel OnClickSaveGame",
            "call SaveLoadSlot@newSaveSlot OnSlotToggled true", "call SaveLoadPanel@saveGamePanel OnSaveLoadButtonClicked", "frames 2");
        Assert.DoesNotContain("Exception", output);
    }

    // Back in the main menu Continue shows, and a second start shows Continue and Load; the load panel lists both slots, newest
    // first, with the manual save quota, and Load stays off until a slot is picked; picking one shows its preview (wealth, the
    // flagship's icon, no escorts). Deleting the manual slot (its delete button, confirmed) removes its folder and the list
    // shrinks to the autosave.
    [Fact]
    public void TheLoadPanelListsTheSlotsAndDeletingOneShrinksIt()
    {
        var output = game.Run((aka, after) => Assert.NotEqual(after, Directory.Exists(Path.Combine(aka, "0"))), "list Button", "call MainMenuController OpenLoadGameMenu",
            "call SaveLoadSlot@SaveLoadSlot(Clone)#0 get_SlotDir", "call SaveLoadSlot@SaveLoadSlot(Clone)#1 get_SlotDir",
            "call TextMeshProUGUI@MAINMENU/manualSaveQuotaText get_text", "call Button@MAINMENU/saveLoadButton get_interactable",
            "call SaveLoadSlot@SaveLoadSlot(Clone)#0 OnSlotToggled true", "call Button@MAINMENU/saveLoadButton get_interactable",
            "call TextMeshProUGUI@MAINMENU/detailWealthText get_text", "list [MAINMENU]",
            "call SaveLoadSlot@SaveLoadSlot(Clone)#1 OnClickDeleteSaveSlot", "call ConfirmationPanel OnClickConfirm", "frames 1",
            "list SaveLoadSlot(Clone):", "call TextMeshProUGUI@MAINMENU/manualSaveQuotaText get_text", "call Button@MAINMENU/saveLoadButton get_interactable");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[MAINMENU] continueButton: RectTransform, Button", game.Output);
        Assert.Contains("[MAINMENU] continueButton: RectTransform, Button", output);
        Assert.Contains("[MAINMENU] loadButton: RectTransform, Button", output);
        Assert.Contains("[host] SaveLoadSlot@SaveLoadSlot(Clone)#0.get_SlotDir returned a1", output);
        Assert.Contains("[host] SaveLoadSlot@SaveLoadSlot(Clone)#1.get_SlotDir returned 0", output);
        var loadable = Regex.Matches(output, @"saveLoadButton\.get_interactable returned (\w+)").Select(m => m.Groups[1].Value);
        Assert.Equal(new[] { "False", "True", "False" }, loadable);
        Assert.Contains("[host] TextMeshProUGUI@MAINMENU/detailWealthText.get_text returned 1,000", output);
        Assert.Matches(@"\[MAINMENU\] detailShipSlot\[0\]: RectTransform, ShipSlot\r?\n\[MAINMENU\] airframeSprite: RectTransform, Image", output);
        Assert.Contains("[MAINMENU] detailShipSlot[1] (inactive): RectTransform, ShipSlot", output);
        Assert.Contains("[MAINMENU] detailShipSlot[2] (inactive): RectTransform, ShipSlot", output);
        var quota = Regex.Matches(output, @"manualSaveQuotaText\.get_text returned (\S+)").Select(m => m.Groups[1].Value);
        Assert.Equal(new[] { "1/30", "0/30" }, quota);
        Assert.Single(Regex.Matches(output.Substring(output.LastIndexOf("scene PersistenceScene")), @"\[MAINMENU\] slotParent/SaveLoadSlot\(Clone\):"));
    }

    // The online menu opened and left (its coroutines wait on one another's scene loads), Continue loads the autosave into
    // TRAVEL with the player's frigate.
    [Fact]
    public void ContinueAfterTheOnlineMenuWasLeftLoadsTheCareer()
    {
        var output = game.Run(null, "call MainMenuController OnlineGame", "frames 200", "call PVPMenuController OnBackButton", "frames 200",
            "call MainMenuController ContinueGame", "frames 400", "call PlayerAirship GetPlayerShip", "list zzzz");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] PlayerAirship.GetPlayerShip returned Starter Frigate (Airship)", output);
        Assert.Contains("scene TRAVEL (active)", output);
    }

    // Autosave turns its slots: with a1 older than the autosave delay, a new game over the saves leaves for the main menu and
    // autosaves into a2, the first rotating slot missing; a1 stays.
    [Fact]
    public void TheNextAutosaveTurnsToTheNextSlot()
    {
        var output = game.Run((aka, after) =>
            {
                if (!after) Directory.SetLastWriteTime(Path.Combine(aka, "a1"), DateTime.Now.AddMinutes(-2));
                Assert.Equal(after, File.Exists(Path.Combine(aka, "a2", "Commander")));
                Assert.True(File.Exists(Path.Combine(aka, "a1", "Commander")));
            },
            HostRun.NewGame.Skip(4).Take(1).Append("call ConfirmationPanel OnClickConfirm").Concat(HostRun.NewGame.Skip(5)).Concat(new[]
            {
                "frames 300", "call MainMenuController BeginNewGame", "frames 300",
                "call InGameSideSettingsPanel OnClickExitToMainMenu", "call ConfirmationPanel OnClickConfirm", "frames 200",
                "call PlayerManager get_AutoSaveSlot",
            }).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] PlayerManager.get_AutoSaveSlot returned a2", output);
    }

    // With all five autosave slots stamped later than now (the clock set back), the autosave still takes the oldest slot and
    // leaves the save root's own files; a manual save over the slot already saved into replaces its files.
    [Fact]
    public void SavesGoIntoSlotsThatAlreadyHoldFiles()
    {
        var output = game.Run((aka, after) =>
            {
                if (!after) File.WriteAllText(Path.Combine(aka, "a1", "stale"), "");
                for (int i = 1; i <= 5 && !after; i++)
                    Directory.SetLastWriteTime(Directory.CreateDirectory(Path.Combine(aka, "a" + i)).FullName, DateTime.Now.AddHours(i));
                foreach (var file in new[] { "Achievements", "Loadout", "Tutorials", "a1/Commander", "0/Commander" })
                    Assert.True(File.Exists(Path.Combine(aka, file)), file);
                Assert.NotEqual(after, File.Exists(Path.Combine(aka, "a1", "stale")));
                Assert.False(Directory.Exists(Path.Combine(aka, ".tmpSave")));
            },
            HostRun.NewGame.Skip(4).Take(1).Append("call ConfirmationPanel OnClickConfirm").Concat(HostRun.NewGame.Skip(5)).Concat(new[]
            {
                "frames 300", "call MainMenuController BeginNewGame", "frames 300",
                "call PlayerManager TriggerAutoSave", "frames 5", "call PlayerManager get_AutoSaveSlot",
                "call PlayerManager SavePlayerManually 0 null", "frames 5",
            }).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] PlayerManager.get_AutoSaveSlot returned a1", output);
    }
}
