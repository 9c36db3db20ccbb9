/*
 * Fills one price row of a hover panel from a trading mode, a percentage offset, a price and an
 * availability flag. Every badge is hidden and the available group shown first, then the mode
 * switch turns on only what applies to that mode. The layout is rebuilt at the end so the row
 * resizes in the same frame.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class TradingItemPriceTagRow : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI statusText;
    [SerializeField]
    private TextMeshProUGUI priceText;
    [SerializeField]
    private GameObject buyOverPriceBG;
    [SerializeField]
    private TextMeshProUGUI buyOverPriceText;
    [SerializeField]
    private GameObject buyDiscountBG;
    [SerializeField]
    private TextMeshProUGUI buyDiscountText;

    [SerializeField]
    private GameObject sellOverPriceBG;
    [SerializeField]
    private TextMeshProUGUI sellOverPriceText;
    [SerializeField]
    private GameObject sellDiscountBG;
    [SerializeField]
    private TextMeshProUGUI sellDiscountText;

    [SerializeField]
    private GameObject availableGrp;
    [SerializeField]
    private GameObject unavailableGrp;

    [SerializeField]
    private RectTransform rebuildRectTransform;
    /// <summary>
    /// Offsets print with two decimals by culture: 12.3 shows "+12.30%" where the trading button
    /// shows "+12%". An offset of zero shows no badge.
    /// </summary>
    public void SetupDetail(TradingItemButtonMode mode, float offsetPrice, int price ,bool isAvailable)
    {
        priceText.text = price.ToString("N0");
        buyOverPriceBG.SetActive(false);
        buyDiscountBG.SetActive(false);
        sellOverPriceBG.SetActive(false);
        sellDiscountBG.SetActive(false);
        unavailableGrp.SetActive(false);
        availableGrp.SetActive(true);

        switch (mode)
        {
            // Buying from the merchant uses the buy badges; selling (PlayerOffer) and ViewOnly use
            // the sell badges.
            case TradingItemButtonMode.MerchantOffer:
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("button_buy");
                priceText.color = Color.white;
                if (offsetPrice > 0f)
                {
                    buyOverPriceBG.SetActive(true);
                    buyOverPriceText.text = "+" + offsetPrice.ToString("N2") + "%";
                }
                else if (offsetPrice < 0f)
                {
                    buyDiscountBG.SetActive(true);
                    buyDiscountText.text = offsetPrice.ToString("N2") + "%";
                }
                break;
            // Buyback and sellback rows show no percentage badge, and their price turns green.
            case TradingItemButtonMode.MerchantTransaction:
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("merchant_buyback");
                priceText.color = Color.green;
                break;
            case TradingItemButtonMode.PlayerOffer:
                // Only PlayerOffer and ViewOnly check isAvailable. When it is false they switch to
                // the unavailable group and leave the status text and price color as they were.
                if(!isAvailable)
                {
                    unavailableGrp.SetActive(true);
                    availableGrp.SetActive(false);
                }
                else
                {
                    statusText.text = LocalizationManager.Inst.GetLocalizedValue("button_sell");
                    priceText.color = Color.white;
                    if (offsetPrice > 0f)
                    {
                        sellOverPriceBG.SetActive(true);
                        sellOverPriceText.text = "+" + offsetPrice.ToString("N2") + "%";
                    }
                    else if (offsetPrice < 0f)
                    {
                        sellDiscountBG.SetActive(true);
                        sellDiscountText.text = offsetPrice.ToString("N2") + "%";
                    }
                }
                break;
            case TradingItemButtonMode.PlayerTransaction:
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("merchant_sellback");
                priceText.color = Color.green;
                break;
            case TradingItemButtonMode.ViewOnly:
                if(!isAvailable)
                {
                    unavailableGrp.SetActive(true);
                    availableGrp.SetActive(false);
                }
                else
                {
                    // ViewOnly shows no status label but otherwise uses the same sell badges and
                    // white price as PlayerOffer.
                    statusText.text = "";
                    priceText.color = Color.white;
                    if (offsetPrice > 0f)
                    {
                        sellOverPriceBG.SetActive(true);
                        sellOverPriceText.text = "+" + offsetPrice.ToString("N2") + "%";
                    }
                    else if (offsetPrice < 0f)
                    {
                        sellDiscountBG.SetActive(true);
                        sellDiscountText.text = offsetPrice.ToString("N2") + "%";
                    }
                }
                break;
        }
        // Forces the layout pass now, so the row's size reflects the badges and groups toggled
        // above.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rebuildRectTransform);
    }
}
