// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.MountAndBlade.View
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultViewAttribute : Attribute
    {
    }
}
