/*
 * A networked match-settings struct with an explicit 36-byte layout, each field at a multiple-of-4
 * offset. The Range attributes bound ships, rounds and cost in the Unity inspector. Default gives
 * one ship, one round, cost 3, obstruction on and both skills on.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Fusion;

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 36)]
public struct PVPGameSettings : INetworkStruct
{
    [FieldOffset(0)]
    public byte mode;

    [FieldOffset(4)]
    public byte mapId;

    [FieldOffset(8), Range(MIN_SHIPS, MAX_SHIPS)]
    public byte numShips;

    public const byte MIN_SHIPS = 1, MAX_SHIPS = 3;

    [FieldOffset(12)]
    public bool obstruction;

    [FieldOffset(16), Range(MIN_ROUNDS, MAX_ROUNDS)]
    public byte numRounds;

    public const byte MIN_ROUNDS = 1, MAX_ROUNDS = 3;

    [FieldOffset(20), Range(MIN_COST, MAX_COST)]
    public byte maximumCost;

    public const byte MIN_COST = 0, MAX_COST = 3;

    [FieldOffset(24)]
    public byte pvpGameMode;

    [FieldOffset(28)]
    public bool passiveSkill;

    /// <summary>
    /// This is the last field, at offset 32, so the struct ends within the declared Size of 36.
    /// </summary>
    [FieldOffset(32)]
    public bool activeSkill;

    public static PVPGameSettings Default => new PVPGameSettings { mode = 0, mapId = 0, numShips = 1, obstruction = true, numRounds = 1, maximumCost = 3, pvpGameMode = 0, passiveSkill = true, activeSkill = true };
}
