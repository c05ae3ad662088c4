// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    [System.Flags]
    public enum CombatHitResultFlags
    {
        NoneHit = 0,
        NormalHit = 1
    }
}
