/*
 * Adjusts the change in town food stocks on top of the previous settlement food model. Towns whose
 * map faction is a White Walker clan get no change at all, and town_EW4 gets a flat +100. The
 * other constants are forwarded.
 */
using ROT;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.SiegeEvents;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.Models
{
    public class ROTSettlementFoodModel : SettlementFoodModel
    {
        private readonly SettlementFoodModel _previousModel;

        public ROTSettlementFoodModel(SettlementFoodModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override int FoodStocksUpperLimit => _previousModel.FoodStocksUpperLimit;

        public override int NumberOfProsperityToEatOneFood => _previousModel.NumberOfProsperityToEatOneFood;

        public override int NumberOfMenOnGarrisonToEatOneFood => _previousModel.NumberOfMenOnGarrisonToEatOneFood;

        public override int CastleFoodStockUpperLimitBonus => _previousModel.CastleFoodStockUpperLimitBonus;

        public override ExplainedNumber CalculateTownFoodStocksChange(Town town, bool includeMarketStocks = true,
            bool includeDescriptions = false)
        {
            // The pattern matches only when the map faction is the clan itself rather than a
            // kingdom, and it fails for a null town, which then goes on to the previous model.
            if (town?.MapFaction is Clan clan
                && clan.IsWhiteWalker())
            {
                // A default ExplainedNumber is zero with no description lines, so these towns
                // neither gain nor lose stock.
                return default(ExplainedNumber);
            }

            ExplainedNumber result = _previousModel.CalculateTownFoodStocksChange(town, includeMarketStocks, includeDescriptions);

            // The bonus is added after the previous model's result. For example, a base change of
            // -5 becomes +95, under the game's text for lands around the settlement.
            switch (town.Settlement.StringId)
            {
                case "town_EW4":
                    result.Add(100f, GameTexts.FindText("str_lands_around_settlement"));
                    break;
            }

            return result;
        }
    }
}
