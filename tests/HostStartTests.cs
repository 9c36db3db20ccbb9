using System;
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
            var first = HostRun.Run(saves, "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 600", "key Space", "frames 300",
                "call PersistencePanel get_MainMenuTransitioningDone", "list", "quit");
            Assert.DoesNotContain("Exception", first);
            Assert.Contains("scene PersistenceScene", first);
            Assert.Contains("scene MAINMENU (active)", first);
            Assert.Contains("[host] PersistencePanel.get_MainMenuTransitioningDone returned True", first);

            var saved = Path.Combine(saves, "saved");
            Directory.CreateDirectory(saved);
            File.WriteAllText(Path.Combine(saved, "PlayerPrefs.json"), "{ \"strings\": { \"selected-locale\": \"en\" } }");
            var second = HostRun.Run(saved, "frames 600", "key Space", "frames 300", "call PersistencePanel get_MainMenuTransitioningDone", "list", "quit");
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
    // player's airship from the starter airframe, with no exception logged. (Frames after this load TRAVEL: TravelJobsTests.)
    [Fact]
    public void ANewGameTypedThroughTheCareerCreationMakesThePlayersAirship()
    {
        var saves = Path.Combine(Path.GetTempPath(), "host-start-" + Guid.NewGuid().ToString("N"));
        try
        {
            var output = HostRun.Run(saves, HostRun.NewGame.Concat(new[] { "call PlayerAirship GetPlayerShip", "quit" }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("[host] PlayerAirship.GetPlayerShip returned Starter Frigate (Airship)", output);
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // A name typed with a letter outside the allowed set (an accented one) loses only that letter when the name fields are
    // filtered; the other fields keep what was typed.
    [Fact]
    public void AnAccentedLetterTypedInANameIsTheOnlyOneTakenOut()
    {
        var saves = Path.Combine(Path.GetTempPath(), "host-start-" + Guid.NewGuid().ToString("N"));
        try
        {
            var names = Array.FindIndex(HostRun.NewGame, c => c.StartsWith("call TMP_InputField@firstNameField"));
            var output = HostRun.Run(saves, HostRun.NewGame.Take(names).Concat(new[]
            {
                "call TMP_InputField@firstNameField set_text Zo\u00eb", "call TMP_InputField@lastNameField set_text Smith", "call CareerProfileCreation OnEditNameEngFilter",
                "call TMP_InputField@firstNameField get_text", "call TMP_InputField@lastNameField get_text", "quit",
            }).ToArray());
            Assert.DoesNotContain("Exception", output);
            var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            Assert.Contains("[host] TMP_InputField@firstNameField.get_text returned Zo", lines);
            Assert.Contains("[host] TMP_InputField@lastNameField.get_text returned Smith", lines);
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }
}
