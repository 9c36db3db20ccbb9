using System.IO;
using System.Linq;
using Xunit;

// The battle jobs from the start, each in a host process of its own, after a new game typed through the career creation
// and the intro, whose raider engages the player by itself.
public class BattleJobsTests
{
    static readonly string[] Intro = { "frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TimelineManager AllowSkipSequence", "key Escape", "frames 300" };

    static string Run(params string[] commands) => Run(commands, true);

    static string Run(string[] commands, bool intro)
    {
        var saves = HostRun.Saves();
        try { return HostRun.Run(saves, HostRun.NewGame.Concat(intro ? Intro : new string[0]).Concat(commands).Append("quit").ToArray()); }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The intro's hostile raider closes in and the battle starts by the game's own code; the captain's Full Assault, picked
    // with the officer keys, cuts the gun's reload by half a second and takes the helm; both ships move and fire.
    [Fact]
    public void TheIntrosRaiderStartsABattleWhereBothShipsMoveAndFire()
    {
        var samples = Enumerable.Range(0, 6).SelectMany(i => new[] { "frames 150", "call WeaponPart@Raider get_FiringState", "call WeaponPart@Starter get_FiringState" });
        var output = Run(new[] { "frames 120", "call SceneController GetCurrentGameMode", "call GameManager GetCurrentGameState",
            "call Airship@Raider Position", "call Airship@Starter Position", "call WeaponPart@Starter get_FinalCooldownBetweenVolley",
            "action OfficersControl/OfficerSkillSelection1", "action OfficersControl/OfficerSkillSelection2", "action OfficersControl/ActivateSkill",
            "call WeaponPart@Starter get_FinalCooldownBetweenVolley", "action ShipControl/Fire 1 hold" }.Concat(samples).Append("call Airship@Raider Position").Append("call Airship@Starter Position").ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned BATTLE", output);
        Assert.Contains("[host] GameManager.GetCurrentGameState returned GamePlay", output);
        Assert.Contains("[host] WeaponPart@Starter.get_FinalCooldownBetweenVolley returned 2", output);
        Assert.Contains("[host] WeaponPart@Starter.get_FinalCooldownBetweenVolley returned 1.5", output);
        foreach (var ship in new[] { "Raider", "Starter" })
        {
            var positions = output.Split('\n').Where(l => l.StartsWith($"[host] Airship@{ship}.Position returned")).ToArray();
            Assert.Equal(2, positions.Length);
            Assert.NotEqual(positions[0], positions[1]);
            Assert.Contains(output.Split('\n'), l => l.StartsWith($"[host] WeaponPart@{ship}.get_FiringState returned") && !l.Contains("Idle"));
        }
    }

    // The raider's AI type (Pirate, fleet row 0) waits through the opening talk; once the battle is on, its StartBattle
    // decision moves it to Attacking, whose action casts the captain's offensive skill: Full Assault cuts its gun's reload.
    [Fact]
    public void TheEnemyAIChangesStateWhenTheBattleBegins()
    {
        var output = Run(Intro.Take(Intro.Length - 1).Concat(new[] { "frames 160", "call GameManager GetCurrentGameState", "call WeaponPart@Raider get_FinalCooldownBetweenVolley",
            "frames 140", "call GameManager GetCurrentGameState", "call WeaponPart@Raider get_FinalCooldownBetweenVolley" }).ToArray(), false);
        Assert.DoesNotContain("Exception", output);
        var lines = output.Split('\n').Where(l => l.StartsWith("[host] GameManager") || l.StartsWith("[host] WeaponPart@Raider")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Equal(new[] { "Conversation", "2", "GamePlay", "1.5" }, lines);
    }

    // The flagship's panel holds the five presets and its firing chain's toggles. In the intro's battle, with the gun firing
    // (Full Assault at the helm, Fire held), preset II's key and the bow's direct-fire toggle off hold the bow gun (once its
    // reload is over); preset I's key brings back its chain, which fires it; preset II's key holds it again, as it was left,
    // and the toggle on fires it.
    [Fact]
    public void ThePresetKeysSwitchTheFlagshipsFiringChain()
    {
        const string Chain = "call Toggle@playerPanel/playerFiringChain/firingChainToggles[0]/toggle set_isOn ";
        var gun = Enumerable.Range(0, 6).SelectMany(i => new[] { "frames 25", "call WeaponPart@Starter get_FiringState" }).ToArray();
        var output = Run(new[] { "frames 120", "action OfficersControl/OfficerSkillSelection1", "action OfficersControl/OfficerSkillSelection2", "action OfficersControl/ActivateSkill",
            "call Airship@Starter SetGodMode true", "action ShipControl/Fire 1 hold", "frames 600" }.Concat(gun).Append("action WeaponsControl/SetPresetTwo").Append(Chain + "false")
            .Append("frames 100").Concat(gun).Append("action WeaponsControl/SetPresetOne").Concat(gun).Append("key Digit2").Append("call Toggle@playerPanel/Presets/playerPresetToggles[1] get_isOn")
            .Append("frames 100").Concat(gun).Append(Chain + "true").Concat(gun).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] Toggle@playerPanel/Presets/playerPresetToggles[1].get_isOn returned True", output);
        var states = output.Split('\n').Where(l => l.StartsWith("[host] WeaponPart@Starter")).Select(l => l.Split(' ').Last()).Chunk(6).ToArray();
        Assert.Equal(5, states.Length);
        foreach (var i in new[] { 0, 2, 4 }) Assert.Contains(states[i], s => s != "Idle");
        foreach (var i in new[] { 1, 3 }) Assert.All(states[i], s => Assert.Equal("Idle", s));
    }

    // After the intro's warp to the starter port, the second-hand frigate bought there joins as an escort (after the harbour
    // master's delivery and the hold's crate and ration sold); out of the port, the smuggler north of it (scripted encounter 64) is robbed
    // from its header's action button.
    static readonly string[] ToTheSmugglersBattleWithTheEscort = new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TravelController WarpToSilberblum", "frames 900" }
            .Concat(HostRun.BuyTheSecondHandFrigate).Concat(new[] { "call PortController LeavePort", "frames 900", "call Button@Smuggler/button OnSubmit null", "frames 30",
            "call Button@locationInteractionPanel/ActionButton/button OnSubmit null" }).ToArray();

    // The escort, kept afloat (the debug console's GodMode, which the random hits would otherwise decide) and its mines off
    // (whose blasts would sink the smuggler first), holds by its flagship until commanded to board: it closes in, its
    // boarding meter fills, the crews fight, and the boarding ends with the smuggler's crew lost.
    [Fact]
    public void AnEscortCommandedToBoardRunsABoardingToItsEnd()
    {
        var output = Run(ToTheSmugglersBattleWithTheEscort.Concat(new[] { "frames 60", "call Airship@Tramp SetGodMode true", "call Toggle@allyPanels[0]/mineToggle set_isOn false", "frames 540", "call SceneController GetCurrentGameMode", "call Airship@Tramp Position",
            "call Toggle@allyPanels[0]/commandListToggle set_isOn true", "call ShipBattlePanel@allyPanels[0] ClickCommandButton 0", "frames 1200",
            "call Airship@Tramp Position", "frames 2700", "call BoardingGaugeObj IsDisplaying", "call TextMeshProUGUI@BoardingGauge get_text", "frames 3600",
            "call BoardingGaugeObj IsDisplaying", "call Airship@Tramp IsShipDown", "call Airship@Smuggler IsShipDown" }).ToArray(), false);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned BATTLE", output);
        var escort = output.Split('\n').Where(l => l.StartsWith("[host] Airship@Tramp.Position")).ToArray();
        Assert.NotEqual(escort[0], escort[1]);
        Assert.Equal(new[] { "True", "combat_floating_boarding", "False", "False", "True" },
            output.Split('\n').Where(l => l.StartsWith("[host] BoardingGaugeObj") || l.StartsWith("[host] TextMeshProUGUI@BoardingGauge") || l.Contains("IsShipDown")).Select(l => l.Split(' ').Last()).ToArray());
    }

    // The frigate bought at the trading house carries a mine layer beside its gun. In the smuggler's battle, the escort's
    // panel's mine toggle off (from the opening talk), no mine is laid while the gun fires; the mine toggle on and the
    // direct-fire toggle off, a mine is laid, the gun falls silent, and the mines' blasts lower the smuggler's integrity (its
    // 16 parts', which its crew soon repairs).
    [Fact]
    public void AnEscortsMineToggleLaysMinesAndItsDirectFireToggleFiresItsGun()
    {
        const string Gun = "call \"WeaponPart@Tramp Frigate/WeaponPart\" get_FiringState", Mines = "list MineProjectile(Clone)_0:", Panel = "call Toggle@allyPanels[0]/";
        var hull = Enumerable.Range(0, 16).Select(n => $"call GenericPart@Smuggler_0#{n} get_CurrentIntegrity").ToArray();
        var output = Run(ToTheSmugglersBattleWithTheEscort.Concat(new[] { "frames 60", "call Airship@Tramp SetGodMode true", Panel + "mineToggle set_isOn false" })
            .Concat(Enumerable.Range(0, 4).SelectMany(i => new[] { "frames 60", Gun })).Concat(hull).Concat(new[] { Mines, Panel + "mineToggle set_isOn true",
            Panel + "directWeaponToggle set_isOn false" }).Concat(Enumerable.Range(0, 6).SelectMany(i => hull.Prepend("frames 25"))).Concat(new[] { Gun, Mines }).ToArray(), false);
        Assert.DoesNotContain("Exception", output);
        var lists = output.Split("scene PersistenceScene");
        Assert.DoesNotContain("[BATTLE] BulletPoolManager/MineProjectile(Clone)_0: ", lists[1]);
        Assert.Contains("[BATTLE] BulletPoolManager/MineProjectile(Clone)_0: ", lists[2]);
        var gun = output.Split('\n').Where(l => l.StartsWith("[host] WeaponPart@Tramp Frigate/WeaponPart")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Contains(gun.Take(4), s => s != "Idle");
        Assert.Equal("Idle", gun[4]);
        var integrity = output.Split('\n').Where(l => l.StartsWith("[host] GenericPart@Smuggler_0")).Select(l => int.Parse(l.Split(' ').Last())).Chunk(16).Select(c => c.Sum()).ToArray();
        Assert.True(integrity.Skip(1).Min() < integrity[0], string.Join(", ", integrity));
    }

    // The smuggler north of the starter port allows a surrender: the captain's Strike Colours (the tray's third skill, shown
    // only where the encounter allows it) yields the battle, and the charge (5,000) is more than the money (1,000) and the hold
    // are worth, so paying is refused; with the hold handed over too, the whole balance is paid and the fleet is back in TRAVEL.
    [Fact]
    public void ASurrenderIsRefusedForTooLittleMoney()
    {
        const string Pay = "call Button@payAndLeaveButton get_interactable";
        var output = Run(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TravelController WarpToSilberblum", "frames 900",
            "call PortController LeavePort", "frames 900", "call Button@Smuggler/button OnSubmit null", "frames 30",
            "call Button@locationInteractionPanel/ActionButton/button OnSubmit null", "frames 600",
            "action OfficersControl/OfficerSkillSelection1", "action OfficersControl/OfficerSkillSelection3", "action OfficersControl/ActivateSkill", "frames 600",
            "call TextMeshProUGUI@playerStateText get_text", "call Button@BATTLE/nextButton#0 OnSubmit null", "frames 120", Pay,
            "call TextMeshProUGUI@lootValueText get_text", "call TextMeshProUGUI@currentEagleValueText get_text", "call SurrenderChangePanel ClickTransferAll", "frames 10", Pay,
            "call SurrenderChangePanel ClickPayAndLeave", "frames 300", "call SceneController GetCurrentGameMode" }, false);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("BattleConclusionSequence : PlayerSurrender", output);
        Assert.Contains("[host] TextMeshProUGUI@lootValueText.get_text returned 0/5,000", output);
        Assert.Contains("[host] TextMeshProUGUI@currentEagleValueText.get_text returned 1,000", output);
        Assert.Equal(new[] { "False", "True" }, output.Split('\n').Where(l => l.StartsWith("[host] Button@payAndLeaveButton")).Select(l => l.Split(' ').Last()).ToArray());
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned TRAVEL", output);
    }

    // The camera's keys: in the starter port the zoom key moves the camera along its zoom offset; out of the port, in the
    // smuggler's battle the camera follows the player's ship until the switch key moves its focus to the enemy.
    [Fact]
    public void TheCameraZoomsInPortAndSwitchesItsFocusToTheEnemyInBattle()
    {
        const string Camera = "call Transform@MasterCamera get_localPosition", Rig = "call RectTransform@CameraManager/CombinedCamaraRig get_position";
        var output = Run(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TravelController WarpToSilberblum", "frames 900",
            Camera, "action CameraControl/Dolly -1", "frames 10", Camera, "call PortController LeavePort", "frames 900", "call Button@Smuggler/button OnSubmit null", "frames 30",
            "call Button@locationInteractionPanel/ActionButton/button OnSubmit null", "frames 600", Rig, "action CameraControl/SwitchTarget 1", "frames 60", Rig, "call Airship@Smuggler Position" }, false);
        Assert.DoesNotContain("Exception", output);
        var zoom = output.Split('\n').Where(l => l.StartsWith("[host] Transform@MasterCamera.get_localPosition")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Equal("-17.99)", zoom[0]);
        Assert.NotEqual(zoom[0], zoom[1]);
        var at = output.Split('\n').Where(l => l.StartsWith("[host] RectTransform@CameraManager") || l.StartsWith("[host] Airship@Smuggler"))
            .Select(l => l.Substring(l.IndexOf('(') + 1).TrimEnd(')').Split(", ").Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray())
            .Select(v => new UnityEngine.Vector3(v[0], 0, v[2])).ToArray();
        Assert.True(UnityEngine.Vector3.Distance(at[0], at[2]) > 100 && UnityEngine.Vector3.Distance(at[1], at[2]) < 10, string.Join(", ", at));
    }

    // After the intro's warp, the shipyard merchant's Nth offer of its second page is bought and fitted in the armour's place
    // at (0, 0), the shipyard closes (and pays), and out of the port the smuggler is robbed into BATTLE.
    static string[] ToTheSmugglersBattleWith(int offer) => new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TravelController WarpToSilberblum", "frames 600",
            "call PortController OpenEditor", "frames 30", "pointer -48,-64", "click right", "call Toggle@merchantTab set_isOn true", "frames 5",
            "call PagingRow@Shipyard/pagingRow#1 ChangeToTargetPage 1", "frames 2", "pointer 2000,2000", "click left hold", "click left release", $"call CustomButton@TradingItemButton(Clone)/button#{offer} OnPointerClick null", "frames 2",
            "pointer -48,-64", "click", "frames 2", "call ShipEditorManager OnCloseShipyard", "frames 60",
            "call PortController LeavePort", "frames 900", "call Button@Smuggler/button OnSubmit null", "frames 30",
            "call Button@locationInteractionPanel/ActionButton/button OnSubmit null" };

    // A rider bay bought at the shipyard in the armour's place goes into the smuggler's battle: the flagship's panel shows its
    // toggle (and hides the shield's, for a ship with no shield) and the fighters are out, as the ship's saved deployment is; the
    // toggle off calls them back aboard, on again launches them.
    [Fact]
    public void ARiderBaysFightersLaunchAndReturnByTheBattlePanelsToggle()
    {
        static string[] Fighters(int frames) => new[] { $"frames {frames}", "list BulletPoolManager/ParasiteFighter(Clone):" };
        var output = Run(ToTheSmugglersBattleWith(0)
            .Concat(Fighters(600)).Concat(new[] { "list playerPanel/riderbayToggle", "call Toggle@playerPanel/riderbayToggle set_isOn false" })
            .Concat(Fighters(1200)).Append("call Toggle@playerPanel/riderbayToggle set_isOn true")
            .Concat(Fighters(200)).Append("list playerPanel/usingShieldToggle").ToArray(), false);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[BATTLE] playerPanel/riderbayToggle: ", output);
        Assert.Contains("[BATTLE] playerPanel/usingShieldToggle (inactive): ", output);
        var counts = output.Split("scene PersistenceScene").Skip(1).Where((l, i) => i != 1).Select(l => l.Split('\n').Count(f => f.StartsWith("[BATTLE] BulletPoolManager/ParasiteFighter(Clone): "))).ToArray();
        Assert.Equal(2, counts[0]);
        Assert.Equal(0, counts[1]);
        Assert.True(counts[2] > 0, string.Join(", ", counts));
    }

    // The shield armour bought at the shipyard in the armour's place goes into the smuggler's battle: the flagship's panel shows
    // the shield toggle (and hides the rider bay's, for a ship with none), and the smuggler's first hits lower the shield
    // while the hull holds.
    [Fact]
    public void AShieldPartTakesTheEnemysHitsBeforeTheHull()
    {
        var output = Run(ToTheSmugglersBattleWith(2).Concat(new[] { "frames 200", "list playerPanel/usingShieldToggle", "list playerPanel/riderbayToggle" })
            .Concat(Enumerable.Range(0, 10).SelectMany(i => new[] { "frames 20", "call TextMeshProUGUI@shieldBar/text get_text", "call TextMeshProUGUI@integrityBar/text get_text" })).ToArray(), false);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[BATTLE] playerPanel/usingShieldToggle: ", output);
        Assert.Contains("[BATTLE] playerPanel/riderbayToggle (inactive): ", output);
        int[] Values(string bar) => output.Split('\n').Where(l => l.StartsWith($"[host] TextMeshProUGUI@{bar}/text.get_text returned ")).Select(l => int.Parse(l.Split(' ').Last())).ToArray();
        int[] shield = Values("shieldBar"), hull = Values("integrityBar");
        int hit = Enumerable.Range(1, shield.Length - 1).First(i => shield[i] < shield[i - 1]);
        Assert.All(hull.Take(hit + 1), h => Assert.Equal(hull[0], h));
    }

    // Holding fire, the player's frigate is shot down: the defeat summary, then the game-over panel, whose "load auto save"
    // loads the autosave taken as the battle began, and the battle is on again.
    [Fact]
    public void ALossShowsGameOverAndReloadsTheAutosave()
    {
        var output = Run("frames 10800", "call TextMeshProUGUI@defeatText get_text", "call Canvas@gameOverPanel get_enabled", "call Button@loadAutoSave OnSubmit null", "frames 1200",
            "call SceneController GetCurrentGameMode", "call GameManager GetCurrentGameState");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] TextMeshProUGUI@defeatText.get_text returned battle_summary_defeat", output);
        Assert.Contains("[host] Canvas@gameOverPanel.get_enabled returned True", output);
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned BATTLE", output);
        Assert.Contains("[host] GameManager.GetCurrentGameState returned GamePlay", output);
    }

    // After the intro's warp to the starter port and out of it, the merchant met at random (its fleet a trader, whose AI
    // type flees once the battle is on) is attacked; the captain's Retreat (the tray's third skill) takes the helm and sails
    // away. Past 1000 units from the nearest enemy the game counts the retreat (sooner than the fleeing trader alone
    // would open that gap), shows it in the summary and goes back to TRAVEL.
    [Fact]
    public void ARetreatGetsAwayFromARandomEncounter()
    {
        var output = Run(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300",
            "call TravelController WarpToSilberblum", "frames 900", "call PortController LeavePort", "frames 900",
            "call BattleLocationPoint@Merchant Interaction BATTLE", "frames 600", "call GameManager GetCurrentGameState",
            "action OfficersControl/OfficerSkillSelection1", "action OfficersControl/OfficerSkillSelection3", "action OfficersControl/ActivateSkill",
            "frames 1800", "call TextMeshProUGUI@defeatText get_text", "frames 600", "call SceneController GetCurrentGameMode" }, false);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] GameManager.GetCurrentGameState returned GamePlay", output);
        Assert.Contains("[host] TextMeshProUGUI@defeatText.get_text returned battle_summary_retreat", output);
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned TRAVEL", output);
    }

    // The player's firing arc, which the battle's start shows, shown again keeps the one arc it had; one hide then hides it.
    [Fact]
    public void ThePlayersFiringArcShownTwiceIsHiddenByOneHide()
    {
        const string Arcs = "list FiringArcManager/Transform(Clone)";
        var output = Run("frames 120", "call FiringArcManager ShowFiringArc true", "frames 1", Arcs, "call FiringArcManager ShowFiringArc false", "frames 1", Arcs);
        Assert.DoesNotContain("Exception", output);
        var shown = output.Split('\n').Where(l => l.StartsWith("[PersistenceScene] FiringArcManager/Transform(Clone)")).Select(l => !l.Contains("(inactive)")).ToArray();
        Assert.Equal(8, shown.Length);
        Assert.Equal(1, shown.Take(4).Count(s => s));
        Assert.Equal(0, shown.Skip(4).Count(s => s));
    }
}
