using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace ROT.Models
{
    /// <summary>
    /// Wraps the previous food buying model (integrating StopStarvingYourselves): parties buy food
    /// for at least as many days as they may spend marching between markets, so they do not
    /// starve on the long roads of the realm.
    /// </summary>
    internal class ROTPartyFoodBuyingModel : PartyFoodBuyingModel
    {
        private const float MinimumDaysFromTown = 30f;
        private const float MinimumDaysFromVillage = 15f;

        private readonly PartyFoodBuyingModel _previousModel;

        public ROTPartyFoodBuyingModel(PartyFoodBuyingModel previousModel)
        {
            _previousModel = previousModel;
        }

        public override float MinimumDaysFoodToLastWhileBuyingFoodFromTown =>
            System.Math.Max(_previousModel.MinimumDaysFoodToLastWhileBuyingFoodFromTown, MinimumDaysFromTown);

        public override float MinimumDaysFoodToLastWhileBuyingFoodFromVillage =>
            System.Math.Max(_previousModel.MinimumDaysFoodToLastWhileBuyingFoodFromVillage, MinimumDaysFromVillage);

        public override float LowCostFoodPriceAverage => _previousModel.LowCostFoodPriceAverage;

        public override void FindItemToBuy(MobileParty mobileParty, Settlement settlement, out ItemRosterElement itemElement, out float itemElementsPrice)
        {
            _previousModel.FindItemToBuy(mobileParty, settlement, out itemElement, out itemElementsPrice);
        }
    }
}
