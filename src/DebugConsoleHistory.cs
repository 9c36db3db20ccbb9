/*
 * Keeps submitted console commands in order, oldest first, and drops the oldest once more than 100
 * are stored.
 */
using System.Collections.Generic;

public class DebugConsoleHistory
{
    private readonly int limitedHistory = 100;
    private List<string> commandHistory = new List<string>();
    public List<string> CommandHistory { get => commandHistory; }
    public void AddHistory(string command)
    {
        commandHistory.Add(command);
        // One entry is added per call, so removing index 0 once keeps the count at 100.
        if (commandHistory.Count > limitedHistory)
        {
            commandHistory.RemoveAt(0);
        }
    }

    public string GetHistoryIndex(int index) { return commandHistory[index]; }

    public void ClearHistory() { commandHistory.Clear(); }
}
