/*
 * Runs a full-screen merchant trading popup. It lists the merchant's store offers and the items
 * the player has staged for sale on paged buttons, and clicks stage purchases or take staged sales
 * back. OpenPopup calls SetupMerchant to pick the store, apply due restocks, and build
 * rawMerchantOffer and the trait price offsets. ReloadMerchantPanel then sorts the offers,
 * subtracts staged purchases and appends staged sales under keys from 100000. Staged trades live
 * in merchantTransactionList and playerTransactionList until ClosePopup commits them through
 * ClearTransactions, and GetBudget derives the merchant budget from both lists.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using GameData.Item;
using Narrative;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using UnityEngine.UI;

/// <summary>
/// The popup lifecycle comes from BaseFullScreenPopup. OpenPopup and ClosePopup here wrap the base
/// calls, and the inherited mainUiTransition drives the screen transition and gates Update.
/// </summary>
public class MerchantPanel : BaseFullScreenPopup
{
    #region Cached References

    /// <summary>
    /// This is the player's side of the trade. The panel reads its budget, filter, free slots and
    /// stack space before staging anything, and tells it to reload after every change, because both
    /// sides show the same transaction lists.
    /// </summary>
    [SerializeField] private MerchantPlayerOfferSection playerOfferSection;

    /// <summary>
    /// Cloned MAX_PAGE_INVENTORY times in Awake. The clones are reused for every page instead of
    /// being created per item.
    /// </summary>
    [SerializeField] private TradingItemButton tradingItemButtonTemplate;
    [SerializeField] private RectTransform partGrpParent;

    /// <summary>
    /// Plays in and out alongside mainUiTransition in OpenPopup and ClosePopup.
    /// </summary>
    [SerializeField] private UiTransitionComponent uiSubTransitionComponent;
    [SerializeField] private SpeakerPortrait portaitMerchant;
    /// <summary>
    /// SetMerchantSpeechByType writes all merchant lines here, and ClosePopup transitions it out.
    /// </summary>
    [SerializeField] public SpeechBubbleComponent speechBubble;

    [SerializeField] private TextMeshProUGUI budgetText;
    /// <summary>
    /// Length in seconds of the budget count animation. UpdateBudgetText loads it into
    /// triggerAnimationBudgetTime, and UpdateAnimationBudgetText divides by it to get progress.
    /// </summary>
    [SerializeField] private float MoneyCountTextDuration;
    [SerializeField] private TextMeshProUGUI storeDescriptionText;
    [SerializeField] private TextMeshProUGUI storeNameText;
    /// <summary>
    /// Rewritten every frame by UpdateRestockCountdown from nextRestockInventoryDateTime.
    /// </summary>
    [SerializeField] private TextMeshProUGUI restockInventoryCoundownText;
    /// <summary>
    /// Rewritten every frame by UpdateRestockCountdown from nextRestockBudgetDateTime.
    /// </summary>
    [SerializeField] private TextMeshProUGUI restockBudgetCoundownText;
    /// <summary>
    /// CurrentPage selects which slice of entries is drawn. Awake registers
    /// GenerateTradingItemsButton as its page-change callback.
    /// </summary>
    [SerializeField] private PagingRow pagingRow;
    [SerializeField] private SearchInput searchInput;
    /// <summary>
    /// Maps an entry key to the button currently showing it. It is cleared and refilled whenever a
    /// page is drawn.
    /// </summary>
    private Dictionary<int, TradingItemButton> tradingItemButtonDict = new Dictionary<int, TradingItemButton>();

    #endregion

    #region Private Member

    /// <summary>
    /// Serves as both the page size and the pool size. Page counts are computed as (count - 1) /
    /// MAX_PAGE_INVENTORY with integer division: 25 entries give 0 (one page), 26 give 1 (two
    /// pages), and 0 entries give 0 because -1 / 25 truncates to 0.
    /// </summary>
    [SerializeField] private int MAX_PAGE_INVENTORY = 25;
    /// <summary>
    /// Holds exactly the buttons created in SetupItemButtonPool. CloneButton picks a slot by
    /// position modulo the pool count.
    /// </summary>
    private List<TradingItemButton> tradingItemButtonPool = new List<TradingItemButton>();

    /// <summary>
    /// Set in OpenPopup before SetupMerchant. Every manager lookup and save update in this class
    /// keys on it.
    /// </summary>
    public string merchantID;

    /// <summary>
    /// Built by SetupMerchant with consecutive keys from 0, one per offer row whose remaining
    /// amount is not negative. ReloadMerchantPanel derives currentTradingItemsData from it on every
    /// reload, so it is never modified afterwards.
    /// </summary>
    private Dictionary<int, MerchantOfferData> rawMerchantOffer;

    /// <summary>
    /// Pairs an offer key and value with a numeric rank and a name, so GetSortedItemsDataDict can
    /// order entries by rank and then by name while keeping the original key.
    /// </summary>
    struct SortedData
    {
        public int key;
        public MerchantOfferData itemDataValue;
        public int sortedValue;
        public string name;

        public SortedData(int key, MerchantOfferData itemDataValue, int sortedValue, string name)
        {
            this.key = key;
            this.itemDataValue = itemDataValue;
            this.sortedValue = sortedValue;
            this.name = name;
        }
    }

    /// <summary>
    /// Items the player has put up for sale, not yet committed. Each entry holds a unit Price and a
    /// UUIDS list, and stackable items of the same RefID and quality share one entry. OpenPopup
    /// recreates the list through SetupMerchant.
    /// </summary>
    public List<MerchantTransaction> merchantTransactionList;
    /// <summary>
    /// Purchases the player has staged, not yet committed. BuyItem and BuyStackItem add one entry
    /// per unit, so the list's Count is the number of units bought.
    /// </summary>
    public List<PlayerTransaction> playerTransactionList;

    /// <summary>
    /// Keys of currentTradingItemsData whose localized name matches the search text, in dictionary
    /// order. GenerateTradingItemsButton reads an empty list as no active search and draws every
    /// entry.
    /// </summary>
    private List<int> filteredList = new List<int>();

    // based on filter
    private Dictionary<int, MerchantOfferData> currentTradingItemsData;

    /// <summary>
    /// True between OpenPopup and ClosePopup; exposed through IsPanelActive.
    /// </summary>
    private bool isPanelActive = false;

    /// <summary>
    /// The store's configured budget minus the saved SpentBudget, set in SetupMerchant. GetBudget
    /// adjusts it by the staged transactions.
    /// </summary>
    private int startBudget;
    /// <summary>
    /// Seconds left in the budget count animation. Zero means idle, and UpdateAnimationBudgetText
    /// then shows targetAnimationBudget directly.
    /// </summary>
    private float triggerAnimationBudgetTime;
    /// <summary>
    /// The number the budget text currently shows. UpdateAnimationBudgetText overwrites it each
    /// animated frame, so a new animation starts from wherever the last one stopped.
    /// </summary>
    private int currentAnimationBudget;
    /// <summary>
    /// The budget value the text animates toward. UpdateBudgetText compares it with GetBudget to
    /// decide whether a new animation is needed.
    /// </summary>
    private int targetAnimationBudget;

    /// <summary>
    /// When true, UpdateAnimationBudgetText tints the budget text toward red and clears this flag
    /// once the colour is near pure red. The click handlers here set the player section's flag of
    /// the same name, not this one.
    /// </summary>
    public bool NoBudgetfund = false;

    /// <summary>
    /// Chosen in SetupMerchant from the merchant's store list. It keys every store lookup,
    /// including the currency used in ClearTransactions.
    /// </summary>
    public string currentStoreID;

    /// <summary>
    /// The next inventory restock moment, computed in SetupMerchant from the last restock stamp.
    /// Restocking itself happens only in SetupMerchant, so the countdown does not trigger it.
    /// </summary>
    private DateTime nextRestockInventoryDateTime;
    private DateTime nextRestockBudgetDateTime;

    /// <summary>
    /// Taken from the store data in SetupMerchant. It is not read in this class.
    /// </summary>
    public MerchantPlayerOfferFilter focusFilterTab;

    /// <summary>
    /// One row on the merchant side. It is either a store offer, which uses RefID and the offer
    /// fields with a default merchantTransaction, or a wrapper around a staged sale, where every
    /// other field keeps its default. SetupTradingItemButton tells them apart by comparing
    /// merchantTransaction with a default-constructed one.
    /// </summary>
    [Serializable]
    public struct MerchantOfferData
    {
        public string RefID;
        public ItemTypes ItemType;
        /// <summary>
        /// Units left to buy. SetupMerchant stores 999 for rows configured with a negative amount,
        /// and ReloadMerchantPanel skips subtracting staged purchases from 999, so those rows stay
        /// at 999.
        /// </summary>
        public int AvailableAmount;
        public bool isRestockable;
        public ItemCondition offerCondition;
        public ItemQuality offerQuality;
        /// <summary>
        /// Passed with quality, condition and traitBuyOffset into MerchantExtension's price
        /// functions.
        /// </summary>
        public float offerPriceOffset;
        public MerchantTransaction merchantTransaction;
    }

    /// <summary>
    /// Captured in Awake before any tint is applied. UpdateAnimationBudgetText blends back to it
    /// once NoBudgetfund clears.
    /// </summary>
    private Color defaultBudgetColorText;
    /// <summary>
    /// Filled in SetupMerchant and read by IsContainTag to pick which officer trait bonuses apply.
    /// </summary>
    private List<MerchantTag> merchantTags;
    /// <summary>
    /// Port used as the warehouse location for bought items, officers and airframes in
    /// ClearTransactions, and passed to the player section for remote access.
    /// </summary>
    private int portID = 0;

    /// <summary>
    /// Invoked at the end of ClosePopup, after the staged trades have been committed.
    /// </summary>
    private OnCloseFacilityPopup onCloseMerchantPopup;

    /// <summary>
    /// Forwarded to the player section and to AddNewShipFromMerchantToPlayer when airframes are
    /// committed.
    /// </summary>
    private bool isRemoteAccessMode;

    #endregion

    #region Property

    /// <summary>
    /// Sum of the negated percent discount bonuses for the merchant's tags, rebuilt from 0 in each
    /// SetupMerchant. SetupTradingItemButton passes it into both buy-price calls.
    /// </summary>
    public float traitBuyOffset { get; private set; } = 0;
    /// <summary>
    /// Sum of the percent sell bonuses for the Part, Smuggler and Blackmarket tags, rebuilt from 0
    /// in each SetupMerchant. It is only written in this class.
    /// </summary>
    public float TraitSellOffset { get; private set; } = 0;

    #endregion

    /// <summary>
    /// Creates the fixed button pool once, and wires paging and search so page changes, search
    /// edits and search resets each redraw the buttons. ReloadMerchantPanel does not call
    /// GenerateTradingItemsButton directly, so buttons are rebuilt only through these callbacks and
    /// the search handler.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Stored before any NoBudgetfund tint can change the colour, so the default can be
        // restored later.
        defaultBudgetColorText = budgetText.color;
        isPanelActive = false;
        SetupItemButtonPool();
        pagingRow.SetupOnUpdatePage(GenerateTradingItemsButton);
        searchInput.ResetSearchTextWithoutCallback();
        // Clearing filteredList before redrawing makes GenerateTradingItemsButton take its
        // unfiltered branch. The page count is then recomputed from all entries rather than the
        // former matches.
        searchInput.SubToOnReset(() =>
        {
            filteredList.Clear();
            GenerateTradingItemsButton();

            // Uses the full entry count. For example, 60 entries give (59) / 25 = 2, which is
            // three pages.
            pagingRow.ReloadMaxpage((currentTradingItemsData.Count - 1) / MAX_PAGE_INVENTORY);
        });
        searchInput.SubToOnValueChanged(OnSearchbarValueChanged);
    }

    /// <summary>
    /// Rebuilds filteredList from scratch on every keystroke with a case-insensitive substring
    /// match on each entry's localized short name. It then draws the current page of matches. An
    /// empty search string matches every entry, because every string contains the empty string.
    /// </summary>
    private void OnSearchbarValueChanged(string value)
    {
        filteredList.Clear();
        List<int> keyList = currentTradingItemsData.Keys.ToList();
        for (int i = 0; i < keyList.Count; i++)
        {
            // Sale wrappers are created with new MerchantOfferData(), so their RefID is null and
            // the ?? falls through to the wrapped transaction's RefID.
            ItemData itemData = GameItemManager.Inst.GetItemData(currentTradingItemsData[keyList[i]].RefID ?? currentTradingItemsData[keyList[i]].merchantTransaction.RefID);
            // Both sides are lowered so that "ab" matches a name shown as "AB".
            if (LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName).ToLower().Contains(value.ToLower()))
            {
                filteredList.Add(keyList[i]);
            }
        }

        SpawnFilteredTradingList();
    }

    #region Load/Save Data

    /// <summary>
    /// Creates one hidden button per page slot. Because the pool size equals MAX_PAGE_INVENTORY,
    /// the modulo in CloneButton gives each slot on a page its own button.
    /// </summary>
    private void SetupItemButtonPool()
    {
        tradingItemButtonPool.Clear();
        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            SpawnTradingItemButton();
        }
    }

    private void SpawnTradingItemButton()
    {
        // Parented with worldPositionStays false so the clone keeps the template's layout values
        // under partGrpParent. It stays inactive until CloneButton activates it.
        TradingItemButton itemButton = Instantiate(tradingItemButtonTemplate);
        itemButton.transform.SetParent(partGrpParent.transform, false);
        tradingItemButtonPool.Add(itemButton);
        itemButton.gameObject.SetActive(false);
    }


    /// <summary>
    /// Rebuilds currentTradingItemsData from rawMerchantOffer through the sort, so earlier stock
    /// subtractions never accumulate. It then subtracts staged purchases, appends staged sales,
    /// resizes the pager and starts the budget animation if the budget changed. isDebug is
    /// forwarded to the sort so hidden items are kept.
    /// </summary>
    public void ReloadMerchantPanel(bool isDebug = false)
    {
        currentTradingItemsData = GetSortedItemsDataDict(rawMerchantOffer, playerOfferSection.currentFilter, isDebug);

        // Walks the keys, not positions. Keys come from the 0-based counter in SetupMerchant and
        // survive sorting, so hidden offers dropped by the sort leave gaps.
        foreach (int i in currentTradingItemsData.Keys.ToList())
        {
            // Unlimited rows carry 999 and are left untouched. For a row showing 5 with two staged
            // purchases of the same RefID, the stock drops to 3. Matching is by RefID only, so two
            // rows with the same RefID both lose the same count.
            if (currentTradingItemsData[i].AvailableAmount != 999)
            {
                // Each PlayerTransaction is a single unit, so the number of matches is the number
                // of units staged.
                List<PlayerTransaction> tList = playerTransactionList.FindAll((s) => s.RefID == currentTradingItemsData[i].RefID);
                MerchantOfferData tData = currentTradingItemsData[i];

                // MerchantOfferData is a struct, so the changed copy must be written back into the
                // dictionary or the subtraction would be lost.
                tData.AvailableAmount -= tList.Count;
                currentTradingItemsData[i] = tData;
            }
        }

        // Add merchant transaction
        int key = 100000;
        // Staged sales get keys 100000, 100001 and so on, which keeps them apart from the 0-based
        // offer keys that the sort carries through. Dictionary.Add throws on a repeated key, so
        // the two ranges must not overlap.
        for (int i = 0; i < merchantTransactionList.Count; i++)
        {
            MerchantOfferData merchantOfferData = new MerchantOfferData();
            merchantOfferData.merchantTransaction = merchantTransactionList[i];
            currentTradingItemsData.Add(key, merchantOfferData);
            key += 1;
        }

        // The count includes the appended sales, so a page can hold a mix of offers and staged
        // sales.
        pagingRow.ReloadMaxpage((currentTradingItemsData.Count - 1) / MAX_PAGE_INVENTORY, true);
        // Only starts an animation when the recomputed budget differs from the current target.
        UpdateBudgetText();
    }

    /// <summary>
    /// Draws the current page of filteredList. Positions come from the page number, and each key is
    /// resolved against currentTradingItemsData. For example, on page 1 with 30 matches, indices 25
    /// to 29 are drawn into pool slots 0 to 4 and the loop stops at index 30.
    /// </summary>
    private void SpawnFilteredTradingList()
    {
        // Hides every pool button first, so slots past the last entry on a short page stay hidden.
        InventoryExtension.ResetAndHidItemButtons(tradingItemButtonPool);

        tradingItemButtonDict.Clear();

        for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
        {
            int index = i + (pagingRow.CurrentPage * MAX_PAGE_INVENTORY);

            // Ends the page early when the matches run out.
            if (index > filteredList.Count - 1)
            {
                break;
            }

            // ReloadMerchantPanel rebuilds the dictionary without refreshing filteredList, so a
            // stored key may no longer exist, for example a staged sale taken back. Such keys are
            // skipped.
            if (currentTradingItemsData.ContainsKey(filteredList[index]))
            {
                // This overload receives the entry's data and captures it by value in the click
                // handlers, so they act on the data as it was when the page was drawn.
                TradingItemButton tradingItemButtonObj = CloneButton(index, currentTradingItemsData[filteredList[index]]);

                SetupTradingItemButton(tradingItemButtonObj, currentTradingItemsData[filteredList[index]]);
                tradingItemButtonDict.Add(filteredList[index], tradingItemButtonObj);

                // Converts the current mouse position into the button's local space, so the rect
                // test below is done in the button's own coordinates.
                Vector2 localPointerPosition = tradingItemButtonObj.transform.InverseTransformPoint(Mouse.current.position.ReadValue());

                // A button that is refilled under a stationary pointer gets its hover panel opened
                // here, because no new pointer-enter happens for the new content.
                if (((RectTransform)tradingItemButtonObj.transform).rect.Contains(localPointerPosition))
                {
                    tradingItemButtonObj.OpenPartHoverPanel();
                }
            }
        }

        // Sizes the pager by the number of matches instead of by all entries.
        pagingRow.ReloadMaxpage((filteredList.Count - 1) / MAX_PAGE_INVENTORY);
    }
    /// <summary>
    /// Draws the current page. When a search is active it defers to SpawnFilteredTradingList.
    /// Otherwise it walks the dictionary keys by position and uses the CloneButton overload that
    /// looks entries up by position when clicked.
    /// </summary>
    private void GenerateTradingItemsButton()
    {
        if (filteredList.Count > 0)
        {
            SpawnFilteredTradingList();
        }
        else
        {
            tradingItemButtonDict.Clear();
            List<int> keyList = currentTradingItemsData.Keys.ToList();

            // Hides all pool buttons so slots past the end of a short final page stay empty.
            InventoryExtension.ResetAndHidItemButtons(tradingItemButtonPool);

            for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
            {
                int index = i + (pagingRow.CurrentPage * MAX_PAGE_INVENTORY);

                if (index > keyList.Count - 1)
                {
                    break;
                }

                // Passes the absolute position, page * MAX_PAGE_INVENTORY + slot. The handlers
                // resolve it against currentTradingItemsData as it stands when the button is
                // clicked.
                TradingItemButton tradingItemButtonObj = CloneButton(index);
                SetupTradingItemButton(tradingItemButtonObj, currentTradingItemsData[keyList[index]]);
                tradingItemButtonDict.Add(keyList[index], tradingItemButtonObj);

                Vector2 localPointerPosition = tradingItemButtonObj.transform.InverseTransformPoint(Mouse.current.position.ReadValue());

                if (((RectTransform)tradingItemButtonObj.transform).rect.Contains(localPointerPosition))
                {
                    tradingItemButtonObj.OpenPartHoverPanel();
                }
            }
        }

    }

    /// <summary>
    /// Fills a pooled button from one row. Store offers show a computed buy price with traits
    /// applied, remaining stock and a restock marker. Staged sales show their stored unit price,
    /// their unit count, a zero offset and are always clickable.
    /// </summary>
    private void SetupTradingItemButton(TradingItemButton clone, MerchantOfferData offerData)
    {
        // A store offer carries a default merchantTransaction, so equality with a
        // default-constructed one marks the store-offer branch.
        if (offerData.merchantTransaction.Equals(new MerchantTransaction()))
        {
            // Item Offer
            clone.RefID = offerData.RefID;
            clone.ItemType = offerData.ItemType;
            clone.ItemQuality = offerData.offerQuality;
            // Store offers are not a specific owned item, so -1 stands in for an item UUID here.
            clone.UUID = -1;
            clone.Mode = TradingItemButtonMode.MerchantOffer;
            clone.Price = MerchantExtension.GetBuyPrice(clone.RefID,
                offerData.offerQuality,
                offerData.offerCondition,
                offerData.offerPriceOffset,
                traitBuyOffset);
            // The price difference from quality, condition, row offset and traits, computed
            // separately from the final price for display.
            clone.OffsetPrice = MerchantExtension.GetBuyOffsetPrice(
                offerData.offerQuality,
                offerData.offerCondition,
                offerData.offerPriceOffset,
                traitBuyOffset);
            clone.Amount = offerData.AvailableAmount;
            // A row at 0 units stays visible but every click handler answers it with the
            // out-of-stock line instead of buying.
            clone.IsAvailable = offerData.AvailableAmount > 0;
            clone.SetItemOfferStackCount(clone.Amount);
            clone.SetIsRestockable(offerData.isRestockable);

        }
        else
        {
            // Player Offer
            clone.RefID = offerData.merchantTransaction.RefID;
            clone.ItemType = offerData.merchantTransaction.ItemType;
            clone.ItemQuality = offerData.merchantTransaction.ItemQuality;
            // The first UUID represents the group. Entries keep at least one UUID, because both
            // reject methods drop the whole transaction when its last UUID would be removed.
            clone.UUID = offerData.merchantTransaction.UUIDS[0];
            clone.Mode = TradingItemButtonMode.MerchantTransaction;
            // Price is per unit, and the stack count shows how many units are staged.
            clone.Price = offerData.merchantTransaction.Price;
            clone.OffsetPrice = 0;
            clone.IsAvailable = true;
            clone.SetItemStackCount(offerData.merchantTransaction.UUIDS.Count);
            clone.SetIsRestockable(true);
        }

        clone.SetSprite();
    }

    /// <summary>
    /// Reuses the pool button for this page slot and rebinds all three handlers. Click stages one
    /// unit. Right-click stages up to one stack, limited by free space, stock and budget.
    /// Shift-click uses the same limits without the one-stack cap. On a staged sale, the same
    /// gestures take units back. Every handler closes the hover panel and reloads both sections
    /// afterwards, even when nothing was staged.
    /// </summary>
    TradingItemButton CloneButton(int pageElementIndex, MerchantOfferData offerData)
    {
        // Slot choice is position modulo pool size, so positions 3, 28 and 53 on their respective
        // pages share pool button 3.
        var clone = tradingItemButtonPool[pageElementIndex % tradingItemButtonPool.Count];
        clone.gameObject.SetActive(true);

        // Assign Click Logic - For Offers And Transaction ( not all uses all? so need some specific code )
        clone.Button.onClick.RemoveAllListeners();
        // Listeners are removed first, so a reused button does not keep handlers from a previous
        // page and fire several trades per click.
        clone.Button.onClick.AddListener(() =>
        {
            if (!clone.IsAvailable)
            {
                AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                SetMerchantSpeechByType(MerchantSpeechType.OutOfStock);
                return;
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantOffer)
            {
                // Compares the player section's budget with a single unit price before anything is
                // staged.
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    // Switches the player section to the tab for this item type before the space
                    // checks, so the free-slot and stack-space queries run under that filter.
                    playerOfferSection.SetFilterByTradingItemType(offerData.ItemType);
                    int remainingStackSpace = playerOfferSection.CheckStackSpaceFromPlayerTransactionList(offerData.RefID);

                    // One unit fits if there is a free slot or an existing stack of this RefID
                    // still has room.
                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        BuyItem(offerData, clone.Price);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    // Sets the player section's insufficient-fund flag, then has the merchant say
                    // the matching line.
                    playerOfferSection.NoBudgetfund = true;
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                }
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantTransaction)
            {
                // Taking back a staged sale is also gated on the player section's budget covering
                // one unit price.
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    MerchantTransaction merchantTransaction = offerData.merchantTransaction;

                    playerOfferSection.SetFilterByTradingItemType(merchantTransaction.ItemType);
                    int remainingStackSpace = playerOfferSection.FindRemainingStackSpaceFromSameRefID(merchantTransaction.RefID);

                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        // Removes one unit from the staged sale, or the whole entry if only one
                        // unit was left.
                        RejectMerchantTransaction(merchantTransaction);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    playerOfferSection.NoBudgetfund = true;
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                }

            }

            clone.ClosePartHoverPanel();

            // The reload message names this class and the button, and ReloadMerchantPanel then
            // recomputes stock and budget from the updated lists.
            playerOfferSection.ReloadPlayerOffer(GetType() + " CloneButton name: " + clone.gameObject.name + " On Button Press");
            ReloadMerchantPanel();
        });

        clone.Button.onRightClick.RemoveAllListeners();
        // Right-click stages up to one stack of a store offer, or takes up to one stack of a
        // staged sale back.
        clone.Button.onRightClick.AddListener(() =>
             {
                 if (!clone.IsAvailable)
                 {
                     AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                     SetMerchantSpeechByType(MerchantSpeechType.OutOfStock);
                     return;
                 }
                 else if (clone.Mode == TradingItemButtonMode.MerchantOffer)
                 {
                     if (playerOfferSection.GetBudget() >= clone.Price)
                     {
                         playerOfferSection.SetFilterByTradingItemType(offerData.ItemType);
                         int remainingStackSpace = playerOfferSection.CheckStackSpaceFromPlayerTransactionList(offerData.RefID);

                         if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                         {
                             // Free slots in the player section under the filter just set.
                             int availableSpace = playerOfferSection.GetAvailableSpace();
                             int itemStackSize = 0;
                             // Airframes and officers count as stacks of 1, and every other item
                             // uses its configured StackSize.
                             if (offerData.ItemType == ItemTypes.Airframe || offerData.ItemType == ItemTypes.Officer)
                                 itemStackSize = 1;
                             else
                                 itemStackSize = GameItemManager.Inst.GetItemData(offerData.RefID).StackSize;

                             int amount = offerData.AvailableAmount;
                             int amountToBuy = 0;

                             // Counts full free slots plus the room left in a partial stack. For
                             // example, with stack size 10, 2 free slots and 3 spare in a partial
                             // stack, the result is 20 + 3 = 23. If the spare room is a whole
                             // stack or more it is not added, and with no free slot amountToBuy
                             // stays 0.
                             if (availableSpace > 0)
                             {
                                 amountToBuy = availableSpace * itemStackSize;

                                 if (remainingStackSpace < itemStackSize)
                                 {
                                     amountToBuy += remainingStackSpace;
                                 }
                             }
                             else
                             {
                                 if (remainingStackSpace < itemStackSize)
                                 {
                                     amountToBuy = remainingStackSpace;
                                 }
                             }

                             // Then limited by stock, which leaves 23 against a stock of 50.
                             // Unlimited rows hold 999, so this limit rarely bites for them.
                             if (amountToBuy > amount)
                             {
                                 amountToBuy = amount;
                             }

                             // Then limited by what the budget pays for, using integer division.
                             // With price 40 and budget 500, 23 * 40 = 920 exceeds 500, so the
                             // amount becomes 500 / 40 = 12.
                             if (amountToBuy * clone.Price > playerOfferSection.GetBudget())
                             {
                                 amountToBuy = playerOfferSection.GetBudget() / clone.Price;
                             }

                             // Finally capped at one stack, so the example buys 10.
                             if (amountToBuy > itemStackSize)
                             {
                                 amountToBuy = itemStackSize;
                             }

                             // BuyStackItem stages one transaction per unit and reloads both
                             // sections itself before this handler reloads them again.
                             BuyStackItem(offerData, clone.Price, amountToBuy);

                             // Hides the shared hover panel, because the row under the pointer has
                             // just changed.
                             PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
                         }
                         else
                         {
                             AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                             SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                         }
                     }
                     else
                     {
                         AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                         playerOfferSection.NoBudgetfund = true;
                         SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                     }
                 }
                 else if (clone.Mode == TradingItemButtonMode.MerchantTransaction)
                 {
                     if (playerOfferSection.GetBudget() >= clone.Price)
                     {
                         MerchantTransaction merchantTransaction = offerData.merchantTransaction;

                         playerOfferSection.SetFilterByTradingItemType(merchantTransaction.ItemType);
                         int remainingStackSpace = playerOfferSection.FindRemainingStackSpaceFromSameRefID(merchantTransaction.RefID);

                         if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                         {
                             int availableSpace = playerOfferSection.GetAvailableSpace();
                             int itemStackSize = 0;
                             if (merchantTransaction.ItemType == ItemTypes.Airframe || merchantTransaction.ItemType == ItemTypes.Officer)
                                 itemStackSize = 1;
                             else
                                 itemStackSize = GameItemManager.Inst.GetItemData(merchantTransaction.RefID).StackSize;

                             // Free slots times stack size plus spare stack room. For example,
                             // with stack size 20, 1 free slot and 5 spare, the result is 25. A
                             // staged sale of 30 units is limited to 25 and then capped to one
                             // stack, 20, so 10 units stay staged.
                             int amountToBuy = (availableSpace * itemStackSize) + remainingStackSpace;
                             int available = merchantTransaction.UUIDS.Count;

                             if (available > amountToBuy)
                             {
                                 available = amountToBuy;
                             }

                             if (available > itemStackSize)
                             {
                                 available = itemStackSize;
                             }

                             // The amount never exceeds the transaction's UUID count, so the
                             // reject either removes the whole entry or leaves at least one UUID.
                             RejectMerchantTransactionInStackAmount(merchantTransaction, available);

                             PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
                         }
                         else
                         {
                             AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                             SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                         }
                     }
                     else
                     {
                         AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                         SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                         playerOfferSection.NoBudgetfund = true;
                     }

                 }

                 clone.ClosePartHoverPanel();
                 playerOfferSection.ReloadPlayerOffer(GetType() + " CloneButton name: " + clone.gameObject.name + " On Button Press");
                 ReloadMerchantPanel();
             });

        clone.Button.onShiftClick.RemoveAllListeners();
        // Shift-click repeats the right-click limits without the final one-stack cap. With the
        // same offer numbers as the right-click example it stages 12 units instead of 10.
        clone.Button.onShiftClick.AddListener(() =>
        {
            if (!clone.IsAvailable)
            {
                AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                SetMerchantSpeechByType(MerchantSpeechType.OutOfStock);
                return;
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantOffer)
            {
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    playerOfferSection.SetFilterByTradingItemType(offerData.ItemType);
                    int remainingStackSpace = playerOfferSection.CheckStackSpaceFromPlayerTransactionList(offerData.RefID);

                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        int availableSpace = playerOfferSection.GetAvailableSpace();
                        int itemStackSize = 0;
                        if (offerData.ItemType == ItemTypes.Airframe || offerData.ItemType == ItemTypes.Officer)
                            itemStackSize = 1;
                        else
                            itemStackSize = GameItemManager.Inst.GetItemData(offerData.RefID).StackSize;


                        int amount = offerData.AvailableAmount;
                        int amountToBuy = 0;

                        if (availableSpace > 0)
                        {
                            amountToBuy = availableSpace * itemStackSize;

                            if (remainingStackSpace < itemStackSize)
                            {
                                amountToBuy += remainingStackSpace;
                            }
                        }
                        else
                        {
                            if (remainingStackSpace < itemStackSize)
                            {
                                amountToBuy = remainingStackSpace;
                            }
                        }

                        if (amountToBuy > amount)
                        {
                            amountToBuy = amount;
                        }

                        if (amountToBuy * clone.Price > playerOfferSection.GetBudget())
                        {
                            // For staged sales this is as many units as fit. In the earlier
                            // example, 25 of 30 units are taken back in one press.
                            amountToBuy = playerOfferSection.GetBudget() / clone.Price;
                        }

                        BuyStackItem(offerData, clone.Price, amountToBuy);

                        PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    playerOfferSection.NoBudgetfund = true;
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                }
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantTransaction)
            {
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    MerchantTransaction merchantTransaction = offerData.merchantTransaction;

                    playerOfferSection.SetFilterByTradingItemType(merchantTransaction.ItemType);
                    int remainingStackSpace = playerOfferSection.FindRemainingStackSpaceFromSameRefID(merchantTransaction.RefID);

                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        int availableSpace = playerOfferSection.GetAvailableSpace();
                        int itemStackSize = 0;
                        if (merchantTransaction.ItemType == ItemTypes.Airframe || merchantTransaction.ItemType == ItemTypes.Officer)
                            itemStackSize = 1;
                        else
                            itemStackSize = GameItemManager.Inst.GetItemData(merchantTransaction.RefID).StackSize;

                        int amountToBuy = (availableSpace * itemStackSize) + remainingStackSpace;
                        int available = merchantTransaction.UUIDS.Count;

                        if (available > amountToBuy)
                        {
                            available = amountToBuy;
                        }

                        // Without the one-stack cap, the amount is limited only by the UUID count
                        // and the space computed above.
                        RejectMerchantTransactionInStackAmount(merchantTransaction, available);

                        PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                    playerOfferSection.NoBudgetfund = true;
                }

            }

            clone.ClosePartHoverPanel();
            playerOfferSection.ReloadPlayerOffer(GetType() + " CloneButton name: " + clone.gameObject.name + " On Button Press");
            ReloadMerchantPanel();
        });

        return clone;
    }

    /// <summary>
    /// Same three handlers as the other overload, but the entry is not captured. Every handler
    /// reads currentTradingItemsData.ElementAt(index) when clicked, so it uses the dictionary
    /// rebuilt by the most recent ReloadMerchantPanel, taking whatever entry now sits at that
    /// position.
    /// </summary>
    TradingItemButton CloneButton(int index)
    {
        // index is the absolute position across pages, so the modulo maps it to this page's pool
        // slot.
        var clone = tradingItemButtonPool[index % tradingItemButtonPool.Count];
        clone.gameObject.SetActive(true);

        // Assign Click Logic - For Offers And Transaction ( not all uses all? so need some specific code )
        clone.Button.onClick.RemoveAllListeners();
        clone.Button.onClick.AddListener(() =>
        {
            if (!clone.IsAvailable)
            {
                AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                SetMerchantSpeechByType(MerchantSpeechType.OutOfStock);
                return;
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantOffer)
            {
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    // Looked up by position at click time. Each ElementAt call walks the
                    // dictionary from the start.
                    playerOfferSection.SetFilterByTradingItemType(currentTradingItemsData.ElementAt(index).Value.ItemType);
                    int remainingStackSpace = playerOfferSection.CheckStackSpaceFromPlayerTransactionList(currentTradingItemsData.ElementAt(index).Value.RefID);

                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        BuyItem(currentTradingItemsData.ElementAt(index).Value, clone.Price);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    playerOfferSection.NoBudgetfund = true;
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                }
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantTransaction)
            {
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    MerchantTransaction merchantTransaction = currentTradingItemsData.ElementAt(index).Value.merchantTransaction;

                    playerOfferSection.SetFilterByTradingItemType(merchantTransaction.ItemType);
                    int remainingStackSpace = playerOfferSection.FindRemainingStackSpaceFromSameRefID(merchantTransaction.RefID);

                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        RejectMerchantTransaction(merchantTransaction);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    playerOfferSection.NoBudgetfund = true;
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                }

            }

            clone.ClosePartHoverPanel();

            playerOfferSection.ReloadPlayerOffer(GetType() + " CloneButton name: " + clone.gameObject.name + " On Button Press");
            ReloadMerchantPanel();
        });

        clone.Button.onRightClick.RemoveAllListeners();
        clone.Button.onRightClick.AddListener(() =>
        {
            if (!clone.IsAvailable)
            {
                AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                SetMerchantSpeechByType(MerchantSpeechType.OutOfStock);
                return;
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantOffer)
            {
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    playerOfferSection.SetFilterByTradingItemType(currentTradingItemsData.ElementAt(index).Value.ItemType);
                    int remainingStackSpace = playerOfferSection.CheckStackSpaceFromPlayerTransactionList(currentTradingItemsData.ElementAt(index).Value.RefID);

                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        int availableSpace = playerOfferSection.GetAvailableSpace();
                        int itemStackSize = 0;
                        // The type and RefID come from the entry at this position as it stands at
                        // click time.
                        if (currentTradingItemsData.ElementAt(index).Value.ItemType == ItemTypes.Airframe || currentTradingItemsData.ElementAt(index).Value.ItemType == ItemTypes.Officer)
                            itemStackSize = 1;
                        else
                            itemStackSize = GameItemManager.Inst.GetItemData(currentTradingItemsData.ElementAt(index).Value.RefID).StackSize;

                        // Uses the stock after ReloadMerchantPanel's subtraction of already staged
                        // purchases.
                        int amount = currentTradingItemsData.ElementAt(index).Value.AvailableAmount;
                        int amountToBuy = 0;

                        if (availableSpace > 0)
                        {
                            amountToBuy = availableSpace * itemStackSize;

                            if (remainingStackSpace < itemStackSize)
                            {
                                amountToBuy += remainingStackSpace;
                            }
                        }
                        else
                        {
                            if (remainingStackSpace < itemStackSize)
                            {
                                amountToBuy = remainingStackSpace;
                            }
                        }

                        if (amountToBuy > amount)
                        {
                            amountToBuy = amount;
                        }

                        if (amountToBuy * clone.Price > playerOfferSection.GetBudget())
                        {
                            amountToBuy = playerOfferSection.GetBudget() / clone.Price;
                        }

                        // Same one-stack cap as the other overload's right-click.
                        if (amountToBuy > itemStackSize)
                        {
                            amountToBuy = itemStackSize;
                        }

                        BuyStackItem(currentTradingItemsData.ElementAt(index).Value, clone.Price, amountToBuy);

                        PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    playerOfferSection.NoBudgetfund = true;
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                }
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantTransaction)
            {
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    MerchantTransaction merchantTransaction = currentTradingItemsData.ElementAt(index).Value.merchantTransaction;

                    playerOfferSection.SetFilterByTradingItemType(merchantTransaction.ItemType);
                    int remainingStackSpace = playerOfferSection.FindRemainingStackSpaceFromSameRefID(merchantTransaction.RefID);

                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        int availableSpace = playerOfferSection.GetAvailableSpace();
                        int itemStackSize = 0;
                        if (merchantTransaction.ItemType == ItemTypes.Airframe || merchantTransaction.ItemType == ItemTypes.Officer)
                            itemStackSize = 1;
                        else
                            itemStackSize = GameItemManager.Inst.GetItemData(merchantTransaction.RefID).StackSize;

                        int amountToBuy = (availableSpace * itemStackSize) + remainingStackSpace;
                        int available = merchantTransaction.UUIDS.Count;

                        if (available > amountToBuy)
                        {
                            available = amountToBuy;
                        }

                        if (available > itemStackSize)
                        {
                            available = itemStackSize;
                        }

                        RejectMerchantTransactionInStackAmount(merchantTransaction, available);

                        PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                    playerOfferSection.NoBudgetfund = true;
                }

            }

            clone.ClosePartHoverPanel();
            playerOfferSection.ReloadPlayerOffer(GetType() + " CloneButton name: " + clone.gameObject.name + " On Button Press");
            ReloadMerchantPanel();
        });

        clone.Button.onShiftClick.RemoveAllListeners();
        // Shift-click without the one-stack cap, matching the other overload.
        clone.Button.onShiftClick.AddListener(() =>
        {
            if (!clone.IsAvailable)
            {
                AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                SetMerchantSpeechByType(MerchantSpeechType.OutOfStock);
                return;
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantOffer)
            {
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    playerOfferSection.SetFilterByTradingItemType(currentTradingItemsData.ElementAt(index).Value.ItemType);
                    int remainingStackSpace = playerOfferSection.CheckStackSpaceFromPlayerTransactionList(currentTradingItemsData.ElementAt(index).Value.RefID);

                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        int availableSpace = playerOfferSection.GetAvailableSpace();
                        int itemStackSize = 0;
                        if (currentTradingItemsData.ElementAt(index).Value.ItemType == ItemTypes.Airframe || currentTradingItemsData.ElementAt(index).Value.ItemType == ItemTypes.Officer)
                            itemStackSize = 1;
                        else
                            itemStackSize = GameItemManager.Inst.GetItemData(currentTradingItemsData.ElementAt(index).Value.RefID).StackSize;

                        int amount = currentTradingItemsData.ElementAt(index).Value.AvailableAmount;
                        int amountToBuy = 0;

                        if (availableSpace > 0)
                        {
                            amountToBuy = availableSpace * itemStackSize;

                            if (remainingStackSpace < itemStackSize)
                            {
                                amountToBuy += remainingStackSpace;
                            }
                        }
                        else
                        {
                            if (remainingStackSpace < itemStackSize)
                            {
                                amountToBuy = remainingStackSpace;
                            }
                        }

                        if (amountToBuy > amount)
                        {
                            amountToBuy = amount;
                        }

                        if (amountToBuy * clone.Price > playerOfferSection.GetBudget())
                        {
                            amountToBuy = playerOfferSection.GetBudget() / clone.Price;
                        }

                        BuyStackItem(currentTradingItemsData.ElementAt(index).Value, clone.Price, amountToBuy);

                        PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    playerOfferSection.NoBudgetfund = true;
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                }
            }
            else if (clone.Mode == TradingItemButtonMode.MerchantTransaction)
            {
                if (playerOfferSection.GetBudget() >= clone.Price)
                {
                    MerchantTransaction merchantTransaction = currentTradingItemsData.ElementAt(index).Value.merchantTransaction;

                    playerOfferSection.SetFilterByTradingItemType(merchantTransaction.ItemType);
                    int remainingStackSpace = playerOfferSection.FindRemainingStackSpaceFromSameRefID(merchantTransaction.RefID);

                    if (playerOfferSection.IsSpaceAvailable() || remainingStackSpace > 0)
                    {
                        int availableSpace = playerOfferSection.GetAvailableSpace();
                        int itemStackSize = 0;
                        if (merchantTransaction.ItemType == ItemTypes.Airframe || merchantTransaction.ItemType == ItemTypes.Officer)
                            itemStackSize = 1;
                        else
                            itemStackSize = GameItemManager.Inst.GetItemData(merchantTransaction.RefID).StackSize;

                        int amountToBuy = (availableSpace * itemStackSize) + remainingStackSpace;
                        int available = merchantTransaction.UUIDS.Count;

                        if (available > amountToBuy)
                        {
                            available = amountToBuy;
                        }

                        RejectMerchantTransactionInStackAmount(merchantTransaction, available);

                        PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
                    }
                    else
                    {
                        AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                        SetMerchantSpeechByType(MerchantSpeechType.CargoFull);
                    }
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
                    SetMerchantSpeechByType(MerchantSpeechType.PlayerInsufficientFund);
                    playerOfferSection.NoBudgetfund = true;
                }

            }

            clone.ClosePartHoverPanel();
            playerOfferSection.ReloadPlayerOffer(GetType() + " CloneButton name: " + clone.gameObject.name + " On Button Press");
            ReloadMerchantPanel();
        });

        return clone;
    }

    #endregion

    /// <summary>
    /// Starts a new count animation only when the budget moved. The timer is reset to the full
    /// duration, and the start value is whatever currentAnimationBudget holds, so a change during
    /// an animation continues from the number on screen.
    /// </summary>
    void UpdateBudgetText()
    {
        if (targetAnimationBudget == GetBudget())
        {
            return;
        }

        triggerAnimationBudgetTime = MoneyCountTextDuration;

        targetAnimationBudget = GetBudget();
    }

    /// <summary>
    /// Derives the merchant's live budget: startBudget, minus the unit price times units of each
    /// staged sale, plus the price of each staged purchase. For example, start 1000, 3 units sold
    /// at 50 and 2 units bought at 80 give 150 - 160 = -10, so 1000 - (-10) = 1010.
    /// </summary>
    public int GetBudget()
    {
        int totalTransactionPrice = 0;
        for (int i = 0; i < merchantTransactionList.Count; i++)
        {
            totalTransactionPrice += merchantTransactionList[i].Price * merchantTransactionList[i].UUIDS.Count;
        }
        for (int i = 0; i < playerTransactionList.Count; i++)
        {
            totalTransactionPrice -= playerTransactionList[i].Price;
        }
        return startBudget - totalTransactionPrice;
    }

    /// <summary>
    /// Order matters here. SetupMerchant must run before anything reads offers or the transaction
    /// lists, and the page is reset before ReloadMerchantPanel sizes the pager. The budget
    /// animation values are snapped after the reload.
    /// </summary>
    public void OpenPopup(string merchantIDIn, bool isRemoteAccessModeIn, int portIDIn, OnCloseFacilityPopup onCloseMerchantPopupIn, bool isForceCloseOtherPopups = true)
    {
        // Chooses whether opening also force-closes other popups.
        if (isForceCloseOtherPopups)
        {
            base.OpenPopup();
        }
        else
        {
            OpenPopupWithoutForceCloseOthers();
        }

        merchantID = merchantIDIn;
        isRemoteAccessMode = isRemoteAccessModeIn;
        portID = portIDIn;
        onCloseMerchantPopup = onCloseMerchantPopupIn;


        // Creates fresh transaction lists and rawMerchantOffer, and applies any due restock before
        // the first reload reads them.
        SetupMerchant();

        InventoryExtension.RelocationFleetItem();
        playerOfferSection.SetupRemoteAccessMode(isRemoteAccessMode, portIDIn);
        playerOfferSection.CheckAndSetDefaultToggle();
        playerOfferSection.ReloadPlayerOffer("'" + GetType() + " OpenPopup");
        pagingRow.ResetCurrentPage();
        ReloadMerchantPanel();

        playerOfferSection.PlayTransitionIn();

        mainUiTransition.PlayTransitionIn(); // Screen transition
        uiSubTransitionComponent.PlayTransitionIn();

        portaitMerchant.UiTransition.PlayTransitionIn(); // portrait and speech bubble
        portaitMerchant.SetFullName(LocalizationManager.Inst.GetLocalizedValue(MerchantManager.Inst.GetFullNameByID(merchantID)));
        portaitMerchant.SetPortrait(OfficersManager.Inst.GetOfficerPortraitSprite(MerchantManager.Inst.GetVisualIDByID(merchantID)));
        // Greets with a randomly picked opening line for this merchant.
        SetMerchantSpeechByType(MerchantSpeechType.OpeningStore);

        isPanelActive = true;

        // Setting current and target to the same value makes any animation started during
        // ReloadMerchantPanel run between equal numbers, so the budget appears at once on opening.
        currentAnimationBudget = GetBudget();
        targetAnimationBudget = GetBudget();

        AkSoundEngine.PostEvent("Play_Transit_Enter_Store", CameraManager.Inst.MainCamera.gameObject);
    }

    /// <summary>
    /// Prepares one visit. It picks the store, shows its texts, applies due budget and inventory
    /// restocks through the world manager, re-reads the save, subtracts the saved spending from the
    /// budget, and builds rawMerchantOffer from the store tables minus saved purchases. It then
    /// resets both transaction lists, computes the next restock times and sums the officer trait
    /// offsets for the merchant's tags.
    /// </summary>
    private void SetupMerchant()
    {
        merchantTags = MerchantManager.Inst.GetTagsByID(merchantID);

        List<string> merchantStoreList = MerchantManager.Inst.GetStoreIDByID(merchantID);
        List<string> storeConditionList = MerchantManager.Inst.GetStoreConditionByID(merchantID);
        int storeIndex = 0;

        // Only merchants with more than one store condition choose. The scan runs from the last
        // condition down, and the first empty condition or the first one the player's inventory
        // meets wins. With conditions "", A and B where only A is met, B fails, A matches and the
        // store at index 1 is used. If neither is met, the empty entry at index 0 is reached.
        if (storeConditionList.Count > 1)
        {
            for (int i = storeConditionList.Count - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(storeConditionList[i]))
                {
                    storeIndex = i;
                    break;
                }
                if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(storeConditionList[i]))
                {
                    storeIndex = i;
                    break;
                }
            }
        }

        // The store list and condition list are read with the same index, so they are expected to
        // line up.
        currentStoreID = merchantStoreList[storeIndex];

        storeNameText.text = LocalizationManager.Inst.GetLocalizedValue(StoreManager.Inst.GetStoreNameByID(currentStoreID));
        storeDescriptionText.text = "        " + LocalizationManager.Inst.GetLocalizedValue(StoreManager.Inst.GetStoreDescriptionByID(currentStoreID));
        // The configured budget. The saved SpentBudget is subtracted further down, after any
        // budget restock has been applied.
        startBudget = StoreManager.Inst.GetStoreBudgetByID(currentStoreID);

        // Restock
        MerchantSaveData save = MerchantWorldManager.Inst.GetMerchantSaveData(merchantID);
        // A zero stamp marks a first visit. It is set to today's date at midnight so the restock
        // checks have a starting day.
        if (save.LastRestockInventoryTimeStamp == 0)
        {
            MerchantWorldManager.Inst.UpdateMerchantLastRestockInventoryTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
            MerchantWorldManager.Inst.SetDataChanged();
        }
        if (save.LastRestockBudgetTimeStamp == 0)
        {
            MerchantWorldManager.Inst.UpdateMerchantLastRestockBudgetTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
            MerchantWorldManager.Inst.SetDataChanged();
        }

        // Stamps are ticks of a date at midnight, so elapsed days are counted from the start of
        // the restock day.
        DateTime lastRestockBudgetDateTime = new DateTime(save.LastRestockBudgetTimeStamp);
        DayOfWeek lastRestockBudgetDayOfWeek = lastRestockBudgetDateTime.DayOfWeek;
        DayOfWeek currentDayOfWeek = ServerTime.Inst.GetEraDateTime().DayOfWeek;
        List<RestockInterval> restockBudgetIntervalList = StoreManager.Inst.GetBudgetRestockIntervalByID(currentStoreID);
        // Picks the configured restock weekday that comes soonest after the weekday of the last
        // restock, or Daily if it is configured.
        RestockInterval nextRestockBudgetInterval = GetNextRestockInterval(restockBudgetIntervalList, lastRestockBudgetDayOfWeek);
        // Days from the last restock weekday to that target, where the same weekday counts as 7.
        int restockBudgetDiffDay = GetDiffRestockDay(nextRestockBudgetInterval, lastRestockBudgetDayOfWeek);

        // Because the stamp is a midnight, a daily restock becomes due at the next midnight. For
        // example, a stamp of Monday 00:00 makes it due from Tuesday 00:00.
        if (nextRestockBudgetInterval == RestockInterval.Daily)
        {
            if ((ServerTime.Inst.GetEraDateTime() - lastRestockBudgetDateTime).TotalDays >= 1)
            {
                MerchantWorldManager.Inst.RestockMerchantBudget(merchantID);
                MerchantWorldManager.Inst.UpdateMerchantLastRestockBudgetTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
                MerchantWorldManager.Inst.SetDataChanged();
            }
        }
        else
        {
            // A weekly restock is due when the days elapsed reach the distance to the chosen
            // weekday, or when at least a day has passed and today is that weekday. For example, a
            // last restock on Monday with Thursday configured gives a distance of 3, due from
            // Thursday 00:00. The second test also catches a visit on the target weekday after
            // more than a week.
            if ((ServerTime.Inst.GetEraDateTime() - lastRestockBudgetDateTime).TotalDays >= restockBudgetDiffDay ||
            ((ServerTime.Inst.GetEraDateTime() - lastRestockBudgetDateTime).TotalDays >= 1 &&
            ((nextRestockBudgetInterval == RestockInterval.Sunday && currentDayOfWeek == DayOfWeek.Sunday) ||
            (nextRestockBudgetInterval == RestockInterval.Monday && currentDayOfWeek == DayOfWeek.Monday) ||
            (nextRestockBudgetInterval == RestockInterval.Tuesday && currentDayOfWeek == DayOfWeek.Tuesday) ||
            (nextRestockBudgetInterval == RestockInterval.Wednesday && currentDayOfWeek == DayOfWeek.Wednesday) ||
            (nextRestockBudgetInterval == RestockInterval.Thursday && currentDayOfWeek == DayOfWeek.Thursday) ||
            (nextRestockBudgetInterval == RestockInterval.Friday && currentDayOfWeek == DayOfWeek.Friday) ||
            (nextRestockBudgetInterval == RestockInterval.Saturday && currentDayOfWeek == DayOfWeek.Saturday))))
            {
                // Restocks the budget, then restamps with today's date, so the next check counts
                // from today's midnight.
                MerchantWorldManager.Inst.RestockMerchantBudget(merchantID);
                MerchantWorldManager.Inst.UpdateMerchantLastRestockBudgetTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
                MerchantWorldManager.Inst.SetDataChanged();
            }
        }

        DateTime lastRestockInventoryDateTime = new DateTime(save.LastRestockInventoryTimeStamp);
        DayOfWeek lastRestockInventoryDayOfWeek = lastRestockInventoryDateTime.DayOfWeek;
        List<RestockInterval> restockIntervalList = StoreManager.Inst.GetInventoryRestockIntervalByID(currentStoreID);
        RestockInterval nextRestockInterval = GetNextRestockInterval(restockIntervalList, lastRestockInventoryDayOfWeek);
        int restockDiffDay = GetDiffRestockDay(nextRestockInterval, lastRestockInventoryDayOfWeek);


        // Inventory follows the same rules as the budget, using its own interval list and stamp.
        if (nextRestockInterval == RestockInterval.Daily)
        {
            if ((ServerTime.Inst.GetEraDateTime() - lastRestockInventoryDateTime).TotalDays >= 1)
            {
                // The purchase lists read further down come from this same merchant's save data.
                MerchantWorldManager.Inst.RestockMerchantInventory(merchantID);
                MerchantWorldManager.Inst.UpdateMerchantLastRestockInventoryTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
                MerchantWorldManager.Inst.SetDataChanged();
            }
        }
        else
        {
            if ((ServerTime.Inst.GetEraDateTime() - lastRestockInventoryDateTime).TotalDays >= restockDiffDay ||
            ((ServerTime.Inst.GetEraDateTime() - lastRestockInventoryDateTime).TotalDays >= 1 &&
            ((nextRestockInterval == RestockInterval.Sunday && currentDayOfWeek == DayOfWeek.Sunday) ||
            (nextRestockInterval == RestockInterval.Monday && currentDayOfWeek == DayOfWeek.Monday) ||
            (nextRestockInterval == RestockInterval.Tuesday && currentDayOfWeek == DayOfWeek.Tuesday) ||
            (nextRestockInterval == RestockInterval.Wednesday && currentDayOfWeek == DayOfWeek.Wednesday) ||
            (nextRestockInterval == RestockInterval.Thursday && currentDayOfWeek == DayOfWeek.Thursday) ||
            (nextRestockInterval == RestockInterval.Friday && currentDayOfWeek == DayOfWeek.Friday) ||
            (nextRestockInterval == RestockInterval.Saturday && currentDayOfWeek == DayOfWeek.Saturday))))
            {
                MerchantWorldManager.Inst.RestockMerchantInventory(merchantID);
                MerchantWorldManager.Inst.UpdateMerchantLastRestockInventoryTimeStamp(merchantID, ServerTime.Inst.GetEraDateTime().Date.Ticks);
                MerchantWorldManager.Inst.SetDataChanged();

            }
        }

        // Re-read so the stamps, purchase lists and SpentBudget used below reflect the restocks
        // and stamps just written.
        save = MerchantWorldManager.Inst.GetMerchantSaveData(merchantID);

        lastRestockBudgetDateTime = new DateTime(save.LastRestockBudgetTimeStamp);
        lastRestockBudgetDayOfWeek = lastRestockBudgetDateTime.DayOfWeek;
        // Recomputed from the new stamps, so the countdowns point at the restock after the one
        // just applied.
        nextRestockBudgetInterval = GetNextRestockInterval(restockBudgetIntervalList, lastRestockBudgetDayOfWeek);

        lastRestockInventoryDateTime = new DateTime(save.LastRestockInventoryTimeStamp);
        lastRestockInventoryDayOfWeek = lastRestockInventoryDateTime.DayOfWeek;
        nextRestockInterval = GetNextRestockInterval(restockIntervalList, lastRestockInventoryDayOfWeek);

        // SpentBudget is updated in ClearTransactions with sales minus purchases, so a visit where
        // the merchant paid out 100 more than it took in starts the next visit 100 lower.
        startBudget -= save.SpentBudget;

        // Setup merchant offer
        int rawOfferIndexCounter = 0;
        // Keys come from a separate counter instead of the row index, so rows dropped below still
        // leave keys 0 to n-1 without gaps.
        rawMerchantOffer = new Dictionary<int, MerchantOfferData>();
        // These tables are read as parallel lists with the same row index, so each must have at
        // least as many entries as the offer table.
        List<string> storeOffer = StoreManager.Inst.GetOfferTableByID(currentStoreID);
        List<int> offerAmountList = StoreManager.Inst.GetAmountOfferListByID(currentStoreID);
        List<bool> restockList = StoreManager.Inst.GetOfferRestockListByID(currentStoreID);
        List<ItemCondition> itemConditionList = StoreManager.Inst.GetOfferConditionListByID(currentStoreID);
        List<ItemQuality> itemQualityList = StoreManager.Inst.GetOfferQualityListByID(currentStoreID);
        List<float> priceOffsetList = StoreManager.Inst.GetOfferPriceOffsetListByID(currentStoreID);

        for (int i = 0; i < storeOffer.Count; i++)
        {
            // A configured amount of 0 or more is reduced by the number of times this RefID
            // appears in the saved bought lists, restockable or not depending on the row. For
            // example, 5 with the RefID saved twice leaves 3. Negative amounts become 999 and are
            // not reduced.
            int amount = offerAmountList[i];
            if (amount > -1)
            {
                if (restockList[i])
                {
                    amount -= save.RestockableIDList.Count((s) => storeOffer[i] == s);
                }
                else
                {
                    amount -= save.UnrestockableIDList.Count((s) => storeOffer[i] == s);

                }
            }
            else
            {
                amount = 999;
            }
            // A row reduced below 0 is left out entirely, while a row at exactly 0 is kept and
            // shows as out of stock.
            if (amount >= 0)
            {
                MerchantOfferData data = new MerchantOfferData();
                data.RefID = storeOffer[i];
                ItemData itemData = GameItemManager.Inst.GetItemData(storeOffer[i]);
                // Offers without item data are typed Unknown so the row can still be built.
                if (itemData != null)
                {
                    data.ItemType = itemData.Type;
                }
                else
                {
                    data.ItemType = ItemTypes.Unknown;
                }
                data.AvailableAmount = amount;
                data.isRestockable = restockList[i];
                data.offerCondition = itemConditionList[i];
                data.offerQuality = itemQualityList[i];
                data.offerPriceOffset = priceOffsetList[i];
                rawMerchantOffer.Add(rawOfferIndexCounter, data);
                rawOfferIndexCounter++;
            }
        }

        focusFilterTab = StoreManager.Inst.GetFocusTabByID(currentStoreID);
        // Fresh lists on every opening, so staged trades are never carried from one visit into the
        // next. ClosePopup commits them before that can happen.
        merchantTransactionList = new List<MerchantTransaction>();
        playerTransactionList = new List<PlayerTransaction>();

        // Both moments are the chosen weekday strictly after the last stamp. For Daily,
        // GetTargetDay yields tomorrow's weekday, so a stamp of today 00:00 gives tomorrow 00:00.
        nextRestockInventoryDateTime = GetNextTargetDay(lastRestockInventoryDateTime, GetTargetDay(nextRestockInterval));
        nextRestockBudgetDateTime = GetNextTargetDay(lastRestockBudgetDateTime, GetTargetDay(nextRestockBudgetInterval));

        #region Merchant - Trait Bonus
        // Reset first so bonuses do not stack across visits. Each tag the merchant has then adds
        // its bonuses, and tags combine: a merchant tagged both Supply and Tool gets both
        // discounts.
        traitBuyOffset = 0;
        TraitSellOffset = 0;

        // CHECK TAGS AND SETUP TRAIT BONUS

        //Tags : Supply, AKShip, Material, Part, Tool, Smuggler, Blackmarket

        if (IsContainTag(MerchantTag.Supply))
        {
            // Every percent bonus in the list is subtracted from traitBuyOffset. For example,
            // bonuses of 5 and 3 give -8.
            List<float> supplyBonus = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.SupplyStoreDiscount, ModTypes.Percent);
            foreach (float f in supplyBonus)
            {
                traitBuyOffset -= f;
            }
        }

        if (IsContainTag(MerchantTag.AKShip))
        {
            List<float> AKShipBonus = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.AKShipStoreDiscount, ModTypes.Percent);

            foreach (float f in AKShipBonus)
            {
                traitBuyOffset -= f;
            }
        }

        if (IsContainTag(MerchantTag.Material))
        {
            List<float> materialBonus = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.MaterialStoreDiscount, ModTypes.Percent);
            foreach (float f in materialBonus)
            {
                traitBuyOffset -= f;
            }
        }

        if (IsContainTag(MerchantTag.Part))
        {
            List<float> partBonus = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartStoreDiscount, ModTypes.Percent);
            foreach (float f in partBonus)
            {
                traitBuyOffset -= f;
            }

            // Part merchants also raise TraitSellOffset by each part overcharge bonus.
            List<float> TraitSellBonus = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartOvercharge, ModTypes.Percent);
            foreach (float f in TraitSellBonus)
            {
                TraitSellOffset += f;
            }
        }

        if (IsContainTag(MerchantTag.Tool))
        {
            List<float> ToolBonus = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.ToolStoreDiscount, ModTypes.Percent);
            foreach (float f in ToolBonus)
            {
                traitBuyOffset -= f;
            }
        }

        if (IsContainTag(MerchantTag.Smuggler))
        {
            // A single bonus list feeds both directions: each value lowers the buy offset and
            // raises the sell offset by the same amount.
            List<float> SmugglerBonus = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.SmugglerShopOfferPrice, ModTypes.Percent);

            foreach (float f in SmugglerBonus)
            {
                traitBuyOffset -= f;
                TraitSellOffset += f;
            }
        }

        if (IsContainTag(MerchantTag.Blackmarket))
        {
            List<float> BlackmarketBonus = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.BlackmarketShopOfferPrice, ModTypes.Percent);

            foreach (float f in BlackmarketBonus)
            {
                traitBuyOffset -= f;
                TraitSellOffset += f;
            }
        }
        #endregion
    }

    /// <summary>
    /// Daily wins outright whenever it is configured. Otherwise the entry with the smallest
    /// positive forward distance in days from the last restock weekday is chosen. For example, with
    /// a last restock on Wednesday, Monday is 5 days ahead and Friday 2, so Friday is chosen. An
    /// entry on the same weekday has distance 0 and is passed over, so if every entry has distance
    /// 0 the first entry is returned. The list must not be empty.
    /// </summary>
    private RestockInterval GetNextRestockInterval(List<RestockInterval> restockIntervalList, DayOfWeek lastRestockDay)
    {
        if (restockIntervalList.Contains(RestockInterval.Daily))
        {
            return RestockInterval.Daily;
        }

        int bestRestockIntIndex = 0;
        int bestDiffDay = 8;

        for (int i = 0; i < restockIntervalList.Count; i++)
        {
            // Adding 7 before the modulo keeps the result non-negative, because C#'s % keeps the
            // sign of the left operand: Monday(1) - Wednesday(3) gives (-2 + 7) % 7 = 5.
            int diffDay = ((int)GetTargetDay(restockIntervalList[i]) - (int)lastRestockDay + 7) % 7;
            if (diffDay > 0 && diffDay < bestDiffDay)
            {
                bestRestockIntIndex = i;
                bestDiffDay = diffDay;
            }
        }
        return restockIntervalList[bestRestockIntIndex];
    }

    /// <summary>
    /// Same forward distance, but the same weekday counts as a full week. With a last restock on
    /// Monday and Monday configured, the result is 7.
    /// </summary>
    private int GetDiffRestockDay(RestockInterval restockInterval, DayOfWeek lastRestockDay)
    {
        int diffDay = ((int)GetTargetDay(restockInterval) - (int)lastRestockDay + 7) % 7;
        return diffDay == 0 ? 7 : diffDay;
    }

    /// <summary>
    /// Maps a weekday interval to its DayOfWeek. Daily maps to tomorrow's weekday as of the current
    /// server time, and any other value falls back to Sunday.
    /// </summary>
    private DayOfWeek GetTargetDay(RestockInterval restockInterval)
    {
        if (restockInterval == RestockInterval.Daily)
        {
            DateTime tomorrow = ServerTime.Inst.GetEraDateTime().AddDays(1);
            return tomorrow.DayOfWeek;
        }
        else if (restockInterval == RestockInterval.Sunday)
        {
            return DayOfWeek.Sunday;
        }
        else if (restockInterval == RestockInterval.Monday)
        {
            return DayOfWeek.Monday;
        }
        else if (restockInterval == RestockInterval.Tuesday)
        {
            return DayOfWeek.Tuesday;
        }
        else if (restockInterval == RestockInterval.Wednesday)
        {
            return DayOfWeek.Wednesday;
        }
        else if (restockInterval == RestockInterval.Thursday)
        {
            return DayOfWeek.Thursday;
        }
        else if (restockInterval == RestockInterval.Friday)
        {
            return DayOfWeek.Friday;
        }
        else if (restockInterval == RestockInterval.Saturday)
        {
            return DayOfWeek.Saturday;
        }

        return DayOfWeek.Sunday;
    }

    /// <summary>
    /// Returns the first date strictly after dt that falls on targetDay, keeping dt's time of day.
    /// For example, from Saturday(6) to Monday(1), -5 + 7 gives 2 days, and from Friday to Friday
    /// it gives 7.
    /// </summary>
    public DateTime GetNextTargetDay(DateTime dt, DayOfWeek targetDay)
    {
        int daysToAdd = (int)targetDay - (int)dt.DayOfWeek;
        if (daysToAdd <= 0)
        {
            daysToAdd += 7; // Ensures we get the next occurrence in the next week
        }

        //min one day forward
        return dt.AddDays(daysToAdd);
    }

    /// <summary>
    /// Both per-frame refreshes run only while the screen canvas is enabled.
    /// </summary>
    public void Update()
    {
        if (mainUiTransition.Canvas.enabled)
        {
            UpdateRestockCountdown();
            UpdateAnimationBudgetText();
        }
    }

    /// <summary>
    /// Animates the budget number toward targetAnimationBudget with an eased lerp, flashes a glow
    /// at the start, and drives the red tint and its fade back to the default colour. Because
    /// currentAnimationBudget is overwritten every frame, each frame lerps from the previous
    /// frame's number, not from the original start, and at t = 1 the value lands exactly on the
    /// target.
    /// </summary>
    void UpdateAnimationBudgetText()
    {
        // Unscaled time keeps the animation running even if the game's time scale is changed.
        if (triggerAnimationBudgetTime > 0f)
        {
            triggerAnimationBudgetTime -= Time.unscaledDeltaTime;
            if (triggerAnimationBudgetTime <= 0f)
            {
                triggerAnimationBudgetTime = 0f;
            }

            // Progress from 0 to 1 as the timer runs down. For example, a 1 second duration with
            // 0.25 seconds left gives 0.75.
            float t = (MoneyCountTextDuration - triggerAnimationBudgetTime) / MoneyCountTextDuration;

            float curAnimationNum = Mathf.Lerp(currentAnimationBudget, targetAnimationBudget, EasingFunction.EaseOutExpo(0, 1, t));

            // t is a fraction of MoneyCountTextDuration, so this branch covers the first 5% of the
            // animation. The glow value comes from the clamped eased game time, and after that the
            // glow fades by 1.9 per second.
            if (t < 0.05f)
            { // 0.05sec.
                budgetText.fontMaterial.SetFloat("_GlowPower", Mathf.Clamp01(EasingFunction.EaseOutExpo(0, 1, Time.unscaledTime)));
            }
            else
            {
                budgetText.fontMaterial.SetFloat("_GlowPower", Mathf.Clamp01(budgetText.fontMaterial.GetFloat("_GlowPower") - Time.unscaledDeltaTime * 1.9f));
            }

            // "N0" formats with group separators and no decimals, so 1234567.4 shows as 1,234,567.
            budgetText.text = curAnimationNum.ToString("N0");
            currentAnimationBudget = Mathf.RoundToInt(curAnimationNum);
        }
        else
        {
            currentAnimationBudget = targetAnimationBudget;
            budgetText.text = targetAnimationBudget.ToString("N0");
        }

        if (NoBudgetfund)
        {
            // The flag clears once the colour reaches at least 0.9 red with green and blue at most
            // 0.1. After that the else branch blends back to defaultBudgetColorText by twice the
            // frame time per frame.
            budgetText.color = Color.Lerp(budgetText.color, Color.red, EasingFunction.EaseOutExpo(0, 1, Mathf.Clamp01(Time.unscaledTime)));

            if (budgetText.color.r >= 0.9f && budgetText.color.g <= 0.1f && budgetText.color.b <= 0.1f)
            {
                NoBudgetfund = false;
            }
        }
        else
        {
            budgetText.color = Color.Lerp(budgetText.color, defaultBudgetColorText, Time.unscaledDeltaTime * 2.0f);
        }
    }

    /// <summary>
    /// Picks the coarsest unit with a whole value. For example, 1 day 3 hours 20 minutes uses the
    /// day format and 2 hours 5 minutes uses the hour format. Once the moment has passed, days and
    /// hours turn negative, so the minute branch runs and minutes of zero or less show the
    /// preparing message. The restock itself waits for the next SetupMerchant.
    /// </summary>
    void UpdateRestockCountdown()
    {
        TimeSpan restockIntervalDiff = nextRestockInventoryDateTime.Subtract(ServerTime.Inst.GetEraDateTime());

        if (restockIntervalDiff.Days >= 1)
        {
            restockInventoryCoundownText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("merchant_restockiteminday"), restockIntervalDiff.Days, restockIntervalDiff.Hours, restockIntervalDiff.Minutes);
        }
        else if (restockIntervalDiff.Hours >= 1)
        {
            restockInventoryCoundownText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("merchant_restockiteminhour"), restockIntervalDiff.Hours, restockIntervalDiff.Minutes);
        }
        else
        {
            restockInventoryCoundownText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("merchant_restockiteminminute"), restockIntervalDiff.Minutes);
            if (restockIntervalDiff.Minutes <= 0)
            {
                restockInventoryCoundownText.text = LocalizationManager.Inst.GetLocalizedValue("merchant_preparingtorestockitem");
            }
        }

        restockIntervalDiff = nextRestockBudgetDateTime.Subtract(ServerTime.Inst.GetEraDateTime());

        if (restockIntervalDiff.Days >= 1)
        {
            restockBudgetCoundownText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("merchant_restockbudgetinday"), restockIntervalDiff.Days, restockIntervalDiff.Hours, restockIntervalDiff.Minutes);
        }
        else if (restockIntervalDiff.Hours >= 1)
        {
            restockBudgetCoundownText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("merchant_restockbudgetinhour"), restockIntervalDiff.Hours, restockIntervalDiff.Minutes);
        }
        else
        {
            restockBudgetCoundownText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("merchant_restockbudgetinminute"), restockIntervalDiff.Minutes);
            if (restockIntervalDiff.Minutes <= 0)
            {
                restockBudgetCoundownText.text = LocalizationManager.Inst.GetLocalizedValue("merchant_preparingtorestockbudget");
            }
        }
    }

    public bool IsPanelActive()
    {
        return isPanelActive;
    }

    /// <summary>
    /// Commits the staged trades through ClearTransactions before the UI is torn down. It then
    /// plays the closing transitions, hides all trading buttons and the hover panel, marks the
    /// panel inactive and invokes the close callback. The search text is reset without its
    /// callback, so the next opening starts unfiltered.
    /// </summary>
    public override void ClosePopup()
    {
        base.ClosePopup();

        AkSoundEngine.PostEvent("Play_Transit_Enter_Store", CameraManager.Inst.MainCamera.gameObject);
        ClearTransactions();

        portaitMerchant.UiTransition.PlayTransitionOut();

        // IsReadyToleave runs only when a port controller exists and the active scene is named
        // "PORT".
        PortController controller = SceneController.Inst.GetGameController<PortController>();
        if (controller != null)
        {
            // If is Port scene
            if (SceneManager.GetActiveScene().name == "PORT")
            {
                controller.IsReadyToleave();
            }
        }

        playerOfferSection.PlayTransitionOut();
        mainUiTransition.PlayTransitionOut();
        uiSubTransitionComponent.PlayTransitionOut();
        speechBubble.UiTransition.PlayTransitionOut();

        InventoryExtension.ResetAndHidItemButtons(tradingItemButtonPool);
        playerOfferSection.ResetTradingItemButtons();
        PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);

        isPanelActive = false;
        onCloseMerchantPopup?.Invoke();

        searchInput.ResetSearchTextWithoutCallback();
    }


    #region Merchant Panel Function - Sort

    /// <summary>
    /// Sorts offers into display order. Officers and airframes get rank 0 and are ordered by
    /// officer name or frame name. Visible items get a rank of type * 10000 + part type * 100 +
    /// rarity, so a Rare Weapon part scores 1*10000 + 4*100 + 2 = 10402 and a Common Consumable
    /// 20000 + 100 + 5 = 20105. Ties are ordered by name. Hidden items are dropped unless isDebug
    /// is set, and original keys are kept.
    /// </summary>
    public Dictionary<int, MerchantOfferData> GetSortedItemsDataDict(Dictionary<int, MerchantOfferData> itemDataDict, MerchantPlayerOfferFilter filter, bool isDebug = false)
    {
        List<SortedData> sortedDataList = new List<SortedData>();

        List<int> keys = itemDataDict.Keys.ToList();
        List<MerchantOfferData> values = itemDataDict.Values.ToList();
        for (int i = 0; i < itemDataDict.Count; i++)
        {
            // The officer index is whatever follows the length of "Tofficer_" in the RefID, parsed
            // as an int. It indexes officersDataList directly.
            if (values[i].ItemType == ItemTypes.Officer)
            {
                string pattern = "Tofficer_";
                string id = values[i].RefID.Substring(pattern.Length);
                OfficersData officerData = OfficerDataManager.Inst.officersDataList[int.Parse(id)];

                SortedData sortedData = new SortedData(keys[i], values[i], 0, officerData.Name);
                sortedDataList.Add(sortedData);
            }
            else if (values[i].ItemType == ItemTypes.Airframe)
            {
                string pattern = "Tship_";
                string id = values[i].RefID.Substring(pattern.Length);
                ShipData shipData = AirshipManager.Inst.GetShipDataByShipId(int.Parse(id));

                string shipName = AirframesManager.Inst.GetFramenameByID(shipData.FrameId);
                SortedData sortedData = new SortedData(keys[i], values[i], 0, shipName);
                sortedDataList.Add(sortedData);
            }
            else
            {
                string itemID = values[i].RefID;
                ItemData itemData = GameItemManager.Inst.GetItemData(itemID);

                // Hidden items are skipped entirely, which leaves their keys out of the result.
                // ReloadMerchantPanel's comment refers to these gaps.
                if (isDebug || itemData.Visibility != ItemVisibility.Hidden)
                {
                    // Several types share a rank; Permit and ShipPart are both 1, for example. A
                    // type not listed keeps -1, which makes its total negative and sorts it ahead
                    // of officers and airframes.
                    int itemTypeRanking = -1;
                    switch (itemData.Type)
                    {
                        case ItemTypes.Permit: itemTypeRanking = 1; break;
                        case ItemTypes.Currency: itemTypeRanking = 2; break;
                        case ItemTypes.Literature: itemTypeRanking = 3; break;
                        case ItemTypes.KeyItem: itemTypeRanking = 4; break;
                        case ItemTypes.ShipPart: itemTypeRanking = 1; break;
                        case ItemTypes.Consumable: itemTypeRanking = 2; break;
                        case ItemTypes.Goods: itemTypeRanking = 3; break;
                        case ItemTypes.Component: itemTypeRanking = 4; break;
                        case ItemTypes.Material: itemTypeRanking = 5; break;
                        case ItemTypes.Resource: itemTypeRanking = 6; break;
                        case ItemTypes.Valuable: itemTypeRanking = 7; break;
                    }

                    int itemShipPartTypeRanking = -1;
                    if (itemData.Type == ItemTypes.ShipPart)
                    {
                        BasePartData itemDataPart = PartManager.Inst.GetPartData(itemID);
                        switch (itemDataPart.PartType)
                        {
                            case PartTypes.Command: itemShipPartTypeRanking = 1; break;
                            case PartTypes.Engine: itemShipPartTypeRanking = 2; break;
                            case PartTypes.PowerPlant: itemShipPartTypeRanking = 3; break;
                            case PartTypes.Weapon: itemShipPartTypeRanking = 4; break;
                            case PartTypes.RiderBay: itemShipPartTypeRanking = 5; break;
                            case PartTypes.Protection: itemShipPartTypeRanking = 6; break;
                            case PartTypes.Storage: itemShipPartTypeRanking = 7; break;
                            case PartTypes.Utility: itemShipPartTypeRanking = 8; break;
                        }
                    }
                    else
                    {
                        // Types other than ShipPart use a fixed part rank of 1, so their total is
                        // type * 10000 + 100 + rarity.
                        itemShipPartTypeRanking = 1;
                    }


                    int itemRarityRanking = -1;
                    switch (itemData.Rarity)
                    {
                        case ItemRarities.Legendary: itemRarityRanking = 1; break;
                        case ItemRarities.Rare: itemRarityRanking = 2; break;
                        case ItemRarities.Outstanding: itemRarityRanking = 3; break;
                        case ItemRarities.Uncommon: itemRarityRanking = 4; break;
                        case ItemRarities.Common: itemRarityRanking = 5; break;
                    }


                    int totalRanking = (itemTypeRanking * 10000) + (itemShipPartTypeRanking * 100) + (itemRarityRanking);

                    // Items are named by ShortName, which is the key passed to localization
                    // elsewhere. Ties are therefore ordered by that key, not by the displayed
                    // text.
                    SortedData sortedData = new SortedData(keys[i], values[i], totalRanking, itemData.ShortName);
                    sortedDataList.Add(sortedData);
                }
            }
        }

        // OrderBy and ThenBy are stable, so entries with equal rank and name keep their input
        // order.
        List<SortedData> finalList = sortedDataList.OrderBy(i => i.sortedValue)
                    .ThenBy(i => i.name)
                    .ToList();

        // Entries are added in sorted order, and the panel reads this order back through Keys and
        // ElementAt.
        Dictionary<int, MerchantOfferData> resultDict = new Dictionary<int, MerchantOfferData>();
        for (int i = 0; i < finalList.Count; i++)
        {
            resultDict.Add(finalList[i].key, finalList[i].itemDataValue);
        }

        return resultDict;
    }

    #endregion

    #region Merchant Transaction

    /// <summary>
    /// Stages one unit for sale and plays the balance sound. It does not reload, so the caller must
    /// refresh both sections.
    /// </summary>
    public void SellItem(MerchantPlayerOfferSection.PlayerOfferData playerOfferData, int price)
    {
        SellItemAction(playerOfferData, price);
        AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);
    }


    /// <summary>
    /// Stages every given unit at the same price, posts the balance sound once per unit up to a
    /// maximum of 5, then reloads both sections once.
    /// </summary>
    public void SellItemList(List<MerchantPlayerOfferSection.PlayerOfferData> playerOfferDataList, int price)
    {
        foreach (var playerOfferData in playerOfferDataList)
        {
            SellItemAction(playerOfferData, price);
        }

        int soundCount = playerOfferDataList.Count;
        if (playerOfferDataList.Count > 5)
        {
            soundCount = 5;
        }

        for (int i = 0; i < soundCount; i++)
        {
            AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);
        }

        playerOfferSection.ReloadPlayerOffer(GetType() + " SellItemList");
        ReloadMerchantPanel();
    }

    /// <summary>
    /// Items with a StackSize above 1 join any staged sale with the same RefID and quality by
    /// adding their UUID to it. When joining, the price argument is not used and the entry keeps
    /// the price it was created with. Everything else, including items with no data, gets its own
    /// entry priced at price.
    /// </summary>
    public void SellItemAction(MerchantPlayerOfferSection.PlayerOfferData playerOfferData, int price)
    {
        ItemData itemData = GameItemManager.Inst.GetItemData(playerOfferData.RefID);
        if (itemData != null && itemData.StackSize > 1)
        {
            List<MerchantTransaction> existingTransaction = merchantTransactionList.FindAll((c) => c.RefID == playerOfferData.RefID && c.ItemQuality == playerOfferData.itemQuality);
            bool haveExisting = false;
            for (int i = 0; i < existingTransaction.Count; i++)
            {
                existingTransaction[i].UUIDS.Add(playerOfferData.UUID);
                haveExisting = true;
            }
            if (!haveExisting)
            {
                MerchantTransaction newTransaction = new MerchantTransaction();

                newTransaction.RefID = playerOfferData.RefID;
                newTransaction.ItemType = playerOfferData.ItemType;
                newTransaction.ItemCondition = playerOfferData.itemCondition;
                newTransaction.ItemQuality = playerOfferData.itemQuality;
                newTransaction.UUIDS = new List<int>();
                newTransaction.UUIDS.Add(playerOfferData.UUID);
                newTransaction.Price = price;
                // The entry records the player section's current filter as where the item came
                // from.
                newTransaction.location = playerOfferSection.currentFilter;
                merchantTransactionList.Add(newTransaction);
            }
        }
        else
        {
            MerchantTransaction newTransaction = new MerchantTransaction();

            newTransaction.RefID = playerOfferData.RefID;
            newTransaction.ItemType = playerOfferData.ItemType;
            newTransaction.ItemCondition = playerOfferData.itemCondition;
            newTransaction.ItemQuality = playerOfferData.itemQuality;
            newTransaction.UUIDS = new List<int>();
            newTransaction.UUIDS.Add(playerOfferData.UUID);
            newTransaction.Price = price;
            newTransaction.location = playerOfferSection.currentFilter;

            merchantTransactionList.Add(newTransaction);
        }
    }

    /// <summary>
    /// Stages a single unit as one PlayerTransaction with a one-item RefIDStack. Reloading is left
    /// to the caller.
    /// </summary>
    public void BuyItem(MerchantOfferData merchantOfferData, int price)
    {
        PlayerTransaction newTransaction = new PlayerTransaction();

        newTransaction.RefID = merchantOfferData.RefID;
        newTransaction.ItemType = merchantOfferData.ItemType;
        newTransaction.ItemCondition = merchantOfferData.offerCondition;
        newTransaction.ItemQuality = merchantOfferData.offerQuality;
        newTransaction.Price = price;
        newTransaction.isRestockable = merchantOfferData.isRestockable;
        newTransaction.location = playerOfferSection.currentFilter;
        newTransaction.shipID = playerOfferSection.currentShipID;
        newTransaction.RefIDStack = new List<string>();
        newTransaction.RefIDStack.Add(newTransaction.RefID);
        playerTransactionList.Add(newTransaction);
        AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);
    }

    /// <summary>
    /// Stages amount units as amount separate transactions, so GetBudget and the stock subtraction
    /// count each unit. Each transaction's RefIDStack receives amount copies of the RefID. An
    /// amount of 0 stages nothing but still reloads.
    /// </summary>
    public void BuyStackItem(MerchantOfferData merchantOfferData, int price, int amount)
    {
        playerOfferSection.SetFilterByTradingItemType(merchantOfferData.ItemType);

        for (int i = 0; i < amount; i++)
        {
            PlayerTransaction newTransaction = new PlayerTransaction();

            newTransaction.RefID = merchantOfferData.RefID;
            newTransaction.ItemType = merchantOfferData.ItemType;
            newTransaction.ItemCondition = merchantOfferData.offerCondition;
            newTransaction.ItemQuality = merchantOfferData.offerQuality;
            newTransaction.Price = price;
            newTransaction.isRestockable = merchantOfferData.isRestockable;
            newTransaction.location = playerOfferSection.currentFilter;
            newTransaction.shipID = playerOfferSection.currentShipID;
            newTransaction.RefIDStack = new List<string>();

            // Each transaction gets the full amount of RefIDs, so buying 3 units creates 3
            // transactions with 3 entries each.
            for (int j = 0; j < amount; j++)
            {
                newTransaction.RefIDStack.Add(newTransaction.RefID);
            }
            playerTransactionList.Add(newTransaction);
        }

        // The balance sound is posted once per unit, up to a maximum of 5.
        int soundCount = amount;
        if (amount > 5)
        {
            soundCount = 5;
        }

        for (int i = 0; i < soundCount; i++)
        {
            AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);
        }

        playerOfferSection.ReloadPlayerOffer(GetType() + " BuyStackItem");
        ReloadMerchantPanel();
    }

    /// <summary>
    /// Takes amount units back from a staged sale. If amount equals the UUID count the whole entry
    /// goes; otherwise that many UUIDs are removed from the end. For example, 30 units with amount
    /// 20 leaves the first 10. Callers keep amount at or below the count.
    /// </summary>
    public void RejectMerchantTransactionInStackAmount(MerchantTransaction transaction, int amount)
    {
        if (merchantTransactionList[merchantTransactionList.IndexOf(transaction)].UUIDS.Count == amount)
        {
            merchantTransactionList.Remove(transaction);
        }
        else
        {
            for (int i = 0; i < amount; i++)
            {
                // The entry is located in the list with IndexOf, and its UUIDS list is trimmed
                // from the end.
                merchantTransactionList[merchantTransactionList.IndexOf(transaction)].UUIDS.RemoveAt(transaction.UUIDS.Count - 1);
            }
        }

        AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);

        playerOfferSection.ReloadPlayerOffer(GetType() + " RejectMerchantTransactionInStackAmount");
        ReloadMerchantPanel();
    }

    /// <summary>
    /// Takes one unit back, dropping the last UUID or the whole entry when it holds one. Callers
    /// reload afterwards.
    /// </summary>
    public void RejectMerchantTransaction(MerchantTransaction transaction)
    {
        if (transaction.UUIDS.Count > 1)
        {
            merchantTransactionList[merchantTransactionList.IndexOf(transaction)].UUIDS.RemoveAt(transaction.UUIDS.Count - 1);
        }
        else
        {
            merchantTransactionList.Remove(transaction);
        }

        AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);
    }

    /// <summary>
    /// Removes a single staged purchase. The caller is responsible for reloading.
    /// </summary>
    public void RejectPlayerTransaction(PlayerTransaction transaction)
    {
        playerTransactionList.Remove(transaction);
        AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);
    }

    /// <summary>
    /// Removes each given staged purchase, then plays one sound and reloads both sections.
    /// </summary>
    public void RejectPlayerTransactionList(List<PlayerTransaction> transactions)
    {
        foreach (var transaction in transactions)
        {
            playerTransactionList.Remove(transaction);
        }

        AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);
        playerOfferSection.ReloadPlayerOffer(GetType() + " RejectPlayerTransactionList");
        ReloadMerchantPanel();
    }

    /// <summary>
    /// Commits the visit. For each staged sale it collects unit price times units, removes the
    /// items or officers and marks sold airframes. For each staged purchase it records the RefID in
    /// the merchant's bought lists and adds the item to the chosen location. It then updates the
    /// player currency, the merchant's SpentBudget and achievements. The lists are left as they
    /// are; SetupMerchant replaces them on the next opening.
    /// </summary>
    public void ClearTransactions()
    {
        int finalMerchantTransactionSpent = 0;
        int amountOfferSold = 0;

        for (int i = 0; i < merchantTransactionList.Count; i++)
        {
            finalMerchantTransactionSpent += merchantTransactionList[i].Price * merchantTransactionList[i].UUIDS.Count;

            switch (merchantTransactionList[i].ItemType)
            {
                case ItemTypes.Permit:
                case ItemTypes.Literature:
                case ItemTypes.KeyItem:
                case ItemTypes.ShipPart:
                case ItemTypes.Consumable:
                case ItemTypes.Goods:
                case ItemTypes.Component:
                case ItemTypes.Material:
                case ItemTypes.Resource:
                case ItemTypes.Valuable:
                    // Ordinary items are removed one UUID at a time, so a staged stack of 12
                    // removes 12 inventory entries.
                    foreach (int itemUUID in merchantTransactionList[i].UUIDS)
                    {
                        PlayerManager.Inst.Inventory.RemoveItemByUUID(itemUUID);
                    }
                    break;
                case ItemTypes.Officer:
                    // Officers and airframes are removed by their single stored ID, UUIDS[0].
                    PlayerManager.Inst.Officers.Remove(merchantTransactionList[i].UUIDS[0].ToString());
                    break;
                case ItemTypes.Airframe:
                    PlayerManager.Inst.Airship.ChangePlayerShipStatus(merchantTransactionList[i].UUIDS[0], ShipDetailData.ShipStatus.Sold);
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_SHIPPING_SHIPS");
                    break;
            }

            GUINotificationManager.Inst.RemoveItemNotify(merchantTransactionList[i].RefID);

            // Counts units, not entries, for the per-unit achievement checks at the end.
            amountOfferSold += merchantTransactionList[i].UUIDS.Count;
        }

        int finalPlayerTransactionSpent = 0;
        for (int i = 0; i < playerTransactionList.Count; i++)
        {
            finalPlayerTransactionSpent += playerTransactionList[i].Price;

            // These saved lists are what SetupMerchant subtracts from each row's configured amount
            // on later visits, until a restock.
            if (playerTransactionList[i].isRestockable)
            {
                MerchantWorldManager.Inst.AddMerchantRestockableIDList(merchantID, playerTransactionList[i].RefID);
            }
            else
            {
                MerchantWorldManager.Inst.AddMerchantUnrestockableIDList(merchantID, playerTransactionList[i].RefID);
            }

            switch (playerTransactionList[i].ItemType)
            {
                case ItemTypes.Permit:
                case ItemTypes.Literature:
                case ItemTypes.KeyItem:
                case ItemTypes.ShipPart:
                case ItemTypes.Consumable:
                case ItemTypes.Goods:
                case ItemTypes.Component:
                case ItemTypes.Material:
                case ItemTypes.Resource:
                case ItemTypes.Valuable:

                    // The purchase's recorded location decides the destination: Cargo goes to its
                    // ship, Warehouse to this port, and Treasury to location 0.
                    if (playerTransactionList[i].location == MerchantPlayerOfferFilter.Cargo)
                    {
                        PlayerManager.Inst.Inventory.Add(
                            playerTransactionList[i].RefID,
                            PlayerData.Inventory.LOCATION_TYPES.Ship,
                            playerTransactionList[i].shipID,
                            null,
                            playerTransactionList[i].ItemCondition,
                            playerTransactionList[i].ItemQuality);
                    }
                    else if (playerTransactionList[i].location == MerchantPlayerOfferFilter.Warehouse)
                    {
                        PlayerManager.Inst.Inventory.Add(
                            playerTransactionList[i].RefID,
                            PlayerData.Inventory.LOCATION_TYPES.Warehouse,
                            portID,
                            null,
                            playerTransactionList[i].ItemCondition,
                            playerTransactionList[i].ItemQuality);
                    }
                    else if (playerTransactionList[i].location == MerchantPlayerOfferFilter.Treasury)
                    {
                        PlayerManager.Inst.Inventory.Add(
                            playerTransactionList[i].RefID,
                            PlayerData.Inventory.LOCATION_TYPES.Treasury,
                            0,
                            null,
                            playerTransactionList[i].ItemCondition,
                            playerTransactionList[i].ItemQuality);
                    }
                    break;
                case ItemTypes.Officer:
                    string pattern = "Tofficer_";
                    // The officer number after the length of "Tofficer_" is parsed and added to
                    // this port's warehouse.
                    string id = playerTransactionList[i].RefID.Substring(pattern.Length);
                    var officersData = OfficersManager.Inst.GetOfficerData(int.Parse(id));
                    PlayerManager.Inst.Officers.Add(officersData, PlayerData.Inventory.LOCATION_TYPES.Warehouse, portID);
                    break;
                case ItemTypes.Airframe:
                    PlayerManager.Inst.Airship.AddNewShipFromMerchantToPlayer(playerTransactionList[i].RefID, portID, isRemoteAccessMode);
                    break;

            }
        }

        int prevBudget = PlayerManager.Inst.Inventory.GetCurrency(StoreManager.Inst.GetCurrencyByID(currentStoreID));
        // The player gains sales and pays purchases in the store's currency. For example, sales of
        // 150 and purchases of 160 lower the player's currency by 10.
        PlayerManager.Inst.Inventory.SetCurrency(StoreManager.Inst.GetCurrencyByID(currentStoreID), prevBudget - finalPlayerTransactionSpent + finalMerchantTransactionSpent);
        // Receives sales minus purchases, -10 in that example. SetupMerchant subtracts the saved
        // SpentBudget from the next start budget.
        MerchantWorldManager.Inst.UpdateMerchantSpentBudget(merchantID, finalMerchantTransactionSpent - finalPlayerTransactionSpent);

        InventoryExtension.RelocationFleetItem();

        MerchantWorldManager.Inst.SetDataChanged();
        PlayerManager.Inst.Airship.SetDataChanged();
        PlayerManager.Inst.Inventory.SetDataChanged();
        PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency(StoreManager.Inst.GetCurrencyByID(currentStoreID)));
        PlayerManager.Inst.Airship.FleetResource.FetchAllFleetResources();

        // The selling achievement is checked once per unit sold.
        for (int i = 0; i < amountOfferSold; i++)
        {
            PlayerManager.Inst.achievements.CheckPlayerAchievementByType("selling", AchievementType.Action_Count, false);
        }
    }

    #endregion

    #region Portrait/ Speechbubble

    /// <summary>
    /// Shows a random localized line of the given kind for this merchant's speaker. A merchant
    /// without a speaker ID shows a fixed placeholder instead. A speech type without a case here
    /// leaves the key empty before localization.
    /// </summary>
    public void SetMerchantSpeechByType(MerchantSpeechType speechType)
    {
        string speakerID = MerchantManager.Inst.GetSpeakerIDByID(merchantID);

        if (string.IsNullOrEmpty(speakerID))
        {
            speechBubble.SetPermanenceSpeech("Speaker ID was NULL", 0.05f, 0.1f);
            return;
        }

        string speechLoc = "";
        switch (speechType)
        {
            case MerchantSpeechType.OpeningStore:
                speechLoc = NarrativeManager.Inst.GetRandomSpeechLocID(speakerID, MerchantManager.Inst.GetOpeningStoreSpeechKeyByID(merchantID));
                break;
            case MerchantSpeechType.PlayerInsufficientFund:
                speechLoc = NarrativeManager.Inst.GetRandomSpeechLocID(speakerID, MerchantManager.Inst.GetPlayerInsufficientFundSpeechKeyByID(merchantID));
                break;
            case MerchantSpeechType.MerchantInsufficientFund:
                speechLoc = NarrativeManager.Inst.GetRandomSpeechLocID(speakerID, MerchantManager.Inst.GetMerchantInsufficientFundSpeechKeyByID(merchantID));
                break;
            case MerchantSpeechType.CargoFull:
                speechLoc = NarrativeManager.Inst.GetRandomSpeechLocID(speakerID, MerchantManager.Inst.GetCargoFullSpeechKeyByID(merchantID));
                break;
            case MerchantSpeechType.OutOfStock:
                speechLoc = NarrativeManager.Inst.GetRandomSpeechLocID(speakerID, MerchantManager.Inst.GetOutOfStockSpeechKeyByID(merchantID));
                break;
            case MerchantSpeechType.NeedlessItem:
                speechLoc = NarrativeManager.Inst.GetRandomSpeechLocID(speakerID, MerchantManager.Inst.GetNeedlessItemSpeechKeyByID(merchantID));
                break;
        }

        speechBubble.SetPermanenceSpeech(LocalizationManager.Inst.GetLocalizedValue(speechLoc), 0.03f, 0.5f);
    }

    #endregion

    #region Trait

    /// <summary>
    /// merchantTags is assigned in SetupMerchant, so this is called only after OpenPopup has set up
    /// a merchant.
    /// </summary>
    public bool IsContainTag(MerchantTag tag)
    {
        return merchantTags.Contains(tag);
    }

    #endregion
}
