/*
 * Reads production facility rows from the ProductionFacilityData table of the production_facility
 * data set, keyed by the facility id string, and turns some of them into Unity sprites. Awake sets
 * Inst and loads the set. The short name, description and full name getters pass the stored value
 * through LocalizationManager before returning it, while the other getters return the raw cell.
 * The sprite helpers build Resources paths and fall back to a default sprite when the load returns
 * null.
 */
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using UnityEngine.UI;


public class ProductionFacilityDataManager : MonoBehaviour
{
    public static ProductionFacilityDataManager Inst;
    readonly string refName = "production_facility";
    string tableName = "ProductionFacilityData";

    string factoryIDValueName = "FactoryID";
    string shortnameValueName = "Shortname";
    string descriptionValueName = "Description";
    string fullnameValueName = "Fullname";
    string portraitValueName = "Portrait";
    string factoryTypeValueName = "FactoryType";
    string recipeTableValueName = "RecipeTable";
    string productionCostOffsetValueName = "ProductionCostOffset";
    string productionTimeOffsetValueName = "ProductionTimeOffset";
    string shippingCostOffsetValueName = "ShippingCostOffset";
    string productionQualityOffsetValueName = "ProductionQualityOffset";
    string productionConditionOffsetValueName = "ProductionConditionOffset";
    void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }

    public string GetFactoryIDByID(string factoryid)
    {
        return GameDataCenter.Inst.GetString(refName, factoryid, tableName, factoryIDValueName);
    }
    public string GetShortnameByID(string factoryid)
    {
        // The cell value is used as a localization key, so callers receive the localized text.
        return LocalizationManager.Inst.GetLocalizedValue(GameDataCenter.Inst.GetString(refName, factoryid, tableName, shortnameValueName));
    }
    public string GetDescriptionByID(string factoryid)
    {
        return LocalizationManager.Inst.GetLocalizedValue(GameDataCenter.Inst.GetString(refName, factoryid, tableName, descriptionValueName));
    }
    public string GetFullnameByID(string factoryid)
    {
        return LocalizationManager.Inst.GetLocalizedValue(GameDataCenter.Inst.GetString(refName, factoryid, tableName, fullnameValueName));
    }
    /// <summary>
    /// Returns the raw portrait name; GetPortraitSpriteByID below turns the same cell into a
    /// sprite.
    /// </summary>
    public string GetPortraitByID(string factoryid)
    {
        return GameDataCenter.Inst.GetString(refName, factoryid, tableName, portraitValueName);
    }
    public FactoryType GetFactoryTypeByID(string factoryid)
    {
        return GameDataCenter.Inst.GetFactoryType(refName, factoryid, tableName, factoryTypeValueName);
    }
    public List<string> GetRecipeTableByID(string factoryid)
    {
        return GameDataCenter.Inst.GetStringList(refName, factoryid, tableName, recipeTableValueName);
    }

    /// <summary>
    /// The cost, time and shipping offsets are floats, while the quality and condition offsets
    /// below are ints.
    /// </summary>
    public float GetProductionCostOffsetByID(string factoryid)
    {
        return GameDataCenter.Inst.GetFloat(refName, factoryid, tableName, productionCostOffsetValueName);
    }
    public float GetProductionTimeOffsetByID(string factoryid)
    {
        return GameDataCenter.Inst.GetFloat(refName, factoryid, tableName, productionTimeOffsetValueName);
    }
    public float GetShippingCostOffsetByID(string factoryid)
    {
        return GameDataCenter.Inst.GetFloat(refName, factoryid, tableName, shippingCostOffsetValueName);
    }
    public int GetProductionQualityOffsetByID(string factoryid)
    {
        return GameDataCenter.Inst.GetInt(refName, factoryid, tableName, productionQualityOffsetValueName);
    }
    public int GetProductionConditionOffsetByID(string factoryid)
    {
        return GameDataCenter.Inst.GetInt(refName, factoryid, tableName, productionConditionOffsetValueName);
    }

    /// <summary>
    /// Appends the portrait name to a fixed prefix. A cell of Factory_3 loads
    /// Industry/FactoryPortrait/T_Portrait_Factory_3, and if no sprite exists at that path it falls
    /// back to T_Portrait_Factory_0.
    /// </summary>
    public Sprite GetPortraitSpriteByID(string factoryid)
    {
        string _portrait = GameDataCenter.Inst.GetString(refName, factoryid, tableName, portraitValueName);
        Sprite _sprite = Resources.Load<Sprite>("Industry/FactoryPortrait/T_Portrait_" + _portrait);
        if (_sprite == null) _sprite = Resources.Load<Sprite>("Industry/FactoryPortrait/T_Portrait_Factory_0");
        return _sprite;
    }
    /// <summary>
    /// Uses the enum member name, so a member named Mine would load T_IconSprite_Mine, the same
    /// sprite used as the fallback when no sprite matches.
    /// </summary>
    public Sprite GetFactoryTypeIconSpriteByID(FactoryType factoryType)
    {
        Sprite _icon = Resources.Load<Sprite>("Industry/FactoryTypeIcon/T_IconSprite_" + factoryType.ToString());
        if (_icon == null) _icon = Resources.Load<Sprite>("Industry/FactoryTypeIcon/T_IconSprite_Mine");
        return _icon;
    }
    /// <summary>
    /// Always loads one fixed sprite, whatever the facility. It has no fallback, so it returns null
    /// if that asset is absent.
    /// </summary>
    public Sprite GetNotifyFactoryTypeIconSprite()
    {
        return Resources.Load<Sprite>("FacilityIcon_SmallWhite/" + "T_IconSprite_HeavyFactory_sw");
    }
}
