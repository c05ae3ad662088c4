// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.Core
{
    public class ActionIndexCache
    {
        private static readonly Dictionary<string, ActionIndexCache> _cache = new Dictionary<string, ActionIndexCache>();

        private ActionIndexCache(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }

        public int Index { get; }

        public static ActionIndexCache Create(string actName)
        {
            if (!_cache.TryGetValue(actName, out ActionIndexCache cache))
            {
                // Indices here simply count new names from 0, unlike the engine, which reads them
                // from its action table.
                cache = new ActionIndexCache(actName, _cache.Count);
                _cache[actName] = cache;
            }
            return cache;
        }
    }
}
