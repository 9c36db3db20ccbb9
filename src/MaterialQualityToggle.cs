/*
 * Displays one quality tier of a recipe material as a selectable toggle. It shows the item's icon,
 * rarity border, localized name with the tier, and how many items of exactly that quality are held
 * at a given inventory location. The tier is fixed in the inspector, and Setup fills everything
 * else; calling Setup again recounts. Turning the toggle on hides the unselectGrp objects, and
 * turning it off shows them. Hover only swaps a highlight image.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GameData;
using Item = GameData.Item;
using UnityEngine.EventSystems;

public class MaterialQualityToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image itemSprite;
    [SerializeField] private Image borderSprite;
    [SerializeField] private Toggle toggle;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI amountText;
    [SerializeField] private TextMeshProUGUI qualityText;
    [SerializeField] private GameObject InactiveGrp;
    [SerializeField] private GameObject hoverImage;

    [SerializeField] private List<GameObject> unselectGrp;
    
    /// <summary>
    /// Tier set per instance in the inspector. The count compares it with each saved item's
    /// CurrentQuality, so each toggle counts a single tier.
    /// </summary>
    [SerializeField] private ItemQuality quality;

    private string itemID;
    private Item.ItemTypes refType;

    private PlayerData.Inventory.LOCATION_TYPES location;
    private int locationID;
    
    public Toggle Toggle
    {
        get { return toggle; }
        set { toggle = value; }
    }

    public ItemQuality Quality
    {
        get { return quality; }
    }


    private void Awake()
    {
        toggle.onValueChanged.AddListener(OnToggle);
    }

    /// <summary>
    /// Runs on every change of the toggle value, including changes made from code.
    /// </summary>
    private void OnToggle(bool isOn)
    {
        if (unselectGrp != null && unselectGrp.Count > 0)
        {
            foreach (GameObject gObj in unselectGrp)
            {
                gObj.SetActive(!isOn);
            }
        }
    }

    public void Setup(string itemIDIn, PlayerData.Inventory.LOCATION_TYPES locationIn, int locationIDIn)
    {
        itemID = itemIDIn;
        location = locationIn;
        locationID = locationIDIn;

        Item.ItemData itemData = GameItemManager.Inst.GetItemData(itemID);
        nameText.SetText(LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName) +" " +quality.ToString());
        refType = itemData.Type;
        // Ship parts take their icon from the part-type set; all other items use their item type.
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

        // A location id of -1 shows x0 without querying the inventory.
        if (locationID == -1)
        {
            amountText.text = "x0";
        }
        else
        {
            List<PlayerData.Inventory.ItemSaveData> currentInventoryListInLocation = PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(location, locationID));
            // Each save entry with a matching id and the same quality adds one to the count.
            int i = 0;
            foreach (PlayerData.Inventory.ItemSaveData inventoryItemSaveData in currentInventoryListInLocation)
            {
                if (itemID == inventoryItemSaveData.Id)
                {
                    if (quality == inventoryItemSaveData.CurrentQuality)
                    {
                        i++;
                    }
                }
            }
        
            amountText.text = "x" +  i;
        }
        
        qualityText.text = quality.ToString();
    }

    /// <summary>
    /// Shows InactiveGrp when the tier is outside the recipe's allowed range;
    /// MaterialSelectionPanel sets this.
    /// </summary>
    public void SetActiveInactiveGrp(bool isOn)
    {
        InactiveGrp.SetActive(isOn);
    }
    
    public void ClosePartHoverPanel()
    {
        PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hoverImage.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hoverImage.SetActive(true);
    }
}
