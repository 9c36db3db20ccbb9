/*
 * Stores a list of CostType values and a separate InitValue list that Reset copies back. Convert
 * fills both from comma-separated names. The editor draws nothing for either list, and the Value
 * setter raises no OnValueChanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Cost List Type")]
public class CostListType : DataboxType
{
    [SerializeField]
    private List<CostType> costTypeList;
    [SerializeField]
    public List<CostType> InitValue;

    public List<CostType> Value
    {
        get
        {
            return costTypeList;
        }
        set
        {
            // Only reference equality is checked. A different list with the same contents is still
            // stored.
            List<CostType> temp = value;
            if (temp == costTypeList)
                return;
            costTypeList = temp;
        }
    }

    public CostListType()
    {
        costTypeList = new List<CostType>();
        InitValue = new List<CostType>();
        Value = costTypeList;
    }

    /// <summary>
    /// The list is copied so the caller's list stays separate. InitValue gets its own copy.
    /// </summary>
    public CostListType(List<CostType> _costTypeList)
    {
        costTypeList = new List<CostType>(_costTypeList);
        InitValue = new List<CostType>(_costTypeList);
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
        // The copy keeps InitValue separate, so later edits to Value cannot change the reset
        // point.
        Value = new List<CostType>(InitValue);
    }

    public override void Convert(string _value)
    {
        string[] temp = _value.Split(char.Parse(","));
        // Value is replaced first, and the loop below adds to it through the getter. So entries
        // land in costTypeList as they are parsed.
        Value = new List<CostType>();
        for (int i = 0; i < temp.Length; i++)
        {
            CostType _type;
            // A piece that names no CostType, such as an empty piece from "a,,b", is still added
            // as the enum's default value, so the list length always equals the number of pieces.
            Enum.TryParse(temp[i], out _type);
            Value.Add(_type);
        }

        // Copied after parsing so the imported list also becomes what Reset restores.
        InitValue = new List<CostType>(Value);
    }
}
