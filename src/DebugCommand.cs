/*
 * Pairs a command name and help text with the handler that receives the command's string
 * arguments; all three are set in the constructor and exposed read-only.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DebugCommand
{
    private string commandName;
    private UnityAction<string[]> commandFunction;
    private string commandHelp;

    public string CommandName { get { return commandName; } }
    public UnityAction<string[]> CommandFunction { get { return commandFunction; } }
    public string CommandHelp { get { return commandHelp; } }

    public DebugCommand(string name, UnityAction<string[]> function, string help)
    {
        commandName = name;
        commandFunction = function;
        commandHelp = help;
    }
}
