using UnityEngine;
using UnityEngine.Events;

public class ActionNotificationPanel : MonoBehaviour
{
    [SerializeField] private WarningPanel warningPanel;
    [SerializeField] private WarningExtraPanel warningExtraPanel;
    [SerializeField] private WarningPreBattlePanel warningPreBattlePanel;
    [SerializeField] private WarningBattleSummaryPanel warnningBattleSummaryPanel;

    /// <summary>
    /// Display a warning message with a timer
    /// </summary>
    /// <param name="text"></param>
    /// <param name="timer"></param>
    public void ShowText(string text, float timer)
    {
        warningPanel.ShowText(text, timer);
    }
    
    /// <summary>
    /// Extra Display with Left and Right Event System for Condition in Main Story, etc.
    /// </summary>
    /// <param name="textMain"></param>
    /// <param name="textSub"></param>
    /// <param name="timer"></param>
    public void ShowText(string textMain, string textSub, float timer)
    {
        warningExtraPanel.ShowText(textMain, textSub, timer);
    }

    /// <summary>
    /// Display text before battle start with a timer
    /// </summary>
    /// <param name="text"></param>
    /// <param name="timer"></param>
    public void ShowPreBattleText(string textMain, string textSub, float timer)
    {
        warningPreBattlePanel.ShowText(textMain, textSub, timer);
    }

    public void ShowBattleSummary(bool isVictory, float timer, UnityEngine.Events.UnityAction onHideSummaryPanel, string text = "")
    {
        // The hide callback is set before showing so it is in place whatever the summary does with
        // the timer.
        warnningBattleSummaryPanel.OnHideSummaryPanel = onHideSummaryPanel;
        if (isVictory)
        {
            warnningBattleSummaryPanel.ShowVictory(timer);
            // An empty text falls back to the localized victory or defeat line.
            warnningBattleSummaryPanel.SetText(text != string.Empty ? text : LocalizationManager.Inst.GetLocalizedValue("battle_summary_victory"));
            return;
        }
        warnningBattleSummaryPanel.ShowDefeat(timer);
        warnningBattleSummaryPanel.SetText(text != string.Empty ? text : LocalizationManager.Inst.GetLocalizedValue("battle_summary_defeat"));
    }
}
