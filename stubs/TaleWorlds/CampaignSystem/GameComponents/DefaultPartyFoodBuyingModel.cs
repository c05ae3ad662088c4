// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultPartyFoodBuyingModel : PartyFoodBuyingModel
    {
        public override float MinimumDaysFoodToLastWhileBuyingFoodFromTown => 0;

        public override float MinimumDaysFoodToLastWhileBuyingFoodFromVillage => 0;

        public override float LowCostFoodPriceAverage => 0;

        public override void FindItemToBuy(MobileParty mobileParty, Settlement settlement, out ItemRosterElement itemElement, out float itemElementsPrice)
        {
            // No food is ever picked and the price stays 0, whereas the game's model searches the
            // settlement's market for food to buy.
            itemElement = default;
            itemElementsPrice = 0;
        }
    }
}
