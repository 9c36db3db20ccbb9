/*
 * Drives the shared hover detail panel for an item element. On pointer enter it picks the
 * ship-part layout or the other-item layout from the item's type, fills it with the item and its
 * UUID, and shows the panel. On pointer exit it hides the panel. The owner sets Item and UUID
 * before hovering; with no item set, entering shows nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GameData.Item;

public abstract class AbstractItemHoverAble : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    protected ItemData currentItemData;
    public ItemData Item
    {
        get => currentItemData;
        set => currentItemData = value;
    }

    protected int uuid;

    public int UUID
    {
        get => uuid;
        set => uuid = value;
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false);
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (currentItemData == null)
        {
            return;
        }

        switch (currentItemData.Type)
        {
            // Ship parts use the part layout, while every other listed type shares the key-item
            // layout.
            case ItemTypes.ShipPart:
                PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(false);
                PersistencePanel.Inst.PartHoverDetailPanel.DisplayPartDetail(currentItemData, UUID);
                break;
            case ItemTypes.Currency:
            case ItemTypes.KeyItem:
            case ItemTypes.Literature:
            case ItemTypes.Consumable:
            case ItemTypes.Component:
            case ItemTypes.Material:
            case ItemTypes.Resource:
            case ItemTypes.Goods:
            case ItemTypes.Permit:
            case ItemTypes.Valuable:
                PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(true);
                PersistencePanel.Inst.PartHoverDetailPanel.DisplayKeyItemDetail(currentItemData, UUID);
                break;

        }

        // When the debug console shows object IDs and uuid is not -1, the UUID is written as the
        // panel's name text. This happens after the detail was filled, so it takes the place of
        // whatever name that step set.
        if (DebugConsoleManager.Inst != null && DebugConsoleManager.Inst.ObjectIDDisplay && uuid != -1)
        {
            PersistencePanel.Inst.PartHoverDetailPanel.SetTextName(uuid.ToString());
        }
        PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(true);
    }
}
