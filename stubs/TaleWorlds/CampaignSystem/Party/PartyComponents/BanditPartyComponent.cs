// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.Party.PartyComponents
{
    public class BanditPartyComponent : PartyComponent
    {
        private readonly Clan _clan;

        protected internal BanditPartyComponent(Hideout hideout, Clan clan, bool isBossParty)
        {
            Hideout = hideout;
            _clan = clan;
            IsBossParty = isBossParty;
        }

        public Hideout Hideout { get; }

        public bool IsBossParty { get; }

        public override Clan Clan => _clan;

        public override Settlement HomeSettlement => Hideout?.Settlement;

        public static MobileParty CreateBanditParty(string stringId, Clan clan, Hideout hideout, bool isBossParty)
        {
            var party = new MobileParty(stringId)
            {
                PartyComponent = new BanditPartyComponent(hideout, clan, isBossParty),
                IsBandit = true,
                Name = clan?.Name ?? new TextObject(stringId)
            };
            CampaignEvents.MobilePartyCreated.Invoke(party);
            return party;
        }
    }
}
