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
namespace ROT.Events
{
    internal class RiverlandsDeclareWarEvent : EventBase
    {
        public RiverlandsDeclareWarEvent() //don't forget to add this to the main subModule if you add a new event
        {
            Initialize();
        }

        public override void Initialize()
        {
            //Title of the Event Panel window
            Title = new TextObject("{=ROTRhKTB9hN}Riverlands Join the Fight").ToString();

            //Upper text The first screen that pops up when the event is triggered
            UpperText = new TextObject("{=ROTKXX4JKWX}The Riverlands declare war against the crown.").ToString();

            //Lower text: The screen that pops after "continue" is hit on the first screen
            LowerText = new TextObject("{=ROTXwPmtRmP}House Tully pledges fealty to the King in the North.").ToString();

            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";

            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();

            //Background image:  See ROTEvents.cs for possible other images
            BackgroundImage = "event-bg";

            //Header image:  See ROTEvents.cs for existing images or make your own by adding them to the SubModule.xml like the others
            HeaderImage = "riverlands";
        }

        public override bool ConditionsMet()
        {
            // This prevents the event from triggering multiple times, once it has triggered once it won't trigger again
            if (TotalEvents > 0)
            {
                return false;
            }

            // Only allow after 25 in-game days
            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(25f))
            {
                // Eligible from day 25 after campaign start; at day 24 this still returns.
                return false;
            }

            if (MainCheck())
                return true; //if the Main Check passes, we are ok to fire the event

            return false;
        }

        private bool MainCheck()
        {
            // Gates both the trigger and the relation change, and looks only at the Riverlands
            // kingdom.
            return !ROTKingdoms.IsEliminated(ROTKingdoms.Riverlands);
        }

        public override void StartEvent()
        {
            base.StartEvent();

            // Popup and music play on the trigger; the world changes come at least a day later in
            // DailyTickEvent.
            OpenPopup();
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(424);
        }

        public override void DailyTickEvent()
        {
            // Relations change only once a full day has passed since the popup opened.
            if (EventStartTime.ElapsedDaysUntilNow < 1) //only want this to run once a day
                return;

            // If the Riverlands kingdom has been eliminated, nothing is applied and CompleteEvent
            // is skipped, so the check is repeated on later ticks.
            if (MainCheck())
            {
                // Each hero pair is changed from both sides, 80 per call: Brynden and Edmure Tully
                // toward Robb Stark, and back.
                ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.BryndenTully, ROTLords.RobbStark, 80);
                ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.RobbStark, ROTLords.BryndenTully, 80);
                ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.EdmureTully, ROTLords.RobbStark, 80);
                ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.RobbStark, ROTLords.EdmureTully, 80);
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
