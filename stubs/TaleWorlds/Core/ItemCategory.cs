// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public sealed class ItemCategory : MBObjectBase
    {
    }
}
