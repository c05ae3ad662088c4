// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class CraftingCampaignBehavior : CampaignBehaviorBase
    {
        private Dictionary<Hero, int> _heroCraftingStamina = new Dictionary<Hero, int>();

        /// <summary>
        /// No events are registered, so stamina here never recovers over time as it does in the
        /// game.
        /// </summary>
        public override void RegisterEvents()
        {
        }

        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("_heroCraftingStamina", ref _heroCraftingStamina);
        }

        public int GetHeroCraftingStamina(Hero hero)
        {
            return _heroCraftingStamina.TryGetValue(hero, out int stamina) ? stamina : (int)GetMaxHeroCraftingStamina(hero);
        }

        public float GetMaxHeroCraftingStamina(Hero hero)
        {
            return 100f;
        }

        public void SetHeroCraftingStamina(Hero hero, int value)
        {
            _heroCraftingStamina[hero] = value;
        }
    }
}
