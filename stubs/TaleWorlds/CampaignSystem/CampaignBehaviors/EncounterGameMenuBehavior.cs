// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using Helpers;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class EncounterGameMenuBehavior : CampaignBehaviorBase
    {
        private MapEvent _pulledInto;

        public override void RegisterEvents()
        {
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.TickEvent.AddNonSerializedListener(this, OnTick);
        }

        // The main party drawn into a battle: the encounter takes that battle and its menu opens.
        private void OnTick(float dt)
        {
            MapEvent battle = MapEvent.PlayerMapEvent;
            if (battle == null || battle == _pulledInto)
            {
                return;
            }
            _pulledInto = battle;
            if (Campaign.Current.CurrentMenuContext?.GameMenu.StringId != "encounter")
            {
                PlayerEncounter.Init();
                GameMenu.ActivateGameMenu("encounter");
            }
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            starter.AddGameMenu("encounter", "{=!}{ENCOUNTER_TEXT}", game_menu_encounter_on_init);
            starter.AddGameMenuOption("encounter", "attack", "{=!}Attack!", game_menu_encounter_attack_on_condition, game_menu_encounter_attack_on_consequence);
            starter.AddGameMenuOption("encounter", "order_attack", "{=!}Send troops.", game_menu_encounter_order_attack_on_condition, game_menu_encounter_order_attack_on_consequence);
            starter.AddGameMenuOption("encounter", "capture_the_enemy", "{=!}Capture the enemy.", game_menu_encounter_capture_the_enemy_on_condition, MenuHelper.EncounterCaptureTheEnemyOnConsequence);
            // Here this only ends the encounter; in the game the player escapes by losing part of
            // the troops.
            starter.AddGameMenuOption("encounter", "leave_soldiers_behind", "{=!}Leave some soldiers behind.", game_menu_encounter_leave_your_soldiers_behind_on_condition, args => PlayerEncounter.Finish());
            starter.AddGameMenuOption("encounter", "leave", "{=!}Leave.", game_menu_encounter_leave_on_condition, args => PlayerEncounter.Finish(), true);
            starter.AddGameMenu("town_outside", "{=!}You are outside the town.", game_menu_town_outside_on_init);
            starter.AddGameMenu("castle_outside", "{=!}You are outside the castle.", game_menu_castle_outside_on_init);
            // The meeting request is only printed to the console here, while the game starts a
            // meeting with someone inside.
            starter.AddGameMenuOption("castle_outside", "request_meeting", "{=!}Request a meeting with someone inside.", game_menu_request_meeting_on_condition, args => System.Console.WriteLine("[menu] you ask for a meeting"));
            starter.AddGameMenuOption("castle_outside", "leave", "{=!}Leave.", args => true, args => PlayerEncounter.Finish(), true);
            starter.AddGameMenuOption("town_outside", "leave", "{=!}Leave.", args => true, args => PlayerEncounter.Finish(), true);
            starter.AddGameMenu("join_siege_event", "{=!}A siege is under way.", game_menu_join_siege_event_on_init);
            starter.AddGameMenuOption("join_siege_event", "join_siege", "{=!}Join the siege.", args => true, game_menu_join_siege_event_on_consequence);
            starter.AddGameMenu("break_in_menu", "{=!}You can try to slip through the besiegers' lines into the settlement.", null);
            starter.AddGameMenuOption("break_in_menu", "break_in", "{=!}Break in.", args => true, game_menu_break_in_on_consequence);
            starter.AddGameMenuOption("break_in_menu", "leave", "{=!}Leave.", args => true, args => GameMenu.ExitToLast(), true);
            starter.AddGameMenu("taken_prisoner", "{=!}You have been taken prisoner.", null);
            starter.AddGameMenuOption("taken_prisoner", "continue", "{=!}Continue.", game_menu_taken_prisoner_continue_on_condition, args => GameMenu.ExitToLast());
        }

        private void game_menu_encounter_on_init(MenuCallbackArgs args)
        {
            MBTextManager.SetTextVariable("ENCOUNTER_TEXT", new TextObject("{=!}You have encountered a party."));
        }

        // A battle under way, or an enemy party met, can be attacked.
        private bool game_menu_encounter_attack_on_condition(MenuCallbackArgs args)
        {
            return PlayerEncounter.Battle != null ? !PlayerEncounter.Battle.IsFinished : PlayerEncounter.EncounteredParty?.MobileParty != null && FactionManager.IsAtWarAgainstFaction(PlayerEncounter.EncounteredParty.MapFaction, Hero.MainHero.MapFaction);
        }

        // Attacking a party met starts the battle with it first.
        private void game_menu_encounter_attack_on_consequence(MenuCallbackArgs args)
        {
            if (PlayerEncounter.Battle == null)
            {
                PlayerEncounter.StartBattle();
            }
            MenuHelper.EncounterAttackConsequence(args);
        }

        private bool game_menu_encounter_capture_the_enemy_on_condition(MenuCallbackArgs args)
        {
            return MapEvent.PlayerMapEvent != null && MapEvent.PlayerMapEvent.WinningSide == MapEvent.PlayerMapEvent.PlayerSide;
        }

        private bool game_menu_encounter_leave_on_condition(MenuCallbackArgs args)
        {
            return MapEvent.PlayerMapEvent == null || MapEvent.PlayerMapEvent.IsFinished;
        }

        private bool game_menu_encounter_order_attack_on_condition(MenuCallbackArgs args)
        {
            return MapEvent.PlayerMapEvent != null && !MapEvent.PlayerMapEvent.IsFinished;
        }

        private void game_menu_encounter_order_attack_on_consequence(MenuCallbackArgs args)
        {
            if (MapEvent.PlayerMapEvent != null)
            {
                // Only the simulation flag is set here; no battle is simulated or resolved by this
                // option.
                MapEvent.PlayerMapEvent.IsPlayerSimulation = true;
            }
        }

        private bool game_menu_encounter_leave_your_soldiers_behind_on_condition(MenuCallbackArgs args)
        {
            return MapEvent.PlayerMapEvent != null && !MapEvent.PlayerMapEvent.IsFinished;
        }

        private bool game_menu_request_meeting_on_condition(MenuCallbackArgs args)
        {
            bool available = Campaign.Current.Models.SettlementAccessModel.IsRequestMeetingOptionAvailable(PlayerEncounter.EncounterSettlement, out bool disableOption, out TextObject disabledText);
            args.IsEnabled = !disableOption;
            args.Tooltip = disabledText;
            return available;
        }

        private void game_menu_castle_outside_on_init(MenuCallbackArgs args)
        {
            args.MenuContext.SetBackgroundMeshName("castle_outside");
        }

        private void game_menu_town_outside_on_init(MenuCallbackArgs args)
        {
            args.MenuContext.SetBackgroundMeshName("town_outside");
        }

        private void game_menu_join_siege_event_on_init(MenuCallbackArgs args)
        {
            args.MenuContext.SetBackgroundMeshName("siege");
        }

        // The player joins the besiegers' camp at an enemy settlement, else its defenders.
        private void game_menu_join_siege_event_on_consequence(MenuCallbackArgs args)
        {
            Settlement settlement = PlayerEncounter.EncounterSettlement;
            if (!FactionManager.IsAtWarAgainstFaction(settlement.MapFaction, Hero.MainHero.MapFaction))
            {
                GameMenu.SwitchToMenu("menu_siege_defender");
                return;
            }
            MobileParty.MainParty.BesiegerCamp = settlement.SiegeEvent.BesiegerCamp;
            PlayerSiege.StartPlayerSiege(BattleSideEnum.Attacker, false, settlement);
            GameMenu.SwitchToMenu("menu_siege_strategies");
        }

        // The main party gets inside the besieged settlement and stands with its defenders.
        private void game_menu_break_in_on_consequence(MenuCallbackArgs args)
        {
            Settlement settlement = PlayerEncounter.EncounterSettlement;
            PlayerEncounter.EnterSettlement();
            EnterSettlementAction.ApplyForParty(MobileParty.MainParty, settlement);
            PlayerSiege.StartPlayerSiege(BattleSideEnum.Defender, false, settlement);
            GameMenu.SwitchToMenu(settlement.IsCastle ? "castle" : "town");
        }

        private bool game_menu_taken_prisoner_continue_on_condition(MenuCallbackArgs args)
        {
            return true;
        }
    }
}
