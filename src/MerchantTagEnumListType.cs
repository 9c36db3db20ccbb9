using System;
using System.Collections.Generic;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "MerchantTagEnumListType")]
[System.Serializable]
public class MerchantTagEnumListType : DataboxType
{
    [SerializeField]
    List<MerchantTag> merchantTagList;
    
    public new List<MerchantTag> Value
    {
        get { return merchantTagList; }
        set
        {
            if (merchantTagList == value)
                return;

            merchantTagList = value;
        }
    }
    [SerializeField]
    public List<MerchantTag> InitValue;

    public MerchantTagEnumListType()
    {
        merchantTagList = new List<MerchantTag>();
        InitValue = new List<MerchantTag>();
        Value = merchantTagList;
    }
    public MerchantTagEnumListType(List<MerchantTag> _merchantTagList)
    {
        merchantTagList = new List<MerchantTag>(_merchantTagList);
        InitValue = new List<MerchantTag>(_merchantTagList);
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
        Value = new List<MerchantTag>(InitValue);
    }
    public override void Convert(string _value)
    {
        string[] values;
        values = _value.Split(char.Parse(","));
        Value = new List<MerchantTag>();
        for (int i = 0; i < values.Length; i++)
        {
            MerchantTag type;
            Enum.TryParse(values[i], out type);
            Value.Add(type);
        }

        InitValue = new List<MerchantTag>(Value);
    }
}
