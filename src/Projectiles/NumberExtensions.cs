/*
 * Bit flag helpers for byte and int. They test a bit, or set or clear it, either on the caller's
 * variable through a ref extension or on a copy that is only returned.
 */
namespace Projectiles
{
    public static class NumberExtensions
    {
        public static bool IsBitSet(this byte flags, int bit)
        {
            // A bit counts as set when masking with 1 << bit leaves that same mask; for a byte,
            // bit 8 or higher gives a mask the byte cannot hold, so the result is false.
            return (flags & (1 << bit)) == (1 << bit);
        }

        public static byte SetBit(this ref byte flags, int bit, bool value)
        {
            if (value)
            {
                // Changes the caller's variable and returns the new value; flags 5 with bit 1 set
                // to true becomes 7.
                return flags |= (byte)(1 << bit);
            }

            return flags &= (byte)~(1 << bit);
        }

        public static byte SetBitNoRef(this byte flags, int bit, bool value)
        {
            if (value)
            {
                // Changes only the local copy, so callers must use the returned value.
                return flags |= (byte)(1 << bit);
            }

            return flags &= (byte)~(1 << bit);
        }

        public static bool IsBitSet(this int flags, int bit)
        {
            // For an int, C# uses only the low five bits of the shift count, so bit 32 tests bit
            // 0.
            return (flags & (1 << bit)) == (1 << bit);
        }

        public static int SetBit(this ref int flags, int bit, bool value)
        {
            if (value)
            {
                return flags |= 1 << bit;
            }

            return flags &= ~(1 << bit);
        }

        public static int SetBitNoRef(this int flags, int bit, bool value)
        {
            if (value)
            {
                return flags |= 1 << bit;
            }

            return flags &= ~(1 << bit);
        }
    }
}
