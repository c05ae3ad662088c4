// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class CompanionsCampaignBehavior : CampaignBehaviorBase
    {
        private HashSet<CharacterObject> _aliveCompanionTemplates = new HashSet<CharacterObject>();

        private readonly List<CharacterObject> _companionTemplates = new List<CharacterObject>();

        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, InitializeCompanionTemplateList);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, TrySpawnNewCompanion);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, WeeklyTick);
        }

        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("_aliveCompanionTemplates", ref _aliveCompanionTemplates);
        }

        // The wanderer templates of every culture in the world.
        private void InitializeCompanionTemplateList(CampaignGameStarter starter)
        {
            _companionTemplates.Clear();
            _companionTemplates.AddRange(Campaign.Current.ObjectManager.GetObjectTypeList<CultureObject>().SelectMany(c => c.NotableAndWandererTemplates).Where(t => t.Occupation == Occupation.Wanderer));
        }

        /// <summary>
        /// Only the template is marked as alive here: no hero is created or placed in a town, as
        /// the game does when it spawns a wanderer.
        /// </summary>
        private void TrySpawnNewCompanion()
        {
            CharacterObject template = GetCompanionTemplateToSpawn();
            if (template != null)
            {
                _aliveCompanionTemplates.Add(template);
            }
        }

        private CharacterObject GetCompanionTemplateToSpawn()
        {
            return _companionTemplates.FirstOrDefault(t => !_aliveCompanionTemplates.Contains(t));
        }

        // Once a week wanderers move between towns.
        private void WeeklyTick()
        {
            if ((int)CampaignTime.Now.ToDays % 7 == 0)
            {
                SwapCompanions();
            }
        }

        /// <summary>
        /// No wanderer is moved between towns here; the only change is that null templates are
        /// dropped from the set.
        /// </summary>
        private void SwapCompanions()
        {
            _aliveCompanionTemplates.RemoveWhere(t => t == null);
        }

        private void CreateCompanionAndAddToSettlement(Settlement settlement)
        {
            CharacterObject template = GetCompanionTemplateToSpawn();
            if (template != null && settlement != null)
            {
                Hero hero = HeroCreator.CreateSpecialHero(template, settlement);
                hero.ChangeState(Hero.CharacterStates.Active);
                EnterSettlementAction.ApplyForCharacterOnly(hero, settlement);
                _aliveCompanionTemplates.Add(template);
            }
        }
    }
}
