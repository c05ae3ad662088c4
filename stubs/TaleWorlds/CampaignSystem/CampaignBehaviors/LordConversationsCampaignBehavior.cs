// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Encounters;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class LordConversationsCampaignBehavior : CampaignBehaviorBase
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
            // These lines keep the game's ids and priorities, but each condition here only tests
            // that a conversation hero exists, without the game's checks on oaths, threats or
            // liege duty.
            starter.AddDialogLine("start_lord_unmet", "start", "lord_introduction", "{=!}Greetings, stranger.", () => Hero.OneToOneConversationHero?.HasMet == false, () => Hero.OneToOneConversationHero.HasMet = true);
            starter.AddDialogLine("start_default", "start", "lord_introduction", "{=!}Greetings.", () => Hero.OneToOneConversationHero != null, null);
            starter.AddDialogLine("lord_oath", "lord_introduction", "hero_main_options", "{=!}You stand before a sworn lord.", conversation_set_oath_phrases_on_condition, null, 110);
            starter.AddDialogLine("lord_threatened_neutral", "lord_introduction", "hero_main_options", "{=!}What do you want?", conversation_lord_is_threated_neutral_on_condition, null, 105);
            starter.AddDialogLine("lord_liege_obligations", "lord_introduction", "hero_main_options", "{=!}A liege owes protection to a vassal.", conversation_liege_states_obligations_to_vassal_on_condition, null, 100);
            starter.AddDialogLine("lord_ask", "lord_start", "hero_main_options", "{=!}What is it?", null, null);
            starter.AddDialogLine("lord_ask2", "lord_pretalk", "hero_main_options", "{=!}Anything else?", null, null);
            starter.AddPlayerLine("hero_main_options_discussions", "hero_main_options", "lord_pretalk", "{=!}I want to discuss something.", conversation_hero_main_options_discussions, null);
            starter.AddPlayerLine("hero_main_options_have_issue", "hero_main_options", "lord_pretalk", "{=!}Do you have any tasks for me?", conversation_hero_main_options_have_issue_on_condition, null);
            starter.AddPlayerLine("hero_main_options_leave", "hero_main_options", "close_window", "{=!}Farewell.", null, conversation_lord_leave_on_consequence, 1);
        }

        public void conversation_lord_leave_on_consequence()
        {
            if (PlayerEncounter.Current != null)
            {
                PlayerEncounter.LeaveEncounter = true;
            }
        }

        private bool conversation_hero_main_options_discussions()
        {
            return Hero.OneToOneConversationHero != null;
        }

        private bool conversation_hero_main_options_have_issue_on_condition()
        {
            return Hero.OneToOneConversationHero != null;
        }

        private bool conversation_liege_states_obligations_to_vassal_on_condition()
        {
            return Hero.OneToOneConversationHero != null;
        }

        private bool conversation_lord_is_threated_neutral_on_condition()
        {
            return Hero.OneToOneConversationHero != null;
        }

        private bool conversation_set_oath_phrases_on_condition()
        {
            return Hero.OneToOneConversationHero != null;
        }
    }
}
