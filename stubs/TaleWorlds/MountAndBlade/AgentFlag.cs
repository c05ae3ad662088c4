// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.MountAndBlade
{
    [Flags]
    public enum AgentFlag : uint
    {
        None = 0,
        Mountable = 1,
        CanJump = 2,
        CanRear = 4,
        CanAttack = 8,
        CanDefend = 16,
        RunsAwayWhenHit = 32,
        CanCharge = 64,
        CanBeCharged = 128,
        CanClimbLadders = 256,
        CanBeInGroup = 512,
        CanSprint = 1024,
        IsHumanoid = 2048,
        CanGetScared = 4096,
        CanRide = 8192,
        CanWieldWeapon = 16384,
        CanCrouch = 32768,
        CanGetAlarmed = 65536,
        CanWander = 131072,
        CanKick = 524288,
        CanRetreat = 1048576,
        MoveAsHerd = 2097152,
        MoveForwardOnly = 4194304,
        IsUnique = 8388608,
        CanUseAllBowsMounted = 16777216,
        CanReloadAllXBowsMounted = 33554432,
        CanDeflectArrowsWith2HSword = 67108864
    }
}
