// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public enum OrderType
    {
        Charge,
        StandYourGround,
        FollowMe,
        Retreat
    }
}
