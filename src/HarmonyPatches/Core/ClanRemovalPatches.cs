/*
 * Stops any clan from being discontinued, and gives kingdomless clans a join-kingdom score of
 * 100,000,000.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.GameComponents;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch(typeof(FactionDiscontinuationCampaignBehavior), "CanClanBeDiscontinued")]
internal class ClanRemovalPatches
{
	[HarmonyPostfix]
	private static void Postfix(ref bool __result)
	{
		__result = false;
	}
}

[HarmonyPatch(typeof(DefaultDiplomacyModel), "GetScoreOfClanToJoinKingdom")]
internal class ClanScorePatches
{
	[HarmonyPostfix]
	public static void Postfix(ref float __result, Clan clan)
	{
		// Only clans without a kingdom get the boost; the others keep the score the model
		// computed.
		if (clan.Kingdom == null) __result = 100000000;
	}
}
