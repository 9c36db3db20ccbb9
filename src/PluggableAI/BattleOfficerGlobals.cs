/*
 * Declares three [Flags] enums with one bit per member and None as zero; All is ~0, which sets
 * every bit, including unassigned ones.
 */
using System;

namespace PluggableAI
{
    [Flags]
    public enum BattleOfficerActiveStates
    {
        None = 0,
        VIP = 1<<0,
        Captain = 1<<1,
        Navigator = 1<<2,
        Gunner = 1 << 3,
        All = ~0,
    }

    [Flags]
    public enum FiringChainTypes
    {
        None = 0,
        DirectFire = 1<<0,
        Missile = 1<<1,
        Torpedo =1 << 2,
        Mine = 1 << 3,
        All = ~0,
    }
    [Flags]
    public enum ManualControlModes
    {
        None = 0,
        Direction = 1 << 0,
        Turning = 1 << 1,
        Firing = 1 << 2,
        All = ~0,
    }
}
