// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public struct KillingBlow
    {
        public int OwnerId;
        public DamageTypes DamageType;
        public int InflictedDamage;
        public Vec3 BlowPosition;
        public bool IsValid;

        public KillingBlow(Blow blow)
        {
            OwnerId = blow.OwnerId;
            DamageType = blow.DamageType;
            InflictedDamage = blow.InflictedDamage;
            BlowPosition = blow.GlobalPosition;
            IsValid = true;
        }
    }
}
