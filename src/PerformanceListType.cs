using System;
using System.Collections.Generic;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "Performance List Type")]
[System.Serializable]
public class PerformanceListType : DataboxType
{
    [SerializeField]
    List<PerformanceTypes> performanceTypeList;
    
    public new List<PerformanceTypes> Value
    {
        get { return performanceTypeList; }
        set
        {
            if (performanceTypeList == value)
                return;

            performanceTypeList = value;
        }
    }
    [SerializeField]
    public List<PerformanceTypes> InitValue;

    public PerformanceListType()
    {
        performanceTypeList = new List<PerformanceTypes>();
        InitValue = new List<PerformanceTypes>();
        Value = performanceTypeList;
    }
    public PerformanceListType(List<PerformanceTypes> _performanceTypeList)
    {
        performanceTypeList = new List<PerformanceTypes>(_performanceTypeList);
        InitValue = new List<PerformanceTypes>(_performanceTypeList);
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
        Value = new List<PerformanceTypes>(InitValue);
    }
    public override void Convert(string _value)
    {
        string[] values;
        values = _value.Split(char.Parse(","));
        Value = new List<PerformanceTypes>();
        for (int i = 0; i < values.Length; i++)
        {
            PerformanceTypes type;
            Enum.TryParse(values[i], out type);
            Value.Add(type);
        }

        InitValue = new List<PerformanceTypes>(Value);
    }
}
