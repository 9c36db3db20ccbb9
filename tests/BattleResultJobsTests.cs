using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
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
                "action ShipControl/Fire 1 hold", "call Airship@Starter SetGodMode true", "frames 8400", "call Rigidbody@Raider get_position", "call TextMeshProUGUI@playerStateText get_text",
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
    // loot list's two items, all go to the hold, and back in TRAVEL the autosave keeps them beside the starter cargo. Its fleet row
    // marks it capsized, so as it goes down its loot floats up, a balloon per item. The blockade runner beside it is fought
    // next, Full Assault at the helm as well (the guns of a ship lying still meet only the armour the runner's crew mends): its
    // AI type strikes its colours (the captain's Strike Colours) once its bridge is half shot away, so the battle ends
    // as a victory by surrender, its ship afloat, with the summary and its spoils (left, so the hold keeps what it had).
    [Fact]
    public void AWinOverAShipNotCapturedGivesItsLoot()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = HostRun.Run(saves, HostRun.NewGame.Concat(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300",
                "call TravelController WarpToSilberblum", "frames 900" }).Concat(HostRun.AnHoursRest).Concat(new[] {
                "call PortController LeavePort", "frames 600", "call BattleLocationPoint@Privateer Interaction BATTLE", "frames 420", "list ParasiteFighter(Clone):", "action OfficersControl/OfficerSkillSelection1",
                "action OfficersControl/OfficerSkillSelection2", "action OfficersControl/ActivateSkill", "action ShipControl/Fire 1 hold",
                "call Airship@Starter SetGodMode true", "frames 7200", "list BalloonLoot(Clone):", "call TextMeshProUGUI@playerStateText get_text",
                "call Button@BATTLE/nextButton#0 OnSubmit null", "frames 60", "call TextMeshProUGUI@remainingLootText get_text",
                "call SpoilOfWarPanel ClickTransferAll", "call TextMeshProUGUI@remainingLootText get_text", "call SpoilOfWarPanel ClosePanel",
                "frames 600", "call SceneController GetCurrentGameMode", "action ShipControl/Fire 1 release",
                "call \"BattleLocationPoint@Blockade Runner\" Interaction BATTLE", "frames 420", "action OfficersControl/OfficerSkillSelection1",
                "action OfficersControl/OfficerSkillSelection2", "action OfficersControl/ActivateSkill", "call Airship@Starter SetGodMode true", "action ShipControl/Fire 1 hold",
                "frames 900", "call \"BattleLocationPoint@Blockade Runner\" get_BattleState", "call \"Airship@Blockade Runner_0\" IsShipDestroyed",
                "call TextMeshProUGUI@playerStateText get_text", "call Button@BATTLE/nextButton#0 OnSubmit null", "frames 60", "call TextMeshProUGUI@remainingLootText get_text",
                "call SpoilOfWarPanel ClosePanel", "frames 600", "call SceneController GetCurrentGameMode", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Equal(2, output.Split("[host] TextMeshProUGUI@playerStateText.get_text returned <style=\"palegold2\">battle_summary_winner</style>").Length - 1);
            Assert.Contains("[host] BattleLocationPoint@Blockade Runner.get_BattleState returned VictoryAsSurrender\n[host] Airship@Blockade Runner_0.IsShipDestroyed returned False", output);
            Assert.Equal(2, output.Split("[host] SceneController.GetCurrentGameMode returned TRAVEL").Length - 1);
            Assert.Contains("[BATTLE] BulletPoolManager/ParasiteFighter(Clone): ", output);
            Assert.Contains("[host] TextMeshProUGUI@remainingLootText.get_text returned <style=\"darkgray2\">( 2 surrender_item_left )</style>", output);
            Assert.Contains("[host] TextMeshProUGUI@remainingLootText.get_text returned <style=\"darkgray2\">( 0 surrender_item_left )</style>", output);
            Assert.Contains("[host] SceneController.GetCurrentGameMode returned TRAVEL", output);
            Assert.Equal(2, output.Split("[BATTLE] BalloonLoot(Clone): ").Length - 1);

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

    // The wreck's loot taken, its supply crate joins the hold's in one stack; dumping that stack gives up both crates, the one
    // owned (the career's first item) and the one just taken, and the autosave back in TRAVEL keeps both ration packs.
    [Fact]
    public void DumpingAStackWithLootInItGivesUpJustThatStack()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = HostRun.Run(saves, HostRun.NewGame.Concat(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300",
                "call TravelController WarpToSilberblum", "frames 900", "call PortController LeavePort", "frames 600",
                "call HarvestableLocationPoint@Wreck Interaction HARVEST", "frames 600", "call SpoilOfWarPanel ClickTransferAll",
                "call Toggle@playerShipDropItemToggle set_isOn true", "call SpoilOfWarPanel OnGridClick 0 PlayerShip",
                "call SpoilOfWarPanel ClosePanel", "frames 600", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            var items = File.ReadAllText(Path.Combine(new DirectoryInfo(Path.Combine(saves, "AKA")).GetDirectories("a?")
                .OrderBy(d => d.LastWriteTime).Last().FullName, "ItemWorld"));
            Assert.DoesNotContain("\"Id\":\"supply_crate\"", items);
            Assert.Equal(2, items.Split("\"Id\":\"ration_pack\"").Length - 1);
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The battle's cargo panel for a retreat that cost an escort shows the whole fleet, no one ship picked: its treasury tab, as
    // the tab's toggle calls it, lists the treasury and heads the panel with it.
    [Fact]
    public void TheRetreatCargoPanelsTreasuryTabShowsTheTreasury()
    {
        var output = Run(Intro.Concat(new[] { "frames 120", "call InventoryPanelV2@cargoManageOnRetreatPanel OnTreasuryTab", "frames 5",
            "call TextMeshProUGUI@BATTLE/headerText get_text" }).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] TextMeshProUGUI@BATTLE/headerText.get_text returned inventory_treasury", output);
    }

    // Docked after the intro's warp, with the gunner Hans (officer row 2, the harbour master's reward) aboard and the
    // experience of five won battles in the autosave, the next start continues in port: the navigator and the engineer the
    // trading house offers (1 and 2) are hired and take the flagship's free posts, so the roster's four officer slots are filled,
    // and the navigator's trait (Haggler, 10% off at a supply store) takes the ration pack from 20 to 18;
    // Hans is promoted to level 2 (his career tab's promote button, a supply crate from the hold). Out of the port the
    // privateer is fought (see AWinOverAShipNotCapturedGivesItsLoot): each officer's tray shows their skills, Hans's with
    // his level 2 skill (Heedless Barrage) and the navigator's without his (Full Evasion); one skill of each officer is cast by
    // the officer keys (the engineer's Patch Up, past the keys, by a click): each shows as the officer's active skill and
    // starts their cooldown, and Fire at Will fires the guns with the fire key up. The battle won, the engineer's trait
    // (Salvager) adds an engine to the loot list's two items.
    [Fact]
    public void HiredOfficersTakeTheirPostsCastTheirSkillsAndBringTheirTraits()
    {
        // The officer keys: the Nth officer's tray, its Mth skill, cast.
        static string[] Skill(int officer, int skill) => new[] { $"action OfficersControl/OfficerSkillSelection{officer + 1}", $"action OfficersControl/OfficerSkillSelection{skill}", "action OfficersControl/ActivateSkill" };
        string[] casts = { "Full Assault", "Fire at Will", "Focus Fire", "Patch Up" };
        const string Ration = "call TradingItemButton@TradingItemButton(Clone)#13 get_Price";
        string[] store = { "call ActionButton@CommunityPlazaButton OnClickActionButton", "frames 30", "call Button@TradingHouseButton/button OnSubmit null", "frames 60" };
        var saves = HostRun.Saves();
        try
        {
            HostRun.Run(saves, HostRun.NewGame.Concat(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300",
                "call TravelController WarpToSilberblum", "frames 900", "quit" }).ToArray());
            var a1 = Path.Combine(saves, "AKA", "a1");
            Edit(Path.Combine(a1, "OfficerWorld"), world =>
            {
                var hans = world["Officers"]["0"].DeepClone();
                hans["BaseID"][0]["_value"] = 2;
                hans["CurrentEXP"][0]["_value"] = 5;
                world["Officers"]["1"] = hans;
                world["Caches"]["OfficerSaveData"]["lastUuid"][0]["_value"] = 2;
            });
            Edit(Path.Combine(a1, "Officers"), owners =>
            {
                var owner = owners["Officers"]["0"].DeepClone();
                owner["OfficerOwner"][0]["UUID"] = "1";
                owners["Officers"]["1"] = owner;
            });

            var output = HostRun.Run(saves, new[] { "frames 300", "key Space", "frames 300", "call MainMenuController ContinueGame", "frames 1500" }
                .Concat(store).Append(Ration).Concat(HostRun.ClickOffer(1)).Concat(HostRun.ClickOffer(2)).Append("call MerchantPanel ClosePopup").Append("frames 30")
                .Concat(store).Concat(new[] { Ration, "call MerchantPanel ClosePopup", "frames 30",
                "call PersistencePanel OpenShipRoster", "frames 60" })
                .Concat(Enumerable.Range(0, 4).Select(i => $"call \"Image@1 Slot {i}/officerIcon\" get_enabled")).Concat(new[] { "call ShipsRosterPanel ClosePopup", "frames 30",
                "call PersistencePanel OpenOfficerCareer", "frames 60", "call \"OfficerLabelTemplate@Portrait 1\" SetToggleOn true", "frames 10",
                "call OfficerDetailPanel SwitchCareerTab true", "frames 10", "call Button@promoteBtn OnSubmit null", "frames 10", "call Button@rightBtn OnSubmit null", "frames 60",
                "call Button@middleBtn OnSubmit null", "frames 60", "call TextMeshProUGUI@lvTxt get_text", "call OfficerRosterPanel ClosePopup", "frames 30" })
                .Concat(HostRun.AnHoursRest).Concat(new[] { "call PortController LeavePort", "frames 600", "call BattleLocationPoint@Privateer Interaction BATTLE", "frames 420", "list \"skillTrayGroup/Officer Skill \"",
                "call WeaponPart@Starter get_FiringState" })
                .Concat(Skill(0, 2)).Concat(Skill(1, 2)).Concat(Skill(2, 1)).Concat(new[] { "action OfficersControl/OfficerSkillSelection4", "click left",
                "call \"OfficerSkillButton@Officer Skill Patch Up\" OnPointerClick null", "call Airship@Starter SetGodMode true", "frames 120", "call WeaponPart@Starter get_FiringState" })
                .Concat(Enumerable.Range(0, 4).SelectMany(i => new[] { $"call \"TextMeshProUGUI@Officer {i}/activatedSkillObject/skilltext\" get_text",
                    $"call \"Image@Officer {i}/skillTrayGroup/Officer Skill {casts[i]}/cooldownImage\" get_fillAmount" })).Concat(new[] { "frames 6700",
                "call TextMeshProUGUI@playerStateText get_text", "call Button@BATTLE/nextButton#0 OnSubmit null", "frames 60", "call TextMeshProUGUI@remainingLootText get_text", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Equal(new[] { "20", "18" }, output.Split('\n').Where(l => l.StartsWith("[host] TradingItemButton@")).Select(l => l.Split(' ').Last()).ToArray());
            Assert.Equal(new[] { "True", "True", "True", "True" }, output.Split('\n').Where(l => l.StartsWith("[host] Image@1 Slot")).Select(l => l.Split(' ').Last()).ToArray());
            Assert.Contains("[host] TextMeshProUGUI@lvTxt.get_text returned 2", output);
            var trays = output.Split('\n').Where(l => l.Contains("/skillTrayGroup/Officer Skill ") && l.EndsWith("OfficerSkillButton"))
                .Select(l => l.Substring(l.IndexOf("officerTabsGroup/") + 17).Replace("/skillTrayGroup/Officer Skill ", ": ").Replace(" (inactive): RectTransform, OfficerSkillButton", ""));
            Assert.Equal(new[] { "Officer 0: Yield the Helm", "Officer 0: Full Assault", "Officer 0: Retreat",
                "Officer 1: On My Mark", "Officer 1: Fire at Will", "Officer 1: Target Guns", "Officer 1: Hold Fire", "Officer 1: Target Drive", "Officer 1: Heedless Barrage",
                "Officer 2: Focus Fire", "Officer 3: Guns Overload", "Officer 3: Shield Tuning", "Officer 3: Parts Synthesis", "Officer 3: Drive Overclock",
                "Officer 3: Mana Channeling", "Officer 3: Mixed Propellant", "Officer 3: Enchant Hull", "Officer 3: Patch Up", "Officer 3: Fuel Overload" }, trays);
            var guns = output.Split('\n').Where(l => l.StartsWith("[host] WeaponPart@Starter")).Select(l => l.Split(' ').Last()).ToArray();
            Assert.Equal("Idle", guns[0]);
            Assert.NotEqual("Idle", guns[1]);
            for (int i = 0; i < 4; i++)
            {
                Assert.Contains($"[host] TextMeshProUGUI@Officer {i}/activatedSkillObject/skilltext.get_text returned {casts[i]}", output);
                var fill = float.Parse(output.Split('\n').Single(l => l.StartsWith($"[host] Image@Officer {i}/")).Split(' ').Last());
                Assert.InRange(fill, 0.5f, 0.99f); // the cooldown counts down from 1
            }
            Assert.Contains("[host] TextMeshProUGUI@playerStateText.get_text returned <style=\"palegold2\">battle_summary_winner</style>", output);
            Assert.Contains("[host] TextMeshProUGUI@remainingLootText.get_text returned <style=\"darkgray2\">( 3 surrender_item_left )</style>", output);
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    static void Edit(string path, System.Action<JObject> change)
    {
        var save = JObject.Parse(File.ReadAllText(path));
        change(save);
        File.WriteAllText(path, save.ToString());
    }

    static string Run(params string[] commands)
    {
        var saves = HostRun.Saves();
        try { return HostRun.Run(saves, HostRun.NewGame.Concat(commands).Append("quit").ToArray()); }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }
}
