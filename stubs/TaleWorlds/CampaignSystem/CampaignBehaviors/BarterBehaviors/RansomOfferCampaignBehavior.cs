// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors.BarterBehaviors
{
    public class RansomOfferCampaignBehavior : CampaignBehaviorBase
    {
        private readonly HashSet<Hero> _considered = new HashSet<Hero>();

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, DailyTick);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        // A hero prisoner's ransom is weighed once in each captivity, on the day after the capture.
        private void DailyTick()
        {
            _considered.RemoveWhere(h => !h.IsPrisoner);
            foreach (Hero hero in Hero.AllAliveHeroes.Where(h => h.IsPrisoner && _considered.Add(h)).ToList())
            {
                ConsiderRansomPrisoner(hero);
            }
        }

        private void ConsiderRansomPrisoner(Hero hero)
        {
            Clan captorClan = GetCaptorClanOfPrisoner(hero);
            if (captorClan != null && captorClan != hero.Clan)
            {
                Console.WriteLine("[barter] " + hero.Clan?.Name + " offers " + captorClan.Name + " a ransom for " + hero.Name);
            }
        }

        private Clan GetCaptorClanOfPrisoner(Hero hero)
        {
            return hero.PartyBelongedToAsPrisoner?.MobileParty?.ActualClan ?? hero.PartyBelongedToAsPrisoner?.Settlement?.OwnerClan;
        }
    }
}
