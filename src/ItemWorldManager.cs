/*
 * Stores one ItemSaveData per item in the "Items" table, keyed by the item's integer UUID as a
 * string. The next UUID is kept in the "Caches" table so numbering continues after a reload. Add
 * builds and stores a record, and DecreaseDurability steps an item down its conditions. The
 * int-UUID getters return fixed fallbacks when the record is missing.
 */
using UnityEngine;
using PlayerData.Inventory;
using GameData.Item;
using Databox;

/// <summary>
/// 玩家道具物品存檔紀錄
/// </summary>
public class ItemWorldManager : BaseWorldManager {
    private readonly string ITEM_CACHE_DB_TABLE_NAME = "Caches";
    private readonly string ITEM_CACHE_DB_ENTRY_NAME = "ItemSaveData";
    private readonly string ITEM_DB_TABLE_NAME = "Items";
    public const string ITEM_DB_VALUE_NAME = "itemData";
    public static ItemWorldManager Inst;

    /// <summary>
    /// Next UUID to hand out. Load restores it and CreateDefault resets it to 0.
    /// </summary>
    private int lastUuid;   //紀錄最後一次配發的UUID

    private void Awake() {
        Inst = this;
        InitData("ItemWorld");
    }
    public override void Load(string path) {
        base.Load(path);
        // A database without the counter starts numbering at 0.
        lastUuid = GetInt(ITEM_CACHE_DB_TABLE_NAME, ITEM_CACHE_DB_ENTRY_NAME, "lastUuid", 0);
    }
    public ItemSaveData Add(string id , ItemCondition condition, ItemQuality quality) {
        ItemSaveData itemSave = new ItemSaveData {
            Id = id,
            CurrentIntegrity = -1,
            UUID = GenerateUUID(),
            CurrentCondition = condition,
            CurrentQuality = quality,
        };
        
        //有狀況
        if(condition == ItemCondition.Initial) {
            itemSave.CurrentDurability = 1;
        }
        //損壞
        else if(condition == ItemCondition.Broken) {
            itemSave.CurrentDurability = 0;
        }
        //良好
        else {
            itemSave.CurrentDurability = GameItemManager.Inst.GetDurabilityByID(id);
        }

        // Neither Add nor Set calls SetDataChanged, so AutoSave writes these only if the data was
        // marked changed elsewhere.
        SetItemSaveData(ITEM_DB_TABLE_NAME, itemSave.UUID.ToString(), ITEM_DB_VALUE_NAME, itemSave);
        
        return itemSave;
    }

    public void Set(ItemSaveData itemSave) {
        SetItemSaveData(ITEM_DB_TABLE_NAME, itemSave.UUID.ToString(), ITEM_DB_VALUE_NAME, itemSave);
    }

    public ItemSaveData GetItemSaveByUUID(string uuid) {
        return GetItemSaveData(ITEM_DB_TABLE_NAME, uuid, ITEM_DB_VALUE_NAME);
    }
    public ItemSaveData GetItemSaveByItemId(string itemId) {
        // A linear scan over all entries that returns the first record whose Id matches, in entry
        // order, or null if none does.
        foreach(string uuid in GetEntryList(ITEM_DB_TABLE_NAME)) {
            ItemSaveData itemSave = GetItemSaveByUUID(uuid);
            if (itemSave.Id == itemId)
                return itemSave;
        }
        return null;
    }

    public void Remove(string uuid) {
        RemoveEntry(ITEM_DB_TABLE_NAME, uuid);
    }

    public bool DecreaseDurability(int uuid) {
        ItemSaveData itemSave = GetItemSaveData(ITEM_DB_TABLE_NAME, uuid.ToString(), ITEM_DB_VALUE_NAME);

        // An unknown UUID returns false and changes nothing.
        if(itemSave == null)
            return false;

        bool lostCondition = false;

        // Broken items are not written back and return false.
        if(itemSave.CurrentCondition != ItemCondition.Broken) {
            itemSave.CurrentDurability --;
            
            //掉進程度劣化
            if(itemSave.CurrentDurability <= 0) {
                if(itemSave.CurrentCondition == ItemCondition.Initial) {
                    itemSave.CurrentCondition = ItemCondition.Regula;
                    itemSave.CurrentDurability = GameItemManager.Inst.GetDurabilityByID(itemSave.Id);
                }else if(itemSave.CurrentCondition == ItemCondition.Regula) {
                    itemSave.CurrentCondition = ItemCondition.Worn;
                    itemSave.CurrentDurability = GameItemManager.Inst.GetDurabilityByID(itemSave.Id);
                }else if(itemSave.CurrentCondition == ItemCondition.Worn) {
                    itemSave.CurrentCondition = ItemCondition.Broken;
                    itemSave.CurrentDurability = 0;
                }

                lostCondition = true;
            }

            Set(itemSave);
            SetDataChanged();
        }


        return lostCondition;
    }

    public ItemQuality GetItemQuality(int uuid) {
        ItemSaveData itemSave = GetItemSaveData(ITEM_DB_TABLE_NAME, uuid.ToString(), ITEM_DB_VALUE_NAME);
        if(itemSave == null)
            return ItemQuality.I;

        return itemSave.CurrentQuality;
    }
    public ItemCondition GetItemCondition(int uuid) {
        ItemSaveData itemSave = GetItemSaveData(ITEM_DB_TABLE_NAME, uuid.ToString(), ITEM_DB_VALUE_NAME);
        if(itemSave == null)
            return ItemCondition.Regula;

        return itemSave.CurrentCondition;
    }
    public int GetItemDurability(int uuid) {
        ItemSaveData itemSave = GetItemSaveData(ITEM_DB_TABLE_NAME, uuid.ToString(), ITEM_DB_VALUE_NAME);
        if(itemSave == null)
            return -1;

        return itemSave.CurrentDurability;
    }

    private int GenerateUUID() {
        // Post-increment: with lastUuid at 7 this returns 7 and stores 8, so the stored counter
        // always points past the last UUID issued.
        int result = lastUuid ++;
        Setint(ITEM_CACHE_DB_TABLE_NAME, ITEM_CACHE_DB_ENTRY_NAME, "lastUuid", lastUuid);
        return result;
    }

    public override void CreateDefault() {
        lastUuid = 0;
        // Clear runs before the counter is written, so the reset 0 survives it.
        Clear();
        Setint(ITEM_CACHE_DB_TABLE_NAME, ITEM_CACHE_DB_ENTRY_NAME, "lastUuid", lastUuid);
    }
}
