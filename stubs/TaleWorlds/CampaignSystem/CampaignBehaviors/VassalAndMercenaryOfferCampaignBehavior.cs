// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    /// <summary>
    /// Records when each kingdom's offer was made, saves that record, and drops offers older than
    /// ten days on each daily tick; the list copy allows removal while looping.
    /// </summary>
    public class VassalAndMercenaryOfferCampaignBehavior : CampaignBehaviorBase
    {
        private Dictionary<Kingdom, CampaignTime> _vassalOffers = new Dictionary<Kingdom, CampaignTime>();

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, DailyTick);
        }

        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("_vassalOffers", ref _vassalOffers);
        }

        public void CreateVassalOffer(Kingdom kingdom)
        {
            _vassalOffers[kingdom] = CampaignTime.Now;
            Console.WriteLine("[offer] " + kingdom + " offers vassalage");
        }

        private void DailyTick()
        {
            foreach (Kingdom kingdom in _vassalOffers.Where(o => o.Value.ElapsedDaysUntilNow > 10f).Select(o => o.Key).ToList())
            {
                _vassalOffers.Remove(kingdom);
            }
        }
    }
}
