/*
 * Resolves the Battle of the Bastards once BastardsSiegeEvent has run and is no longer active, by
 * checking who holds Winterfell. If Jon Snow's faction holds it, the popup switches to a Stark
 * victory, House Bolton is destroyed and a living Smalljon Umber and Harold Karstark are killed.
 * If Bolton's faction holds it, the North passes to House Stark's rule and Jon's clan is
 * destroyed. JonWon records the outcome, so the Done button only moves Karstark and Umber into The
 * North when Jon did not win.
 */
using System.Linq;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Localization;
using psai.net;
using TaleWorlds.SaveSystem;
using ROT.Misc;

namespace ROT.Events
{
    class BastardsEvent : EventBase
    {
        internal static BastardsEvent Instance;

        #region Save Data

        /// <summary>
        /// Set in StartEvent only when Winterfell's owner shares the Snow clan's map faction;
        /// HandleDoneButton reads it, and as a SaveableField it is stored with the event.
        /// </summary>
        [SaveableField(1)]
        public bool JonWon = false;

        #endregion

        public BastardsEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Instance = this;

            Title = new TextObject("{=bastard4}Ramsay Holds Winterfell").ToString();
            UpperText = new TextObject("{=bastard5}The short reign of Jon Snow is over!").ToString();
            LowerText = new TextObject("{=bastard6}His head is put on a spike at the gates of Winterfell and all prisoners flayed and displayed for miles in every direction.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "jon_death";
        }

        /// <summary>
        /// Fires at most once: any earlier occurrence blocks it, and otherwise it waits until the
        /// siege event has occurred at least once and is no longer active.
        /// </summary>
        public override bool ConditionsMet()
        {
            if (TotalEvents > 0)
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
            return BastardsSiegeEvent.Instance.TotalEvents > 0 && !BastardsSiegeEvent.Instance.IsActive;
        }

        public override void StartEvent()
        {
            base.StartEvent();

            // Runs before OpenPopup so the popup uses the victory text; any other owner, including
            // a faction that is neither Jon's nor Bolton's, keeps the Ramsay text set in
            // Initialize.
            if (ROTSettlements.Winterfell.OwnerClan.MapFaction == ROTClans.Snow.MapFaction)
            {
                Title = new TextObject("{=bastards7}Stark Homecoming").ToString();
                UpperText = new TextObject("{=bastards8}Jon Snow's army prevails! Ramsay Bolton is captured and fed to his hounds.").ToString();
                LowerText = new TextObject("{=bastard9}The Stark Banner flies in Winterfell once again!").ToString();
                JonWon = true;
                BackgroundImage = "event-bg";
                HeaderImage = "jon";
            }

            OpenPopup();

            if (ROTSettlements.Winterfell.OwnerClan.MapFaction == ROTClans.Snow.MapFaction && !ROTClans.Bolton.IsEliminated)
            {
                DestroyClanAction.ApplyByClanLeaderDeath(ROTClans.Bolton);
                if (ROTLords.SmalljonUmber.NotDeadOrWhiteWalker())
                {
                    KillCharacterAction.ApplyByMurder(ROTLords.SmalljonUmber);
                }
                if (ROTLords.HaroldKarstark.NotDeadOrWhiteWalker())
                {
                    KillCharacterAction.ApplyByMurder(ROTLords.HaroldKarstark);
                }
                PsaiCore.Instance.StopMusic(true);
                PsaiCore.Instance.PlaySegment(429);
            }

            // Each consequence block first checks that its losing clan is not already eliminated;
            // if Winterfell belongs to a third faction, neither block runs and only the popup
            // appears.
            if (ROTSettlements.Winterfell.OwnerClan.MapFaction == ROTClans.Bolton.MapFaction && !ROTClans.Snow.IsEliminated)
            {
                ChangeRulingClanAction.Apply(ROTKingdoms.TheNorth, ROTClans.Stark);

                DestroyClanAction.ApplyByClanLeaderDeath(ROTClans.Snow);
                PsaiCore.Instance.StopMusic(true);
                PsaiCore.Instance.PlaySegment(431);
                return;
            }
        }

        public override bool ConditionsHold()
        {
            return false;
        }

        public override void HandleDoneButton()
        {
            // After a Jon victory nothing changes here; after any other result, each surviving
            // Karstark or Umber clan joins The North, provided that kingdom still exists.
            if (JonWon)
                return;

            // Karstark and Umber are visited wherever they stand, since after the siege they may
            // serve another kingdom.
            foreach (var clan in new[] { ROTClans.Karstark, ROTClans.Umber })
            {
                if (ROTClans.IsEliminated(clan))
                    continue;

                if (clan == ROTClans.Karstark && !ROTKingdoms.IsEliminated(ROTKingdoms.TheNorth))
                    ChangeKingdomAction.ApplyByJoinToKingdom(clan, ROTKingdoms.TheNorth);
                if (clan == ROTClans.Umber && !ROTKingdoms.IsEliminated(ROTKingdoms.TheNorth))
                    ChangeKingdomAction.ApplyByJoinToKingdom(clan, ROTKingdoms.TheNorth);
            }
        }

    }
}
