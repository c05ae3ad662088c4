// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Party.PartyComponents
{
    public class MilitiaPartyComponent : PartyComponent
    {
        public MilitiaPartyComponent(Settlement settlement)
        {
            Settlement = settlement;
        }

        public Settlement Settlement { get; }

        public override Hero PartyOwner => Settlement?.OwnerClan?.Leader;

        public override Settlement HomeSettlement => Settlement;
    }
}
