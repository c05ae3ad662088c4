/*
 * Scripts Ramsay taking over the Dreadfort: after day 300, with the Bolton clan standing and both
 * Ramsay and Roose alive, a popup opens and the changes are applied from the daily tick at least
 * one day later.
 */
using psai.net;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Localization;

namespace ROT.Events
{
    internal class RamsayEvent : EventBase
    {
        public RamsayEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Title = new TextObject("{=ramsayevent1}A Bastard to Lord").ToString();
            UpperText = new TextObject("{=ramsay2}Roose Bolton is dead and Ramsay Bolton is the lord of the Dreadfort.").ToString();
            LowerText = new TextObject("{=ramsay3}It's reported he was poisoned by his enemies.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "ramsay";
        }

        public override bool ConditionsMet()
        {
            // Fires at most once, and not before 300 days into the campaign.
            if (TotalEvents > 0) return false;
            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(300f))
            {
                return false;
            }
            else if (MainCheck())
            {
                return true;
            }

            return false;
        }

        private bool MainCheck()
        {
            // Condition check for event
            return !ROTClans.IsEliminated(ROTClans.Bolton) && ROTLords.RamsaySnow.NotDeadOrWhiteWalker() && ROTLords.RooseBolton.NotDeadOrWhiteWalker();
        }

        public override void StartEvent()
        {
            base.StartEvent();
            OpenPopup();
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(420);
        }

        public override void DailyTickEvent()
        {
            if (EventStartTime.ElapsedDaysUntilNow < 1) return;

            // The check repeats, so if Ramsay or Roose died in the meantime nothing happens and it
            // runs again on the next daily tick.
            if (MainCheck())
            {
                if (ROTLords.RamsaySnow.NotDeadOrWhiteWalker())
                {
                    // Ramsay is made clan leader before Roose is killed, so Roose no longer leads
                    // the clan when he dies.
                    ChangeClanLeaderAction.ApplyWithSelectedNewLeader(ROTClans.Bolton, ROTLords.RamsaySnow);
                }
                KillCharacterAction.ApplyByMurder(ROTLords.RooseBolton, null, true);
                // The Karstark clan moves to the Westerlands when Harold is alive and both the
                // clan and that kingdom survive.
                if (ROTLords.HaroldKarstark.NotDeadOrWhiteWalker() && !ROTClans.Karstark.IsEliminated && !ROTKingdoms.Westerlands.IsEliminated)
                {
                    ChangeKingdomAction.ApplyByJoinToKingdom(ROTClans.Karstark, ROTKingdoms.Westerlands, true);
                }
                CompleteEvent();
            }
        }

        public override bool ConditionsHold()
        {
            return true;
        }

        /// <summary>
        /// Empty; all effects come from DailyTickEvent.
        /// </summary>
        public override void HandleDoneButton()
        {
        }
    }
}
