/*
 * Holds a single MerchantPlayerOfferFilter that Convert sets from imported text. The property
 * setter stores it without raising OnValueChanged, and the editor draws no control.
 */
using UnityEngine;
using System;
using Databox;

/// <summary>
/// Stores one MerchantPlayerOfferFilter choice. It is registered under its own display name,
/// separate from ItemEnumType.
/// </summary>
[Serializable]
[Databox.DataboxType(Name = "Merchant Player Offer Filter Enum Type")]
public class MerchantPlayerOfferFilterEnumType : DataboxType
{
    [SerializeField]
    private MerchantPlayerOfferFilter merchantPlayerOfferFilter;
    public MerchantPlayerOfferFilter MerchantPlayerOfferFilter
    {
        get
        {
            return merchantPlayerOfferFilter;
        }
        set
        {
            if (value == merchantPlayerOfferFilter)
                return;
            merchantPlayerOfferFilter = value;
        }
    }

    public MerchantPlayerOfferFilterEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        MerchantPlayerOfferFilter _type;
        // Text that is no MerchantPlayerOfferFilter name leaves _type at the enum default, which
        // then overwrites the stored filter.
        Enum.TryParse(_value, out _type);
        merchantPlayerOfferFilter = _type;
    }
}
