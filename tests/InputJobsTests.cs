using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class InputJobsTests
{
    static readonly string[] MainMenu = { "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 600", "key Space", "frames 300" };

    static string Run(params string[] commands)
    {
        var saves = HostRun.Saves();
        try { return HostRun.Run(saves, commands); }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // Keys reach InputSystemManager's On<Action> handlers through PlayerInput: the console's toggle opens it, a typed line is
    // submitted and answered (a player build registers no command), and the toggle closes it and opens it again (its map stays on
    // when the console's own map is switched off).
    [Fact]
    public void TheDebugConsoleOpensAnswersClosesAndOpensAgainByKeys()
    {
        var output = Run(MainMenu.Concat(new[] {
            "key Backquote", "call DebugConsoleManager get_IsActive", "type help", "key Enter",
            "call TextMeshProUGUI@content/text2 get_text",
            "key Backquote", "call DebugConsoleManager get_IsActive", "key Backquote", "call DebugConsoleManager get_IsActive", "quit" }).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] TextMeshProUGUI@content/text2.get_text returned <color=red>Command \"help\" not found.</color>", output);
        Assert.Equal(new[] { "True", "False", "True" }, Regex.Matches(output, @"get_IsActive returned (\w+)").Select(m => m.Groups[1].Value));
    }

    // A rebind on the main menu's key-binding page moves OpenMap to the key pressed (the page's action reference is the live
    // asset's action, the one PlayerInput listens to); in travel that key toggles the map and the old one doesn't, until the
    // in-game page's reset to defaults gives the map its key back.
    [Fact]
    public void ARebindMovesTheMapToTheNewKeyAndResetToDefaultsRestoresIt()
    {
        var output = Run(MainMenu.Concat(new[] {
            "call MainMenuController OpenSettingMenu", "call SettingMenuPanel@MAINMENU SwitchToKeyBinding true", "frames 30",
            "call Button@MAINMENU/bindingPanel/OpenMap/button OnSubmit null", "key G",
            "call SettingMenuPanel@MAINMENU Apply", "call SettingMenuPanel@MAINMENU Back", "frames 30" })
            .Concat(HostRun.NewGame.Skip(MainMenu.Length)).Concat(new[] {
            "frames 300", "call MainMenuController BeginNewGame", "frames 300",
            "key M", "frames 30", "call WorldMap get_IsShowingWorldmap", "key G", "frames 30", "call WorldMap get_IsShowingWorldmap",
            "key G", "frames 30", "call WorldMap get_IsShowingWorldmap",
            "key Escape", "frames 30", "call InGameSideSettingsPanel OnClickToMainSetting", "call SettingMenuPanel@Persistence SwitchToKeyBinding true",
            "frames 30", "call SettingMenuPanel@Persistence ResetToDefault", "call TextMeshProUGUI@PersistenceScene/bindingPanel/OpenMap/text get_text",
            "key Escape", "frames 30", "key Escape", "frames 30", "key G", "frames 30", "call WorldMap get_IsShowingWorldmap", "key M", "frames 30", "call WorldMap get_IsShowingWorldmap",
            "quit" }).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("OpenMap/text.get_text returned M [Keyboard]", output);
        Assert.Equal(new[] { "False", "True", "False", "False", "True" }, Regex.Matches(output, @"get_IsShowingWorldmap returned (\w+)").Select(m => m.Groups[1].Value));
    }
}
