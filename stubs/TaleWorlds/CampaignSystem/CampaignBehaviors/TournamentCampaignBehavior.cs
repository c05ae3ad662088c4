// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class TournamentCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private float GetTournamentSimulationScore(Hero hero)
        {
            return hero != null ? 1f : 0f;
        }
    }
}
