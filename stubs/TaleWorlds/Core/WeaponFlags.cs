// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.Core
{
    [Flags]
    public enum WeaponFlags : ulong
    {
        MeleeWeapon = 0x1,
        RangedWeapon = 0x2,
        CanPenetrateShield = 0x8000,
        MultiplePenetration = 0x10000,
        CanKnockDown = 0x1000000000,
        AffectsArea = 0x20000000,
        CanCrushThrough = 0x4000000000
    }
}
