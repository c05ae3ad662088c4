/*
 * Announces that Stannis sails for King's Landing, which opens the Blackwater chain. It fires
 * once, at least 170 days into the campaign, before BlackwaterSiegeEvent or BlackwaterEvent has
 * occurred, when BlackwaterSiegeEvent.SiegeLeaderReadyToAttackTarget reports Stannis ready. Its
 * having fired is what BlackwaterSiegeEvent.ConditionsMet requires, and that event also waits
 * until day 177.
 */
using Helpers;
using ROT.Misc;
using psai.net;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Localization;

namespace ROT.Events
{
    class BlackwaterSiegeNotificationEvent : EventBase
    {
        internal static BlackwaterSiegeNotificationEvent Instance;

        public BlackwaterSiegeNotificationEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Instance = this;

            Title = new TextObject("{=ROTd0hD1DmL}Stannis Sails for King's Landing").ToString();
            UpperText = new TextObject("{=ROTDX2yMuTH}Stannis gathers all his bannermen and sails for King's Landing to claim what is rightfully his.").ToString();
            LowerText = new TextObject("{=ROTxr7w26Pu}Will you ride to join the battle or just let fate decide the outcome?").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "StannisSetsSail";
        }

        public override bool ConditionsMet()
        {
            // The readiness check in the last branch can free a captured Stannis, so polling these
            // conditions can change his state even when the result is false; that check only runs
            // once the first two gates pass.
            if (TotalEvents > 0 || BlackwaterSiegeEvent.Instance.TotalEvents > 0 || BlackwaterEvent.Instance.TotalEvents > 0)
            {
                return false;
            }
            else if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(170))
            {
                return false;
            }
            else if (BlackwaterSiegeEvent.SiegeLeaderReadyToAttackTarget())
            {
                return true;
            }
            return false;
        }

        public override void StartEvent()
        {
            // The escape below matches the release already done inside the readiness check.
            base.StartEvent();
            OpenPopup();

            psai.net.PsaiCore.Instance.StopMusic(true);
            psai.net.PsaiCore.Instance.PlaySegment(419);

            // Does nothing if false here
            if (ROTLords.StannisBaratheon.IsPrisoner)
                EndCaptivityAction.ApplyByEscape(ROTLords.StannisBaratheon);
        }

        public override bool ConditionsHold()
        {
            return false;
        }
    }
}
