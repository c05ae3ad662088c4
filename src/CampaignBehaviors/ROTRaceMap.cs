using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;

namespace ROT.CampaignBehaviors
{
    /// <summary>
    /// Keeps every hero's race across save and load. Races change at run time (heroes raised as
    /// wights or White Walkers and turned back), but the game does not save a character's race,
    /// so the races are saved here by hero id and put back when the game is loaded.
    /// </summary>
    internal class ROTRaceMap : CampaignBehaviorBase
    {
        /// <summary>
        /// Hero string id to race; saved through the container HeroRaceMapSaveableTypeDefiner
        /// declares.
        /// </summary>
        private Dictionary<string, int> _heroRaces = new Dictionary<string, int>();

        public override void RegisterEvents()
        {
            CampaignEvents.OnGameLoadedEvent.AddNonSerializedListener(this, OnGameLoaded);
        }

        private void OnGameLoaded(CampaignGameStarter starter)
        {
            foreach (Hero hero in Hero.AllAliveHeroes.Concat(Hero.DeadOrDisabledHeroes))
            {
                if (hero.CharacterObject != null && _heroRaces.TryGetValue(hero.StringId, out int race))
                {
                    hero.CharacterObject.Race = race;
                }
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
            if (dataStore.IsSaving)
            {
                _heroRaces = new Dictionary<string, int>();
                foreach (Hero hero in Hero.AllAliveHeroes.Concat(Hero.DeadOrDisabledHeroes))
                {
                    if (hero.CharacterObject != null)
                        _heroRaces[hero.StringId] = hero.CharacterObject.Race;
                }
            }

            dataStore.SyncData("_heroRaces", ref _heroRaces);
            _heroRaces ??= new Dictionary<string, int>();
        }
    }
}
