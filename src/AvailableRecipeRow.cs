/*
 * Fills one selectable list row from a recipe ID. Setup resolves the recipe's first output item,
 * picks its icon and border color by item type, and writes the amount, localized name,
 * officer-adjusted cost and duration text. The row's Toggle decides which of two object groups is
 * visible, and other code can attach its own toggle listeners through AddToggleListener. Pointer
 * enter and exit open and close the shared recipe hover panel for the output item; for airframe
 * outputs they also show and hide the magnify button that opens the ship information popup.
 * Hovering shows nothing until Setup has stored a recipe ID.
 */
using System.Collections.Generic;

using GameData.Item;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AvailableRecipeRow : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    [SerializeField] private Toggle toggle = null;

    [SerializeField] private Image itemSprite = null;
    [SerializeField] private Image borderSprite = null;

    [SerializeField] private GameObject shipBG = null;
    [SerializeField] private List<GameObject> shipColorBG = null;

    [SerializeField] private List<GameObject> selectedGrp = null;
    [SerializeField] private List<GameObject> unselectGrp = null;

    [SerializeField] private TextMeshProUGUI amountText = null;
    [SerializeField] private TextMeshProUGUI itemNameText = null;
    [SerializeField] private TextMeshProUGUI durationText = null;
    [SerializeField] private TextMeshProUGUI costText = null;

    [SerializeField] private Button magnifyButton = null;

    /// <summary>
    /// Each of these gets an immediate layout rebuild at the end of Setup, so sizes follow the new
    /// text in the same frame.
    /// </summary>
    [SerializeField] private RectTransform[] rebuildRectTransformList = null;

    /// <summary>
    /// Stays null until Setup runs, and OnPointerEnter treats a non-empty value as the sign that
    /// the row has content.
    /// </summary>
    private string recipeID;

    public string LocalizedItemName { get; private set; }

    public Toggle Toggle {
        get { return toggle; }
        set { toggle = value; }
    }

    private string refID;
    private ItemTypes refType;

    private void Awake() {
        Toggle.onValueChanged.AddListener(OnToggle);
    }

    /// <summary>
    /// Selected groups mirror the toggle state and unselected groups show the opposite; null or
    /// empty lists are skipped.
    /// </summary>
    private void OnToggle(bool isOn) {
        if (selectedGrp != null && selectedGrp.Count > 0) {
            foreach (GameObject grp in selectedGrp) {
                grp.SetActive(isOn);
            }
        }

        if (unselectGrp != null && unselectGrp.Count > 0) {
            foreach (GameObject grp in unselectGrp) {
                grp.SetActive(!isOn);
            }
        }
    }

    public void Select() {
        toggle.isOn = true;
    }

    public void AddToggleListener(UnityEngine.Events.UnityAction<bool> callback) {
        toggle.onValueChanged.AddListener(callback);
    }

    public void Setup(string recipeIDIn) {
        recipeID = recipeIDIn;

        // Only the first output of the recipe is shown, so an empty output list would make the
        // index throw.
        List<string> outputList = RecipeDataManager.Inst.GetOutputByID(recipeID);
        RecipeOutput output = RecipeDataManager.Inst.ConvertOutput(outputList[0]);

        ItemData itemData = GameItemManager.Inst.GetItemData(output.itemID);
        refID = output.itemID;
        refType = itemData.Type;

        // Ship background, color backgrounds and magnify button start hidden, so nothing from an
        // earlier Setup on this row stays visible.
        shipBG.SetActive(false);
        magnifyButton.gameObject.SetActive(false);

        foreach (GameObject colorBG in shipColorBG) {
            colorBG.SetActive(false);
        }
        switch (refType) {

            case ItemTypes.KeyItem:
            case ItemTypes.Literature:
            case ItemTypes.Consumable:
            case ItemTypes.ShipPart:
            case ItemTypes.Component:
            case ItemTypes.Material:
            case ItemTypes.Resource:
            case ItemTypes.Goods:
            case ItemTypes.Permit:
            case ItemTypes.Valuable:
            // Ship parts get their icon by part type; every other listed type gets its icon by
            // item type.
            if (itemData.Type == ItemTypes.ShipPart) {
                var partData = PartManager.Inst.GetPartData(refID);
                itemSprite.sprite = IconSpriteManager.Inst.GetPartIcon(partData.PartType, itemData.Sprite);
            } else {
                itemSprite.sprite = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);
            }
            borderSprite.color = GlobalData.GetColorFromRarity(itemData.Rarity);
            break;
            case ItemTypes.Officer:
            // The text after the prefix is parsed as an index into the officer data list, so an ID
            // of Tofficer_3 reads entry 3.
            string spliceOfficerDataJsonString = refID.Substring("Tofficer_".Length);
            var officeData = OfficerDataManager.Inst.officersDataList[int.Parse(spliceOfficerDataJsonString)];

            itemSprite.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(officeData);
            borderSprite.color = GlobalData.GetColorFromRarity(ItemRarities.Legendary);

            break;
            case ItemTypes.Airframe:
            
            // Clears earlier listeners so that repeated Setup calls leave only one popup action on
            // the button.
            magnifyButton.onClick.RemoveAllListeners();

            string shipID = refID.Substring("Tship_".Length);
            var shipData = AirshipManager.Inst.GetShipDataByShipId(int.Parse(shipID));

            itemSprite.sprite = AirframesManager.Inst.GetFrameBadgeSprite(shipData.FrameId);            
            borderSprite.color = GlobalData.GetColorFromRarity(ItemRarities.Common);

            shipBG.SetActive(true);
            int frameType = (int)AirframesManager.Inst.GetAirframeclassByID(shipData.FrameId);
            // The airframe class's integer value indexes shipColorBG, so the list needs one entry
            // per class, in enum order.
            shipColorBG[frameType].SetActive(true);

            magnifyButton.onClick.AddListener(() => PersistencePanel.Inst.OpenShipInformationPopup(shipID, shipData));
                
            break;
        }

        amountText.text = "x " + output.amount;

        LocalizedItemName = LocalizationManager.Inst.GetLocalizedValue(RecipeDataManager.Inst.GetRecipeNameByID(recipeID));
        itemNameText.text = LocalizedItemName;

        // Sums every percent bonus from officer traits for power plant production cost; the engine
        // sum below works the same way.
        float powerPlantCostModifier = 0;
        List<float> powerPlantCostBomonusList = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartPowerPlantProductionCost, ModTypes.Percent);
        foreach (float bonus in powerPlantCostBomonusList) {
            powerPlantCostModifier += bonus;
        }

        float engineCostModifier = 0;
        List<float> engineCostBoNusList = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartDriveProductionCost, ModTypes.Percent);
        foreach (float bonus in engineCostBoNusList) {
            engineCostModifier += bonus;
        }

        int costData = RecipeDataManager.Inst.GetProductionCostByID(recipeID);

        // Only power plant and engine parts take a modifier. With a base of 1000 and a summed
        // bonus of -10, the cost becomes 1000 + 1000 × -0.1 = 900, and the int cast drops any
        // fraction.
        if (itemData.Type == ItemTypes.ShipPart) {
            var partData = PartManager.Inst.GetPartData(output.itemID);
            if (partData.PartType == PartTypes.PowerPlant) {
                costData = (int)(costData + (costData * (powerPlantCostModifier * 0.01f)));
            } else if (partData.PartType == PartTypes.Engine) {
                costData = (int)(costData + (costData * (engineCostModifier * 0.01f)));
            }
        }
        costText.text = costData.ToString("N0");

        System.TimeSpan time = System.TimeSpan.FromSeconds(RecipeDataManager.Inst.GetProductionTimeByID(recipeID));
        durationText.text = GetDurationTimeText(time);

        foreach (RectTransform rectTransform in rebuildRectTransformList) {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }
    }

    public void ClosePartHoverPanel() => PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(false);

    public void OnPointerExit(PointerEventData eventData) {
        ClosePartHoverPanel();
        // Magnify button visibility follows the pointer only for airframe rows.
        if (refType == ItemTypes.Airframe) magnifyButton.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (!string.IsNullOrEmpty(recipeID)) {
            PersistencePanel.Inst.RecipeHoverPanel.DisplayDetail(refID, refType);
            PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(true);
            if (refType == ItemTypes.Airframe) magnifyButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the localized duration label, then day, hour, minute and second parts inside a white
    /// style tag, leaving out each zero part. For example, 3725 seconds gives 1h 2m 5s with
    /// localized units, and a zero span leaves the tag empty.
    /// </summary>
    private string GetDurationTimeText(System.TimeSpan span) {
        string retStr = LocalizationManager.Inst.GetLocalizedValue("metric_duration") + " <style=white>";
        if (span.Days >= 1) retStr += span.Days + LocalizationManager.Inst.GetLocalizedValue("metric_shortday") + " ";
        if (span.Hours >= 1) retStr += span.Hours + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " ";
        if (span.Minutes >= 1) retStr += span.Minutes + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " ";
        if (span.Seconds >= 1) retStr += span.Seconds + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec");
        retStr += "</style>";
        return retStr;
    }

}
