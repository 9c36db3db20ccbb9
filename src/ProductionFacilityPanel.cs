/*
 * A full-screen panel for placing production orders at one factory of a port. OpenPopup fills the
 * headers and checks the facility and warehouse upgrade levels. It then lists the factory's
 * non-hidden recipes, maxPageAvailableRecipe per page or through a search filter, and selects the
 * row whose table index is 0 if that row was spawned. Selecting a recipe rebuilds the input slots
 * together with recipeInputList and the per-input allowed-quality lists, which must stay
 * index-aligned with one another. Output, cost, duration and order-limit display are then
 * recomputed, and every batch-amount change goes through UpdateRecipeSectionByAmount again.
 * Placing an order copies this state into an IndustryProductOrder for IndustryProductionManager
 * and, after a short delay, reselects the recipe and refreshes the currency.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProductionFacilityPanel : BaseFullScreenPopup
{
    /// <summary>
    /// Rows per recipe page, used by both paging loops and by UpdateRecipeMaxPage; with the default
    /// of 6, page 1 shows filtered indices 6 to 11.
    /// </summary>
    [SerializeField] private int maxPageAvailableRecipe = 6;

    /// <summary>
    /// Maximum length of the factory's order list; CheckOrderCanPlace compares tmpOrderCount
    /// against it, and UpdateOrderCount shows it as the "(n/20)" text.
    /// </summary>
    private int placeOrderLimit = 20;

    // Header
    [SerializeField] [Header("Searchbar")] //
    private SearchInput searchInput;

    // Main
    [SerializeField] [Header("Main")] //
    private UiTransitionComponent uiLeftTransitionComponent;

    [SerializeField] private UiTransitionComponent uiRightTransitionComponent;
    [SerializeField] private TextMeshProUGUI factoryNameText;
    [SerializeField] private GameObject needUpgradeObj;
    [SerializeField] private TextMeshProUGUI budgetText;


    [SerializeField] [Header("Factory Dropdown")] //
    private Image factoryIcon;

    [SerializeField] private TextMeshProUGUI factoryShortNameText;
    [SerializeField] private TextMeshProUGUI factoryCommonNameText;

    // Available Recipe Section
    [SerializeField] [Header("Available Recipe")] //
    private AvailableRecipeRow availableRecipeRowTemplate;

    [SerializeField] private RectTransform availableRecipeGrp;
    [SerializeField] private PagingRow pagingRow;

    // Selected Recipe Section
    [SerializeField] [Header("Selected Recipe")] //
    private GameObject activeGrpObj;

    [SerializeField] private MaterialSlotToggle inputMaterialSlotToggleTemplate;
    [SerializeField] private MaterialSlotToggle outputMaterialSlot;
    [SerializeField] private RectTransform inputGrp;
    [SerializeField] private Button minusAmountOutputButton;
    [SerializeField] private Button plusAmountOutputButton;
    [SerializeField] private Button minusTenAmountOutputButton;
    [SerializeField] private Button plusTenAmountOutputButton;
    [SerializeField] private Button minAmountOutputButton;
    [SerializeField] private Button maxAmountOutputButton;
    [SerializeField] private TextMeshProUGUI amountOutputText;
    [SerializeField] private Image itemOutputSprite;
    [SerializeField] private Image borderOutputSprite;
    [SerializeField] private GameObject shipBG;
    [SerializeField] private List<GameObject> shipColorBG;
    [SerializeField] private Button magnifyButton;
    [SerializeField] private TextMeshProUGUI amountOutputPerUnitText;
    [SerializeField] private TextMeshProUGUI qualityOutputText;
    [SerializeField] private TextMeshProUGUI itemOutputNameText;
    [SerializeField] private TextMeshProUGUI amountOutputSumText;
    [SerializeField] private TextMeshProUGUI durationOutputSumText;
    [SerializeField] private TextMeshProUGUI costOutputSumText;
    [SerializeField] private TextMeshProUGUI placeOrderLimitText;
    [SerializeField] private Button placeOrderButton;
    [SerializeField] private GameObject inactivePlaceOrderButton;
    [SerializeField] private Toggle ignoreItemQualityControlToggle;
    [SerializeField] private Toggle isRepeatOrderToggle;
    [SerializeField] private GameObject amountGrpObj;

    // Location Panel
    [SerializeField] [Header("Factory Location")] //
    private FactoryLocationPanel factoryLocationPanel;

    // Popup Section
    [SerializeField] [Header("Material Selection")] //
    private MaterialSelectionPanel materialSelectionPanel;

    // Current Production Section
    [SerializeField] [Header("Current Production Section")] //
    private CurrentProductionSection currentProductionSection;

    // Hide Object
    [SerializeField] [Header("View-only mode")] //
    private GameObject[] hideObjects;

    // Rebuild RectTransform
    [SerializeField] [Header("Rebuild RectTransform List")] //
    private RectTransform[] rebuildRectTransformList;

    [SerializeField] [Header("Rebuild Text RectTransform List")] //
    private RectTransform[] rebuildTextRectTransformList;

    // UI
    [SerializeField] [Header("UI")] //
    private OpenWarehouseButton openWarehouseButton;

    /// <summary>
    /// Destination for produced items; OpenPopup always sets the port's warehouse, and the same id
    /// is also used as the order's input location.
    /// </summary>
    public PlayerData.Inventory.LOCATION_TYPES TargetLocation => targetLocation;
    public int TargetLocationId => targetLocationId;

    /// <summary>
    /// Factory whose recipe table, order list and current production are shown; set on every
    /// OpenPopup and copied into each order.
    /// </summary>
    private string factoryID;
    private string portName;
    private int facilityId;
    private OnCloseFacilityPopup onCloseProductionPopup;
    private string currentRecipeID;
    /// <summary>
    /// Batch count for the selected recipe; the amount buttons keep it within 1 to 50, and
    /// selecting a recipe resets it to 1.
    /// </summary>
    private int currentAmount;
    /// <summary>
    /// Slot rows for the selected recipe's inputs, in the same order as recipeInputList and both
    /// quality lists.
    /// </summary>
    private List<MaterialSlotToggle> inputMaterialSlotToggleList;
    /// <summary>
    /// For each input, the full list of qualities 0 to 9 built in GenerateInputMaterialRow; serves
    /// as the "all allowed" reference for the ignore toggle and
    /// CheckRequestInputMaterialsQualityList.
    /// </summary>
    public List<List<ItemQuality>> cacheRequestInputMaterialsQualityList;
    /// <summary>
    /// For each input, the qualities currently allowed; an empty inner list blocks ordering in
    /// CheckOrderCanPlace, and the outer list is stored by reference in the placed order.
    /// </summary>
    public List<List<ItemQuality>> requestInputMaterialsQualityList;

    /// <summary>
    /// Converted inputs of the selected recipe; CalculateQuality indexes it with the quality-list
    /// index, so the lengths must match.
    /// </summary>
    public List<RecipeInput> recipeInputList;

    /// <summary>
    /// Facility upgrade level; 0 or less means an upgrade is needed, otherwise it is a 1-based
    /// index into upgradeData.UpgradedValue.
    /// </summary>
    private int upgradeTime;
    private UpgradableFacilityData upgradeData;

    /// <summary>
    /// Search results; a non-empty list means a filter is active, and GenerateAvailableRecipeList
    /// switches on its count.
    /// </summary>
    private List<string> filterSpawnedRecipe = new();

    /// <summary>
    /// Lowest and highest output quality from the last CalculateQuality call.
    /// </summary>
    private ItemQuality tmpCalQualityMin;
    private ItemQuality tmpCalQualityMax;
    /// <summary>
    /// Row whose original table index is 0, if the current page and filter spawned it; OpenPopup
    /// selects it.
    /// </summary>
    private AvailableRecipeRow firstRecipeRow;

    private PlayerData.Inventory.LOCATION_TYPES targetLocation;

    private int targetLocationId;

    /// <summary>
    /// Cost of one batch after officer trait percentages; shown per batch and stored as the order's
    /// inputCost.
    /// </summary>
    private int currentSumCost;

    private bool isPanelActive;
    /// <summary>
    /// Zero-based index of the last recipe page.
    /// </summary>
    private int maxPage;
    private bool isViewOnlyMode;
    private bool isNeedUpgrade;
    /// <summary>
    /// Order count captured by UpdateOrderCount; CheckOrderCanPlace reads it, so the count must be
    /// refreshed first.
    /// </summary>
    private int tmpOrderCount;

    protected override void Awake()
    {
        base.Awake();
        isPanelActive = false;
        // Page changes redraw through GenerateAvailableRecipeList, which keeps an active search
        // filter in effect.
        pagingRow.SetupOnUpdatePage(GenerateAvailableRecipeList);
        minusAmountOutputButton.onClick.AddListener(() => ChangeAmountMinus(1));
        plusAmountOutputButton.onClick.AddListener(() => ChangeAmountPlus(1));
        minusTenAmountOutputButton.onClick.AddListener(() => ChangeAmountMinus(10));
        plusTenAmountOutputButton.onClick.AddListener(() => ChangeAmountPlus(10));
        minAmountOutputButton.onClick.AddListener(ChangeAmountMin);
        maxAmountOutputButton.onClick.AddListener(ChangeAmountMax);
        placeOrderButton.onClick.AddListener(OnPressPlaceOrder);
        inputMaterialSlotToggleList = new();
        cacheRequestInputMaterialsQualityList = new();
        requestInputMaterialsQualityList = new();
        recipeInputList = new();
        
        // Turning the toggle on restores every input to its full quality list; turning it off
        // empties every input's list, which keeps CheckOrderCanPlace false until qualities are
        // chosen again.
        ignoreItemQualityControlToggle.onValueChanged.AddListener(b =>
        {
            if (b)
            {
                // The outer list is new, but its inner lists are the same instances as in the
                // cache, because the List copy constructor copies references.
                requestInputMaterialsQualityList = new(cacheRequestInputMaterialsQualityList);
            }
            else
            {
                requestInputMaterialsQualityList = new();
                for (var i = 0; i < cacheRequestInputMaterialsQualityList.Count; i++)
                {
                    requestInputMaterialsQualityList.Add(new List<ItemQuality>());
                }
            }

            // tmpIndex is only meaningful while the selection panel is open for one input, so the
            // refresh is skipped otherwise.
            if (materialSelectionPanel.IsPanelActive())
            {
                materialSelectionPanel.UpdateRequestMaterialQualityToggleList(
                    requestInputMaterialsQualityList[materialSelectionPanel.tmpIndex]);
            }

            // Slot amounts and quality are refreshed first, then the full output section, whose
            // UpdateOrderCount sets the final place-order button state.
            UpdateInputAmount();
            UpdateRecipeSectionByAmount();
        });

        // Repeat orders hide the batch-amount controls; while an upgrade is needed they stay
        // hidden whatever the toggle says.
        isRepeatOrderToggle.onValueChanged.AddListener(b =>
        {
            if (!isNeedUpgrade)
            {
                amountGrpObj.SetActive(!b);
            }
            else
            {
                amountGrpObj.SetActive(false);
            }
        });

        // Back-reference so the current production section can reach this panel.
        currentProductionSection.productionFacilityPanel = this;

        searchInput.ResetSearchTextWithoutCallback();
        // On reset, the filter is cleared before the full list is rebuilt, so
        // GenerateAvailableRecipeList redraws the full list.
        searchInput.SubToOnReset(() =>
        {
            filterSpawnedRecipe.Clear();
            GenerateAvailableRecipeList();
        });
        searchInput.SubToOnValueChanged(OnSearchbarValueChanged);
    }

    /// <summary>
    /// Reopens the panel after the warehouse closes, without resetting the recipe, amount or
    /// quality lists that OpenPopup would reset; registered as the warehouse close callback.
    /// </summary>
    public void RestorePopup()
    {
        base.OpenPopup();

        // ClosePopup cleared the manager flag when the warehouse closed this panel.
        IndustryProductionManager.Inst.isProductPanelOpen = true;

        // The right panel is shown again even if the material selection had hidden it.
        mainUiTransition.PlayTransitionIn(null, false);
        uiLeftTransitionComponent.PlayTransitionIn(null, false);
        uiRightTransitionComponent.PlayTransitionIn(null, false);

        isPanelActive = true;
    }

    /// <summary>
    /// Full setup for one factory facility at a port; isForceCloseOtherPopups chooses between the
    /// two base open paths, and the rest of the method runs the same either way.
    /// </summary>
    public void OpenPopup(string factoryIDIn, int portID, string portNameIn, int facilityIdIn,
        OnCloseFacilityPopup onCloseProductionPopupIn, bool isViewOnlyModeIn, bool isForceCloseOtherPopups = true)
    {
        // Reopening while already open runs ClosePopup first, which also invokes the previous
        // close callback before the new one is stored. The manager flag is set after it, because
        // ClosePopup clears it.
        if (isPopupOpened)
        {
            ClosePopup();
        }

        IndustryProductionManager.Inst.isProductPanelOpen = true;

        if (isForceCloseOtherPopups)
        {
            base.OpenPopup();
        }
        else
        {
            OpenPopupWithoutForceCloseOthers();
        }
        
        isViewOnlyMode = isViewOnlyModeIn;
        isPanelActive = true;
        factoryID = factoryIDIn;
        portName = portNameIn;
        facilityId = facilityIdIn;
        onCloseProductionPopup = onCloseProductionPopupIn;
        // An empty id means no recipe is selected; UpdateSelectionRecipe checks for it.
        currentRecipeID = "";
        currentAmount = 1;
        activeGrpObj.SetActive(false);
        // The page is reset before GenerateAvailableRecipeList runs, so a new factory starts on
        // its first page.
        pagingRow.ResetCurrentPage();

        targetLocation = PlayerData.Inventory.LOCATION_TYPES.Warehouse;
        targetLocationId = portID;

        // Both the facility level and the port's warehouse storage level must be above 0 for
        // production to be usable.
        upgradeTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portName, facilityId);
        var storageUpgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(portName);

        var portFacilitie = Facilities.PortFacilities.GetPortFacilitie(portName);
        // Supplies the per-level values read at upgradeTime - 1; for example, upgradeTime 2 reads
        // element 1.
        upgradeData = portFacilitie.GetUpgradableFacilityDataByIndex(facilityId);

        factoryNameText.text = LocalizationManager.Inst.GetLocalizedValue("production_header") + " : " +
                               LocalizationManager.Inst.GetLocalizedValue(
                                   PortsTravelDataManager.Inst.GetShortNameByID(portID));

        var factoryType = ProductionFacilityDataManager.Inst.GetFactoryTypeByID(factoryID);
        factoryIcon.sprite = ProductionFacilityDataManager.Inst.GetFactoryTypeIconSpriteByID(factoryType);
        factoryCommonNameText.text =
            LocalizationManager.Inst.GetLocalizedValue(ProductionFacilityDataManager.Inst.GetFullnameByID(factoryID));

        factoryLocationPanel.SetupLocation(factoryID);

        mainUiTransition.PlayTransitionIn(null, false);
        uiLeftTransitionComponent.PlayTransitionIn(null, false);
        uiRightTransitionComponent.PlayTransitionIn(null, false);

        var budget = PlayerManager.Inst.Inventory.GetCurrency("currency1");
        budgetText.text = budget.ToString("N0");

        // If either level is 0 or less, the place-order buttons are left untouched by
        // CheckOrderCanPlace, the current production section is not loaded, and hideObjects are
        // hidden.
        if (upgradeTime <= 0 || storageUpgradeTime <= 0)
        {
            isNeedUpgrade = true;
            needUpgradeObj.SetActive(true);
        }
        else
        {
            isNeedUpgrade = false;
            needUpgradeObj.SetActive(false);
        }

        // Outside view-only mode the warehouse button opens ship cargo and returns here through
        // RestorePopup; in view-only mode it simply closes this panel.
        if (!isViewOnlyMode)
        {
            openWarehouseButton.Reset();
            openWarehouseButton.SetupClickButtonFromFacility(() =>
            {
                if (PersistencePanel.Inst != null)
                {
                    PersistencePanel.Inst.OpenShipCargo(-1, -1);
                    PersistencePanel.Inst.SetWarehouseOnCloseCallback(RestorePopup);
                }
            });
        }
        else
        {
            openWarehouseButton.Reset();
            openWarehouseButton.SetupClickButtonFromFacility(() => { ClosePopup(); });
        }

        // Cleared first so that a row from a previous open is never selected when row 0 is not
        // spawned this time.
        firstRecipeRow = null;
        GenerateAvailableRecipeList();
        currentProductionSection.SetupIsNeedUpgrade(isNeedUpgrade);
        
        if (!isNeedUpgrade)
        {
            // Only reached when upgradeTime is at least 1, so the index is at least 0.
            currentProductionSection.SetupProduceableSlot(upgradeData.UpgradedValue[upgradeTime - 1]);
            currentProductionSection.ReloadList(factoryID);
        }

        // This relies on GenerateAvailableRecipeList having spawned the row whose original table
        // index is 0. If that row is not on the current page or in the current filter,
        // no row is selected.
        if (firstRecipeRow != null)
        {
            firstRecipeRow.Select();
        }

        // These objects are shown only when no upgrade is needed.
        for (int i = 0; i < hideObjects.Length; i++)
        {
            hideObjects[i].SetActive(!isNeedUpgrade);
        }

        // Forces the layouts to update in the same frame after the texts and lists above changed.
        for (int i = 0; i < rebuildRectTransformList.Length; i++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rebuildRectTransformList[i]);
        }
    }

    /// <summary>
    /// Closes the material selection first so it does not outlive the panel, then clears the search
    /// without firing its callbacks, so the next open lists the full table.
    /// </summary>
    public override void ClosePopup()
    {
        if (materialSelectionPanel.IsPanelActive())
        {
            materialSelectionPanel.ClosePopup();
        }

        base.ClosePopup();
        
        IndustryProductionManager.Inst.isProductPanelOpen = false;
        
        mainUiTransition.PlayTransitionOut(null, false);
        uiLeftTransitionComponent.PlayTransitionOut(null, false);
        uiRightTransitionComponent.PlayTransitionOut(null, false);
        isPanelActive = false;
        searchInput.ResetSearchTextWithoutCallback();
        filterSpawnedRecipe.Clear();
        // Invoked last, after all state is reset; OpenPopup relies on this to notify the previous
        // caller when it reopens.
        onCloseProductionPopup?.Invoke();
    }

    public bool IsPanelActive()
    {
        return isPanelActive;
    }

    /// <summary>
    /// With a filter active, only the filtered list is paged; otherwise the current page is rebuilt
    /// from the table without its hidden recipes.
    /// </summary>
    private void GenerateAvailableRecipeList()
    {
        if (filterSpawnedRecipe.Count > 0)
        {
            SpawnFilteredRecipeList();
        }
        else
        {
            ClearChildren(availableRecipeGrp);
            var tableRecipe = ProductionFacilityDataManager.Inst.GetRecipeTableByID(factoryID);
            List<string> filteredRecipeTable = new();
            foreach (var recipe in tableRecipe)
            {
                // Hidden recipes are excluded from paging here, as they are in the search filter
                // in OnSearchbarValueChanged.
                if (RecipeDataManager.Inst.GetIsHiddenByID(recipe)) continue;
                filteredRecipeTable.Add(recipe);
            }

            for (int i = 0; i < maxPageAvailableRecipe; i++)
            {
                // Page-relative to list index; for example, page 2 with 6 rows per page covers
                // indices 12 to 17.
                var index = i + (pagingRow.CurrentPage * maxPageAvailableRecipe);

                // This breaks out of the loop, so on a partial last page the UpdateRecipeMaxPage
                // call at the end of the method still runs.
                if (index > filteredRecipeTable.Count - 1) break;
                // Position in the full table, hidden recipes included; this names the row and
                // decides firstRecipeRow. IndexOf returns the first match.
                var indexOriginal = ProductionFacilityDataManager.Inst.GetRecipeTableByID(factoryID).IndexOf(filteredRecipeTable[index]);
                GenerateAvailableRecipeRow(filteredRecipeTable[index], indexOriginal);
            }

            // Passes false so the paging row does not change the current page while it redraws.
            UpdateRecipeMaxPage(filteredRecipeTable.Count,false);
        }
    }

    private void UpdateRecipeMaxPage(int count, bool UpdatePage)
    {
        // Integer division gives the last page index; for example, 13 recipes with 6 per page
        // gives 12 / 6 = 2, so pages 0 to 2. A count of 0 gives -1 / 6, which truncates to 0.
        maxPage = ((count - 1) / maxPageAvailableRecipe);
        pagingRow.ReloadMaxpage(maxPage, UpdatePage);
    }

    /// <summary>
    /// Spawns one recipe row from the template under the list group.
    /// </summary>
    private void GenerateAvailableRecipeRow(string recipeID, int index)
    {
        var row = Instantiate(availableRecipeRowTemplate, availableRecipeGrp);
        row.gameObject.SetActive(true);
        row.name = $"AvailableRecipeRow {index.ToString()}";

        row.Setup(recipeID);

        // A selected row loses interactability, so clicking it again cannot turn it off; it
        // becomes interactable again when its toggle turns off.
        row.AddToggleListener(b =>
        {
            if (b)
            {
                OnSelectRecipe(recipeID);
            }

            row.Toggle.interactable = !b;
        });

        // Index is the original table position, so only the table's first recipe becomes
        // firstRecipeRow.
        if (index == 0)
        {
            firstRecipeRow = row;
        }
    }

    /// <summary>
    /// Rebuilds the filter by a case-insensitive substring match on localized recipe names; for
    /// example, "pl" matches a name "Plate". It then redraws from the first page.
    /// </summary>
    private void OnSearchbarValueChanged(string value)
    {
        // An emptied search box fires the reset event first. The filter loop below then runs with
        // an empty string, which every name contains, so the filter ends up holding every
        // visible recipe in the table.
        if (filterSpawnedRecipe.Count > 0 && string.IsNullOrEmpty(value))
        {
            // If search result is not zero and seach input is empty -> trigger reset event
            searchInput.OnReset();
        }

        // Filter Recipe
        filterSpawnedRecipe.Clear();
        // Hidden recipes are skipped, as in the unfiltered list.
        foreach (var recipe in ProductionFacilityDataManager.Inst.GetRecipeTableByID(factoryID))
        {
            if (RecipeDataManager.Inst.GetIsHiddenByID(recipe)) continue;
            if (LocalizationManager.Inst
                .GetLocalizedValue(RecipeDataManager.Inst.GetRecipeNameByID(recipe))
                .ToLower()
                .Contains(value.ToLower()))
            {
                filterSpawnedRecipe.Add(recipe);
            }
        }

        // Results always start on the first page, so a page number from a previous query is not
        // reused.
        pagingRow.ResetCurrentPage();

        // Spawn filtered recipe
        SpawnFilteredRecipeList();
    }

    /// <summary>
    /// Clears and respawns the current page of filterSpawnedRecipe, then recomputes the page count
    /// from the filter size.
    /// </summary>
    private void SpawnFilteredRecipeList()
    {
        var actualSpawnedRecipe = 0;
        if (filterSpawnedRecipe.Count > 0)
        {
            ClearChildren(availableRecipeGrp);
            for (int i = 0; i < maxPageAvailableRecipe; i++)
            {
                var index = i + (pagingRow.CurrentPage * maxPageAvailableRecipe);

                if (index > filterSpawnedRecipe.Count - 1) break;
                actualSpawnedRecipe++;
                var indexOriginal = ProductionFacilityDataManager.Inst.GetRecipeTableByID(factoryID).IndexOf(filterSpawnedRecipe[index]);
                GenerateAvailableRecipeRow(filterSpawnedRecipe[index], indexOriginal);
            }
        }

        UpdateRecipeMaxPage(filterSpawnedRecipe.Count, false);
    }

    /// <summary>
    /// GenerateInputMaterialList must run before UpdateRecipeSectionByAmount, because the latter
    /// iterates the new slot list and checks the new quality lists.
    /// </summary>
    private void OnSelectRecipe(string recipeID)
    {
        activeGrpObj.SetActive(true);

        currentRecipeID = recipeID;
        currentAmount = 1;
        // If the toggle was on, this fires its listener and shows the amount group again, unless
        // an upgrade is needed.
        isRepeatOrderToggle.isOn = false;
        GenerateInputMaterialList();
        UpdateRecipeSectionByAmount();

        UpdateInputAmount();
    }

    /// <summary>
    /// Redraws the output side for currentRecipeID and currentAmount; only the first output entry
    /// of the recipe is used.
    /// </summary>
    public void UpdateRecipeSectionByAmount()
    {
        amountOutputText.text = currentAmount.ToString();
        
        var outputData = RecipeDataManager.Inst.GetOutputByID(currentRecipeID);
        var recipeOutput = RecipeDataManager.Inst.ConvertOutput(outputData[0]);
        var itemData = GameItemManager.Inst.GetItemData(recipeOutput.itemID);

        // Everything type-specific is hidden first, and each case below turns on only what it
        // needs.
        shipBG.SetActive(false);
        magnifyButton.gameObject.SetActive(false);

        foreach (var bg in shipColorBG) bg.SetActive(false);

        // Officer and airframe outputs take their icon and name from the officer and airship data
        // instead of the item's own sprite.
        switch (itemData.Type)
        {
            case GameData.Item.ItemTypes.KeyItem:
            case GameData.Item.ItemTypes.Literature:
            case GameData.Item.ItemTypes.Consumable:
            case GameData.Item.ItemTypes.ShipPart:
            case GameData.Item.ItemTypes.Component:
            case GameData.Item.ItemTypes.Material:
            case GameData.Item.ItemTypes.Resource:
            case GameData.Item.ItemTypes.Goods:
            case GameData.Item.ItemTypes.Permit:
            case GameData.Item.ItemTypes.Valuable:
            {
                // Ship parts take their icon from the part type; all other listed types use the
                // item type.
                if (itemData.Type == GameData.Item.ItemTypes.ShipPart)
                {
                    var partData = PartManager.Inst.GetPartData(itemData.Id);
                    itemOutputSprite.sprite =
                        IconSpriteManager.Inst.GetPartIcon(partData.PartType, itemData.Sprite);
                }
                else
                {
                    itemOutputSprite.sprite = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);
                }
                magnifyButton.gameObject.SetActive(true);
                // This method runs on every amount change, so old listeners are removed to keep
                // one click from opening several popups.
                magnifyButton.onClick.RemoveAllListeners();
                magnifyButton.onClick.AddListener(() =>
                {
                    if (!string.IsNullOrEmpty(itemData.Id))
                    {
                        PersistencePanel.Inst.TrackingPanel.OpenPopup(itemData.Id, -1, null);
                    }
                });
                borderOutputSprite.color = GlobalData.GetColorFromRarity(itemData.Rarity);
                itemOutputNameText.text = LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName);
                break;
            }
            case GameData.Item.ItemTypes.Officer:
            {
                // The officer index is the item id after the "Tofficer_" prefix; for example,
                // "Tofficer_12" reads entry 12. Int32.Parse throws if the rest is not a number.
                var officerId = itemData.Id.Substring("Tofficer_".Length);
                var officerData = OfficerDataManager.Inst.officersDataList[Int32.Parse(officerId)];
                itemOutputSprite.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(officerData);
                borderOutputSprite.color = GlobalData.GetColorFromRarity(GameData.Item.ItemRarities.Legendary);
                itemOutputNameText.text =
                    LocalizationManager.Inst.GetLocalizedValue(officerData.Name);
                break;
            }
            case GameData.Item.ItemTypes.Airframe:
            {
                magnifyButton.gameObject.SetActive(true);
                magnifyButton.onClick.RemoveAllListeners();
                // The ship id is the text after the "Tship_" prefix; the same string is also
                // passed to the information popup.
                var shipID = itemData.Id.Substring("Tship_".Length);
                var shipData =
                    AirshipManager.Inst.GetShipDataByShipId(Int32.Parse(shipID));
                itemOutputSprite.sprite = AirframesManager.Inst.GetFrameBadgeSprite(shipData.FrameId);
                borderOutputSprite.color = GlobalData.GetColorFromRarity(GameData.Item.ItemRarities.Common);
                shipBG.SetActive(true);
                // The airframe class enum value is used as the index into shipColorBG, so that
                // list must follow the enum order.
                var colorBGIndex = (int)AirframesManager.Inst.GetAirframeclassByID(shipData.FrameId);
                shipColorBG[colorBGIndex].SetActive(true);
                itemOutputNameText.text = LocalizationManager.Inst.GetLocalizedValue(shipData.GetShipName());

                magnifyButton.onClick.AddListener(() => { PersistencePanel.Inst.OpenShipInformationPopup(shipID, shipData); });

                break;
            }
        }

        //set quality
        CalculateQuality(recipeOutput.qualityOverride);


        // Duration of one batch; the total for several batches is computed separately below.
        var ts = new TimeSpan();
        ts = TimeSpan.FromSeconds(RecipeDataManager.Inst.GetProductionTimeByID(currentRecipeID));

        #region?

        // Sums the officer trait percentages for power-plant part cost; the next loop does the
        // same for drive part cost.
        var ppdiscount = 0f;

        foreach (float v in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartPowerPlantProductionCost, ModTypes.Percent))
        {
            ppdiscount += v;
        }

        var propulsiondiscount = 0f;
        foreach (float v in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartDriveProductionCost, ModTypes.Percent))
        {
            propulsiondiscount += v;
        }

        #endregion

        // Base cost of one batch; it is changed only when the output is a power plant or an engine
        // part.
        currentSumCost = RecipeDataManager.Inst.GetProductionCostByID(currentRecipeID); 

        if (itemData.Type == GameData.Item.ItemTypes.ShipPart)
        {
            var partData = PartManager.Inst.GetPartData(recipeOutput.itemID);
            if (partData.PartType == PartTypes.PowerPlant)
            {
                // Adds the summed percentage and truncates to int; for example, a cost of 1000
                // with a sum of -15 gives 1000 + 1000 * -0.15 = 850.
                currentSumCost = (int)(currentSumCost + (currentSumCost * (ppdiscount * 0.01f)));
            }
            else if (partData.PartType == PartTypes.Engine)
            {
                currentSumCost = (int)(currentSumCost + (currentSumCost * (propulsiondiscount * 0.01f)));
            }
        }

        // Several batches show their totals in brackets; for example, 850 per batch times 3 shows
        // "850 (2,550)", and 90 s times 3 shows "1 m 30 s  (4 m 30 s )".
        if (currentAmount > 1)
        {
            amountOutputPerUnitText.text = recipeOutput.amount.ToString() + "x";
            amountOutputSumText.text = "(" + (recipeOutput.amount * currentAmount).ToString("N0") + ")";
            var ts2 = new TimeSpan();
            ts2 = TimeSpan.FromSeconds(RecipeDataManager.Inst.GetProductionTimeByID(currentRecipeID) * currentAmount);
            durationOutputSumText.text = GetDurationTimeText(ts) + " (" + GetDurationTimeText(ts2) + ")";
            var currentSumCostMulti = currentSumCost * currentAmount;


            // The total is shown in red when the budget is below it; a single batch is never
            // marked.
            if (PlayerManager.Inst.Inventory.GetCurrency("currency1") >= currentSumCostMulti)
            {
                costOutputSumText.text = currentSumCost.ToString("N0") + " (" +
                                         currentSumCostMulti.ToString("N0") + ")";
            }
            else
            {
                costOutputSumText.text = currentSumCost.ToString("N0") + "<color=red> (" +
                                         currentSumCostMulti.ToString("N0") + ")</color>";
            }
        }
        else
        {
            amountOutputPerUnitText.text = recipeOutput.amount.ToString() + "x";
            amountOutputSumText.text = "";
            durationOutputSumText.text = GetDurationTimeText(ts);
            costOutputSumText.text = currentSumCost.ToString("N0");
        }

        // Each slot gets the batch count and the warehouse it draws from.
        foreach (var toggle in inputMaterialSlotToggleList)
        {
            toggle.UpdateAmountTarget(currentAmount, targetLocation, targetLocationId);
        }

        // Runs last so the place-order button reflects both the new quality lists and the fresh
        // order count.
        UpdateOrderCount();
    }

    /// <summary>
    /// Counts every entry in the factory's order list and shows it against placeOrderLimit, then
    /// updates the button.
    /// </summary>
    public void UpdateOrderCount()
    {
        var factoryOrderList = IndustryProductionManager.Inst.GetFactoryOrderList(factoryID);
        tmpOrderCount = factoryOrderList.Count;
        placeOrderLimitText.text = "(" + tmpOrderCount.ToString() + "/" + placeOrderLimit.ToString() + ")";
        foreach (var rect in rebuildTextRectTransformList)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }

        CheckOrderCanPlace();
    }

    /// <summary>
    /// Pushes each input's allowed qualities to its slot, then recomputes quality and the button
    /// state; it relies on the slot and quality lists sharing indices.
    /// </summary>
    public void UpdateInputAmount()
    {
        for (int i = 0; i < inputMaterialSlotToggleList.Count; i++)
        {
            inputMaterialSlotToggleList[i].SetCurrentAmount(requestInputMaterialsQualityList[i]);
        }
        
        // Reads the first output entry for its qualityOverride, as UpdateRecipeSectionByAmount
        // does.
        var output = RecipeDataManager.Inst.GetOutputByID(currentRecipeID);
        var recipeOutput = RecipeDataManager.Inst.ConvertOutput(output[0]);

        //set quality
        CalculateQuality(recipeOutput.qualityOverride);
        CheckOrderCanPlace();
    }

    private void ChangeAmountPlus(int amount)
    {
        currentAmount = currentAmount + amount;
        // Upper clamp; for example, 45 + 10 gives 55, which is stored as 50.
        if (currentAmount > 50) currentAmount = 50;
        UpdateRecipeSectionByAmount();
    }

    private void ChangeAmountMinus(int amount)
    {
        currentAmount = currentAmount - amount;
        // Lower clamp; for example, 5 - 10 gives -5, which is stored as 1.
        if (currentAmount < 1) currentAmount = 1;
        UpdateRecipeSectionByAmount();
    }

    private void ChangeAmountMax()
    {
        currentAmount = 50;
        UpdateRecipeSectionByAmount();
    }

    private void ChangeAmountMin()
    {
        currentAmount = 1;
        UpdateRecipeSectionByAmount();
    }

    /// <summary>
    /// Returns false if any input allows no quality. Only when no upgrade is needed does it also
    /// apply the order limit and switch between the active and inactive buttons. A recipe with no
    /// inputs passes the quality check.
    /// </summary>
    public bool CheckOrderCanPlace()
    {
        bool canPlace = true;

        for (int i = 0; i < requestInputMaterialsQualityList.Count; i++)
        {
            if (requestInputMaterialsQualityList[i].Count <= 0)
            {
                canPlace = false;
            }
        }

        // While an upgrade is needed, the button objects are not touched here.
        if (!isNeedUpgrade)
        {
            if (tmpOrderCount >= placeOrderLimit)
            {
                canPlace = false;
                placeOrderButton.gameObject.SetActive(false);
                inactivePlaceOrderButton.SetActive(true);
            }
            else
            {
                placeOrderButton.gameObject.SetActive(true);
                inactivePlaceOrderButton.SetActive(false);
                placeOrderButton.interactable = canPlace;
            }
        }

        return canPlace;
    }

    /// <summary>
    /// Stores the expected output quality range in tmpCalQualityMin and tmpCalQualityMax.
    /// </summary>
    public void CalculateQuality(int qualityOverride)
    {
        // A positive override is 1-based; for example, 3 gives quality index 2 for both the
        // minimum and the maximum.
        if (qualityOverride > 0)
        {
            tmpCalQualityMin = (ItemQuality)(qualityOverride - 1);
            tmpCalQualityMax = (ItemQuality)(qualityOverride - 1);
        }
        else
        {
            // Otherwise it takes an average of each quality-counted input's lowest and highest
            // allowed quality, weighted by that input's amount.
            int sumRangeQualityMin = 0, sumRangeQualityMax = 0, weightSum = 0;
            for (int i = 0; i < requestInputMaterialsQualityList.Count; i++)
            {
                if (recipeInputList[i].isCalculateQuality)
                {
                    // The start values are outside the 0 to 9 range, so an empty list adds 10 and
                    // -1 to the sums.
                    int iMin = 10, iMax = -1;
                    for (int j = 0; j < requestInputMaterialsQualityList[i].Count; j++)
                    {
                        if ((int)requestInputMaterialsQualityList[i][j] < iMin)
                        {
                            iMin = (int)requestInputMaterialsQualityList[i][j];
                        }

                        if ((int)requestInputMaterialsQualityList[i][j] > iMax)
                        {
                            iMax = (int)requestInputMaterialsQualityList[i][j];
                        }
                    }

                    // Example: input A with amount 2 allowing {3,5} and input B with amount 1
                    // allowing {6} give a minimum sum of 12, a maximum sum of 16 and a weight of
                    // 3.
                    sumRangeQualityMin += iMin * recipeInputList[i].amount;
                    sumRangeQualityMax += iMax * recipeInputList[i].amount;
                    weightSum += recipeInputList[i].amount;
                }
            }

            // Continuing the example: 12 / 3 rounds to 4 and 16 / 3 rounds to 5. Mathf.RoundToInt
            // sends .5 to the even number, and the result is clamped to the ten qualities 0 to 9.
            var iResultMin = Mathf.Clamp(Mathf.RoundToInt((float)sumRangeQualityMin / weightSum), 0, 9);
            var iResultMax = Mathf.Clamp(Mathf.RoundToInt((float)sumRangeQualityMax / weightSum), 0, 9);

            tmpCalQualityMin = (ItemQuality)iResultMin;
            tmpCalQualityMax = (ItemQuality)iResultMax;
        }

        // The quality label is blanked; the computed range is kept only in the two fields.
        qualityOutputText.text = "";
    }

    /// <summary>
    /// Builds one order from the panel state, but only if CheckOrderCanPlace passes at the moment
    /// of the click.
    /// </summary>
    public void OnPressPlaceOrder()
    {
        if (CheckOrderCanPlace())
        {
            var tmpIndustryProductOrder = new IndustryProductOrder();

            for (int i = 0; i < recipeInputList.Count; i++)
            {
                tmpIndustryProductOrder.requestInputMaterialsID.Add(recipeInputList[i].itemID);
                tmpIndustryProductOrder.requestInputMaterialsAmount.Add(recipeInputList[i].amount);
                tmpIndustryProductOrder.requestInputMaterialsIsCalculateQuality.Add(
                    recipeInputList[i].isCalculateQuality);
            }

            // Stored by reference; the reselection after the sound delay assigns fresh lists to
            // this panel, so the next order does not reuse these ones.
            tmpIndustryProductOrder.requestInputMaterialsQuality = requestInputMaterialsQualityList;

            // Cost of one batch, not multiplied by currentAmount.
            tmpIndustryProductOrder.inputCost = currentSumCost;

            var output = RecipeDataManager.Inst.GetOutputByID(currentRecipeID);
            var recipeOutput = RecipeDataManager.Inst.ConvertOutput(output[0]);

            // Both time fields start at one batch's duration.
            tmpIndustryProductOrder.produceTime = RecipeDataManager.Inst.GetProductionTimeByID(currentRecipeID);
            tmpIndustryProductOrder.maxProduceTime = RecipeDataManager.Inst.GetProductionTimeByID(currentRecipeID);

            tmpIndustryProductOrder.factoryID = factoryID;
            tmpIndustryProductOrder.portName = portName;
            tmpIndustryProductOrder.facilityId = facilityId;

            tmpIndustryProductOrder.itemID = recipeOutput.itemID;
            tmpIndustryProductOrder.amount = recipeOutput.amount;
            // Both batch fields start at the chosen batch count.
            tmpIndustryProductOrder.currentBatch = currentAmount;
            tmpIndustryProductOrder.maxBatch = currentAmount;
            tmpIndustryProductOrder.condition = ItemCondition.Regula;
            tmpIndustryProductOrder.status = ProduceProcessStatus.Waiting;
            tmpIndustryProductOrder.location = targetLocation;
            tmpIndustryProductOrder.locationId = targetLocationId;
            tmpIndustryProductOrder.inputLocation = PlayerData.Inventory.LOCATION_TYPES.Warehouse;
            tmpIndustryProductOrder.inputLocationId = targetLocationId;
            tmpIndustryProductOrder.order = 0;
            tmpIndustryProductOrder.isIgnoreQualityControl = true;
            tmpIndustryProductOrder.isRepeat = isRepeatOrderToggle.isOn;

            tmpIndustryProductOrder.quality = ItemQuality.I;

            // The manager receives the order first, so ReloadList shows it right away.
            IndustryProductionManager.Inst.AddOrder(factoryID, tmpIndustryProductOrder);
            currentProductionSection.ReloadList(factoryID);
            // The sound, recipe reset and currency refresh happen after a delay.
            StartCoroutine(WaitAndPlayProductSound());
        }
    }

    /// <summary>
    /// After the delay, posts the Wwise produce event on the main camera, then reselects the recipe
    /// and refreshes the budget.
    /// </summary>
    IEnumerator<WaitForSeconds> WaitAndPlayProductSound()
    {
        // Delay 0.1 second is for spamming click better sound effect
        yield return new WaitForSeconds(0.1f);
        AkSoundEngine.PostEvent("Play_Produce_Mine", CameraManager.Inst.MainCamera.gameObject);
        // Reselecting resets the amount to 1, turns the repeat toggle off and restores every
        // input's full quality list.
        UpdateSelectionRecipe();
        UpdateCurrencyText();
    }

    /// <summary>
    /// Reruns OnSelectRecipe for the current recipe if one is selected, which resets its amount,
    /// repeat toggle and quality lists.
    /// </summary>
    public void UpdateSelectionRecipe()
    {
        if (!string.IsNullOrEmpty(currentRecipeID))
        {
            OnSelectRecipe(currentRecipeID);
        }
    }
    
    /// <summary>
    /// Reads the same currency as OpenPopup and pushes it both to this panel and to
    /// PersistencePanel.
    /// </summary>
    public void UpdateCurrencyText()
    {
        var budget = PlayerManager.Inst.Inventory.GetCurrency("currency1");
        budgetText.text = budget.ToString("N0");

        PersistencePanel.Inst.SetCurrencyAmount(budget);

        foreach (var rect in rebuildTextRectTransformList)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }
    }

    //ingredient

    private void GenerateInputMaterialList()
    {
        // Rebuilds the slots and all three per-input lists from scratch, so their indices match
        // the new recipe's input order.
        ClearChildren(inputGrp);
        inputMaterialSlotToggleList = new();

        cacheRequestInputMaterialsQualityList = new();
        requestInputMaterialsQualityList = new();

        recipeInputList = new List<RecipeInput>();

        var inputData = RecipeDataManager.Inst.GetInputByID(currentRecipeID);

        for (int i = 0; i < inputData.Count; i++)
        {
            var index = i;
            RecipeInput recipeInput = RecipeDataManager.Inst.ConvertInput(inputData[index]);

            recipeInputList.Add(recipeInput);
            GenerateInputMaterialRow(recipeInput, index);
        }
    }

    /// <summary>
    /// Creates one input slot showing the item and the amount per batch. Selecting the slot opens
    /// the material selection for this input, and deselecting it closes that selection.
    /// </summary>
    private void GenerateInputMaterialRow(RecipeInput recipeInput, int index)
    {
        var row = Instantiate(inputMaterialSlotToggleTemplate, inputGrp);
        row.gameObject.SetActive(true);
        row.name = $"InputMaterialRow {index.ToString()}";

        var pBarAmount = "";

        row.Setup(recipeInput.itemID, pBarAmount);
        row.SetTmpAmount(recipeInput.amount);

        row.AddToggleListener(b =>
        {
            if (b)
            {
                OnSelectInputMaterialRow(recipeInput, index);
            }
            else
            {
                OnUnselectInputMaterialRow();
            }
        });
        inputMaterialSlotToggleList.Add(row);

        // Every input starts with all ten qualities 0 to 9 allowed, the same range
        // CalculateQuality clamps to.
        var tmpQualityList = new List<ItemQuality>();
        for (var i = 0; i < 10; i++)
        {
            var itemQuality = (ItemQuality)i;
            tmpQualityList.Add(itemQuality);
        }

        // The same list instance is added to both the cache and the request list.
        cacheRequestInputMaterialsQualityList.Add(tmpQualityList);
        requestInputMaterialsQualityList.Add(tmpQualityList);

        // The slot starts non-interactable.
        row.Toggle.interactable = false;

        row.SetAllowItemTrackerOpenPopupLink(true);
    }

    /// <summary>
    /// Opens the selection for one input with its current allowed list, and hides the right-side
    /// panel while it is open.
    /// </summary>
    private void OnSelectInputMaterialRow(RecipeInput recipeInput, int index)
    {
        materialSelectionPanel.OpenPopup(recipeInput, index, requestInputMaterialsQualityList[index]);
        CloseLocationPanel();
    }

    /// <summary>
    /// Reverses OnSelectInputMaterialRow: closes the selection and shows the right-side panel
    /// again.
    /// </summary>
    private void OnUnselectInputMaterialRow()
    {
        materialSelectionPanel.ClosePopup();
        OpenLocationPanel();
    }

    /// <summary>
    /// In view-only mode the right-side panel is never moved by these two methods.
    /// </summary>
    public void OpenLocationPanel()
    {
        if (!isViewOnlyMode)
        {
            uiRightTransitionComponent.PlayTransitionIn(null, false);
        }
    }

    public void CloseLocationPanel()
    {
        if (!isViewOnlyMode)
        {
            uiRightTransitionComponent.PlayTransitionOut(null, false);
        }
    }

    #region Misc

    /// <summary>
    /// Destroys the children of a group, except those whose names start with "*".
    /// </summary>
    private void ClearChildren(Transform _parent)
    {
        Transform child = null;

        // Unity's Destroy takes effect at the end of the frame, so childCount does not drop while
        // this loop runs.
        for (int i = 0; i < _parent.transform.childCount; i++)
        {
            child = _parent.transform.GetChild(i);

            // If game object name start with "*" dont clear that object
            if (!child.name.StartsWith("*"))
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Builds text from the non-zero parts only; for example, 3725 seconds gives "1 H 2 m 5 s ",
    /// and a zero span gives an empty string.
    /// </summary>
    private string GetDurationTimeText(TimeSpan span)
    {
        var durationText = "";

        if (span.Days >= 1)
        {
            durationText += span.Days.ToString() + " D ";
        }

        if (span.Hours >= 1)
        {
            durationText += span.Hours.ToString() + " H ";
        }

        if (span.Minutes >= 1)
        {
            durationText += span.Minutes.ToString() + " m ";
        }

        if (span.Seconds >= 1)
        {
            durationText += span.Seconds.ToString() + " s ";
        }

        return durationText;
    }

    /// <summary>
    /// Sets the ignore toggle on only when every input's allowed list has as many entries as its
    /// full cached list.
    /// </summary>
    public void CheckRequestInputMaterialsQualityList()
    {
        bool hideQualityControlToggle = true;
        for (int i = 0; i < requestInputMaterialsQualityList.Count; i++)
        {
            if (requestInputMaterialsQualityList[i].Count != cacheRequestInputMaterialsQualityList[i].Count)
            {
                hideQualityControlToggle = false;
            }
        }

        // Sets the toggle without notifying, because its Awake listener would otherwise overwrite
        // requestInputMaterialsQualityList.
        ignoreItemQualityControlToggle.SetIsOnWithoutNotify(hideQualityControlToggle);
    }

    #endregion
}
