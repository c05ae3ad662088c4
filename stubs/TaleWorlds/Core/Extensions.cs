// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaleWorlds.Core
{
    public static class Extensions
    {
        public static T GetRandomElement<T>(this IReadOnlyList<T> list)
        {
            return list.Count == 0 ? default : list[MBRandom.RandomInt(list.Count)];
        }

        public static T GetRandomElementInefficiently<T>(this IEnumerable<T> source)
        {
            return source.ToList().GetRandomElement();
        }

        public static T GetRandomElementWithPredicate<T>(this IReadOnlyList<T> list, Func<T, bool> predicate)
        {
            return list.Where(predicate).ToList().GetRandomElement();
        }

        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        public static bool HasAnyFlag(this WeaponFlags flags, WeaponFlags flagsToCheck)
        {
            return (flags & flagsToCheck) != 0;
        }
    }
}
