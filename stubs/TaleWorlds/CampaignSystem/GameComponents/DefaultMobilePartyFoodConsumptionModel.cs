// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultMobilePartyFoodConsumptionModel : MobilePartyFoodConsumptionModel
    {
        public override int NumberOfMenOnMapToEatOneFood => 0;

        public override ExplainedNumber CalculateDailyBaseFoodConsumptionf(MobileParty party, bool includeDescription = false)
        {
            return new ExplainedNumber(0f, includeDescription);
        }

        public override ExplainedNumber CalculateDailyFoodConsumptionf(MobileParty party, ExplainedNumber baseConsumption)
        {
            return new ExplainedNumber(0f, false);
        }

        public override bool DoesPartyConsumeFood(MobileParty mobileParty)
        {
            return false;
        }
    }
}
