// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Party.PartyComponents
{
    public abstract class PartyComponent
    {
        public MobileParty MobileParty { get; internal set; }

        public virtual Hero PartyOwner => MobileParty?.LeaderHero;

        public virtual Settlement HomeSettlement => null;

        public virtual Clan Clan => PartyOwner?.Clan;
    }
}
