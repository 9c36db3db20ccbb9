/*
 * Network-serializable lobby slot, a team index and slot index laid out explicitly in eight bytes;
 * -1/-1 is Default.
 */
using System.Runtime.InteropServices;
using Fusion;
using UnityEngine;

[System.Serializable]
[StructLayout(LayoutKind.Explicit, Size = 8)]
public struct PVPPosition : INetworkStruct
{
    [FieldOffset(0)]public sbyte teamIndex;
    [FieldOffset(4)]public sbyte slotIndex;
    public static PVPPosition Default {
        get{
            return new PVPPosition{teamIndex = -1, slotIndex = -1};
        }
    }
    public override string ToString()
    {
        return "team : " + teamIndex + " slot : " + slotIndex;
    }
}
