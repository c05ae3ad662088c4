// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.TournamentGames;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class TournamentCampaignBehavior : CampaignBehaviorBase
    {
        private readonly Dictionary<Town, FightTournamentGame> _tournaments = new Dictionary<Town, FightTournamentGame>();

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, DailyTick);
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

        // Once a week each town's tournament is fought among the lords in the town who may join;
        // the best simulation score wins and the town holds a new one.
        private void DailyTick()
        {
            if ((int)CampaignTime.Now.ToDays % 7 != 0)
            {
                return;
            }
            foreach (Town town in Town.AllTowns.Where(t => t.IsTown))
            {
                FightTournamentGame tournament = GetTournamentGame(town);
                var participants = new MBList<CharacterObject>();
                foreach (Hero hero in Hero.AllAliveHeroes.Where(h => h.IsLord && h.CurrentSettlement == town.Settlement && h != Hero.MainHero))
                {
                    if (tournament.CanNpcJoinTournament(hero, participants, true))
                    {
                        participants.Add(hero.CharacterObject);
                    }
                }
                if (participants.Count > 1)
                {
                    Hero winner = participants.Select(c => c.HeroObject).OrderByDescending(GetTournamentSimulationScore).First();
                    Console.WriteLine("[tournament] " + winner.Name + " wins the tournament at " + town.Name + " among " + participants.Count);
                    _tournaments.Remove(town);
                }
            }
        }

        private float GetTournamentSimulationScore(Hero hero)
        {
            return hero != null ? 1f : 0f;
        }
    }
}
