/*
 * Runs a one-time event in which Rickard Karstark is executed, eligible after 100 days while he
 * and his clan are still active. StartEvent only opens the popup and changes the music. The
 * consequences wait for a daily tick at least one day later and happen only if MainCheck still
 * passes. Harold then takes over the clan, Rickard is killed, Harold and Robb lose 80 relation
 * with each other, and Karstark may join the Dragonstone kingdom before the event completes.
 */
using psai.net;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Localization;

namespace ROT.Events
{
    class RickardKarstarkExecutionEvent : EventBase
    {

        public RickardKarstarkExecutionEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {

            Title = new TextObject("{=ROTRk8CXPzh}Rickard Karstark Execution").ToString();
            UpperText = new TextObject("{=ROTc8xTaFcJ}Lord Rickard Karstark is executed by King Robb Stark for exacting his revenge on some young Lannister prisoners for the death of his two sons by Jaime Lannister.").ToString();
            LowerText = new TextObject("{=ROTqQ2PTcKy}House Karstark's troops march back home to Karhold and proclaim for King Stannis Baratheon.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "rickard";

        }

        public override bool ConditionsMet()
        {
            if (TotalEvents > 0)
            {
                return false;
            }

            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(100))
            {
                return false;
            }

            if (MainCheck()) return true;

            return false;
        }

        private bool MainCheck()
        {
            return !ROTClans.IsEliminated(ROTClans.Karstark) && ROTLords.RickardKarstark.NotDeadOrWhiteWalker();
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

            // While this recheck fails, the method returns without calling CompleteEvent, so the
            // event stays open for later ticks.
            if (MainCheck())
            {
                // The new leader is set before the kill so the clan has Harold in charge when
                // Rickard dies; if Harold is dead or a White Walker, this step is skipped.
                if (ROTLords.HaroldKarstark.NotDeadOrWhiteWalker()) ChangeClanLeaderAction.ApplyWithSelectedNewLeader(ROTClans.Karstark, ROTLords.HaroldKarstark);
                KillCharacterAction.ApplyByMurder(ROTLords.RickardKarstark);
                ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.HaroldKarstark, ROTLords.RobbStark, -80, false);
                ChangeRelationAction.ApplyRelationChangeBetweenHeroes(ROTLords.RobbStark, ROTLords.HaroldKarstark, -80, false);
                // Karstark switches to Dragonstone only if it survived the killing, still belongs
                // to The North and the Dragonstone kingdom exists; a clan already in another
                // kingdom stays where it is.
                if (!ROTClans.IsEliminated(ROTClans.Karstark) && ROTClans.Karstark.Kingdom == ROTKingdoms.TheNorth && !ROTKingdoms.IsEliminated(ROTKingdoms.Dragonstone)) ChangeKingdomAction.ApplyByJoinToKingdom(ROTClans.Karstark, ROTKingdoms.Dragonstone, true);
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
