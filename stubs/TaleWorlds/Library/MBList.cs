// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.Library
{
    public class MBList<T> : MBReadOnlyList<T>
    {
        public MBList()
        {
        }

        public MBList(IEnumerable<T> collection)
            : base(collection)
        {
        }
    }
}
