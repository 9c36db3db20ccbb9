/*
 * Drives one slot in a trading grid. Callers set the reference ID, type, mode, price, offset and
 * availability, then call SetSprite. SetSprite picks the icon, rarity color, ship background and
 * profit icon for the item type, and hands the name, price and badge text to SetupDetail. The same
 * state is passed to the shared hover panel on pointer enter, and the magnify button opens a
 * tracking popup or a ship information popup. Setting RefID subscribes the slot to
 * ItemTrackingManager, SetSprite checks whether that ID is tracked to toggle the highlight, and
 * ReloadForEmptySlot and OnDestroy unsubscribe.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UnityEngine.Events;
using TMPro;

public class TradingItemButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IItemHighlight
{
    /// <summary>
    /// UUID in battle, use to check status in airshipmanager
    /// </summary>
    int uuid;
    public int UUID { get => uuid; set => uuid = value; }

    [SerializeField]
    private CustomButton button;
    public CustomButton Button { get => button; }

    [SerializeField]
    private Image iconContainer;
    [SerializeField]
    private Image frameSprite;
    [SerializeField]
    private Image highlightOnTracked = null;

    /// <summary>
    /// Mirrors refID and is written only by the RefID setter; SetSprite asks ItemTrackingManager
    /// whether this ID is tracked.
    /// </summary>
    public string HighlightItemID { get; private set; }

    [SerializeField]
    private TextMeshProUGUI stackableCountText;
    [SerializeField]
    private TextMeshProUGUI qualityText;
    [SerializeField]
    private GameObject shipBG; // BG for Ship HUD icon
    [SerializeField]
    private List<GameObject> shipColorBG; // Color Indecator for Ship HUD icon

    private string refID;
    private GameData.Item.ItemTypes tradingItemType;
    private ItemQuality itemQuality;
    [SerializeField]
    private GameObject buybackIcon;
    /// <summary>
    /// ReloadForEmptySlot shows this frame, and ResetIconButtonColor puts filledInSlotSprite back.
    /// </summary>
    [SerializeField]
    private Sprite emptySlotSprite;
    [SerializeField]
    private Sprite filledInSlotSprite;
    [SerializeField]
    private Image escortIcon;
    [SerializeField]
    private Sprite escort1IconSprite;
    [SerializeField]
    private Sprite escort2IconSprite;
    [SerializeField]
    private Button magnifyButton;

    [SerializeField]
    private Image profitIcon;
    [SerializeField]
    private Sprite noneProfitSprite;
    [SerializeField]
    private Sprite gainProfitSprite;
    [SerializeField]
    private Sprite lossProfitSprite;

    /// <summary>
    /// Each assignment also subscribes this slot to tracking updates; ReloadForEmptySlot and
    /// OnDestroy undo the subscription.
    /// </summary>
    public string RefID { get => refID; set { refID = value; HighlightItemID = refID; SubToItemHighlightDict(); } }
    public GameData.Item.ItemTypes ItemType { get => tradingItemType; set => tradingItemType = value; }
    public ItemQuality ItemQuality { get => itemQuality; set => itemQuality = value; }
    public TradingItemButtonMode Mode { get => mode; set => mode = value; }
    public bool IsAvailable { get => isAvailable; set => isAvailable = value; }

    public int Price { get => price; set => price = value; }
    public float OffsetPrice { get => offsetPrice; set => offsetPrice = value; }

    /// <summary>
    /// ReloadForEmptySlot sets this and SetSprite clears it; while it is true, this slot neither
    /// opens nor closes the hover panel.
    /// </summary>
    public bool IsEmpty = false;

    [SerializeField]
    [Header("Detail Section")]
    private bool isDetailActive = false;
    
    /// <summary>
    /// Decides how an unavailable icon looks: tinted red when restockable, fully transparent when
    /// not. SetupDetail also uses it to drive unstockIcon.
    /// </summary>
    private bool isRestockable = true;

    [SerializeField]
    private GameObject buybackBG;
    [SerializeField]
    private GameObject overPriceBG;
    [SerializeField]
    private TextMeshProUGUI overPriceText;
    [SerializeField]
    private GameObject discountBG;
    [SerializeField]
    private TextMeshProUGUI discountText;

    [SerializeField]
    private TextMeshProUGUI priceText;
    [SerializeField]
    private TextMeshProUGUI itemNameText;
    [SerializeField]
    private GameObject pricePerUnitObj;
    [SerializeField]
    private GameObject unstockIcon;

    [SerializeField]
    [Header("In Shipyard Section")]
    private Image partSizeIcon;
    [SerializeField]
    private IconSpriteGroup facilitieIconGroup;
    [SerializeField]
    private Image shopIcon;

    private TradingItemButtonMode mode;
    private bool isAvailable = false;

    private int price;
    private float offsetPrice;

    private int amount = 0;
    public int Amount
    {
        get => amount;
        set
        {
            amount = value;
        }
    }

    /// <summary>
    /// Falls back to the frame's starting sprite, so ResetIconButtonColor can restore it after
    /// ReloadForEmptySlot has swapped in the empty-slot frame.
    /// </summary>
    private void Awake()
    {
        if (filledInSlotSprite == null)
        {
            filledInSlotSprite = frameSprite.sprite;
        }
    }

    /// <summary>
    /// Expects refID, tradingItemType, mode, price, offsetPrice, isAvailable and uuid to be set
    /// beforehand. It never sets the icon tint back to white for an available slot, so a reused
    /// slot depends on ResetIconButtonColor having run first.
    /// </summary>
    public void SetSprite()
    {
        IsEmpty = false;

        // Ship backgrounds, the escort icon and the quality text are hidden first, so only the
        // branch below for the current type turns its own parts back on.
        shipBG.SetActive(false);
        magnifyButton.gameObject.SetActive(false);
        foreach (GameObject go in shipColorBG)
        {
            go.SetActive(false);
        }
        if (escortIcon != null)
        {
            escortIcon.gameObject.SetActive(false);
        }
        qualityText.SetText("",true);

        // Default magnify action for non-officers. The item and airframe branches below clear it
        // and set their own, so it stays only for types the switch does not list.
        if (tradingItemType != GameData.Item.ItemTypes.Officer)
        {
            magnifyButton.onClick.RemoveAllListeners();
            magnifyButton.onClick.AddListener(() =>
            {
                PersistencePanel.Inst.TrackingPanel.OpenPopup(refID, uuid, () =>
                {
                    //Magnify button should always disapear after open the checking popup, doesn't have to reactivate
                    magnifyButton.gameObject.SetActive(false);
                });
            });
        } 
        switch (tradingItemType)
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
                // Ship parts take their icon by part type from PartManager, and other items take
                // theirs by item type. Rarity sets the button's normal color, and a stack size
                // above one turns on the per-unit price line.
                var itemData = GameItemManager.Inst.GetItemData(refID);

                if (itemData.Type == GameData.Item.ItemTypes.ShipPart)
                {
                    BasePartData partData = PartManager.Inst.GetPartData(refID);
                    iconContainer.sprite = IconSpriteManager.Inst.GetPartIcon(partData.PartType, itemData.Sprite);
                }
                else
                {
                    iconContainer.sprite = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);
                }
                //Update Rarity for Button and Display (placeholder until proper button design)
                var c = button.colors;
                c.normalColor = GlobalData.GetColorFromRarity(itemData.Rarity);
                button.colors = c;
                SetupDetail(itemData.ShortName, itemData.StackSize > 1);

                magnifyButton.onClick.RemoveAllListeners();
                magnifyButton.onClick.AddListener(() =>
                {
                    PersistencePanel.Inst.TrackingPanel.OpenPopup(itemData.Id, uuid);
                });
                break;
            case GameData.Item.ItemTypes.Officer:
                // refID must start with the 9-character "Tofficer_" prefix, and the rest is parsed
                // as an index into officersDataList; for example, "Tofficer_12" reads entry 12. A
                // non-numeric remainder makes int.Parse throw.
                string officerID = refID.Substring("Tofficer_".Length);
                var officerData = OfficerDataManager.Inst.officersDataList[int.Parse(officerID)];
                iconContainer.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(officerData);
                //Update Rarity for Button and Display (placeholder until proper button design)
                c = button.colors;
                c.normalColor = GlobalData.GetColorFromRarity(GameData.Item.ItemRarities.Legendary);
                button.colors = c;
                SetupDetail(officerData.Name);
                break;
            case GameData.Item.ItemTypes.Airframe:

                magnifyButton.onClick.RemoveAllListeners();
                // Merchant offers and player buybacks identify the ship by a prefixed ID inside
                // refID; every other mode looks the ship up by UUID in the player's own airship
                // data.
                if (this.mode == TradingItemButtonMode.MerchantOffer || this.mode == TradingItemButtonMode.PlayerTransaction)
                {
                    // "Captured_42" yields ship 42. If refID carries none of the three prefixes,
                    // shipID stays empty and int.Parse throws.
                    string shipID = "";
                    // Hanible Buyback Ship ID 
                    if (refID.StartsWith("Tship_"))
                    {
                        shipID = refID.Substring("Tship_".Length);
                    }
                    else if (refID.StartsWith("Captured_"))
                    {
                        shipID = refID.Substring("Captured_".Length);
                    }
                    else if (refID.StartsWith("Quest_"))
                    {
                        shipID = refID.Substring("Quest_".Length);
                    }
                    var shipData = AirshipManager.Inst.GetShipDataByShipId(int.Parse(shipID));
                    iconContainer.sprite = AirframesManager.Inst.GetFrameBadgeSprite(shipData.FrameId);
                    //Update Rarity for Button and Display (placeholder until proper button design)
                    c = button.colors;
                    c.normalColor = GlobalData.GetColorFromRarity(GameData.Item.ItemRarities.Common);
                    button.colors = c;
                    SetupDetail(shipData.GetShipName());
                    shipBG.SetActive(true);
                    int i = (int)AirframesManager.Inst.GetAirframeclassByID(shipData.FrameId);
                    shipColorBG[i].SetActive(true);
                    magnifyButton.onClick.AddListener(() =>
                    {
                        PersistencePanel.Inst.OpenShipInformationPopup(shipID,shipData);
                    });
                }
                else
                {
                    var shipData = PlayerManager.Inst.Airship.AllShipsData()[UUID];
                    iconContainer.sprite = AirframesManager.Inst.GetFrameBadgeSprite(shipData.FrameId);
                    //Update Rarity for Button and Display (placeholder until proper button design)
                    c = button.colors;
                    c.normalColor = GlobalData.GetColorFromRarity(GameData.Item.ItemRarities.Common);
                    button.colors = c;
                    SetupDetail(shipData.GetShipName());
                    shipBG.SetActive(true);
                    int i = (int)AirframesManager.Inst.GetAirframeclassByID(shipData.FrameId);
                    shipColorBG[i].SetActive(true);
                    // The player's active ship is forced unavailable, which hides the profit icon
                    // and tints the icon further down.
                    if (PlayerManager.Inst.Profile.ActiveShip == UUID)
                    {
                        isAvailable = false;
                    }
                    magnifyButton.onClick.AddListener(() =>
                    {
                        PersistencePanel.Inst.OpenShipInformationPopup(UUID, shipData);
                    });
                }
                break;
        }

        // The profit icon appears only while the slot is available, and the sign of the offset
        // means opposite things in the two offer modes. In MerchantOffer, a positive offset means
        // the player pays above price (loss). In PlayerOffer, it means the player sells above
        // price (gain).
        if (profitIcon != null)
        {
            if(!isAvailable)
            {
                if(profitIcon.gameObject.activeSelf)
                {
                    profitIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                switch (mode)
                {
                    case TradingItemButtonMode.MerchantOffer:
                        if (!profitIcon.gameObject.activeSelf)
                        {
                            profitIcon.gameObject.SetActive(true);
                        }
                        if (offsetPrice>0f)
                        {
                            //Player Lose point
                            profitIcon.sprite = lossProfitSprite;
                        }
                        else if(offsetPrice <0f)
                        {
                            //Player Gain point
                            profitIcon.sprite = gainProfitSprite;
                        }
                        else
                        {
                            //No Gain, No Loss
                            profitIcon.sprite = noneProfitSprite;
                        }
                        break;
                    case TradingItemButtonMode.PlayerOffer:
                        if (!profitIcon.gameObject.activeSelf)
                        {
                            profitIcon.gameObject.SetActive(true);
                        }
                        if (offsetPrice > 0f)
                        {
                            //Player Gain point
                            profitIcon.sprite = gainProfitSprite;
                        }
                        else if (offsetPrice < 0f)
                        {
                            //Player Lose point
                            profitIcon.sprite = lossProfitSprite;
                        }
                        else
                        {
                            //No Gain, No Loss
                            profitIcon.sprite = noneProfitSprite;
                        }
                        break;
                    case TradingItemButtonMode.PlayerTransaction:
                    case TradingItemButtonMode.MerchantTransaction:
                    case TradingItemButtonMode.ViewOnly:
                        if (profitIcon.gameObject.activeSelf)
                        {
                            profitIcon.gameObject.SetActive(false);
                        }
                        break;
                }
            }
        }

        // Unavailable slots are tinted red if restockable, otherwise made fully transparent (alpha
        // 0); available slots keep whatever tint they already have.
        if (!isAvailable)
        {
            if (isRestockable)
            {
                iconContainer.color = Color.red;
            }
            else
            {
                iconContainer.color = new Color(1f, 1f, 1f, 0f);
            }
        }
        // The highlight is cleared, then turned back on only if HighlightItemID is currently
        // tracked, so a highlight left from an earlier item does not stay.
        DisableHighlight();
        if (ItemTrackingManager.Inst.IsTrackingItemID(HighlightItemID))
        {
            EnableHighlight();
        }
    }

    /// <summary>
    /// Undoes the unavailable tint and the empty-slot look: white icon, filled frame, visible icon,
    /// and cleared stack text (0 prints nothing), with the escort and profit icons hidden.
    /// </summary>
    public void ResetIconButtonColor()
    {
        iconContainer.color = UnityEngine.Color.white;
        frameSprite.sprite = filledInSlotSprite;
        iconContainer.gameObject.SetActive(true);
        SetItemStackCount(0);
        if (escortIcon != null)
        {
            escortIcon.gameObject.SetActive(false);
        }
        if (profitIcon != null)
        {
            if(profitIcon.gameObject.activeSelf)
            {
                profitIcon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// SetSprite calls this after picking the icon, and it reads the mode, price, offsetPrice and
    /// isRestockable fields set earlier. When the detail section is active, the second buybackIcon
    /// assignment replaces the first, so the icon then marks MerchantTransaction instead of
    /// PlayerTransaction.
    /// </summary>
    public void SetupDetail(string itemName, bool isStackable = false)
    {
        buybackIcon.SetActive(mode == TradingItemButtonMode.PlayerTransaction);
        if(!isDetailActive)
        {
            return;
        }
        buybackIcon.SetActive(mode == TradingItemButtonMode.MerchantTransaction);
        itemNameText.text = LocalizationManager.Inst.GetLocalizedValue(itemName);

        // "N0" groups digits by the current culture with no decimals; for example, 12500 shows as
        // "12,500" under an English culture.
        priceText.text = price.ToString("N0");

        buybackBG.SetActive(false);
        overPriceBG.SetActive(false);
        discountBG.SetActive(false);

        pricePerUnitObj.SetActive(isStackable);

        // Badge percentages are rounded to whole numbers: an offset of 12.3 shows "+12%" and -4.4
        // shows "-4%". Negative numbers carry their own minus sign, so only positive ones get a
        // "+". An offset of zero shows neither badge.
        if (mode == TradingItemButtonMode.MerchantOffer)
        {
            if (offsetPrice > 0f)
            {
                overPriceBG.SetActive(true);
                overPriceText.text = "+" + Mathf.RoundToInt(offsetPrice).ToString() + "%";
            }
            else if (offsetPrice < 0f)
            {
                discountBG.SetActive(true);
                discountText.text = Mathf.RoundToInt(offsetPrice).ToString() + "%";
            }
        }
        else if (mode == TradingItemButtonMode.MerchantTransaction)
        {
            buybackBG.SetActive(true);
        }
        unstockIcon.SetActive(!isRestockable);
    }

    public void SetIsRestockable(bool isRestockableIn)
    {
        isRestockable = isRestockableIn;
    }

    /// <summary>
    /// Counts of 0 or 1 show no text, so single items carry no number; a count of 5 shows "5".
    /// </summary>
    public void SetItemStackCount(int stackCount)
    {
        if (stackCount > 1)
        {
            stackableCountText.text = stackCount.ToString();
        }
        else
        {
            stackableCountText.text = "";
        }
    }

    /// <summary>
    /// Unlike SetItemStackCount, this prints any count, including 0 and 1.
    /// </summary>
    public void SetItemOfferStackCount(int stackCount)
    {
        stackableCountText.text = stackCount.ToString();
    }

    /// <summary>
    /// Both escort setters do nothing when no escort image is assigned; they share that one image
    /// and differ only in the sprite they set.
    /// </summary>
    public void SetFisrtEscort()
    {
        if (escortIcon != null)
        {
            escortIcon.gameObject.SetActive(true);
            escortIcon.sprite = escort1IconSprite;
        }
    }
    public void SetSecondEscort()
    {
        if (escortIcon != null)
        {
            escortIcon.gameObject.SetActive(true);
            escortIcon.sprite = escort2IconSprite;
        }
    }

    /// <summary>
    /// Empty slots skip the shared hover panel, so hovering an empty slot leaves the panel as it
    /// was.
    /// </summary>
    public void ClosePartHoverPanel()
    {
        if (!IsEmpty)
        {
            PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
        }
    }

    /// <summary>
    /// Officers never show the magnify button, so they are left out here and in OnPointerEnter.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        ClosePartHoverPanel();
        if (tradingItemType != GameData.Item.ItemTypes.Officer)
        {
            magnifyButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pushes this slot's full state into the shared panel before rendering, because the panel
    /// picks its sub-panel from the type and mode given to DisplayDetail.
    /// </summary>
    public void OpenPartHoverPanel()
    {
        if (!IsEmpty)
        {
            PersistencePanel.Inst.TradingItemHoverPanel.DisplayDetail(refID, tradingItemType, mode, offsetPrice, price, uuid, isAvailable);
            PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(true);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OpenPartHoverPanel();
        if (tradingItemType != GameData.Item.ItemTypes.Officer)
        {
            magnifyButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Blanks the slot: unavailable, marked empty, not clickable, with the icon hidden and cleared
    /// and the empty frame shown. It also unsubscribes from tracking, and a later RefID assignment
    /// subscribes again.
    /// </summary>
    public void ReloadForEmptySlot()
    {
        IsAvailable = false;
        IsEmpty = true;
        button.interactable = false;
        iconContainer.gameObject.SetActive(false);
        iconContainer.sprite = null;

        frameSprite.sprite = emptySlotSprite;
        buybackIcon.SetActive(false);
        magnifyButton.gameObject.SetActive(false);
        qualityText.SetText("", true);

        if (profitIcon != null)
        {
            if (profitIcon.gameObject.activeSelf)
            {
                profitIcon.gameObject.SetActive(false);
            }
        }

        DisableHighlight();
        ItemTrackingManager.Inst.UnSubToTrackedUI(this);
    }

    public void SubToItemHighlightDict()
    {
        ItemTrackingManager.Inst.SupToTrackedUI(this);
    }

    /// <summary>
    /// Unsubscribes from ItemTrackingManager when the object is destroyed, matching the
    /// subscription made by the RefID setter.
    /// </summary>
    public void OnDestroy()
    {
        UnSubFromHighlight();
    }

    public void UnSubFromHighlight()
    {
        ItemTrackingManager.Inst.UnSubToTrackedUI(this);
    }

    public void EnableHighlight()
    {
        if (highlightOnTracked)
        {
            highlightOnTracked.gameObject.SetActive(true);
        }
    }

    public void DisableHighlight()
    {
        if (highlightOnTracked)
        {
            highlightOnTracked.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Treats refID as a part ID: the shop icon is looked up by name in facilitieIconGroup, and the
    /// size icon is built from the part's SizeX and SizeY.
    /// </summary>
    public void SetupShopDetail(string shopIconName)
    {
        shopIcon.sprite = facilitieIconGroup.GetSpriteByName(shopIconName);
        BasePartData partData = PartManager.Inst.GetPartData(refID);
        partSizeIcon.sprite = IconSpriteManager.Inst.GetGridIconByPartSize(partData.SizeX, partData.SizeY);
    }
}
