/*
 * Registers and runs the in-game developer console commands. InitCommands adds each command to
 * DebugConsoleManager.Inst as a DebugCommand holding a typed name, a handler and a help text. The
 * console then calls the handler with the words typed after the name, as a string array. Universal
 * commands mostly flip flags on DebugConsoleManager or adjust rendering, camera, save files and
 * achievements. Gameplay commands change inventory, officers, ships, quests, fleet resources, time
 * and world position through PlayerManager, SceneController and other singletons. Most gameplay
 * handlers first require IsEnableGamePlayCommand, then check their arguments, print red errors and
 * only then change state and mark save data as changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tayx.Graphy;
using UnityEngine;
using Narrative;
using GameData;
using GameData.Item;
using GameData.Officers;
using Fusion;
using Fusion.Sockets;
using PlayerData;
using Inventory = PlayerData.Inventory;
using QuestSystem;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// Apart from the gate flag and two message formats, instances hold no state. Every handler reads
/// and writes game state through singleton instances, so each command depends on those singletons
/// existing at the moment it is typed.
/// </summary>
public class DebugConsoleCommands
{
    /// <summary>
    /// Together with Application.isEditor, this decides whether any command is registered. Nothing
    /// in this class sets it, so outside the editor both registration methods return early and the
    /// console gets none of these commands.
    /// </summary>
    private bool isDebugBuild = false;

    /// <summary>
    /// Composite format for success messages, with {0} a label and {1} a value, wrapped in a
    /// lightblue rich-text tag. For example, ("GodMode", "Off") prints "GodMode : Off" in light
    /// blue.
    /// </summary>
    private readonly string outputTextFormat = "<color=lightblue>{0} : {1}</color>";
    /// <summary>
    /// Printed by gameplay handlers when DebugConsoleManager reports gameplay commands as disabled.
    /// It has no placeholders, so it goes to AddMessageLog as is rather than through string.Format.
    /// </summary>
    private readonly string gamePlayWarningTextFormat = "<color=red>To use this command need to be in game play</color>";

    /// <summary>
    /// Direction argument of the two spawn commands. The typed integer maps by declaration order (0
    /// North, 1 East, 2 South, 3 West), and Enum.IsDefined rejects anything outside 0 to 3 before
    /// the cast.
    /// </summary>
    private enum CardinalDirection
    {
        North, East, South, West
    }

    /// <summary>
    /// Fills the console's command table. Both helpers apply the same editor/debug gate.
    /// Registration order does not affect the help listing, because DisplayHelp sorts by name.
    /// </summary>
    public void InitCommands()
    {
        AddUniversalCommand();
        AddGamePlayCommand();
    }

    private void AddUniversalCommand()
    {
        //Cancel that command registration when is not editor
        if (!Application.isEditor && !isDebugBuild)
        {
            return;
        }

        // Each DebugCommand pairs the name the user types with the handler it runs and the help
        // text that DisplayHelp prints. The typed name and the method name can differ; for
        // example, typing ListDebugStatus runs DisplayHelp.
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ListDebugStatus", DisplayHelp, "Output the status of all debug mode commands whether they are on or off as of the moment the action is called upon"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("BGDebugConsole", BGDebugConsole, "Actively run debug log and allow it to pile up in the background. Users can press Shift+F2 again to bring it up"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("GraphyConsole", ControlGraphyConsole, "Control Graphy Console - [0 - Off][1 - On][2 - Switch to next mode]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ShipPartsPalette", SetShipPartsPalette, "Ship part palette - [0 - Off][1 - On]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ShipViewPartRepairDestroy", SetShipViewPartRepairDestroy, "The mode that allows reducing ship parts integrity to 0 and fills it to max by left/right clicking on ship parts while the ship view is displayed - [0 - Off][1 - On]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("TimeofDayConsole", SetTimeofDayConsole, "TimeofDayConsole - [0 - Off][1 - On]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ObjectIDDisplay", SetObjectIDDisplay, "Make all objects name in the game display as it’s UUID instead of the name - [0 - Off][1 - On]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("CombatDebugOfficer", SetCombatDebugOfficer, "Replace officers in combat with god officers that has all active skills set to full level - [0 - Off][1 - On]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("HideGUI", SetHideGUI, "HideGUI - [0 - Off][1 - On]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("QuickCheat", SetQuickCheat, "Enable disable the high-speed shortcut buttons for cheating in the game - [0 - Off][1 - On]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ClearData", OnClearData, "Clear user data with arguments [0 - RegistryData, 1 - SaveData, 2 - AllData] [0 - Terminate, 1 - Restart, 2 - DoNothing]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("FusionStat", OnFusionStat, "Create object FusionStat"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("SetTargetFps", SetTargetFps, "Set target framerate"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("SetSkybox", SetSkybox, "TBD"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("SetFarClip", SetFarClip, "TBD"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("SetRenderScale", SetRenderScale, "TBD"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ShowMustGoOn", ShowMustGoOn, "Ignore error and continue application - [0 - Off][1 - On]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("SetACH", SetAchievement, "Set achievement key - [key]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ClearACH", ClearAllUserAchievement, "Clear all user's achievements [Steam only]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ShowDps", ShowDps, "show dps"));
    }


    private void AddGamePlayCommand()
    {
        //Cancel that command registration when is not editor
        if (!Application.isEditor && !isDebugBuild)
        {
            return;
        }

        // Gameplay commands are registered whenever the gate passes. Most handlers check
        // IsEnableGamePlayCommand again when run, so these commands appear in the help list even
        // before gameplay starts but refuse to act until it is enabled.
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("AddToTreasury", AddToTreasury, "Add item the treasury - [ItemID] [Amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("RemoveTreasury", RemoveTreasury, "Remove item the treasury - [ItemID] [Amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("CheckTreasury", CheckTreasury, "Check item contained in the treasury - [ItemID] "));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("AddCargo", AddCargo, "Add item the Cargo or Werehouse - [ItemID] [Amount] [Quality] [ShipID&PortID]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("AddOfficer", AddOfficer, "Add player officer - [OfficerID] [Level] [EXP]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("AddOfficersEXP", AddOfficersEXP, "Add player officer - [OfficerID] [EXP]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("AddShip", AddShip, "Add player ship - [ShipID] [OriginId]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("CompleteQuest", CompleteQuest, "Complete quest - [QuestlineID]"));

        DebugConsoleManager.Inst.AddCommand(new DebugCommand("SpawnScriptedEncounter", SpawnScriptedEncounter, "Spawn Scripted Encounter - [EncounterID] [Distance] [0 - North, 1 - East, 2 - South, 3 - West]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("SpawnRandomEncounter", SpawnRandomEncounter, "Spawn Random Encounter - [EncounterID] [Distance] [0 - North, 1 - East, 2 - South, 3 - West]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("PlayerActiveFleet", PlayerActiveFleet, "Set performance player active fleet - [ShipTarget] [PerformanceType] [Value]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("Faction1Fleet", PlayerActiveFleet, "Set performance faction 1 fleet - [ShipTarget] [PerformanceType] [Value]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("Faction2Fleet", Faction2Fleet, "Set performance faction 2 fleet - [ShipTarget] [PerformanceType] [Value]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("Faction3Fleet", Faction3Fleet, "Set performance faction 3 fleet - [ShipTarget] [PerformanceType] [Value]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("WarpToLocation", WarpToLocation, "Instantly move a ship to a location on the world - [PortID or World coordinate]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("TriggerNarration", TriggerNarration, "This suddenly triggers the conversation and its consequences - [ConversationID]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("DebugCamera360", DebugCamera360, "Allow 360 degree free orbit"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("DebugCameraAutoOrbit", DebugCameraAutoOrbit, "Allow camera auto-orbit based on swing speed"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("DebugCameraAutoDolly", DebugCameraAutoDolly, "Allow camera auto-dolly based on scrolling input"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("DebugCameraEject", DebugCameraEject, "Allow Eject Camara for free movement"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("GodMode", GodMode, "Enable ships immunity to damage"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("Money", SetMoney, "Set money amount - [Amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("Online", Online, "Show Online mode"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("StoryMode", StoryMode, "Show story mode"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("UnlockAllAirframe", UnlockAllAirframe, "Unlock All PvP Airframe"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ResetWorldOrigin", ResetWorldOrigin, "Reset world origin to 0"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("UpdateSkyboxOrigin", UpdateSkyboxOrigin, "Update Skybox Origin"));

        DebugConsoleManager.Inst.AddCommand(new DebugCommand("SetPartBreakProb", SetPartBreakProb, "Set part breaking probability percentage - [Percentage] (3 as Default)"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("SetCargoItemBreakProb", SetCargoItemBreakProb, "Set cargo item breaking probability percentage - [Percentage] (5 as Default)"));

        DebugConsoleManager.Inst.AddCommand(new DebugCommand("AddFleetFuel", AddFleetFuel, "Add fleet fuel [amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("TimeJump", TimeJump, "Fast-forward time"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("TimeJumpAdd", TimeJumpAdd, "Fast-forward time"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ReduceAllFleetSupply", ReduceFleetSupply, "Reduce all fleet supply [amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ReduceFuel", ReduceFleetFuel, "Reduce all fleet fuel [amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ReduceMorale", ReduceFleetMorale, "Reduce all fleet morale [amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ReduceAmmo", ReduceFleetAmmo, "Reduce all fleet ammo [amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ReduceMaterial", ReduceFleetMaterial, "Reduce all fleet material [amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ReducePlayerCrew", ReduceFleetPlayerShipCrew, "Reduce player ship's crew [amount]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("CruisingDebug", SetEnableCruisingDebug, "Cruising debug [0 = off 1 = on]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("EnemyInfo", SetEnableEnemyInfo, "enemy info [0 = off 1 = on]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("EnemyFiringArc", SetEnableEnemyFiringArc, "enemy firing arc [0 = off 1 = on]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("AllyFiringArc", SetEnablePlayerFleetFiringArc, "player ally firing arc [0 = off 1 = on]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("ShowAllEscortCommand", ShowAllEscortCommand, "Show all escort command [0 = off 1 = on]"));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("AddCargoList", AddCargoList, ""));
        DebugConsoleManager.Inst.AddCommand(new DebugCommand("AddToVisitPort", UnlockAsVisitedPort, "Unlock port [PortID] as visited port"));
    }

    #region Universal Command
    /// <summary>
    /// Ignores its arguments and writes one line per registered command, ordered alphabetically by
    /// CommandName, with the command's help text as the value.
    /// </summary>
    private void DisplayHelp(string[] args)
    {
        foreach (DebugCommand c in DebugConsoleManager.Inst.CommandList.Values.OrderBy(c => c.CommandName))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, c.CommandName, c.CommandHelp));
        }
    }

    /// <summary>
    /// Forwards to the Graphy overlay: "0" disables it, "1" enables it and "2" cycles its display
    /// mode. Any other first argument matches no case, so nothing changes and nothing is printed.
    /// </summary>
    private void ControlGraphyConsole(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command GraphyConsole needed arguments [0 - Off][1 - On][2 - Switch to next mode]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                GraphyManager.Instance.Disable();
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "GraphyConsole", "Off"));
                break;
            case "1":
                GraphyManager.Instance.Enable();
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "GraphyConsole", "On"));
                break;
            case "2":
                GraphyManager.Instance.ToggleModes();
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "GraphyConsole", "Switch mode"));
                break;
        }

    }

    /// <summary>
    /// Sets the console manager's BackgroundDebug flag from "0" or "1". Other values leave the flag
    /// unchanged and print nothing.
    /// </summary>
    private void BGDebugConsole(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command BGDebugConsole needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                DebugConsoleManager.Inst.BackgroundDebug = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "BGDebugConsole", "Off"));
                break;

            case "1":
                DebugConsoleManager.Inst.BackgroundDebug = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "BGDebugConsole", "On"));
                break;
        }
    }

    /// <summary>
    /// Stores the QuickCheat flag on the console manager and then pushes it to the input system.
    /// </summary>
    private void SetQuickCheat(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command QuickCheat needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                DebugConsoleManager.Inst.QuickCheat = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "QuickCheat", "Off"));
                break;

            case "1":
                DebugConsoleManager.Inst.QuickCheat = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "QuickCheat", "On"));
                break;
        }

        // This runs after the switch whatever the argument was. An unrecognised argument therefore
        // re-applies the current QuickCheat value to the input manager and still refreshes the key
        // binding panel's debug button.
        InputSystemManager.Inst.ActiveQuickCheat(DebugConsoleManager.Inst.QuickCheat);
        KeyBindingPanel.RefreshDebugSettingButton();
    }

    /// <summary>
    /// The argument names the hidden state, so it is inverted before it reaches the visibility
    /// manager. "1" hides the UI by passing false, and "0" shows it by passing true.
    /// </summary>
    private void SetHideGUI(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command HideGUI needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                GlobalUiVisibilityManager.inst.SetGlobalUiVisibility(true);
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "HideGUI", "Off"));
                break;

            case "1":
                GlobalUiVisibilityManager.inst.SetGlobalUiVisibility(false);
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "HideGUI", "On"));
                break;
        }
    }

    /// <summary>
    /// Turns the persistence panel's debug officer skill setting on for "1" and off for "0". Other
    /// values change nothing and print nothing.
    /// </summary>
    private void SetCombatDebugOfficer(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command CombatDebugOfficer needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                PersistencePanel.Inst.SetPlayerDebugOfficerSkill(false);
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "CombatDebugOfficer", "Off"));
                break;

            case "1":
                PersistencePanel.Inst.SetPlayerDebugOfficerSkill(true);
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "CombatDebugOfficer", "On"));
                break;
        }
    }

    /// <summary>
    /// Sets the console manager's ObjectIDDisplay flag from "0" or "1". Other values are ignored
    /// without a message.
    /// </summary>
    private void SetObjectIDDisplay(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ObjectIDDisplay needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                DebugConsoleManager.Inst.ObjectIDDisplay = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ObjectIDDisplay", "Off"));
                break;

            case "1":
                DebugConsoleManager.Inst.ObjectIDDisplay = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ObjectIDDisplay", "On"));
                break;
        }
    }

    /// <summary>
    /// Shows or hides the TimeOfDay console through TimeOfDay.Inst for "1" or "0". Other values are
    /// ignored.
    /// </summary>
    private void SetTimeofDayConsole(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command TimeofDayConsole needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                TimeOfDay.Inst.SetTimeOfDayVisible(false);
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "TimeofDayConsole", "Off"));
                break;

            case "1":
                TimeOfDay.Inst.SetTimeOfDayVisible(true);
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "TimeofDayConsole", "On"));
                break;
        }
    }

    /// <summary>
    /// Sets the ShipViewPartRepairDestroy flag on the console manager for "0" or "1". Other values
    /// leave it as it was.
    /// </summary>
    private void SetShipViewPartRepairDestroy(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ShipViewPartRepairDestroy needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                DebugConsoleManager.Inst.ShipViewPartRepairDestroy = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ShipViewPartRepairDestroy", "Off"));
                break;

            case "1":
                DebugConsoleManager.Inst.ShipViewPartRepairDestroy = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ShipViewPartRepairDestroy", "On"));
                break;
        }
    }

    /// <summary>
    /// Sets the ShipPartsPalette flag on the console manager for "0" or "1". Other values leave it
    /// as it was.
    /// </summary>
    private void SetShipPartsPalette(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ShipPartsPalette needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                DebugConsoleManager.Inst.ShipPartsPalette = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ShipPartsPalette", "Off"));
                break;

            case "1":
                DebugConsoleManager.Inst.ShipPartsPalette = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ShipPartsPalette", "On"));
                break;
        }
    }

    /// <summary>
    /// Takes two arguments: the first chooses what to erase and the second what to do afterwards.
    /// An unrecognised first argument erases and logs nothing, but the second argument is still
    /// acted on, so "9 1" only reloads the scene.
    /// </summary>
    private void OnClearData(string[] args)
    {
        if (args.Length < 2)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ClearData needed arguments [0 - RegistryData, 1 - SaveData, 2 - AllData] [0 - Terminate, 1 - Restart, 2 - DoNothing]</color>");
            return;
        }

        bool deleteSaveData = false;
        bool deletePrefer = false;
        // ToLower leaves digit strings unchanged, and the cases compare exact text, so inputs such
        // as "01" or " 1" match no case.
        switch (args[0].ToLower())
        {
            case "0":
                deletePrefer = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ClearData", "RegistryData"));
                break;
            case "1":
                deleteSaveData = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ClearData", "SaveData"));
                break;
            case "2":
                deleteSaveData = true;
                deletePrefer = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ClearData", "AllData"));
                break;
        }

        // PlayerPrefs.DeleteAll removes every stored preference key for the application. Save then
        // writes that empty state to disk right away instead of at a normal quit.
        if (deletePrefer)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        if (deleteSaveData)
        {
            string deleteFolderPath = "";
            // In the editor, the save folder is resolved relative to the project's Assets folder,
            // two directories up, under Documents/AKA. In a built player it is
            // persistentDataPath/AKA. Only the OSX and Windows editor platforms take the first
            // branch.
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                deleteFolderPath = Application.dataPath + "/../../Documents/AKA";
            }
            else
            {
                deleteFolderPath = Application.persistentDataPath + "/AKA";
            }
            DirectoryInfo _direction = new DirectoryInfo(deleteFolderPath);
            // Deletion is skipped when the folder is absent, so repeating the command does not
            // throw. Delete(true) removes the folder together with all its files and subfolders.
            if (_direction.Exists)
            {
                _direction.Delete(true);
            }
        }

        // Runs after any deletion, so a restart sees the cleared data. "0" calls Application.Quit,
        // which Unity ignores inside the editor. "1" loads PersistenceScene in the default single
        // mode, replacing the loaded scenes. "2" or any other value leaves the application
        // running.
        switch (args[1].ToLower())
        {
            case "0":
                Application.Quit();
                break;
            case "1":
                SceneManager.LoadScene("PersistenceScene");
                break;
            case "2":
                break;
        }
    }

    /// <summary>
    /// Creates a Fusion statistics panel docked to the right, ignoring arguments. The Overlay
    /// canvas draws in screen space, and sorting order 20 places it above overlay canvases with a
    /// lower order.
    /// </summary>
    private void OnFusionStat(string[] args)
    {
        FusionStats instance = FusionStats.Create(null, null, FusionStats.DefaultLayouts.Right);
        instance.CanvasType = FusionStats.StatCanvasTypes.Overlay;
        instance.GetComponentInChildren<Canvas>().sortingOrder = 20;
    }

    /// <summary>
    /// Values below -1 are raised to -1, which Unity treats as the platform default frame rate. For
    /// example, "-30" becomes -1 and "144" requests 144 frames per second. Unparsable text changes
    /// nothing.
    /// </summary>
    private void SetTargetFps(string[] args)
    {
        if (int.TryParse(args[0], out int fps))
        {
            fps = Mathf.Max(fps, -1);
            Application.targetFrameRate = fps;
        }
    }

    /// <summary>
    /// Any integer is squeezed into 0 or 1. A value of 1 or more, such as "5", makes the main
    /// camera clear to the skybox; 0 or less clears to a solid colour.
    /// </summary>
    private void SetSkybox(string[] args)
    {
        if (int.TryParse(args[0], out int skyboxIndex))
        {

            skyboxIndex = Mathf.Clamp(skyboxIndex, 0, 1);
            Camera.main.clearFlags = skyboxIndex == 1 ? CameraClearFlags.Skybox : CameraClearFlags.SolidColor;
        }
    }

    /// <summary>
    /// The parsed value, held in a variable named fps, becomes the main camera's far clip distance.
    /// Values of -1 or lower collapse to -1, which means 50000. For example, "-7" gives 50000 and
    /// "2000" gives 2000.
    /// </summary>
    private void SetFarClip(string[] args)
    {
        if (int.TryParse(args[0], out int fps))
        {
            fps = Mathf.Max(fps, -1);
            Camera.main.farClipPlane = fps == -1 ? 50000 : fps;
        }
    }

    /// <summary>
    /// The scale is clamped to 0.1 to 2 before TimeOfDay applies it, so "3.5" becomes 2 and "0"
    /// becomes 0.1. float.TryParse uses the current culture, so the accepted decimal separator
    /// depends on system settings.
    /// </summary>
    private void SetRenderScale(string[] args)
    {
        if (float.TryParse(args[0], out float value))
        {
            value = Mathf.Clamp(value, 0.1f, 2f);
            TimeOfDay.Inst.SetRenderScale(value);
        }
    }

    /// <summary>
    /// Sets IsShowMustGoOn for "0" or "1" without printing a confirmation. Other values leave it
    /// unchanged.
    /// </summary>
    private void ShowMustGoOn(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ShowMustGoOn needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                DebugConsoleManager.Inst.IsShowMustGoOn = false;
                break;
            case "1":
                DebugConsoleManager.Inst.IsShowMustGoOn = true;
                break;
        }
    }

    #endregion

    #region Gameplay Command
    /// <summary>
    /// Adds treasury items. This requires gameplay to be enabled and an item id and amount to be
    /// given.
    /// </summary>
    private void AddToTreasury(string[] args)
    {

        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 2)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command AddToTreasury needed arguments [ItemID] [Amount]</color>");
            return;
        }

        ItemData itemData = GameItemManager.Inst.GetItemData(args[0]);

        if (itemData == null)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Id</color>");
            return;
        }

        // Only KeyItem and Literature types are accepted here. AddCargo applies the opposite rule,
        // so any item id belongs to exactly one of the two commands.
        if (itemData.Type != ItemTypes.KeyItem && itemData.Type != ItemTypes.Literature)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Type</color>");
            return;
        }

        if (!int.TryParse(args[1], out int amount))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Amount</color>");
            return;
        }

        // The travel controller is fetched before the mode check, but it is only used when the
        // current mode is TRAVEL.
        TravelController travelController = SceneController.Inst.GetGameController<TravelController>();

        // Each unit is a separate Add call at treasury location id 0, so "10" adds ten entries. An
        // amount of zero or less adds nothing, yet success is still logged and the inventory is
        // still marked changed.
        for (int i = 0; i < amount; i++)
        {
            PlayerManager.Inst.Inventory.Add(itemData, Inventory.LOCATION_TYPES.Treasury, 0);
        }

        // After the treasury changes, the active mode's view is refreshed: encounter locations in
        // travel, or facility buildings in port. The mode is read separately for each check, and
        // no refresh happens in any other mode.
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL)
        {
            travelController.RefreshEncounterLocation();
        }
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PORT)
        {
            SceneController.Inst.GetGameController<PortController>().RefreshFacilityBuilding();
        }

        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Treasury Added", itemData.ShortName + " amount : " + args[1]));
        // The inventory is marked changed only after the view refreshes and the log line.
        PlayerManager.Inst.Inventory.SetDataChanged();
    }

    /// <summary>
    /// Mirrors AddToTreasury but removes by item id, with one RemoveKeyItemByID call per requested
    /// unit. The log repeats the amount exactly as typed.
    /// </summary>
    private void RemoveTreasury(string[] args)
    {

        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 2)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command RemoveTreasury needed arguments [ItemID] [Amount]</color>");
            return;
        }

        ItemData itemData = GameItemManager.Inst.GetItemData(args[0]);

        if (itemData == null)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Id</color>");
            return;
        }

        if (itemData.Type != ItemTypes.KeyItem && itemData.Type != ItemTypes.Literature)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Type</color>");
            return;
        }

        if (!int.TryParse(args[1], out int amount))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Amount</color>");
            return;
        }
        // With an amount of zero or less, the loop does not run, but the same refreshes and log
        // still follow.
        for (int i = 0; i < amount; i++)
        {
            PlayerManager.Inst.Inventory.RemoveKeyItemByID(itemData.Id);
        }

        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL)
        {
            SceneController.Inst.GetGameController<TravelController>().RefreshEncounterLocation();
        }
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PORT)
        {
            SceneController.Inst.GetGameController<PortController>().RefreshFacilityBuilding();
        }

        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Treasury Removed", itemData.ShortName + " amount : " + args[1]));
        PlayerManager.Inst.Inventory.SetDataChanged();
    }

    /// <summary>
    /// Reports how many treasury entries match an item id, with the same id and type checks as the
    /// other treasury commands.
    /// </summary>
    private void CheckTreasury(string[] args)
    {

        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        ItemData itemData = GameItemManager.Inst.GetItemData(args[0]);

        if (itemData == null)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Id</color>");
            return;
        }

        if (itemData.Type != ItemTypes.KeyItem && itemData.Type != ItemTypes.Literature)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Type</color>");
            return;
        }


        // Queries the treasury at the active ship's location and keeps entries that are not null
        // and whose Id equals the typed text exactly, which is case-sensitive. Each entry counts
        // as one, matching AddToTreasury's one entry per unit.
        List<Inventory.ItemSaveData> temp = PlayerManager.Inst.Inventory.GetItemInLocation(new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Treasury, PlayerManager.Inst.Profile.ActiveShip)).FindAll(x => x != null && x.Id == args[0]);

        if (temp.Count > 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "found treasury", itemData.Id + "short name: " + itemData.ShortName + " amount : " + temp.Count));
        }
        else
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Treasury doesn't contain this item</color>");
        }
    }

    private void AddCargo(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 2)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command AddCargo needed arguments [ItemID] [Amount] [Optional-Quality] [Optional-PortID/ShipID]</color>");
            return;
        }

        ItemData itemData = GameItemManager.Inst.GetItemData(args[0]);

        if (itemData == null)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Id</color>");
            return;
        }

        if (itemData.Type == ItemTypes.KeyItem || itemData.Type == ItemTypes.Literature)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Type</color>");
            return;
        }

        if (!int.TryParse(args[1], out int amount))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Item Amount</color>");
            return;
        }

        // Quality is typed 1-based and stored 0-based. The value minus one is clamped to 0 through
        // 9 and cast to ItemQuality, so "1" gives the first value, "4" gives index 3, "0" clamps
        // to 0 and "25" clamps to 9.
        ItemQuality quality = ItemQuality.I;

        if (args.Length > 2)
        {
            int tempQ = 0;
            if (!int.TryParse(args[2], out tempQ))
            {
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Quality</color>");
                return;
            }
            quality = (ItemQuality)Mathf.Clamp((tempQ - 1), 0, 9);
        }

        Inventory.LOCATION_TYPES locationType = Inventory.LOCATION_TYPES.Ship;
        int locationId = PlayerManager.Inst.Profile.ActiveShip;

        if (args.Length > 3)
        {
            if (!int.TryParse(args[3], out locationId))
            {
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Location Id</color>");
                return;
            }

            // A location id of 100000 or more addresses a warehouse, with 100000 subtracted to get
            // the port id. Smaller ids are treated as ship ids. For example, "100042" targets
            // warehouse 42, while "250000" becomes 150000 and is rejected.
            if (locationId >= 100000)
            {
                locationType = Inventory.LOCATION_TYPES.Warehouse;
                locationId -= 100000;
                if (locationId > 100000)
                {
                    DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Location Id</color>");
                    return;
                }
            }
        }

        // One Add call per unit, so the inventory gains as many entries as the amount. Zero or
        // negative amounts add nothing but still log success.
        for (int i = 0; i < amount; i++)
        {
            PlayerManager.Inst.Inventory.Add(itemData, locationType, locationId, quality: quality);
        }

        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, locationType.ToString() + " added", itemData.ShortName + " amount : " + args[1] + " quality : " + quality.ToString()));
        // Fleet resources are fetched again after the additions, before the inventory is marked
        // changed.
        PlayerManager.Inst.Airship.FleetResource.FetchAllFleetResources();
        PlayerManager.Inst.Inventory.SetDataChanged();
    }

    /// <summary>
    /// Batch form of AddCargo that reads StreamingAssets/Debug/AddCargoList/&lt;name&gt;.txt, where
    /// name is the first argument without extension. Each non-empty line is either "ItemID Amount"
    /// or just "ItemID", which means one unit. Tokens after the second are ignored.
    /// </summary>
    private void AddCargoList(string[] args)
    {
        string filePath = Application.streamingAssetsPath + "/Debug/AddCargoList/" + args[0] + ".txt";
        string[] lines = File.ReadAllLines(filePath);
        string lineString = "";
        string argsItemID = "";
        string[] splitTextArray = { "" };
        string argsAmount = "";
        for (int i = 0; i < lines.Length; i++)
        {
            lineString = lines[i];
            if (string.IsNullOrEmpty(lineString) == false)
            {
                // The line is split on single spaces, so a doubled space produces an empty token.
                // For example, "itemA  3" yields an empty amount, and AddCargo reports an invalid
                // amount for that line.
                splitTextArray = lineString.Split(' ');

                if (splitTextArray.Length > 1)
                {
                    argsItemID = splitTextArray[0];
                    argsAmount = splitTextArray[1];
                }
                else
                {
                    argsItemID = lineString;
                    argsAmount = "1";
                }

                // Each line goes through the full AddCargo path, including the gameplay check and
                // validation, always with default quality and the active ship. A bad line logs its
                // own error and the loop moves on to the next line.
                AddCargo(new string[] { argsItemID, argsAmount });
            }
        }
    }

    /// <summary>
    /// Adds an officer from its id. The level must be at least 1 and the experience must not be
    /// negative. Placement depends on officer type, any quest line is started, and level and
    /// experience are applied last.
    /// </summary>
    private void AddOfficer(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 3)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command AddOfficer needed arguments [OfficerID] [Level] [EXP]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int officerId))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Officer Id</color>");
            return;
        }

        if (!int.TryParse(args[1], out int level) || level <= 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Officer level</color>");
            return;
        }

        if (!int.TryParse(args[2], out int exp) || exp < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Officer EXP</color>");
            return;
        }

        OfficersData officerData = OfficersManager.Inst.GetOfficerData(officerId);
        OfficerSaveData officerSaveData;
        // VIP officers join the active ship directly and are assigned to the player airship's
        // skill system. The officer tab panel and the narrative manager's ship setup are then
        // rebuilt from that ship's officer list. Every other type goes to the warehouse of the
        // save port.
        if (officerData.OFFICERTYPES == OfficerTypes.VIP)
        {
            officerSaveData = PlayerManager.Inst.Officers.Add(officerData, Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip, false);
            Airship playerAirship = PlayerManager.Inst.Airship.GetPlayerShip();
            playerAirship.OfficerSkillSystem.AssignShipOfficer(officerSaveData);
            PersistencePanel.Inst.OfficerTabsPanel.Init();
            NarrativeManager.Inst.SetupPlayerShip(playerAirship.OfficerSkillSystem.Officers);
        }
        else
        {
            // SavePortID minus 100000 uses the same offset that AddCargo subtracts to turn a
            // warehouse location id into a port id.
            officerSaveData = PlayerManager.Inst.Officers.Add(officerData, Inventory.LOCATION_TYPES.Warehouse, PlayerManager.Inst.Profile.SavePortID - 100000, false);
        }

        // If the officer's data names a quest line, that line is added starting at quest 0. Its
        // notification key is the new officer's UUID, and a GUI notification is raised for the
        // current quest before quest data is marked changed.
        if (string.IsNullOrEmpty(officerData.QuestLineID) == false)
        {
            QuestList questList = QuestManager.Inst.GetQuestListByID(officerData.QuestLineID);
            QuestSaveData questSaveData = PlayerManager.Inst.Quests.AddNewQuestLineData(questList, 0);
            PlayerManager.Inst.Quests.SetQuestNotificationKey(questList.QuestLineID, new List<string> { officerSaveData.UUID });
            GUINotificationManager.Inst.AddOfficerQuestNotify(officerSaveData.UUID, questSaveData.QuestLineID, questSaveData.CurrentQuest);
            PlayerManager.Inst.Quests.SetDataChanged();
        }

        // Level and experience are written only after the officer and any quest exist, using the
        // UUID returned by Add.
        PlayerManager.Inst.Officers.SetOfficerLevelAndEXP(officerSaveData.UUID, level, exp);
        PlayerManager.Inst.Officers.SetDataChanged();

        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Officer added", officerData.Fullname));
    }

    /// <summary>
    /// Gives experience to an officer picked by position in a type-sorted list rather than by id.
    /// It then re-initialises skills on live ships if the level changed.
    /// </summary>
    private void AddOfficersEXP(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 2)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command AddOfficersEXP needed arguments [OfficerIndex] [EXP]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int officerIndex))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Officer Index</color>");
            return;
        }

        if (officerIndex < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Officer Index</color>");
            return;
        }

        if (!int.TryParse(args[1], out int exp) || exp < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Officer EXP</color>");
            return;
        }

        // Maps each save entry to its base data, so the filter, the sort and the final log can
        // read the officer type and name without repeated lookups.
        List<OfficerSaveData> OfficerSaveDataList = PlayerManager.Inst.Officers.GetAllOfficers();
        Dictionary<OfficerSaveData, OfficersData> officersDict = new Dictionary<OfficerSaveData, OfficersData>();
        for (int i = 0; i < OfficerSaveDataList.Count; i++)
        {
            var officersData = OfficersManager.Inst.GetOfficerData(OfficerSaveDataList[i].BaseID);
            if (officersData != null)
            {
                officersDict.Add(OfficerSaveDataList[i], officersData);
            }
        }
        // The index argument counts positions in this list sorted by officer type. Officers with
        // no base data are left out of the lookup used by the sort and of the list.
        OfficerSaveDataList = OfficerSaveDataList.FindAll(x => officersDict.ContainsKey(x));
        // List.Sort is not stable, so officers of the same type have no guaranteed order relative
        // to each other. Index 0 is an officer with the lowest OfficerTypes value.
        OfficerSaveDataList.Sort((b1, b2) => officersDict[b1].OFFICERTYPES.CompareTo(officersDict[b2].OFFICERTYPES));

        if (OfficerSaveDataList.Count <= officerIndex)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Officer Index</color>");
            return;
        }

        OfficerSaveData officerSaveData = OfficerSaveDataList[officerIndex];
        // IncreaseOfficerPoint returns the resulting level. When it differs from CurrentLevel, the
        // matching BaseOfficer on the player ship, and on each escort ship that has one, has its
        // skills re-initialised at that level.
        int level = PlayerManager.Inst.Officers.IncreaseOfficerPoint(officerSaveData.UUID, exp);

        if (officerSaveData.CurrentLevel != level)
        {
            BaseOfficer baseOfficer;
            foreach (var item in PlayerManager.Inst.Airship.GetPlayerShip().OfficerSkillSystem.Officers)
            {
                if (item.UUID == officerSaveData.UUID)
                {
                    baseOfficer = item;
                    baseOfficer.InitOfficerSkill(level);
                    break;
                }
            }

            // An escort pointer whose GetShip returns null is skipped.
            foreach (var item in PlayerManager.Inst.Airship.GetEscortShipsPointer())
            {
                Airship airship = item.GetShip();
                if (airship != null)
                {
                    foreach (var officer in airship.OfficerSkillSystem.Officers)
                    {
                        if (officer.UUID == officerSaveData.UUID)
                        {
                            baseOfficer = officer;
                            baseOfficer.InitOfficerSkill(level);
                            break;
                        }
                    }
                }
            }
        }

        OfficersData officerData = officersDict[officerSaveData];
        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Officer " + officerData.Fullname + "exp added ", "exp" + exp + " up to Level " + level));
        PlayerManager.Inst.Officers.SetDataChanged();
    }

    /// <summary>
    /// Gives the player a ship by id, using the second argument as its origin id.
    /// </summary>
    private void AddShip(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 2)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command AddShip needed arguments [ShipId] [OriginId]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int shipId) || shipId < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Ship Id</color>");
            return;
        }

        // Looking up the ship data first acts as the id check. If the lookup raises
        // IndexOutOfRangeException, the error is reported and nothing is added. The success line
        // is printed before the ship is actually added.
        try
        {
            ShipData shipData = AirshipManager.Inst.GetShipDataByShipId(shipId);
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Ship added", shipData.GetShipName()));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Ship Id</color>");
            return;
        }

        // The origin id is passed on as the raw second argument string. Airship and inventory data
        // are then both marked changed.
        PlayerManager.Inst.Airship.AddNewShipToPlayer(shipId, args[1]);
        PlayerManager.Inst.Airship.SetDataChanged();
        PlayerManager.Inst.Inventory.SetDataChanged();
    }

    /// <summary>
    /// Replaces the player's currency amount with the typed non-negative integer; it does not add
    /// to it.
    /// </summary>
    private void SetMoney(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command SetMoney needed arguments [Money Amount]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int money) || money < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Money amount</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Set money to ", money));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid money input</color>");
            return;
        }

        // The currency is resolved through a fixed store ID. The same amount is pushed to the
        // persistence panel so the display matches before the inventory is marked changed.
        string currencyShopID = "store_SupplyStore_Hub0";
        PlayerManager.Inst.Inventory.SetCurrency(StoreManager.Inst.GetCurrencyByID(currencyShopID), money);
        PersistencePanel.Inst.SetCurrencyAmount(money);
        PlayerManager.Inst.Inventory.SetDataChanged();
    }

    /// <summary>
    /// Triggers the achievement named by the first argument once it has been checked to be present
    /// and non-empty.
    /// </summary>
    private void SetAchievement(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command SetAchievement needed arguments [achievement api key]</color>");
            return;
        }

        if (string.IsNullOrEmpty(args[0]))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command SetAchievement needed arguments [achievement api key]</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Set achievement", args[0]));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid achievement api key input</color>");
            return;
        }

        PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey(args[0]);
    }

    /// <summary>
    /// Clears achievements in three places, in order: the Steam integration, the player's local
    /// achievement data and the account data center's "Achievements" entry. It ignores arguments
    /// and does not check gameplay state.
    /// </summary>
    private void ClearAllUserAchievement(string[] args)
    {
        AirshipStoreManager.Inst.SteamAchievements.ClearAllAchievement();
        PlayerManager.Inst.achievements.Clear();
        AccountDataCenter.Inst.Clear("Achievements");
    }

    /// <summary>
    /// Any integer above zero shows the DPS display, and zero or below hides it. The
    /// null-conditional call does nothing when DebugCanvas.inst is null.
    /// </summary>
    private void  ShowDps(string[] args) {
        if(int.TryParse(args[0], out int value)) {
            DebugCanvas.inst?.ShowDps(value > 0);
        }
    }
    

    /// <summary>
    /// Completes the current quest of a quest line, then refreshes the views that display quest
    /// state.
    /// </summary>
    private void CompleteQuest(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command CompleteQuest needed arguments [QuestlineID]</color>");
            return;
        }

        QuestList questList = QuestManager.Inst.GetQuestListByID(args[0]);
        if (questList == null)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid QuestlineID</color>");
            return;
        }

        QuestSaveData questSaveData = PlayerManager.Inst.Quests.GetQuestSaveByID(questList.QuestLineID);
        // CurrentQuest is the index of the active quest, so a value at or beyond QuestCount means
        // the line is done. For example, with 3 quests, indices 0 to 2 can be completed and 3
        // means finished.
        if (questSaveData.CurrentQuest >= questList.QuestCount())
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Questline already finished</color>");
            return;
        }

        QuestList.Quest quest = questList.GetQuest(questSaveData.CurrentQuest);
        // The completion dialog plays only when the quest's CompleteDialog is not the empty
        // string.
        if (quest.CompleteDialog != string.Empty)
        {
            NarrativeManager.Inst.DisplayConversation(DialogSituationTypes.Quest, quest.CompleteDialog);
        }
        // The quest notification is removed before the quest is marked complete, and quest data is
        // then marked changed.
        PlayerManager.Inst.Quests.RemoveQuestNotify(questList.QuestLineID);
        PlayerManager.Inst.Quests.MarkNewQuestComplete(questList, questSaveData.CurrentQuest);
        PlayerManager.Inst.Quests.SetDataChanged();

        // In travel, encounters and the world-map quest guide are refreshed. In port, facility
        // buildings are refreshed. After that, every QuestPanel active in the hierarchy re-reads
        // quest data.
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL)
        {
            TravelController travelController = SceneController.Inst.GetGameController<TravelController>();
            travelController.RefreshEncounterLocation();
            travelController.ProcessQuestGuideInWorldMap();
        }

        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PORT)
        {
            SceneController.Inst.GetGameController<PortController>().RefreshFacilityBuilding();
        }

        foreach (var questPanel in UnityEngine.Object.FindObjectsOfType<QuestPanel>())
        {
            if (questPanel.gameObject.activeInHierarchy)
            {
                questPanel.RefreshQuestPanel();
            }
        }
    }

    /// <summary>
    /// Places a random encounter near the player during travel. The arguments are a list index, a
    /// distance and a direction number.
    /// </summary>
    private void SpawnRandomEncounter(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 3)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command SpawnEncounter needed arguments [EncounterID] [Distance] [Cardinal Direction]</color>");
            return;
        }

        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Only SpawnEncounter in Travel</color>");
            return;
        }

        if (!int.TryParse(args[0], out int encounterID) || encounterID < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid encounter ID</color>");
            return;
        }

        if (!int.TryParse(args[1], out int distance))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Distance</color>");
            return;
        }

        // The encounter id is a position in RandomEncounterDataList, not an id field. "0" is the
        // first entry, and a value equal to the list count is rejected.
        if (encounterID >= RandomEncounterDataManager.Inst.RandomEncounterDataList.Count)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Encounter ID index out of range</color>");
            return;
        }

        if (!int.TryParse(args[2], out int cardinalDirectionInt))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Cardinal Direction</color>");
            return;
        }

        if (!Enum.IsDefined(typeof(CardinalDirection), cardinalDirectionInt))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Cardinal Direction</color>");
            return;
        }

        // The sign of the distance is dropped, so direction comes only from the cardinal argument.
        // For example, "-300" with 1 places the encounter 300 units east.
        distance = Math.Abs(distance);
        RandomEncounterData randomEncounterData = RandomEncounterDataManager.Inst.RandomEncounterDataList[encounterID];
        SpawnEncounter(randomEncounterData, distance, (CardinalDirection)cardinalDirectionInt);
    }

    /// <summary>
    /// Same flow as SpawnRandomEncounter, but the index refers to ScriptedEncounterDataList.
    /// </summary>
    private void SpawnScriptedEncounter(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 3)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command SpawnEncounter needed arguments [EncounterID] [Distance] [Cardinal Direction]</color>");
            return;
        }

        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Only SpawnEncounter in Travel</color>");
            return;
        }

        if (!int.TryParse(args[0], out int encounterID) || encounterID < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid encounter ID</color>");
            return;
        }

        if (!int.TryParse(args[1], out int distance))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Distance</color>");
            return;
        }

        // As with random encounters, the id is a list position checked against the list count.
        if (encounterID >= ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList.Count)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Encounter ID index out of range</color>");
            return;
        }

        if (!int.TryParse(args[2], out int cardinalDirectionInt))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Cardinal Direction</color>");
            return;
        }

        if (!Enum.IsDefined(typeof(CardinalDirection), cardinalDirectionInt))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Cardinal Direction</color>");
            return;
        }

        distance = Math.Abs(distance);
        ScriptedEncounterData scriptedEncounterData = ScriptedEncounterDataManager.Inst.ScriptedEncounterDataList[encounterID];
        SpawnEncounter(scriptedEncounterData, distance, (CardinalDirection)cardinalDirectionInt);
    }

    /// <summary>
    /// Creates the encounter location, registers it with the travel controller's encounter manager,
    /// and positions it at an offset from the player ship.
    /// </summary>
    private void SpawnEncounter(BaseEncounterData encounterData, int distance, CardinalDirection cardinalDirection)
    {
        var travelController = SceneController.Inst.GetGameController<TravelController>();
        EncounterLocationPoint encounterLocation = travelController.encounterManager.CreateEncounterLocation(encounterData);
        // Locations are registered under encounterData.Encounterid in the dictionary matching
        // their type. Dictionary.Add raises ArgumentException if that key already exists, which
        // stops the method before the location is positioned. Locations of other types are not
        // registered.
        if (encounterLocation.Type == AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER)
        {
            travelController.encounterManager.ScriptedEncounterLocations.Add(encounterData.Encounterid, encounterLocation);
        }
        if (encounterLocation.Type == AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER)
        {
            travelController.encounterManager.RandomEncounterLocations.Add(encounterData.Encounterid, encounterLocation);
        }

        // The 2D direction is mapped onto the ground plane, with its x as world X and its y as
        // world Z, so north is +Z and east is +X.
        Vector2 direction = new Vector2();
        switch (cardinalDirection)
        {
            case CardinalDirection.North:
                direction = Vector2.up;
                break;
            case CardinalDirection.East:
                direction = Vector2.right;
                break;
            case CardinalDirection.South:
                direction = Vector2.down;
                break;
            case CardinalDirection.West:
                direction = Vector2.left;
                break;
        }
        // Scaling the unit vector gives the offset. For example, East with distance 500 yields
        // (500, 0), applied below as (500, 0, 0) from the player ship's position.
        direction *= distance;

        // The scene-space point is converted through WorldOriginManager into WorldCoords, the form
        // that SetWorldCoordOriginPosition takes.
        WorldCoords posOnWorldmap = WorldOriginManager.GetWorldCoordsFromScenePos(
            PlayerManager.Inst.Airship.GetPlayerShip().Position() +
            new Vector3(direction.x, 0, direction.y));

        encounterLocation.SetWorldCoordOriginPosition(posOnWorldmap);
        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Encounter spawned", encounterLocation.LocationName));
    }

    /// <summary>
    /// Requires three arguments, but the change is applied to the player ship only. args[1] is the
    /// performance name and args[2] the value.
    /// </summary>
    private void PlayerActiveFleet(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }
        if (args.Length < 3)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command PlayerActiveFleet needed arguments [ShipTarget] [PerformanceType] [Value]</color>");
            return;
        }

        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        SetShipParameter(playerShip, args[1], args[2]);
    }

    /// <summary>
    /// Only works in battle. It targets BlackFaction ships chosen through GetTargetAirship. An
    /// unmatched target logs an error and the loop then changes nothing. If GameManager.inst is
    /// null, nothing happens and nothing is printed.
    /// </summary>
    private void Faction2Fleet(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.BATTLE)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Only set performance in Battle</color>");
            return;
        }

        if (args.Length < 3)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command PlayerActiveFleet needed arguments [ShipTarget] [PerformanceType] [Value]</color>");
            return;
        }

        if (GameManager.inst != null)
        {
            List<Airship> factionShipList = GameManager.inst.GetShipByFaction(Faction.BlackFaction);
            List<Airship> targetAirship = GetTargetAirship(factionShipList, args[0]);
            if (targetAirship.Count == 0)
            {
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Faction2Fleet " + args[0] + " invalid</color>");
            }
            foreach (var ship in targetAirship)
            {
                SetShipParameter(ship, args[1], args[2]);
            }
        }
    }

    /// <summary>
    /// Registered as a command but only prints that it is unavailable.
    /// </summary>
    private void Faction3Fleet(string[] args)
    {
        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Faction3Fleet command is not available</color>");
    }

    /// <summary>
    /// Resolves a case-insensitive target word into ships from the faction list. "allships" returns
    /// the list itself, "flagship" its first ship, and "escortN" the ship at index N-1. For
    /// example, "escort2" gives index 1, so "escort1" is the same ship as "flagship". Any other
    /// word gives an empty list.
    /// </summary>
    private List<Airship> GetTargetAirship(List<Airship> factionShips, string targetString)
    {
        targetString = targetString.ToLower();
        if (targetString == "allships")
        {
            return factionShips;
        }
        else
        {
            List<Airship> targetAirship = new List<Airship>();
            if (targetString == "flagship")
            {
                targetAirship.Add(factionShips[0]);
            }
            else if (targetString.Contains("escort"))
            {
                // Replace removes every "escort" occurrence, and the rest must parse as an
                // integer. For example, "escortx" fails parsing and "escort0" fails the bounds
                // check, and both give an empty list.
                if (int.TryParse(targetString.Replace("escort", string.Empty), out int offset))
                {
                    if (offset - 1 < factionShips.Count && offset - 1 >= 0)
                    {
                        targetAirship.Add(factionShips[offset - 1]);
                    }
                }
            }

            return targetAirship;
        }
    }

    /// <summary>
    /// Applies one performance value to one airship. The value is a plain number, a percentage, or
    /// "full".
    /// </summary>
    private void SetShipParameter(Airship targetAirship, string performance, string value)
    {

        bool isPercentage = false;

        // "full" is shorthand for 100 percent and goes through the percentage path below.
        if (value.ToLower() == "full")
        {
            value = "100%";
        }

        float number;
        // A "%" anywhere in the value marks it as a fraction. The "%" is stripped, the number is
        // divided by 100, and isPercentage is passed on. For example, "50%" becomes 0.5 with true,
        // and "50" stays 50 with false.
        if (value.Contains("%"))
        {
            isPercentage = true;
            if (!float.TryParse(value.Replace("%", ""), out number))
            {
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid value</color>");
                return;
            }
            number = number / 100f;
        }
        else if (!float.TryParse(value, out number))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid value</color>");
            return;
        }

        switch (performance.ToLower())
        {
            case "integrity":
                targetAirship.PartSystem.SetAllPartIntegrity(number, isPercentage);
                break;
            case "shield":
                targetAirship.ResourceSystem.SetShield(number, isPercentage);
                break;
            case "ammo":
                targetAirship.ResourceSystem.SetAmmo(number, isPercentage);
                break;
            case "power":
                targetAirship.ResourceSystem.SetPower(number, isPercentage);
                break;
            case "crew":
                targetAirship.ResourceSystem.SetCrew(number, isPercentage);
                break;
            case "morale":
                targetAirship.ResourceSystem.SetMorale(number, isPercentage);
                break;
            case "fuel":
                if (isPercentage)
                {
                    PlayerManager.Inst.Airship.FleetResource.SetFuel((int)(PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.TotalCrewCapacity * number));
                }
                else
                {
                    PlayerManager.Inst.Airship.FleetResource.SetFuel((int)number);
                }
                break;
            // Unknown performance names log an error and return before the success line.
            default:
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid performance type</color>");
                return;
        }

        // The log shows the value string as typed (or "100%" for "full"), not the parsed number.
        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, targetAirship.name + " set " + performance, value));
    }

    /// <summary>
    /// Moves the player ship during travel, either to a port's stored location or to a typed world
    /// coordinate.
    /// </summary>
    private void WarpToLocation(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Only WarpToLocation in Travel</color>");
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command WarpToLocation needed arguments [PortID or World coordinate]</color>");
            return;
        }

        List<float> locationData = new List<float>();

        // An integer argument is tried as a port ID first. An unknown port logs an error and
        // returns.
        if (int.TryParse(args[0], out int locationID))
        {
            locationData = PortsTravelDataManager.Inst.GetLocationByID(locationID);
            if (locationData == null)
            {
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Port Location Id not found</color>");
                return;
            }
        }

        // With no port data, the argument must be six comma-separated floats, such as
        // "1,2,3,4,5,6", which go to the WorldCoords constructor in that order. A plain integer
        // splits into one piece and fails the count check.
        if (locationData.Count == 0)
        {
            string[] world = args[0].Split(char.Parse(","), StringSplitOptions.None);

            if (world.Count() != 6)
            {
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Location parameter</color>");
                return;
            }

            for (int i = 0; i < world.Length; i++)
            {
                if (float.TryParse(world[i], out float result))
                {
                    locationData.Add(result);
                }
                else
                {
                    DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Location parameter</color>");
                    return;
                }
            }
        }

        if (locationData != null)
        {
            Airship playerAirship = PlayerManager.Inst.Airship.GetPlayerShip();
            WorldCoords worldPos = new WorldCoords(locationData);
            // The WorldCoords are converted to a scene position before the ship is moved.
            playerAirship.SetPosition(WorldOriginManager.GetScenePosFromWorldCoords(worldPos));
        }
        else
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Location parameter</color>");
            return;
        }
    }

    /// <summary>
    /// Finds the folder under StreamingAssets/Dialogues that holds a JSON file named after the
    /// conversation ID, then displays that conversation.
    /// </summary>
    private void TriggerNarration(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command TriggerNarration needed arguments [ConversationID]</color>");
            return;
        }

        string narrationsPath = Application.streamingAssetsPath + "/Dialogues/";
        DirectoryInfo narrationsDir = new DirectoryInfo(narrationsPath);
        string narrationPath = FindFilePathInDirectories(narrationsDir, args[0]);

        // FindFilePathInDirectories returns string.Empty when no folder matches, which is reported
        // here without changing anything.
        if (narrationPath == string.Empty)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Conversation not found</color>");
            return;
        }

        // The found folder becomes a URI path with the Dialogues root text removed, leaving a path
        // relative to that root. "/" is appended before it is passed with the conversation ID.
        narrationPath = new Uri(narrationPath).AbsolutePath.Replace(narrationsPath, string.Empty);
        NarrativeManager.Inst.DisplayConversation(narrationPath + "/", args[0]);
    }

    /// <summary>
    /// Depth-first search that returns the full path of the first directory holding a matching
    /// file, or string.Empty. Only subdirectories of the starting directory are examined. A
    /// subdirectory's own children are searched before its own files.
    /// </summary>
    private string FindFilePathInDirectories(DirectoryInfo directoryInfo, string fileName)
    {
        string filePath = string.Empty;

        foreach (var directory in directoryInfo.GetDirectories())
        {
            if (directory.GetDirectories().Length != 0)
            {
                filePath = FindFilePathInDirectories(directory, fileName);
                if (filePath != string.Empty)
                {
                    return filePath;
                }
            }
            if (directory.GetFiles().Length != 0)
            {
                // The pattern "*.json*" also matches names such as "a.json.meta".
                // GetFileNameWithoutExtension strips only the last extension, so "intro.json"
                // matches "intro" while "intro.json.meta" yields "intro.json" and does not.
                var temp = directory.GetFiles("*.json*");
                foreach (var file in temp)
                {
                    if (Path.GetFileNameWithoutExtension(file.Name) == fileName)
                    {
                        return directory.FullName;
                    }
                }
            }
        }

        return filePath;
    }

    /// <summary>
    /// Needs exactly one argument. 0 or 1 set a static field on AAFreeCamera, which every instance
    /// of that class shares. Other integers log an error.
    /// </summary>
    private void DebugCamera360(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length != 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command DebugCamera360 needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int switchMode))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
            return;
        }

        switch (switchMode)
        {
            case 0:
                AAFreeCamera.debugCamera360 = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "DebugCamera360", "Off"));
                break;
            case 1:
                AAFreeCamera.debugCamera360 = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "DebugCamera360", "On"));
                break;
            default:
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
                break;
        }
    }

    /// <summary>
    /// Same shape as DebugCamera360, but sets AAFreeCamera's static auto-orbit flag.
    /// </summary>
    private void DebugCameraAutoOrbit(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length != 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command DebugCameraAutoOrbit needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int switchMode))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
            return;
        }

        switch (switchMode)
        {
            case 0:
                AAFreeCamera.debugCameraAutoOrbit = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "DebugCameraAutoOrbit", "Off"));
                break;
            case 1:
                AAFreeCamera.debugCameraAutoOrbit = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "DebugCameraAutoOrbit", "On"));
                break;
            default:
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
                break;
        }
    }

    /// <summary>
    /// Same shape as DebugCamera360, but sets AAFreeCamera's static auto-dolly flag.
    /// </summary>
    private void DebugCameraAutoDolly(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length != 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command DebugCameraAutoDolly needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int switchMode))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
            return;
        }

        switch (switchMode)
        {
            case 0:
                AAFreeCamera.debugCameraAutoDolly = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "DebugCameraAutoDolly", "Off"));
                break;
            case 1:
                AAFreeCamera.debugCameraAutoDolly = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "DebugCameraAutoDolly", "On"));
                break;
            default:
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
                break;
        }
    }

    /// <summary>
    /// Any positive integer both turns eject mode on and sets its move speed, for example "20".
    /// Zero or a negative value stores -1, which this handler reports as off.
    /// </summary>
    private void DebugCameraEject(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length != 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command DebugCameraEject needed arguments [0 - Off][> 0 - MoveSpeed]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int switchMode))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
            return;
        }
        if (switchMode > 0)
        {
            AAFreeCamera.debugCameraEjectMoveSpeed = switchMode;
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "DebugCameraEject", switchMode.ToString()));
        }
        else
        {
            AAFreeCamera.debugCameraEjectMoveSpeed = -1;
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "DebugCameraEject", "Off"));
        }
    }

    /// <summary>
    /// Sets damage immunity for player and enemy ships from a mode number, then applies it to the
    /// ships that exist now.
    /// </summary>
    private void GodMode(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length != 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command GodMode needed arguments [0 - Off][1 - Player Ship][2 - Enemy Ship][3 - All Ship]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int mode))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
            return;
        }

        // Modes 1 and 2 set only their own flag and do not clear the other. Running "1" then "2"
        // leaves both sides protected; only "0" clears both.
        switch (mode)
        {
            case 0:
                DebugConsoleManager.Inst.IsPlayerGodMode = false;
                DebugConsoleManager.Inst.IsEnemyGodMode = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "GodMode", "Off"));
                break;
            case 1:
                DebugConsoleManager.Inst.IsPlayerGodMode = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "GodMode player", "On"));
                break;
            case 2:
                DebugConsoleManager.Inst.IsEnemyGodMode = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "GodMode hostile", "On"));
                break;
            case 3:
                DebugConsoleManager.Inst.IsPlayerGodMode = true;
                DebugConsoleManager.Inst.IsEnemyGodMode = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "GodMode all ship", "On"));
                break;
            default:
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
                return;
        }

        // The flags are pushed to the player ship and to every enemy ship GameManager currently
        // returns. Invalid modes return earlier, so nothing is re-applied for them.
        Airship playerAirship = PlayerManager.Inst.Airship.GetPlayerShip();
        if (playerAirship != null)
        {
            playerAirship.SetGodMode(DebugConsoleManager.Inst.IsPlayerGodMode);
        }

        if (GameManager.inst != null)
        {
            foreach (Airship enemyShip in GameManager.inst.GetEnemyShips())
            {
                enemyShip.SetGodMode(DebugConsoleManager.Inst.IsEnemyGodMode);
            }
        }
    }

    /// <summary>
    /// Sets the online mode flag to true, ignoring arguments. The main menu refreshes its online
    /// menu only if it is the current mode.
    /// </summary>
    private void Online(string[] args)
    {
        DebugConsoleManager.Inst.IsOpenOnlineMode = true;
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.MAINMENU)
        {
            SceneController.Inst.GetGameController<MainMenuController>().RefreshOnlineMenu();
        }
    }

    /// <summary>
    /// Sets the story mode unlock flag for 0 or 1. Other integers change nothing and print nothing.
    /// </summary>
    private void StoryMode(string[] args)
    {
        if (args.Length != 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command StoryMode needed arguments [0 - Off] [1 - On]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int mode))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
            return;
        }

        switch (mode)
        {
            case 0:
                DebugConsoleManager.Inst.IsUnlockedStoryMode = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "StoryMode", "Off"));
                break;
            case 1:
                DebugConsoleManager.Inst.IsUnlockedStoryMode = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "StoryMode", "On"));
                break;
            default:
                break;
        }

        // The main menu is refreshed even after an unlisted integer, so it re-reads the unchanged
        // flag.
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.MAINMENU)
        {
            SceneController.Inst.GetGameController<MainMenuController>().RefreshStoryMode();
        }
    }

    /// <summary>
    /// Sets the airframe unlock flag for 0 or 1, without any refresh. Other integers change
    /// nothing.
    /// </summary>
    private void UnlockAllAirframe(string[] args)
    {
        if (args.Length != 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command UnlockAllAirframe needed arguments [0 - Off] [1 - On]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int mode))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
            return;
        }

        switch (mode)
        {
            case 0:
                DebugConsoleManager.Inst.IsUnlockedAirframe = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "UnlockAllAirframe", "Off"));
                break;
            case 1:
                DebugConsoleManager.Inst.IsUnlockedAirframe = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "UnlockAllAirframe", "On"));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ignores arguments and asks WorldOriginManager to force its position move.
    /// </summary>
    private void ResetWorldOrigin(string[] args)
    {
        WorldOriginManager.Inst.ForceMovePosition();
    }

    /// <summary>
    /// Ignores arguments and calls WorldOriginManager's static skybox origin update.
    /// </summary>
    private void UpdateSkyboxOrigin(string[] args)
    {
        WorldOriginManager.UpdateSkyboxOrigin();
    }

    /// <summary>
    /// Stores the integer percentage on the inventory's part-breaking field. Only negative values
    /// are rejected, so a value such as 150 is stored as typed.
    /// </summary>
    private void SetPartBreakProb(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command SetPartBreakProb needed arguments [Probability Percentage]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int prob) || prob < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Probability Percentage</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Set Part Breaking Probability Percentage to ", prob));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Probability Percentage input</color>");
            return;
        }

        PlayerManager.Inst.Inventory.partBreakProb = prob;
    }

    /// <summary>
    /// Same as SetPartBreakProb, but writes the inventory's cargo-item-breaking field.
    /// </summary>
    private void SetCargoItemBreakProb(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command SetCargoItemBreakProb needed arguments [Probability Percentage]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int prob) || prob < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Probability Percentage</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Set Cargo Item Breaking Probability Percentage to ", prob));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Probability Percentage input</color>");
            return;
        }

        PlayerManager.Inst.Inventory.cargoItemBreakProb = prob;
    }

    /// <summary>
    /// Adds a non-negative amount of fuel to the player's fleet resources. Zero is accepted and
    /// passed on.
    /// </summary>
    private void AddFleetFuel(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command AddFleetFuel needed arguments [Amount]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int amount) || amount < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid fuel amount input</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Add fleet fuel amount: ", amount));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid fuel amount input</color>");
            return;
        }

        PlayerManager.Inst.Airship.FleetResource.AddFuel(amount);
    }

    /// <summary>
    /// Jumps the game clock to a given hour and minute. It does not check gameplay state. The hour
    /// only has to be non-negative; the minute must be 0 to 59.
    /// </summary>
    private void TimeJump(string[] args)
    {
        if (args.Length != 2)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Need exact 2 arguments represent time to set (game time) ==> [HH] [MM]</color>");
            return;
        }

        // get hour argument
        if (!int.TryParse(args[0], out int hour) || hour < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Argument</color>");
            return;
        }

        // get minute argument
        if (!int.TryParse(args[1], out int minute) || minute < 0 || minute >= 60)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Argument</color>");
            return;
        }

        // ServerTime reports completion through this callback, which logs "time jump finished".
        // The "fast forward" line below is logged once TimeJump returns.
        ServerTime.Inst.TimeJump(hour, minute, () =>
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("time jump finished");
        });

        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog($"fast forward time to {hour}:{minute}");
    }

    /// <summary>
    /// Moves the clock forward by a duration instead of to a time of day. It uses the same argument
    /// rules as TimeJump.
    /// </summary>
    private void TimeJumpAdd(string[] args)
    {
        if (args.Length != 2)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Need exact 2 arguments represent time to add (game time) ==> [HH] [MM]</color>");
            return;
        }

        // get hour argument
        if (!int.TryParse(args[0], out int hour) || hour < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Argument</color>");
            return;
        }

        // get minute argument
        if (!int.TryParse(args[1], out int minute) || minute < 0 || minute >= 60)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Argument</color>");
            return;
        }

        // Hours are not capped, and TimeSpan carries them into days. For example, "30 15" becomes
        // 1 day, 6 hours and 15 minutes.
        TimeSpan timeSpan = new TimeSpan(hour, minute, 0);

        ServerTime.Inst.TimeJump(timeSpan, () =>
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("time jump finished");
        });

        DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog($"fast forward time to {hour}:{minute}");
    }

    /// <summary>
    /// Removes the same amount from several resources at once.
    /// </summary>
    private void ReduceFleetSupply(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ReduceFleetSupply needed arguments [Amount]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int amount) || amount < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid supply amount input</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ReduceFleetSupply amount: ", amount));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid supply amount input</color>");
            return;
        }

        // The amount is taken from five resources: fleet fuel, ammo and material, plus morale and
        // crew on the player ship alone. For example, "10" removes 10 of each.
        PlayerManager.Inst.Airship.FleetResource.ConsumeFuel(amount);
        PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.ConsumeMorale(amount);
        PlayerManager.Inst.Airship.FleetResource.ConsumeAmmo(amount);
        PlayerManager.Inst.Airship.FleetResource.ConsumeMaterial(amount);
        PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.RemoveCrew(amount);
    }

    /// <summary>
    /// Consumes the given non-negative amount of fleet fuel.
    /// </summary>
    private void ReduceFleetFuel(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ReduceFleetFuel needed arguments [Amount]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int amount) || amount < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid fuel amount input</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ReduceFleetFuel amount: ", amount));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid fuel amount input</color>");
            return;
        }

        PlayerManager.Inst.Airship.FleetResource.ConsumeFuel(amount);
    }

    /// <summary>
    /// Reduces morale on the player ship only, not on escorts.
    /// </summary>
    private void ReduceFleetMorale(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ReduceFleetMorale needed arguments [Amount]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int amount) || amount < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid morale amount input</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ReduceFleetMorale amount: ", amount));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid morale amount input</color>");
            return;
        }

        PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.ConsumeMorale(amount);
    }

    /// <summary>
    /// Consumes the given amount of fleet ammo.
    /// </summary>
    private void ReduceFleetAmmo(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ReduceFleetAmmo needed arguments [Amount]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int amount) || amount < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid ammo amount input</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ReduceFleetAmmo amount: ", amount));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid ammo amount input</color>");
            return;
        }

        PlayerManager.Inst.Airship.FleetResource.ConsumeAmmo(amount);
    }

    /// <summary>
    /// Consumes the given amount of fleet material.
    /// </summary>
    private void ReduceFleetMaterial(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ReduceFleetMaterial needed arguments [Amount]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int amount) || amount < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid material amount input</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ReduceFleetMaterial amount: ", amount));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid material amount input</color>");
            return;
        }

        PlayerManager.Inst.Airship.FleetResource.ConsumeMaterial(amount);
    }

    /// <summary>
    /// Removes the given number of crew from the player ship only.
    /// </summary>
    private void ReduceFleetPlayerShipCrew(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ReduceFleetPlayerShipCrew needed arguments [Amount]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int amount) || amount < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid crew amount input</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ReduceFleetPlayerShipCrew amount: ", amount));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid crew amount input</color>");
            return;
        }

        PlayerManager.Inst.Airship.GetPlayerShip().ResourceSystem.RemoveCrew(amount);
    }

    /// <summary>
    /// Sets the CruisingDebug flag from "0" or "1".
    /// </summary>
    private void SetEnableCruisingDebug(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command Enable cruising debug needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                DebugConsoleManager.Inst.CruisingDebug = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Cruising debug", "Off"));
                // Turning the flag off also clears the floating text the navigation manager shows
                // over the player fleet.
                AINavManager.Inst.ClearPlayerFleetFloatingText();
                break;

            case "1":
                DebugConsoleManager.Inst.CruisingDebug = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Cruising debug", "On"));
                break;
        }
    }

    /// <summary>
    /// Toggles whether enemy ship info in the battle UI can be interacted with. This reaches
    /// GameManager.inst.BattleUi directly.
    /// </summary>
    private void SetEnableEnemyInfo(string[] args)
    {
        if (args.Length == 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command Enable enemy info debug needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0])
        {
            case "0":
                GameManager.inst.BattleUi.EnableEnemyShipsInfoInteractable(false);
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "enemy info debug", "Off"));
                break;

            case "1":
                GameManager.inst.BattleUi.EnableEnemyShipsInfoInteractable(true);
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "enemy info", "On"));
                break;
        }

    }

    /// <summary>
    /// Shows or hides the enemy fleet's firing arcs through FiringArcManager for "1" or "0".
    /// </summary>
    private void SetEnableEnemyFiringArc(string[] args) {
        if (args.Length == 0) {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command Enable enemy firing arc debug needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0]) {
            case "0":
                FiringArcManager.inst.DisableEnemyFleetFiringArc();
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "enemy firing arc debug", "Off"));
                break;

            case "1":
                FiringArcManager.inst.ShowEnemyFleetFiringArc();
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "enemy firing arc debug", "On"));
                break;
        }
    }

    /// <summary>
    /// Shows or hides the player fleet's firing arcs through FiringArcManager for "1" or "0".
    /// </summary>
    private void SetEnablePlayerFleetFiringArc(string[] args) {
        if (args.Length == 0) {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command Enable player firing arc debug needed arguments [0 - Off][1 - On]</color>");
            return;
        }

        switch (args[0]) {
            case "0":
                FiringArcManager.inst.DisablePlayerFleetFiringArc();
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "player firing arc debug", "Off"));
                break;

            case "1":
                FiringArcManager.inst.EneblePlayerFleetFiringArc();
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "player firing arc debug", "On"));
                break;
        }
    }
    /// <summary>
    /// Sets the flag that shows every escort command for 0 or 1.
    /// </summary>
    private void ShowAllEscortCommand(string[] args)
    {
        if (args.Length != 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command ShowAllEscortCommand needed arguments [0 - Off] [1 - On]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int mode))
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid parameter</color>");
            return;
        }

        switch (mode)
        {
            case 0:
                DebugConsoleManager.Inst.IsShowAllEscordCommand = false;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ShowAllEscortCommand", "Off"));
                break;
            case 1:
                DebugConsoleManager.Inst.IsShowAllEscordCommand = true;
                DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "ShowAllEscortCommand", "On"));
                break;
            default:
                break;
        }

        // Every EscortCommandGroup found is refreshed with the current flag, including after an
        // unlisted integer that left the flag unchanged.
        foreach (var item in UnityEngine.Object.FindObjectsOfType<EscortCommandGroup>())
        {
            item.SetupEnableCommandButton(DebugConsoleManager.Inst.IsShowAllEscordCommand);
        }
    }

    /// <summary>
    /// Adds a port ID to the profile's list of visited warehouse ports. It rejects non-numbers and
    /// negatives only.
    /// </summary>
    private void UnlockAsVisitedPort(string[] args)
    {
        if (!DebugConsoleManager.Inst.IsEnableGamePlayCommand)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(gamePlayWarningTextFormat);
            return;
        }

        if (args.Length < 1)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Command UnlockAsVisitedPort needed arguments [PortID]</color>");
            return;
        }

        if (!int.TryParse(args[0], out int portID) || portID < 0)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid Money amount</color>");
            return;
        }

        try
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog(string.Format(outputTextFormat, "Add " + args[0] + " as visitedPort", portID));
        }
        catch (IndexOutOfRangeException)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AddMessageLog("<color=red>Invalid portID input</color>");
            return;
        }

        // The port ID is added as typed, without checking that it names a known port.
        PlayerManager.Inst.Profile.AddVisitedWarehousePortIDToList(portID);
    }
    #endregion
}
