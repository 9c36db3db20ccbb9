/*
 * Fills a factory's location header: the portrait sprite comes from the facility data manager, and
 * the name and description are localization keys from that data, resolved to text. Each call to
 * SetupLocation replaces all three.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FactoryLocationPanel : MonoBehaviour
{
    [SerializeField]private Image locationSprite;
    [SerializeField]private TextMeshProUGUI locationNameText;
    [SerializeField]private TextMeshProUGUI locationDescriptionText;

    private string factoryID;
    
    public void SetupLocation(string factoryIDIn)
    {
        factoryID = factoryIDIn;
        locationSprite.sprite = ProductionFacilityDataManager.Inst.GetPortraitSpriteByID(factoryID);
        
        locationNameText.text = LocalizationManager.Inst.GetLocalizedValue(ProductionFacilityDataManager.Inst.GetShortnameByID(factoryID));
        locationDescriptionText.text = LocalizationManager.Inst.GetLocalizedValue(ProductionFacilityDataManager.Inst.GetDescriptionByID(factoryID));
    }
}
