using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Two players on this machine, each in a host process of its own, in one match.
[Collection("Game")]
public class PvpSessionTests
{
    // A slot of the lobby with a saved loadout's ship: the Nth join button shown (team 0's slots are 0 to 2, team 1's 3 to 5;
    // a taken slot's button is hidden, so once the first player has slot 0, the second's 3 is team 1's second).
    static string[] Slot(int slot, string loadout) => new[]
    {
        $"call Button@joinButton#{slot} OnSubmit null", "frames 10", "call Button@addShipButton#0 OnSubmit null", "frames 60",
        $"call \"ShipSlotToggle@{loadout}\" Select", "frames 10", "call LoadoutManagement SelectCurrentShip", "frames 60",
    };

    static readonly string[] Ready = { "frames 30", "call Toggle@readyButton set_isOn true", "call MatchLobbyPanel OnSetReady true", "frames 30" };

    // Each player designs a loadout (the first's with a rider bay); the first creates the match, the second joins it by its
    // room code; each takes a slot in a team of its own with the ship designed.
    static void Lobby(HostPair pair)
    {
        pair.A.Type(PvpTests.Carrier);
        pair.A.Type("call PVPMenuController OnOpenCreateMatch", "frames 60", "call CreateMatchPanel OnCreateMatch", "frames 120", "call TMP_Text@roomCodeText get_text");
        pair.B.Type(PvpTests.Designed);
        pair.A.Wait();
        pair.B.Wait();
        var code = Regex.Match(pair.A.Output, @"roomCodeText\.get_text returned (\w+)").Groups[1].Value;
        pair.B.Type($"call TMP_InputField@matchCodeText set_text {code}", "call PVPMenuController OnJoinGameButton", "frames 60");
        pair.B.Wait();
        pair.A.Type(Slot(0, "Title 3"));
        pair.A.Wait();
        pair.B.Type(Slot(3, "Title 3"));
        pair.B.Wait();
    }

    // Runs frames in both until the query's answer in each (or only in the second, who holds the other ship), since this
    // began, holds the text: each waits on the other's progress, and how fast each one's frames run depends on the machine.
    static void Until(HostPair pair, string query, string text, bool inFirst = true)
    {
        int a = pair.A.Output.Length, b = pair.B.Output.Length;
        for (int i = 0; i < 60 && !((!inFirst || pair.A.Output.Substring(a).Contains(text)) && pair.B.Output.Substring(b).Contains(text)); i++)
        {
            pair.A.Type("frames 100", query);
            pair.B.Type("frames 100", query);
            pair.A.Wait();
            pair.B.Wait();
        }
    }

    static readonly string[] Places = { "call Airship@Player0_ Position", "call Airship@Player1_ Position" };

    [Fact]
    public void TwoPlayersWithDesignedShipsFightTheMatchToItsResultAndPlayAgain()
    {
        using var pair = new HostPair();
        Lobby(pair);
        pair.A.Type("frames 30", "call LobbyTeamPanel@playerTeams[1] IsTeamHasShip", "call Toggle@readyButton get_interactable");
        pair.A.Type(Ready);
        pair.A.Wait();
        pair.B.Type(Ready);
        pair.B.Wait();
        Until(pair, "call SceneController GetCurrentGameMode", "returned PVP\n");
        Until(pair, "call PVPBattleManager GetCurrentGameState", "returned GamePlay");
        // The first player's rider bay launches its two fighters, which the second's process (whose design has none) sees over
        // the session: each lists them until it sees both, since each one's frames run at its own pace.
        var fighters = new int[2];
        for (int i = 0; i < 20 && fighters.Min() < 2; i++)
        {
            int a0 = pair.A.Output.Length, b0 = pair.B.Output.Length;
            pair.A.Type("frames 50", "list ParasiteFighter(Clone):");
            pair.B.Type("frames 50", "list ParasiteFighter(Clone):");
            pair.A.Wait();
            pair.B.Wait();
            fighters = new[] { pair.A.Output.Substring(a0), pair.B.Output.Substring(b0) }
                .Select(o => o.Split('\n').Count(l => l.StartsWith("[PVP] NetworkBulletPoolManager/ParasiteFighter(Clone): "))).ToArray();
        }

        // The ships start heading the same way, each with the other off its bow: each turns towards the other and sails a little
        // (holding on, they would sail past each other out of range); the second, whose enemy is astern, fires as its guns come
        // to bear (with its preset II, picked by its key), then the first fires too.
        pair.A.Type(Places);
        pair.A.Type("action ShipControl/TurnDirection -1 hold", "frames 100", "action ShipControl/TurnDirection -1 release", "key W hold", "frames 60", "key W release");
        pair.B.Type(Places);
        pair.B.Type("key E hold", "frames 300", "key E release", "key W hold", "frames 60", "key W release", "key Digit2", "call Toggle@playerPanel/Presets/playerPresetToggles[1] get_isOn", "key Space hold");
        pair.A.Wait();
        pair.B.Wait();
        Until(pair, "call WeaponPart@Player1_ GetFiringState", "returned Reloading", false);
        pair.A.Type(Places);
        pair.B.Type(Places);
        pair.A.Type("key Space hold", "frames 30", "call WeaponPart@Player0_ GetFiringState");
        Until(pair, "call PVPBattleManager GetCurrentGameState", "returned GameResult");
        Until(pair, "call TextMeshProUGUI@playAgainText get_text", "returned battle_summary_playagain (0/2)");
        pair.A.Type("list winnerGraphics", "call PVPController PlayAgain", "frames 30");
        pair.A.Wait();
        pair.B.Type("frames 30", "call PVPController PlayAgain");
        Until(pair, "call SceneController GetCurrentGameMode", "returned PVPMenu\n");
        pair.A.Type("list matchLobbyPanel");
        pair.B.Type("list matchLobbyPanel");
        var a = pair.A.Quit().Replace("\r", "");
        var b = pair.B.Quit().Replace("\r", "");

        Assert.Contains("playerTeams[1].IsTeamHasShip returned True", a);
        Assert.Contains("readyButton.get_interactable returned True", a);
        Assert.Matches(@"WeaponPart@Player0_\.GetFiringState returned (Firing|Reloading)", a);
        Assert.Matches(@"WeaponPart@Player1_\.GetFiringState returned (Firing|Reloading)", b);
        Assert.Contains("playerPresetToggles[1].get_isOn returned True", b);
        Assert.Single(Regex.Matches(a, @"winnerGraphics\[\d\] \(inactive\)"));
        Assert.Equal(new[] { 2, 2 }, fighters);
        foreach (var output in new[] { a, b })
        {
            // Both ships moved, as each process sees them (read while both float: once one is sunk, it may be gone).
            foreach (var ship in new[] { "Player0_", "Player1_" })
            {
                var places = Regex.Matches(output, $@"Airship@{ship}\.Position returned (.*)");
                Assert.Equal(2, places.Count);
                Assert.NotEqual(places[0].Groups[1].Value, places[1].Groups[1].Value);
            }
            Assert.Contains("[PVPMenu] matchLobbyPanel: ", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
