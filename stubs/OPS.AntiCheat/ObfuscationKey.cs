// Stand-in for OPS.AntiCheat's protected fields: the random keys that each new protected value
// hides its second copy with.
using System;

namespace OPS.AntiCheat.Field
{
    internal static class ObfuscationKey
    {
        internal static int NextInt32()
        {
            return Random.Shared.Next(int.MinValue, int.MaxValue);
        }

        internal static long NextInt64()
        {
            return Random.Shared.NextInt64(long.MinValue, long.MaxValue);
        }
    }
}
