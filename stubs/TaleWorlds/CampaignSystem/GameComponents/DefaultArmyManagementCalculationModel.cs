// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    /// <summary>
    /// Costs, cohesion and scores are fixed numbers here, whereas the game's model derives them
    /// from parties, relations and army size; for example, CalculateTotalInfluenceCost with
    /// percentage 50 gives 20 * 50 / 100 = 10.
    /// </summary>
    public class DefaultArmyManagementCalculationModel : ArmyManagementCalculationModel
    {
        public override int InfluenceValuePerGold => 40;

        public override int AverageCallToArmyCost => 20;

        public override int CohesionThresholdForDispersion => 10;

        public override ExplainedNumber CalculateDailyCohesionChange(Army army, bool includeDescriptions = false)
        {
            return new ExplainedNumber(-2f);
        }

        public override int CalculateNewCohesion(Army army, PartyBase newParty, int calculatedCohesion, int sign)
        {
            return calculatedCohesion;
        }

        public override int CalculatePartyInfluenceCost(MobileParty armyLeaderParty, MobileParty party)
        {
            return AverageCallToArmyCost;
        }

        public override int CalculateTotalInfluenceCost(Army army, float percentage)
        {
            return (int)(AverageCallToArmyCost * percentage / 100f);
        }

        public override bool CheckPartyEligibility(MobileParty party)
        {
            return party != null;
        }

        public override float DailyBeingAtArmyInfluenceAward(MobileParty armyMemberParty)
        {
            return 0.1f;
        }

        public override int GetCohesionBoostGoldCost(Army army, float percentageToBoost = 100)
        {
            return (int)(percentageToBoost * 10f);
        }

        public override int GetCohesionBoostInfluenceCost(Army army, int percentageToBoost = 100)
        {
            return percentageToBoost;
        }

        // The lords' parties of the leader's faction that are in no army.
        public override List<MobileParty> GetMobilePartiesToCallToArmy(MobileParty leaderParty)
        {
            return MobileParty.All.Where(p => p != leaderParty && p.IsLordParty && !p.IsMainParty && p.Army == null && p.MapFaction == leaderParty.MapFaction && CheckPartyEligibility(p)).ToList();
        }

        public override int GetPartyRelation(Hero hero)
        {
            return 0;
        }

        public override float GetPartySizeScore(MobileParty party)
        {
            return 1f;
        }

        public override int GetPartyStrength(PartyBase party)
        {
            return 1;
        }
    }
}
