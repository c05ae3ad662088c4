/*
 * Opens an early story event, eligible two days after campaign start with no condition besides
 * TotalEvents being zero. All of its effects happen in StartEvent. The popup opens,
 * ROTEvents.OnNedDeath runs, the music switches, Joffrey and Robb each lose 80 relation toward the
 * other, and the Stark clan gains 3000 influence. The daily tick only calls CompleteEvent, and
 * only while less than one day has elapsed since the start.
 */
using psai.net;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Localization;

namespace ROT.Events
{
    class NedEvent : EventBase
    {

        public NedEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {

            Title = new TextObject("{=ROT3I4POW6w}Execution of Ned Stark").ToString();
            UpperText = new TextObject("{=ROTop0O9Ise}Ned Stark has just been executed for treason. The lion and the wolf are at each other's throats. Stannis and Renly Baratheon are calling their banners to claim what they think is rightfully theirs. The War of the Five Kings has begun.").ToString();
            LowerText = new TextObject("{=ROTKcevrxNg}You have been thrust into this grim world of deceit and treachery. Amidst all the turmoil, lies many opportunities to make a name for yourself. What path will you choose? Just remember, if you play the Game of Thrones, you win or you die.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "ned_stark";

        }

        public override bool ConditionsMet()
        {
            if (TotalEvents > 0)
            {
                return false;
            }

            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(2))
            {
                return false;
            }

            // Unlike the other events here, there is no MainCheck, so none of the lords involved
            // are tested before the event starts.
            return true;
        }

        public override void StartEvent()
        {
            base.StartEvent();
            OpenPopup();
            ROTEvents.OnNedDeath();
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(418);

            // These relation changes are applied at start with no check that Joffrey or Robb is
            // still alive.
            ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.JoffreyBaratheon, ROTLords.RobbStark, -80, false);
            ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.RobbStark, ROTLords.JoffreyBaratheon, -80, false);

            ChangeClanInfluenceAction.Apply(ROTClans.Stark, 3000);
        }

        public override void DailyTickEvent()
        {
            // Completion depends on the elapsed time being under one day; once a full day has
            // passed, this method does nothing.
            if (EventStartTime.ElapsedDaysUntilNow < 1)
            {
                CompleteEvent();
            }
        }

        public override bool ConditionsHold()
        {
            return false;
        }

        public override void HandleDoneButton()
        {
        }

    }
}
