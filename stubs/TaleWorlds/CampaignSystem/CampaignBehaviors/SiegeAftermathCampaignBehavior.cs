// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.GameMenus;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    /// <summary>
    /// Registers, at session launch, a "menu_settlement_taken" menu that sets a background mesh and
    /// has one leave option returning to the previous menu.
    /// </summary>
    public class SiegeAftermathCampaignBehavior : CampaignBehaviorBase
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
            starter.AddGameMenu("menu_settlement_taken", "{=!}The settlement has been taken.", menu_settlement_taken_on_init);
            starter.AddGameMenuOption("menu_settlement_taken", "continue", "{=!}Continue.", args => true, args => GameMenu.ExitToLast(), true);
        }

        private void menu_settlement_taken_on_init(MenuCallbackArgs args)
        {
            args.MenuContext.SetBackgroundMeshName("settlement_taken");
        }
    }
}
