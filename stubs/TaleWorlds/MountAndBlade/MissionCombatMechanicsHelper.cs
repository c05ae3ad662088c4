// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public static class MissionCombatMechanicsHelper
    {
        public static bool IsCollisionBoneDifferentThanWeaponAttachBone(in AttackCollisionData collisionData, int weaponAttachBoneIndex)
        {
            return collisionData.AttackBoneIndex != -1 && weaponAttachBoneIndex != -1 && weaponAttachBoneIndex != collisionData.AttackBoneIndex;
        }

        public static void GetDefendCollisionResults(Agent attackerAgent, Agent defenderAgent, CombatCollisionResult collisionResult, int attackerWeaponSlotIndex, bool isAlternativeAttack, StrikeType strikeType, Agent.UsageDirection attackDirection, float collisionDistanceOnWeapon, float attackProgress, bool attackIsParried, bool isPassiveUsageHit, bool isHeavyAttack, ref float defenderStunPeriod, ref float attackerStunPeriod, ref bool crushedThrough, ref bool chamber)
        {
            // The stub ignores the agents, weapon and attack and gives fixed stun periods with no
            // crush-through or chamber, unlike the game, which computes them.
            crushedThrough = false;
            chamber = false;
            defenderStunPeriod = attackIsParried ? 0.2f : 0.1f;
            attackerStunPeriod = attackIsParried ? 0.3f : 0.1f;
        }
    }
}
