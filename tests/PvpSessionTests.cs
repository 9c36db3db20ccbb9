using System.Text.RegularExpressions;
using Xunit;

// Two players on this machine, each in a host process of its own, in one match.
[Collection("Game")]
public class PvpSessionTests
{
    static readonly string[] PvpMenu =
    {
        "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 600", "key Space", "frames 300", "call MainMenuController OnlineGame", "frames 300",
    };

    // A slot of the lobby (team 0's are 0 to 2, team 1's 3 to 5) with a saved loadout's ship.
    static string[] Slot(int slot, string loadout) => new[]
    {
        $"call Button@joinButton#{slot} OnSubmit null", "frames 10", "call Button@addShipButton#0 OnSubmit null", "frames 60",
        $"call \"ShipSlotToggle@{loadout}\" Select", "frames 10", "call LoadoutManagement SelectCurrentShip", "frames 60",
    };

    static readonly string[] Ready = { "frames 30", "call Toggle@readyButton set_isOn true", "call MatchLobbyPanel OnSetReady true", "frames 30" };

    // The first player creates the match, the second joins it by its room code; each takes a slot in a team of its own.
    static void Lobby(HostPair pair, string loadout)
    {
        pair.A.Type(PvpMenu);
        pair.A.Type("call PVPMenuController OnOpenCreateMatch", "frames 60", "call CreateMatchPanel OnCreateMatch", "frames 120", "call TMP_Text@roomCodeText get_text");
        pair.B.Type(PvpMenu);
        pair.A.Wait();
        pair.B.Wait();
        var code = Regex.Match(pair.A.Output, @"roomCodeText\.get_text returned (\w+)").Groups[1].Value;
        pair.B.Type($"call TMP_InputField@matchCodeText set_text {code}", "call PVPMenuController OnJoinGameButton", "frames 60");
        pair.B.Wait();
        pair.A.Type(Slot(0, loadout));
        pair.A.Wait();
        pair.B.Type(Slot(3, loadout));
        pair.B.Wait();
    }

    [Fact]
    public void TwoPlayersInOneLobbyReadyUpAndTheMatchLoads()
    {
        using var pair = new HostPair();
        Lobby(pair, "Title 0");
        pair.A.Type("frames 30", "call LobbyTeamPanel@playerTeams[1] IsTeamHasShip", "call Toggle@readyButton get_interactable");
        pair.A.Type(Ready);
        pair.A.Wait();
        pair.B.Type(Ready);
        pair.B.Wait();
        pair.A.Type("frames 900");
        pair.B.Type("frames 900");
        pair.A.Wait();
        pair.B.Wait();
        var a = pair.A.Quit();
        var b = pair.B.Quit();

        Assert.Contains("playerTeams[1].IsTeamHasShip returned True", a);
        Assert.Contains("readyButton.get_interactable returned True", a);
        Assert.Contains("SceneController.GetCurrentGameMode returned PVP\n", a.Replace("\r", ""));
        Assert.Contains("SceneController.GetCurrentGameMode returned PVP\n", b.Replace("\r", ""));
        Assert.DoesNotContain("Exception", a);
        Assert.DoesNotContain("Exception", b);
    }
}
