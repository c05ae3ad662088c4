// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.GameMenus;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class RecruitmentCampaignBehavior : CampaignBehaviorBase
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
            starter.AddGameMenuOption("town_backstreet", "recruit_mercenaries", "{=!}Recruit mercenaries.", buy_mercenaries_condition, args => { });
        }

        private bool buy_mercenaries_condition(MenuCallbackArgs args)
        {
            return args.MenuContext != null;
        }
    }
}
