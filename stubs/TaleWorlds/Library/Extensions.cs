// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;

namespace TaleWorlds.Library
{
    public static class Extensions
    {
        public static float NextFloat(this Random random)
        {
            return (float)random.NextDouble();
        }

        public static MBList<T> ToMBList<T>(this IEnumerable<T> source)
        {
            return new MBList<T>(source);
        }
    }
}
