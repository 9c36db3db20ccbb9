/*
 * Runs the in-game debug console: a singleton set in Awake, a command table filled through
 * DebugConsoleCommands in Start, a command history, and a hook into Unity's log stream. Text
 * submitted from the UI reaches ExecuteCommand, is recorded in the history, echoed to the UI,
 * split on spaces and dispatched by lowercase name to the matching DebugCommand with the remaining
 * words as arguments. Toggling shows or hides the UI and switches input control; closing clears
 * history unless background debug is on. Log messages are mirrored into the console, and outside
 * the editor an exception opens a localized message box and quits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DebugConsoleManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the last instance whose Awake ran; the UI reaches the
    /// manager through it.
    /// </summary>
    public static DebugConsoleManager Inst;
    [SerializeField] private DebugConsoleUI debugConsoleUI;
    private DebugConsoleCommands debugUniversal;
    private DebugConsoleHistory debugHistory;
    private Dictionary<string, DebugCommand> commandList;
    
    /// <summary>
    /// Switches that other code reads and sets through the properties below; inside this class only
    /// backgroundDebug and isShowMustGoOn are consulted.
    /// </summary>
    private bool shipPartsPalette = false;
    private bool shipViewPartRepairDestroy = false;
    private bool objectIDDisplay = false;
    private bool quickCheat = false;
    private bool cruisingDebug = false;
    private bool isEnableGamePlayCommand = false;
    private bool isShowDebugBinding = false;
    private bool backgroundDebug = false;
    private bool isPlayerGodMode = false;
    private bool isOpenOnlineMode = true;
    private bool isUnlockedAirframe = false;
    private bool isOpenStoryMode = true;
    private bool isUnlockedStoryMode = false;
    private bool isEnemyGodMode = false;
    private bool isShowAllEscordCommand = false;
    private bool isShowMustGoOn = false;
    bool isActive = false;
    public bool IsActive { get => isActive; }
    public bool ShipPartsPalette { get => shipPartsPalette; set => shipPartsPalette = value; }
    public bool ShipViewPartRepairDestroy { get => shipViewPartRepairDestroy; set => shipViewPartRepairDestroy = value; }
    public bool ObjectIDDisplay { get => objectIDDisplay; set => objectIDDisplay = value; }
    public bool QuickCheat { get => quickCheat; set => quickCheat = value; }
    public bool CruisingDebug { get => cruisingDebug; set => cruisingDebug = value; }
    public bool BackgroundDebug { get => backgroundDebug; set => backgroundDebug = value; }
    public bool IsEnableGamePlayCommand { get => isEnableGamePlayCommand; set => isEnableGamePlayCommand = value; }
    public bool IsShowDebugBinding { get => isShowDebugBinding; set => isShowDebugBinding = value; }
    public bool IsPlayerGodMode { get => isPlayerGodMode; set => isPlayerGodMode = value; }
    public bool IsOpenOnlineMode { get => isOpenOnlineMode; set => isOpenOnlineMode = value; }
    public bool IsUnlockedStoryMode { get => isOpenStoryMode; set => isOpenStoryMode = value; }
    public bool IsUnlockedAirframe { get => isUnlockedAirframe; set => isUnlockedAirframe = value; }
    public bool IsEnemyGodMode { get => isEnemyGodMode;  set => isEnemyGodMode = value; }
    public bool IsShowAllEscordCommand { get => isShowAllEscordCommand; set => isShowAllEscordCommand = value; }
    public bool IsShowMustGoOn { get => isShowMustGoOn; set => isShowMustGoOn = value; }
    public Dictionary<string, DebugCommand> CommandList { get => commandList; }
    public DebugConsoleUI DebugConsoleUI { get => debugConsoleUI; }
    public DebugConsoleHistory DebugHistory { get => debugHistory; }

    private void Awake()
    {
        Inst = this;
    }

    void Start()
    {
        // commandList and debugHistory exist only after Start, so AddCommand or ExecuteCommand
        // called before then would hit a null field.
        commandList = new Dictionary<string, DebugCommand>();
        debugUniversal = new DebugConsoleCommands();
        debugHistory = new DebugConsoleHistory();
        debugUniversal.InitCommands();
    }

    private void OnEnable()
    {
        Application.logMessageReceived += UnityLogHandle;
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= UnityLogHandle;
    }

    /// <summary>
    /// Enable and Disable both re-check isActive, so repeated toggles never show or hide twice.
    /// </summary>
    public void ToggleActive()
    {
        if (!isActive)
        {
            Enable();
        }
        else
        {
            Disable();
        }
    }

    /// <summary>
    /// DontDestroyOnLoad GameObject여서 키면 다음 씬에서 바로 켜지기 때문에 단독으로 끌 경우는 현재 씬에서 꺼질 수 있도록 재호출 방지.
    /// </summary>
    public void ActiveDebug()
    {
        // Unlike Enable, this only raises the flag: no Init, no Show and no input switch.
        if (!isActive)
        {
            isActive = true;
        }
    }

    public void AddCommand(DebugCommand command)
    {
        // Keys are lowercased to match the lookup in ParseCommand; Dictionary.Add throws on a
        // second command whose name matches an existing one ignoring case.
        commandList.Add(command.CommandName.ToLowerInvariant(), command);
    }

    public void ExecuteCommand(string command)
    {
        ParseCommand(command);
    }

    void Enable()
    {
        if (!isActive)
        {
            isActive = true;
            Init();
            debugConsoleUI.Show();
            InputSystemManager.Inst.SetInternalDebugConsoleControl(true);
        }
    }

    void Disable()
    {
        if (isActive)
        {
            isActive = false;
            debugConsoleUI.Hide();
            InputSystemManager.Inst.SetInternalDebugConsoleControl(false);
            // History survives closing only with background debug on; DebugConsoleUI.Hide applies
            // the same rule to the log lines.
            if (!backgroundDebug) debugHistory.ClearHistory();
        }
    }

    void Init()
    {
    }

    private void ParseCommand(string commandString)
    {
        // The raw text is stored before parsing, so unknown or malformed commands can still be
        // recalled through the history.
        debugHistory.AddHistory(commandString);

        // Split on single spaces keeps empty pieces: "give 5 gold" gives command "give" with
        // arguments ["5", "gold"], while " give" gives an empty command name that is reported as
        // not found.
        List<string> commandList = ParseArguments(commandString);
        string command = commandList[0].ToLower();
        commandList.RemoveAt(0); // 명령어만 제거하고 출력
        debugConsoleUI.AddMessageLog(commandString);

        if (this.commandList.ContainsKey(command))
        {
            // The command's function receives only the arguments, since the name was removed from
            // the list above.
            this.commandList[command].CommandFunction.Invoke(commandList.ToArray());
        }
        else
        {
            debugConsoleUI.AddMessageLog($"<color=red>Command \"{command}\" not found.</color>");
        }
    }

    private List<string> ParseArguments(string commandString)
    {
        return commandString.Split(' ').ToList();
    }

    /// <summary>
    /// Warnings and asserts match no case and are ignored. Plain logs appear only while the console
    /// is open or background debug is on. Errors and exceptions are printed in red with their stack
    /// trace in the editor or when isShowMustGoOn is set; otherwise an error is dropped and an
    /// exception ends the game.
    /// </summary>
    private void UnityLogHandle(string logString, string stackTrace, LogType logType)
    {
        switch (logType)
        {
            case LogType.Log:
                if (isActive || backgroundDebug) debugConsoleUI.AddMessageLog($"<color=lightblue>[{ DateTime.Now.ToString("HH:mm:ss")}] {logString}</color>");
                break;
            case LogType.Error:
            case LogType.Exception:
                if (Application.isEditor || isShowMustGoOn)
                {
                    debugConsoleUI.AddMessageLog($"<color=red>[{DateTime.Now.ToString("HH:mm:ss")}] {logString}</color>");
                    debugConsoleUI.AddMessageLog($"<color=red>{stackTrace}</color>");
                }
                else if (logType == LogType.Exception)
                {
                    string message = LocalizationManager.Inst.GetLocalizedValue("window_gamecrash_header");
                    // The body joins the localized description, the log text and the stack trace
                    // with blank lines between; the localized header is passed as the second
                    // argument.
                    Win32MessageBox.ShowMessage(LocalizationManager.Inst.GetLocalizedValue("window_gamecrash_description") + "\n\n" + logString + "\n\n" + stackTrace, message, Win32MessageBox.Flags.MB_OK);
                    Application.Quit();
                }
                break;
        }
    }
}
