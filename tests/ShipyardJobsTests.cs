using System.IO;
using System.Linq;
using Xunit;

// The shipyard jobs from the start, each in a host process of its own: a new game, docked at its first port, where
// PortController.OpenEditor loads the "Shipyard" overlay on the flagship. The starter grid's cells are 32 units wide around the
// middle of the screen: cell (x, y) lies under the pointer at (-48 + 32x, -64 + 32y). The merchant tab lists one offer of each
// part kind, sorted command, engine, power plant, weapon, rider bay, armour, storage, utility.
public class ShipyardJobsTests
{
    static readonly string[] ToPort = { "frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TravelController WarpToSilberblum", "frames 600" };

    static string Run(string saves, params string[] commands) =>
        HostRun.Run(saves, HostRun.NewGame.Concat(ToPort).Concat(commands).Append("quit").ToArray());

    // A CustomButton fires on the left button's release.
    static string[] Click(string button) => new[] { "pointer 2000,2000", "click left hold", "click left release", $"call CustomButton@{button} OnPointerClick null", "frames 2" };

    // The armour at (0, 0) is taken off to the cargo: the grid is no longer filled, so the checklist refuses the save. Picked
    // from the cargo it goes back, the last of its kind, so the pick ends and its toggle goes off; taken off again, it lands
    // on that toggle and is picked by ticking it alone. A weapon bought from the merchant (the whole 1,000 of a new game) is
    // refused on the power plant at (1, 1), so undo takes off the armour, the last part placed, and leaves the power plant;
    // bought again it goes in the armour's place, and a second can't be paid for: it never comes to hand. The captain is taken
    // out of the command part's slot and seated again by ticking the officer tab's first button (the armour's button before)
    // alone, the first colour turns blue, and the shipyard saves (and pays) as it closes; a manual save keeps the ship in its
    // slot, and the game loaded from it shows the ship with both weapons' ranges and its blue. The shipyard's help pages are
    // unlocked on opening it: the help panel opens on the first and turns to the second, whose notification is cleared.
    [Fact]
    public void TheFlagshipIsRefittedAndTheSavedSlotKeepsIt()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = Run(saves, new[]
                {
                    "call PortController OpenEditor", "frames 30", "call PersistencePanel OpenHowToPlayPanel", "call HowToPlayPanel OnNextPage", "list contentGrp/022",
                    "call HowToPlayPanel ClosePopup", "call ShipEditorManager get_IsChangePart",
                    "pointer -48,-64", "click right", "frames 2", "call ChecklistPanel IsAllChecklistPassed",
                    "call ShipEditorManager OnSave", "call ShipEditorManager get_IsChangePart",
                    "call Toggle@PartInventoryButton(Clone)/toggle#0 set_isOn true", "click", "click right",
                    "call Toggle@PartInventoryButton(Clone)/toggle#0 set_isOn true", "click", "frames 2", "call ChecklistPanel IsAllChecklistPassed",
                    "call Toggle@merchantTab set_isOn true", "frames 5", "call TradingItemButton@TradingItemButton(Clone)#3 get_RefID",
                }
                .Concat(Click("TradingItemButton(Clone)/button#3")).Concat(new[] { "pointer -16,-32", "click", "call Button@undoButton OnSubmit null", "frames 2" })
                .Concat(Click("TradingItemButton(Clone)/button#3")).Concat(new[] { "list middleClickRow", "pointer -48,-64", "click", "frames 2",
                    "call ChecklistPanel IsAllChecklistPassed", "call MerchantTabInShipEditor GetPlayerBudget" })
                .Concat(Click("TradingItemButton(Clone)/button#3")).Concat(new[] { "list middleClickRow",
                    "click right hold", "call OfficerSlotButton@officerGroup OnPointerDown null", "click right release", "call OfficerSlotButton@officerGroup get_Officer",
                    "call Toggle@officerToggle set_isOn true", "frames 2", "call Toggle@PartInventoryButton(Clone)/toggle#0 set_isOn true", "frames 2",
                    "click left hold", "call OfficerSlotButton@officerGroup OnPointerDown null", "click left release", "call OfficerSlotButton@officerGroup get_Officer",
                    "call Toggle@colorPaletteToggle set_isOn true", "frames 2", "call ShipyardColorPicker OnSelectColor1 true", "call ShipyardColorPicker Setup 0,0,1",
                    "call ShipEditorManager OnCloseShipyard", "frames 60",
                    "call InGameSideSettingsPanel OnClickSaveGame", "call SaveLoadSlot@newSaveSlot OnSlotToggled true", "call SaveLoadPanel@saveGamePanel OnSaveLoadButtonClicked", "frames 10",
                    "call InGameSideSettingsPanel OnClickExitToMainMenu", "call ConfirmationPanel OnClickConfirm", "frames 200", "call MainMenuController OpenLoadGameMenu",
                    "call SaveLoadSlot@MAINMENU/slotParent/SaveLoadSlot(Clone)#0 get_SlotDir", "call SaveLoadSlot@MAINMENU/slotParent/SaveLoadSlot(Clone)#0 OnSlotToggled true",
                    "call SaveLoadPanel@MAINMENU OnSaveLoadButtonClicked", "frames 600", "call PortController OpenEditor", "frames 30", "list rangeCanvas/", "call ShipyardColorPicker get_Color1",
                }).ToArray());

