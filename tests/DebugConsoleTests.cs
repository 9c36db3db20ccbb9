using System;
using TMPro;
using UnityEngine;
using Xunit;

// Job 52: the debug console. Its command list is registered only in the editor or a debug build; a
// player build (this one) keeps the console but answers every command as unknown.
[Collection("Game")]
public class DebugConsoleTests : IDisposable
{
    readonly DebugConsoleManager console;
    readonly Transform log;

    public DebugConsoleTests()
    {
        log = Scene.Part<RectTransform>();
        var template = Scene.Part<TextMeshProUGUI>();
        var ui = Scene.Built<DebugConsoleUI>(("content", log), ("textTemplate", template));
        console = Scene.Built<DebugConsoleManager>(("debugConsoleUI", ui));
        Engine.RunFrames(1);
    }

    public void Dispose() => Scene.Clear();

    string LastLine => log.GetChild(log.childCount - 1).GetComponent<TMP_Text>().text;

    [Fact]
    public void APlayerBuildRegistersNoCommandsAndAnswersThemAsUnknown()
    {
        Assert.Empty(console.CommandList);
        console.ExecuteCommand("GodMode 1");
        Assert.Equal("<color=red>Command \"godmode\" not found.</color>", LastLine);
        Assert.False(console.IsPlayerGodMode);
        Assert.Equal("GodMode 1", console.DebugHistory.CommandHistory[^1]);
    }

    [Fact]
    public void ACommandIsFoundWhateverItsCaseAndGetsTheWordsAfterIt()
    {
        string[] got = null;
        console.AddCommand(new DebugCommand("SetPartBreakProb", a => got = a, ""));
        console.ExecuteCommand("SETPARTBREAKPROB 7 x");
        Assert.Equal(new[] { "7", "x" }, got);
        Assert.Throws<ArgumentException>(() => console.AddCommand(new DebugCommand("setpartbreakprob", a => { }, "")));
    }
}
