/*
 * Lists merchant offers for the ship editor, a page at a time, on a fixed pool of reused buttons.
 * Setup must run first: it takes a snapshot of the player's currency and gathers offers from this
 * port's facilities that have a merchant arrival connection. Until Setup runs, ReloadMerchantTab
 * does nothing. Nothing here deducts currency. BuyItem and RejectOffer only add or remove pending
 * PlayerTransactionInShipyard entries, and the shown budget, cost row and per-offer stock are
 * derived from that list on each reload. Update then animates the budget and cost text toward the
 * targets set during the reload, and clicks pass the chosen offer to
 * shipEditorManager.OnSelectMerchantPart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.InputSystem;
using Facilities;
using ShipEditor;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
public class MerchantTabInShipEditor : MonoBehaviour
{
    /// <summary>
    /// Pairs an offer with its numeric sort key, item short name and merchant id, so
    /// GetSortedItemsDataList can order by key, then name, then merchant.
    /// </summary>
    [Serializable]
    private struct SortedData
    {
        public string merchantID;
        public MerchantOfferInShipyardData itemDataValue;
        public int sortedValue;
        public string name;
        public SortedData(string merchantID, MerchantOfferInShipyardData itemDataValue, int sortedValue, string name)
        {
            this.merchantID = merchantID;
            this.itemDataValue = itemDataValue;
            this.sortedValue = sortedValue;
            this.name = name;
        }
    }
    
    /// <summary>
    /// Sets both the page size and the number of buttons pooled in Awake, so one page never needs
    /// more buttons than the pool holds.
    /// </summary>
    [SerializeField]
    int MAX_PAGE_INVENTORY = 8;

    [SerializeField] TradingItemButton tradingItemButtonTemplate;

    [SerializeField] RectTransform partGrpParent;
    [SerializeField] TextMeshProUGUI playerBudgetText;
    /// <summary>
    /// Length in seconds of the count-up animation; it is the divisor of the progress fraction, so
    /// a positive value is assumed.
    /// </summary>
    [SerializeField] float MoneyCountTextDuration;
    [SerializeField] PagingRow pagingRow;

    [SerializeField] TextMeshProUGUI costText;
    [SerializeField] GameObject costRowObj;

    bool isSetup;
    ShipEditorManager shipEditorManager;
    /// <summary>
    /// Currency read in Setup; the budget is always this snapshot minus pending purchases, never a
    /// live inventory value.
    /// </summary>
    int playerStartBudget;
    /// <summary>
    /// Each current value is moved toward its target every frame while triggerAnimationBudgetTime
    /// is above zero.
    /// </summary>
    int currentAnimationBudget;
    int targetAnimationBudget;
    int currentAnimationCost;
    int targetAnimationCost;
    /// <summary>
    /// Seconds left in the running count animation; zero means values are snapped to their targets.
    /// </summary>
    float triggerAnimationBudgetTime;
    /// <summary>
    /// Set when a click can't be afforded; it tints the budget text red and clears itself once the
    /// text is close to pure red.
    /// </summary>
    public bool NoBudgetfund;

    /// <summary>
    /// Pending purchases, one per grid position they were placed at; their prices sum to sumCost.
    /// </summary>
    [HideInInspector] public List<PlayerTransactionInShipyard> playerTransactionList = new List<PlayerTransactionInShipyard>();

    Color defaultBudgetColorText;

    /// <summary>
    /// Unfiltered, unsorted offers gathered in Setup; reloads always start again from this list.
    /// </summary>
    List<MerchantOfferInShipyardData> rawMerchantOffer;
    /// <summary>
    /// Sorted and filtered copy whose AvailableAmount already has pending purchases taken off; page
    /// indices and click closures index into it.
    /// </summary>
    List<MerchantOfferInShipyardData> currentTradingItemsData;
    List<TradingItemButton> tradingItemButtonPool = new List<TradingItemButton>();
    /// <summary>
    /// Maps an index in currentTradingItemsData to the button showing it, for the current page
    /// only.
    /// </summary>
    Dictionary<int, TradingItemButton> tradingItemButtonDict = new Dictionary<int, TradingItemButton>();

    /// <summary>
    /// Cached total of pending prices; only GetPlayerBudget refreshes it, so other readers see the
    /// last computed value.
    /// </summary>
    int sumCost = 0;
    protected void Awake()
    {
        // Read before any tint is applied, so the fade back in Update returns to the designed
        // color.
        defaultBudgetColorText = playerBudgetText.color;

        SetupItemButtonPool();
        // The paging row calls GenerateTradingItemsButton whenever the page changes.
        pagingRow.SetupOnUpdatePage(GenerateTradingItemsButton);
    }
    void SetupItemButtonPool()
    {
        tradingItemButtonPool.Clear();
        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            SpawnTradingItemButton();
        }
    }
    void SpawnTradingItemButton()
    {
        TradingItemButton button = Instantiate(tradingItemButtonTemplate);
        // Passing false keeps the template's local layout values under the grid parent instead of
        // preserving its world position.
        button.transform.SetParent(partGrpParent.transform, false);
        tradingItemButtonPool.Add(button);
        button.gameObject.SetActive(false);
    }
    /// <summary>
    /// Clears pending purchases and cost, then walks every FacilityTypes value that the port's data
    /// has a building table for, keeping facilities whose arrival connections include Merchant.
    /// </summary>
    public void Setup(ShipEditorManager shipEditorManagerIn)
    {
        isSetup = true;
        sumCost = 0;

        rawMerchantOffer = new List<MerchantOfferInShipyardData>();
        playerTransactionList = new List<PlayerTransactionInShipyard>();

        shipEditorManager = shipEditorManagerIn;

        currentAnimationCost = sumCost;
        targetAnimationCost = sumCost;

        playerStartBudget = PlayerManager.Inst.Inventory.GetCurrency("currency1");
        // The transaction list was just emptied, so both values equal playerStartBudget; the call
        // also hides the cost row.
        currentAnimationBudget = GetPlayerBudget();
        targetAnimationBudget = GetPlayerBudget();

        pagingRow.ResetCurrentPage();

        var portController = SceneController.Inst.GetGameController<PortController>();
        var currentPortData = PortsTravelDataManager.Inst;
        string streamAssetsfileName = currentPortData.GetStreamAssetsNameByID(portController.CurrentPortLocation.PortID);
        PortFacilities portFacilities = PortFacilities.GetPortFacilitie(streamAssetsfileName);
        var allFacilitiesType = (FacilityTypes[])Enum.GetValues(typeof(FacilityTypes));
        foreach (var type in allFacilitiesType)
        {
            var name = type.ToString();
            if (portFacilities.IsHasBuildingTable(name))
            {
                var connectionType = FacilityConnectionTypes.Merchant;
                var facilitiesIDs = portFacilities.GetFacilitiesList(name);
                foreach (var id in facilitiesIDs)
                {
                    FacilityData data = portFacilities.GetFacilityDataByIndex(id);
                    if (data != null && data.Arrivalconnectiontypes.Contains(connectionType))
                    {
                        bool hasItemCondition = false;
                        // The first Merchant entry's position selects both the arrival condition
                        // and the connection id, so those lists are read as parallel to
                        // Arrivalconnectiontypes.
                        int connectionIndex = data.Arrivalconnectiontypes.IndexOf(FacilityConnectionTypes.Merchant);
                        // A facility with no arrival and no departure conditions is always open;
                        // otherwise the arrival condition at the merchant index must exist and be met.
                        if (data.Arrivalitemconditions.Count == 0 && data.Departureitemconditions.Count == 0)
                        {
                            hasItemCondition = true;
                        }
                        else if (connectionIndex < data.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(data.Arrivalitemconditions[connectionIndex]))
                        {
                            hasItemCondition = true;
                        }
                        if (hasItemCondition)
                        {
                            // Offers from every qualifying facility are appended as they are, with
                            // no merging of duplicates.
                            var merchantOffer = MerchantExtension.CheckRestockAndGetSellItem(data.Arrivalconnectionids[connectionIndex], portController.CurrentPortLocation.PortID, streamAssetsfileName, id, data.IconName);
                            rawMerchantOffer.AddRange(merchantOffer);
                        }
                    }
                }
            }
        }
        ReloadMerchantTab();
    }
    /// <summary>
    /// Rebuilds the list from rawMerchantOffer with the editor's current filter, so stock
    /// deductions are recomputed from scratch rather than piling up across reloads.
    /// </summary>
    public void ReloadMerchantTab()
    {
        if (!isSetup)
        {
            return;
        }
        currentTradingItemsData = GetSortedItemsDataList(rawMerchantOffer, shipEditorManager.GetCurrenFilter());
        for (int i = 0; i < currentTradingItemsData.Count; i++)
        {
            // Offers whose AvailableAmount is 999 are left unchanged. Any other offer loses one
            // per pending purchase with the same RefID and MerchantID: stock 3 with two pending
            // purchases shows 1.
            if (currentTradingItemsData[i].AvailableAmount != 999)
            {
                var purchaseList = playerTransactionList.FindAll(s => s.RefID == currentTradingItemsData[i].RefID && s.MerchantID == currentTradingItemsData[i].MerchantID);
                MerchantOfferInShipyardData newData = currentTradingItemsData[i];
                newData.AvailableAmount -= purchaseList.Count;
                currentTradingItemsData[i] = newData;
            }
        }
        // The maximum page is zero-based and uses truncating division: 9 items with 8 per page
        // gives (9-1)/8 = 1, 8 items gives 0, and an empty list gives -1/8 = 0.
        pagingRow.ReloadMaxpage((currentTradingItemsData.Count - 1) / MAX_PAGE_INVENTORY, true);
        UpdateCostAndPlayerBudgetText();
    }
    public void Update()
    {
        if (isSetup)
        {
            UpdateAnimationCostAndBudgetText();
        }
    }
    /// <summary>
    /// Calling GetPlayerBudget also refreshes sumCost before it is copied. The animation restarts
    /// only when the derived budget differs from the current target.
    /// </summary>
    void UpdateCostAndPlayerBudgetText()
    {
        if (targetAnimationBudget != GetPlayerBudget())
        {
            triggerAnimationBudgetTime = MoneyCountTextDuration;
            targetAnimationBudget = GetPlayerBudget();
            targetAnimationCost = sumCost;
        }
    }
    /// <summary>
    /// Besides returning the budget, this recomputes sumCost and shows the cost row only when it is
    /// positive. For example, a start of 1000 with purchases of 200 and 150 gives sumCost 350 and
    /// returns 650.
    /// </summary>
    public int GetPlayerBudget()
    {
        sumCost = 0;
        for (int i = 0; i < playerTransactionList.Count; i++)
        {
            sumCost += playerTransactionList[i].Price;
        }

        costRowObj.SetActive(sumCost > 0);

        var playerbudget = playerStartBudget - sumCost;
        return playerbudget;
    }
    /// <summary>
    /// Reads the cached sumCost, so it reflects the last GetPlayerBudget call.
    /// </summary>
    public bool IsPlayerMakeTransaction()
    {
        return (sumCost > 0);
    }
    /// <summary>
    /// Progress t runs from 0 to 1 over MoneyCountTextDuration and is eased. Because the current
    /// values are overwritten each frame, each lerp starts from the already-moved value. With a 1 s
    /// duration, after 0.5 s t is 0.5.
    /// </summary>
    void UpdateAnimationCostAndBudgetText()
    {
        if (triggerAnimationBudgetTime > 0)
        {
            triggerAnimationBudgetTime -= Time.unscaledDeltaTime;
            if (triggerAnimationBudgetTime <= 0)
            {
                triggerAnimationBudgetTime = 0f;
            }
            float t = (MoneyCountTextDuration - triggerAnimationBudgetTime) / MoneyCountTextDuration;
            float budget = Mathf.Lerp(currentAnimationBudget, targetAnimationBudget, EasingFunction.EaseOutExpo(0f, 1f, t));
            float cost = Mathf.Lerp(currentAnimationCost, targetAnimationCost, EasingFunction.EaseOutExpo(0f, 1f, t));
            // Glow is driven up only during the first 5% of progress, then decays by 1.9 per
            // second, clamped at zero.
            if (t < 0.05f)
            {
                playerBudgetText.fontMaterial.SetFloat("_GlowPower", Mathf.Clamp01(EasingFunction.EaseOutExpo(0f, 1f, Time.unscaledTime)));
            }
            else
            {
                playerBudgetText.fontMaterial.SetFloat("_GlowPower", Mathf.Clamp01(playerBudgetText.fontMaterial.GetFloat("_GlowPower") - (Time.unscaledDeltaTime * 1.9f)));
            }
            playerBudgetText.text = budget.ToString("N0");
            currentAnimationBudget = Mathf.RoundToInt(budget);

            costText.text = cost.ToString("N0");
            currentAnimationCost = Mathf.RoundToInt(cost);
        }
        else
        {
            // With no animation running, the text is snapped to the targets every frame.
            currentAnimationBudget = targetAnimationBudget;
            playerBudgetText.text = targetAnimationBudget.ToString("N0");
            currentAnimationCost = targetAnimationCost;
            costText.text = targetAnimationCost.ToString("N0");
        }
        if (NoBudgetfund)
        {
            // The lerp factor comes from total unscaled time clamped to 1, not from frame time.
            // Once the color passes the near-red check, the flag clears and the else branch fades
            // back to the default color at twice the frame delta.
            playerBudgetText.color = Color.Lerp(playerBudgetText.color, Color.red, EasingFunction.EaseOutExpo(0f, 1f, Mathf.Clamp01(Time.unscaledTime)));
            if (playerBudgetText.color.r >= 0.9f && playerBudgetText.color.g <= 0.1f && playerBudgetText.color.b <= 0.1f)
            {
                NoBudgetfund = false;
            }
        }
        else
        {
            playerBudgetText.color = Color.Lerp(playerBudgetText.color, defaultBudgetColorText, Time.unscaledDeltaTime * 2);
        }
    }
    /// <summary>
    /// Hides every pooled button, then fills the visible page: page 2 with 8 per page shows indices
    /// 16 to 23 and stops early at the end of the list.
    /// </summary>
    void GenerateTradingItemsButton()
    {
        tradingItemButtonDict.Clear();
        InventoryExtension.ResetAndHidItemButtons(tradingItemButtonPool);

        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)        //create item
        {
            var pageIndex = i + (pagingRow.CurrentPage * MAX_PAGE_INVENTORY);
            if (pageIndex > currentTradingItemsData.Count - 1)
            {
                break;
            }

            TradingItemButton tradingItem = CloneButton(pageIndex);
            tradingItem.RefID = currentTradingItemsData[pageIndex].RefID;
            tradingItem.ItemType = currentTradingItemsData[pageIndex].ItemType;
            tradingItem.ItemQuality = currentTradingItemsData[pageIndex].offerQuality;

            tradingItem.UUID = -1;
            tradingItem.Mode = TradingItemButtonMode.MerchantOffer;

            tradingItem.Price = MerchantExtension.GetBuyPrice(
                tradingItem.RefID,
                currentTradingItemsData[pageIndex].offerQuality,
                currentTradingItemsData[pageIndex].offerCondition,
                currentTradingItemsData[pageIndex].offerPriceOffset,
                currentTradingItemsData[pageIndex].traitOffset);

            tradingItem.OffsetPrice = MerchantExtension.GetBuyOffsetPrice(
                currentTradingItemsData[pageIndex].offerQuality,
                currentTradingItemsData[pageIndex].offerCondition,
                currentTradingItemsData[pageIndex].offerPriceOffset,
                currentTradingItemsData[pageIndex].traitOffset);

            tradingItem.Amount = currentTradingItemsData[pageIndex].AvailableAmount;
            // Drives the click handler: unavailable offers only play the negative sound.
            tradingItem.IsAvailable = currentTradingItemsData[pageIndex].AvailableAmount > 0;
            tradingItem.SetItemOfferStackCount(tradingItem.Amount);

            tradingItem.SetIsRestockable(currentTradingItemsData[pageIndex].isRestockable);

            tradingItem.SetSprite();
            tradingItem.SetupShopDetail(currentTradingItemsData[pageIndex].ShopIconName);
            tradingItemButtonDict.Add(pageIndex, tradingItem);
            // Opens the hover panel at once if the refreshed button already sits under the cursor,
            // so the player needn't move the mouse.
            Vector2 localMousePosition = tradingItem.transform.InverseTransformPoint(Mouse.current.position.ReadValue());
            if (((RectTransform)tradingItem.transform).rect.Contains(localMousePosition))
            {
                tradingItem.OpenPartHoverPanel();
            }
        }
    }
    /// <summary>
    /// Reuses pool slot index modulo pool size, so index 17 with 8 buttons takes slot 1. Old
    /// listeners are removed so a reused button runs a single handler, bound to this index.
    /// </summary>
    TradingItemButton CloneButton(int index)
    {
        var clone = tradingItemButtonPool[index % tradingItemButtonPool.Count];
        clone.gameObject.SetActive(true);
        clone.Button.onClick.RemoveAllListeners();
        clone.Button.onClick.AddListener(() =>
        {
            if (clone.IsAvailable)
            {
                // Affordability is judged against the budget after pending purchases. A failed
                // check plays the negative sound and sets NoBudgetfund for the red flash.
                if (GetPlayerBudget() >= clone.Price)
                {
                    shipEditorManager.OnSelectMerchantPart(currentTradingItemsData.ElementAt(index), clone.Price);
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    NoBudgetfund = true;
                }
                clone.ClosePartHoverPanel();
            }
            else
            {
                AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
            }
        });
        return clone;
    }
    /// <summary>
    /// Records a pending purchase at a grid position, destined for cargo, with a one-entry
    /// RefIDStack. No budget or stock check happens here; IsMerchantOfferAvailable and the click
    /// handler do those. The reload then lowers stock and restarts the money animation.
    /// </summary>
    public void BuyItem(MerchantOfferInShipyardData merchantOfferData, int price, int shipID, int posX, int posY)
    {
        PlayerTransactionInShipyard playerTransaction = new PlayerTransactionInShipyard();
        playerTransaction.MerchantID = merchantOfferData.MerchantID;
        playerTransaction.RefID = merchantOfferData.RefID;
        playerTransaction.ItemType = merchantOfferData.ItemType;
        playerTransaction.ItemCondition = merchantOfferData.offerCondition;
        playerTransaction.ItemQuality = merchantOfferData.offerQuality;
        playerTransaction.Price = price;
        playerTransaction.isRestockable = merchantOfferData.isRestockable;
        playerTransaction.location = MerchantPlayerOfferFilter.Cargo;
        playerTransaction.shipID = shipID;
        playerTransaction.PosX = posX;
        playerTransaction.PosY = posY;
        playerTransaction.RefIDStack = new List<string>();
        playerTransaction.RefIDStack.Add(playerTransaction.RefID);
        playerTransactionList.Add(playerTransaction);
        AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);
        ReloadMerchantTab();
    }

    /// <summary>
    /// Keeps only non-hidden ShipPart items, and only those matching filter when it isn't null. The
    /// key is 10000 + part value × 100 + rarity value: a Rare Weapon gives 10402, and a Legendary
    /// Command gives 10101, so it sorts first.
    /// </summary>
    public List<MerchantOfferInShipyardData> GetSortedItemsDataList(List<MerchantOfferInShipyardData> itemDataList, PartTypes? filter)
    {
        List<SortedData> itemDataSortValueList = new List<SortedData>();
        for (int i = 0; i < itemDataList.Count; i++)
        {
            var itemData = GameItemManager.Inst.GetItemData(itemDataList[i].RefID);
            if (itemData.Visibility != GameData.Item.ItemVisibility.Hidden
                && itemData.Type == GameData.Item.ItemTypes.ShipPart)
            {
                var partData = PartManager.Inst.GetPartData(itemDataList[i].RefID);
                if (filter != null && partData.PartType != filter)
                {
                    continue;
                }
                var itemTypeValue = 1;

                // Part types not listed stay at -1, giving a key of 9900 plus rarity, which sorts
                // before every listed type.
                var itemPartTypeValue = -1;
                switch (partData.PartType)
                {
                    case PartTypes.Weapon:
                        itemPartTypeValue = 4;
                        break;
                    case PartTypes.PowerPlant:
                        itemPartTypeValue = 3;
                        break;
                    case PartTypes.Storage:
                        itemPartTypeValue = 7;
                        break;
                    case PartTypes.Command:
                        itemPartTypeValue = 1;
                        break;
                    case PartTypes.Engine:
                        itemPartTypeValue = 2;
                        break;
                    case PartTypes.Protection:
                        itemPartTypeValue = 6;
                        break;
                    case PartTypes.Utility:
                        itemPartTypeValue = 8;
                        break;
                    case PartTypes.RiderBay:
                        itemPartTypeValue = 5;
                        break;
                }

                var itemRarityValue = -1;
                switch (itemData.Rarity)
                {
                    case GameData.Item.ItemRarities.Legendary:
                        itemRarityValue = 1;
                        break;
                    case GameData.Item.ItemRarities.Rare:
                        itemRarityValue = 2;
                        break;
                    case GameData.Item.ItemRarities.Outstanding:
                        itemRarityValue = 3;
                        break;
                    case GameData.Item.ItemRarities.Uncommon:
                        itemRarityValue = 4;
                        break;
                    case GameData.Item.ItemRarities.Common:
                        itemRarityValue = 5;
                        break;
                }
                var sortValue = (itemTypeValue * 10000) + (itemPartTypeValue * 100) + (itemRarityValue);

                SortedData sortedData = new SortedData(itemDataList[i].MerchantID, itemDataList[i], sortValue, itemData.ShortName);
                itemDataSortValueList.Add(sortedData);
            }
        }
        // Ties on the key fall back to short name, then merchant id.
        var sorted = itemDataSortValueList.OrderBy(i => i.sortedValue).ThenBy(i => i.name).ThenBy(i => i.merchantID).ToList();
        List<MerchantOfferInShipyardData> sortedDataList = new List<MerchantOfferInShipyardData>();
        for (int i = 0; i < sorted.Count; i++)
        {
            sortedDataList.Add(sorted[i].itemDataValue);
        }
        return sortedDataList;
    }
    /// <summary>
    /// Checks the budget first, then the first entry in currentTradingItemsData with the same
    /// merchant and RefID. An offer missing from that list, for example because the current filter
    /// removed it, counts as unavailable.
    /// </summary>
    public bool IsMerchantOfferAvailable(MerchantOfferInShipyardData merchantOffer, int price)
    {
        if (GetPlayerBudget() < price)
        {
            return false;
        }
        foreach (var data in currentTradingItemsData)
        {
            if (data.MerchantID == merchantOffer.MerchantID && data.RefID == merchantOffer.RefID)
            {
                return (data.AvailableAmount > 0);
            }
        }
        return false;
    }
    /// <summary>
    /// Removes only the most recently added transaction at that position. It doesn't reload, so
    /// shown stock and budget update on the next ReloadMerchantTab.
    /// </summary>
    public void RejectOffer(int posX, int posY)
    {
        for (int i = playerTransactionList.Count - 1; i >= 0; i--)
        {
            if (playerTransactionList[i].PosX == posX && playerTransactionList[i].PosY == posY)
            {
                playerTransactionList.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Returns the first match, or a new default instance rather than null when no transaction sits
    /// at that position.
    /// </summary>
    public PlayerTransactionInShipyard GetTransactionFromPosition(int posX, int posY)
    {
        for (int i = 0; i < playerTransactionList.Count; i++)
        {
            if (playerTransactionList[i].PosX == posX && playerTransactionList[i].PosY == posY)
            {
                return playerTransactionList[i];
            }
        }
        return new PlayerTransactionInShipyard();
    }
}
