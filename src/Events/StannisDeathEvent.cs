/*
 * Storyline event that fires when Stannis Baratheon is dead or a white walker, Renly still lives,
 * and both the Stormlands and Dragonstone kingdoms still exist. Starting it gives the Dragonstone
 * settlement to Renly and removes the BaratheonStannis clan. It then folds the remaining
 * non-player Dragonstone clans into the Stormlands, pushes the player's clan out if it served
 * Dragonstone, and destroys that kingdom before showing the popup set up in Initialize.
 */
using HarmonyLib;
using ROT.Misc;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Localization;
using static ROT.Misc.ROTClans;

namespace ROT.Events
{
    class StannisDeathEvent : EventBase
    {
        public StannisDeathEvent()
        {
            Initialize();
        }
        public override void Initialize()
        {
            Title = new TextObject("{=ROToLSmMbN3}The End of King Stannis Baratheon.").ToString();
            UpperText = new TextObject("{=ROTuuEyt9db}A weary messenger arrives at your camp, bearing news of recent events. 'My lord,' he begins, 'as you may know, Stannis Baratheon has perished. His bannermen now face a critical decision: to whom will they pledge their loyalty? Many eyes are turning toward Renly Baratheon, who stands poised to unite the Stormlands under his rule.'").ToString();
            LowerText = new TextObject("{=ROTxJdNHxSU}The messenger's words serve as a reminder that in the game of thrones, fortunes can change in the blink of an eye. Stannis' death has created a power vacuum, and only time will tell how it will be filled. For now, you must remain vigilant, adapting to the ever-shifting landscape of Westeros, as alliances form and crumble around you.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "stannis-slain";
        }
        public override bool ConditionsMet()
        {
            // A nonzero TotalEvents stops the event before any lord or kingdom is checked.
            if (TotalEvents > 0) { return false; }
            if (!ROTLords.StannisBaratheon.NotDeadOrWhiteWalker() && ROTLords.RenlyBaratheon.NotDeadOrWhiteWalker() && !ROTKingdoms.IsEliminated(ROTKingdoms.Stormlands) && !ROTKingdoms.IsEliminated(ROTKingdoms.Dragonstone))
            {
                return true;
            }
            return false;
        }

        public override void StartEvent()
        {
            base.StartEvent();

            // The settlement goes to Renly only if the Stannis clan still owns it; otherwise its
            // current owner keeps it.
            if (ROTSettlements.Dragonstone.OwnerClan == BaratheonStannis)
            {
                TaleWorlds.CampaignSystem.Actions.ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.RenlyBaratheon, ROTSettlements.Dragonstone);
            }
            if (ROTKingdoms.Dragonstone.RulingClan == BaratheonStannis)
            {
                TaleWorlds.CampaignSystem.Actions.DestroyClanAction.ApplyByClanLeaderDeath(BaratheonStannis);
                // After destruction the clan is also taken out of the campaign object manager's
                // private _clans list, reached by reflection since it is not public.
                var clans = (List<Clan>)AccessTools.Field(typeof(CampaignObjectManager), "_clans").GetValue(Campaign.Current.CampaignObjectManager);
                clans.Remove(BaratheonStannis);
            }

            // A snapshot is iterated because each join moves a clan out of Dragonstone's clan
            // collection.
            foreach (var clan in ROTKingdoms.Dragonstone.Clans.ToList())
            {
                if (clan != BaratheonStannis && clan != Clan.PlayerClan)
                {
                    TaleWorlds.CampaignSystem.Actions.ChangeKingdomAction.ApplyByJoinToKingdom(clan, ROTKingdoms.Stormlands, true);
                }
            }

            // The player's clan was skipped above; if it is still in Dragonstone it leaves through
            // the rebellion variant of the leave action rather than joining the Stormlands.
            if (Hero.MainHero.Clan.Kingdom == ROTKingdoms.Dragonstone)
            {
                TaleWorlds.CampaignSystem.Actions.ChangeKingdomAction.ApplyByLeaveWithRebellionAgainstKingdom(Hero.MainHero.Clan, false);
            }

            // Runs last so every clan has already left the kingdom being destroyed; the check
            // skips a kingdom already eliminated.
            if(!ROTKingdoms.IsEliminated(ROTKingdoms.Dragonstone))
            {
                TaleWorlds.CampaignSystem.Actions.DestroyKingdomAction.Apply(ROTKingdoms.Dragonstone);
            }
            OpenPopup();
        }
        /// <summary>
        /// Returns false unconditionally, unlike ConditionsMet, which gates the start.
        /// </summary>
        public override bool ConditionsHold()
        {
            return false;
        }
    }
}
