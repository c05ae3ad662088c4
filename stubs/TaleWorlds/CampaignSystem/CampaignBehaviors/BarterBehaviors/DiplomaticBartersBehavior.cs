// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors.BarterBehaviors
{
    public class DiplomaticBartersBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void ConsiderClanJoin(Clan clan, Kingdom kingdom)
        {
            Console.WriteLine("[barter] clan join considered");
        }

        private void ConsiderClanJoinAsMercenary(Clan clan, Kingdom kingdom)
        {
            Console.WriteLine("[barter] mercenary join considered");
        }

        private void ConsiderDefection(Clan clan1, Kingdom kingdom)
        {
            Console.WriteLine("[barter] defection considered");
        }

        private void ConsiderPeace(Clan clan1, Clan clan2)
        {
            Console.WriteLine("[barter] peace considered");
        }
    }
}
