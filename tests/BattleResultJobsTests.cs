using System.IO;
using System.Linq;
using Xunit;

// A battle's end from the start, each in a host process of its own, after a new game typed through the career creation.
public class BattleResultJobsTests
{
    static readonly string[] Intro = { "frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TimelineManager AllowSkipSequence", "key Escape", "frames 300" };

    // The intro's raider, fought with the captain's Full Assault at the helm and the guns held on, goes down and is captured
    // whole (the frigate kept afloat as the debug console's GodMode 1 keeps it, since which ship's bridge is shot out first
    // rests on the random draws): the summary names the player the winner, the capture panel adds the raider to the fleet, the spoils of war close
    // back to travel and the intro's end docks at the port, which autosaves; the next start continues from that save with the
    // raider as the first escort. The sinking raider's position stays a number.
    [Fact]
    public void AWinGivesTheResultAndACapturedShipThatTheAutosaveKeeps()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = HostRun.Run(saves, HostRun.NewGame.Concat(Intro).Concat(new[] { "frames 120",
                "action OfficersControl/OfficerSkillSelection1", "action OfficersControl/OfficerSkillSelection2", "action OfficersControl/ActivateSkill",
                "action ShipControl/Fire 1 hold", "call Airship@Starter SetGodMode true", "frames 5400", "call Rigidbody@Raider get_position", "call TextMeshProUGUI@playerStateText get_text",
                "call Button@BATTLE/nextButton#0 OnSubmit null", "frames 60", "call TextMeshProUGUI@ShipCaptureRow(Clone)/actionButtonActionText get_text",
                "call Button@BATTLE/nextButton#1 OnSubmit null", "frames 60", "call SpoilOfWarPanel ClosePanel", "frames 600",
                "call SceneController GetCurrentGameMode", "frames 900", "call SceneController GetCurrentGameMode", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("BattleConclusionSequence : Victory", output);
            Assert.Matches(@"\[host\] Rigidbody@Raider.get_position returned \(-?\d+\.\d+, -\d+\.\d+, -?\d+\.\d+\)", output); // sinking, not NaN
            Assert.Contains("[host] TextMeshProUGUI@playerStateText.get_text returned <style=\"palegold2\">battle_summary_winner</style>", output);
            Assert.Contains("[host] TextMeshProUGUI@ShipCaptureRow(Clone)/actionButtonActionText.get_text returned <style=palegold2>battle_summary_addtofleet</style>", output);
            Assert.Contains("[host] SceneController.GetCurrentGameMode returned TRAVEL", output);
            Assert.Contains("[host] SceneController.GetCurrentGameMode returned PORT", output);

            output = HostRun.Run(saves, "frames 300", "key Space", "frames 300", "call MainMenuController ContinueGame", "frames 600", "list escortContainer/", "quit");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("[PersistenceScene] escortContainer/Starter Frigate: ", output);
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // Docked after the intro's warp, an hour's rest brings the day, and out again the privateer off the harbour (its fleet row
    // names no capture, so its ship is never taken; its frigate carries a rider bay, which launches its fighters) is fought as the raider is: the summary names the player the winner, the spoils of war hold the
    // loot list's two items, all go to the hold, and back in TRAVEL the autosave keeps them beside the starter cargo.
    [Fact]
    public void AWinOverAShipNotCapturedGivesItsLoot()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = HostRun.Run(saves, HostRun.NewGame.Concat(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300",
                "call TravelController WarpToSilberblum", "frames 900", "call ActionButton@DockButton OnClickActionButton", "frames 30",
                "call Button@SupplyDepotButton/button OnSubmit null", "frames 60", "call Button@plusHourButton OnSubmit null", "frames 5",
                "call Button@nightRestButton OnSubmit null", "frames 600", "call SupplyStationPanel ClosePopup", "frames 30",
                "call PortController LeavePort", "frames 600", "call BattleLocationPoint@Privateer Interaction BATTLE", "frames 420", "list ParasiteFighter(Clone):", "action OfficersControl/OfficerSkillSelection1",
                "action OfficersControl/OfficerSkillSelection2", "action OfficersControl/ActivateSkill", "action ShipControl/Fire 1 hold",
                "call Airship@Starter SetGodMode true", "frames 5400", "call TextMeshProUGUI@playerStateText get_text",
                "call Button@BATTLE/nextButton#0 OnSubmit null", "frames 60", "call TextMeshProUGUI@remainingLootText get_text",
                "call SpoilOfWarPanel ClickTransferAll", "call TextMeshProUGUI@remainingLootText get_text", "call SpoilOfWarPanel ClosePanel",
                "frames 600", "call SceneController GetCurrentGameMode", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("[BATTLE] BulletPoolManager/ParasiteFighter(Clone): ", output);
            Assert.Contains("[host] TextMeshProUGUI@playerStateText.get_text returned <style=\"palegold2\">battle_summary_winner</style>", output);
            Assert.Contains("[host] TextMeshProUGUI@remainingLootText.get_text returned <style=\"darkgray2\">( 2 surrender_item_left )</style>", output);
            Assert.Contains("[host] TextMeshProUGUI@remainingLootText.get_text returned <style=\"darkgray2\">( 0 surrender_item_left )</style>", output);
            Assert.Contains("[host] SceneController.GetCurrentGameMode returned TRAVEL", output);

            var items = File.ReadAllText(Path.Combine(new DirectoryInfo(Path.Combine(saves, "AKA")).GetDirectories("a?")
                .OrderBy(d => d.LastWriteTime).Last().FullName, "ItemWorld"));
            Assert.Equal(2, items.Split("\"Id\":\"supply_crate\"").Length - 1);
            Assert.Equal(2, items.Split("\"Id\":\"ration_pack\"").Length - 1);
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // Docked after the intro's warp and out again, the courier off the harbour is hailed as its conversation button does: BATTLE
    // shows its lines one click at a time, and the conversation's end takes the player back to TRAVEL.
    [Fact]
    public void AConversationEncounterShowsItsLinesAndEndsBackInTravel()
    {
        var output = Run("frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TravelController WarpToSilberblum", "frames 900",
            "call PortController LeavePort", "frames 600", "call BattleLocationPoint@Courier Interaction CONVERSATION", "frames 300",
            "call SceneController GetCurrentGameMode", "call \"TextMeshProUGUI@Officer 0/speechBubble/messageText\" get_text",
            "click left", "call DialogueHitArea OnPointerDown null", "frames 60", "call \"TextMeshProUGUI@Officer 0/speechBubble/messageText\" get_text",
            "click left", "call DialogueHitArea OnPointerDown null", "frames 600", "call SceneController GetCurrentGameMode");
        Assert.DoesNotContain("Exception", output);
        var modes = output.Split('\n').Where(l => l.StartsWith("[host] SceneController.GetCurrentGameMode returned")).ToArray();
        Assert.Equal(new[] { "BATTLE", "TRAVEL" }, modes.Select(l => l.Split(' ').Last().Trim()));
        Assert.Contains("[host] TextMeshProUGUI@Officer 0/speechBubble/messageText.get_text returned courier_start_0", output);
        Assert.Contains("[host] TextMeshProUGUI@Officer 0/speechBubble/messageText.get_text returned courier_start_1", output);
    }

    // Out of the port, the wreck south of the harbour is harvested as its harvest button does: BATTLE opens the spoils of war
    // on the harvest loot list's two items, all of them go to the cargo, and closing returns to TRAVEL with the wreck's props gone.
    [Fact]
    public void AHarvestGivesItsLootAndReturnsToTravel()
    {
        var output = Run("frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TravelController WarpToSilberblum", "frames 900",
            "call PortController LeavePort", "frames 600", "call HarvestableLocationPoint@Wreck Interaction HARVEST", "frames 600",
            "call SceneController GetCurrentGameMode", "call TextMeshProUGUI@remainingLootText get_text", "call SpoilOfWarPanel ClickTransferAll",
            "call TextMeshProUGUI@remainingLootText get_text", "call SpoilOfWarPanel ClosePanel", "frames 600", "call SceneController GetCurrentGameMode",
            "list Wreck/PF_Shipwreck(Clone)/shipProps");
        Assert.DoesNotContain("Exception", output);
        var modes = output.Split('\n').Where(l => l.StartsWith("[host] SceneController.GetCurrentGameMode returned")).ToArray();
        Assert.Equal(new[] { "BATTLE", "TRAVEL" }, modes.Select(l => l.Split(' ').Last().Trim()));
        Assert.Contains("[host] TextMeshProUGUI@remainingLootText.get_text returned <style=\"darkgray2\">( 2 surrender_item_left )</style>", output);
        Assert.Contains("[host] TextMeshProUGUI@remainingLootText.get_text returned <style=\"darkgray2\">( 0 surrender_item_left )</style>", output);
        Assert.Contains("[TRAVEL] locationContainer/Wreck/PF_Shipwreck(Clone)/shipProps (inactive)", output);
    }

    static string Run(params string[] commands)
    {
        var saves = HostRun.Saves();
        try { return HostRun.Run(saves, HostRun.NewGame.Concat(commands).Append("quit").ToArray()); }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }
}
