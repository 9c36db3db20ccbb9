/*
 * Fills the full-screen end-of-battle popup. Per-faction names and fleet statistics go into
 * parallel arrays indexed by faction, and the detail rows are handed to a FleetBattleStat for each
 * faction. A single winner graphic is shown among two factions. Opening the popup re-enables both
 * buttons, so a DisableButtons call made before opening is undone.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattleResultPanel : BaseFullScreenPopup
{
    [SerializeField][Header("UIElement")] private TextMeshProUGUI[] playerNames;
    [SerializeField] private Image[] winnerGraphics;
    [SerializeField] private FleetBattleStat[] fleetBattleStats;

    [SerializeField] private Button playAgainButton;
    [SerializeField] private TextMeshProUGUI playAgainText;

    [SerializeField] private Button exitButton;

    public override void OpenPopup()
    {
        base.OpenPopup();
        mainUiTransition.PlayTransitionIn();
        playAgainButton.interactable = true;
        exitButton.interactable = true;
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        mainUiTransition.PlayTransitionOut();
    }

    public void ForceQuitApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// factionIndex indexes both playerNames and fleetBattleStats, so the two arrays must list
    /// factions in the same order.
    /// </summary>
    public void SetupFactionBattleResult(int factionIndex, string factionName, ShipData[] ships, int[] damages, int[] topDamages, int[] damageTakes)
    {
        playerNames[factionIndex].text = LocalizationManager.Inst.GetLocalizedValue(factionName);
        fleetBattleStats[factionIndex].SetupFleetStat(ships, damages, topDamages, damageTakes);
    }

    public void SetupFactionKillDeath(int factionIndex, int[] kills, int[] deaths)
    {
        fleetBattleStats[factionIndex].SetupKillDeath(kills, deaths);
    }

    public void SetFactionWinner(int factionWinner)
    {
        // Only two factions are handled. A winner index outside 0..1, such as -1, hides both
        // graphics.
        for (int i = 0; i < 2; i++)
        {
            winnerGraphics[i].gameObject.SetActive(factionWinner == i);
        }
    }

    public void DisableButtons()
    {
        playAgainButton.interactable = false;
        exitButton.interactable = false;
    }

    public void SetPlayAgainText(string text)
    {
        playAgainText.text = text;
    }
}
