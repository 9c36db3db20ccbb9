/*
 * Stores a list of ItemCondition values and an InitValue list that Reset copies back. Convert
 * parses both from comma-separated names. No editor controls are drawn, and assigning Value raises
 * no OnValueChanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Trading Item Condition Enum Type")]
public class ItemConditionEnumListType : DataboxType
{
    [SerializeField]
    private List<ItemCondition> itemConditionList;
    [SerializeField]
    public List<ItemCondition> InitValue;

    public List<ItemCondition> Value
    {
        get
        {
            return itemConditionList;
        }
        set
        {
            // Only the reference is compared. An equal-content list from elsewhere still replaces
            // the stored one, and the two then share that list object.
            List<ItemCondition> temp = value;
            if (temp == itemConditionList)
                return;
            itemConditionList = temp;
        }
    }

    public ItemConditionEnumListType()
    {
        itemConditionList = new List<ItemCondition>();
        InitValue = new List<ItemCondition>();
        Value = itemConditionList;
    }

    /// <summary>
    /// The list is copied so the caller's list stays separate. InitValue gets its own copy.
    /// </summary>
    public ItemConditionEnumListType(List<ItemCondition> _itemConditionList)
    {
        itemConditionList = new List<ItemCondition>(_itemConditionList);
        InitValue = new List<ItemCondition>(_itemConditionList);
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
        // Copying stops later changes to Value from altering InitValue.
        Value = new List<ItemCondition>(InitValue);
    }

    public override void Convert(string _value)
    {
        string[] temp = _value.Split(char.Parse(","));
        // Value gets an empty list first. The Add calls below go through the getter into that
        // list, so entries appear in itemConditionList one by one.
        Value = new List<ItemCondition>();
        for (int i = 0; i < temp.Length; i++)
        {
            ItemCondition _type;
            // A piece that is not an ItemCondition name, including a blank piece, is added as the
            // enum default. The count of entries equals the count of comma-separated pieces.
            Enum.TryParse(temp[i], out _type);
            Value.Add(_type);
        }

        // Made after parsing so the imported conditions also become the reset point.
        InitValue = new List<ItemCondition>(Value);
    }
}
