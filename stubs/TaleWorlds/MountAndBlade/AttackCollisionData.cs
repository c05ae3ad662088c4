// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public struct AttackCollisionData
    {
        public bool AttackBlockedWithShield;
        public bool CorrectSideShieldBlock;
        public bool IsAlternativeAttack;
        public bool IsColliderAgent;
        public bool CollidedWithShieldOnBack;
        public bool IsMissile;
        public bool MissileBlockedWithWeapon;
        public bool MissileHasPhysics;
        public bool EntityExists;
        public bool ThrustTipHit;
        public bool MissileGoneUnderWater;
        public bool MissileGoneOutOfBorder;
        public CombatCollisionResult CollisionResult;
        public int AffectorWeaponSlotOrMissileIndex;
        public int StrikeType;
        public int DamageType;
        public int CollisionBoneIndex;
        public BoneBodyPartType VictimHitBodyPart;
        public int AttackBoneIndex;
        public Agent.UsageDirection AttackDirection;
        public int PhysicsMaterialIndex;
        public CombatHitResultFlags CollisionHitResultFlags;
        public float AttackProgress;
        public float CollisionDistanceOnWeapon;
        public float AttackerStunPeriod;
        public float DefenderStunPeriod;
        public float MissileTotalDamage;
        public float MissileStartingBaseSpeed;
        public float ChargeVelocity;
        public float FallSpeed;
        public Vec3 WeaponRotUp;
        public Vec3 WeaponBlowDir;
        public Vec3 CollisionGlobalPosition;
        public Vec3 MissileVelocity;
        public Vec3 MissileStartingPosition;
        public Vec3 VictimAgentCurVelocity;
        public Vec3 CollisionGlobalNormal;
        public int InflictedDamage;
        public int AbsorbedByArmor;
        public int SelfInflictedDamage;
        public float BaseMagnitude;
        public float MovementSpeedDamageModifier;

        public bool IsFallDamage => FallSpeed > 0f;

        public static AttackCollisionData GetAttackCollisionDataForDebugPurpose(bool _attackBlockedWithShield, bool _correctSideShieldBlock, bool _isAlternativeAttack, bool _isColliderAgent, bool _collidedWithShieldOnBack, bool _isMissile, bool _isMissileBlockedWithWeapon, bool _missileHasPhysics, bool _entityExists, bool _thrustTipHit, bool _missileGoneUnderWater, bool _missileGoneOutOfBorder, CombatCollisionResult collisionResult, int affectorWeaponSlotOrMissileIndex, int StrikeType, int DamageType, int CollisionBoneIndex, BoneBodyPartType VictimHitBodyPart, int AttackBoneIndex, Agent.UsageDirection AttackDirection, int PhysicsMaterialIndex, CombatHitResultFlags CollisionHitResultFlags, float AttackProgress, float CollisionDistanceOnWeapon, float AttackerStunPeriod, float DefenderStunPeriod, float MissileTotalDamage, float MissileInitialSpeed, float ChargeVelocity, float FallSpeed, Vec3 WeaponRotUp, Vec3 _weaponBlowDir, Vec3 CollisionGlobalPosition, Vec3 MissileVelocity, Vec3 MissileStartingPosition, Vec3 VictimAgentCurVelocity, Vec3 GroundNormal)
        {
            return new AttackCollisionData
            {
                AttackBlockedWithShield = _attackBlockedWithShield,
                CorrectSideShieldBlock = _correctSideShieldBlock,
                IsAlternativeAttack = _isAlternativeAttack,
                IsColliderAgent = _isColliderAgent,
                CollidedWithShieldOnBack = _collidedWithShieldOnBack,
                IsMissile = _isMissile,
                MissileBlockedWithWeapon = _isMissileBlockedWithWeapon,
                MissileHasPhysics = _missileHasPhysics,
                EntityExists = _entityExists,
                ThrustTipHit = _thrustTipHit,
                MissileGoneUnderWater = _missileGoneUnderWater,
                MissileGoneOutOfBorder = _missileGoneOutOfBorder,
                CollisionResult = collisionResult,
                AffectorWeaponSlotOrMissileIndex = affectorWeaponSlotOrMissileIndex,
                StrikeType = StrikeType,
                DamageType = DamageType,
                CollisionBoneIndex = CollisionBoneIndex,
                VictimHitBodyPart = VictimHitBodyPart,
                AttackBoneIndex = AttackBoneIndex,
                AttackDirection = AttackDirection,
                PhysicsMaterialIndex = PhysicsMaterialIndex,
                CollisionHitResultFlags = CollisionHitResultFlags,
                AttackProgress = AttackProgress,
                CollisionDistanceOnWeapon = CollisionDistanceOnWeapon,
                AttackerStunPeriod = AttackerStunPeriod,
                DefenderStunPeriod = DefenderStunPeriod,
                MissileTotalDamage = MissileTotalDamage,
                MissileStartingBaseSpeed = MissileInitialSpeed,
                ChargeVelocity = ChargeVelocity,
                FallSpeed = FallSpeed,
                WeaponRotUp = WeaponRotUp,
                WeaponBlowDir = _weaponBlowDir,
                CollisionGlobalPosition = CollisionGlobalPosition,
                MissileVelocity = MissileVelocity,
                MissileStartingPosition = MissileStartingPosition,
                VictimAgentCurVelocity = VictimAgentCurVelocity,
                CollisionGlobalNormal = GroundNormal
            };
        }
    }
}
