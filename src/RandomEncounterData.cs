/*
 * Encounter row from the RandomEncounterData table that adds two float columns, AreaRange and
 * LengthOfStay. Both are read once in the constructor, after the base reads, and then held in
 * fields that the two setters keep in step with the store.
 */
using System;
using UnityEngine;


[Serializable]
public class RandomEncounterData : BaseEncounterData
{
    protected const string tableName = "RandomEncounterData";
    protected const string areaRangeValueName = "AreaRange";
    protected const string lengthOfStayValueName = "LengthOfStay";
    private float areaRange;
    private float lengthOfStay;

    /// <summary>
    /// Runs after the base constructor, which has already parsed the id and filled the
    /// encounterIdString used in these reads.
    /// </summary>
    public RandomEncounterData( string refName, string id ) : base(refName, id)
    {
        areaRange = GameDataCenter.Inst.GetFloat( refName, encounterIdString, RandomEncounterData.tableName, RandomEncounterData.areaRangeValueName );
        lengthOfStay = GameDataCenter.Inst.GetFloat( refName, encounterIdString, RandomEncounterData.tableName, RandomEncounterData.lengthOfStayValueName );
    }

    protected override string TableName()
    {
        return tableName;
    }

    public float Arearange { get { return areaRange; } }
    public float LengthOfStay { get { return lengthOfStay; } }
    public void SetArearange( float value )
    {
        this.areaRange = value;
        GameDataCenter.Inst.SetFloat( refName, encounterIdString, this.TableName(), RandomEncounterData.areaRangeValueName, value );
    }

    public void SetLengthOfStay( float value )
    {
        this.lengthOfStay = value;
        GameDataCenter.Inst.SetFloat( refName, encounterIdString, this.TableName(), RandomEncounterData.lengthOfStayValueName, value );
    }
}
