/*
 * Follows up the Blackwater siege once it has ended, reporting either Stannis's defeat or his
 * capture of the capital. ConditionsMet waits until BlackwaterSiegeEvent has run at least once and
 * is no longer active. StartEvent then picks the outcome from who holds King's Landing, records it
 * in the saved StannisWon flag, and applies the changes shared by both outcomes. When Stannis
 * lost, HandleDoneButton breaks up Dragonstone by moving its listed clans into other kingdoms.
 */
using System.Collections.Generic;
using System.Linq;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.Localization;
using TaleWorlds.SaveSystem;

namespace ROT.Events
{
    internal class BlackwaterEvent : EventBase
    {
        /// <summary>
        /// Assigned in Initialize, so each newly constructed event replaces the previous reference.
        /// </summary>
        internal static BlackwaterEvent Instance;

        /// <summary>
        /// Persisted with the campaign under field id 1. It stays false unless StartEvent finds
        /// Stannis's faction holding King's Landing.
        /// </summary>
        [SaveableField(1)] public bool StannisWon;

        public BlackwaterEvent() => Initialize();


        public override void Initialize()
        {
            Instance = this;
            Title = new TextObject("{=ROTd0hD1DmLa}Stannis Retreats to Dragonstone").ToString();
            UpperText = new TextObject("{=ROTDX2yMuTHa}Stannis Baratheon has been defeated!").ToString();
            LowerText = new TextObject("{=ROTxr7w26Pua}He nearly achieved victory when Tywin and the Tyrell army arrive and force a reluctant retreat. Most of Stannis' bannermen either die or are forced to switch allegiances. Stannis is forced back to Dragonstone to contemplate his next move.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "blackwater";
        }

        public override bool ConditionsMet()
        {
            // TotalEvents above zero means this event already fired, so it runs at most once.
            if (TotalEvents > 0) return false;
            if (MainCheck()) return true;
            return false;
        }

        private bool MainCheck()
        {
            // Requires BlackwaterSiegeEvent.Instance to be set before this check runs.
            return BlackwaterSiegeEvent.Instance.TotalEvents > 0 &&
                   !BlackwaterSiegeEvent.Instance.IsActive;
        }


        public override void StartEvent()
        {
            base.StartEvent();
            // The outcome is judged by faction, not clan: any clan in Stannis's faction holding
            // King's Landing swaps in the victory texts and image. This must happen before
            // OpenPopup displays them.
            if (Misc.ROTSettlements.KingsLanding.OwnerClan.MapFaction ==
                Misc.ROTClans.BaratheonStannis.MapFaction)
            {
                Title = new TextObject("{=ROTd0hD1DmLaa}Stannis Claims the Iron Throne")
                    .ToString();
                UpperText = new TextObject("{=ROT_StannisWon}You arrive in the knick of time and your troops turn the tide of battle!")
                    .ToString();
                LowerText = new TextObject("{=ROTPlayerCheated}The true king sits the iron throne thanks to you!")
                    .ToString();
                StannisWon = true;
                BackgroundImage = "event-bg";
                HeaderImage = "StannisIronThrone";
            }

            OpenPopup();
            psai.net.PsaiCore.Instance.StopMusic(true);
            psai.net.PsaiCore.Instance.PlaySegment(421);
            // Joffrey dies whatever the outcome. Cersei takes over his clan only if she is still
            // alive.
            KillCharacterAction.ApplyByMurder(Misc.ROTLords.JoffreyBaratheon);
            if (Misc.ROTLords.CerseiLannister.NotDeadOrWhiteWalker())
                ChangeClanLeaderAction.ApplyWithSelectedNewLeader(Misc.ROTClans.BaratheonJoffrey,
                    Misc.ROTLords.CerseiLannister);
            // Narrower than the faction test above: the Red Keep goes to Stannis only when his own
            // clan owns King's Landing. So a capture by an allied clan shows the victory popup
            // without this transfer.
            if (Misc.ROTSettlements.KingsLanding.OwnerClan ==
                Misc.ROTClans.BaratheonStannis)
                ChangeOwnerOfSettlementAction.ApplyByDefault(Misc.ROTLords.StannisBaratheon,
                    Misc.ROTSettlements.RedKeep);
        }

        public override bool ConditionsHold()
        {
            return false;
        }


        public override void HandleDoneButton()
        {
            // After a victory nothing is redistributed and Dragonstone keeps its clans.
            if (StannisWon) return;
            // The loop iterates a copy because each join removes the clan from Dragonstone's clan
            // list, which would otherwise change during enumeration.
            List<Clan> list = Misc.ROTKingdoms.Dragonstone.Clans.ToList();
            foreach (Clan t in list)
            {
                // Eliminated clans are left alone. Clans not named below also stay in Dragonstone.
                if (Misc.ROTClans.IsEliminated(t)) continue;
                // Each named clan joins a fixed kingdom. The Westerlands take Tarth, Velaryon,
                // BarEmmon, Staunton, Massey, Errol and Sunglass. TheReach takes Selmy, Fell,
                // Connington, Dondarrion and Caron. TheVale takes Celtigar and Brune. Dorne takes
                // Whitehead, Estermont, Wylde, Mertyns and Swann. If the target kingdom is
                // eliminated, the clan stays where it is.
                if (t == Misc.ROTClans.Tarth &&
                    !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Westerlands))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t,
                        Misc.ROTKingdoms.Westerlands);
                if (t == Misc.ROTClans.Velaryon &&
                    !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Westerlands))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t,
                        Misc.ROTKingdoms.Westerlands);
                if (t == Misc.ROTClans.Selmy && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.TheReach))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.TheReach);
                if (t == Misc.ROTClans.BarEmmon &&
                    !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Westerlands))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t,
                        Misc.ROTKingdoms.Westerlands);
                if (t == Misc.ROTClans.Celtigar && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.TheVale))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.TheVale);
                if (t == Misc.ROTClans.Fell && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.TheReach))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.TheReach);
                if (t == Misc.ROTClans.Connington && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.TheReach))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.TheReach);
                if (t == Misc.ROTClans.Whitehead && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Dorne))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.Dorne);
                if (t == Misc.ROTClans.Brune && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.TheVale))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.TheVale);
                if (t == Misc.ROTClans.Staunton && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Westerlands))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t,
                        Misc.ROTKingdoms.Westerlands);
                if (t == Misc.ROTClans.Massey && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Westerlands))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t,
                        Misc.ROTKingdoms.Westerlands);
                if (t == Misc.ROTClans.Errol && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Westerlands))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t,
                        Misc.ROTKingdoms.Westerlands);
                if (t == Misc.ROTClans.Estermont && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Dorne))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.Dorne);
                if (t == Misc.ROTClans.Wylde && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Dorne))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.Dorne);
                if (t == Misc.ROTClans.Mertyns && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Dorne))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.Dorne);
                if (t == Misc.ROTClans.Dondarrion && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.TheReach))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.TheReach);
                if (t == Misc.ROTClans.Sunglass &&
                    !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Westerlands))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t,
                        Misc.ROTKingdoms.Westerlands);
                if (t == Misc.ROTClans.Caron && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.TheReach))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.TheReach);
                if (t == Misc.ROTClans.Swann && !Misc.ROTKingdoms.IsEliminated(Misc.ROTKingdoms.Dorne))
                    ChangeKingdomAction.ApplyByJoinToKingdom(t, Misc.ROTKingdoms.Dorne);
            }
        }
    }
}
