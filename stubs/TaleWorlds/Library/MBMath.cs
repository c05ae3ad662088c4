// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Library
{
    public static class MBMath
    {
        public static bool ApproximatelyEqualsTo(this float f, float comparedValue, float epsilon = 1E-05f)
        {
            return Math.Abs(f - comparedValue) <= epsilon;
        }
    }
}
