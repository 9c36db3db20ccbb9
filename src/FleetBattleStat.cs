/*
 * Shows one fleet's per-ship rows and a totals row. SetupFleetStat enables one row per ship, up to
 * the number of row slots, and hides the rest. It fills names, icons and damage numbers, and sums
 * the damage columns when there is more than one ship. SetupKillDeath then writes kill/death text
 * into the same rows and the total.
 */
using TMPro;
using UnityEngine;

public class FleetBattleStat : MonoBehaviour
{
    /// <summary>
    /// The format only passes the number string through unchanged.
    /// </summary>
    private readonly string format = "{0}";

    [SerializeField] [Header("UIElement")]
    private RectTransform[] shipRectTransfroms;
    [SerializeField] private ShipSlotToggle[] shipIcons;
    [SerializeField] private TextMeshProUGUI[] shipNameTexts;
    [SerializeField] private TextMeshProUGUI[] killDeathTexts;
    [SerializeField] private TextMeshProUGUI[] damageTexts;
    [SerializeField] private TextMeshProUGUI[] topDamageTexts;
    [SerializeField] private TextMeshProUGUI[] damageTakeTexts;

    [SerializeField] private RectTransform totalTransform;
    [SerializeField] private TextMeshProUGUI totalKillDeathText;
    [SerializeField] private TextMeshProUGUI totalDamageText;
    [SerializeField] private TextMeshProUGUI totalTopDamageText;
    [SerializeField] private TextMeshProUGUI totalDamageTakeText;

    public void SetupFleetStat(ShipData[] ships, int[] damages, int[] topDamages, int[] damageTakes)
    {
        for (int i = 0; i < shipRectTransfroms.Length; i++)
        {
            // Rows past the ship count are hidden. For example, with 3 rows and 2 ships, row 2 is
            // hidden. Each value array must be at least as long as ships for the visible rows.
            bool isActive = i < ships.Length;
            shipRectTransfroms[i].gameObject.SetActive(isActive);
            if (isActive)
            {
                // A null ship entry keeps its row visible and is labelled with the localized
                // disconnected text. The null is still passed to the icon's Setup.
                if (ships[i] != null)
                {
                    shipNameTexts[i].text = ships[i].ShipName;
                }
                else
                {
                    shipNameTexts[i].text = LocalizationManager.Inst.GetLocalizedValue("battle_disconnected");
                }
                shipIcons[i].Setup(ships[i], 0, false, ShipSlotToggleState.ViewOnly, false, true, false);
                damageTexts[i].SetText(string.Format(format, damages[i].ToString()));
                topDamageTexts[i].SetText(string.Format(format, topDamages[i].ToString()));
                damageTakeTexts[i].SetText(string.Format(format, damageTakes[i].ToString()));
            }
        }

        // The totals row appears only for two or more ships. With one ship or none it is hidden
        // and its old texts stay.
        if (ships.Length > 1)
        {
            totalTransform.gameObject.SetActive(true);
            int damageSum = 0;
            int topDamageSum = 0;
            int damageTakeSum = 0;
            // Sums over every entry in ships, not just the visible rows. For example, damages
            // {100, 250} shows a total of 350.
            for (int i = 0; i < ships.Length; i++)
            {
                damageSum += damages[i];
                topDamageSum += topDamages[i];
                damageTakeSum += damageTakes[i];
            }

            totalDamageText.SetText(string.Format(format, damageSum.ToString()));
            totalTopDamageText.SetText(string.Format(format, topDamageSum.ToString()));
            totalDamageTakeText.SetText(string.Format(format, damageTakeSum.ToString()));
        }
        else
        {
            totalTransform.gameObject.SetActive(false);
        }
    }

    public void SetupKillDeath(int[] kills, int[] deaths)
    {
        for (int i = 0; i < shipRectTransfroms.Length; i++)
        {
            // Rows at or past kills.Length keep whatever text they had. deaths must be at least as
            // long as kills.
            if (i < kills.Length)
            {
                killDeathTexts[i].SetText($"{kills[i]}/{deaths[i]}");
            }
        }

        // For example, kills {2, 1} and deaths {0, 3} show "3/3". Empty kills leaves the total
        // text unchanged.
        if (kills.Length > 0)
        {
            int killSum = 0;
            int deathSum = 0;
            for (int i = 0; i < kills.Length; i++)
            {
                killSum += kills[i];
                deathSum += deaths[i];
            }

            totalKillDeathText.SetText($"{killSum}/{deathSum}");
        }
    }
}
