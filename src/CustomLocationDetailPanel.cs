/*
 * Fills the detail panel for a custom destination with a fixed localized title and a fixed sprite,
 * and puts the localized name into the short description; des and refLocationPoint are never read.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CustomLocationDetailPanel : BaseEncouterDetailPanel
{
    [SerializeField] private TextMeshProUGUI shotDescriptionText;
    [SerializeField] private Sprite unknowLocationSprite;
    readonly string DESTINATION_STRING = "travel_destination";


    public override void SetupDetailData(BaseMap.MapLocationData data)
    {
        title.SetText(LocalizationManager.Inst.GetLocalizedValue(DESTINATION_STRING));
        icon.sprite = unknowLocationSprite;
        shotDescriptionText.text = LocalizationManager.Inst.GetLocalizedValue(data.name);
    }
}
