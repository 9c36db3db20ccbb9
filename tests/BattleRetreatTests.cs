using System.IO;
using System.Linq;
using Xunit;

// A retreat from a random encounter's battle, from the start in a host process of its own.
public class BattleRetreatTests
{
    // After the intro's warp to the starter port and out of it, the merchant met at random (its fleet a trader, whose AI
    // type flees once the battle is on) is attacked; the captain's Retreat (the tray's third skill) takes the helm and sails
    // away. Past 1000 units from the nearest enemy the game counts the retreat (sooner than the fleeing trader alone
    // would open that gap), shows it in the summary and goes back to TRAVEL.
    [Fact]
    public void ARetreatGetsAwayFromARandomEncounter()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = HostRun.Run(saves, HostRun.NewGame.Concat(new[] { "frames 300", "call MainMenuController BeginNewGame", "frames 300",
                "call TravelController WarpToSilberblum", "frames 900", "call PortController LeavePort", "frames 900",
                "call BattleLocationPoint@Merchant Interaction BATTLE", "frames 600", "call GameManager GetCurrentGameState",
                "action OfficersControl/OfficerSkillSelection1", "action OfficersControl/OfficerSkillSelection3", "action OfficersControl/ActivateSkill",
                "frames 1800", "call TextMeshProUGUI@defeatText get_text", "frames 600", "call SceneController GetCurrentGameMode", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("[host] GameManager.GetCurrentGameState returned GamePlay", output);
            Assert.Contains("[host] TextMeshProUGUI@defeatText.get_text returned battle_summary_retreat", output);
            Assert.Contains("[host] SceneController.GetCurrentGameMode returned TRAVEL", output);
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }
}
