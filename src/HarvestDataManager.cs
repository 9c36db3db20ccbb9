/*
 * Reads and writes four columns of harvest rows, keyed by the harvest id as a string, in the
 * "harvest" data ref through GameDataCenter.Inst. Each getter has a matching setter on the same
 * column, and Load and Save act on that same ref.
 */
using System.Collections;
using System.Collections.Generic;
using Databox;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HarvestDataManager : MonoBehaviour
{
    public static HarvestDataManager Inst;

    private const string TABLE_NAME = "HarvestData";

    private const string HARVEST_NAME = "Name";
    /// <summary>
    /// The column is spelled "StreamAssetsName", which both accessors pass.
    /// </summary>
    private const string STEAMINGASSETS_NAME = "StreamAssetsName";

    private readonly string refName = "harvest";

    private string MOVESPEED_NAME = "MoveSpeed";
    /// <summary>
    /// This table's column is "ISObsolete", spelled differently from the fleet table's IsObsolete.
    /// </summary>
    private string IS_OBSOLETE = "ISObsolete";
    
    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }

    public ICollection<string> GetHarvestIDList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, TABLE_NAME);
    }

    public string GetHarvestName(int harvestID)
    {
        // String getters pass "" as the default; GetMoveSpeed passes 0.
        return GameDataCenter.Inst.GetString(refName, harvestID.ToString(), TABLE_NAME, HARVEST_NAME, "");
    }

    public void SetHarvestName(int harvestID, string value)
    {
        GameDataCenter.Inst.SetString(refName, harvestID.ToString(), TABLE_NAME, HARVEST_NAME, value);
    }

    public string GetStreamAssetsName(int harvestID)
    {
        return GameDataCenter.Inst.GetString(refName, harvestID.ToString(), TABLE_NAME, STEAMINGASSETS_NAME, "");
    }

    public void SetStreamAssetsName(int harvestID, string value)
    {
        GameDataCenter.Inst.SetString(refName, harvestID.ToString(), TABLE_NAME, STEAMINGASSETS_NAME, value);
    }

    public int GetMoveSpeed(int harvestID)
    {
        return GameDataCenter.Inst.GetInt(refName, harvestID.ToString(), TABLE_NAME, MOVESPEED_NAME, 0);
    }

    public void SetMoveSpeed(int harvestID, int value)
    {
        GameDataCenter.Inst.SetInt(refName, harvestID.ToString(), TABLE_NAME, MOVESPEED_NAME, value);
    }

    public bool GetIsObsolete(int harvestID)
    {
        return GameDataCenter.Inst.GetBool(refName, harvestID.ToString(), TABLE_NAME, IS_OBSOLETE);
    }

    public void SetIsObsolete(int harvestID,bool value)
    {
        GameDataCenter.Inst.SetBool(refName, harvestID.ToString(), TABLE_NAME, IS_OBSOLETE, value);
    }


    /// <summary>
    /// Load calls Reload on the ref loaded in Awake; Save hands that same ref to GameDataCenter
    /// after setter edits.
    /// </summary>
    public void Load() => GameDataCenter.Inst.Reload(refName);

    public void Save() => GameDataCenter.Inst.Save(refName);

}
