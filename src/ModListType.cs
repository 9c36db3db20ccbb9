using System;
using System.Collections.Generic;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "Mod List Type")]
[System.Serializable]
public class ModListType : DataboxType
{
    [SerializeField]
    List<ModTypes> modTypeList;
    
    public new List<ModTypes> Value
    {
        get { return modTypeList; }
        set
        {
            if (modTypeList == value)
                return;

            modTypeList = value;
        }
    }
    [SerializeField]
    public List<ModTypes> InitValue;

    public ModListType()
    {
        modTypeList = new List<ModTypes>();
        InitValue = new List<ModTypes>();
        Value = modTypeList;
    }
    public ModListType(List<ModTypes> _modTypeList)
    {
        modTypeList = new List<ModTypes>(_modTypeList);
        InitValue = new List<ModTypes>(_modTypeList);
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
        Value = new List<ModTypes>(InitValue);
    }
    public override void Convert(string _value)
    {
        string[] values;
        values = _value.Split(char.Parse(","));
        Value = new List<ModTypes>();
        for (int i = 0; i < values.Length; i++)
        {
            ModTypes type;
            Enum.TryParse(values[i], out type);
            Value.Add(type);
        }

        InitValue = new List<ModTypes>(Value);
    }
}
