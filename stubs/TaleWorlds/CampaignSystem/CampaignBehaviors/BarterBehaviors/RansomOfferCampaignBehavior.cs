// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors.BarterBehaviors
{
    public class RansomOfferCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void ConsiderRansomPrisoner(Hero hero)
        {
            Clan captorClan = GetCaptorClanOfPrisoner(hero);
            Console.WriteLine("[barter] ransom considered" + (captorClan != null ? "" : " (no captor)"));
        }

        private Clan GetCaptorClanOfPrisoner(Hero hero)
        {
            return null;
        }
    }
}
