/*
 * Holds one tracked merchant at a visited port: its location stats, trait price bonuses, offer and
 * purchase data and open state. It also has helpers that turn the warehouse, hangar and distance
 * values into display text, and a tag lookup used when trait bonuses are summed.
 */
using GameData.Item;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ItemTrackingData
{
    public string StoreID;
    public string MerchantID;
    public string PortName;
    public int PortID;
    public int FacilityIndex;
    public int WarehouseSpace;
    public int WarehouseMax;
    public int HangarSpace;
    public int HangarMax;
    public float Distance;
    public float TraitBuyOffsetBonus;
    public float TraitSellOffsetBonus;
    public bool IsStoreOpened;// store available because of condition
    public List<string> Arrivalitemconditions;
    public List<string> Departureitemconditions;
    public Sprite PortIconSprite;
    public List<MerchantTag> MerchantTags;
    public TrackingMerchantOffer MerchantOffer;
    public TrackingMerchantPurchaseInterest PurchaseInterest;

    public bool IsContainTag(MerchantTag tag)
    {
        return MerchantTags.Contains(tag);
    }
    public string GetWarehouseSpaceTextFormat()
    {
        // Pads to three digits, so 7 of 120 reads "007 / 120"; the hangar text below pads to two.
        return WarehouseSpace.ToString("D3") + " / " + WarehouseMax.ToString("D3");
    }

    public string GetHangarSpaceTextFormat()
    {
        return HangarSpace.ToString("D2") + " / " + HangarMax.ToString("D2");
    }

    /// <summary>
    /// Above 1000 the value is shown in thousands, and GetDistanceUnit then gives kilometres. For
    /// example, 1534 becomes 1.53 after rounding and "1.5" after f1 formatting, while exactly 1000
    /// stays "1000.0" with the metre unit.
    /// </summary>
    public string GetDistanceTextFormat()
    {
        if (Distance > 1000)
        {
            tmpDistance = (float)Math.Round(Distance / 1000, 2);
        }
        else
        {
            tmpDistance = Distance;
        }
        return tmpDistance.ToString("f1");
    }

    public string GetDistanceUnit()
    {
        if (Distance > 1000)
        {
            return " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometer");
        }
        return " " + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter");
    }

    /// <summary>
    /// Scratch value written only by GetDistanceTextFormat.
    /// </summary>
    private float tmpDistance;
}
