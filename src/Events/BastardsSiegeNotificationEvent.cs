/*
 * Announces Jon Snow's march on Winterfell, the first step of the Bastards chain. It fires once,
 * only if neither the siege nor its outcome event has happened, at least 350 days into the
 * campaign, and only when BastardsSiegeEvent reports its leader ready and Robb Stark is dead. On
 * start it shows the popup, switches the music, frees Jon if he is a prisoner and gives his clan
 * 2000 influence.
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
    class BastardsSiegeNotificationEvent : EventBase
    {
        internal static BastardsSiegeNotificationEvent Instance;

        public BastardsSiegeNotificationEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Instance = this;

            Title = new TextObject("{=bastard1}To Winterfell").ToString();
            UpperText = new TextObject("{=bastard2}The King in the North calls all banners still loyal to House Stark.").ToString();
            LowerText = new TextObject("{=bastard3}They march towards Winterfell!").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "jon";
        }

        public override bool ConditionsMet()
        {
            if (TotalEvents > 0 || BastardsSiegeEvent.Instance.TotalEvents > 0 || BastardsEvent.Instance.TotalEvents > 0)
            {
                return false;
            }
            else if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(350))
            {
                return false;
            }
            else if (BastardsSiegeEvent.SiegeLeaderReadyToAttackTarget() && ROTLords.RobbStark.IsDead)
            {
                return true;
            }
            return false;
        }

        public override void StartEvent()
        {
            base.StartEvent();
            OpenPopup();

            psai.net.PsaiCore.Instance.StopMusic(true);
            psai.net.PsaiCore.Instance.PlaySegment(429);

            // Only acts when Jon is a prisoner; a free Jon is left as he is.
            if (ROTLords.JonSnow.IsPrisoner)
                EndCaptivityAction.ApplyByEscape(ROTLords.JonSnow);

            ChangeClanInfluenceAction.Apply(ROTClans.Snow, 2000f);
        }

        public override bool ConditionsHold()
        {
            return false;
        }
    }
}
