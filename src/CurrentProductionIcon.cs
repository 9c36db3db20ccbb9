/*
 * Acts as the hover target for a production order's item. Setup stores the order's item ID and
 * looks up its type; pointer enter then shows the shared recipe hover panel for that item, and
 * pointer exit hides it.
 */
using GameData.Item;

using UnityEngine;
using UnityEngine.EventSystems;

public class CurrentProductionIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    
    private string refID;
    private ItemTypes refType;

    private IndustryProductOrder order;

    public void Setup(IndustryProductOrder orderIn) {
        order = orderIn;
        
        ItemData itemData = GameItemManager.Inst.GetItemData(order.itemID);
        refID = order.itemID;
        refType = itemData.Type;
    }

    public void ClosePartHoverPanel() => PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(false);

    public void OnPointerExit(PointerEventData eventData) {
        ClosePartHoverPanel();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // Nothing is shown until Setup has stored an order.
        if (order != null) {
            PersistencePanel.Inst.RecipeHoverPanel.DisplayDetail(refID, refType);
            PersistencePanel.Inst.RecipeHoverPanel.SetRenderPanel(true);
        }
    }
}
