/*
 * Draws the console: each log line is a clone of a text template placed under a content transform
 * and tracked in a queue, so the oldest can be destroyed once content holds more than 1000
 * children. Show and Hide switch the canvas, raycaster and input field, and Hide also clears the
 * lines unless the manager's background debug is on. Input events submit text to the manager,
 * complete a typed prefix against registered command names, and step through the manager's history
 * using an offset where 0 means an empty field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DebugConsoleUI : MonoBehaviour
{
    private readonly int limitedLine = 1000;
    [SerializeField] private Canvas consoleCanvas;
    [SerializeField] private GraphicRaycaster graphicRaycaster;
    [SerializeField] private Transform content;
    [SerializeField] private TMP_Text textTemplate;
    [SerializeField] private TMP_InputField inputField;
    /// <summary>
    /// Clones in creation order; dequeuing returns the oldest line still on screen.
    /// </summary>
    private Queue<TMP_Text> consoleTexts;
    /// <summary>
    /// Offset back from the newest history entry: 0 is an empty field, 1 the newest, the history
    /// count the oldest.
    /// </summary>
    private int currentCommandHistory;

    void Start()
    {
        consoleTexts = new Queue<TMP_Text>();
        currentCommandHistory = 0;
    }

    public void Show()
    {
        consoleCanvas.enabled = true;
        graphicRaycaster.enabled = true;
        currentCommandHistory = 0;

        inputField.gameObject.SetActive(true);
        inputField.Select();
    }

    public void Hide()
    {
        consoleCanvas.enabled = false;
        graphicRaycaster.enabled = false;

        inputField.gameObject.SetActive(false);
        // Clearing the selection keeps the hidden input field from holding focus.
        EventSystem.current.SetSelectedGameObject(null);
        
        if (!DebugConsoleManager.Inst.BackgroundDebug) ClearContent();
    }

    public void AddMessageLog(string message)
    {
        TMP_Text text = Instantiate(textTemplate, content);
        // Named after it is parented, so the count includes the new clone itself.
        text.name = "text" + content.childCount;
        text.gameObject.SetActive(true);
        text.text = message;
        consoleTexts.Enqueue(text);

        // The check uses content's child count, so any other child of content also counts toward
        // the limit; at most one line is removed per call.
        if (content.childCount > limitedLine)
        {
            RemoveFirstTextLineObject();
        }
    }

    public void ClearContent()
    {
        while (consoleTexts.Count > 0)
        {
            Destroy(consoleTexts.Dequeue().gameObject);
        }
    }

    #region Event
    public void OnSubmit()
    {
        // Empty input only refocuses the field, without adding history or resetting the offset.
        if (!string.IsNullOrEmpty(inputField.text))
        {
            DebugConsoleManager.Inst.ExecuteCommand(inputField.text);
            inputField.text = string.Empty;
            currentCommandHistory = 0;
        }

        // Reactivating the field keeps it focused after submit so the next command can be typed
        // straight away.
        inputField.ActivateInputField();
    }

    public void AutoCompleteInputText()
    {
        string input = inputField.text.Trim();
        if (string.IsNullOrEmpty(input))
        {
            return;
        }

        // Case-insensitive prefix match over every registered name: "sp" matches both "spawn" and
        // "speed", which are then listed in the log instead of completed.
        List<DebugCommand> commands = DebugConsoleManager.Inst.CommandList.Values.Where(command => command.CommandName.StartsWith(input, System.StringComparison.CurrentCultureIgnoreCase)).ToList();

        switch (commands.Count)
        {
            case 0:
                break;
            case 1:
                // A single match replaces the input with the command's stored name, and the caret
                // moves to the end without a selection.
                inputField.text = commands[0].CommandName;
                inputField.MoveTextEnd(false);

                break;
            default:
                DisplayAvailableAutoCompleteCommands(commands);
                break;
        }
    }

    public void SetInputCommandHistory(int direction)
    {
        int commandCount = DebugConsoleManager.Inst.DebugHistory.CommandHistory.Count;
        if (commandCount > 0)
        {
            // With history [a, b, c] and steps of +1 from 0: offset 1 gives index 2 ("c"), 2 gives
            // "b", 3 gives "a", and further steps stay at 3; stepping back to 0 clears the field.
            currentCommandHistory = Mathf.Clamp(currentCommandHistory + direction, 0, commandCount);
            int index = Mathf.Clamp(commandCount - 1 - (currentCommandHistory - 1), 0, commandCount - 1);

            if (currentCommandHistory == 0)
            {
                inputField.text = "";
                return;
            }
            else
            {
                inputField.text = DebugConsoleManager.Inst.DebugHistory.GetHistoryIndex(index);
                StartCoroutine(SetCaretToLastPosition());
            }
        }
    }

    /// <summary>
    /// Waits for the end of the current frame, then puts the caret after the last character without
    /// selecting.
    /// </summary>
    IEnumerator SetCaretToLastPosition()
    {
        yield return new WaitForEndOfFrame();
        inputField.MoveTextEnd(false);
    }
    #endregion

    private void DisplayAvailableAutoCompleteCommands(List<DebugCommand> commands)
    {
        foreach(DebugCommand command in commands)
        {
            AddMessageLog($"<color=lightblue>{command.CommandName}</color>");
        }
    }

    /// <summary>
    /// Called only right after an enqueue, so the queue is never empty here.
    /// </summary>
    private void RemoveFirstTextLineObject() { Destroy(consoleTexts.Dequeue().gameObject); }
}
