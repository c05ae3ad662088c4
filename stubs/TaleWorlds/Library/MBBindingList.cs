// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.ObjectModel;

namespace TaleWorlds.Library
{
    public class MBBindingList<T> : Collection<T>
    {
    }
}
