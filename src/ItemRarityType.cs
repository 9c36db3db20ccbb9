/*
 * Holds one GameData.Item.ItemRarities value for Databox. Setting Rarity to a new value raises
 * OnValueChanged, but the Convert import writes the field directly.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Item Rarity Type")]
public class ItemRarityType : DataboxType
{
    [SerializeField]
    private GameData.Item.ItemRarities rarity;
    public GameData.Item.ItemRarities Rarity
    {
        get
        {
            return rarity;
        }
        set
        {
            if (value == rarity)
                return;
            rarity = value;
            if (OnValueChanged != null)
                OnValueChanged(this);
        }
    }

    public ItemRarityType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        GameData.Item.ItemRarities _type;
        Enum.TryParse(_value, out _type);
        // Assigning the field rather than Rarity means an import never raises OnValueChanged.
        // Unmatched text stores the enum default.
        rarity = _type;
    }
}
