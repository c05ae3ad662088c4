// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class SiegeEventCampaignBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.HourlyTickEvent.AddNonSerializedListener(this, HourlyTick);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            starter.AddGameMenu("menu_siege_strategies", "{=!}The siege goes on.", null);
            starter.AddGameMenuOption("menu_siege_strategies", "menu_siege_strategies_lead_assault", "{=!}Lead an assault.", game_menu_siege_strategies_lead_assault_on_condition, game_menu_siege_strategies_lead_assault_on_consequence);
            starter.AddGameMenu("menu_siege_defender", "{=!}The settlement is besieged.", null);
            starter.AddGameMenuOption("menu_siege_defender", "menu_defender_side_request_audience", "{=!}Request an audience.", menu_defender_side_request_audience_on_condition, args => { });
            starter.AddGameMenuOption("menu_siege_defender", "menu_defender_siege_break_out", "{=!}Break out.", menu_defender_siege_break_out_on_condition, args => GameMenu.SwitchToMenu("encounter"));
            starter.AddGameMenuOption("menu_siege_defender", "menu_sally_out", "{=!}Sally out.", menu_sally_out_on_condition, args => GameMenu.SwitchToMenu("encounter"));
        }

        private void HourlyTick()
        {
            foreach (Settlement settlement in Settlement.All.Where(s => s.SiegeEvent != null))
            {
                settlement.SiegeEvent.BesiegerCamp.HourlyTick();
            }
        }

        private bool game_menu_siege_strategies_lead_assault_on_condition(MenuCallbackArgs args)
        {
            // These conditions only test for a menu context, so the options show whenever the menu
            // opens; the game's own conditions also check the siege and the player's side.
            return args.MenuContext != null;
        }

        // The player leads the besiegers (the camp's leader, his army and the camp) against the
        // walls, and the encounter with the settlement takes that battle.
        private void game_menu_siege_strategies_lead_assault_on_consequence(MenuCallbackArgs args)
        {
            BesiegerCamp camp = MobileParty.MainParty.BesiegerCamp;
            StartBattleAction.ApplyStartAssaultAgainstWalls(camp.LeaderParty, camp.SiegeEvent.BesiegedSettlement);
            PlayerEncounter.RestartPlayerEncounter(camp.SiegeEvent.BesiegedSettlement.Party, PartyBase.MainParty, false);
            PlayerEncounter.Init();
            GameMenu.SwitchToMenu("encounter");
        }

        private bool menu_defender_side_request_audience_on_condition(MenuCallbackArgs args)
        {
            return args.MenuContext != null;
        }

        private bool menu_defender_siege_break_out_on_condition(MenuCallbackArgs args)
        {
            return args.MenuContext != null;
        }

        private bool menu_sally_out_on_condition(MenuCallbackArgs args)
        {
            return args.MenuContext != null;
        }
    }
}
