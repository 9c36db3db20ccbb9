/*
 * Fills one career progress row: a gold-styled name, a level bar titled with the localized "lv"
 * label and the level in lawngreen, and a victory bar set from current and max counts.
 */
using UnityEngine;
using TMPro;

public class CarrerProgressTemplate : MonoBehaviour
{
    [SerializeField] private OfficerProgressElement levelBar;
    [SerializeField] private OfficerProgressElement victoryBar;

    [SerializeField] private TextMeshProUGUI displayName;

    public void SetText(string text)
    {
        displayName.text = "<style=\"gold\">" + text + "</style>";
    }

    public void SetLevelBar(int currentlevel, int currentEXP, int max)
    {
        levelBar.SetTitleText(LocalizationManager.Inst.GetLocalizedValue("lv") + " <style=\"lawngreen\">" + currentlevel + "</style>");
        levelBar.SetValue(currentEXP, max);
    }

    public void SetVictoryBar(int current, int max)
    {
        victoryBar.SetValue(current, max);
    }
}
