// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class SettlementFoodModel : GameModel
    {
        public abstract int FoodStocksUpperLimit { get; }
        public abstract int NumberOfProsperityToEatOneFood { get; }
        public abstract int NumberOfMenOnGarrisonToEatOneFood { get; }
        public abstract int CastleFoodStockUpperLimitBonus { get; }
        public abstract ExplainedNumber CalculateTownFoodStocksChange(Town town, bool includeMarketStocks = true, bool includeDescriptions = false);
    }
}
