/*
 * Item kinds; Airframe is 10, Officer 11, Valuable 12, Unknown 99, and RARE_CARD follows as 100.
 */
using UnityEngine;

namespace GameData.Item
{
    public enum ItemTypes
    {
        Currency, KeyItem, Literature, Consumable, ShipPart, Component, Material, Resource, Goods, Permit, Valuable = 12, Airframe = 10, Officer = 11,
        Unknown=99, RARE_CARD
    }
}
