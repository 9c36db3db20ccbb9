/*
 * Rarity tiers with Legendary first at 0 and Common last at 4.
 */
using UnityEngine;

namespace GameData.Item
{
    public enum ItemRarities
    {
        Legendary, Rare, Outstanding, Uncommon, Common
    }
}