            Assert.DoesNotContain("Exception", output);
            Assert.Contains("scene Shipyard (active)", output);
            Assert.Contains("[host] ShipEditorManager.get_IsChangePart returned False\n[host] ChecklistPanel.IsAllChecklistPassed returned False\n[host] ShipEditorManager.get_IsChangePart returned True\n[host] ChecklistPanel.IsAllChecklistPassed returned True", output);
            Assert.Contains("TradingItemButton(Clone)#3.get_RefID returned weapon1", output);
            Assert.Contains("[Shipyard] middleClickRow: RectTransform\n[host] ChecklistPanel.IsAllChecklistPassed returned True\n[host] MerchantTabInShipEditor.GetPlayerBudget returned 0", output);
            Assert.Contains("[Shipyard] middleClickRow (inactive)", output);
            Assert.Contains("officerGroup.get_Officer returned null\n[host] OfficerSlotButton@officerGroup.get_Officer returned OfficersData", output);
            Assert.Contains("[host] SaveLoadSlot@MAINMENU/slotParent/SaveLoadSlot(Clone)#0.get_SlotDir returned 0", output);
            Assert.Contains("[Shipyard] rangeCanvas/2: ", output.Substring(output.LastIndexOf("get_SlotDir")));
            Assert.Contains("[host] ShipyardColorPicker.get_Color1 returned RGBA(0.000, 0.000, 1.000, 1.000)", output);
            var parts = File.ReadAllText(Path.Combine(saves, "AKA", "0", "ShipPart"));
            Assert.Matches(@"""PosX"":\s*0,\s*""PosY"":\s*0,\s*""Type"":\s*\d+,\s*""PartID"":\s*""weapon1""", parts);
            Assert.Matches(@"""ShipColor1"":\s*\{\s*""r"":\s*0\.0,\s*""g"":\s*0\.0,\s*""b"":\s*1\.0", File.ReadAllText(Path.Combine(saves, "AKA", "0", "Ships")));
            var notes = File.ReadAllText(Path.Combine(saves, "AKA", "0", "Notification"));
            Assert.Contains("[PersistenceScene] contentGrp/022: ", output);
            Assert.True(notes.Contains("\"023\"") && !notes.Contains("\"022\""), notes);
            Assert.Matches(@"""currency1"":\s*\[\s*\{[^}]*""_value"":\s*0,", File.ReadAllText(Path.Combine(saves, "AKA", "0", "Inventory")));
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The utility part bought from the merchant (the fifth offer of its tab's second page) in the armour's place at (0, 0): the
    // ship's stats take its weight, and the shipyard saves (and pays) it with the ship as it closes; a manual save keeps it.
    [Fact]
    public void AUtilityPartIsBoughtFittedAndSavedWithTheShip()
    {
        var saves = HostRun.Saves();
        try
        {
            const string Weight = "call TextMeshProUGUI@Shipyard/weightText get_text";
            var output = Run(saves, new[] { "call PortController OpenEditor", "frames 30", "pointer -48,-64", "click right", "frames 2", Weight,
                "call Toggle@merchantTab set_isOn true", "frames 5", "call PagingRow@Shipyard/pagingRow#1 ChangeToTargetPage 1", "frames 2",
                "call TradingItemButton@TradingItemButton(Clone)#4 get_RefID" }
                .Concat(Click("TradingItemButton(Clone)/button#4")).Concat(new[] { "pointer -48,-64", "click", "frames 2", Weight, "call ShipEditorManager OnCloseShipyard", "frames 60",
                "call InGameSideSettingsPanel OnClickSaveGame", "call SaveLoadSlot@newSaveSlot OnSlotToggled true", "call SaveLoadPanel@saveGamePanel OnSaveLoadButtonClicked", "frames 10" }).ToArray());

            Assert.DoesNotContain("Exception", output);
            Assert.Contains("#4.get_RefID returned utility1", output);
            Assert.Equal(new[] { "1,300", "1,320" }, output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@Shipyard/weightText")).Select(l => l.Split(' ')[^2]).ToArray());
            Assert.Matches(@"""PosX"":\s*0,\s*""PosY"":\s*0,\s*""Type"":\s*\d+,\s*""PartID"":\s*""utility1""", File.ReadAllText(Path.Combine(saves, "AKA", "0", "ShipPart")));
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The firing-chain panel shows the chain kinds of the flagship's weapons on the side shown (the bow's gun: direct fire, no
    // mine). Preset II picked, its bow direct fire is turned off; preset I picked again has it on, and the save keeps both:
    // preset I fires everything, preset II all but the bow's direct fire.
    [Fact]
    public void AFiringChainPresetIsSetInTheShipyardAndSaved()
    {
        var saves = HostRun.Saves();
        try
        {
            const string DirectFire = "call Toggle@firingChainWithDetailToggles[0]/toggle ", Preset = "call Toggle@firingChainWithDetailPanel/Presets/presetToggles";
            var output = Run(saves, "call PortController OpenEditor", "frames 30", DirectFire + "get_enabled", "call Toggle@firingChainWithDetailToggles[3]/toggle get_enabled",
                $"{Preset}[1] set_isOn true", "frames 5", DirectFire + "set_isOn false", "frames 5", $"{Preset}[0] set_isOn true", "frames 5", DirectFire + "get_isOn",
                "call ShipEditorManager OnCloseShipyard", "frames 60", "call InGameSideSettingsPanel OnClickSaveGame", "call SaveLoadSlot@newSaveSlot OnSlotToggled true",
                "call SaveLoadPanel@saveGamePanel OnSaveLoadButtonClicked", "frames 10");

            Assert.DoesNotContain("Exception", output);
            Assert.Equal(new[] { "True", "False", "True" }, output.Split('\n').Where(l => l.StartsWith("[host] Toggle@firingChainWithDetailToggles")).Select(l => l.Split(' ').Last()).ToArray());
            Assert.Contains(@"""Presets"":[[-1,-1,-1,-1],[-2,-1,-1,-1],[-1,-1,-1,-1]", File.ReadAllText(Path.Combine(saves, "AKA", "0", "ShipDetails")));
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The test drive loads DriveSimulator over the shipyard with a dummy target ahead: the guns hit it, and a trial shows the
    // damage over it (its parts keep their integrity); the ship flies forward while W is held, and BackToShipyard unloads the
    // simulator and gives the shipyard back. First a weapon of each other kind (the merchant tab's offers after the cannon:
    // beam, lance, mine, missile) is bought and fitted in place of the bow's armour: the drive fires each of them, and the
    // mine laid tracks the dummy and goes off by it (its hit box gone, its body stopped short of the dummy).
    [Fact]
    public void ATestDriveFliesTheShipAndComesBackToTheShipyard()
    {
        var saves = HostRun.Saves();
        try
        {
            var cells = new[] { "-48,64", "-16,64", "48,64", "48,32" };
            var output = Run(saves, new[] { "call PortController OpenEditor", "frames 30" }
                .Concat(cells.SelectMany(c => new[] { $"pointer {c}", "click right", "frames 2" })).Concat(new[] { "call Toggle@merchantTab set_isOn true", "frames 5" })
                .Concat(cells.SelectMany((c, i) => new[] { $"call TradingItemButton@TradingItemButton(Clone)#{4 + i} get_RefID" }
                    .Concat(Click($"TradingItemButton(Clone)/button#{4 + i}")).Concat(new[] { $"pointer {c}", "click", "frames 2" })))
                .Concat(new[] { "call MerchantTabInShipEditor GetPlayerBudget", "call ShipEditorManager TestDrive", "frames 300", "list zzzz",
                "list DummyShip_0:", "key Space hold", "frames 80", "call TextMeshProUGUI@DamageFloatingText(Clone)/text get_text", "key Space release",
                "call Airship@PlayerManager Position", "key W hold", "frames 200", "key W release", "call Airship@PlayerManager Position",
                "list Projectile(Clone)_0", "call Rigidbody@MineProjectile(Clone)_0 get_position",
                "call DriveSimulatorManager BackToShipyard", "frames 200", "list zzzz" }).ToArray());

            Assert.DoesNotContain("Exception", output);
            Assert.Contains("scene Shipyard\nscene DriveSimulator (active)", output);
            Assert.Contains("[DriveSimulator] DummyShip_0: ", output);
            Assert.Matches(@"DamageFloatingText\(Clone\)/text\.get_text returned [1-9]\d*\n", output);
            var z = System.Text.RegularExpressions.Regex.Matches(output, @"Airship@PlayerManager\.Position returned \([-\d.]+, [-\d.]+, ([-\d.]+)\)")
                .Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            Assert.True(z[1] > z[0] + 5, string.Join(", ", z));
            Assert.Contains("#4.get_RefID returned beam1", output);
            Assert.Contains("#5.get_RefID returned lance1", output);
            Assert.Contains("#6.get_RefID returned mine1", output);
            Assert.Contains("#7.get_RefID returned missile1", output);
            Assert.Contains("[host] MerchantTabInShipEditor.GetPlayerBudget returned 200", output);
            foreach (var kind in new[] { "Homing", "LanceBeam", "Mine" })
                Assert.Contains($"BulletPoolManager/{kind}Projectile(Clone)_0/ColliderContainer{kind}Projectile(Clone)_0 (inactive)", output);
            Assert.Contains("[BATTLE] BulletPoolManager/BeamProjectile(Clone)_0: ", output);
            var mine = float.Parse(System.Text.RegularExpressions.Regex.Match(output, @"MineProjectile\(Clone\)_0\.get_position returned \([-\d.]+, [-\d.]+, ([-\d.]+)\)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(mine, 250, 300);
            Assert.EndsWith("scene Shipyard (active)", output.TrimEnd());
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The mine layer and the missile rack bought from the merchant (offers 6 and 7) in place of the bow's armour: the shipyard
    // closes into PORT, whose fleet panel binds the rebuilt ship, and out of the port the smuggler's battle is robbed: the
    // flagship sails on W and lays mines and fires missiles on the fire key.
    [Fact]
    public void TheNewWeaponKindsFittedCloseIntoPortAndFireInTheNextBattle()
    {
        var saves = HostRun.Saves();
        try
        {
            var cells = new[] { "-48,64", "-16,64" };
            var output = Run(saves, new[] { "call PortController OpenEditor", "frames 30" }.Concat(cells.SelectMany(c => new[] { $"pointer {c}", "click right", "frames 2" }))
                .Concat(new[] { "call Toggle@merchantTab set_isOn true", "frames 5" })
                .Concat(cells.SelectMany((c, i) => Click($"TradingItemButton(Clone)/button#{6 + i}").Concat(new[] { $"pointer {c}", "click", "frames 2" })))
                .Concat(new[] { "call ShipEditorManager OnCloseShipyard", "frames 60", "list zzzz", "call PortController LeavePort", "frames 900", "call Button@Smuggler/button OnSubmit null",
                "frames 30", "call Button@locationInteractionPanel/ActionButton/button OnSubmit null", "frames 300", "key W hold", "action ShipControl/Fire 1 hold", "frames 300",
                "list Projectile(Clone)_0:", "call Airship@Starter Position" }).ToArray());

            Assert.DoesNotContain("Exception", output);
            Assert.Contains("scene PORT (active)", output);
            foreach (var kind in new[] { "Mine", "Homing" })
                Assert.Contains($"[BATTLE] BulletPoolManager/{kind}Projectile(Clone)_0: ", output);
            Assert.Matches(@"Airship@Starter\.Position returned \(0\.00, 0\.00, [1-9]", output);
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // A career continued from its harbour autosave has no BATTLE loaded (whose pool the intro leaves in the session that made
    // it): the test drive fires from the shipyard's own pool and hits the dummy; back in the shipyard and out of it, with the
    // second-hand frigate bought as an escort, the smuggler's battle fires from the battle's pool: the escort's gun, and once
    // the opening talk is over, the flagship's on the fire key (the flagship, set at the dock after the drive, rises with the
    // fleet as it leaves port).
    [Fact]
    public void ATestDriveFiresAfterAContinuedCareerAndTheBattleAfterItFiresToo()
    {
        var saves = HostRun.Saves();
        try
        {
            Run(saves);
            const string Gun = "call \"WeaponPart@Tramp Frigate/WeaponPart\" get_FiringState", FlagshipGun = "call \"WeaponPart@Starter Frigate/WeaponPart\" get_FiringState";
            var output = HostRun.Run(saves, new[] { "frames 300", "key Space", "frames 300", "call MainMenuController ContinueGame", "frames 1500",
                "call PortController OpenEditor", "frames 30", "call ShipEditorManager TestDrive", "frames 300", "key Space hold", "frames 80",
                "call TextMeshProUGUI@DamageFloatingText(Clone)/text get_text", "key Space release", "call DriveSimulatorManager BackToShipyard", "frames 200", "list zzzz",
                "call ShipEditorManager OnCloseShipyard", "frames 60" }.Concat(HostRun.BuyTheSecondHandFrigate).Concat(new[] { "call PortController LeavePort", "frames 900",
                "call Button@Smuggler/button OnSubmit null", "frames 30", "call Button@locationInteractionPanel/ActionButton/button OnSubmit null" })
                .Concat(Enumerable.Range(0, 5).SelectMany(i => new[] { "frames 60", Gun })).Concat(new[] { "action ShipControl/Fire 1 hold", "frames 30", FlagshipGun, "frames 30", FlagshipGun,
                "list RegularProjectile(Clone)_0:", "quit" }).ToArray());

            Assert.DoesNotContain("Exception", output);
            Assert.Matches(@"DamageFloatingText\(Clone\)/text\.get_text returned [1-9]\d*\n", output);
            Assert.Contains("scene PORT\nscene Shipyard (active)", output);
            foreach (var ship in new[] { "Tramp", "Starter" })
                Assert.Contains(output.Split('\n'), l => l.StartsWith($"[host] WeaponPart@{ship} Frigate/WeaponPart.get_FiringState returned") && !l.Contains("Idle"));
            Assert.Contains("[BATTLE] BulletPoolManager/RegularProjectile(Clone)_0: ", output);
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // A rider bay bought from the merchant (the first offer of its tab's second page) in the armour's place at (0, 0) launches its fighters at the test drive's dummy
    // before a gun fires: they fire their three rounds, a hit's damage shows, and they come back aboard.
    [Fact]
    public void AFittedRiderBayLaunchesItsFightersAtTheTestDrivesDummy()
    {
        var saves = HostRun.Saves();
        try
        {
            const string Fighter = "ParasiteFighter@ParasiteFighter(Clone)#0";
            var output = Run(saves, new[] { "call PortController OpenEditor", "frames 30", "pointer -48,-64", "click right", "call Toggle@merchantTab set_isOn true", "frames 5",
                "call PagingRow@Shipyard/pagingRow#1 ChangeToTargetPage 1", "frames 2" }
                .Concat(Click("TradingItemButton(Clone)/button#0")).Concat(new[] { "pointer -48,-64", "click", "frames 2",
                "call ShipEditorManager TestDrive", "frames 300", "list DummyShip_0:" })
                .Concat(Enumerable.Range(0, 8).SelectMany(i => new[] { "frames 25", "list DamageFloatingText(Clone)/text" })).Append($"call {Fighter} get_CurrentAmmo")
                .Concat(Enumerable.Range(0, 16).SelectMany(i => new[] { "frames 25", $"call {Fighter} get_IsReturned" })).ToArray());

            Assert.DoesNotContain("Exception", output);
            Assert.Contains("[DriveSimulator] DummyShip_0: ", output);
            Assert.Contains($"[host] {Fighter}.get_CurrentAmmo returned 0", output);
            Assert.Contains($"[host] {Fighter}.get_IsReturned returned True", output);
            Assert.Contains("[PersistenceScene] parentTransform/DamageFloatingText(Clone)/text: ", output);
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The shipyard's stats give the starter ship's top cruising speed in km/h, as its other speeds (27.00 at most by hand).
    [Fact]
    public void TheCruiseSpeedReadsInKilometresPerHour()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = Run(saves, "call PortController OpenEditor", "frames 30", "call TextMeshProUGUI@Shipyard/maxCruiseSpeedText get_text");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("[host] TextMeshProUGUI@Shipyard/maxCruiseSpeedText.get_text returned 54.54", output); // 15.15 m/s
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }
}
