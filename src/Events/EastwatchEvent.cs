/*
 * Fires a one-time story event once at least 280 days have passed since campaign start, provided
 * Stannis, his Dragonstone kingdom and his clan are all still active. Starting it opens the popup
 * and switches the music. The map changes wait for a daily tick at least one day later, where
 * MainCheck runs again before Eastwatch by the Sea goes to Stannis and his Storm's End and
 * Dragonstone holdings may pass to the Joffrey clan leader. The event is completed on that tick
 * whether or not the second check passed.
 */
using psai.net;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Localization;

namespace ROT.Events
{
    class EastwatchEvent : EventBase
    {

        public EastwatchEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {

            Title = new TextObject("{=ROTVFZM1Yqz}Stannis to Eastwatch").ToString();
            UpperText = new TextObject("{=ROTDZGEN7X2}Stannis Baratheon agrees to leave Dragonstone and sails for Eastwatch by the Sea to aid the Night's Watch after receiving a raven from Maester Aemon pleading for help.").ToString();
            LowerText = new TextObject("{=ROTHjeczBrk}Melisandre burns a prisoner at the stake for R'hllor's blessing on their voyage.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "eastwatch";

        }

        public override bool ConditionsMet()
        {
            // Any nonzero TotalEvents makes the event ineligible, so it can only be chosen while
            // that count is zero.
            if (TotalEvents > 0)
            {
                return false;
            }

            // Example: in a campaign that started on day 0, the event becomes eligible on day 280,
            // and on day 279 this still returns false.
            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(280))
            {
                return false;
            }

            if (MainCheck()) return true;

            return false;
        }

        private bool MainCheck()
        {
            // ConditionsMet and DailyTickEvent both call this, so the state checked when the event
            // is chosen is checked again before any settlement changes hands.
            return ROTLords.StannisBaratheon.NotDeadOrWhiteWalker() && !ROTKingdoms.IsEliminated(ROTKingdoms.Dragonstone) && !ROTClans.IsEliminated(ROTClans.BaratheonStannis);
        }

        public override void StartEvent()
        {
            base.StartEvent();
            OpenPopup();

            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(425);
        }

        public override void DailyTickEvent()
        {
            if (EventStartTime.ElapsedDaysUntilNow < 1)
            {
                return;
            }

            if (MainCheck())
            {
                ChangeOwnerOfSettlementAction.ApplyByDefault(ROTLords.StannisBaratheon, ROTSettlements.EastwatchbytheSea);
                // The two holdings are tested independently. Each one moves only if Stannis's clan
                // still owns it, the Joffrey clan survives to supply a leader, and the settlement
                // is not under siege.
                if (ROTSettlements.StormsEnd.OwnerClan == ROTClans.BaratheonStannis && !ROTClans.IsEliminated(ROTClans.BaratheonJoffrey) && !ROTSettlements.StormsEnd.IsUnderSiege)
                    ChangeOwnerOfSettlementAction.ApplyByDefault(ROTClans.BaratheonJoffrey.Leader, ROTSettlements.StormsEnd);
                if (ROTSettlements.Dragonstone.OwnerClan == ROTClans.BaratheonStannis && !ROTClans.IsEliminated(ROTClans.BaratheonJoffrey) && !ROTSettlements.Dragonstone.IsUnderSiege)
                    ChangeOwnerOfSettlementAction.ApplyByDefault(ROTClans.BaratheonJoffrey.Leader, ROTSettlements.Dragonstone);
            }
            CompleteEvent();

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
