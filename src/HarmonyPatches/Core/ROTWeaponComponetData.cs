/*
 * Gives three melee weapons, named by item id, extra crushing, area and piercing behavior by
 * patching weapon construction and several melee collision steps. A constructor prefix adds weapon
 * flags by item id. A postfix on DecideWeaponCollisionReaction forces a Stuck reaction for blows
 * whose weapon has MultiplePenetration and records the reaction in a static field. The
 * MeleeHitCallback postfix reads that field to restore Stuck and scales the momentum left by the
 * share of damage that got past armor. A separate postfix forces crush-through when the same three
 * weapons are defended against.
 */
using HarmonyLib;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch]
    public class ROTWeaponComponetData
    {
        /// <summary>
        /// Shared by patch2 and patch3, it holds the reaction from the latest
        /// DecideWeaponCollisionReaction call. It is a single value for the whole game, not one per
        /// attacker or per hit.
        /// </summary>
        private static MeleeCollisionReaction meleeCollisionReaction;

        [HarmonyPrefix]
        [HarmonyPatch(typeof(WeaponComponentData), MethodType.Constructor, typeof(ItemObject), typeof(WeaponClass), typeof(WeaponFlags))]
        public static void patch1(ItemObject item, ref WeaponFlags weaponFlags)
        {
            // This runs before the constructor body, so the extra flags on the ref parameter end
            // up in the built component. Item ids must match exactly, and every other item passes
            // through unchanged.
            if (item.StringId == "giant_club")
            {
                weaponFlags |= WeaponFlags.CanCrushThrough;
                weaponFlags |= WeaponFlags.AffectsArea;
                weaponFlags |= WeaponFlags.CanKnockDown;
                weaponFlags |= WeaponFlags.CanPenetrateShield;
                weaponFlags |= WeaponFlags.MultiplePenetration;
            }
            if (item.StringId == "ice_spear" || item.StringId == "nightking_blade")
            {
                weaponFlags |= WeaponFlags.MultiplePenetration;
            }
        }
    

        [HarmonyPostfix]
        [HarmonyPatch(typeof(Mission), "DecideWeaponCollisionReaction")]
        private static void patch2(Mission __instance, Blow registeredBlow, ref AttackCollisionData collisionData, Agent attacker, Agent defender, bool isFatalHit, bool isShruggedOff, ref MeleeCollisionReaction colReaction)
        {
            // The reaction is recorded on every call, so patch3 always compares against the latest
            // decision. The check below reads the flag from the blow's weapon record, so any
            // weapon carrying MultiplePenetration gets Stuck, not only the three ids above.
            meleeCollisionReaction = colReaction;
            if (registeredBlow.WeaponRecord.WeaponFlags.HasAnyFlag(WeaponFlags.MultiplePenetration))
            {
                colReaction = MeleeCollisionReaction.Stuck;
                meleeCollisionReaction = MeleeCollisionReaction.Stuck;
            }
        }

        /// <summary>
        /// Keeps the momentum the blow came in with, which the game clears on a Stuck reaction.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(Mission), "MeleeHitCallback")]
        private static void patch3Prefix(ref float inOutMomentumRemaining, out float __state)
        {
            // __state hands the momentum from before the call to the postfix, because the original
            // method may rewrite this ref argument.
            __state = inOutMomentumRemaining;
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(Mission), "MeleeHitCallback")]
        private static void patch3(ref AttackCollisionData collisionData, Agent attacker, Agent victim, GameEntity realHitEntity, ref float inOutMomentumRemaining, ref MeleeCollisionReaction colReaction, CrushThroughState crushThroughState, Vec3 blowDir, Vec3 swingDir, ref HitParticleResultData hitParticleResultData, bool crushedThroughWithoutAgentCollision, float __state)
        {
            // This only acts when the recorded reaction was Stuck and something changed it
            // afterwards. Every other combination is left alone.
            if (meleeCollisionReaction != colReaction && meleeCollisionReaction == MeleeCollisionReaction.Stuck)
            {
                colReaction = MeleeCollisionReaction.Stuck;
            }

            int inflictedAndArmor = collisionData.InflictedDamage + collisionData.AbsorbedByArmor;
            // The check for at least 1 keeps the division below from dividing by zero. The flag is
            // read from the wielded item's first weapon component, and a missing item or component
            // makes the comparison with true come out false.
            bool hasMultiplePenetration = (inflictedAndArmor >= 1) && attacker.WieldedWeapon.Item?.Weapons?.FirstOrDefault()?.WeaponFlags.HasFlag(WeaponFlags.MultiplePenetration) == true;
            if (hasMultiplePenetration)
            {
                // Example: 60 inflicted and 40 absorbed give 0.6, so an incoming momentum of 1.0
                // becomes 1.0 * 0.6 * 0.8 = 0.48. A hit that armor absorbs fully gives 0.
                float damagePercentage = (float)collisionData.InflictedDamage / inflictedAndArmor;
                // Momentum left for further targets is the incoming one scaled by 0.75 * 0.8 = 0.6,
                // so it always shrinks and drops more against armor.
                inOutMomentumRemaining = __state * damagePercentage * 0.8f;
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(MissionCombatMechanicsHelper), "GetDefendCollisionResults")]
        private static void patch4(Agent attackerAgent, Agent defenderAgent, CombatCollisionResult collisionResult, int attackerWeaponSlotIndex, bool isAlternativeAttack, StrikeType strikeType, Agent.UsageDirection attackDirection, float collisionDistanceOnWeapon, float attackProgress, bool attackIsParried, bool isPassiveUsageHit, bool isHeavyAttack, ref float defenderStunPeriod, ref float attackerStunPeriod, ref bool crushedThrough, ref bool chamber)
        {
            MissionWeapon missionWeapon = ((attackerWeaponSlotIndex >= 0) ? attackerAgent.Equipment[attackerWeaponSlotIndex] : MissionWeapon.Invalid);
            ItemObject itemObject = missionWeapon.Item;
            // A negative slot index gives MissionWeapon.Invalid, whose item id is null and matches
            // no entry. A listed weapon forces crush-through whether or not the attack was
            // parried.
            if (_crushThroughWeapons.Contains(itemObject?.StringId))
            {
                crushedThrough = true;
            }
        }

        private static readonly string[] _crushThroughWeapons = new[]
        {
            "giant_club",
            "ice_spear",
            "nightking_blade",
        };
    }
}
