/*
 * Makes each caravan's owner its effective scout, and gives every newly created ransom broker a
 * high Scouting skill.
 */
using HarmonyLib;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch]
internal class CaravanPatches
{
	[HarmonyPostfix]
	[HarmonyPatch(typeof(MobileParty), "EffectiveScout", MethodType.Getter)]
	private static void patch1(MobileParty __instance, ref Hero __result)
	{
		if (__instance.IsCaravan)
		{
			// The result is the caravan's owner hero, or null when the caravan has no component or
			// no owner.
			__result = __instance.CaravanPartyComponent?.Owner;
		}
	}

	[HarmonyPostfix]
	[HarmonyPatch(typeof(HeroCreator), nameof(HeroCreator.CreateHeroAtOccupation))]
	private static void patch2(Hero __result, Occupation neededOccupation, Settlement forcedHomeSettlement)
	{
		if (neededOccupation != Occupation.RansomBroker)
		{
			return;
		}

		// Ransom brokers get a random Scouting value starting at 250, replacing whatever value
		// generation gave them.
		__result.SetSkillValue(DefaultSkills.Scouting, MBRandom.RandomInt(250, 300));
	}
}
