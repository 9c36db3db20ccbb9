/*
 * Encounter row from the ScriptedEncounterData table that adds streaming, interaction and
 * proximity distances and a list of move conditions. It caches nothing of its own: every getter
 * rereads the store, so a value written by a setter shows on the next read. Only Proximityrange
 * and MOVECONDITIONS have setters here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class ScriptedEncounterData : BaseEncounterData
{
    protected const string tableName = "ScriptedEncounterData";
    protected const string streamLoadDistanceValueName = "StreamLoadDistance";
    protected const string streamUnLoadDistanceValueName = "StreamUnLoadDistance";
    protected const string interactionInnerDistanceValueName = "InteractionInnerDistance";
    protected const string interactionOuterDistanceValueName = "InteractionOuterDistance";
    protected const string proximityRangeDistanceValueName = "ProximityRange";
    protected const string moveConditionsValueName = "MoveConditions";

    /// <summary>
    /// Adds no reads beyond the base constructor's.
    /// </summary>
    public ScriptedEncounterData( string refName, string id ) : base(refName, id)
    {
    }

    protected override string TableName()
    {
        return tableName;
    }

    /// <summary>
    /// These getters pass the tableName constant instead of calling TableName(); both give the same
    /// string, so changing one without the other would split reads and writes across tables.
    /// </summary>
    public int Streamloaddistance { get { return GameDataCenter.Inst.GetInt( refName, encounterIdString, ScriptedEncounterData.tableName, ScriptedEncounterData.streamLoadDistanceValueName ); } }
    public int Streamunloaddistance { get { return GameDataCenter.Inst.GetInt( refName, encounterIdString, ScriptedEncounterData.tableName, ScriptedEncounterData.streamUnLoadDistanceValueName ); } }
    public int Interactioninnerdistance { get { return GameDataCenter.Inst.GetInt( refName, encounterIdString, ScriptedEncounterData.tableName, ScriptedEncounterData.interactionInnerDistanceValueName ); } }
    public int Interactionouterdistance { get { return GameDataCenter.Inst.GetInt( refName, encounterIdString, ScriptedEncounterData.tableName, ScriptedEncounterData.interactionOuterDistanceValueName ); } }
    /// <summary>
    /// A float, while the four distances above are ints; its constant keys the "ProximityRange"
    /// column.
    /// </summary>
    public float Proximityrange { get { return GameDataCenter.Inst.GetFloat( refName, encounterIdString, ScriptedEncounterData.tableName, ScriptedEncounterData.proximityRangeDistanceValueName ); } }
    public List<MoveConditions> MOVECONDITIONS { get { return GameDataCenter.Inst.GetMoveConditionsList( refName, encounterIdString, ScriptedEncounterData.tableName, ScriptedEncounterData.moveConditionsValueName ); } }

    public void SetProximityrange( float value )
    {
        GameDataCenter.Inst.SetFloat( refName, encounterIdString, this.TableName(), ScriptedEncounterData.proximityRangeDistanceValueName, value );
    }

    public void SetMoveConditions( List<MoveConditions> value )
    {
        GameDataCenter.Inst.SetMoveConditionsList( refName, encounterIdString, this.TableName(), ScriptedEncounterData.moveConditionsValueName, value );
    }
}
