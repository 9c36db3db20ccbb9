/*
 * Packs projectile state into a fixed 68-byte network struct using explicit offsets. It nests
 * HomingData and BeamData. IsActive and IsExploded are bits 0 and 1 of _state, and IsHit is bit 0
 * of the beam's own int. Changing any field means keeping its offsets and the declared Size
 * consistent.
 */
using Fusion;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Projectiles
{
    [StructLayout(LayoutKind.Explicit, Size = 68)]
    public struct ProjectileData_Network : INetworkStruct
    {
        [FieldOffset(0)]
        private int _state; //32 Flags
        [FieldOffset(4)]
        public int FireTick;
        [FieldOffset(8)]
        public byte ProjectileType;
        /// <summary>
        /// The two bytes at offsets 8 and 9 are followed by unused bytes 10 and 11, so the first
        /// Vector3 starts aligned at 12.
        /// </summary>
        [FieldOffset(9)]
        public byte ProjectileDataIndex;
        [FieldOffset(12)]
        public Vector3 FirePosition;
        [FieldOffset(24)]
        public Vector3 FireDirection;
        [FieldOffset(36)]
        public int FireRange;
        [FieldOffset(40)]
        public Vector3 TargetPosition;
        /// <summary>
        /// Homing spans bytes 52 to 59 and Beam spans bytes 60 to 63; bytes 64 to 67 hold no field.
        /// </summary>
        [FieldOffset(52)]
        public HomingData Homing;
        [FieldOffset(60)]
        public BeamData Beam;

        public bool IsActive { get => _state.IsBitSet(0); set => _state.SetBit(0, value); }
        public bool IsExploded { get => _state.IsBitSet(1); set => _state.SetBit(1, value); }

        [StructLayout(LayoutKind.Explicit, Size = BEAM_DATA_SIZE)]
        public struct BeamData : INetworkStruct
        {
            /// <summary>
            /// Fixes the attribute Size above; the single int _isHit fills all four bytes.
            /// </summary>
            const int BEAM_DATA_SIZE = 4;

            [FieldOffset(0)]
            private int _isHit; //32 Flags

            public bool IsHit { get => _isHit.IsBitSet(0); set => _isHit.SetBit(0, value); }
        }

        /// <summary>
        /// The homing target: a ship, and either one of its projectiles or (TargetProjectile -1) a
        /// part at TargetPosition.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 8)]
        public struct HomingData : INetworkStruct
        {
            /// <summary>
            /// TargetShip takes the first four bytes, and TargetProjectile follows at offset 4,
            /// filling the declared 8 bytes.
            /// </summary>
            [FieldOffset(0)]
            public NetworkId TargetShip;
            [FieldOffset(4)]
            public int TargetProjectile;
        }

    }
}
