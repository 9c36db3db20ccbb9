/*
 * Reads and writes loot list rows in the "lootlist" data ref through GameDataCenter.Inst, keyed by
 * the loot list id as a string. Two tables share the ref and the same column names, LootListData
 * and HarvestLootListData. Each accessor has a Harvest twin that differs only in the table it
 * passes. The columns hold minimum and maximum drop counts, a duplication value, item and display
 * string lists, and an obsolete flag. Load and Save act on the whole ref, covering both tables at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using Databox;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LootListDataManager : MonoBehaviour
{
    public static LootListDataManager Inst;
    private readonly string refName = "lootlist";

    /// <summary>
    /// Both table names feed otherwise identical getters and setters; the table choice alone
    /// separates normal loot lists from harvest ones.
    /// </summary>
    private string tableName = "LootListData";
    private string harvestTableName = "HarvestLootListData";

    private string lootMinSizeValueName = "LootMinSize";
    private string lootMaxSizeValueName = "LootMaxSize";

    /// <summary>
    /// Column name shared by both tables, as are the other value names here.
    /// </summary>
    private string duplicationValueName = "Duplication";

    private string itemListValueName = "ItemList";
    private string displayListValueName = "DisplayList";

    /// <summary>
    /// Spelled "ISObsolete", as in the harvest data table, not IsObsolete.
    /// </summary>
    private string IsObsolete = "ISObsolete";

    /// <summary>
    /// Sets Inst and loads the ref that holds both loot tables.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }

    public ICollection<string> GetLootListidList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }

    /// <summary>
    /// Entry keys of the harvest table; because the tables are separate, an id here need not appear
    /// in GetLootListidList.
    /// </summary>
    public ICollection<string> GetHarvestLootListidList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, harvestTableName);
    }

    #region 最少/多掉落数量
    /// <summary>
    /// Int getters pass 0 as the default; the minimum and maximum sizes are separate columns, each
    /// written by its own setter.
    /// </summary>
    public int GetLootMinSizeByID(int lootListid)
    {
        return
            GameDataCenter.Inst.GetInt(refName, lootListid.ToString(), tableName, lootMinSizeValueName, 0);
    }

    public void SetLootMinSizeByID(int lootListid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, lootListid.ToString(), tableName, lootMinSizeValueName,
            value);
    }

    public int GetHarvestLootMinSizeByID(int lootListid)
    {
        return
            GameDataCenter.Inst.GetInt(refName, lootListid.ToString(), harvestTableName, lootMinSizeValueName, 0);
    }

    public void SetHarvestLootMinSizeByID(int lootListid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, lootListid.ToString(), harvestTableName, lootMinSizeValueName,
            value);
    }

    public int GetLootMaxSizeByID(int lootListid)
    {
        return
            GameDataCenter.Inst.GetInt(refName, lootListid.ToString(), tableName, lootMaxSizeValueName, 0);
    }

    public void SetLootMaxSizeByID(int lootListid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, lootListid.ToString(), tableName, lootMaxSizeValueName,
            value);
    }

    public int GetHarvestLootMaxSizeByID(int lootListid)
    {
        return
            GameDataCenter.Inst.GetInt(refName, lootListid.ToString(), harvestTableName, lootMaxSizeValueName, 0);
    }

    public void SetHarvestLootMaxSizeByID(int lootListid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, lootListid.ToString(), harvestTableName, lootMaxSizeValueName,
            value);
    }


    #endregion

    #region 重复性

    public int GetDuplicationByID(int lootListid)
    {
        return
            GameDataCenter.Inst.GetInt(refName, lootListid.ToString(), tableName, duplicationValueName, 0);
    }

    public void SetDuplicationByID(int lootListid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, lootListid.ToString(), tableName, duplicationValueName,
            value);
    }

    public int GetHarvestDuplicationByID(int lootListid)
    {
        return
            GameDataCenter.Inst.GetInt(refName, lootListid.ToString(), harvestTableName, duplicationValueName, 0);
    }

    public void SetHarvestDuplicationByID(int lootListid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, lootListid.ToString(), harvestTableName, duplicationValueName,
            value);
    }

    #endregion

    #region 道具列表

    /// <summary>
    /// Returns the ItemList column of the normal table as a list of strings.
    /// </summary>
    public List<string> GetItemListByID(int lootListid)
    {
        return GameDataCenter.Inst.GetStringList(refName, lootListid.ToString(), tableName, itemListValueName);
    }

    public void SetItemListByID(int lootListid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, lootListid.ToString(), tableName, itemListValueName,
            value);
    }

    public List<string> GetHarvestItemListByID(int lootListid)
    {
        return
            GameDataCenter.Inst.GetStringList(refName, lootListid.ToString(), harvestTableName, itemListValueName);
    }

    public void SetHarvestItemListByID(int lootListid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, lootListid.ToString(), harvestTableName, itemListValueName,
            value);
    }
    

    #endregion
    
    #region 显示列表


    /// <summary>
    /// DisplayList is a separate column from ItemList with its own setter, so the two lists are
    /// stored independently.
    /// </summary>
    public List<string> GetDisplayListByID(int lootListid)
    {
        return GameDataCenter.Inst.GetStringList(refName, lootListid.ToString(), tableName, displayListValueName);
    }

    public void SetDisplayListByID(int lootListid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, lootListid.ToString(), tableName, displayListValueName,
            value);
    }

    public List<string> GetHarvestDisplayListByID(int lootListid)
    {
        return
            GameDataCenter.Inst.GetStringList(refName, lootListid.ToString(), harvestTableName, displayListValueName);
    }

    public void SetHarvestDisplayListByID(int lootListid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, lootListid.ToString(), harvestTableName,
            displayListValueName, value);
    }

    #endregion

    #region 是否停用

    /// <summary>
    /// Reads the obsolete flag from the normal table; GetHarvestObsolete reads the same column name
    /// from the harvest table.
    /// </summary>
    public bool GetObsolete(int lootListid)
    {
        return GameDataCenter.Inst.GetBool(refName,lootListid.ToString(), tableName,  IsObsolete);
    }

    public void SetObsolete(int lootListid, bool value)
    {
        GameDataCenter.Inst.SetBool(refName, lootListid.ToString(), tableName, IsObsolete, value);
    }

    public bool GetHarvestObsolete(int lootListid)
    {
        return GameDataCenter.Inst.GetBool(refName, lootListid.ToString(), harvestTableName, IsObsolete);
    }

    public void SetHarvestObsolete(int lootListid, bool value)
    {
        GameDataCenter.Inst.SetBool(refName, lootListid.ToString(), harvestTableName, IsObsolete, value);
    }

    #endregion


    /// <summary>
    /// Reload and Save take only the ref, so both loot tables are refreshed or saved together.
    /// </summary>
    public void Load() => GameDataCenter.Inst.Reload(refName);

    public void Save() => GameDataCenter.Inst.Save(refName);
}
