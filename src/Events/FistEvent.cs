/*
 * Shows a popup announcing that the undead have overrun the Fist of the First Men. Initialize sets
 * the popup's text, buttons and images, and ConditionsMet decides when the event may fire.
 * StartEvent opens the popup and switches the music. The daily tick and the Done button do
 * nothing, and ConditionsHold always returns true.
 */
using Helpers;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;
using psai.net;

namespace ROT.Events
{
    internal class FistEvent : EventBase
    {
        public FistEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Title = new TextObject("{=ROTRcQV5TQA}The Undead Swarm the Fist of the First Men").ToString();
            UpperText = new TextObject("{=ROTTOQI5z8g}The Night's Watch mount an honorable defense at the Fist.").ToString();
            LowerText = new TextObject("{=ROTCy0tyZ7c}But the undead hordes overtake them.").ToString();

            CancelButtonEnabled = false;
            DoneButtonEnabled = true;

            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();

            BackgroundImage = "event-bg";
            HeaderImage = "fist";
        }

        public override bool ConditionsMet()
        {
            // Once the event has occurred at all, it is blocked.
            if (TotalEvents > 0)
            {
                return false;
            }

            // This only matches when the Fist's map faction is itself a Clan, and that clan must
            // pass IsWhiteWalker. A map faction of any other type falls through to false.
            if (ROTSettlements.FistoftheFirstMen.MapFaction is Clan clan && clan.IsWhiteWalker())
            {
                return true;
            }

            return false;
        }

        public override void StartEvent()
        {
            base.StartEvent();
            OpenPopup();

            // The current music stops before the event's own segment plays.
            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(428);
        }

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
