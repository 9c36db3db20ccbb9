/*
 * Gives game code one shared way to read item records from the ItemTable of the "gameitem" data
 * set, keyed by item ID strings. Awake publishes the instance through the static Inst field, loads
 * the data set and creates the cache, so every method depends on Awake having run first.
 * GetItemData builds and caches whole ItemData objects, while the per-field getters and
 * GetItemList ask GameDataCenter again on each call.
 */
using GameData.Item;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameItemManager : MonoBehaviour
{
    #region 属性
    private readonly string refName = "gameitem";
    private const string ITEMTABLE_STRING = "ItemTable";

    /// <summary>
    /// Column names inside ItemTable that the per-ID getters below read.
    /// </summary>
    private readonly string subTypeValueName = "SubType";
    private readonly string spriteValueName = "Sprite";
    private readonly string shortnameValueName = "Shortname";
    private readonly string rarityValueName = "Rarity";
    private readonly string weightValueName = "Weight";
    private readonly string typeValueName = "Type";
    private readonly string visibilityValueName = "Visibility";
    private readonly string durabilityValueName = "Durability";
    private readonly string stackSizeValueName = "StackSize";
    #endregion

    public static GameItemManager Inst;

    /// <summary>
    /// Holds only IDs that were found in the table. An unknown ID is never stored, so asking for it
    /// again repeats the database check.
    /// </summary>
    private Dictionary<string, ItemData> cacheItems;

    #region Unity框架
    private void Awake()
    {
        // Inst is assigned before the load, and the cache only exists after this method, so
        // GetItemData called earlier would find it null.
        Inst = this;
        GameDataCenter.Inst.Load(refName);
        cacheItems = new Dictionary<string, ItemData>();
    }
    #endregion

    public ItemData GetItemData(string itemID)
    {
        if (!cacheItems.ContainsKey(itemID))
        {
            if (GameDataCenter.Inst.IsDatabaseContainEntry(refName, itemID, ITEMTABLE_STRING))
            {
                ItemData data = new ItemData(refName, itemID, ITEMTABLE_STRING);
                cacheItems.Add(itemID, data);
                return data;
            }
        }
        else
            return cacheItems[itemID];
        // Reached only when the ID is neither cached nor present in ItemTable.
        return null;
    }

    public string GetSubTypeByID(string itemID)
    {
        return GameDataCenter.Inst.GetString(refName, itemID, ITEMTABLE_STRING, subTypeValueName, "");
    }

    public string GetSpriteByID(string itemID)
    {
        return GameDataCenter.Inst.GetString(refName, itemID, ITEMTABLE_STRING, spriteValueName, "");
    }

    public string GetShortnameByID(string itemID)
    {
        return GameDataCenter.Inst.GetString(refName, itemID, ITEMTABLE_STRING, shortnameValueName, "");
    }

    public ItemRarities GetRarityByID(string itemID)
    {
        return GameDataCenter.Inst.GetItemRarities(refName, itemID, ITEMTABLE_STRING, rarityValueName);
    }

    public int GetWeightByID(string itemID)
    {
        return GameDataCenter.Inst.GetInt(refName, itemID, ITEMTABLE_STRING, weightValueName, 0);
    }

    public ItemTypes GetTypeByID(string itemID)
    {
        return GameDataCenter.Inst.GetItemTypes(refName, itemID, ITEMTABLE_STRING, typeValueName);
    }

    public ItemVisibility GetVisibilityByID(string itemID)
    {
        return GameDataCenter.Inst.GetItemVisibility(refName, itemID, ITEMTABLE_STRING, visibilityValueName);
    }

    /// <summary>
    /// The last argument differs per getter: 3 here, 1 for stack size, 0 for weight and an empty
    /// string for the string columns.
    /// </summary>
    public int GetDurabilityByID(string itemID)
    {
        return GameDataCenter.Inst.GetInt(refName, itemID, ITEMTABLE_STRING, durabilityValueName, 3);
    }

    public int GetStackSizeByID(string itemID)
    {
        return GameDataCenter.Inst.GetInt(refName, itemID, ITEMTABLE_STRING, stackSizeValueName, 1);
    }

    public ICollection<string> GetItemList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, ITEMTABLE_STRING);
    }
}
