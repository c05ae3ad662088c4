// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Core
{
    public static class MBRandom
    {
        private static readonly Random _random = new Random();

        public static float RandomFloat => (float)_random.NextDouble();

        public static float RandomFloatRanged(float minValue, float maxValue)
        {
            return minValue + RandomFloat * (maxValue - minValue);
        }

        public static int RandomInt(int maxValue)
        {
            return maxValue <= 0 ? 0 : _random.Next(maxValue);
        }

        public static int RandomInt(int minValue, int maxValue)
        {
            return maxValue <= minValue ? minValue : _random.Next(minValue, maxValue);
        }
    }
}
