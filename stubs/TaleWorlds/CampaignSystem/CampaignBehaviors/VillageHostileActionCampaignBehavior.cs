// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.GameMenus;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class VillageHostileActionCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            starter.AddGameMenuOption("village", "village_hostile_action", "{=!}Take a hostile action.", args => true, args => GameMenu.SwitchToMenu("village_hostile_action"));
            starter.AddGameMenu("village_hostile_action", "{=!}What will you do?", null);
            starter.AddGameMenuOption("village_hostile_action", "force_volunteers", "{=!}Force the peasants to join you.", game_menu_village_hostile_action_force_volunteers_condition, args => GameMenu.SwitchToMenu("encounter"));
            starter.AddGameMenuOption("village_hostile_action", "forget_it", "{=!}Forget it.", args => true, args => GameMenu.SwitchToMenu("village"), true);
        }

        private bool game_menu_village_hostile_action_force_volunteers_condition(MenuCallbackArgs args)
        {
            // Only a menu context is checked here, so the option always shows; the game's
            // condition also checks the village's state.
            return args.MenuContext != null;
        }
    }
}
