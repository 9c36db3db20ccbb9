using System;
using System.IO;
using System.Linq;
using Xunit;

// The main menu's jobs, typed into the host as a player would use them: the settings tabs, the how-to-play pages, quitting.
public class MenuJobsTests
{
    static string Run(string saves, params string[] commands) => HostRun.Run(saves, commands);

    static readonly string[] ToMenu = { "frames 600", "key Space", "frames 300" };
    static readonly string[] FirstLaunch = new[] { "call LanguageSelectionMenu OnConfirmSelectLanguage" }.Concat(ToMenu).ToArray();

    static string Value(string option) => $"call OptionGroupList@MAINMENU/{option} get_CurrentValue";
    static string Returned(string option, int value) => $"[host] OptionGroupList@MAINMENU/{option}.get_CurrentValue returned {value}";

    // Each tab's change is applied and kept in PlayerPrefs across a quit and a second start (which, with the language saved,
    // skips the picker); a change left unapplied prompts on leaving its tab and is undone; reset to defaults restores a tab.
    [Fact]
    public void SettingsAreKeptAcrossAQuitAndASecondStart()
    {
        var saves = HostRun.Saves();
        try
        {
            var first = Run(saves, FirstLaunch.Concat(new[]
            {
                "call MainMenuController OpenSettingMenu", "frames 30", "call ConfirmationPanel IsOpen",
                "call SettingMenuPanel@MAINMENU SwitchToGraphic true", "frames 30", "call OptionGroupList@MAINMENU/shadowOption NextOption", "call SettingMenuPanel@MAINMENU Apply",
                "call OptionGroupList@MAINMENU/renderDistanceOption NextOption",
                "call SettingMenuPanel@MAINMENU SwitchToGamePlay true", "frames 30", "call ConfirmationPanel IsOpen", "call ConfirmationPanel OnClickConfirm", "frames 30",
                "call OptionGroupList@MAINMENU/cameraShake NextOption", "call SettingMenuPanel@MAINMENU Apply",
                "call SettingMenuPanel@MAINMENU SwitchToDisplay true", "frames 30", "call OptionGroupList@MAINMENU/vSyncOption NextOption", "call SettingMenuPanel@MAINMENU Apply",
                "call SettingMenuPanel@MAINMENU SwitchToContent true", "frames 30", "call OptionGroupList@MAINMENU/languageOption NextOption", "call SettingMenuPanel@MAINMENU Apply",
                "call SettingMenuPanel@MAINMENU SwitchToKeyBinding true", "frames 30", "call SettingMenuPanel@MAINMENU Back", "frames 30", "quit",
            }).ToArray());
            Assert.DoesNotContain("Exception", first);
            Assert.Equal(new[] { "False", "True" }, first.Split('\n').Where(l => l.Contains("ConfirmationPanel.IsOpen")).Select(l => l.Trim().Split(' ').Last()));

            var second = Run(saves, ToMenu.Concat(new[]
            {
                "call MainMenuController OpenSettingMenu", "frames 30",
                Value("shadowOption"), Value("renderDistanceOption"), Value("cameraShake"), Value("vSyncOption"), Value("languageOption"),
                "call SettingMenuPanel@MAINMENU SwitchToGraphic true", "frames 30", "call SettingMenuPanel@MAINMENU ResetToDefault", Value("shadowOption"), "quit",
            }).ToArray());
            Assert.DoesNotContain("Exception", second);
            foreach (var (option, value) in new[] { ("shadowOption", 2), ("renderDistanceOption", 2), ("cameraShake", 1), ("vSyncOption", 2), ("languageOption", 1), ("shadowOption", 1) })
                Assert.Contains(Returned(option, value), second);
            Assert.Contains("\"selected-locale\": \"zh-Hans\"", File.ReadAllText(Path.Combine(saves, "PlayerPrefs.json")));
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // The how-to-play pages turn one at a time and stop at the first and the last (the hidden page is not among them).
    [Fact]
    public void HelpPagesTurnAndStopAtTheFirstAndTheLast()
    {
        var saves = HostRun.Saves();
        try
        {
            string Shown(string output) => output.Split('\n').Where(l => l.StartsWith("[PersistenceScene] contentGrp/") && !l.Contains("(inactive)")).Select(l => l.Split('/')[1].Split(':')[0]).Single();
            var commands = FirstLaunch.Concat(new[] { "call PersistencePanel OpenHowToPlayPanel", "frames 30", "call HowToPlayPanel OnPrevPage", "list contentGrp/" })
                .Concat(Enumerable.Repeat("call HowToPlayPanel OnNextPage", 2)).Concat(new[] { "list contentGrp/" })
                .Concat(Enumerable.Repeat("call HowToPlayPanel OnNextPage", 4)).Concat(new[] { "list contentGrp/", "call HowToPlayPanel ClosePopup", "frames 30", "quit" }).ToArray();
            var output = Run(saves, commands);
            Assert.DoesNotContain("Exception", output);
            var lists = output.Split("scene MAINMENU").Skip(1).ToArray();
            Assert.Equal(new[] { "011", "021", "221" }, lists.Select(Shown));
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // Quitting from the main menu ends the program: its quit button at once, the menu's exit after a confirmation (a cancel
    // keeps the game running); nothing typed after it runs.
    [Fact]
    public void QuitEndsTheProgram()
    {
        var saves = HostRun.Saves();
        try
        {
            var direct = Run(saves, FirstLaunch.Concat(new[] { "call ApplicationManager Quit", "frames 5", "list MainMenuController" }).ToArray());
            Assert.DoesNotContain("Exception", direct);
            Assert.DoesNotContain("[MAINMENU] MainMenuController", direct);

            var confirmed = Run(saves, ToMenu.Concat(new[]
            {
                "call MainMenuController OnClickExitToDesktop", "call ConfirmationPanel OnClickBack", "frames 5", "list MainMenuController",
                "call MainMenuController OnClickExitToDesktop", "call ConfirmationPanel OnClickConfirm", "frames 5", "list MainMenuController",
            }).ToArray());
            Assert.DoesNotContain("Exception", confirmed);
            Assert.Single(confirmed.Split('\n'), l => l.StartsWith("[MAINMENU] MainMenuController"));
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }
}
