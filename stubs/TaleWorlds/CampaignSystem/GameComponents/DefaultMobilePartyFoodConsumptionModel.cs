// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultMobilePartyFoodConsumptionModel : MobilePartyFoodConsumptionModel
    {
        public override int NumberOfMenOnMapToEatOneFood => 20;

        public override ExplainedNumber CalculateDailyBaseFoodConsumptionf(MobileParty party, bool includeDescription = false)
        {
            // Only the party's members count toward the daily consumption here; the game's model
            // also counts prisoners.
            return new ExplainedNumber(-(float)party.MemberRoster.TotalManCount / NumberOfMenOnMapToEatOneFood, includeDescription);
        }

        public override ExplainedNumber CalculateDailyFoodConsumptionf(MobileParty party, ExplainedNumber baseConsumption)
        {
            return baseConsumption;
        }

        public override bool DoesPartyConsumeFood(MobileParty mobileParty)
        {
            // Every party eats in this stub, whereas in the game caravans and villager parties do
            // not consume food.
            return true;
        }
    }
}
