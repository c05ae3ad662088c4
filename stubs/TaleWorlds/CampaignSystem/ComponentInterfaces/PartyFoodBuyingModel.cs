// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract class PartyFoodBuyingModel : GameModel
    {
        public abstract float MinimumDaysFoodToLastWhileBuyingFoodFromTown { get; }
        public abstract float MinimumDaysFoodToLastWhileBuyingFoodFromVillage { get; }
        public abstract float LowCostFoodPriceAverage { get; }
        public abstract void FindItemToBuy(MobileParty mobileParty, Settlement settlement, out ItemRosterElement itemElement, out float itemElementsPrice);
    }
}
