/*
 * Runs a one-time event in which House Bolton and House Frey defect to the Westerlands, eligible
 * after four campaign years while Roose Bolton, Ramsay Snow and The North are all still active.
 * StartEvent only calls the base method, so nothing is shown at first. The daily tick waits
 * fourteen days and then repeats MainCheck. If the check passes, the clans change kingdom, Ramsay
 * takes over House Bolton, and only then does the popup open, so the player sees it after the
 * changes. The event completes after the wait whether or not the check passed.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using ROT.Misc;

namespace ROT.Events
{
    class RooseDeathEvent : EventBase
    {

        public RooseDeathEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {

            Title = new TextObject("{=ROTevKPxRyQ}The Demise of Roose Bolton.").ToString();
            UpperText = new TextObject("{=ROTGloU9lai}A weary messenger arrives at your camp, bearing news of recent events. 'My lord,' he begins, 'as you may know, Roose Bolton has met an untimely end, and a most heinous plot was uncovered of the treachery of House Bolton as well as House Frey. They quickly change allegiance to the Westerlands and are now counted as enemies of House Stark and Tully.'").ToString();
            LowerText = new TextObject("{=ROT4f9vs6LD}Robb Stark takes one on the chin and looses some bannermen and a bridge, but the war rages on. Will you use this conflict to climb the ladder or wait for the dust to settle?").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "roose_bolton";

        }

        public override bool ConditionsMet()
        {
            if (TotalEvents > 0)
            {
                return false;
            }

            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Years(4))
            {
                return false;
            }

            if (MainCheck()) return true;

            return false;
        }

        private bool MainCheck()
        {
            return ROTLords.RooseBolton.NotDeadOrWhiteWalker() && ROTLords.RamsaySnow.NotDeadOrWhiteWalker() && !ROTKingdoms.IsEliminated(ROTKingdoms.TheNorth);
        }

        public override void StartEvent()
        {
            base.StartEvent();
        }

        public override void DailyTickEvent()
        {
            // The base tick logic runs before the 14-day wait; the other events here do not call
            // the base method from their tick.
            base.DailyTickEvent();
            
            if (EventStartTime.ElapsedDaysUntilNow < 14)
            {
                return;
            }

            if (MainCheck())
            {
                // Each defection is checked separately, so Frey can still move if Bolton is
                // eliminated and vice versa; both moves need the Westerlands kingdom to exist.
                if (!ROTClans.IsEliminated(ROTClans.Bolton) && !ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands)) ChangeKingdomAction.ApplyByJoinToKingdom(ROTClans.Bolton, ROTKingdoms.Westerlands, true);

                if (!ROTClans.IsEliminated(ROTClans.Frey) && !ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands)) ChangeKingdomAction.ApplyByJoinToKingdom(ROTClans.Frey, ROTKingdoms.Westerlands, true);
                

                if (ROTLords.RamsaySnow.NotDeadOrWhiteWalker() && !ROTClans.IsEliminated(ROTClans.Bolton)) ChangeClanLeaderAction.ApplyWithSelectedNewLeader(ROTClans.Bolton, ROTLords.RamsaySnow);

                // The popup opens only when MainCheck passes, so if Roose, Ramsay or The North
                // fell during the wait, the event completes without showing anything.
                OpenPopup();
            }

            CompleteEvent();
        }

        public override bool ConditionsHold()
        {
            return true;
        }

    }
}
