using ROT.Misc;
using psai.net;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.ViewModelCollection.Encounter;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.ViewModelCollection.GameMenu;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using System.Linq;
namespace ROT.Events
{
    internal class JeorMutinyEvent : EventBase
    {
        public JeorMutinyEvent() //don't forget to add this to the main subModule if you add a new event
        {
            Initialize();
        }

        public override void Initialize()
        {
            //Title of the Event Panel window
            Title = new TextObject("{=ROTnSOdZKwe}Mutiny at the Crasters Keep").ToString();

            //Upper text The first screen that pops up when the event is triggered
            UpperText = new TextObject("{=ROTaYw2Lo0u}Lord Commander of the Night's Watch, Jeor Mormont was killed by his own men at Craster's Keep.").ToString();

            //Lower text: The screen that pops after "continue" is hit on the first screen
            LowerText = new TextObject("{=ROT7EnzuABD}Alliser Thorne assumes the role of acting lord commander, until a leader is decided.").ToString();

            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";

            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();

            //Background image:  See ROTEvents.cs for possible other images
            BackgroundImage = "event-bg";

            //Header image:  See ROTEvents.cs for existing images or make your own by adding them to the SubModule.xml like the others
            HeaderImage = "jeor";
        }

        public override bool ConditionsMet()
        {
            // This prevents the event from triggering multiple times, once it has triggered once it won't trigger again
            if (TotalEvents > 0)
            {
                return false;
            }

            // Only allow after 150 in-game days
            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(150f))
            {
                // Measured from campaign start: with CampaignStartTime at day 0, checks before day
                // 150 stop here.
                return false;
            }

            if (MainCheck())
                return true; //if the Main Check passes, we are ok to fire the event

            return false;
        }

        private bool MainCheck()
        {
            // Needs both the Mormont Night's Watch clan to exist and Jeor to be neither dead nor a
            // White Walker. The same test gates the trigger and the daily effect.
            return (!ROTClans.IsEliminated(ROTClans.MormontNightsWatch) &&
                    ROTLords.JeorMormont.NotDeadOrWhiteWalker());
        }

        public override void StartEvent()
        {
            base.StartEvent();

            OpenPopup();
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(424);
        }

        public override void DailyTickEvent()
        {
            // The takeover waits until at least one full day after the popup; earlier ticks return
            // here.
            if (EventStartTime.ElapsedDaysUntilNow < 1) //only want this to run once a day
                return;

            // Rechecked because Mormont or Jeor may be gone by now. If the check fails, nothing is
            // changed and CompleteEvent is not called, so the check repeats on later ticks.
            if (MainCheck())
            {
                // Alliser Thorne takes control
                if (ROTLords.AlliserThorne.NotDeadOrWhiteWalker())
                {
                    ChangeRulingClanAction.Apply(ROTKingdoms.NightsWatch, ROTClans.Thorne);
                }
                else
                {
                    // If Thorne is not alive, pick any remaining clan
                    var candidate = ROTKingdoms.NightsWatch.Clans
                        .Where(c => c != ROTClans.MormontNightsWatch)
                        .FirstOrDefault();

                    // Candidate is the first Night's Watch clan other than Mormont. It is null
                    // when Mormont is the only clan, and then rule is not reassigned before
                    // Mormont is destroyed.
                    if (candidate != null)
                    {
                        ChangeRulingClanAction.Apply(ROTKingdoms.NightsWatch, candidate);
                    }
                }

                // Remove Mormont clan and Jeor
                DestroyClanAction.ApplyByClanLeaderDeath(ROTClans.MormontNightsWatch);
                KillCharacterAction.ApplyByMurder(ROTLords.JeorMormont, null, true);
                // Reached only after the takeover has run, so the event finishes once.
                CompleteEvent();
            }
        }

        public override bool ConditionsHold()
        {
            return true;
        }

        public override void HandleDoneButton()
        {
        }
    }
}
