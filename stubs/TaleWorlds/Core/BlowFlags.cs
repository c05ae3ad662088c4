// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    [System.Flags]
    public enum BlowFlags
    {
        None = 0,
        KnockBack = 1,
        KnockDown = 2
    }
}
