// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class PlayerTownVisitCampaignBehavior : CampaignBehaviorBase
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
            starter.AddGameMenu("town", "{=!}You are in the town.", game_menu_town_on_init);
            // This option calls RecruitVolunteers directly, while the game opens its recruitment
            // screen.
            starter.AddGameMenuOption("town", "recruit_volunteers", "{=!}Recruit troops.", game_menu_recruit_volunteers_on_condition, args => Campaign.Current.GetCampaignBehavior<RecruitmentCampaignBehavior>().RecruitVolunteers(MobileParty.MainParty, Settlement.CurrentSettlement));
            starter.AddGameMenuOption("town", "town_keep", "{=!}Go to the keep.", CanEnterLordsHall, args => OpenSubmenu(args, "town_keep"));
            starter.AddGameMenuOption("town", "town_backstreet", "{=!}Go to the back streets.", args => true, args => OpenSubmenu(args, "town_backstreet"));
            starter.AddGameMenuOption("town", "town_leave", "{=!}Leave.", args => true, game_menu_settlement_leave_on_consequence, true);
            // Waiting is only printed to the console here; no time passes as it does in the game's
            // wait menu.
            starter.AddGameMenuOption("town", "town_wait", "{=!}Wait here for some time.", CanWaitInSettlement, args => System.Console.WriteLine("[menu] you wait in " + Settlement.CurrentSettlement.Name));
            starter.AddGameMenu("town_keep", "{=!}You are in the keep.", null);
            starter.AddGameMenuOption("town_keep", "town_keep_back", "{=!}Back to the town center.", args => true, args => GameMenu.SwitchToMenu("town"), true);
            starter.AddGameMenu("town_backstreet", "{=!}You are in the back streets.", null);
            starter.AddGameMenuOption("town_backstreet", "town_backstreet_back", "{=!}Back to the town center.", args => true, args => GameMenu.SwitchToMenu("town"), true);
            starter.AddGameMenu("castle", "{=!}You are in the castle.", game_menu_town_on_init);
            starter.AddGameMenuOption("castle", "castle_keep", "{=!}Go to the lord's hall.", CanEnterLordsHall, args => OpenSubmenu(args, "castle_keep"));
            starter.AddGameMenuOption("castle", "castle_leave", "{=!}Leave.", args => true, game_menu_settlement_leave_on_consequence, true);
            starter.AddGameMenu("castle_keep", "{=!}You are in the lord's hall.", null);
            starter.AddGameMenuOption("castle_keep", "castle_keep_back", "{=!}Back to the castle.", args => true, args => GameMenu.SwitchToMenu("castle"), true);
            starter.AddGameMenu("village", "{=!}You are in the village.", null);
            starter.AddGameMenuOption("village", "village_leave", "{=!}Leave.", args => true, game_menu_settlement_leave_on_consequence, true);
        }

        private void OpenSubmenu(MenuCallbackArgs args, string menuId)
        {
            if (CheckAndOpenNextLocation(args))
            {
                GameMenu.SwitchToMenu(menuId);
            }
        }

        private void game_menu_town_on_init(MenuCallbackArgs args)
        {
            args.MenuContext.SetBackgroundMeshName("town");
            CheckAndOpenNextLocation(args);
        }

        private void game_menu_settlement_leave_on_consequence(MenuCallbackArgs args)
        {
            PlayerEncounter.LeaveSettlement();
            if (MobileParty.MainParty != null)
            {
                LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
            }
            PlayerEncounter.Finish();
        }

        private bool game_menu_recruit_volunteers_on_condition(MenuCallbackArgs args)
        {
            return CanDoSettlementAction(args, SettlementAccessModel.SettlementAction.RecruitTroops);
        }

        private bool CanWaitInSettlement(MenuCallbackArgs args)
        {
            return CanDoSettlementAction(args, SettlementAccessModel.SettlementAction.WaitInSettlement);
        }

        // The access model decides whether the option shows and whether it can be chosen.
        private static bool CanDoSettlementAction(MenuCallbackArgs args, SettlementAccessModel.SettlementAction action)
        {
            bool canDo = Campaign.Current.Models.SettlementAccessModel.CanMainHeroDoSettlementAction(Settlement.CurrentSettlement, action, out bool disableOption, out TextObject disabledText);
            args.IsEnabled = !disableOption;
            args.Tooltip = disabledText;
            return canDo;
        }

        private static bool CanEnterLordsHall(MenuCallbackArgs args)
        {
            Campaign.Current.Models.SettlementAccessModel.CanMainHeroEnterLordsHall(Settlement.CurrentSettlement, out SettlementAccessModel.AccessDetails accessDetails);
            return accessDetails.AccessLevel != SettlementAccessModel.AccessLevel.NoAccess;
        }

        /// <summary>
        /// Here this only checks that a campaign and a menu context exist, so it never opens a
        /// location scene.
        /// </summary>
        private bool CheckAndOpenNextLocation(MenuCallbackArgs args)
        {
            return Campaign.Current != null && args.MenuContext != null;
        }
    }
}
