// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Engine
{
    [Flags]
    public enum BodyFlags : uint
    {
        None = 0,
        OnlyCollideWithRaycast = 1
    }
}
