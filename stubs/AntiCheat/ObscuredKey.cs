// Working replacement for Anti-Cheat Toolkit's ObscuredTypes: the source of the random keys
// the obscured values are XOR-ed with.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKey
    {
        // System.Random, not the engine's Random, so obscuring never shifts the game's own
        // random sequence.
        internal static int NextInt()
        {
            return Random.Shared.Next(int.MinValue, int.MaxValue);
        }

        internal static long NextLong()
        {
            return Random.Shared.NextInt64(long.MinValue, long.MaxValue);
        }
    }
}
