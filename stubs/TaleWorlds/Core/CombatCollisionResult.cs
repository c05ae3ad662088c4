// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public enum CombatCollisionResult
    {
        None,
        StrikeAgent,
        Blocked
    }
}
