/*
 * A popup for choosing which quality tiers of one recipe input may be consumed. OpenPopup records
 * the input and its slot index, converts the recipe's quality bounds to ItemQuality, and sets up
 * each tier toggle: tiers outside the bounds are greyed and locked, and toggles start on for tiers
 * already requested. OnRequestInputMaterialsQualityToggle writes the current selection back into
 * the facility panel's list at tmpIndex, then has that panel recheck the list and recompute
 * amounts. Closing plays the out transition and reopens the facility panel's location view if that
 * panel is still active.
 */
using System.Collections.Generic;
using UnityEngine;


public class MaterialSelectionPanel : BaseStackAbleUI
{
    [Header("Request Section")]
    [SerializeField] private UiTransitionComponent uiTransitionComponent;
    [SerializeField] private List<MaterialQualityToggle> requestMaterialQualityToggleList;
    
    [SerializeField]
    [Header("Production Facility Panel")]
    private ProductionFacilityPanel productionFacilityPanel;
    
    private bool isPanelActive = false;

    private RecipeInput recipeInput;
    /// <summary>
    /// Slot of the input being edited. It is used as the index into the facility panel's
    /// requestInputMaterialsQualityList.
    /// </summary>
    public int tmpIndex;

    private ItemQuality qualityMin;
    private ItemQuality qualityMax;
    
    private void Awake()
    {
        isPanelActive = false;
    }

    public void OpenPopup(RecipeInput recipeInputIn, int index, List<ItemQuality> requestInputMaterialsQuality)
    {
        OpenPopup();
        isPanelActive = true;
        this.recipeInput = recipeInputIn;
        tmpIndex = index;
        uiTransitionComponent.PlayTransitionIn();
        
        // The recipe bounds sit one above the ItemQuality value, so bound 1 maps to enum value 0.
        // For example, qualityMin 2 and qualityMax 3 allow enum values 1 and 2, and enum value 0
        // is locked.
        qualityMin = (ItemQuality)(recipeInput.qualityMin -1);
        qualityMax = (ItemQuality)(recipeInput.qualityMax -1);

        UpdateRequestMaterialQualityToggleList(requestInputMaterialsQuality);

        ReloadAvailabelMaterialSection();
    }

    public void UpdateRequestMaterialQualityToggleList(List<ItemQuality> requestInputMaterialsQuality)
    {
        GameData.Item.ItemData recipeItemData = GameItemManager.Inst.GetItemData(recipeInput.itemID);
        foreach (MaterialQualityToggle materialQualityToggle in requestMaterialQualityToggleList)
        {
            materialQualityToggle.Setup(recipeItemData.Id, productionFacilityPanel.TargetLocation, productionFacilityPanel.TargetLocationId);
            if (materialQualityToggle.Quality < qualityMin || materialQualityToggle.Quality > qualityMax)
            {
                materialQualityToggle.SetActiveInactiveGrp(true);
                materialQualityToggle.Toggle.interactable = false;
            }
            else
            {
                materialQualityToggle.SetActiveInactiveGrp(false);
                materialQualityToggle.Toggle.interactable = true;
            }

            // isOn is set after interactable, so a locked tier still shows as on if it is already
            // requested. Setting isOn fires each toggle's onValueChanged listeners.
            materialQualityToggle.Toggle.isOn = requestInputMaterialsQuality.Contains(materialQualityToggle.Quality);
        }
    }

    public void ReloadAvailabelMaterialSection()
    {
        PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(false);
    }
    
    /// <summary>
    /// Replaces the whole entry with the tiers that are on now, including any locked tiers left on.
    /// </summary>
    public void OnRequestInputMaterialsQualityToggle()
    {
        productionFacilityPanel.requestInputMaterialsQualityList[tmpIndex] = GetRequestInputMaterialsQuality();
        productionFacilityPanel.CheckRequestInputMaterialsQualityList();
        productionFacilityPanel.UpdateInputAmount();
    }

    private List<ItemQuality> GetRequestInputMaterialsQuality()
    {
        List<ItemQuality> itemQualityList = new List<ItemQuality>();
        foreach (MaterialQualityToggle materialQualityToggle in requestMaterialQualityToggleList)
        {
            if (materialQualityToggle.Toggle.isOn)
            {
                itemQualityList.Add(materialQualityToggle.Quality);
            }
        }
        return itemQualityList;
    }

    public bool IsPanelActive()
    {
        return isPanelActive;
    }

    /// <summary>
    /// Hides the shared hover panel so it does not stay open once the popup closes.
    /// </summary>
    public override void ClosePopup()
    {
        base.ClosePopup();
        PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(false);
        
        uiTransitionComponent.PlayTransitionOut();
        
        isPanelActive = false;
        if (productionFacilityPanel.IsPanelActive())
        {
            productionFacilityPanel.OpenLocationPanel();
        }
    }
}
