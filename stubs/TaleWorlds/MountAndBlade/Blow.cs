// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public struct Blow
    {
        public BlowWeaponRecord WeaponRecord;
        public Vec3 GlobalPosition;
        public Vec3 Direction;
        public Vec3 SwingDirection;
        public int InflictedDamage;
        public int SelfInflictedDamage;
        public float BaseMagnitude;
        public float DefenderStunPeriod;
        public float AttackerStunPeriod;
        public float AbsorbedByArmor;
        public float MovementSpeedDamageModifier;
        public StrikeType StrikeType;
        public AgentAttackType AttackType;
        public BlowFlags BlowFlag;
        public int OwnerId;
        public int BoneIndex;
        public BoneBodyPartType VictimBodyPart;
        public DamageTypes DamageType;
        public bool NoIgnore;
        public bool DamageCalculated;
        public bool IsFallDamage;

        public Blow(int ownerId)
        {
            this = default(Blow);
            OwnerId = ownerId;
        }
    }
}
