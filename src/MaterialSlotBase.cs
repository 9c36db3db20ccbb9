/*
 * Displays a read-only material slot: an item's icon, rarity border, an amount and an optional
 * quality label. While the pointer is over the slot, it opens the shared recipe hover panel with
 * the item's details. Hover does nothing until Setup has given the slot an item id.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameData;
using Item = GameData.Item;

public class MaterialSlotBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image itemSprite;
    [SerializeField] private Image borderSprite;
    [SerializeField] private TextMeshProUGUI amountText;
    [SerializeField] private TextMeshProUGUI qualityText;
    
    /// <summary>
    /// Protected so subclasses can read the item id set by Setup.
    /// </summary>
    protected string itemID;
    private Item.ItemTypes refType;
    
    public void Setup(string itemIDIn, int amount, string qualityTextIn = "")
    {
        itemID = itemIDIn;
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

        // A negative amount blanks the text; zero still shows "0".
        if (amount >= 0)
        {
            amountText.text = amount.ToString();
        }
        else
        {
            amountText.text = "";
        }

        // An empty label leaves the previous quality text in place, whereas SetqualityText always
        // overwrites it.
        if (!string.IsNullOrEmpty(qualityTextIn))
        {
            qualityText.text = qualityTextIn;
        }
    }

    public void SetAmountText(int amount)
    {
        amountText.text = amount.ToString();
    }

    public void SetqualityText(string qualityTextIn)
    {
        qualityText.text = qualityTextIn;
    }

    public void ClosePartHoverPanel()
    {
        PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ClosePartHoverPanel();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(itemID))
        {
            PersistencePanel.Inst.RecipeHoverPanel.DisplayDetail(itemID, refType);
            PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(true);
        }
    }
}
