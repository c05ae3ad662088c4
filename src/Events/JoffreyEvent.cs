/*
 * Runs a one-time event in which Joffrey is murdered, once at least 250 days have passed and both
 * Joffrey and his clan are still active. StartEvent shows the popup and changes the music at once,
 * while the killing waits for a daily tick at least one day later. On that tick the same check
 * runs again. Only if it still passes does Cersei take over the clan, Joffrey die and the event
 * complete.
 */
using psai.net;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Localization;
using ROT.Misc;

namespace ROT.Events
{
    class JoffreyEvent : EventBase
    {

        public JoffreyEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {

            Title = new TextObject("{=ROTHe3TFq5U}The Purple Wedding").ToString();
            UpperText = new TextObject("{=ROTyordaNAJ}King Joffrey Baratheon was murdered in horrific fashion by a poison called 'the strangler' at his wedding feast.").ToString();
            LowerText = new TextObject("{=ROTAsEr22J2}Many say that the imp is to blame, his very uncle, Tyrion Lannister, who was imprisoned, but managed to escape and flee the realm.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "joffrey";

        }

        public override bool ConditionsMet()
        {
            if (TotalEvents > 0)
            {
                return false;
            }

            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(250))
            {
                return false;
            }

            if (MainCheck()) return true;

            return false;
        }

        private bool MainCheck()
        {
            // The daily tick reuses this check, so the murder only happens if Joffrey and his clan
            // survived the delay after the popup.
            return !ROTClans.IsEliminated(ROTClans.BaratheonJoffrey) && ROTLords.JoffreyBaratheon.NotDeadOrWhiteWalker();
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
            if (EventStartTime.ElapsedDaysUntilNow < 1)
            {
                return;
            }

            if (MainCheck())
            {
                // Leadership is handed over before the kill, so the clan already has Cersei as
                // leader when Joffrey dies; if she is dead or a White Walker, no leader is
                // selected here.
                if (ROTLords.CerseiLannister.NotDeadOrWhiteWalker()) ChangeClanLeaderAction.ApplyWithSelectedNewLeader(ROTClans.BaratheonJoffrey, ROTLords.CerseiLannister);
                KillCharacterAction.ApplyByMurder(ROTLords.JoffreyBaratheon);
                // CompleteEvent is reached only when MainCheck passes, so while it fails the event
                // stays uncompleted and the check runs again on a later tick.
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
