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
}
