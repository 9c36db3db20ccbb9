/*
 * Lets the player pick with a slider how many units to trade in one of four merchant modes, then
 * hands that count to the merchant panel. Each Open method records the mode, panel, unit price and
 * the collection the trade draws from. It then works out the largest amount that fits the space
 * and budget limits, sets the slider to run from 1 to that amount, refreshes the labels through
 * UpdateSlider and plays the in-transition. OnPressBuy reads the mode and the slider, calls the
 * matching MerchantPanel method and closes the popup, so one of the Open methods must run before
 * it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// The mode picks the button label, the detail text key and which MerchantPanel call OnPressBuy
/// makes.
/// </summary>
public enum BulkTransactionType
{
    Buy,
    SellBack,
    Sell,
    BuyBack
}

public class BulkTransactionPopup : BaseStackAbleUI
{
    /// <summary>
    /// Its value is the unit count; each Open sets the range to 1 through the computed cap and
    /// starts at 1.
    /// </summary>
    [UnityEngine.SerializeField] private Slider slider;
    [UnityEngine.SerializeField] private TextMeshProUGUI detailText;
    [UnityEngine.SerializeField] private TextMeshProUGUI priceText;
    [UnityEngine.SerializeField] private TextMeshProUGUI minValueText;
    [UnityEngine.SerializeField] private TextMeshProUGUI maxValueText;
    [UnityEngine.SerializeField] private TextMeshProUGUI buyButtonText;

    /// <summary>
    /// Cached in Awake and used by every Open method and by ClosePopup to play the in and out
    /// transitions.
    /// </summary>
    private UiTransitionComponent uiTransitionComponent;

    MerchantPanel merchantPanel;

    /// <summary>
    /// Set by each Open method; UpdateSlider and OnPressBuy branch on it.
    /// </summary>
    BulkTransactionType type;
    /// <summary>
    /// Multiplied by the slider value for the shown price, and also used as the divisor when
    /// capping by budget.
    /// </summary>
    int pricePerUnit;

    /// <summary>
    /// Read only in Buy mode. Sources set by an earlier open are not cleared, but only the one that
    /// matches type is read.
    /// </summary>
    MerchantPanel.MerchantOfferData merchantOfferData;

    List<PlayerTransaction> playerTransactions;

    MerchantTransaction merchantTransaction;

    List<MerchantPlayerOfferSection.PlayerOfferData> playerOffers;

    void Awake()
    {
        this.uiTransitionComponent = this.GetComponent<UiTransitionComponent>();
    }

    /// <summary>
    /// The cap starts at the number of UUIDs in the transaction. Stack room limits it only when no
    /// cargo space is free, and the budget limit uses integer division. For example, 8 UUIDs, 0
    /// cargo space, 5 stack space, price 30 and budget 100 give 5, then 150 &gt; 100, so 100 / 30 =
    /// 3.
    /// </summary>
    public void OpenBuyBackPopup(MerchantPanel merchantPanelIn, MerchantTransaction merchantTransactionsIn, int availableCargoSpace, int availableStackSpace, int maxStackSize, int pricePerUnitIn, int playerBudget)
    {
        base.OpenPopup();
        this.type = BulkTransactionType.BuyBack;
        this.buyButtonText.text = LocalizationManager.Inst.GetLocalizedValue("button_buy");
        this.merchantPanel = merchantPanelIn;
        this.merchantTransaction = merchantTransactionsIn;
        this.pricePerUnit = pricePerUnitIn;

        int maxAmount = this.merchantTransaction.UUIDS.Count;

        // When some cargo space is free, the stack room is not applied and the UUID count stands.
        if (availableCargoSpace == 0 && maxAmount > availableStackSpace)
        {
            maxAmount = availableStackSpace;
        }

        if (maxAmount > this.merchantTransaction.UUIDS.Count)
        {
            maxAmount = this.merchantTransaction.UUIDS.Count;
        }
        // Integer division rounds down, so the capped total never exceeds the budget.
        if (maxAmount * pricePerUnit > playerBudget)
        {
            maxAmount = playerBudget / pricePerUnit;
        }

        slider.minValue = 1;
        slider.maxValue = maxAmount;
        this.minValueText.text = "1";
        this.maxValueText.text = maxAmount.ToString();

        // The slider is reset to 1 before the labels are refreshed, so a reopened popup never
        // shows the count from an earlier trade.
        slider.value = 1;
        UpdateSlider();
        this.uiTransitionComponent.PlayTransitionIn(null, false);
    }

    /// <summary>
    /// The capacity is free cargo slots times the stack size, plus the room in a part-filled stack.
    /// With no free slot, only that room counts. For example, cargo 2, stack size 20 and stack room
    /// 7 give 47; an offer of 30 cuts that to 30; then price 4 and budget 100 give 120 &gt; 100, so
    /// 100 / 4 = 25.
    /// </summary>
    public void OpenBuyPopup(MerchantPanel merchantPanelIn, MerchantPanel.MerchantOfferData merchantOfferDataIn, int availableCargoSpace, int availableStackSpace, int maxStackSize, int pricePerUnitIn, int playerBudget)
    {
        base.OpenPopup();
        this.type = BulkTransactionType.Buy;
        this.buyButtonText.text = LocalizationManager.Inst.GetLocalizedValue("button_buy");
        this.merchantPanel = merchantPanelIn;
        this.merchantOfferData = merchantOfferDataIn;
        this.pricePerUnit = pricePerUnitIn;

        // Stays 0 when there is no free cargo slot and the stack room is not below the stack size.
        int maxAmount = 0;

        if (availableCargoSpace > 0)
        {
            maxAmount = availableCargoSpace * maxStackSize;

            // Room equal to the full stack size is not added, because the slots product already
            // accounts for it.
            if (availableStackSpace < maxStackSize)
            {
                maxAmount += availableStackSpace;
            }
        }
        else if (availableStackSpace < maxStackSize)
        {
            maxAmount = availableStackSpace;
        }

        if (maxAmount > merchantOfferData.AvailableAmount)
        {
            maxAmount = merchantOfferData.AvailableAmount;
        }

        if (maxAmount * pricePerUnit > playerBudget)
        {
            maxAmount = playerBudget / pricePerUnit;
        }

        slider.minValue = 1;
        slider.maxValue = maxAmount;
        this.minValueText.text = "1";
        this.maxValueText.text = maxAmount.ToString();

        slider.value = 1;
        UpdateSlider();

        this.uiTransitionComponent.PlayTransitionIn(null, false);
    }

    /// <summary>
    /// The cap is the number of pending player transactions, lowered by what the merchant can pay.
    /// For example, 6 transactions at 50 against a budget of 200 give 300 &gt; 200, so 4.
    /// </summary>
    public void OpenSellBacKPopup(MerchantPanel merchantPanelIn, List<PlayerTransaction> playerTransactionsIn, int pricePerUnitIn, int merchantBudget)
	{
        base.OpenPopup();
        this.type = BulkTransactionType.SellBack;
        this.buyButtonText.text = LocalizationManager.Inst.GetLocalizedValue("button_sellback");
        this.merchantPanel = merchantPanelIn;
        this.playerTransactions = playerTransactionsIn;
        this.pricePerUnit = pricePerUnitIn;

        int maxAmount = this.playerTransactions.Count;

        if (maxAmount * pricePerUnit > merchantBudget)
        {
            maxAmount = merchantBudget / pricePerUnit;
        }

        slider.minValue = 1;
        slider.maxValue = maxAmount;
        this.minValueText.text = "1";
        this.maxValueText.text = maxAmount.ToString();

        slider.value = 1;
        UpdateSlider();
        this.uiTransitionComponent.PlayTransitionIn(null, false);
    }

    /// <summary>
    /// Same limits as the sell-back case, but counted over the player's offers rather than
    /// transactions.
    /// </summary>
    public void OpenSellPopup(MerchantPanel merchantPanelIn, List<MerchantPlayerOfferSection.PlayerOfferData> playerOffersIn, int pricePerUnitIn, int merchantBudget)
    {
        base.OpenPopup();
        this.type = BulkTransactionType.Sell;
        this.buyButtonText.text = LocalizationManager.Inst.GetLocalizedValue("button_sell");
        this.merchantPanel = merchantPanelIn;
        this.playerOffers = playerOffersIn;
        this.pricePerUnit = pricePerUnitIn;

        int maxAmount = this.playerOffers.Count;

        if (maxAmount * pricePerUnit > merchantBudget)
        {
            maxAmount = merchantBudget / pricePerUnit;
        }

        slider.minValue = 1;
        slider.maxValue = maxAmount;
        this.minValueText.text = "1";
        this.maxValueText.text = maxAmount.ToString();

        slider.value = 1;
        UpdateSlider();
        this.uiTransitionComponent.PlayTransitionIn(null, false);
    }

    /// <summary>
    /// Builds the detail line from a mode-specific key, the current count and the units key, then
    /// shows the total price. Each Open calls it after setting the slider, so the labels match the
    /// opening value.
    /// </summary>
    public void UpdateSlider()
    {
        if (this.type == BulkTransactionType.Buy)
        {
            this.detailText.text = LocalizationManager.Inst.GetLocalizedValue("merchant_buypricefor") + " " + slider.value.ToString() + " " + LocalizationManager.Inst.GetLocalizedValue("merchant_units") + ":";
        }
        else if (this.type == BulkTransactionType.SellBack)
        {
            this.detailText.text = LocalizationManager.Inst.GetLocalizedValue("merchant_sellbackfor") + " " + slider.value.ToString() + " " + LocalizationManager.Inst.GetLocalizedValue("merchant_units") + ":";
        }
        else if (this.type == BulkTransactionType.Sell)
        {
            this.detailText.text = LocalizationManager.Inst.GetLocalizedValue("merchant_sellpricefor") + " " + slider.value.ToString() + " " + LocalizationManager.Inst.GetLocalizedValue("merchant_units") + ":";
        }
        else if (this.type == BulkTransactionType.BuyBack)
        {
            this.detailText.text = LocalizationManager.Inst.GetLocalizedValue("merchant_buybackfor") + " " + slider.value.ToString() + " " + LocalizationManager.Inst.GetLocalizedValue("merchant_units") + ":";
        }
        // Total price is count times unit price, for example 3 × 25 = 75.
        this.priceText.text = (slider.value * this.pricePerUnit).ToString();
    }

    /// <summary>
    /// The float slider value is cast to int, which truncates. Each branch forwards that count in
    /// the form its MerchantPanel method takes, and the popup closes in all four modes.
    /// </summary>
    public void OnPressBuy()
	{
        if (this.type == BulkTransactionType.Buy)
        {
            this.merchantPanel.BuyStackItem(this.merchantOfferData, this.pricePerUnit, (int)this.slider.value);
        }
        else if (this.type == BulkTransactionType.SellBack)
        {
            // The first N transactions in list order are sent back; N cannot exceed the list size
            // because the slider's maximum came from its Count.
            List<PlayerTransaction> list = this.playerTransactions.GetRange(0, (int)this.slider.value);
            this.merchantPanel.RejectPlayerTransactionList(list);
        }
        else if (this.type == BulkTransactionType.Sell)
        {
            // Likewise takes the first N offers in list order, together with the unit price.
            List<MerchantPlayerOfferSection.PlayerOfferData> list = this.playerOffers.GetRange(0, (int)this.slider.value);
            this.merchantPanel.SellItemList(list, this.pricePerUnit);
        }
        else if (this.type == BulkTransactionType.BuyBack)
        {
            // Passes the whole transaction with the count, leaving the panel to choose which of
            // its units to handle.
            this.merchantPanel.RejectMerchantTransactionInStackAmount(this.merchantTransaction, (int)this.slider.value);
        }

        this.ClosePopup();
    }

    /// <summary>
    /// Runs the base close first, then plays the out-transition on the cached component.
    /// </summary>
    public override void ClosePopup()
    {
        base.ClosePopup();
        this.uiTransitionComponent.PlayTransitionOut(null, false);
    }
}
