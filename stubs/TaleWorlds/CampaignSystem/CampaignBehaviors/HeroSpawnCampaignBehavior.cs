// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class HeroSpawnCampaignBehavior : CampaignBehaviorBase
    {
        private int _spawnedMinorFactionHeroes;

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickClanEvent.AddNonSerializedListener(this, OnDailyTickClan);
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
