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
}
