/*
 * Combinable targeting preferences; Port (64|256) and Stern (256|512) share bit 256, and All sets
 * every bit.
 */
using System;

[Flags]
public enum PreferTargetAngle
{
    None = 0,
    LowestFirePower = 1 << 0,   // 1
    HighestFirePower = 1 << 1,  // 2

    Bow = 1 << 4,               // 16
    Starboard = 1 << 7,         // 128
    Port = 1 << 6 | 1 << 8,     // 320
    Stern = 1 << 8 | 1 << 9,    // 768

    All = ~0
}
