using System.IO;
using System.Linq;
using Xunit;

// The travel jobs from the start, each in a host process of its own, after a new game typed through the career creation.
public class TravelJobsTests
{
    static string Run(params string[] commands)
    {
        var saves = HostRun.Saves();
        try { return HostRun.Run(saves, HostRun.NewGame.Concat(commands).Append("quit").ToArray()); }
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
}
