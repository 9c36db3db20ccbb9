using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world that isn't made for threads: tests that make objects run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HostStartTests
{
    // A first launch: the host loads "LanguageSelection" from its scene table and runs frames; the game's own code goes on.
    [Fact]
    public void FirstLaunchLoadsLanguageSelectionAndTheMenuRuns()
    {
        var saves = Path.Combine(Path.GetTempPath(), "host-start-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saves);

        Program.Start(30);

        Assert.True(SceneManager.GetSceneByName("LanguageSelection").isLoaded);
        var menu = Engine.LiveObjects.OfType<LanguageSelectionMenu>().Single();
        Assert.Equal("LanguageSelection", menu.gameObject.scene.name);
        // With no locale saved (a first launch), its Start built the picker: a ToggleGroup on the (placeholder) container.
        Assert.True(PlayerPrefs.HasKey("selected-locale") || menu.container.GetComponent<ToggleGroup>() != null);
        Assert.False(Engine.QuitRequested);
    }

    // The whole start, in a process of its own as `dotnet run --project host` runs it: after the language is confirmed the game
    // loads the persistence scene and the main menu by its own code; a key skips the welcome screen and MainMenuController's
    // AfterSceneTransition marks the main menu transition done. No exception is logged (the game would quit at the first).
    // A launch with a locale saved goes on by itself.
    [Fact]
    public void TheStartReachesTheMainMenuByTheGamesOwnCode()
    {
        var saves = Path.Combine(Path.GetTempPath(), "host-start-" + Guid.NewGuid().ToString("N"));
        try
        {
            var first = RunHost(saves, "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 600", "key Space", "frames 300",
                "call PersistencePanel get_MainMenuTransitioningDone", "list", "quit");
            Assert.DoesNotContain("Exception", first);
            Assert.Contains("scene PersistenceScene", first);
            Assert.Contains("scene MAINMENU (active)", first);
            Assert.Contains("[host] PersistencePanel.get_MainMenuTransitioningDone returned True", first);

            var saved = Path.Combine(saves, "saved");
            Directory.CreateDirectory(saved);
            File.WriteAllText(Path.Combine(saved, "PlayerPrefs.json"), "{ \"strings\": { \"selected-locale\": \"en\" } }");
            var second = RunHost(saved, "frames 600", "key Space", "frames 300", "call PersistencePanel get_MainMenuTransitioningDone", "list", "quit");
            Assert.DoesNotContain("Exception", second);
            Assert.Contains("scene MAINMENU (active)", second);
            Assert.Contains("[host] PersistencePanel.get_MainMenuTransitioningDone returned True", second);
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // A new game typed through the career creation: a nation, a career, the names, and the letter creates the profile and the
    // player's airship from the starter airframe, with no exception logged. (Frames after this load TRAVEL, where the world
    // map needs the scene's partial maps and zoom levels.)
    [Fact]
    public void ANewGameTypedThroughTheCareerCreationMakesThePlayersAirship()
    {
        var saves = Path.Combine(Path.GetTempPath(), "host-start-" + Guid.NewGuid().ToString("N"));
        try
        {
            var output = RunHost(saves, "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 600", "key Space", "frames 300",
                "call MainMenuController NewGame", "frames 120",
                "call Toggle@nationToggles[0] set_isOn true", "call CareerProfileCreation OnNationToggleValueChanged true", "call CareerProfileCreation Next", "frames 120",
                "call Toggle@careerBgToggles[0] set_isOn true", "call CareerProfileCreation OnCareerBgChanged 0", "call CareerProfileCreation Next", "frames 120",
                "call TMP_InputField@firstNameField set_text Ann", "call TMP_InputField@lastNameField set_text Smith", "call TMP_InputField@aliasField set_text Ace",
                "call CareerProfileCreation OnEditName", "call CareerProfileCreation Next",
                "call PlayerAirship GetPlayerShip", "quit");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("[host] PlayerAirship.GetPlayerShip returned Starter Frigate (Airship)", output);
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    static string RunHost(string saves, params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\"") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = saves;
        info.Environment["UNITY_DATA_PATH"] = Application.dataPath;
        using var host = Process.Start(info);
        var error = host.StandardError.ReadToEndAsync();
        foreach (var c in commands) host.StandardInput.WriteLine(c);
        host.StandardInput.Close();
        var output = host.StandardOutput.ReadToEnd();
        Assert.True(host.WaitForExit(120000));
        return output + error.Result;
    }
}
