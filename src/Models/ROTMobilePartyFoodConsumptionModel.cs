/*
 * Wraps the food consumption model so that White Walker parties need no food and the player's own
 * party eats nothing while enlisted. Other parties keep the previous model's figures.
 */
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;

namespace ROT.Models
{
    internal class ROTMobilePartyFoodConsumptionModel : MobilePartyFoodConsumptionModel
    {
        private readonly MobilePartyFoodConsumptionModel _previousModel;

        public ROTMobilePartyFoodConsumptionModel(MobilePartyFoodConsumptionModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int NumberOfMenOnMapToEatOneFood => _previousModel.NumberOfMenOnMapToEatOneFood;

        public override ExplainedNumber CalculateDailyBaseFoodConsumptionf(MobileParty party,
            bool includeDescription = false)
        {
            // An empty ExplainedNumber means zero consumption. The undead check runs before the
            // previous model, so that model is never called for them.
            if (party != null && party.ActualClan.IsWhiteWalker()) return new ExplainedNumber();
            var baseConsumption = _previousModel.CalculateDailyBaseFoodConsumptionf(party, includeDescription);
            // The previous model is still called for the enlisted main party, but its result is
            // replaced with zero while enlistment lasts.
            if (SubModule.EnlistmentBehavior.IsEnlisted && ReferenceEquals(party, MobileParty.MainParty)) return new ExplainedNumber();
            return baseConsumption;
        }

        public override ExplainedNumber CalculateDailyFoodConsumptionf(MobileParty party, ExplainedNumber baseConsumption)
        {
            if (party != null && party.ActualClan.IsWhiteWalker()) return new ExplainedNumber();
            return _previousModel.CalculateDailyFoodConsumptionf(party, baseConsumption);
        }

        public override bool DoesPartyConsumeFood(MobileParty mobileParty)
        {
            // Only undead parties get a no here. The enlisted main party still counts as consuming
            // food, at a zero base rate.
            if (mobileParty != null && mobileParty.ActualClan.IsWhiteWalker()) return false;
            return _previousModel.DoesPartyConsumeFood(mobileParty);
        }
    }
}
