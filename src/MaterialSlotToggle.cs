/*
 * Displays a selectable material slot in a recipe. It shows the item, its quality label and an
 * owned/needed line with an optional total, plus yellow and red alert icons. It also registers
 * with the item tracking manager, so it highlights while its item is tracked. The owner sets the
 * per-unit need with SetTmpAmount, then calls UpdateAmountTarget with the unit count and location,
 * then SetCurrentAmount with the accepted qualities. SetCurrentAmount counts inventory at the
 * location last passed to UpdateAmountTarget, and both calls redraw the text. Hover opens the
 * recipe hover panel and, when allowed, a magnify button that opens the tracking popup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameData;
using Item = GameData.Item;

public class MaterialSlotToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IItemHighlight
{
    [SerializeField] private Image itemSprite;
    [SerializeField] private Image borderSprite;
    [SerializeField] private Image highlightOnTracked;
    [SerializeField] private TextMeshProUGUI qualityText;
    [SerializeField] private Toggle toggle;

    [SerializeField] private List<GameObject> selectedGrp;
    [SerializeField] private List<GameObject> unselectGrp;
    
    [SerializeField] private GameObject hoverImage;
    
    [SerializeField] private TextMeshProUGUI amountTargetText;
    [SerializeField] private GameObject yellowAlertIcon;
    [SerializeField] private GameObject redAlertIcon;

    [SerializeField] private Button magnifyButton;
    /// <summary>
    /// Set by SetAllowItemTrackerOpenPopupLink. While it is false, hovering never shows the magnify
    /// button.
    /// </summary>
    private bool isAllowItemTrackerLink;

    /// <summary>
    /// The id the tracking manager matches for highlighting; Setup makes it equal to itemID.
    /// </summary>
    public string HighlightItemID { get; private set; }
    private string itemID;
    private Item.ItemTypes refType;

    /// <summary>
    /// Amount needed for one unit. targetAmount is this value times currentUnit.
    /// </summary>
    private int tmpAmount;
    private int targetAmount;
    private int currentUnit;

    private List<ItemQuality> requestInputMaterialsQuality;
    private int currentAmount;
    private PlayerData.Inventory.LOCATION_TYPES location;
    private int locationID;
    
    public Toggle Toggle
    {
        get { return toggle; }
        set { toggle = value; }
    }

    public void Setup(string itemIDIn, string qualityTextIn)
    {
        itemID = itemIDIn;

        HighlightItemID = itemIDIn;
        // Registers with the tracking manager; OnDestroy unregisters.
        SubToItemHighlightDict();

        Item.ItemData itemData = GameItemManager.Inst.GetItemData(itemID);
        refType = itemData.Type;
        if (itemData.Type == Item.ItemTypes.ShipPart)
        {
            BasePartData partData = PartManager.Inst.GetPartData(itemID);
            itemSprite.sprite = IconSpriteManager.Inst.GetPartIcon(partData.PartType, itemData.Sprite);
        }
        else
        {
            itemSprite.sprite = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);
        }

        borderSprite.color = GlobalData.GetColorFromRarity(itemData.Rarity);
        qualityText.text = qualityTextIn;
        
        if (magnifyButton != null)
        {
            magnifyButton.gameObject.SetActive(false);
        }

        // Resets the highlight first, so a reused slot does not keep an earlier item's highlight,
        // then enables it only if the new item is tracked.
        DisableHighlight();
        if (ItemTrackingManager.Inst.IsTrackingItemID(HighlightItemID))
            EnableHighlight();
    }

    public void ClosePartHoverPanel()
    {
        PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ClosePartHoverPanel();
        if (isAllowItemTrackerLink)
        {
            magnifyButton.gameObject.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(itemID))
        {
            PersistencePanel.Inst.RecipeHoverPanel.DisplayDetail(itemID, refType);
            PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(true);

            if (isAllowItemTrackerLink)
            {
                magnifyButton.gameObject.SetActive(true);
            }
        }
    }

    private void Awake()
    {
        toggle.onValueChanged.AddListener(OnToggle);
    }

    private void OnToggle(bool isOn)
    {
        if (selectedGrp != null && selectedGrp.Count > 0)
        {
            foreach (GameObject gObj in selectedGrp)
            {
                gObj.SetActive(isOn);
            }
        }
        
        if (unselectGrp != null && unselectGrp.Count > 0)
        {
            foreach (GameObject gObj in unselectGrp)
            {
                gObj.SetActive(!isOn);
            }
        }
    }

    public void Select()
    {
        toggle.isOn = true;
    }

    /// <summary>
    /// The callback is added alongside OnToggle, and this method does not remove any earlier
    /// listeners.
    /// </summary>
    public void AddToggleListener(UnityEngine.Events.UnityAction<bool> callback)
    {
        toggle.onValueChanged.AddListener(callback);
    }

    public void SetTmpAmount(int tmpAmountIn)
    {
        tmpAmount = tmpAmountIn;
    }

    public void SetCurrentAmount(List<ItemQuality> requestInputMaterialsQualityIn)
    {
        requestInputMaterialsQuality = requestInputMaterialsQualityIn;
        currentAmount = GetCurrentAmount();
        UpdateText();
    }

    public void UpdateAmountTarget(int currentUnitIn, PlayerData.Inventory.LOCATION_TYPES locationIn, int locationIDIn)
    {
        currentUnit = currentUnitIn;
        // For example, 5 per unit and 3 units give a target of 15.
        targetAmount = tmpAmount * currentUnit;

        location = locationIn;
        locationID = locationIDIn;

        UpdateText();
    }

    
    /// <summary>
    /// With one unit, the text and red icon turn red when the holding is below one unit's need;
    /// otherwise the line is plain. With any other unit count, the line is all red with the red
    /// icon when one unit cannot be covered, and plain when the total is covered. When one unit is
    /// covered but the total is not, only the total is red and the yellow icon shows. For example,
    /// at 5 per unit and 3 units, holding 7 gives "7/5" with a red "(15)" and the yellow icon;
    /// holding 4 makes everything red.
    /// </summary>
    private void UpdateText()
    {
        // Slots without an amount text skip the whole update, alert icons included.
        if (amountTargetText != null)
        {
            if (currentUnit == 1)
            {
                if (currentAmount < tmpAmount)
                {
                    amountTargetText.text = "<color=red>" + currentAmount.ToString("N0") + "/" + tmpAmount.ToString("N0") + "</color>";
                    yellowAlertIcon.SetActive(false);
                    redAlertIcon.SetActive(true);
                }
                else
                {
                    amountTargetText.text = currentAmount.ToString("N0") + "/" + tmpAmount.ToString("N0");

                    yellowAlertIcon.SetActive(false);
                    redAlertIcon.SetActive(false);
                }
            }
            else
            {
                if (currentAmount < tmpAmount)
                {
                    amountTargetText.text = "<color=red>" + currentAmount.ToString("N0") + "/" + tmpAmount.ToString("N0") + "\n(" + targetAmount.ToString("N0") + ")</color>";

                    yellowAlertIcon.SetActive(false);
                    redAlertIcon.SetActive(true);
                }
                else
                {
                    if (currentAmount >= targetAmount)
                    {
                        amountTargetText.text = currentAmount.ToString("N0") + "/" + tmpAmount.ToString("N0") + "\n(" + targetAmount.ToString("N0") + ")";

                        yellowAlertIcon.SetActive(false);
                        redAlertIcon.SetActive(false);
                    }
                    else
                    {
                        amountTargetText.text = currentAmount.ToString("N0") + "/" + tmpAmount.ToString("N0") + "<color=red>\n(" + targetAmount.ToString("N0") + ")</color>";

                        yellowAlertIcon.SetActive(true);
                        redAlertIcon.SetActive(false);
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// A location id of -1 returns 0. Otherwise, each entry with a matching id whose quality is in
    /// the accepted list adds one.
    /// </summary>
    private int GetCurrentAmount()
    {
        if (locationID == -1)
        {
            return 0;
        }
        
        List<PlayerData.Inventory.ItemSaveData> currentInventoryListInLocation = PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(location, locationID));
        int result = 0;
        foreach (PlayerData.Inventory.ItemSaveData ISD in currentInventoryListInLocation)
        {
            if (itemID == ISD.Id)
            {
                if (requestInputMaterialsQuality.Contains(ISD.CurrentQuality))
                {
                    result++;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Removing all listeners first keeps repeated calls from stacking click handlers. The popup's
    /// callback hides the magnify button again.
    /// </summary>
    public void SetAllowItemTrackerOpenPopupLink(bool allow)
    {
        isAllowItemTrackerLink = allow;
        magnifyButton.onClick.RemoveAllListeners();
        magnifyButton.onClick.AddListener(() =>
        {
            if (!string.IsNullOrEmpty(itemID))
            {
                PersistencePanel.Inst.TrackingPanel.OpenPopup(itemID, -1, () =>
                {
                    magnifyButton.gameObject.SetActive(false);
                });
            }
        });
    }

    // implement IItemHighlight
    
    public void SubToItemHighlightDict()
    {
        // Setup calls this, so the tracking manager can reach this slot through EnableHighlight
        // and DisableHighlight.
        ItemTrackingManager.Inst.SupToTrackedUI(this);
    }

    /// <summary>
    /// Unregisters so the tracking manager does not keep a destroyed slot.
    /// </summary>
    public void OnDestroy()
    {
        ItemTrackingManager.Inst.UnSubToTrackedUI(this);
    }

    public void EnableHighlight()
    {
        // Unity's object test is false for an unassigned image, so slots without a highlight image
        // are skipped.
        if (highlightOnTracked)
            highlightOnTracked.gameObject.SetActive(true);
    }

    public void DisableHighlight()
    {
        if (highlightOnTracked)
            highlightOnTracked.gameObject.SetActive(false);
    }
}
