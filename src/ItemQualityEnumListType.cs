/*
 * Keeps a list of ItemQuality values with a separate InitValue list that Reset restores. Convert
 * fills both from comma-separated names. Neither list can be edited in the Databox window, and the
 * Value setter raises no change event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Trading Item Quality Enum Type")]
public class ItemQualityEnumListType : DataboxType
{
    [SerializeField]
    private List<ItemQuality> itemQualityList;
    [SerializeField]
    public List<ItemQuality> InitValue;

    public List<ItemQuality> Value
    {
        get
        {
            return itemQualityList;
        }
        set
        {
            // The check is by reference only, so any other list instance is stored even when its
            // contents match.
            List<ItemQuality> temp = value;
            if (temp == itemQualityList)
                return;
            itemQualityList = temp;
        }
    }

    public ItemQualityEnumListType()
    {
        itemQualityList = new List<ItemQuality>();
        InitValue = new List<ItemQuality>();
        Value = itemQualityList;
    }

    /// <summary>
    /// The list is copied so the caller's list stays separate. InitValue gets its own copy.
    /// </summary>
    public ItemQualityEnumListType(List<ItemQuality> _itemQualityList)
    {
        itemQualityList = new List<ItemQuality>(_itemQualityList);
        InitValue = new List<ItemQuality>(_itemQualityList);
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
        // The copy keeps InitValue separate from whatever Value is edited into later.
        Value = new List<ItemQuality>(InitValue);
    }

    public override void Convert(string _value)
    {
        string[] temp = _value.Split(char.Parse(","));
        // Replaced before the loop. The loop then adds each parsed entry through the Value getter
        // into this new list.
        Value = new List<ItemQuality>();
        for (int i = 0; i < temp.Length; i++)
        {
            ItemQuality _type;
            // Unrecognised pieces are not dropped. They add the default ItemQuality, so "a,,b"
            // yields three entries.
            Enum.TryParse(temp[i], out _type);
            Value.Add(_type);
        }

        // Taken last, so the imported qualities become the reset point.
        InitValue = new List<ItemQuality>(Value);
    }
}
