/*
 * Holds one GameData.Item.ItemTypes value as a Databox type. Convert parses it from import text,
 * and the editor shows no field.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Item Enum Type")]
public class ItemEnumType : DataboxType
{
    [SerializeField]
    private GameData.Item.ItemTypes itemType;
    public GameData.Item.ItemTypes ItemType
    {
        get
        {
            return itemType;
        }
        set
        {
            if (value == itemType)
                return;
            itemType = value;
        }
    }

    public ItemEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        GameData.Item.ItemTypes _type;
        // On text that is no ItemTypes name, _type is the enum default and that is what gets
        // stored.
        Enum.TryParse(_value, out _type);
        itemType = _type;
    }
}
