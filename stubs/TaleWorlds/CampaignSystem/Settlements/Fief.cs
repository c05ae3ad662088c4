// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.Settlements
{
    public abstract class Fief : SettlementComponent
    {
        public MobileParty GarrisonParty { get; set; }

        public float FoodStocks { get; set; } = 100f;
    }
}
