/*
 * Shared, mutable gameplay limits for fall height and collision count.
 */
using UnityEngine;

namespace CannonRun
{
    public static class BalancingValues
    {
        public static float MaxFallHeight = 10f;
        public static int MaxNumCollision = 1;
    }
}
