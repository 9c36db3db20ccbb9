using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The travel jobs from the start, each in a host process of its own, after a new game typed through the career creation.
public class TravelJobsTests : IClassFixture<TravelJobsTests.DockedAfterTheIntro>
{
    // A new game whose intro ends docked at the start port (the end conversation's TravelController.WarpToSilberblum, typed),
    // which autosaves; the travel jobs continue that save and leave the port. Made once for the class.
    public class DockedAfterTheIntro : IDisposable
    {
        public readonly string Saves = HostRun.Saves();
        public readonly string Output;

        public DockedAfterTheIntro()
        {
            Output = HostRun.Run(Saves, HostRun.NewGame.Concat(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300",
                "call TravelController WarpToSilberblum", "frames 900", "call SceneController GetCurrentGameMode", "quit" }).ToArray());
        }

        public void Dispose()
        {
            if (Directory.Exists(Saves)) Directory.Delete(Saves, true);
        }
    }

    readonly DockedAfterTheIntro docked;

    public TravelJobsTests(DockedAfterTheIntro docked) => this.docked = docked;

    static string Run(params string[] commands)
    {
        var saves = HostRun.Saves();
        try { return HostRun.Run(saves, HostRun.NewGame.Concat(commands).Append("quit").ToArray()); }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // A ship's positions as the host printed them (call Airship@SHIP Position).
    static Vector3[] At(string output, string ship) => output.Split('\n').Where(l => l.StartsWith($"[host] Airship@{ship}.Position returned"))
        .Select(l => l.Substring(l.IndexOf('(') + 1).TrimEnd(')').Split(", ").Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray())
        .Select(v => new Vector3(v[0], v[1], v[2])).ToArray();

    // The numbers a call returned, in order, as the host printed them (call HOLDER GETTER).
    static float[] Returned(string output, string call) => output.Split('\n').Where(l => l.StartsWith($"[host] {call} returned "))
        .Select(l => float.Parse(l.Split(' ').Last(), System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    // From the docked save: the main menu's Continue loads it in the port, and the port is left for TRAVEL.
    string Travel(params string[] commands) => Docked(new[] { "call PortController LeavePort", "frames 900" }.Concat(commands).ToArray());

    // From the docked save, in the port.
    string Docked(params string[] commands)
    {
        var saves = HostRun.Saves();
        try
        {
            foreach (var file in Directory.GetFiles(docked.Saves, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(saves, Path.GetRelativePath(docked.Saves, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return HostRun.Run(saves, new[] { "frames 600", "key Space", "frames 300", "call MainMenuController ContinueGame", "frames 900" }
                .Concat(commands).Append("quit").ToArray());
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // A new game loads TRAVEL and sets up the world map and the minimap from the scene's design data; the intro timeline's
    // signals are typed calls: BeginNewGame starts it and the travel mode transitions in, AllowSkipSequence lets Escape skip
    // it, and the skip spawns the intro's scripted encounter (ScriptedEncounterDataList[60]) beside the player: a hostile
    // raider, which engages, and the battle scene takes over with that encounter. No exception is logged.
    [Fact]
    public void ANewGameBeginsInTravelAndTheIntrosEncounterEngages()
    {
        var output = Run("frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TravelController get_CurrentGameMode",
            "call TimelineManager AllowSkipSequence", "key Escape", "frames 300", "call SceneController GetCurrentGameMode",
            "call BattleController get_CurrentEncounterLo");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] TravelController.get_CurrentGameMode returned TRAVEL", output);
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned BATTLE", output);
        Assert.Contains("[host] BattleController.get_CurrentEncounterLo returned Pirate Raider (BattleLocationPoint)", output);
    }

    // The intro's end warps the player to port 100000 and the PORT scene takes over.
    [Fact]
    public void TheIntroEndsDockedAtTheStartPort()
    {
        Assert.DoesNotContain("Exception", docked.Output);
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned PORT", docked.Output);
    }

    // Travel on the world map: its key opens it, the second port is picked from its list, and the voyage starts: the ship's
    // AI sails it there, the cruising drive comes on and burns fuel (the fuel bar's label); a paused voyage holds the ship, a
    // resumed one goes on, a cancelled one stops it.
    [Fact]
    public void AVoyageOnTheWorldMapMovesTheShipBurnsFuelPausesAndIsCancelled()
    {
        var output = Travel("call TextMeshProUGUI@TRAVEL/fuelBar/text get_text", "call PortLocationPoint@Outpost get_PlayerDistance", "key M", "frames 60", "call WorldMap get_IsShowingWorldmap",
            "call Toggle@Outpost_Information set_isOn true", "frames 10", "call WorldMap StartVoyage", "call SpeedControlPanel SetX10Speed true",
            "frames 700", "call AirshipCruisingProcesser get_DriveIsActivated", "call TextMeshProUGUI@TRAVEL/fuelBar/text get_text",
            "call PortLocationPoint@Outpost get_PlayerDistance", "call WorldMap PauseVoyage", "frames 300", "call PortLocationPoint@Outpost get_PlayerDistance",
            "frames 100", "call PortLocationPoint@Outpost get_PlayerDistance", "call WorldMap ResumeVoyage", "frames 100", "call WorldMap CancelVoyage",
            "frames 300", "call PortLocationPoint@Outpost get_PlayerDistance", "frames 100", "call PortLocationPoint@Outpost get_PlayerDistance");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] TextMeshProUGUI@TRAVEL/fuelBar/text.get_text returned 600", output);
        Assert.Contains("[host] WorldMap.get_IsShowingWorldmap returned True", output);
        Assert.Contains("[host] AirshipCruisingProcesser.get_DriveIsActivated returned True", output);
        var fuel = output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@TRAVEL/fuelBar/text.get_text")).ToArray();
        Assert.True(int.Parse(fuel[1].Split(' ').Last()) < 600);
        // The second port lies 2 km east of the start.
        var distance = output.Split('\n').Where(l => l.StartsWith("[host] PortLocationPoint@Outpost.get_PlayerDistance"))
            .Select(l => float.Parse(l.Split(' ').Last(), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Assert.True(distance[0] > 1900 && distance[1] < distance[0] - 500);
        // Held and stopped: at most a few metres of drift while a voyage covers hundreds.
        Assert.InRange(distance[3] - distance[2], -5, 5);
        Assert.InRange(distance[5] - distance[4], -5, 5);
        Assert.True(distance[4] < distance[3] - 50);
    }

    // The world map opens by the minimap's button (PersistencePanel's) and closes by it; its key (M) is in InputJobsTests.
    [Fact]
    public void TheWorldMapOpensAndClosesByTheMinimapsButton()
    {
        var output = Travel("call PersistencePanel ClickMinimap_ButtonComponentOnClick", "frames 10", "call WorldMap get_IsShowingWorldmap",
            "call PersistencePanel ClickMinimap_ButtonComponentOnClick", "frames 60", "call WorldMap get_IsShowingWorldmap");
        Assert.DoesNotContain("Exception", output);
        var shown = output.Split('\n').Where(l => l.StartsWith("[host] WorldMap.get_IsShowingWorldmap")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Equal(new[] { "True", "False" }, shown);
    }

    // Escape opens the in-game side settings, and again closes them.
    [Fact]
    public void EscapeOpensAndClosesTheSideSettings()
    {
        var output = Travel("key Escape", "frames 30", "call PersistencePanel GetFirstPopup", "key Escape", "frames 30", "call PersistencePanel GetFirstPopup");
        Assert.DoesNotContain("Exception", output);
        var top = output.Split('\n').Where(l => l.StartsWith("[host] PersistencePanel.GetFirstPopup")).Select(l => l.Split(" returned ").Last().Trim()).ToArray();
        Assert.Equal(new[] { "inGameSideSettingsPanel (InGameSideSettingsPanel)", "null" }, top);
    }

    // A click on the map's area picks the point under the pointer (shortened to 25 km off the start's landmass, south of
    // the ship); a click landing elsewhere (the confirmation panel over a point north) is ignored and the first point stays
    // the destination: the voyage sails south.
    [Fact]
    public void APointOnTheMapIsADestinationAndAClickOffTheMapIsIgnored()
    {
        var output = Travel("key M", "frames 60", "pointer 0,0", "call WorldMap OnPointerClick MouseOverCheckerUI@mapRaycastArea#1", "pointer 0,20",
            "call WorldMap OnPointerClick WorldMapConfirmationPanel", "call WorldMap StartVoyage", "call SpeedControlPanel SetX10Speed true", "frames 600",
            "call \"Transform@PlayerManager/Starter Frigate\" get_position");
        Assert.DoesNotContain("Exception", output);
        var position = output.Split('\n').Single(l => l.StartsWith("[host] Transform@PlayerManager/Starter Frigate.get_position"));
        Assert.True(float.Parse(position.Split(", ").Last().TrimEnd(')'), System.Globalization.CultureInfo.InvariantCulture) < -500);
    }

    // The cruising drive on a voyage: it primes first (off, no fuel spent), comes on and burns its first fuel, burns more
    // as game minutes pass, and once the voyage is cancelled the drive is off and minutes burn none.
    [Fact]
    public void TheCruisingDrivePrimesComesOnAndBurnsFuelOnlyWhileItRuns()
    {
        var output = Travel("key M", "frames 60", "call Toggle@Outpost_Information set_isOn true", "frames 10", "call WorldMap StartVoyage",
            "call SpeedControlPanel SetX10Speed true", "frames 50", "call AirshipCruisingProcesser get_IsCruisingProcessStarted", "call AirshipCruisingProcesser get_DriveIsActivated",
            "call TextMeshProUGUI@TRAVEL/fuelBar/text get_text", "frames 100", "call AirshipCruisingProcesser get_DriveIsActivated", "call TextMeshProUGUI@TRAVEL/fuelBar/text get_text",
            "frames 600", "call TextMeshProUGUI@TRAVEL/fuelBar/text get_text", "call WorldMap CancelVoyage", "call SpeedControlPanel SetX10Speed true", "frames 600",
            "call AirshipCruisingProcesser get_DriveIsActivated", "call TextMeshProUGUI@TRAVEL/fuelBar/text get_text");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] AirshipCruisingProcesser.get_IsCruisingProcessStarted returned True", output);
        var on = output.Split('\n').Where(l => l.StartsWith("[host] AirshipCruisingProcesser.get_DriveIsActivated")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Equal(new[] { "False", "True", "False" }, on);
        var fuel = output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@TRAVEL/fuelBar/text.get_text")).Select(l => int.Parse(l.Split(' ').Last())).ToArray();
        Assert.Equal(600, fuel[0]);
        Assert.True(fuel[1] < fuel[0] && fuel[2] < fuel[1]);
        Assert.Equal(fuel[2], fuel[3]);
    }

    // Sailing into a port's range (a voyage to the second port) and the quick interaction key (F) dock there: PORT loads
    // with the second port's island.
    [Fact]
    public void SailingIntoThePortsRangeDocks()
    {
        var output = Travel("key M", "frames 60", "call Toggle@Outpost_Information set_isOn true", "frames 10", "call WorldMap StartVoyage",
            "call SpeedControlPanel SetX10Speed true", "frames 1800", "key F", "frames 900", "call SceneController GetCurrentGameMode", "list PF_PortAsset_");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned PORT", output);
        Assert.Contains("[PORT] PortController/PF_PortAsset_Outpost(Clone)", output);
    }

    // The ship is steered by keys: W holds full speed ahead (the ship sails away from the start port it lay at), E turns it.
    [Fact]
    public void TheShipIsSteeredByKeys()
    {
        var output = Travel("call PortLocationPoint@Harbour get_PlayerDistance", "key W hold", "frames 600", "key W release",
            "call ShipControllerCanvas@Clone GetTargetDirection", "call PortLocationPoint@Harbour get_PlayerDistance", "key E hold", "frames 120",
            "key E release", "call ShipControllerCanvas@Clone GetTargetDirection");
        Assert.DoesNotContain("Exception", output);
        var distance = output.Split('\n').Where(l => l.StartsWith("[host] PortLocationPoint@Harbour.get_PlayerDistance"))
            .Select(l => float.Parse(l.Split(' ').Last(), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Assert.True(distance[1] > distance[0] + 50);
        var heading = output.Split('\n').Where(l => l.StartsWith("[host] ShipControllerCanvas@Clone.GetTargetDirection")).ToArray();
        Assert.EndsWith("returned (0.00, 0.00, 1.00)", heading[0]);
        Assert.NotEqual(heading[0], heading[1]);
    }

    // The clock runs (the era's time), ten times faster at the x10 speed, holds while paused by its key (P) and goes on when
    // unpaused; the sun follows the time of day. Every third game minute a random encounter beat brings one more of the
    // random encounters around the start port onto the map, beside the one the travel mode places at its start and the
    // scripted patrol and courier east of the port.
    [Fact]
    public void TheClockRunsSpeedsUpAndPausesAndGameMinutesBringEncounters()
    {
        var output = Travel("list \"locationContainer/\"", "call ServerTime GetEraDateTime", "call Transform@sunlight get_localEulerAngles", "frames 600",
            "call ServerTime GetEraDateTime", "call SpeedControlPanel SetX10Speed true", "frames 600", "call ServerTime GetEraDateTime",
            "call Transform@sunlight get_localEulerAngles", "key P", "frames 300", "call ServerTime GetEraDateTime", "key P", "frames 300",
            "call ServerTime GetEraDateTime", "list \"locationContainer/\"");
        Assert.DoesNotContain("Exception", output);
        var times = output.Split('\n').Where(l => l.StartsWith("[host] ServerTime.GetEraDateTime")).Select(l => DateTime.Parse(l.Substring(l.IndexOf("returned ") + 9),
            System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        Assert.Equal(TimeSpan.FromSeconds(30), times[1] - times[0]);
        Assert.Equal(TimeSpan.FromMinutes(5), times[2] - times[1]);
        Assert.Equal(times[2], times[3]);
        Assert.True(times[4] > times[3]);
        var sun = output.Split('\n').Where(l => l.StartsWith("[host] Transform@sunlight.get_localEulerAngles")).ToArray();
        Assert.NotEqual(sun[0], sun[1]);
        var lists = output.Split("scene PersistenceScene");
        int Random(string list) => list.Split('\n').Count(l => l.StartsWith("[TRAVEL] locationContainer/") && l.EndsWith("BattleLocationPoint") && !l.Contains("Border Patrol") && !l.Contains("Courier") && !l.Contains("Smuggler") && !l.Contains("Privateer"));
        Assert.Contains("[TRAVEL] locationContainer/Border Patrol: Transform, BoxCollider, MoveAbleObject, BattleLocationPoint", lists[1]);
        Assert.Equal(1, Random(lists[1]));
        Assert.Equal(2, Random(lists[2]));
    }

    // Paused by its key, the clock stays paused through the help pages opened and closed; unpaused, the help stops it while
    // open and lets it run again once closed.
    [Fact]
    public void TheHelpPagesLeaveThePauseOfTheClockAsTheyFoundIt()
    {
        var output = Travel("key P", "frames 10", "call ServerTime GetEraDateTime", "call PersistencePanel OpenHowToPlayPanel", "frames 30",
            "call HowToPlayPanel ClosePopup", "frames 600", "call ServerTime GetEraDateTime", "key P", "frames 10",
            "call PersistencePanel OpenHowToPlayPanel", "frames 30", "call HowToPlayPanel ClosePopup", "frames 600", "call ServerTime GetEraDateTime");
        Assert.DoesNotContain("Exception", output);
        var times = output.Split('\n').Where(l => l.StartsWith("[host] ServerTime.GetEraDateTime")).Select(l => l.Substring(l.IndexOf("returned ") + 9)).ToArray();
        Assert.Equal(times[0], times[1]);
        Assert.NotEqual(times[1], times[2]);
    }

    // With the second-hand frigate bought at the trading house as an escort (after the harbour master's delivery, the hold's
    // crate and ration sold), out of the port: held W sails the flagship ahead and the escort with it, and so does a voyage to the
    // outpost; each time the escort ends within twice its formation distance (15) of the flagship, past which the code counts
    // it left behind. The scripted patrol east of the port, shown, sails its way meanwhile.
    [Fact]
    public void TheEscortFollowsItsFlagshipByHandAndOnAVoyageAndAShownEncounterSails()
    {
        var ships = new[] { "call \"Airship@Starter Frigate\" Position", "call \"Airship@Tramp Frigate\" Position", "call \"Airship@Border Patrol_0\" Position" };
        var output = Docked(HostRun.BuyTheSecondHandFrigate.Concat(new[] { "call PortController LeavePort", "frames 900" })
            .Concat(ships).Concat(new[] { "key W hold", "frames 600", "key W release" }).Concat(ships).Concat(new[] { "call PortLocationPoint@Outpost get_PlayerDistance",
            "key M", "frames 60", "call Toggle@Outpost_Information set_isOn true", "frames 10", "call WorldMap StartVoyage", "call SpeedControlPanel SetX10Speed true", "frames 700",
            "call PortLocationPoint@Outpost get_PlayerDistance" }).Concat(ships.Take(2)).ToArray());
        Assert.DoesNotContain("Exception", output);
        var (flagship, escort, patrol) = (At(output, "Starter Frigate"), At(output, "Tramp Frigate"), At(output, "Border Patrol_0"));
        Assert.True(flagship[1].z > flagship[0].z + 30);
        Assert.True(Vector3.Distance(escort[1], escort[0]) > 30);
        Assert.InRange(Vector3.Distance(escort[1], flagship[1]), 0, 30);
        var outpost = Returned(output, "PortLocationPoint@Outpost.get_PlayerDistance");
        Assert.True(outpost[1] < outpost[0] - 500);
        Assert.InRange(Vector3.Distance(escort[2], flagship[2]), 0, 30);
        Assert.True(Vector3.Distance(patrol[1], patrol[0]) > 20);
    }

    // The fleet panel's ship slots are one of a kind: with the second-hand frigate as an escort, out of the port, the flagship's
    // slot, the escort's, the flagship's and the escort's again each bind the panel to that ship.
    [Fact]
    public void TheFleetPanelsShipSlotsEachBindTheirShip()
    {
        string[] Pick(int slot) => new[] { $"call \"TravelShipSlot@TRAVEL/shipFleetSlotToggles[{slot}]\" Select", "frames 5", "call ShipBattlePanel@TRAVEL/currentShipPanel get_BindedAirship" };
        var output = Docked(HostRun.BuyTheSecondHandFrigate.Concat(new[] { "call PortController LeavePort", "frames 900" }).Concat(Pick(0)).Concat(Pick(1)).Concat(Pick(0))
            .Concat(Pick(1)).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(new[] { "Starter", "Tramp", "Starter", "Tramp" }, output.Split('\n').Where(l => l.StartsWith("[host] ShipBattlePanel@TRAVEL/currentShipPanel"))
            .Select(l => l.Split("returned ")[1].Split(' ')[0]).ToArray());
    }

    // A ration pack tracked from the harbour's trading house lists the harbour alone, which sells it at its median price and
    // buys it 20% under; once the outpost is visited (a voyage there, docked), its trading house's ration pack, still tracked,
    // lists both ports: the outpost sells it 25% over and buys it 10% under, the harbour's prices after.
    [Fact]
    public void ATrackedItemListsThePricesOfEachVisitedPort()
    {
        string[] Track(int offer) => new[] { "call ActionButton@CommunityPlazaButton OnClickActionButton", "frames 30", "call Button@TradingHouseButton/button OnSubmit null",
            "frames 60", $"call TradingItemButton@TradingItemButton(Clone)#{offer} OnPointerEnter null", "frames 2", "call Button@TradingItemButton(Clone)/magnifyButton OnSubmit null",
            "frames 30", "call TextMeshProUGUI@percentTxt#0 get_text", "call TextMeshProUGUI@percentTxt#1 get_text", "call TextMeshProUGUI@percentTxt#3 get_text",
            "call TextMeshProUGUI@percentTxt#4 get_text" };
        var output = Docked(Track(13).Concat(new[] { "call Toggle@trackItemToggle set_isOn true", "call ItemTrackingPanel ClosePopup", "frames 30", "call MerchantPanel ClosePopup",
            "frames 30", "call PortController LeavePort", "frames 900", "key M", "frames 60", "call Toggle@Outpost_Information set_isOn true", "frames 10", "call WorldMap StartVoyage",
            "call SpeedControlPanel SetX10Speed true", "frames 1800", "key F", "frames 900" }).Concat(Track(1)).Append("call Toggle@trackItemToggle get_isOn").ToArray());
        Assert.DoesNotContain("Exception", output);
        var percent = output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@percentTxt")).Select(l => l.Split("returned")[1].Trim()).ToArray();
        Assert.Equal(new[] { "-", "", "-20%", "", "-", "+25%", "-10%", "-20%" }, percent);
        Assert.Contains("[host] Toggle@trackItemToggle.get_isOn returned True", output);
    }

    // After an hour's rest at the supply depot (a hostile random encounter waits 40 game minutes from the travel scene's
    // start) and out of the port, sailing north by hand at the x10 speed enters the area of the hostile random encounter
    // (random_encounter row 2, a pair of corsairs, fleet row 4), of a spectacle among the random encounters (row 3, a derelict
    // balloon) and of the random spectacle (random_spectacle row 0, a drifting hulk); the beats bring them onto the map. The
    // corsairs, met within their pursuit range, chase: the danger arrow shows. The balloon has a world map marker; its entry
    // in the map's list opens its detail panel, the spectacle's (the harvest panel, no description). On a voyage to the
    // corsairs (the map's list) the hulk comes; both spectacles have no interaction range. The pair sails at the player, the
    // second ship by the first, and when they close in the battle begins with both (two enemy panels).
    [Fact]
    public void AHostilePairChasesThePlayerIntoBattleAndASpectacleAppearsInItsArea()
    {
        const string First = "call Airship@Corsair_0 Position", Second = "call Airship@Corsair_1 Position", X10 = "call SpeedControlPanel SetX10Speed true";
        var output = Docked(HostRun.AnHoursRest.Concat(new[] { "call PortController LeavePort", "frames 900", X10, "key W hold", "frames 1350", "key W release",
            "call BattleLocationPoint@Corsair get_PlayerDistance", "list Corsair_Arrow/meshRenderer", "key M", "frames 60",
            "call \"Toggle@Derelict Balloon_Information\" set_isOn true", "frames 10", "list \"mapMarkerContainer/Derelict Balloon\"", "list harvestDetailPanel",
            "list descriptionPanel", "call \"HarvestableLocationPoint@Derelict Balloon\" get_EncounterType", "call \"HarvestableLocationPoint@Derelict Balloon\" get_InteractRange",
            "call Toggle@Corsair_Information set_isOn true", "frames 10", "call WorldMap StartVoyage", X10, "frames 1000", "list \"locationContainer/Drifting Hulk:\"",
            "call \"EncounterRandomArea@Drifting Hulk_Random_Object_0\" get_IsPlayerShipEnter", "call \"HarvestableLocationPoint@Drifting Hulk\" get_EncounterType",
            "call \"HarvestableLocationPoint@Drifting Hulk\" get_InteractRange", First, Second, "frames 400", First, Second, X10, "frames 200", X10, "frames 200",
            X10, "frames 200", X10, "frames 200", X10, "frames 200", "call SceneController GetCurrentGameMode", "call BattleController get_CurrentEncounterLo", "list enemyPanels" }).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.InRange(Assert.Single(Returned(output, "BattleLocationPoint@Corsair.get_PlayerDistance")), 0, 6000);
        Assert.Contains("[PersistenceScene] PlayerManager/ShipControllerCanvas(Clone)/playerEndangerArrowGrp/Corsair_Arrow/meshRenderer: RectTransform, MeshRenderer", output);
        Assert.Contains("[TRAVEL] locationContainer/Drifting Hulk: Transform, BoxCollider, MoveAbleObject, HarvestableLocationPoint", output);
        Assert.Contains("[host] EncounterRandomArea@Drifting Hulk_Random_Object_0.get_IsPlayerShipEnter returned True", output);
        Assert.Contains("[host] HarvestableLocationPoint@Drifting Hulk.get_EncounterType returned SPECTACLES", output);
        Assert.Contains("[host] HarvestableLocationPoint@Drifting Hulk.get_InteractRange returned 0", output);
        Assert.Contains("[PersistenceScene] mapMarkerContainer/Derelict Balloon_3 (inactive): RectTransform, Button, LocationPointButton", output);
        Assert.Contains("[PersistenceScene] harvestDetailPanel: RectTransform, HarvestEncounterDetailPanel", output);
        Assert.Contains("[PersistenceScene] descriptionPanel (inactive): RectTransform", output);
        Assert.Contains("[host] HarvestableLocationPoint@Derelict Balloon.get_EncounterType returned SPECTACLES", output);
        Assert.Contains("[host] HarvestableLocationPoint@Derelict Balloon.get_InteractRange returned 0", output);
        var (first, second) = (At(output, "Corsair_0"), At(output, "Corsair_1"));
        Assert.NotEqual(first[0], first[1]);
        Assert.All(new[] { 0, 1 }, i => Assert.InRange(Vector3.Distance(first[i], second[i]), 1, 100));
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned BATTLE", output);
        Assert.Contains("[host] BattleController.get_CurrentEncounterLo returned Corsair (BattleLocationPoint)", output);
        Assert.Contains("[BATTLE] enemyPanels[1]: RectTransform, ShipBattlePanel", output);
    }

    // A world map entry picked turns its texts black; another picked instead gives its firepower back its own colour.
    [Fact]
    public void AnEntryLeftForAnotherShowsItsFirepowerAgain()
    {
        const string FirePower = "call TextMeshProUGUI@Smuggler_Information/firePowerText get_color";
        var output = Travel("key M", "frames 60", FirePower, "call Toggle@Smuggler_Information set_isOn true", "frames 10", FirePower,
            "call Toggle@Wreck_Information set_isOn true", "frames 10", FirePower);
        Assert.DoesNotContain("Exception", output);
        var colours = output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@Smuggler_Information/firePowerText.get_color")).Select(l => l.Substring(l.IndexOf("RGBA"))).ToArray();
        Assert.Equal(new[] { "RGBA(1.000, 1.000, 1.000, 1.000)", "RGBA(0.000, 0.000, 0.000, 1.000)", "RGBA(1.000, 1.000, 1.000, 1.000)" }, colours);
    }

    // On the world map an encounter's detail shows its fleet and its loot: the smuggler's (scripted encounter 64) its one ship,
    // the starter frigate, and the loot list's supply crate and ration pack; the wreck's (a harvest) its harvest loot list's two.
    [Fact]
    public void AnEncountersDetailShowsItsShipsAndLoot()
    {
        var output = Travel("key M", "frames 60", "call Toggle@Smuggler_Information set_isOn true", "frames 10", "call ShipSlotToggle@PersistenceScene/shipIcons[0] get_ShipData",
            "list shipIcons[1]", "list Item_", "call Toggle@Wreck_Information set_isOn true", "frames 10", "list Item_");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] ShipSlotToggle@PersistenceScene/shipIcons[0].get_ShipData returned {\"OriginId\":\"default_0\",\"FrameId\":0,\"ShipName\":\"Starter Frigate\"", output);
        Assert.Contains("[PersistenceScene] shipIcons[1] (inactive): RectTransform, ShipSlotToggle", output);
        Assert.All(new[] { "supply_crate", "ration_pack" }, item => Assert.Equal(3, output.Split('\n').Count(l => l == $"[PersistenceScene] Item_{item}: RectTransform, InventoryItemToggle")));
    }

    // The corsairs, met as above, chase; the player turns off (to port, away from them) and sails away at the x10 speed. Past
    // their pursuit range (6000) the chase ends: the danger arrow goes and the pair turns back to its patrol, so the gap opens
    // faster than it did while they chased. The player turns round, sails back into their range and stops (the throttle
    // drawn back): they chase again, until they are past their pursuit distance (2500) from where they lay; there the chase
    // ends although the player is within their range: the arrow goes and the pair turns back.
    [Fact]
    public void SailingAwayFromTheHostilePairEndsTheChase()
    {
        const string Distance = "call BattleLocationPoint@Corsair get_PlayerDistance", Arrow = "list Corsair_Arrow/meshRenderer";
        var output = Docked(HostRun.AnHoursRest.Concat(new[] { "call PortController LeavePort", "frames 900", "call SpeedControlPanel SetX10Speed true", "key W hold", "frames 1400",
            "action ShipControl/TurnDirection -1 hold", "frames 5", "action ShipControl/TurnDirection -1 release", "frames 200", Distance, "frames 100", Distance, Arrow,
            "frames 900", Distance, Arrow, "frames 100", Distance, "action ShipControl/TurnDirection -1 hold", "frames 20", "action ShipControl/TurnDirection -1 release",
            "frames 1150", "key W release", "action ShipControl/Forward -1 hold", "frames 100", "action ShipControl/Forward release", Distance, Arrow, "frames 3000",
            Distance, Arrow, "frames 100", Distance }).ToArray());
        Assert.DoesNotContain("Exception", output);
        var d = Returned(output, "BattleLocationPoint@Corsair.get_PlayerDistance");
        var arrow = output.Split('\n').Where(l => l.Contains("playerEndangerArrowGrp/Corsair_Arrow/meshRenderer")).ToArray();
        Assert.True(d[0] < d[1] && d[1] < 6000);
        Assert.DoesNotContain("(inactive)", arrow[0]);
        Assert.True(d[2] > 6000);
        Assert.Contains("(inactive)", arrow[1]);
        Assert.True(d[3] - d[2] > 1.5f * (d[1] - d[0]));
        Assert.True(d[4] < 6000);
        Assert.DoesNotContain("(inactive)", arrow[2]);
        Assert.True(d[5] < d[4] - 1500);
        Assert.Contains("(inactive)", arrow[3]);
        Assert.True(d[6] > d[5] + 50);
    }

    // A scripted encounter keeps to its hours (the convoy west of the harbour, 06:00 to 18:00): at 05:45 the travel scene has
    // none; an hour's rest at the supply depot runs the clock into its hours, and sailing out of the port brings it onto the
    // map (the travel scene's locations, the world map's markers).
    [Fact]
    public void TheClockBringsAScriptedEncounterOntoTheMapInItsHours()
    {
        var output = Docked(HostRun.AnHoursRest.Concat(new[] { "list \"locationContainer/Morning\"", "call PortController LeavePort", "frames 900", "list Morning" }).ToArray());
        Assert.DoesNotContain("Exception", output);
        var lists = output.Split("scene PersistenceScene");
        Assert.DoesNotContain("[TRAVEL] locationContainer/Morning Convoy", lists[1]);
        Assert.Contains("[TRAVEL] locationContainer/Morning Convoy: Transform, BoxCollider, MoveAbleObject, BattleLocationPoint", lists[2]);
        Assert.Contains("[PersistenceScene] mapMarkerContainer/Morning Convoy_61", lists[2]);
    }
}
