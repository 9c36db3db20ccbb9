/*
 * Packs fighter state into a fixed 48-byte network struct with explicit offsets. IsActive and
 * IsEliminated are bits 0 and 1 of _state.
 */
using Fusion;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Projectiles
{
    [StructLayout(LayoutKind.Explicit, Size = 48)]
    public struct FighterData_Network : INetworkStruct
    {
        [FieldOffset(0)]
        private int _state; //32 Flags
        [FieldOffset(4)]
        public int FireTick;
        [FieldOffset(8)]
        public byte FighterDataIndex;
        /// <summary>
        /// Bytes 9 to 11 hold no field. Each Vector3 takes 12 bytes, so the three vectors from
        /// offset 12 fill the declared 48 bytes exactly.
        /// </summary>
        [FieldOffset(12)]
        public Vector3 Position;
        [FieldOffset(24)]
        public Vector3 Direction;
        [FieldOffset(36)]
        public Vector3 Velocity;

        public bool IsActive { get => _state.IsBitSet(0); set => _state.SetBit(0, value); }
        public bool IsEliminated { get => _state.IsBitSet(1); set => _state.SetBit(1, value); }
    }
}
