// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.Siege
{
    public class BesiegerCamp
    {
        private int _preparationHours;

        public BesiegerCamp(SiegeEvent siegeEvent, MobileParty leaderParty)
        {
            SiegeEvent = siegeEvent;
            LeaderParty = leaderParty;
            Parties.Add(leaderParty);
        }

        public SiegeEvent SiegeEvent { get; }

        public MobileParty LeaderParty { get; set; }

        public List<MobileParty> Parties { get; } = new List<MobileParty>();

        public bool IsPreparationComplete { get; set; }

        // The besiegers' preparations take a day of campaign time.
        internal void HourlyTick()
        {
            _preparationHours++;
            IsPreparationComplete = IsPreparationComplete || _preparationHours >= 24;
        }
    }
}
