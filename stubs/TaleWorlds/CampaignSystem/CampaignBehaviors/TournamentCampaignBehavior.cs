// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.TournamentGames;
using TaleWorlds.Library;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class TournamentCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, DailyTick);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        // Once a week each town holds a tournament among the lords in it who may join; the best
        // simulation score wins.
        private void DailyTick()
        {
            if ((int)CampaignTime.Now.ToDays % 7 != 0)
            {
                return;
            }
            foreach (Town town in Town.AllTowns.Where(t => t.IsTown))
            {
                var tournament = new FightTournamentGame(town);
                var participants = new MBList<CharacterObject>();
                foreach (Hero hero in Hero.AllAliveHeroes.Where(h => h.IsLord && h.CurrentSettlement == town.Settlement && h != Hero.MainHero))
                {
                    if (tournament.CanNpcJoinTournament(hero, participants, true))
                    {
                        participants.Add(hero.CharacterObject);
                    }
                }
                Hero winner = participants.Select(c => c.HeroObject).OrderByDescending(GetTournamentSimulationScore).FirstOrDefault();
                if (participants.Count > 1)
                {
                    Console.WriteLine("[tournament] " + winner.Name + " wins the tournament at " + town.Name + " among " + participants.Count);
                }
            }
        }

        private float GetTournamentSimulationScore(Hero hero)
        {
            return hero != null ? 1f : 0f;
        }
    }
}
