using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class PvpTests : System.IDisposable
{
    public void Dispose() => Scene.Clear();

    // From the main menu to the PvP menu's loadouts, a new vessel on the starter airframe opened in the loadout editor.
    static readonly string[] NewVessel =
    {
        "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 600", "key Space", "frames 300",
        "call MainMenuController OnlineGame", "frames 300", "call PVPMenuController OnOpenLoadoutManagement", "frames 60",
        "call LoadoutManagement OpenCreateNewVessel", "frames 30", "call \"ShipSlotToggle@Title 0\" Select", "frames 30",
        "call LoadoutManagement CustomizeNewVessel", "frames 300",
    };

    // Picks the inventory's Nth part (the list shows one of each kind) and places it on each cell under the mouse; the
    // starter grid's cells are 32 units wide around the middle of the screen.
    static string[] Place(int part, params (int x, int y)[] cells) =>
        new[] { $"call Toggle@PartInventoryButton(Clone)/toggle#{part} set_isOn true", "frames 2" }
            .Concat(cells.SelectMany(c => new[] { $"pointer {-48 + 32 * c.x},{-64 + 32 * c.y}", "click", "frames 2" })).ToArray();

    // The inside of the grid (engine, bridge, power plant, storage), then its outside (a cannon, armour around, the cannon
    // picked again for the other side: the inventory's toggles are one group, so a pick turns the last one off).
    static readonly string[] Inside = Place(1, (1, 0)).Concat(Place(0, (1, 2))).Concat(Place(2, (1, 1))).Concat(Place(6, (2, 1))).ToArray();
    static readonly (int x, int y)[] Armour = { (0, 1), (0, 3), (0, 4), (3, 0), (3, 1), (3, 3), (3, 4), (1, 4), (2, 4) }; // and (0, 0)
    static readonly string[] Outside = Place(3, (0, 2))
        .Concat(Place(5, Armour.Prepend((0, 0)).ToArray())).Concat(Place(3, (3, 2))).ToArray();
    static readonly string[] Save = { "call ShipEditorLoadoutManager OnCloseShipyard", "frames 300" };

    // A new vessel designed on the whole grid and saved: the PvP menu's fourth loadout, "Title 3".
    internal static readonly string[] Designed = NewVessel.Concat(Inside).Concat(Outside).Concat(Save).ToArray();

    // The same with the rider bay in the armour's place at (0, 0).
    internal static readonly string[] Carrier = NewVessel.Concat(Inside).Concat(Place(3, (0, 2))).Concat(Place(4, (0, 0)))
        .Concat(Place(5, Armour)).Concat(Place(3, (3, 2))).Concat(Save).ToArray();

    // The test drive from the loadout editor: the dummy target shows, a hit's damage shows over it, and the drive goes back to
    // the editor.
    static readonly string[] Drive =
    {
        "call Button@testDriveButton OnSubmit null", "frames 300", "list DummyShip_0:", "key Space hold", "frames 80",
        "call TextMeshProUGUI@DamageFloatingText(Clone)/text get_text", "key Space release", "call DriveSimulatorManager BackToShipyard", "frames 100", "list zzzz",
    };

    static void AssertDriven(string output)
    {
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("scene ShipyardLoadout\nscene DriveSimulator (active)", output);
        Assert.Contains("[DriveSimulator] DummyShip_0: ", output);
        Assert.Matches(@"DamageFloatingText\(Clone\)/text\.get_text returned [1-9]\d*\nscene PersistenceScene\nscene PVPMenu\nscene ShipyardLoadout \(active\)\n", output);
    }

    // The design is test driven before it is saved, with no career loaded in the process; then a new game is saved, and a
    // second start continues it and leaves it for the PvP menu, where the saved design is test driven again.
    [Fact]
    public void LoadoutDesignedOnTheStarterGridIsSavedOnlyWhenFilledAndTestDriven()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = HostRun.Run(saves, NewVessel.Concat(Inside)
                .Concat(new[] { "call ShipEditorLoadoutManager OnCloseShipyard", "frames 5", "list ShipyardLoadout (active)" })
                .Concat(Outside).Concat(Drive).Concat(Save).Concat(new[] { "list shipSlotGroup/Title 3", "call PVPMenuController BackToMainMenu", "frames 300" })
                .Concat(HostRun.NewGame.Skip(4)).Concat(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300",
                    "call InGameSideSettingsPanel OnClickSaveGame", "call SaveLoadSlot@newSaveSlot OnSlotToggled true", "call SaveLoadPanel@saveGamePanel OnSaveLoadButtonClicked", "frames 10" }).ToArray());

            AssertDriven(output);
            Assert.Contains("scene ShipyardLoadout (active)", output.Remove(output.IndexOf("scene DriveSimulator")));
            Assert.Contains("shipSlotGroup/Title 3: ", output);
            Assert.DoesNotContain("shipSlotGroup/Title 4", output);
            Assert.Equal(2, Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(saves, "AKA", "Loadout")))["3"].ToString().Split("weapon1").Length - 1);

            output = HostRun.Run(saves, new[] { "frames 300", "key Space", "frames 300", "call MainMenuController ContinueGame", "frames 600", "list TRAVEL",
                "call InGameSideSettingsPanel OnClickExitToMainMenu", "call ConfirmationPanel OnClickConfirm", "frames 200",
                "call MainMenuController OnlineGame", "frames 300", "call PVPMenuController OnOpenLoadoutManagement", "frames 60",
                "call \"ShipSlotToggle@Title 3\" Select", "frames 30", "call LoadoutManagement CustomizeCurrentShip", "frames 300" }.Concat(Drive).ToArray());

            Assert.Contains("scene TRAVEL (active)", output);
            AssertDriven(output);
        }
        finally { Directory.Delete(saves, true); }
    }

    // One player's lobby: the match's room code, a slot in the white team with a loadout's ship; ready waits for a ship in
    // the other team too.
    [Fact]
    public void LobbyGivesARoomCodeAndASlotWithAShip()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = HostRun.Run(saves,
                "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 600", "key Space", "frames 300",
                "call MainMenuController OnlineGame", "frames 300", "call PVPMenuController OnOpenCreateMatch", "frames 60",
                "call CreateMatchPanel OnCreateMatch", "frames 120", "call TMP_Text@roomCodeText get_text",
                "call Button@joinButton#0 OnSubmit null", "frames 10", "call Button@addShipButton#0 OnSubmit null", "frames 60",
                "call \"ShipSlotToggle@Title 0\" Select", "frames 10", "call LoadoutManagement SelectCurrentShip", "frames 60",
                "call LobbyTeamPanel@playerTeams[0] IsTeamHasShip", "call Toggle@readyButton get_interactable");

            Assert.Matches(@"roomCodeText\.get_text returned [A-Z2-9]{6}\s", output);
            Assert.Contains("playerTeams[0].IsTeamHasShip returned True", output);
            Assert.Contains("readyButton.get_interactable returned False", output);
            Assert.DoesNotContain("Exception", output);
        }
        finally { Directory.Delete(saves, true); }
    }

    // A ship asks for its spawn point as soon as the map is made, before the map's Start sets the points up itself.
    [Fact]
    public void SpawnPointReadBeforeTheMapStartsIsKept()
    {
        var team = Scene.Part<Transform>();
        var point = Scene.Part<Transform>();
        point.SetParent(team);
        var faction = new PVPFactionSpawnPoints { Teams = new[] { team } };
        var map = Scene.Part<PVPMap>();
        map.FactionSpawnPoints = new[] { faction };

        Assert.Same(point, faction.GetSpawnPositionFromTeam(0, 0));
        var start = (System.Collections.IEnumerator)typeof(PVPMap).GetMethod("Start", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(map, null);
        start.MoveNext();
        Assert.Same(point, faction.GetSpawnPositionFromTeam(0, 0));
    }
}
