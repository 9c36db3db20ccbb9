// How the host fills a scene, through the jobs that rest on it (the host in its own process).
using System.IO;
using System.Linq;
using Xunit;

public class SceneFillingTests
{
    static readonly string[] ToMainMenu = { "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 600", "key Space", "frames 300" };

    static string Run(params string[] commands)
    {
        var saves = HostRun.Saves();
        try { return HostRun.Run(saves, ToMainMenu.Concat(commands).ToArray()); }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // Each settings tab takes its transition from its own object (Beside): a tab left untouched closes when the next one opens,
    // with no "not applied" prompt.
    [Fact]
    public void TheSettingsTabsOpenInTurnWithoutTheNotAppliedPrompt()
    {
        var output = Run("call MainMenuController OpenSettingMenu", "frames 30",
            "call SettingMenuPanel@MAINMENU SwitchToGraphic true", "frames 10", "call SettingMenuPanel@MAINMENU SwitchToDisplay true", "frames 10",
            "call SettingMenuPanel@MAINMENU SwitchToAudio true", "frames 10", "call SettingMenuPanel@MAINMENU SwitchToKeyBinding true", "frames 10",
            "call SettingMenuPanel@MAINMENU SwitchToContent true", "frames 10", "call SettingMenuPanel@MAINMENU SwitchToGamePlay true", "frames 10",
            "call GraphicSettingPanel@MAINMENU IsPopupOpen", "call GamePlaySettingPanel@MAINMENU IsPopupOpen", "call ConfirmationPanel IsOpen", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] GraphicSettingPanel@MAINMENU.IsPopupOpen returned False", output);
        Assert.Contains("[host] GamePlaySettingPanel@MAINMENU.IsPopupOpen returned True", output);
        Assert.Contains("[host] ConfirmationPanel.IsOpen returned False", output);
    }

    // A template's parts sit under it, so each copy the game makes has its own: two notices (as a ship transfer's arrival posts
    // them) keep their own texts.
    [Fact]
    public void EachCopyOfATemplateHoldsItsOwnParts()
    {
        var output = Run("call KillFeedManager BroadcastShipTransferredMessage null first", "call KillFeedManager BroadcastShipTransferredMessage null second",
            "frames 2", "call TextMeshProUGUI@KillFeedMessage(Clone)/text get_text", "quit");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] TextMeshProUGUI@KillFeedMessage(Clone)/text.get_text returned first", output);
    }
}
