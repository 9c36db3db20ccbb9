/*
 * ObstacleFlags gives each obstacle kind a single bit so kinds can be combined; WeaponFirePower
 * pairs a weapon part with its fire-power percentage.
 */
using PluggableAI;
using System;
using UnityEngine;

[Flags]
public enum ObstacleFlags
{
    None = 0,
    AlliesShips = 1 << 0,
    HostileShips = 1 << 1,
    OtherShip = 1 << 2,
    Fighters = 1 << 3,
    Mines = 1 << 4,
    Torpedoes = 1 << 5,
    All = ~0
}

[Serializable]
public struct WeaponFirePower
{
    public WeaponPart Part;
    public float FirePowerPercent;
}
