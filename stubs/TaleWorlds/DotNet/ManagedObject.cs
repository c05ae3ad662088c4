// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.DotNet
{
    public abstract class ManagedObject
    {
    }
}
