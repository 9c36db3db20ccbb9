using System;
using System.Collections.Generic;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "PartAndProjectileTagEnumListType")]
[System.Serializable]
public class PartAndProjectileTagEnumListType : DataboxType
{
    [SerializeField]
    List<PartAndProjectileTag> partAndProjectileTagList;
    
    public new List<PartAndProjectileTag> Value
    {
        get { return partAndProjectileTagList; }
        set
        {
            if (partAndProjectileTagList == value)
                return;

            partAndProjectileTagList = value;
        }
    }
    [SerializeField]
    public List<PartAndProjectileTag> InitValue;

    public PartAndProjectileTagEnumListType()
    {
        partAndProjectileTagList = new List<PartAndProjectileTag>();
        InitValue = new List<PartAndProjectileTag>();
        Value = partAndProjectileTagList;
    }
    public PartAndProjectileTagEnumListType(List<PartAndProjectileTag> _partAndProjectileTagList)
    {
        partAndProjectileTagList = new List<PartAndProjectileTag>(_partAndProjectileTagList);
        InitValue = new List<PartAndProjectileTag>(_partAndProjectileTagList);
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
        Value = new List<PartAndProjectileTag>(InitValue);
    }
    public override void Convert(string _value)
    {
        string[] values;
        values = _value.Split(char.Parse(","));
        Value = new List<PartAndProjectileTag>();
        for (int i = 0; i < values.Length; i++)
        {
            PartAndProjectileTag type;
            Enum.TryParse(values[i], out type);
            Value.Add(type);
        }

        InitValue = new List<PartAndProjectileTag>(Value);
    }
}
