/*
 * Takes the wrapped model's results for every army calculation and changes only the list of
 * parties a leader calls to an army. While the player is enlisted and the calling leader's army is
 * a besieger, the party the player serves in is taken out of that list. Calls from its own leader
 * are left alone. Every other member just forwards to the wrapped model. When no previous model is
 * given, the default game model is used instead.
 */
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Party;

namespace ROT.Models
{
    /// <summary>
    /// Keeps the party the player is enlisted in from being called into another lord's besieging army.
    /// </summary>
    internal class ROTArmyManagementCalculationModel(ArmyManagementCalculationModel previousModel) : ArmyManagementCalculationModel
    {
        /// <summary>
        /// The fallback keeps every forwarding call from dereferencing null.
        /// </summary>
        private readonly ArmyManagementCalculationModel _previousModel = previousModel ?? new DefaultArmyManagementCalculationModel();

        public override int InfluenceValuePerGold => _previousModel.InfluenceValuePerGold;

        public override int AverageCallToArmyCost => _previousModel.AverageCallToArmyCost;

        public override int CohesionThresholdForDispersion => _previousModel.CohesionThresholdForDispersion;

        public override ExplainedNumber CalculateDailyCohesionChange(Army army, bool includeDescriptions = false)
        {
            return _previousModel.CalculateDailyCohesionChange(army, includeDescriptions);
        }

        public override int CalculateNewCohesion(Army army, PartyBase newParty, int calculatedCohesion, int sign)
        {
            return _previousModel.CalculateNewCohesion(army, newParty, calculatedCohesion, sign);
        }

        public override int CalculatePartyInfluenceCost(MobileParty armyLeaderParty, MobileParty party)
        {
            return _previousModel.CalculatePartyInfluenceCost(armyLeaderParty, party);
        }

        public override int CalculateTotalInfluenceCost(Army army, float percentage)
        {
            return _previousModel.CalculateTotalInfluenceCost(army, percentage);
        }

        public override bool CheckPartyEligibility(MobileParty party)
        {
            return _previousModel.CheckPartyEligibility(party);
        }

        public override float DailyBeingAtArmyInfluenceAward(MobileParty armyMemberParty)
        {
            return _previousModel.DailyBeingAtArmyInfluenceAward(armyMemberParty);
        }

        public override int GetCohesionBoostGoldCost(Army army, float percentageToBoost = 100)
        {
            return _previousModel.GetCohesionBoostGoldCost(army, percentageToBoost);
        }

        public override int GetCohesionBoostInfluenceCost(Army army, int percentageToBoost = 100)
        {
            return _previousModel.GetCohesionBoostInfluenceCost(army, percentageToBoost);
        }

        public override List<MobileParty> GetMobilePartiesToCallToArmy(MobileParty leaderParty)
        {
            // The wrapped model's list is filtered in place and returned, not copied.
            List<MobileParty> mobileParties = _previousModel.GetMobilePartiesToCallToArmy(leaderParty);

            // Outside enlistment there is no party to protect, so the list passes through
            // unchanged.
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
            {
                return mobileParties;
            }

            // A null leader party or army yields a null army type, which is not Besieger, so those
            // calls also return the list unchanged.
            if (leaderParty?.Army?.ArmyType != Army.ArmyTypes.Besieger)
            {
                return mobileParties;
            }

            // Walks backward so that RemoveAt cannot shift entries the loop has not visited yet.
            for (int i = mobileParties.Count - 1; i >= 0; i--)
            {
                // Skips null entries, parties with no leader hero and the calling leader's own
                // party. The enlisted party is therefore kept when its lord is the one forming the
                // siege army.
                if (mobileParties[i]?.LeaderHero == null || (mobileParties[i]?.LeaderHero?.Equals(leaderParty?.LeaderHero) ?? true))
                {
                    continue;
                }

                // A reference comparison with the enlisted party. Since that party can appear at
                // most once, the loop stops after the first removal.
                if (mobileParties[i] == SubModule.EnlistmentBehavior.EnlistedParty)
                {
                    mobileParties.RemoveAt(i);
                    break;
                }
            }


            return mobileParties;
        }

        public override int GetPartyRelation(Hero hero)
        {
            return _previousModel.GetPartyRelation(hero);
        }

        public override float GetPartySizeScore(MobileParty party)
        {
            return _previousModel.GetPartySizeScore(party);
        }

        public override int GetPartyStrength(PartyBase party)
        {
            return _previousModel.GetPartyStrength(party);
        }
    }
}
