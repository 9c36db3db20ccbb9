// The content tools, the terrain generators and the test beds, each started alone in its scene (`-- SCENE`).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class ToolsJobsTests
{
    static string Run(string scene, params string[] commands)
    {
        var saves = HostRun.Saves();
        try { return HostRun.Run(saves, new[] { scene, "10" }, commands); }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // A copy of the assets folder, which the content tools write into.
    static string CopyOfAssets()
    {
        var copy = Path.Combine(Path.GetTempPath(), "tools-assets-" + Guid.NewGuid().ToString("N"));
        foreach (var file in Directory.GetFiles(UnityEngine.Application.dataPath, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(copy, Path.GetRelativePath(UnityEngine.Application.dataPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        return copy;
    }

    // The player's data the places tool and the part inventory read, made as the game's start and a new game make it (the
    // defaults come from the player tool's panels, which wake when the tool is first opened).
    static readonly string[] PlayerData =
    {
        "call Button@managePlayerButton OnSubmit null", "frames 1", "call Button@backButton OnSubmit null", "frames 1",
        "call PlayerManager Init", "call PlayerManager CreateAllPlayerDefaultData",
    };

    // The ship editor opened (and opened again) from the tool's menu, and a new preset begun on the first frame.
    static readonly string[] NewPresetOnTheFirstFrame = new[] { "pointer 1500,900" }.Concat(PlayerData).Concat(new[] {
        "call Button@manageAirshipButton OnSubmit null", "frames 1", "call Button@ManageShipsButton OnSubmit null", "frames 2",
        "call ManageAirShipTool Back", "frames 1", "call Button@ManageShipsButton OnSubmit null", "frames 2",
        "call ShipEditorStandAloneManager OnBack", "frames 1",
        "call Toggle@ShipEditorStandAloneManager/frameSlotParent/RectTransform set_isOn true", "call ShipEditorStandAloneManager OnOK", "frames 2",
    }).ToArray();

    static string RunTool(string data, params string[] commands)
    {
        var saves = HostRun.Saves();
        try { return HostRun.RunIn(data, saves, new[] { "UserShipEditorStandAlone", "10" }, commands); }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The player setup tool writes the starting inventory (the slot edited to rations kept in the warehouse; removing with no
    // slot picked does nothing), the starting name (the money field cleared beside it keeps the money), a career's added item
    // and the home nation's starting ship; a new game then offers that name and starts in that ship.
    [Fact]
    public void PlayerSetupToolWritesWhatANewGameReads()
    {
        var data = CopyOfAssets();
        var saves = HostRun.Saves();
        try
        {
            var tool = RunTool(data,
                "call Button@managePlayerButton OnSubmit null", "frames 1", "call Button@StartingInventoryButton OnSubmit null", "frames 1",
                "call Toggle@startingInventoryPanel/slotParent set_isOn true", "call StartingInventoryPanel OnEdit", "call StartingInventoryPanel OnClickChangeItem",
                "call TMP_InputField@startingInventoryPanel/searchInput set_text ration", "call Toggle@startingInventoryPanel/itemNameToggle set_isOn true",
                "call StartingInventoryPanel SearchItemSlot", "call Toggle@itemSlotParent set_isOn true", "call StartingInventoryPanel ChangeLocationType 1",
                "call StartingInventoryPanel Save", "call StartingInventoryPanel RemoveItem", "call StartingInventoryPanel Save", "call StartingInventoryPanel Back",
                "call Button@StartingConfigurationButton OnSubmit null", "frames 1", "call Toggle@playerInfoToggle set_isOn true",
                "call TMP_InputField@playerInfoPanel/StartingEagleText set_text \"\"",
                "call TMP_InputField@playerInfoPanel/FirstNameText set_text Grace", "call StartingConfigurationPanel Apply", "call StartingConfigurationPanel Back",
                "call Button@BackgroundCareerButton OnSubmit null", "frames 1", "call BackgroundCareerPanel OnClickCreer Combatant", "call BackgroundCareerPanel AddItem",
                "call BackgroundCareerPanel Save", "call BackgroundCareerPanel Back",
                "call Button@HomeNationButton OnSubmit null", "frames 1", "call HomeNationPanel OnSelectNation AK", "call HomeNationPanel OnClickChangeShip",
                "call Toggle@homeNationPanel/slotParent#1 set_isOn true", "call HomeNationPanel Save", "quit");
            Assert.DoesNotContain("Exception", tool);
            var setup = Path.Combine(data, "StreamingAssets", "ContentCreationData", "ManagePlayer");
            var inventory = File.ReadAllText(Path.Combine(setup, "StartingInventoryData.json"));
            Assert.Matches("\\[\\s*\\{\\s*\"itemId\": \"ration_pack\",\\s*\"locationType\": \"Warehouse\"\\s*\\}\\s*\\]", inventory);
            Assert.Contains("\"FirstName\": \"Grace\",", File.ReadAllText(Path.Combine(setup, "StartConfigurationData.json")));
            Assert.Contains("\"StartingEagle\": 1000,", File.ReadAllText(Path.Combine(setup, "StartConfigurationData.json")));
            Assert.Matches("\"itemId\": \"storage0\",\\s*\"locationType\": \"Ship\"\\s*\\}\\s*\\],\\s*\"item_Logistician\"", File.ReadAllText(Path.Combine(setup, "BackgroundCareerData.json")));
            Assert.Contains("\"defaultShipId_AK\": 1,", File.ReadAllText(Path.Combine(setup, "HomeNationData.json")));

            var names = Array.FindIndex(HostRun.NewGame, c => c.StartsWith("call TMP_InputField@firstNameField"));
            var game = HostRun.RunIn(data, saves, new string[0], HostRun.NewGame.Take(names).Append("call TMP_InputField@firstNameField get_text")
                .Concat(HostRun.NewGame.Skip(names)).Concat(new[] { "call PlayerAirship GetPlayerShip", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", game);
            Assert.Contains("[host] TMP_InputField@firstNameField.get_text returned Grace", game);
            Assert.Contains("[host] PlayerAirship.GetPlayerShip returned Tramp Frigate (Airship)", game);
        }
        finally
        {
            Directory.Delete(data, true);
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // The airframe editor widens frame 0 by a column (an unknown size is ignored, L taken) and saves its grid where the game
    // reads it; a new airframe seeded from it keeps its grid under its own row; the ship editor then builds ship 0 on the
    // widened frame, and a new preset ship made from frame 0 joins the ships' list.
    [Fact]
    public void AirframeAndShipEditorsSaveWhatTheShipEditorReads()
    {
        var data = CopyOfAssets();
        try
        {
            var output = RunTool(data, new[] { "pointer 1500,900" }.Concat(PlayerData).Concat(new[] {
                "call Button@manageAirshipButton OnSubmit null", "frames 1", "call Button@ManageAirframeButton OnSubmit null", "frames 2",
                "call Button@midAirframeEditorButton OnSubmit null", "frames 1",
                "call Toggle@AirframeDataPanel/frameSlotParent/RectTransform set_isOn true", "call ShipEditorStandAloneManager OnOK", "frames 2",
                "call Button@AddColumnButton OnSubmit null", "frames 1",
                "call AirframeDataPanel OnChangeAirframeSize XXL", "call TextMeshProUGUI@airframeSizeText get_text",
                "call AirframeDataPanel OnChangeAirframeSize L", "call TextMeshProUGUI@airframeSizeText get_text",
                "call Button@confirmationSaveGridButton OnSubmit null", "frames 2", "call AirframeDataPanel NewAirframeData", "frames 2",
                "call ManageAirShipTool Back", "frames 1", "call Button@ManageShipsButton OnSubmit null", "frames 2",
                "call Toggle@ShipEditorStandAloneManager/slotParent/RectTransform set_isOn true", "call ShipEditorStandAloneManager OnOK", "frames 2",
                "call Airship GetShipWidth", "call ShipEditorStandAloneManager OnOK", "frames 2",
                "call ShipEditorStandAloneManager OnBack", "frames 1",
                "call Toggle@ShipEditorStandAloneManager/frameSlotParent/RectTransform set_isOn true", "call ShipEditorStandAloneManager OnOK", "frames 2",
                "call ShipEditorStandAloneManager OnOK", "frames 2", "list ShipEditorStandAloneManager/slotParent/RectTransform(Clone)/ShipId", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Matches("airframeSizeText.get_text returned M\\s+.*airframeSizeText.get_text returned L", output);
            var grids = Path.Combine(data, "StreamingAssets", "ShipsData", "GridLayout");
            Assert.Equal(5, Newtonsoft.Json.JsonConvert.DeserializeObject<ShipGridData>(File.ReadAllText(Path.Combine(grids, "0.json"))).PartGrid.Length);
            Assert.Equal(5, Newtonsoft.Json.JsonConvert.DeserializeObject<ShipGridData>(File.ReadAllText(Path.Combine(grids, "2.json"))).PartGrid.Length);
            Assert.Contains("[host] Airship.GetShipWidth returned 5", output);
            Assert.Equal(4, Regex.Matches(output, "slotParent/RectTransform\\(Clone\\)/ShipId: ").Count);
        }
        finally { Directory.Delete(data, true); }
    }

    // The ship editor makes a preset ship on frame 0 and places parts from its inventory: an engine is refused where it would
    // reach past the engine cells and taken beside them, then the bridge; hovering the bridge shows it in the part panel. The
    // saved layout builds the ship again when it is opened.
    [Fact]
    public void ShipEditorSavesThePartsPlacedOnAPresetShip()
    {
        var data = CopyOfAssets();
        try
        {
            var output = RunTool(data, NewPresetOnTheFirstFrame.Concat(new[] {
                "call Toggle@PartInventoryButton(Clone)/toggle#1 set_isOn true", "frames 2", "pointer 16,-64", "click", "frames 2",
                "pointer -16,-64", "click", "frames 2",
                "call Toggle@PartInventoryButton(Clone)/toggle#0 set_isOn true", "frames 2", "pointer -16,0", "click", "frames 2", "click right", "frames 2",
                "pointer 16,32", "frames 60", "call TextMeshProUGUI@partHoverDetailPanel/partNameText get_text", "pointer 1500,900", "frames 2",
                "call ShipEditorStandAloneManager OnOK", "frames 2",
                "call Toggle@ShipEditorStandAloneManager/slotParent/RectTransform(Clone)#3 set_isOn true", "call ShipEditorStandAloneManager OnOK", "frames 2",
                "list /CommandPart", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("partNameText.get_text returned Basic Bridge", output);
            var layout = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(data, "Databox", "GameDataCenter", "shippart_layout.json")))["3"];
            Assert.Equal(new[] { "engine1 1,0", "command1 1,2" }, layout.Children<Newtonsoft.Json.Linq.JProperty>().SelectMany(e => e.Value["part"]).Select(p => $"{p["PartID"]} {p["PosX"]},{p["PosY"]}"));
            Assert.Contains("Airship(Clone)/CommandPart(Clone): ", output);
        }
        finally { Directory.Delete(data, true); }
    }

    // A new preset saved from the builder with the error check on goes back to the list, which the check builds ship by ship;
    // going to the frames and back before it is done lists each preset once, with no slots from the first build.
    [Fact]
    public void ShipEditorErrorCheckListsEachPresetOnce()
    {
        var data = CopyOfAssets();
        try
        {
            var output = RunTool(data, NewPresetOnTheFirstFrame.Concat(new[] {
                "call Toggle@checkErrorToggle set_isOn true", "call ShipEditorStandAloneManager OnOK",
                "call ShipEditorStandAloneManager OnBack", "call ShipEditorStandAloneManager OnBack", "frames 20",
                "list ShipEditorStandAloneManager/slotParent/RectTransform(Clone)/ShipId", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Equal(4, Regex.Matches(output, "slotParent/RectTransform\\(Clone\\)/ShipId: ").Count);
        }
        finally { Directory.Delete(data, true); }
    }

    // The fleet editor adds ships to the fleet up to its three, puts the second-hand frigate second under the pirate AI and saves
    // the fleet, which the list shows again from the fleet table; the fleet's threat level is saved as it was.
    [Fact]
    public void FleetEditorSavesTheFleetItLists()
    {
        var data = CopyOfAssets();
        try
        {
            var output = RunTool(data,
                "call Button@manageAirshipButton OnSubmit null", "frames 1", "call Button@ManageFleetButton OnSubmit null", "frames 1",
                "call FleetEditor Apply", "call Toggle@fleetSlotParent/RectTransform set_isOn true", "call FleetEditor Apply", "frames 1",
                "call FleetEditor AddShip", "call FleetEditor AddShip", "call FleetEditor AddShip", "frames 1",
                "call Button@shipSlotParent/RectTransform(Clone)/ShipInfo#1 OnSubmit null", "call Toggle@shipSelectionSlotParent/RectTransform(Clone)#1 set_isOn true",
                "call FleetEditor Apply", "frames 1",
                "call Button@shipSlotParent/RectTransform(Clone)/AI#1 OnSubmit null", "call Toggle@AISlotParent/RectTransform(Clone) set_isOn true",
                "call FleetEditor Apply", "frames 1", "call FleetEditor Apply", "frames 1",
                "call UnityEngine.UI.Text@fleetSlotParent/RectTransform(Clone)/Escort2 get_text", "quit");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("Escort2.get_text returned M", output);
            var fleet = File.ReadAllText(Path.Combine(data, "Databox", "GameDataCenter", "fleet.json"));
            Assert.Contains("\"Ships\":[{\"$type\":\"Databox.IntListType, Stubs\",\"_value\":[0,1,0]", fleet);
            Assert.Contains("\"_value\":[\"Pirate\",\"Pirate\",\"Survival\"]", fleet);
            Assert.Equal(1, (int)Newtonsoft.Json.Linq.JObject.Parse(fleet)["FleetData"]["0"]["ThreatLevel"][0]["_value"]);
        }
        finally { Directory.Delete(data, true); }
    }

    // In the fleet editor, Apply in the ship picker or the behaviour picker with nothing picked leaves the fleet's ship as it was.
    [Fact]
    public void FleetEditorApplyWithNothingPickedKeepsTheShip()
    {
        var output = Run("UserShipEditorStandAlone",
            "call Button@manageAirshipButton OnSubmit null", "frames 1", "call Button@ManageFleetButton OnSubmit null", "frames 1",
            "call Toggle@fleetSlotParent/RectTransform set_isOn true", "call FleetEditor Apply", "frames 1",
            "call Button@shipSlotParent/RectTransform(Clone)/ShipInfo OnSubmit null", "call FleetEditor Apply", "frames 1",
            "call Button@shipSlotParent/RectTransform(Clone)/AI OnSubmit null", "call FleetEditor Apply", "frames 1", "call FleetEditor Back", "frames 1",
            "call TextMeshProUGUI@shipSlotParent/RectTransform(Clone)/ShipInfo/ShipID get_text", "call TextMeshProUGUI@shipSlotParent/RectTransform(Clone)/AI/AIType get_text", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("ShipInfo/ShipID.get_text returned 0", output);
        Assert.Contains("AI/AIType.get_text returned Pirate", output);
    }

    // The AI editor lists the sub states, adds an action to one (the pick written back to the state asset the game's AI loads,
    // seen when the state is opened again), ignores removing a transition with none picked, and adds then removes a state.
    [Fact]
    public void AiEditorEditsTheStatesTheGameLoads()
    {
        int states = Directory.GetFiles(Path.Combine(UnityEngine.Application.dataPath, "Resources", "EnemyAIBehavior", "States", "SubStates"), "*.json", SearchOption.AllDirectories).Length;
        var output = Run("UserShipEditorStandAlone",
            "call Button@manageAirshipButton OnSubmit null", "frames 1", "call Button@ManageAIButton OnSubmit null", "frames 1",
            "call AIEditor OnClickSubState", "frames 1",
            "call Toggle@subStateSelectionSlotParent/RectTransform(Clone) set_isOn true", "call AIEditor Apply", "frames 1",
            "call AIEditor AddAction", "frames 1", "call Toggle@actionSlotParent/RectTransform(Clone)#1 set_isOn true", "call AIEditor EditAction", "frames 1",
            "call TextMeshProUGUI@actionSelectionSlotParent/RectTransform(Clone)/BehaviorName#2 get_text",
            "call Toggle@actionSelectionSlotParent/RectTransform(Clone)#2 set_isOn true", "frames 1",
            "call AIEditor RemoveTransition", "call AIEditor Apply", "frames 1",
            "call AIEditor OnClickSubState", "frames 1", "call Toggle@subStateSelectionSlotParent/RectTransform(Clone) set_isOn true", "call AIEditor Apply", "frames 1",
            "call TextMeshProUGUI@actionSlotParent/RectTransform(Clone)/Name#1 get_text", "list transitionSlotParent/RectTransform(Clone)/DecisionButton/Name",
            "call AIEditor Back", "call AIEditor OnClickSubState", "frames 1", "call AIEditor OnChangeName Boarding", "call AIEditor CreateNewState", "frames 1",
            $"call TextMeshProUGUI@subStateSelectionSlotParent/RectTransform(Clone)/BehaviorName#{states} get_text",
            $"call Toggle@subStateSelectionSlotParent/RectTransform(Clone)#{states} set_isOn true", "call AIEditor RemoveState", "frames 1",
            "list subStateSelectionSlotParent/RectTransform(Clone)/BehaviorName", "quit");
        Assert.DoesNotContain("Exception", output);
        var picked = Regex.Match(output, "BehaviorName#2.get_text returned (\\w+)").Groups[1].Value;
        Assert.NotEqual("", picked);
        Assert.Contains("Name#1.get_text returned " + picked, output);
        Assert.Contains("transitionSlotParent/RectTransform(Clone)/DecisionButton/Name: ", output);
        Assert.Contains($"BehaviorName#{states}.get_text returned Boarding", output);
        Assert.Equal(states, Regex.Matches(output, "subStateSelectionSlotParent/RectTransform\\(Clone\\)/BehaviorName: ").Count);
    }

    // With nothing picked, the AI editor's Apply stays on the state list and its Edit opens no action picker, and the career
    // panel's Remove and Edit leave the career's items as they are and open no item picker.
    [Fact]
    public void ToolsIgnoreApplyEditAndRemoveWithNothingPicked()
    {
        var output = Run("UserShipEditorStandAlone",
            "call Button@manageAirshipButton OnSubmit null", "frames 1", "call Button@ManageAIButton OnSubmit null", "frames 1",
            "call AIEditor OnClickSubState", "frames 1", "call AIEditor Apply", "frames 1", "list AIEditor/subStateSelectionPanel",
            "call Toggle@subStateSelectionSlotParent/RectTransform(Clone) set_isOn true", "call AIEditor Apply", "frames 1",
            "call AIEditor AddAction", "frames 1", "call AIEditor EditAction", "frames 1", "list AIEditor/actionSelectionPanel_EditorPanel",
            "call AIEditor Back", "frames 1", "call AIEditor Back", "frames 1",
            "call Button@managePlayerButton OnSubmit null", "frames 1", "call Button@BackgroundCareerButton OnSubmit null", "frames 1",
            "call BackgroundCareerPanel OnClickCreer Combatant", "frames 1", "call BackgroundCareerPanel RemoveItem", "call BackgroundCareerPanel OnEdit", "frames 1",
            "list backgroundCareerPanel/slotParent/RectTransform(Clone):", "list backgroundCareerPanel/ChangeItemPanel", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("AIEditor/subStateSelectionPanel: ", output);
        Assert.Contains("AIEditor/actionSelectionPanel_EditorPanel (inactive): ", output);
        Assert.Single(Regex.Matches(output, "backgroundCareerPanel/slotParent/RectTransform\\(Clone\\): "));
        Assert.Contains("backgroundCareerPanel/ChangeItemPanel (inactive): ", output);
    }

    // The starting inventory's Edit with no slot picked opens no item editor.
    [Fact]
    public void StartingInventoryEditWithNoSlotPickedOpensNoEditor()
    {
        var output = Run("UserShipEditorStandAlone", "call Button@managePlayerButton OnSubmit null", "frames 1", "call Button@StartingInventoryButton OnSubmit null",
            "frames 1", "call StartingInventoryPanel OnEdit", "frames 1", "list startingInventoryPanel/ItemSelectionPanel", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("startingInventoryPanel/ItemSelectionPanel (inactive): ", output);
    }

    // A place added while a scripted encounter is picked (the morning convoy, given a move condition) leaves that encounter's
    // move conditions in its table file.
    [Fact]
    public void PlacesToolKeepsThePickedEncountersMoveConditionsWhenAddingAPlace()
    {
        var data = CopyOfAssets();
        try
        {
            var file = Path.Combine(data, "Databox", "GameDataCenter", "scripted_encounter.json");
            var table = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
            table["ScriptedEncounterData"]["61"]["MoveConditions"] = Newtonsoft.Json.Linq.JArray.Parse("[{'$type': 'MoveConditionsListType, Game', 'moveConditionsList': [1]}]");
            File.WriteAllText(file, table.ToString());
            var tool = RunTool(data, PlayerData.Concat(new[] { "call Button@managePlacesButton OnSubmit null", "frames 3",
                "call WorldMapEditor OnClickEncounterMarker \"BattleLocationPoint@Morning Convoy\"", "frames 1",
                "call WorldMapEditor OnClickCreateLocationPoint", "call WorldMapEditor CreateNewLocationPoint ScriptedEncounter", "frames 1", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", tool);
            var moves = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file))["ScriptedEncounterData"]["61"]["MoveConditions"][0]["moveConditionsList"];
            Assert.Equal(new[] { 1 }, moves.ToObject<int[]>());
        }
        finally { Directory.Delete(data, true); }
    }

    // The places tool adds a port where the picked place is and moves it east (an unknown port icon is refused), then adds a random encounter
    // and moves it; a new game then places the new port (named by its localization key) where it was moved.
    [Fact]
    public void PlacesToolAddsAndMovesPlacesANewGameReads()
    {
        var data = CopyOfAssets();
        var saves = HostRun.Saves();
        try
        {
            var tool = RunTool(data, PlayerData.Concat(new[] {
                "call Button@managePlacesButton OnSubmit null", "frames 3", "call TextMeshProUGUI@WorldMapEditor/LocationName get_text",
                "call WorldMapEditor OnClickCreateLocationPoint", "call WorldMapEditor CreateNewLocationPoint Port", "frames 1",
                "call WorldMapEditor OnChangeTileX 567", "call WorldMapEditor OnChangePortIcon Castle", "call WorldMapEditor Save", "frames 1",
                "call WorldMapEditor OnClickCreateLocationPoint", "call WorldMapEditor CreateNewLocationPoint RandomEncounter", "frames 1",
                "call WorldMapEditor OnChangeTileY 580", "call WorldMapEditor Save", "frames 1", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", tool);
            Assert.Contains("LocationName.get_text returned Harbour ( 0 )", tool);
            var port = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(data, "Databox", "GameDataCenter", "ports_travel.json")))["PortsTravelData"]["2"];
            Assert.Equal(new[] { 60f, -18, 567, 574, 39, 14 }, port["Location"][0]["_lsfloat"].ToObject<float[]>());
            Assert.NotEqual("Castle", (string)port["PortIcon"]?[0]["_value"]);
            var encounter = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(data, "Databox", "GameDataCenter", "random_encounter.json")))["RandomEncounterData"]["4"];
            Assert.Equal(new[] { 60f, -18, 527, 580, 39, 14 }, encounter["Location"][0]["_lsfloat"].ToObject<float[]>());

            var game = HostRun.RunIn(data, saves, new string[0], HostRun.NewGame.Concat(new[] { "frames 300",
                "call PortLocationPoint@SettlementShortNameID_2 get_WorldCoords", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", game);
            Assert.Contains("get_WorldCoords returned [60,-18][567,574][39,14]", game);
        }
        finally
        {
            Directory.Delete(data, true);
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // The terrain tiles the camera sees around the ship are made where the coastline runs and meshed in the background; once the
    // ship has flown east past the island, the tiles left behind are dropped and none is made where no coastline runs.
    [Fact]
    public void WorldGenTestMakesTheCoastTilesTheShipSees()
    {
        var output = Run("worldGenTest", "frames 200000", "list Generated", "key D hold", "frames 1500", "key D release", "frames 200000", "list Grid X", "quit");
        Assert.DoesNotContain("Exception", output);
        var first = output.Substring(0, output.IndexOf("scene worldGenTest", output.IndexOf("scene worldGenTest") + 1));
        for (int x = -2; x <= 2; x++)
            Assert.Contains($"MapGeneratorManager/Grid X:{x}Y:1/Generated Terrains/Mesh: Transform, MeshFilter, MeshRenderer", first);
        var after = output.Substring(first.Length);
        Assert.Contains("Grid X:-2Y:1 (inactive)", after);
        Assert.DoesNotContain("Grid X:3", after);
    }

    // In travel, the islands spawner places an island from its prefabs where the noise peaks in the player's surroundings.
    [Fact]
    public void IslandsSpawnerPlacesIslandsAroundThePlayer()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = HostRun.Run(saves, HostRun.NewGame.Concat(new[] { "frames 300", "list IslandsSpawner/IslandLocationPoint", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Matches("\\[TRAVEL\\] IslandsSpawner/IslandLocationPoint\\(Clone\\): .*IslandLocationPoint", output);
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The island's height map, its shape settings' noise, feeds its terrain, split in tiles of at most 100 samples, and the
    // trees' terrain (built on the thread pool, read 300 frames in); the heights rise and fall over a tile, and another seed
    // gives other heights.
    [Fact]
    public void ProceduralIslandBuildsItsTerrainFromItsHeightMap()
    {
        var output = Run("ProceduralIsland", "frames 300", "list ProceduralIsland", "call \"MeshRenderer@TopTerrain Mesh (1,1)\" get_bounds",
            "call MapGenerator@heightMapGenerator Generate 7", "frames 10000", "call \"MeshRenderer@TopTerrain Mesh (1,1)\" get_bounds", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("ProceduralIsland/Terrain/TerrainGenerator/Generated TopTerrain (0, 0)/TopTerrain Mesh (1,1) (0, 0) of : Transform, MeshFilter, MeshRenderer", output);
        Assert.DoesNotContain("TopTerrain Mesh (2,", output);
        Assert.Contains("container/Tree Terrain: Transform, Terrain, TerrainCollider", output);
        var heights = Regex.Matches(output, @"get_bounds returned Center: .*, Extents: \([-\d.]+, ([-\d.]+), ");
        Assert.Equal(2, heights.Count);
        Assert.All(heights, h => Assert.True(float.Parse(h.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 0, h.Value));
        Assert.NotEqual(heights[0].Value, heights[1].Value);
    }

    // The island's 128 samples make two by two terrain tiles, and each tile's inner samples are its mesh: no tile is left
    // empty and hidden.
    [Fact]
    public void ProceduralIslandShowsEachOfItsTerrainTiles()
    {
        var output = Run("ProceduralIsland", "frames 300", "list TopTerrain Mesh", "quit");
        Assert.DoesNotContain("Exception", output);
        var tiles = output.Split('\n').Where(l => l.Contains("Generated TopTerrain (0, 0)/TopTerrain Mesh (")).ToArray();
        Assert.Equal(4, tiles.Length);
        Assert.All(tiles, t => Assert.DoesNotContain("(inactive)", t));
    }

    // Shift with an arrow loads a port row's prefab in place of the one shown (the same row, then the next); an arrow alone
    // loads nothing.
    [Fact]
    public void PortPreviewLoadsThePortsOfItsTable()
    {
        var output = Run("PortPreview", "key LeftShift hold", "key UpArrow", "frames 2", "key RightArrow", "frames 2", "key LeftShift release",
            "key RightArrow", "frames 2", "list PortPreviewManager/", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("0 : count : 1", output);
        Assert.Contains("1 : count : 2", output);
        Assert.DoesNotContain(": count : 3", output);
        Assert.Contains("PortPreviewManager/PF_PortAsset_Outpost(Clone): RectTransform, PortIsland", output);
        Assert.DoesNotContain("PF_PortAsset_StarterPort(Clone)", output);
    }

    // The effects test bed makes a button per projectile of the table; each press fires one from the bullet pool, which flies on.
    [Fact]
    public void VfxTestBedFiresTheTablesProjectiles()
    {
        var output = Run("TestVfxComponent", "frames 5", "call UnityEngine.UI.Text@projectilePanel/Button(Clone)/Text get_text",
            "call Button@projectilePanel/Button(Clone) OnSubmit null", "frames 1", "call Transform@RegularProjectile(Clone)_0 get_position",
            "frames 10", "call Transform@RegularProjectile(Clone)_0 get_position", "call Button@projectilePanel/Button(Clone) OnSubmit null", "frames 2",
            "list RegularProjectile(Clone)_1", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Matches("Text.get_text returned \\w+ - ", output);
        var z = Regex.Matches(output, @"_0.get_position returned \([-\d.]+, [-\d.]+, ([-\d.]+)\)");
        Assert.Equal(2, z.Count);
        Assert.True(float.Parse(z[1].Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > float.Parse(z[0].Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture));
        Assert.Contains("BulletPoolManager/RegularProjectile(Clone)_1: ", output);
    }

    // The rigging test ship flies forward on W and turns on A; the camera keeps its distance behind and above it; K sinks it.
    [Fact]
    public void RiggingTestBedFliesTheTestShip()
    {
        var output = Run("TestAirshipRigging", "frames 5", "key W hold", "frames 60", "key W release", "call Transform@/TestAirshipRigging get_position",
            "call \"Transform@/Main Camera\" get_position", "key A hold", "frames 60", "key A release", "call Transform@/TestAirshipRigging get_eulerAngles",
            "key K", "frames 60", "call Transform@/TestAirshipRigging get_position", "quit");
        Assert.DoesNotContain("Exception", output);
        var ship = Regex.Match(output, @"TestAirshipRigging.get_position returned \(0.00, 0.00, ([\d.]+)\)");
        Assert.True(ship.Success && float.Parse(ship.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 0, output);
        var camera = Regex.Match(output, @"Main Camera.get_position returned \(81.65, 81.65, ([\d.]+)\)");
        Assert.True(camera.Success, output);
        Assert.Equal(float.Parse(ship.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) + 163.30f, float.Parse(camera.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 1);
        Assert.Matches(@"get_eulerAngles returned \(0.00, (2|3)\d\d\.\d\d, 0.00\)", output);
        Assert.Matches(@"TestAirshipRigging.get_position returned \(-?[\d.]+, -[\d.]+, -?[\d.]+\)", output);
    }

    // Up Arrow lifts the rigging test ship straight up where W has flown it, without tipping it over.
    [Fact]
    public void RiggingTestBedLiftsTheShipLevel()
    {
        var output = Run("TestAirshipRigging", "frames 5", "key W hold", "frames 60", "key W release", "key UpArrow hold", "frames 30",
            "key UpArrow release", "call Transform@/TestAirshipRigging get_eulerAngles", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("TestAirshipRigging.get_eulerAngles returned (0.00, 0.00, 0.00)", output);
    }

    // The movement test beds: the arrow keys' axis pushes a body to the right; an object follows the mouse in front of the camera.
    [Fact]
    public void MovementTestBedsFollowTheKeysAndTheMouse()
    {
        var keys = Run("TestParticleMovement", "frames 3", "key D hold", "frames 30", "key D release", "call Transform@/TestParticleMovement get_position", "quit");
        var mouse = Run("TestMouseFollow", "frames 3", "pointer 1600,540", "frames 60", "call Transform@/TestMouseFollow get_position", "quit");
        Assert.DoesNotContain("Exception", keys + mouse);
        Assert.Matches(@"TestParticleMovement.get_position returned \(0\.[1-9]\d, ", keys);
        var at = Regex.Match(mouse, @"TestMouseFollow.get_position returned \(([-\d.]+), [-\d.]+, ([-\d.]+)\)");
        Assert.True(float.Parse(at.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 1, mouse);
        Assert.Equal("5.00", at.Groups[2].Value);
    }

    // The physics test beds: the displacement predicted for a 10 N push on the ball over three seconds of fixed steps with drag;
    // a body resting on a floor is told of the collision; a projectile flies into its target, leaves its hit effect and is gone.
    [Fact]
    public void PhysicsTestBedsPredictAndCollide()
    {
        var predict = Run("TestPhysic", "frames 1", "quit");
        var impact = Run("TestParticleImpact", "frames 3", "quit");
        var projectile = Run("TestProjectilesMove", "frames 45", "list", "quit");
        Assert.DoesNotContain("Exception", predict + impact + projectile);
        Assert.Contains("Predict displacement : 23.117", predict);
        Assert.Matches(@"Floor\s+TestParticleImpact", impact);
        Assert.DoesNotContain("] TestProjectilesMove:", projectile);
        Assert.Equal(2, Regex.Matches(projectile, @"\] GameObject\(Clone\): RectTransform, ParticleSystem").Count);
    }

    // The bar test bed shows the random value Space sets once the bar has caught up; the damage group test bed spawns a group's
    // smoke on Enter and keeps one when the same tile is damaged again (the groups merge).
    [Fact]
    public void BarAndDamageGroupTestBedsShowTheirValues()
    {
        var bar = Run("TestUiBar", "frames 3", "key Space", "frames 120", "call TextMeshProUGUI@bar/text get_text", "quit");
        var groups = Run("TestModuleGroup", "frames 3", "key Enter", "frames 3", "list smokeParticle(Clone)", "key Enter", "frames 3", "list smokeParticle(Clone)", "quit");
        Assert.DoesNotContain("Exception", bar + groups);
        Assert.InRange(int.Parse(Regex.Match(bar, @"text.get_text returned (\d+)").Groups[1].Value), 0, 999);
        Assert.Equal(2, Regex.Matches(groups, @"TestModuleGroup/smokeParticle\(Clone\): ").Count);
    }

    // Repairing the last tile of a damage group (Escape) takes the group's smoke away.
    [Fact]
    public void DamageGroupTestBedDropsTheSmokeOfARepairedGroup()
    {
        var output = Run("TestModuleGroup", "frames 3", "key Enter", "frames 3", "list smokeParticle(Clone)", "key Escape", "frames 3", "list smokeParticle(Clone)", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Single(Regex.Matches(output, @"TestModuleGroup/smokeParticle\(Clone\): "));
    }

    // The island test bed builds its top and bottom terrain from its height map.
    [Fact]
    public void IslandTestBedBuildsItsTerrains()
    {
        var output = Run("TestIslandLocationPoint", "frames 30", "list Generated", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("TestIslandLocationPoint/Top/terrainGenerator/Generated TopTerrain (0, 0)/TopTerrain Mesh (1,1)", output);
        Assert.Contains("TestIslandLocationPoint/Bottom/bottomTerrainGenerator/Generated TopTerrain (0, 0)/TopTerrain Mesh (1,1)", output);
    }

    [Fact]
    public void RiverTestBedDrawsItsColourMap()
    {
        var output = Run("TestRiverGenerator", "frames 5", "list riverSR", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("riverSR: RectTransform, SpriteRenderer", output);
    }

    // The camera rig follows the test ship that W, then D, pushes forward and to the right, level; its top speed is where drag 1
    // balances the thrust of 2000 on its mass of 100, (2000 / 1 - 0.02 * 2000) / 100 = 19.6 m/s.
    [Fact]
    public void CameraTestBedFollowsTheShip()
    {
        var output = Run("TestBedCamera", "frames 5", "key W hold", "frames 120", "key W release", "call TestBedCamera GetCameraWorldPos",
            "key D hold", "frames 120", "key D release", "call TestBedCamera GetCameraWorldPos", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("Max. Speed: 70.56 Km/H", output);
        var positions = Regex.Matches(output, @"GetCameraWorldPos returned \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");
        Assert.Equal(2, positions.Count);
        float X(int i) => float.Parse(positions[i].Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        float Z(int i) => float.Parse(positions[i].Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture);
        Assert.True(Z(0) > 0 && X(0) == 0, positions[0].Value);
        Assert.True(X(1) > 0 && Z(1) > Z(0), positions[1].Value);
        Assert.All(positions, p => Assert.Equal("0.00", p.Groups[2].Value));
    }
}
