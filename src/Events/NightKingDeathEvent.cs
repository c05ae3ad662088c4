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
    internal class NightKingDeathEvent : EventBase
    {
        public NightKingDeathEvent() //don't forget to add this to the main subModule if you add a new event
        {
            Initialize();
        }

        public override void Initialize()
        {
            //Title of the Event Panel window
            Title = new TextObject("{=ROTq9VmC243}The Army Of The Dead Is No More").ToString();

            //Upper text The first screen that pops up when the event is triggered
            UpperText = new TextObject("{=ROT2TX8j6fk}The Night King has been dispatched. The curse of undeath leaves the bodies of the reanimated as their bodies fall like sacks of bones that they are.").ToString();

            //Lower text: The screen that pops after "continue" is hit on the first screen
            LowerText = new TextObject("{=ROTDH7x1wSt}All fates lie in the choices of the living now. What path will you take?").ToString();

            // Only the Continue button is shown, so the popup has a single way to close.
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";

            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();

            //Background image:  See ROTEvents.cs for possible other images
            BackgroundImage = "event-bg";

            //Header image:  See ROTEvents.cs for existing images or make your own by adding them to the SubModule.xml like the others
            HeaderImage = "nightking";
        }

        public override bool ConditionsMet()
        {
            // Never fires on its own; it only appears when something calls StartEvent directly.
            return false; //triggered manually only.
        }

        public override void StartEvent()
        {
            base.StartEvent();

            OpenPopup();
            // Current music is stopped before segment 424 starts; the Jeor and Riverlands events
            // play the same segment.
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(424);
        }

        /// <summary>
        /// Nothing happens day to day and CompleteEvent is never called here, so the popup and
        /// music are the whole effect.
        /// </summary>
        public override void DailyTickEvent()
        {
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
