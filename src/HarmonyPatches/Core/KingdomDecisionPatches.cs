/*
 * Strongly favors ruling clans in two kingdom decisions. In king selection, the ruling clan's
 * merit is multiplied by 999 when it is still eligible to rule. For King's Landing claims, a
 * candidate clan that rules its own kingdom gets the same boost.
 */
using HarmonyLib;
using ROT.Misc;
using SandBox.View.Missions;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Election;
using TaleWorlds.Core;
using TaleWorlds.Engine;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch]
internal class KingdomDecisionPatches
{
	[HarmonyPostfix]
	[HarmonyPatch(typeof(KingSelectionKingdomDecision), "CalculateMeritOfOutcomeForClan")]
	private static void patch1(KingSelectionKingdomDecision __instance, ref float __result, Clan clan, DecisionOutcome candidateOutcome)
	{
		if (clan != __instance.Kingdom.RulingClan || __instance.Kingdom.RulingClan.Leader == null) return;
		if (!Campaign.Current.Models.DiplomacyModel.IsClanEligibleToBecomeRuler(__instance.Kingdom.RulingClan))
		{
			return;
		}

		// For example, a merit of 2.5 becomes 2497.5.
		__result *= 999;
	}

	[HarmonyPostfix]
	[HarmonyPatch(typeof(SettlementClaimantDecision), "CalculateMeritOfOutcome")]
	private static void patch2(SettlementClaimantDecision __instance, ref float __result, DecisionOutcome candidateOutcome)
	{
		if (__instance.Settlement != ROTSettlements.KingsLanding) return;
		var clanAsDecisionOutcome = (SettlementClaimantDecision.ClanAsDecisionOutcome)candidateOutcome;
		var clan = clanAsDecisionOutcome.Clan;
		// The boost applies when the candidate clan is the ruling clan of its own kingdom.
		if (clan == clan.Kingdom.RulingClan)
		{
			__result *= 999;
		}
	}
}
