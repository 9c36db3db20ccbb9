/*
 * Part categories, Weapon 0 through Decoration 8; Weapon is the default.
 */
using UnityEngine;

public enum PartTypes
{
    Weapon,
    PowerPlant,
    Storage,
    Command,
    Engine,
    Protection,
    Utility,
    RiderBay,
    Decoration,
}
