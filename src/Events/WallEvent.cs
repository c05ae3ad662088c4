/*
 * Reports how the siege of the Wall ended, once WallSiegeEvent has occurred and is no longer
 * active. Initialize sets the Night's Watch victory text and stores the instance in a static
 * field. WallSiegeEvent and WallSiegeNotificationEvent check this event through that field.
 * StartEvent replaces the text with the Freefolk victory when the Wall's owner shares the Rayder
 * clan's map faction, and records this in the saved ManceWon flag.
 */
using Helpers;
using ROT.Misc;
using System.Linq;
using SandBox.View.Map;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using psai.net;

namespace ROT.Events
{
    internal class WallEvent : EventBase
    {
        /// <summary>
        /// Set by Initialize; the other Wall events read TotalEvents through it to stop themselves
        /// once the outcome has been shown.
        /// </summary>
        internal static WallEvent Instance;

        /// <summary>
        /// This flag is saved with the campaign, so the Freefolk outcome chosen in StartEvent
        /// survives a reload.
        /// </summary>
        [TaleWorlds.SaveSystem.SaveableField(1)]
        public bool ManceWon;

        public WallEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Instance = this;

            Title = new TextObject("{=wall333}Wildlings Routed").ToString();
            UpperText = new TextObject("{=wall334}Mance Rayder has been defeated!").ToString();
            LowerText = new TextObject("{=wall335}The Men of the Night's Watch valiantly defend the Seven Kingdoms and defeat repel the attack of the Freefolk!").ToString();

            CancelButtonEnabled = false;
            DoneButtonEnabled = true;

            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();

            BackgroundImage = "event-bg";
            HeaderImage = "freefolk3";
        }

        public override bool ConditionsMet()
        {
            if (TotalEvents > 0)
            {
                return false;
            }

            if (MainCheck())
            {
                return true;
            }

            return false;
        }

        private bool MainCheck()
        {
            // The siege event must have occurred and must no longer be active, so this outcome
            // always follows it.
            return WallSiegeEvent.Instance.TotalEvents > 0 && !WallSiegeEvent.Instance.IsActive;
        }

        public override void StartEvent()
        {
            base.StartEvent();

            // The comparison is by map faction, not by clan. Any clan in the Rayder clan's faction
            // that holds the Wall counts as a Freefolk win.
            if (ROTSettlements.TheWall.OwnerClan.MapFaction == ROTClans.Rayder.MapFaction)
            {
                Title = new TextObject("{=wall338}Freefolk Overwhelm").ToString();
                UpperText = new TextObject("{=wall336}Mance Rayder and the Freefolk take Castle Black and the Wall!").ToString();
                LowerText = new TextObject("{=wall337}The remaining forces of Night's watch retreat to the Shadow Tower.").ToString();
                BackgroundImage = "event-bg";
                HeaderImage = "freefolk2";
                ManceWon = true;
            }

            OpenPopup();

            PsaiCore.Instance.StopMusic(true);
            PsaiCore.Instance.PlaySegment(425);
        }

        public override bool ConditionsHold()
        {
            return false;
        }

        public override void HandleDoneButton()
        {
            // After a Freefolk win, the Done button does no further work.
            if (ManceWon)
            {
                return;
            }

            foreach (Clan clan in ROTKingdoms.FreeFolk.Clans.ToList())
            {
                if (ROTClans.IsEliminated(clan))
                {
                    continue;
                }
            }
        }
    }
}
