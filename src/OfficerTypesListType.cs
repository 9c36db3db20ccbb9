using System;
using System.Collections.Generic;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "OfficerTypesListType")]
[System.Serializable]
public class OfficerTypesListType : DataboxType
{
    [SerializeField]
    List<OfficerTypes> officerTypeList;
    
    public new List<OfficerTypes> Value
    {
        get { return officerTypeList; }
        set
        {
            if (officerTypeList == value)
                return;

            officerTypeList = value;
        }
    }
    [SerializeField]
    public List<OfficerTypes> InitValue;

    public OfficerTypesListType()
    {
        officerTypeList = new List<OfficerTypes>();
        InitValue = new List<OfficerTypes>();
        Value = officerTypeList;
    }
    public OfficerTypesListType(List<OfficerTypes> _officerTypeList)
    {
        officerTypeList = new List<OfficerTypes>(_officerTypeList);
        InitValue = new List<OfficerTypes>(_officerTypeList);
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
        Value = new List<OfficerTypes>(InitValue);
    }
    public override void Convert(string _value)
    {
        string[] values;
        values = _value.Split(char.Parse(","));
        Value = new List<OfficerTypes>();
        for (int i = 0; i < values.Length; i++)
        {
            OfficerTypes type;
            if (Enum.TryParse(values[i], out type))
                Value.Add(type);
        }

        InitValue = new List<OfficerTypes>(Value);
    }
}
