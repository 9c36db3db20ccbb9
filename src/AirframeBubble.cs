/*
 * Fills a speech bubble with a ship: a header string, a view-only ship slot icon and the ship's
 * localized frame class. The two SetupShip overloads resolve the class the same way and differ
 * only in how the slot icon is set up.
 */
using TMPro;
using UnityEngine;

public class AirframeBubble : SpeechBubbleComponent
{
    [SerializeField] private ShipSlotToggle shipIcon;
    [SerializeField] private TextMeshProUGUI shipNameText;
    [SerializeField] private TextMeshProUGUI headerText;
    [SerializeField] private TextMeshProUGUI shipClassText;

    public void SetupHeaderText(string text)
    {
        headerText.text = text;
    }

    public void SetupShip(ShipData shipData)
    {
        shipIcon.Setup(shipData, -1, false, ShipSlotToggleState.ViewOnly, false, true, false);
        // The frame class value's text, with underscores turned into spaces (A_B becomes A B), is
        // used as the localization key.
        string className = AirframesManager.Inst.GetAirframeclassByID(shipData.FrameId).ToString().Replace('_', ' ');
        shipClassText.text = LocalizationManager.Inst.GetLocalizedValue(className);
    }

    public void SetupShip(ShipData shipData, int shipID)
    {
        shipIcon.Setup(shipData, shipID, -1);
        string className = AirframesManager.Inst.GetAirframeclassByID(shipData.FrameId).ToString().Replace('_', ' ');
        shipClassText.text = LocalizationManager.Inst.GetLocalizedValue(className);
    }
}
