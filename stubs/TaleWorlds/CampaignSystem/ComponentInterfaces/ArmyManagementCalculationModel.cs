// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class ArmyManagementCalculationModel : GameModel
    {
        public abstract int InfluenceValuePerGold { get; }
        public abstract int AverageCallToArmyCost { get; }
        public abstract int CohesionThresholdForDispersion { get; }
        public abstract ExplainedNumber CalculateDailyCohesionChange(Army army, bool includeDescriptions = false);
        public abstract int CalculateNewCohesion(Army army, PartyBase newParty, int calculatedCohesion, int sign);
        public abstract int CalculatePartyInfluenceCost(MobileParty armyLeaderParty, MobileParty party);
        public abstract int CalculateTotalInfluenceCost(Army army, float percentage);
        public abstract bool CheckPartyEligibility(MobileParty party);
        public abstract float DailyBeingAtArmyInfluenceAward(MobileParty armyMemberParty);
        public abstract int GetCohesionBoostGoldCost(Army army, float percentageToBoost = 100);
        public abstract int GetCohesionBoostInfluenceCost(Army army, int percentageToBoost = 100);
        public abstract List<MobileParty> GetMobilePartiesToCallToArmy(MobileParty leaderParty);
        public abstract int GetPartyRelation(Hero hero);
        public abstract float GetPartySizeScore(MobileParty party);
        public abstract int GetPartyStrength(PartyBase party);
    }
}
