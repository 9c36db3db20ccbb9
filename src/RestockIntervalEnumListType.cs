using System;
using System.Collections.Generic;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "RestockIntervalEnumListType")]
[System.Serializable]
public class RestockIntervalEnumListType : DataboxType
{
    [SerializeField]
    List<RestockInterval> restockIntervalList;
    
    public new List<RestockInterval> Value
    {
        get { return restockIntervalList; }
        set
        {
            if (restockIntervalList == value)
                return;

            restockIntervalList = value;
        }
    }
    [SerializeField]
    public List<RestockInterval> InitValue;

    public RestockIntervalEnumListType()
    {
        restockIntervalList = new List<RestockInterval>();
        InitValue = new List<RestockInterval>();
        Value = restockIntervalList;
    }
    public RestockIntervalEnumListType(List<RestockInterval> _restockIntervalList)
    {
        restockIntervalList = new List<RestockInterval>(_restockIntervalList);
        InitValue = new List<RestockInterval>(_restockIntervalList);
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
        Value = new List<RestockInterval>(InitValue);
    }
    public override void Convert(string _value)
    {
        string[] values;
        values = _value.Split(char.Parse(","));
        Value = new List<RestockInterval>();
        for (int i = 0; i < values.Length; i++)
        {
            RestockInterval type;
            Enum.TryParse(values[i], out type);
            Value.Add(type);
        }

        InitValue = new List<RestockInterval>(Value);
    }
}
