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

    // The player setup tool writes the starting inventory (the slot edited to rations kept in the warehouse; removing with no
    // slot picked does nothing) and the home nation's starting ship; a new game then starts in that ship.
    [Fact]
    public void PlayerSetupToolWritesWhatANewGameReads()
    {
        var data = CopyOfAssets();
        var saves = HostRun.Saves();
        try
        {
            var tool = HostRun.RunIn(data, saves, new[] { "UserShipEditorStandAlone", "10" },
                "call Button@managePlayerButton OnSubmit null", "frames 1", "call Button@StartingInventoryButton OnSubmit null", "frames 1",
                "call Toggle@startingInventoryPanel/slotParent set_isOn true", "call StartingInventoryPanel OnEdit", "call StartingInventoryPanel OnClickChangeItem",
                "call TMP_InputField@startingInventoryPanel/searchInput set_text ration", "call Toggle@startingInventoryPanel/itemNameToggle set_isOn true",
                "call StartingInventoryPanel SearchItemSlot", "call Toggle@itemSlotParent set_isOn true", "call StartingInventoryPanel ChangeLocationType 1",
                "call StartingInventoryPanel Save", "call StartingInventoryPanel RemoveItem", "call StartingInventoryPanel Save", "call StartingInventoryPanel Back",
                "call Button@HomeNationButton OnSubmit null", "frames 1", "call HomeNationPanel OnSelectNation AK", "call HomeNationPanel OnClickChangeShip",
                "call Toggle@homeNationPanel/slotParent#1 set_isOn true", "call HomeNationPanel Save", "quit");
            Assert.DoesNotContain("Exception", tool);
            var setup = Path.Combine(data, "StreamingAssets", "ContentCreationData", "ManagePlayer");
            var inventory = File.ReadAllText(Path.Combine(setup, "StartingInventoryData.json"));
            Assert.Matches("\\[\\s*\\{\\s*\"itemId\": \"ration_pack\",\\s*\"locationType\": \"Warehouse\"\\s*\\}\\s*\\]", inventory);
            Assert.Contains("\"defaultShipId_AK\": 1,", File.ReadAllText(Path.Combine(setup, "HomeNationData.json")));

            if (Directory.Exists(saves)) Directory.Delete(saves, true);
            var game = HostRun.RunIn(data, saves, new string[0], HostRun.NewGame.Concat(new[] { "call PlayerAirship GetPlayerShip", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", game);
            Assert.Contains("[host] PlayerAirship.GetPlayerShip returned Tramp Frigate (Airship)", game);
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

    // The island's height map feeds its terrain, split in tiles of at most 100 samples, and the trees' terrain.
    [Fact]
    public void ProceduralIslandBuildsItsTerrainFromItsHeightMap()
    {
        var output = Run("ProceduralIsland", "frames 30", "list ProceduralIsland", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("ProceduralIsland/Terrain/TerrainGenerator/Generated TopTerrain (0, 0)/TopTerrain Mesh (1,1) (0, 0) of : Transform, MeshFilter, MeshRenderer", output);
        Assert.DoesNotContain("TopTerrain Mesh (2,", output);
        Assert.Contains("container/Tree Terrain: Transform, Terrain, TerrainCollider", output);
    }

    [Fact]
    public void RiverTestBedDrawsItsColourMap()
    {
        var output = Run("TestRiverGenerator", "frames 5", "list riverSR", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("riverSR: RectTransform, SpriteRenderer", output);
    }

    // The camera rig follows the test ship that W, then D, pushes forward and to the right.
    [Fact]
    public void CameraTestBedFollowsTheShip()
    {
        var output = Run("TestBedCamera", "frames 5", "key W hold", "frames 120", "key W release", "call TestBedCamera GetCameraWorldPos",
            "key D hold", "frames 120", "key D release", "call TestBedCamera GetCameraWorldPos", "quit");
        Assert.DoesNotContain("Exception", output);
        var positions = Regex.Matches(output, @"GetCameraWorldPos returned \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");
        Assert.Equal(2, positions.Count);
        float X(int i) => float.Parse(positions[i].Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        float Z(int i) => float.Parse(positions[i].Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture);
        Assert.True(Z(0) > 0 && X(0) == 0, positions[0].Value);
        Assert.True(X(1) > 0 && Z(1) > Z(0), positions[1].Value);
    }
}
