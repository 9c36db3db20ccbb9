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
    // skips the picker); a change left unapplied prompts on leaving its tab and is undone; a key already used by another action
    // prompts and, confirmed, leaves that action unbound; reset to defaults restores a tab.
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
                "call SettingMenuPanel@MAINMENU SwitchToAudio true", "frames 30", "call OptionGroupBar@MAINMENU/musicBar DecreaseValue",
                "call AudioSettingPanel@MAINMENU SetMusicVolume 25", "call SettingMenuPanel@MAINMENU Apply",
                "call SettingMenuPanel@MAINMENU SwitchToKeyBinding true", "frames 30", "call Button@MAINMENU/bindingPanel/OpenMap/button OnSubmit null", "key C",
                "call ConfirmationPanel IsOpen", "call ConfirmationPanel OnClickConfirm", "call SettingMenuPanel@MAINMENU Apply",
                "call SettingMenuPanel@MAINMENU Back", "frames 30", "quit",
            }).ToArray());
            Assert.DoesNotContain("Exception", first);
            // No prompt on opening; one for the unapplied tab, one for the key already used by the cargo.
            Assert.Equal(new[] { "False", "True", "True" }, first.Split('\n').Where(l => l.Contains("ConfirmationPanel.IsOpen")).Select(l => l.Trim().Split(' ').Last()));

            var second = Run(saves, ToMenu.Concat(new[]
            {
                "call MainMenuController OpenSettingMenu", "frames 30",
                Value("shadowOption"), Value("renderDistanceOption"), Value("cameraShake"), Value("vSyncOption"), Value("languageOption"),
                "call OptionGroupBar@MAINMENU/musicBar get_CurrentValue", "call SettingMenuPanel@MAINMENU SwitchToKeyBinding true", "frames 30",
                "call TextMeshProUGUI@MAINMENU/bindingPanel/OpenMap/text get_text", "call TextMeshProUGUI@MAINMENU/bindingPanel/OpenCargo/text get_text",
                "call SettingMenuPanel@MAINMENU SwitchToGraphic true", "frames 30", "call SettingMenuPanel@MAINMENU ResetToDefault", Value("shadowOption"), "quit",
            }).ToArray());
            Assert.DoesNotContain("Exception", second);
            foreach (var (option, value) in new[] { ("shadowOption", 2), ("renderDistanceOption", 2), ("cameraShake", 1), ("vSyncOption", 2), ("languageOption", 1), ("shadowOption", 1) })
                Assert.Contains(Returned(option, value), second);
            Assert.Contains("[host] OptionGroupBar@MAINMENU/musicBar.get_CurrentValue returned 25", second);
            Assert.Contains("OpenMap/text.get_text returned C [Keyboard]", second);
            Assert.Contains("OpenCargo/text.get_text returned \n", second);
            Assert.Contains("\"selected-locale\": \"zh-Hans\"", File.ReadAllText(Path.Combine(saves, "PlayerPrefs.json")));
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // The key-binding pages, turned on two and left, open again on the first: its neighbours label the arrows, and the next
    // arrow turns to the second page.
    [Fact]
    public void KeyBindingPagesOpenAgainOnTheFirst()
    {
        var saves = HostRun.Saves();
        try
        {
            const string Prev = "call TextMeshProUGUI@MAINMENU/prevText get_text", Next = "call TextMeshProUGUI@MAINMENU/nextText get_text";
            var output = Run(saves, FirstLaunch.Concat(new[]
            {
                "call MainMenuController OpenSettingMenu", "call SettingMenuPanel@MAINMENU SwitchToKeyBinding true", "frames 30",
                "call KeyBindingPanel@MAINMENU SwitchTab true", "call KeyBindingPanel@MAINMENU SwitchTab true", "call SettingMenuPanel@MAINMENU Back", "frames 30",
                "call MainMenuController OpenSettingMenu", "call SettingMenuPanel@MAINMENU SwitchToKeyBinding true", "frames 30", Prev, Next,
                "call KeyBindingPanel@MAINMENU SwitchTab true", Next, "quit",
            }).ToArray());
            Assert.DoesNotContain("Exception", output);
            var labels = output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@MAINMENU/")).Select(l => l.Split(' ').Last()).ToArray();
            Assert.Equal(new[] { "ItemsActivation", "Ship", "Weapons" }, labels);
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // The how-to-play pages turn one at a time and stop at the first and the last (the hidden page is not among them); the
    // next tab shows its first page, the pages turn on from there, and past the last tab its first page shows again.
    [Fact]
    public void HelpPagesTurnAndStopAtTheFirstAndTheLast()
    {
        var saves = HostRun.Saves();
        try
        {
            string Shown(string output) => output.Split('\n').Where(l => l.StartsWith("[PersistenceScene] contentGrp/") && !l.Contains("(inactive)")).Select(l => l.Split('/')[1].Split(':')[0]).Single();
            string[] Turn(string method, int times) => Enumerable.Repeat("call HowToPlayPanel " + method, times).Append("list contentGrp/").ToArray();
            var commands = FirstLaunch.Concat(new[] { "call PersistencePanel OpenHowToPlayPanel", "frames 30" }).Concat(Turn("OnPrevPage", 1)).Concat(Turn("OnNextPage", 2))
                .Concat(Turn("OnNextTab", 1)).Concat(Turn("OnNextTab", 1)).Concat(Turn("OnNextPage", 1)).Concat(Turn("OnNextTab", 1))
                .Concat(Turn("OnNextPage", 5)).Concat(new[] { "call HowToPlayPanel ClosePopup", "frames 30", "quit" }).ToArray();
            var output = Run(saves, commands);
            Assert.DoesNotContain("Exception", output);
            var lists = output.Split("scene MAINMENU").Skip(1).ToArray();
            Assert.Equal(new[] { "011", "021", "111", "211", "221", "211", "224" }, lists.Select(Shown));
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    static readonly string[] OpenTutorials = { "call LanguageSelectionMenu OnConfirmSelectLanguage", "frames 400", "key Space", "frames 200", "call MainMenuController OpenTutorials", "frames 30" };

    static string[] Begin(string lesson) => new[]
    {
        $"call Toggle@{lesson}/selectToggle set_isOn true", $"call TutorialsPanel OnSelectTutorial TutorialLessonPanel@{lesson}", "call Button@beginButton get_interactable",
        "call TutorialsPanel OnBeginTutorialClick", "frames 300", "call TextMeshProUGUI@tutorialHeaderText get_text",
    };

    static string[] Headers(string output) => output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@tutorialHeaderText")).Select(l => l.Split(' ').Last()).ToArray();

    // The combat lesson spawns the player's ship and an enemy, then teaches steering: each step lets through only the input
    // actions it lists (turning is ignored while going forward is taught), aiming then firing (the trigger opens once a gun
    // has held its target, and a shell must hit the enemy), then waits for time to be stopped (another speed doesn't count)
    // and the enemy's information to be opened; done, it is recorded and the quit button returns to the tutorials list.
    [Fact]
    public void TheCombatTutorialRunsItsStepsAndIsRecorded()
    {
        var saves = HostRun.Saves();
        try
        {
            var output = Run(saves, OpenTutorials.Concat(Begin("Combat")).Concat(new[]
            {
                "list Tutorial_Combat] TutorialCombatController/", "key E hold", "frames 30", "key E release", "call Transform@PlayerAirshipTutorial get_rotation",
                "key W hold", "frames 200", "key W release", "call TextMeshProUGUI@tutorialHeaderText get_text",
                "key E hold", "frames 150", "key E release", "call Transform@PlayerAirshipTutorial get_rotation", "call TextMeshProUGUI@tutorialHeaderText get_text",
                "key Space hold", "frames 5", "key Space release", "frames 90", "call TextMeshProUGUI@tutorialHeaderText get_text",
                "key Space hold", "frames 60", "key Space release", "call TextMeshProUGUI@tutorialHeaderText get_text",
                "call SpeedControlPanel SetX2Speed true", "frames 5", "call TextMeshProUGUI@tutorialHeaderText get_text",
                "call SpeedControlPanel SetX0Speed true", "frames 5", "call TextMeshProUGUI@tutorialHeaderText get_text",
                "call TutorialCombatController ShowEnemyShipInformation ShipBattlePanel@enemyPanels[0]", "frames 5",
                "call BaseTutorialController OnQuitToMainMenu", "frames 300", "list scene", "call Toggle@Combat/completeToggle get_isOn", "quit",
            }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("[Tutorial_Combat] TutorialCombatController/PlayerAirshipTutorial:", output);
            Assert.Equal(new[] { "tutorial_combat_forward", "tutorial_combat_turn", "tutorial_combat_fire", "tutorial_combat_fire",
                "tutorial_combat_stoptime", "tutorial_combat_stoptime", "tutorial_combat_enemyinfo" }, Headers(output));
            var rotations = output.Split('\n').Where(l => l.Contains("PlayerAirshipTutorial.get_rotation")).ToArray();
            Assert.EndsWith("returned (0.00000, 0.00000, 0.00000, 1.00000)", rotations[0].Trim());
            Assert.DoesNotContain("returned (0.00000, 0.00000, 0.00000, 1.00000)", rotations[1]);
            Assert.Contains("[host] Toggle@Combat/completeToggle.get_isOn returned True", output);
            Assert.Contains("scene MAINMENU (active)", output);
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // Left half-way (the combat lesson at the turn, the shipyard lesson at the parts), Escape opens the in-game settings, whose
    // exit, confirmed, returns to the tutorials list with the lesson unrecorded.
    [Theory]
    [InlineData("Combat", "tutorial_combat_turn", "key W hold", "frames 200", "key W release")]
    [InlineData("Shipyard", "tutorial_shipyard_parts")]
    public void ATutorialLeftHalfWayByEscapeIsNotRecorded(string lesson, string header, params string[] steps)
    {
        var saves = HostRun.Saves();
        try
        {
            var output = Run(saves, OpenTutorials.Concat(Begin(lesson)).Concat(steps).Concat(new[]
            {
                "call TextMeshProUGUI@tutorialHeaderText get_text", "key Escape", "frames 30", "call PersistencePanel GetFirstPopup",
                "call InGameSideSettingsPanel OnClickExitToMainMenu", "call ConfirmationPanel OnClickConfirm", "frames 300",
                "call TutorialsPanel get_isActiveAndEnabled", $"call Toggle@{lesson}/completeToggle get_isOn", "quit",
            }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains($"[host] TextMeshProUGUI@tutorialHeaderText.get_text returned {header}", output);
            Assert.Contains("[host] PersistencePanel.GetFirstPopup returned inGameSideSettingsPanel (InGameSideSettingsPanel)", output);
            Assert.Contains("[host] TutorialsPanel.get_isActiveAndEnabled returned True", output);
            Assert.Contains($"[host] Toggle@{lesson}/completeToggle.get_isOn returned False", output);
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // The inventory's Nth part (the lesson's cargo lists each part it gives), placed on each cell under the mouse; placing
    // one picks up the next of its kind by itself. The starter grid's cells are 32 units wide around the middle of the screen.
    static string[] Place(int part, params (int x, int y)[] cells) =>
        new[] { $"call Toggle@PartInventoryButton(Clone)/toggle#{part} set_isOn true", "frames 2" }
            .Concat(cells.SelectMany(c => new[] { $"pointer {-48 + 32 * c.x},{-64 + 32 * c.y}", "click", "frames 2" })).ToArray();

    // The shipyard lesson sets up the player's airframe in the editor with the parts to fill its grid in the cargo, then waits
    // for them to be installed, for a colour to be changed with the colour tab (closing the tab unchanged, or opening the
    // officer tab, doesn't count), for the officer tab and for the finished button, which takes the completed ship (the lesson
    // shows no test drive button); done, it is recorded and the quit button returns to the tutorials list.
    [Fact]
    public void TheShipyardTutorialRunsItsStepsAndIsRecorded()
    {
        var saves = HostRun.Saves();
        try
        {
            var exterior = new[] { (0, 0), (0, 1), (0, 3), (0, 4), (3, 0), (3, 1), (3, 3), (3, 4), (1, 4), (2, 4) };
            var output = Run(saves, OpenTutorials.Concat(Begin("Shipyard"))
                .Concat(Place(15, (2, 1))).Concat(Place(14, exterior)).Concat(Place(4, (0, 2), (3, 2))).Concat(Place(2, (1, 1))).Concat(Place(1, (1, 0)))
                .Concat(new[] { "call TextMeshProUGUI@tutorialHeaderText get_text" }).Concat(Place(0, (1, 2))).Concat(new[]
            {
                "pointer 1500,900", "frames 5", "call TextMeshProUGUI@tutorialHeaderText get_text",
                "call Toggle@officerToggle set_isOn true", "frames 5", "call TextMeshProUGUI@tutorialHeaderText get_text",
                "call Toggle@colorPaletteToggle set_isOn true", "call Toggle@colorPaletteToggle set_isOn false", "frames 5", "call TextMeshProUGUI@tutorialHeaderText get_text",
                "call Toggle@colorPaletteToggle set_isOn true", "call ShipyardColorPicker set_Color 0,0,1", "call Toggle@colorPaletteToggle set_isOn false", "frames 5",
                "call TextMeshProUGUI@tutorialHeaderText get_text", "call Toggle@officerToggle set_isOn false", "call Toggle@officerToggle set_isOn true", "frames 5",
                "call TextMeshProUGUI@tutorialHeaderText get_text", "call Button@testDriveButton get_isActiveAndEnabled", "call Button@finishedButton OnSubmit null", "frames 5",
                "call BaseTutorialController OnQuitToMainMenu", "frames 300", "list scene", "call Toggle@Shipyard/completeToggle get_isOn", "quit",
            }).ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("[host] Button@testDriveButton.get_isActiveAndEnabled returned False", output);
            Assert.Equal(new[] { "tutorial_shipyard_parts", "tutorial_shipyard_parts", "tutorial_shipyard_color", "tutorial_shipyard_color", "tutorial_shipyard_color",
                "tutorial_shipyard_officer", "tutorial_shipyard_finish" }, Headers(output));
            Assert.Contains("[host] Toggle@Shipyard/completeToggle.get_isOn returned True", output);
            Assert.Contains("scene MAINMENU (active)", output);
        }
        finally
        {
            if (Directory.Exists(saves)) Directory.Delete(saves, true);
        }
    }

    // Quitting from the main menu ends the program: its quit button at once, the menu's exit after a confirmation (a cancel
    // keeps the game running); nothing typed after it runs. The first launch kept the offered language, so the second start
    // goes past the picker by itself.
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
