using Fusion;
using System.Runtime.InteropServices;

namespace Projectiles
{
    /// <summary>
    /// Fixed 48-byte network layout; fields added must fit this size.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 48)]
    public struct FighterData_Network : INetworkStruct
    {
        [FieldOffset(0)]
        private int _state; //32 Flags

        /// <summary>
        /// Bits 0 and 1 of _state, matching the projectile flag layout.
        /// </summary>
        public bool IsActive { get => _state.IsBitSet(0); set => _state.SetBit(0, value); }
        public bool IsEliminated { get => _state.IsBitSet(1); set => _state.SetBit(1, value); }
    }
}
