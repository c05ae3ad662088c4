// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.Library
{
    public class MBReadOnlyList<T> : List<T>
    {
        public MBReadOnlyList()
        {
        }

        public MBReadOnlyList(IEnumerable<T> collection)
            : base(collection)
        {
        }
    }
}
