// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class CompanionsCampaignBehavior : CampaignBehaviorBase
    {
        private HashSet<CharacterObject> _aliveCompanionTemplates = new HashSet<CharacterObject>();

        private readonly List<CharacterObject> _companionTemplates = new List<CharacterObject>();

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, TrySpawnNewCompanion);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, WeeklyTick);
        }

        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("_aliveCompanionTemplates", ref _aliveCompanionTemplates);
        }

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

        private void SwapCompanions()
        {
            _aliveCompanionTemplates.RemoveWhere(t => t == null);
        }

        private void CreateCompanionAndAddToSettlement(Settlement settlement)
        {
            CharacterObject template = GetCompanionTemplateToSpawn();
            if (template != null && settlement != null)
            {
                _aliveCompanionTemplates.Add(template);
            }
        }
    }
}
