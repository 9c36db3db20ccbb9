/*
 * Shows one ship's battle outcome as a row. Setup picks the slot toggle's display state from the
 * recorded ship state, writes the formatted stats, and colours the crew change. It then hooks the
 * toggle so that switching it on passes the row's airship to the supplied callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShipBattleResultRow : MonoBehaviour
{
    [SerializeField] private ShipSlotToggle currentShip;
    public ShipSlotToggle CurrentShip
    {
        get {
            return currentShip;
        }
    }

    [SerializeField] private TextMeshProUGUI damageDealtText;
    [SerializeField] private TextMeshProUGUI damageRecievedText;
    [SerializeField] private TextMeshProUGUI ammoUsedText;
    [SerializeField] private TextMeshProUGUI materialUsedText;
    [SerializeField] private TextMeshProUGUI crewText;
    [SerializeField] private TextMeshProUGUI crewDiffText;

    private OnShipBattleResultRowToggle onShipBattleResultRowToggle;

    public Airship tmpAirship = null;

    /// <summary>
    /// Setup must run before the toggle is used, because the listener and the airship it reports
    /// are both set here.
    /// </summary>
    public void Setup(Airship airship, BattleRecordData battleRecordData, OnShipBattleResultRowToggle onShipBattleResultRowToggleIn)
    {
        tmpAirship = airship;
        // Setup Ship Slot
        if (battleRecordData.shipState == BattleResultShipState.Normal)
        {
            // Normal maps to the plain view-only state, and each other state maps to its matching
            // battle-result state. A state outside these five leaves the slot as it was.
            currentShip.SetupForBattleResult(airship, ShipSlotToggleState.ViewOnly);
        }
        else if (battleRecordData.shipState == BattleResultShipState.Capsized)
        {
            currentShip.SetupForBattleResult(airship, ShipSlotToggleState.BattleResult_Capsized);
        }
        else if (battleRecordData.shipState == BattleResultShipState.Captured)
        {
            currentShip.SetupForBattleResult(airship, ShipSlotToggleState.BattleResult_Captured);
        }
        else if (battleRecordData.shipState == BattleResultShipState.Surrendered)
        {
            currentShip.SetupForBattleResult(airship, ShipSlotToggleState.BattleResult_Surrendered);
        }
        else if (battleRecordData.shipState == BattleResultShipState.Escaped)
        {
            currentShip.SetupForBattleResult(airship, ShipSlotToggleState.BattleResult_Escaped);
        }

        // Apply data
        damageDealtText.text = battleRecordData.damageDealt.ToString("N0");
        // "N0" formats with no decimals and with the current culture's group separators, so 12345
        // shows as "12,345" under an English culture.
        damageRecievedText.text = battleRecordData.damageRecieved.ToString("N0");
        ammoUsedText.text = battleRecordData.ammoUsed.ToString("N0");
        materialUsedText.text = battleRecordData.materialUsed.ToString("N0");
        // Shows crew at battle end against capacity, for example "95/120".
        crewText.text = battleRecordData.crewOnEnd.ToString("N0") + "/" + battleRecordData.crewCapacity.ToString("N0");
        // Change in crew over the battle. For example, start 120 and end 95 gives -25, shown as
        // "(-25)" in tomato; start 95 and end 95 gives 0, shown as "(+0)" in green.
        int crewCalDiff = battleRecordData.crewOnEnd - battleRecordData.crewOnStart;
        if (crewCalDiff >= 0)
        {
            crewDiffText.text = "<style=\"lawngreen\">(+" + crewCalDiff.ToString("N0") + ")</style>";
        }
        else
        {
            // No sign is added here because ToString already puts the minus sign on a negative
            // value.
            crewDiffText.text = "<style=\"tomato\">(" + crewCalDiff.ToString("N0") + ")</style>";
        }

        // Events
        onShipBattleResultRowToggle = onShipBattleResultRowToggleIn;
        // When the toggle turns on, the row reports its airship and the toggle becomes
        // non-interactable, so clicking it again cannot switch it off. When something else turns
        // it off, it becomes clickable again.
        currentShip.AddToggleListener((b) =>
        {
            if (b)
            {
                // Reads the tmpAirship field when the toggle fires, not the Setup argument, so the
                // field's value at that moment is what gets reported.
                onShipBattleResultRowToggle(tmpAirship);
            }
            currentShip.Toggle.interactable = !b;
        });
    }
}
