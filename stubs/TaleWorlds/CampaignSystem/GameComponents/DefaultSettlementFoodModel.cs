// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultSettlementFoodModel : SettlementFoodModel
    {
        public override int FoodStocksUpperLimit => 0;

        public override int NumberOfProsperityToEatOneFood => 0;

        public override int NumberOfMenOnGarrisonToEatOneFood => 0;

        public override int CastleFoodStockUpperLimitBonus => 0;

        public override ExplainedNumber CalculateTownFoodStocksChange(Town town, bool includeMarketStocks = true, bool includeDescriptions = false)
        {
            // Food stocks never change here, whereas the game's model derives the change from
            // prosperity, the garrison and the market.
            return new ExplainedNumber(0f, includeDescriptions);
        }
    }
}
