// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;

namespace TaleWorlds.CampaignSystem.MapEvents
{
    public class MapEventParty
    {
        private int _plunderedGold;

        public MapEventParty(PartyBase party)
        {
            Party = party;
            HealthyManCountAtStart = party.MemberRoster.TotalHealthyCount;
        }

        public PartyBase Party { get; }

        public TroopRoster RosterToReceiveLootPrisoners { get; } = new TroopRoster();

        public int ContributionToBattle { get; set; }

        public int HealthyManCountAtStart { get; set; }

        public int PlunderedGold
        {
            get { return _plunderedGold; }
            set { _plunderedGold = value; }
        }
    }
}
