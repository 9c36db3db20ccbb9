/*
 * Reads recipe definitions from the "recipe" database's RecipeData table and turns pipe-separated
 * input and output strings into RecipeInput and RecipeOutput values. Awake loads the database.
 * Each getter passes an entry ID and a column name to GameDataCenter, and only the recipe name
 * goes through LocalizationManager. ConvertInput and ConvertOutput split a string on '|' and hand
 * its fields to the struct constructors. The constructors parse numbers with int.Parse and read
 * ':' ranges.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecipeDataManager : MonoBehaviour
{
    //Static Inst
    public static RecipeDataManager Inst;

    //---Database---
    //Ref Name
    private readonly string refName = "recipe";

    //Table Name
    private string tableName = "RecipeData";

    //Value Name
    private string recipeIDValueName = "RecipeID";

    private string recipeNameValueName = "RecipeName";

    private string productionTypeValueName = "ProductionType";

    private string productionTimeValueName = "ProductionTime";

    private string productionCostValueName = "ProductionCost";

    private string inputValueName = "Input";

    private string outputValueName = "Output";

    private string isHiddenValueName = "IsHidden";

    private void Awake()
    {
        Inst = this;

        GameDataCenter.Inst.Load(refName);
    }

    //Get function
    public string GetRecipeIDByID(string recipeid)
    {
        return GameDataCenter.Inst.GetString(refName, recipeid, tableName, recipeIDValueName, "");
    }

    public string GetRecipeNameByID(string recipeid)
    {
        // The stored value is treated as a localization key, and the name returned is whatever
        // LocalizationManager gives back for that key.
        return LocalizationManager.Inst.GetLocalizedValue(GameDataCenter.Inst.GetString(refName, recipeid, tableName, recipeNameValueName, ""));
    }

    public ProductionType GetProductionTypeByID(string recipeid)
    {
        return GameDataCenter.Inst.GetProductionType(refName, recipeid, tableName, productionTypeValueName);
    }

    /// <summary>
    /// The parameter is named factoryid but is used as the recipe entry ID, as in the getters
    /// below.
    /// </summary>
    public int GetProductionTimeByID(string factoryid)
    {
        return GameDataCenter.Inst.GetInt(refName, factoryid, tableName, productionTimeValueName, 0);
    }

    public int GetProductionCostByID(string factoryid)
    {
        return GameDataCenter.Inst.GetInt(refName, factoryid, tableName, productionCostValueName, 0);
    }

    public List<string> GetInputByID(string factoryid)
    {
        // Input and Output come back as string lists, and ConvertInput and ConvertOutput each take
        // one element of such a list.
        return GameDataCenter.Inst.GetStringList(refName, factoryid, tableName, inputValueName);
    }

    public List<string> GetOutputByID(string factoryid)
    {
        return GameDataCenter.Inst.GetStringList(refName, factoryid, tableName, outputValueName);
    }

    public bool GetIsHiddenByID(string factoryid)
    {
        return GameDataCenter.Inst.GetBool(refName, factoryid, tableName, isHiddenValueName);
    }

    public RecipeInput ConvertInput(string inputIn)
    {
        // Four fields are required: item, amount, quality and condition. A fifth field, the
        // quality-calculation flag, defaults to "1" when absent. For example, "ore|3|2:5|x" gives
        // amount 3, quality 2 to 5, condition 1 to 4 (because "x" has no ':') and the flag set to
        // true. Fewer than four fields throws IndexOutOfRangeException, and fields past the fifth
        // are ignored.
        var values = inputIn.Split('|');
        if (values.Length < 5)
        {
            return new RecipeInput(values[0], values[1], values[2], values[3], "1");
        }
        else
        {
            return new RecipeInput(values[0], values[1], values[2], values[3], values[4]);
        }
    }

    public RecipeOutput ConvertOutput(string outputIn)
    {
        // All five fields are required: item, amount, quantity, quality override and condition
        // override. Fewer than five throws IndexOutOfRangeException, and any extra fields are
        // ignored.
        var values = outputIn.Split('|');
        return new RecipeOutput(values[0], values[1], values[2], values[3], values[4]);
    }
}

public struct RecipeInput
{
    public string itemID;
    public int amount;
    public int qualityMin;
    public int qualityMax;
    public int conditionMin;
    public int conditionMax;
    public bool isCalculateQuality;
    
    /// <summary>
    /// Quality and condition accept "min:max", and only the first two ':' parts are used. A string
    /// without ':' falls back to 1 to 10 for quality and 1 to 4 for condition. A non-numeric amount
    /// or bound makes int.Parse throw FormatException.
    /// </summary>
    public RecipeInput(string itemIDIn, string amountIn, string qualityIn, string conditionIn, string isCalculateQualityIn)
    {
        this.itemID = itemIDIn;
        this.amount = int.Parse(amountIn);
        if (qualityIn.Contains(":"))
        {
            var qualityValues = qualityIn.Split(':');
            this.qualityMin = int.Parse(qualityValues[0]);
            this.qualityMax = int.Parse(qualityValues[1]);
        }
        else
        {
            this.qualityMin = 1;
            this.qualityMax = 10;
        }

        if (conditionIn.Contains(":"))
        {
            var conditionValues = conditionIn.Split(':');
            this.conditionMin = int.Parse(conditionValues[0]);
            this.conditionMax = int.Parse(conditionValues[1]);
        }
        else
        {
            this.conditionMin = 1;
            this.conditionMax = 4;            
        }

        // Any integer above zero sets the flag; "0" or a negative number clears it.
        this.isCalculateQuality = int.Parse(isCalculateQualityIn) > 0;
    }
}

public struct RecipeOutput
{
    public string itemID;
    public int amount;
    public int quantity ;
    public int qualityOverride;
    public int conditionOverride;
    
    /// <summary>
    /// Every numeric field is parsed with int.Parse and has no default, so an empty or non-numeric
    /// value throws FormatException.
    /// </summary>
    public RecipeOutput(string itemIDIn, string amountIn, string quantityIn, string qualityOverrideIn, string conditionOverrideIn)
    {
        this.itemID = itemIDIn;
        this.amount = int.Parse(amountIn);
        this.quantity = int.Parse(quantityIn);
        this.qualityOverride = int.Parse(qualityOverrideIn);
        this.conditionOverride = int.Parse(conditionOverrideIn);
    }
}
