/*
 * Scripts Jon Snow becoming King in the North: after day 325, with the Snow clan standing, Jon
 * alive and Robb Stark dead, a popup opens, and the campaign changes are applied from the daily
 * tick at least a day later.
 */
using psai.net;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Localization;

namespace ROT.Events
{
    internal class JonEvent : EventBase
    {
        public JonEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Title = new TextObject("{=jonevent1}King in the North").ToString();
            UpperText = new TextObject("{=jonevent2}Jon Snow is murdered by his fellow men of the Night's Watch. Melisandre brings Jon's fire back from the unknown and he awakes!").ToString();
            LowerText = new TextObject("{=jonevent3}Jon Snow departs the Night's Watch, his oath fulfilled. In a meeting with the northern lords still loyal to house Stark, Jon Snow is proclaimed King in the North!").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "jon_rez";
        }

        public override bool ConditionsMet()
        {
            // Fires at most once, and not before 325 days into the campaign.
            if (TotalEvents > 0) return false;
            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(325f))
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
            return !ROTClans.IsEliminated(ROTClans.Snow) && ROTLords.JonSnow.NotDeadOrWhiteWalker() && ROTLords.RobbStark.IsDead;
        }

        public override void StartEvent()
        {
            base.StartEvent();
            OpenPopup();
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(419);
        }

        public override void DailyTickEvent()
        {
            // Changes wait until at least a full day has passed since the event started.
            if (EventStartTime.ElapsedDaysUntilNow < 1) return;

            // The check is repeated; if it no longer holds, for example because Jon has died,
            // nothing is applied that day and it reruns on the next daily tick, so CompleteEvent
            // is only reached after it passes.
            if (MainCheck())
            {
                if (ROTLords.JonSnow.NotDeadOrWhiteWalker() && !ROTClans.Snow.IsEliminated && !ROTKingdoms.TheNorth.IsEliminated)
                {
                    // The Snow and Giantsbane clans join the North first, so the ruling-clan
                    // change below only happens when the Snow clan is really in the North.
                    ChangeKingdomAction.ApplyByJoinToKingdom(ROTClans.Snow, ROTKingdoms.TheNorth, true);
                }
                if (ROTLords.TormundGiantsbane.NotDeadOrWhiteWalker() && !ROTClans.Giantsbane.IsEliminated && !ROTKingdoms.TheNorth.IsEliminated)
                {
                    ChangeKingdomAction.ApplyByJoinToKingdom(ROTClans.Giantsbane, ROTKingdoms.TheNorth, true);
                }                
                if (ROTLords.JonSnow.NotDeadOrWhiteWalker() && ROTClans.Snow.Kingdom == ROTKingdoms.TheNorth)
                {
                    ChangeRulingClanAction.Apply(ROTKingdoms.TheNorth, ROTClans.Snow);
                }
                if (ROTLords.JonSnow.NotDeadOrWhiteWalker())
                {
                    // Jon and Tormund are moved to White Harbor by a delayed teleport rather than
                    // placed there at once.
                    TeleportHeroAction.ApplyDelayedTeleportToSettlement(ROTLords.JonSnow, ROTSettlements.WhiteHarbor);
                }
                if (ROTLords.TormundGiantsbane.NotDeadOrWhiteWalker())
                {
                    TeleportHeroAction.ApplyDelayedTeleportToSettlement(ROTLords.TormundGiantsbane, ROTSettlements.WhiteHarbor);
                }
                if (ROTLords.AlliserThorne.NotDeadOrWhiteWalker())
                {
                    KillCharacterAction.ApplyByMurder(ROTLords.AlliserThorne, null, true);
                }
                // Halfhand becomes the ruling clan of the Night's Watch only when Eddison Tollet
                // is alive and the clan survives.
                if (ROTLords.EddisonTollet.NotDeadOrWhiteWalker() && !ROTClans.Halfhand.IsEliminated)
                {
                    ChangeRulingClanAction.Apply(ROTKingdoms.NightsWatch, ROTClans.Halfhand);
                }
                CompleteEvent();
            }
        }

        public override bool ConditionsHold()
        {
            return true;
        }

        /// <summary>
        /// Empty because every effect is applied in DailyTickEvent, not on the button.
        /// </summary>
        public override void HandleDoneButton()
        {
        }
    }
}
