/*
 * After the game decides whether an attack's collision bone differs from the weapon's attach bone,
 * forces the answer to false whenever the attack's bone index is 20.
 */
using HarmonyLib;
using TaleWorlds.MountAndBlade;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch(typeof(MissionCombatMechanicsHelper), nameof(MissionCombatMechanicsHelper.IsCollisionBoneDifferentThanWeaponAttachBone))]
    public static class IsCollisionBoneDifferentThanWeaponAttachBonePatch
	{
		private static void Postfix(ref bool __result, in AttackCollisionData collisionData, int weaponAttachBoneIndex)
		{
			bool isHeadshot = collisionData.AttackBoneIndex == 20;
			if (isHeadshot)
			{
				__result = false;
			}
		}
	}
}
