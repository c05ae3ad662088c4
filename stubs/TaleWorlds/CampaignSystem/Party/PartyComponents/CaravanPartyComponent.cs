// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Party.PartyComponents
{
    public class CaravanPartyComponent : PartyComponent
    {
        public CaravanPartyComponent(Settlement settlement, Hero owner)
        {
            Settlement = settlement;
            Owner = owner;
        }

        public Settlement Settlement { get; }

        public Hero Owner { get; }

        public override Hero PartyOwner => Owner;

        public override Settlement HomeSettlement => Settlement;
    }
}
