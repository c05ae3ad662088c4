// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.TournamentGames;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class TournamentCampaignBehavior : CampaignBehaviorBase
    {
        private readonly Dictionary<Town, FightTournamentGame> _tournaments = new Dictionary<Town, FightTournamentGame>();

        // Every town holds a tournament from the start of the session.
        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, starter =>
            {
                foreach (Settlement town in Settlement.All.Where(s => s.IsTown))
                {
                    _tournaments[town.Town] = new FightTournamentGame(town.Town);
                }
            });
        }

        public FightTournamentGame GetTournamentGame(Town town)
        {
            return _tournaments.TryGetValue(town, out FightTournamentGame game) ? game : null;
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
