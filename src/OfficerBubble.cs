/*
 * Fills a bubble with an officer: a header string, the officer's item icon, and a class label
 * whose localization key is "officer_type_" plus the officer type's text.
 */
using TMPro;
using UnityEngine;

public class OfficerBubble : SpeechBubbleComponent
{
    [SerializeField] private TextMeshProUGUI headerText;
    [SerializeField] private InventoryItemToggle inventoryItemToggle;
    [SerializeField] private TextMeshProUGUI officerClassText;

    public void SetupHeaderText(string text)
    {
        headerText.text = text;
    }

    public void SetupOfficer(OfficersData officerData)
    {
        inventoryItemToggle.Officer = officerData;
        inventoryItemToggle.SetSprite();
        officerClassText.text = LocalizationManager.Inst.GetLocalizedValue("officer_type_" + officerData.OFFICERTYPES.ToString());
    }
}
