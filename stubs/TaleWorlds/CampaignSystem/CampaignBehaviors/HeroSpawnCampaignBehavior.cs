// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class HeroSpawnCampaignBehavior : CampaignBehaviorBase
    {
        private int _spawnedMinorFactionHeroes;

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickClanEvent.AddNonSerializedListener(this, OnDailyTickClan);
            CampaignEvents.OnNewGameCreatedEvent.AddNonSerializedListener(this, OnNewGameCreated);
        }

        // Each town and village gets a notable, made from the world's merchant character.
        private void OnNewGameCreated(CampaignGameStarter starter)
        {
            foreach (Settlement settlement in Settlement.All.Where(s => s.IsTown || s.IsVillage).ToList())
            {
                Hero notable = HeroCreator.CreateHeroAtOccupation(Occupation.Merchant, settlement);
                if (notable != null)
                {
                    notable.IsNotable = true;
                    settlement.Notables.Add(notable);
                }
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnDailyTickClan(Clan clan)
        {
            if (clan.IsMinorFaction)
            {
                SpawnMinorFactionHeroes(clan, false);
            }
        }

        private void SpawnMinorFactionHeroes(Clan clan, bool firstTime)
        {
            if (clan != null)
            {
                _spawnedMinorFactionHeroes++;
            }
        }

        private Settlement FindASuitableSettlementToTeleportForHero(Hero hero, float minimumScore = 0f)
        {
            return hero?.CurrentSettlement;
        }
    }
}
