/*
 * Filters the scored behaviors of lord and bandit parties after each hourly AI tick. Near Castle
 * Black's latitude, parties at war with its faction drop settlement targets across the Wall.
 * Night's Watch parties are kept from most settlement visits, and White Walker parties drop
 * defending enemies and any targets on fording terrain. The score list is rebuilt only when at
 * least one behavior survives.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace ROT.HarmonyPatches.Core;

[HarmonyPatch]
internal class AIThinkPatch
{
	[HarmonyPostfix]
	[HarmonyPatch(typeof(CampaignEventDispatcher), "AiHourlyTick")]
	private static void Patch1(MobileParty party, PartyThinkParams partyThinkParams)
	{
		if (party == null || (!party.IsLordParty && !party.IsBandit))
		{
			return;
		}

		var compatibleBehaviors = new List<(AIBehaviorTuple, float)>();
		// The party's side of the Wall, compared with each target's side below.
		bool isAtNorth = party.Position2D.IsBeyondTheWall();
		bool isAtWar = FactionManager.IsAtWarAgainstFaction(party.MapFaction, ROTSettlements.CastleBlack.MapFaction);
		foreach ((AIBehaviorTuple, float) aibehaviorScore in partyThinkParams.AIBehaviorScores)
		{
			AIBehaviorTuple item = aibehaviorScore.Item1;
			// Cross-Wall filtering applies only when the party is within one average fortification
			// distance of Castle Black along Y.
			if (isAtWar && Math.Abs(party.Position2D.Y - ROTSettlements.CastleBlack.Position2D.Y) < Campaign.AverageDistanceBetweenTwoFortifications)
			{
				bool isBehaviourNorth = item.Party.Position2D.IsBeyondTheWall();
				// A target on the other side is dropped if it is a settlement other than the Wall
				// for a northern party, or other than Castle Black for a southern one, unless the
				// party's faction holds the Wall.
				if (isAtNorth != isBehaviourNorth && item.Party is Settlement settlement && (settlement != ROTSettlements.TheWall && isAtNorth || settlement != ROTSettlements.CastleBlack && !isAtNorth) && ROTSettlements.TheWall.MapFaction != party.MapFaction) continue;
			}

			if (party.MapFaction == ROTKingdoms.NightsWatch)
			{
				if (item.Party is Settlement settlement)
				{
					if (item.AiBehavior == AiBehavior.GoToSettlement)
					{
						// Fist of the First Men and Craster's Keep stay allowed; other settlement
						// visits are dropped for the first 1.5 campaign years, and Hardhome is
						// dropped after that as well.
						if (settlement != ROTSettlements.FistoftheFirstMen && settlement != ROTSettlements.CrastersKeep)
						{
							if (Campaign.Current.CampaignStartTime.ElapsedYearsUntilNow < 1.5)
							{
								continue;
							}
							if (settlement == ROTSettlements.Hardhome) continue;
						}
					}
				}
			}

			if (party.MapFaction == ROTClans.WhiteWalkers)
			{
				if (item.AiBehavior == AiBehavior.DefendSettlement && item.Party is Settlement settlement && FactionManager.IsAtWarAgainstFaction(party.MapFaction, settlement.MapFaction))
					continue;
				if (Campaign.Current.MapSceneWrapper.GetTerrainTypeAtPosition(item.Party.Position2D) == TerrainType.Fording) continue;
			}

			compatibleBehaviors.Add(aibehaviorScore);
		}

		// If every behavior was filtered out, the original scores are left untouched.
		if (compatibleBehaviors.Count > 0)
		{
			// Reset clears the scores, and the survivors are re-added with their original weights.
			partyThinkParams.Reset(party);
			foreach ((AIBehaviorTuple, float) tuple in compatibleBehaviors)
			{
				(AIBehaviorTuple, float) compatibleBehavior = tuple;
				partyThinkParams.AddBehaviorScore(ref compatibleBehavior);
			}
		}
	}
}
