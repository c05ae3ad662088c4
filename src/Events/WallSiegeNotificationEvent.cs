/*
 * Announces that the Freefolk are marching south, the first step of the Wall sequence. It becomes
 * eligible 260 days after campaign start, earlier than WallSiegeEvent, provided none of it,
 * WallSiegeEvent or WallEvent has occurred and SiegeLeaderReadyToAttackTarget passes. Starting it
 * opens the popup, switches the music and frees the siege leader if captive. The instance is kept
 * in a static field because WallSiegeEvent requires this event's TotalEvents to be nonzero.
 */
using Helpers;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using psai.net;

namespace ROT.Events
{
    internal class WallSiegeNotificationEvent : EventBase
    {
        internal static WallSiegeNotificationEvent Instance;
        public WallSiegeNotificationEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Instance = this;
            Title = new TextObject("{=wall111}Freefolk March South").ToString();
            UpperText = new TextObject("{=wall112}An unprecedented unification of the tribes north of the wall marches south through the haunted forest.").ToString();
            LowerText = new TextObject("{=wall113}If you want to help the Night's Watch defend the civilized world, or even come to the aid wildlings, you must head north now.").ToString();

            CancelButtonEnabled = false;
            DoneButtonEnabled = true;

            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();

            BackgroundImage = "event-bg";
            HeaderImage = "freefolk1";
        }

        public override bool ConditionsMet()
        {
            // Once the siege itself has fired, the warning no longer applies.
            if (TotalEvents > 0 || WallSiegeEvent.Instance.TotalEvents > 0)
            {
                return false;
            }

            // This 260-day threshold comes before the siege's 274, giving the player time to
            // travel north.
            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(260))
            {
                return false;
            }

            if (WallEvent.Instance.TotalEvents > 0)
            {
                return false;
            }

            // This check can already release a captive leader on its own.
            if (WallSiegeEvent.SiegeLeaderReadyToAttackTarget())
            {
                return true;
            }

            return false;
        }

        public override void StartEvent()
        {
            base.StartEvent();
            OpenPopup();

            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(425);

            // The leader is released again here in case he was captured between the condition
            // check and the start.
            if (ROTLords.ManceRayder.IsPrisoner)
            {
                EndCaptivityAction.ApplyByEscape(ROTLords.ManceRayder);
            }
        }

        public override bool ConditionsHold()
        {
            return false;
        }
    }
}
