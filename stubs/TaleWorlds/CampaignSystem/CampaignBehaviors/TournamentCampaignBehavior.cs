// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.TournamentGames;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class TournamentCampaignBehavior : CampaignBehaviorBase
    {
        private readonly Dictionary<Town, FightTournamentGame> _tournaments = new Dictionary<Town, FightTournamentGame>();

        public override void RegisterEvents()
        {
        }

        // A town holds a tournament; it is set up when first looked at.
        public FightTournamentGame GetTournamentGame(Town town)
        {
            if (!_tournaments.TryGetValue(town, out FightTournamentGame game))
            {
                game = _tournaments[town] = new FightTournamentGame(town);
            }
            return game;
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
