using System;
using System.Collections.Generic;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "MoveConditions List Type")]
[System.Serializable]
public class MoveConditionsListType : DataboxType
{
    [SerializeField]
    List<MoveConditions> moveConditionsList;
    
    public new List<MoveConditions> Value
    {
        get { return moveConditionsList; }
        set
        {
            if (value == moveConditionsList)
                return;

            moveConditionsList = value;
        }
    }
    [SerializeField]
    public List<MoveConditions> InitValue;

    public MoveConditionsListType()
    {
        moveConditionsList = new List<MoveConditions>();
        InitValue = new List<MoveConditions>();
        Value = moveConditionsList;
    }
    public MoveConditionsListType(List<MoveConditions> _moveConditionsList)
    {
        moveConditionsList = new List<MoveConditions>(_moveConditionsList);
        InitValue = new List<MoveConditions>(_moveConditionsList);
    }
    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {

        }
    }
    public override void DrawInitValueEditor()
    {
        using (new GUILayout.VerticalScope())
        {

        }
    }
    public override void Reset()
    {
        Value = new List<MoveConditions>(InitValue);
    }
    public override void Convert(string _value)
    {
        string[] values;
        values = _value.Split(char.Parse(","));
        Value = new List<MoveConditions>();
        for (int i = 0; i < values.Length; i++)
        {
            MoveConditions type;
            if (Enum.TryParse(values[i], out type))
                Value.Add(type);
        }

        InitValue = new List<MoveConditions>(Value);
    }
}
