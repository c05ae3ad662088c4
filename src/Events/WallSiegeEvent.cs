/*
 * Runs the scripted Freefolk siege of the Wall. Once WallSiegeNotificationEvent has fired, it
 * becomes eligible after 274 days if the siege leader is ready. The Done button moves two Night's
 * Watch lords into the Wall and defers the attacker setup to the next hourly tick. That tick
 * gathers Freefolk lord parties into a besieger army. Each frame tick then drives the leader to
 * the siege, launches the assault at night and pulls in a nearby player. When the siege event
 * vanishes after starting, CompleteEvent restores both sides' AI and trims the Wall's militia.
 */
using Helpers;
using ROT.Misc;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using psai.net;
using TaleWorlds.Core;

namespace ROT.Events
{
    internal class WallSiegeEvent : EventBase
    {
        /// <summary>
        /// Set in Initialize. WallEvent and WallSiegeNotificationEvent read this event's
        /// TotalEvents and IsActive through it.
        /// </summary>
        internal static WallSiegeEvent Instance;
        /// <summary>
        /// This is the siege leader's party, taken fresh in SetupSiegeAttackers. TickEvent does
        /// nothing while it is null.
        /// </summary>
        internal MobileParty SiegeLeaderParty;
        /// <summary>
        /// The besieger army the Freefolk lord parties are attached to. DailyTickEvent keeps its
        /// cohesion up.
        /// </summary>
        internal Army SiegeArmy;
        /// <summary>
        /// Set when the assault or the player's encounter begins. After that, TickEvent reads a
        /// missing siege event as the end of the siege.
        /// </summary>
        internal bool SiegeStarted;
        /// <summary>
        /// The Done button raises this flag and SetupSiegeAttackers clears it on the next hourly
        /// tick. TickEvent waits while it is set.
        /// </summary>
        internal bool SetupSiegeArmy;
        public WallSiegeEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Instance = this;
            Title = new TextObject("{=wall222}Freefolk Attack The Wall").ToString();
            UpperText = new TextObject("{=wall223}Mance Rayder arrives at the wall and light the largest fire the north has ever seen!").ToString();
            LowerText = new TextObject("{=wall224}The battle to protect the seven kindoms from savages, or the battle for the future of the freefolk begins! You decide your own perspective of the situation.").ToString();

            CancelButtonEnabled = false;
            DoneButtonEnabled = true;

            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();

            BackgroundImage = "event-bg";
            HeaderImage = "freefolk2";
        }

        /// <summary>
        /// This readiness test is shared with WallSiegeNotificationEvent. It fails when the
        /// Freefolk kingdom or the Rayder clan is eliminated, or when the Wall already belongs to
        /// the Freefolk kingdom.
        /// </summary>
        internal static bool SiegeLeaderReadyToAttackTarget()
        {
            Kingdom freeFolk = ROTKingdoms.FreeFolk;

            if (ROTKingdoms.IsEliminated(freeFolk) || ROTClans.IsEliminated(ROTClans.Rayder) || ROTSettlements.TheWall.OwnerClan.Kingdom == freeFolk)
            {
                return false;
            }

            // A captive leader is released by escape as a side effect, so just checking the
            // conditions can free him.
            if (ROTLords.ManceRayder.IsPrisoner)
            {
                EndCaptivityAction.ApplyByEscape(ROTLords.ManceRayder);
            }

            Hero hero = ROTLords.ManceRayder;

            if (hero.NotDeadOrWhiteWalker() && !hero.IsPrisoner)
            {
                MobileParty mp = hero.PartyBelongedTo;
                // The party must exist, stay out of any map event and be led by this hero, not
                // merely carry him.
                return mp != null && mp.MapEvent == null && mp.LeaderHero == hero;
            }
            return false;
        }

        public override bool ConditionsMet()
        {
            // The notification event must already have fired, which keeps the two events in order.
            if (TotalEvents > 0 || WallSiegeNotificationEvent.Instance.TotalEvents == 0)
            {
                return false;
            }

            // The threshold is 274 days after campaign start, later than the notification's 260
            // days, so the warning gets some lead time.
            if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(274))
            {
                return false;
            }

            // Once the outcome event has been shown, the siege is not started again.
            if(WallEvent.Instance.TotalEvents > 0)
            {
                return false;
            }

            if (SiegeLeaderReadyToAttackTarget())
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
        }

        /// <summary>
        /// Uses the same party test as the leader check. It also requires a map faction that is a
        /// non-eliminated kingdom and a clan that is not eliminated.
        /// </summary>
        private bool CanDefendSiegeTarget(Hero hero)
        {
            if (hero.MapFaction is Kingdom kingdom && !ROTKingdoms.IsEliminated(kingdom) &&
                !ROTClans.IsEliminated(hero.Clan))
            {
                if (hero.NotDeadOrWhiteWalker() && !hero.IsPrisoner)
                {
                    MobileParty mp = hero.PartyBelongedTo;
                    return mp != null && mp.MapEvent == null && mp.LeaderHero == hero;
                }
            }
            return false;
        }

        private void DefendSiegeTarget(Hero hero)
        {
            Settlement wall = ROTSettlements.TheWall;
            Settlement settlement = hero.CurrentSettlement;
            // Heroes already inside the Wall, or in a settlement under raid or siege, are left
            // where they are.
            if (settlement == wall || (settlement != null && (settlement.IsUnderRaid || settlement.IsUnderSiege)))
            {
                return;
            }

            if (CanDefendSiegeTarget(hero))
            {
                MobileParty defenderParty = hero.PartyBelongedTo;

                // Leave settlements
                if (defenderParty.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(defenderParty);
                }

                // When the player is enlisted with this party, the main party moves with it, so
                // the player also ends up inside the Wall.
                bool playerEnlisted = SubModule.EnlistmentBehavior.IsEnlisted &&
                                      defenderParty == SubModule.EnlistmentBehavior.EnlistedParty;
                if (playerEnlisted && MobileParty.MainParty.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                }

                // Discard armies
                Army defenderArmy = defenderParty.Army;
                if (defenderArmy != null)
                {
                    // If this party leads an army, the whole army is disbanded. Otherwise only
                    // this party is detached and the rest of the army stays intact.
                    if (defenderArmy.LeaderParty == defenderParty)
                    {
                        DisbandArmyAction.ApplyByUnknownReason(defenderArmy);
                    }
                    else
                    {
                        defenderParty.Army = null;
                    }
                }

                if (playerEnlisted)
                {
                    MobileParty.MainParty.Position2D = wall.GatePosition;
                    EnterSettlementAction.ApplyForParty(MobileParty.MainParty, wall);
                }

                // The party is placed at the gate, given a visit order, then entered, so it
                // arrives with no travel. Disabling its AI and new decisions keeps it in place
                // until ResetDefenderParties undoes both.
                defenderParty.Position2D = wall.GatePosition;
                SetPartyAiAction.GetActionForVisitingSettlement(defenderParty, wall);
                EnterSettlementAction.ApplyForParty(defenderParty, wall);
                defenderParty.Ai.DisableAi();
                defenderParty.Ai.SetDoNotMakeNewDecisions(true);
            }
        }

        public override void HandleDoneButton()
        {
            // Conserve some Watch forces to defend the Wall, and setup party AI flags appropriately

            DefendSiegeTarget(ROTLords.AlliserThorne);
            DefendSiegeTarget(ROTLords.JonSnow);

            // Attackers are not set up here. HourlyTickEvent does it on the next hourly tick.
            SetupSiegeArmy = true;
        }

        public override bool ConditionsHold()
        {
            return true;
        }

        /// <summary>
        /// Each frame, three states are handled. With no siege event, the event completes if the
        /// siege had started; otherwise the leader is kept ordered to besiege the Wall. With a
        /// siege event but no battle, the wall assault may be launched. With a battle under way, a
        /// player in the siege or inside the Wall is drawn into the encounter.
        /// </summary>
        public override void TickEvent(float dt)
        {
            // Only continue if we're in progress
            if (!IsActive)
            {
                return;
            }

            // Leader can't be null at this point
            if (SiegeLeaderParty == null)
            {
                return;
            }

            // Nothing proceeds until SetupSiegeAttackers has run and cleared the flag.
            if(SetupSiegeArmy)
            {
                return;
            }

            // Have the main party take part in the battle, if nearby
            SiegeEvent se = SiegeLeaderParty.SiegeEvent;
            if (se == null)
            {
                // If we've started, or were expected to start, then it means we've won
                if (SiegeStarted)
                {
                    CompleteEvent();
                }
                else if (SiegeLeaderParty.MapEvent == null)
                {
                    // If within N days of the future, or moving towards, it's ok.
                    if (SiegeLeaderParty.DefaultBehavior != AiBehavior.BesiegeSettlement &&
                        SiegeLeaderParty.AiBehaviorTarget != ROTSettlements.TheWall.GatePosition)
                    {
                        // The order is reissued only when the party is neither set to besiege nor
                        // aimed at the gate, so repeated ticks don't reset its path.
                        SetPartyAiAction.GetActionForBesiegingSettlement(SiegeLeaderParty, ROTSettlements.TheWall);
                    }
                    // Locks the leader onto this order so its own AI does not choose another
                    // target.
                    SiegeLeaderParty.Ai.SetDoNotMakeNewDecisions(true);
                }
            }
            else if (SiegeLeaderParty.MapEvent == null)
            {
                //Begin the siege battle and setup encounter
                CampaignTime campaignTime = CampaignTime.Now;

                // The assault also needs 267 days since campaign start to have passed.
                if (campaignTime > Campaign.Current.CampaignStartTime + CampaignTime.Days(267))
                {
                    if (se.BesiegerCamp.IsPreparationComplete)
                    {
                        float currentHourInDay = campaignTime.CurrentHourInDay;
                        // Preparations must be complete and the hour must be 22 or later. For
                        // example, at hour 21.5 nothing happens and the check repeats next tick;
                        // at 22.0 the militia is topped up and the assault starts.
                        if (currentHourInDay >= 22f)
                        {
                            SiegeStarted = true;

                            // Militia is raised before the battle is created.
                            CorrectMilitiaSize(true);
                            StartBattleAction.ApplyStartAssaultAgainstWalls(SiegeLeaderParty, ROTSettlements.TheWall);
                        }
                    }
                }
            }
            else if (MobileParty.MainParty.SiegeEvent == se || MobileParty.MainParty.CurrentSettlement == ROTSettlements.TheWall)
            {
                // The player joins on the side PlayerSiege.PlayerSide reports.
                SetupPlayerEncounter(PlayerSiege.PlayerSide);

                // The encounter menu opens only when the player is in the leader's battle and that
                // menu is not already showing, so it isn't reactivated every frame.
                if (MobileParty.MainParty.MapEvent == SiegeLeaderParty.MapEvent && Campaign.Current.CurrentMenuContext?.GameMenu?.StringId != "encounter")
                {
                    SiegeStarted = true;

                    CorrectMilitiaSize(true);
                    GameMenu.ActivateGameMenu("encounter");
                }
            }
        }

        /// <summary>
        /// With battleStarting true, the Wall's militia is raised to the target and never lowered.
        /// Otherwise the militia is capped at 500, but only while the Night's Watch holds the Wall.
        /// For example, an army of 2,000 men gives a target of 800: militia of 650 becomes 800,
        /// while 900 stays 900.
        /// </summary>
        private void CorrectMilitiaSize(bool battleStarting)
        {
            Settlement wall = ROTSettlements.TheWall;
            if (battleStarting)
            {
                // Ensure the militia make up 40% of the defense against wildlings (as our numbers are lower)
                float currentMilitia = wall.Militia;
                // The int cast truncates: 1,234 men times 0.4 is 493.6, stored as 493.
                int desiredMilitia = (int)(SiegeLeaderParty.Army.TotalManCount * 0.4f);
                if (desiredMilitia > currentMilitia) // Avoid affecting militia should the army be undebber each other or constructed in some other manner
                {
                    wall.Militia = desiredMilitia;
                }
            }
            else if (wall.MapFaction == ROTKingdoms.NightsWatch)
            {
                // Clip the militia size to roughly the size of the Watch forces
                float currentMilitia = wall.Militia;
                // On completion, a Freefolk-held Wall keeps whatever militia it has.
                if (currentMilitia > 500)
                {
                    wall.Militia = 500;
                }
            }
        }

        /// <summary>
        /// The attacker setup runs here rather than in TickEvent. Because SetupSiegeAttackers
        /// clears the flag, it runs once per Done press.
        /// </summary>
        public override void HourlyTickEvent()
        {
            if (!IsActive)
            {
                return;
            }

            if (SetupSiegeArmy)
            {
                SetupSiegeAttackers();
            }
        }

        /// <summary>
        /// Clears the flag first, then takes the leader's current party and moves it out of any
        /// settlement. Unless that party is already in an army besieging the Wall, it disbands any
        /// old army, places the party at the gate and creates a Freefolk besieger army aimed at the
        /// Wall. Only on a fresh setup does it gather the other lord parties and give the leader
        /// the besiege order.
        /// </summary>
        private void SetupSiegeAttackers()
        {
            SetupSiegeArmy = false;
            // Ensure we still have sane attackers
            SiegeLeaderParty = ROTLords.ManceRayder.PartyBelongedTo;

            // Adjust settlement placement in the event it went haywire (etc)
            if (SiegeLeaderParty.CurrentSettlement != null)
                LeaveSettlementAction.ApplyForParty(SiegeLeaderParty);

            // Avoid microtransactions; if the leader has already been assigned a siege with an army, then it means we've dutifully created
            // it already and attempting to recreate it will cause us to lose troops
            bool needSetup = SiegeLeaderParty.Army == null || SiegeLeaderParty.SiegeEvent == null || (SiegeLeaderParty.SiegeEvent != ROTSettlements.TheWall.SiegeEvent);
            // For example, a leader whose army already has the Wall's siege event gives false.
            // Running this again then leaves that army and its troops untouched.
            if (needSetup)
            {
                if (SiegeLeaderParty.Army != null)
                    DisbandArmyAction.ApplyByUnknownReason(SiegeLeaderParty.Army);

                // Position
                SiegeLeaderParty.Position2D = ROTSettlements.TheWall.GatePosition;
                ROTKingdoms.FreeFolk.CreateArmy(ROTLords.ManceRayder, ROTSettlements.TheWall, Army.ArmyTypes.Besieger);
            }

            // The army is read back from the leader party, so it is whichever army the leader is
            // in after the step above.
            SiegeArmy = SiegeLeaderParty.Army;

            if (needSetup)
            {
                // Consolidate Free Folk armies... (use AI)
                foreach (Clan clan in ROTKingdoms.FreeFolk.Clans)
                {
                    foreach (WarPartyComponent warPartyComponent in clan.WarPartyComponents)
                    {
                        MobileParty partyMember = warPartyComponent.MobileParty;
                        // Parties already in a battle or siege are left alone so their fights are
                        // not interrupted. The player's own party is never pulled in here.
                        if (partyMember == null || partyMember.IsMainParty || partyMember == SiegeLeaderParty ||
                            !partyMember.IsActive || !partyMember.IsLordParty || partyMember.LeaderHero == null ||
                            partyMember.MapEvent != null || partyMember.SiegeEvent != null)
                        {
                            continue;
                        }

                        // If the party is already part of an army, disolve it since this is a main faction army
                        if (partyMember.Army != null)
                        {
                            // Don't discard ourselves
                            if (partyMember.Army != SiegeArmy)
                            {
                                // Remove settlement if necessary
                                if (partyMember.Army.LeaderParty.CurrentSettlement != null)
                                {
                                    LeaveSettlementAction.ApplyForParty(partyMember.Army.LeaderParty);
                                }

                                // The whole foreign army is disbanded, which also releases its
                                // other members. Its leader first leaves any settlement.
                                DisbandArmyAction.ApplyByUnknownReason(partyMember.Army);
                            }
                        }
                        else if (partyMember.CurrentSettlement != null)
                        {
                            // An unattached party leaves its settlement before being moved.
                            LeaveSettlementAction.ApplyForParty(partyMember);
                        }

                        // Adjust placement and army; mark it as ready to go
                        Vec2 wildlingStart = new Vec2(475.885f, 1102f);
                        // An enlisted player is moved to the same start point as their lord's
                        // party.
                        if (SubModule.EnlistmentBehavior.IsEnlisted && partyMember == SubModule.EnlistmentBehavior.EnlistedParty)
                        {
                            if (MobileParty.MainParty.CurrentSettlement != null)
                            {
                                LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                            }

                            MobileParty.MainParty.Position2D = wildlingStart;
                        }

                        partyMember.Position2D = wildlingStart;
                        // Assigning Army joins the party to the besieger army. Freezing its AI
                        // then keeps it there until ResetAttackerParties.
                        partyMember.Army = SiegeArmy;

                        partyMember.Ai.DisableAi();
                        partyMember.Ai.SetDoNotMakeNewDecisions(true);
                    }
                }

                if (SiegeLeaderParty.DefaultBehavior != AiBehavior.BesiegeSettlement &&
                    SiegeLeaderParty.AiBehaviorTarget != ROTSettlements.TheWall.GatePosition)
                {
                    // This uses the same guard as in TickEvent, so an existing besiege order is
                    // not reissued.
                    SetPartyAiAction.GetActionForBesiegingSettlement(SiegeLeaderParty, ROTSettlements.TheWall);
                }
                SiegeLeaderParty.Ai.SetDoNotMakeNewDecisions(true);
            }
        }

        public override void DailyTickEvent()
        {
            if (!IsActive)
            {
                return;
            }

            // In case this part gets disbanded or otherwise damaged during the siege.
            if (SiegeArmy != null)
                SiegeArmy.Cohesion = 100; // Avoid disintegration
        }

        /// <summary>
        /// Starts a player encounter if none exists and sets its sides to the leader's party and
        /// the Wall's party. It joins the given battle side only when the main party is not already
        /// in a map event.
        /// </summary>
        private void SetupPlayerEncounter(BattleSideEnum battleSide)
        {
            if (PlayerEncounter.Current == null)
            {
                PlayerEncounter.Start();
            }

            PlayerEncounter.Current.SetupFields(SiegeLeaderParty.Party, ROTSettlements.TheWall.Party);

            if (MobileParty.MainParty.MapEvent == null)
            {
                PlayerEncounter.JoinBattle(battleSide);
            }
        }

        public override void CompleteEvent()
        {
            // After the base completion, both sides get their AI back. The militia cap applies
            // only if the Night's Watch holds the Wall.
            base.CompleteEvent();

            ResetDefenderParties();
            ResetAttackerParties();

            CorrectMilitiaSize(false);
        }

        /// <summary>
        /// Reverses DefendSiegeTarget for both heroes, and skips a hero without a party. It
        /// re-enables AI even for a party that DefendSiegeTarget did not move.
        /// </summary>
        private void ResetDefenderParties()
        {
            // Reset AI flag for setting preventing defenders from participating in the siege
            Hero alliserHero = ROTLords.AlliserThorne;
            MobileParty alliserDefender = alliserHero.PartyBelongedTo;
            if (alliserDefender != null)
            {
                alliserDefender.Ai.EnableAi();
                alliserDefender.Ai.SetDoNotMakeNewDecisions(false);
            }
            

            Hero jonHero = ROTLords.JonSnow;
            MobileParty jonDefender = jonHero.PartyBelongedTo;
            if (jonDefender != null)
            {
                jonDefender.Ai.EnableAi();
                jonDefender.Ai.SetDoNotMakeNewDecisions(false);
            }
        }

        private void ResetAttackerParties()
        {
            // Reset AI flags for wildlings
            Hero manceHero = ROTLords.ManceRayder;
            MobileParty manceParty = manceHero.PartyBelongedTo;
            // Whatever army the leader's party is in gets disbanded as finished, after the party
            // leaves any settlement.
            if (manceParty != null && manceParty.Army != null)
            {
                if (manceParty.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(manceParty);
                }

                DisbandArmyAction.ApplyByObjectiveFinished(manceParty.Army);
            }

            // Reset parties as necessary
            foreach (Clan clan in ROTKingdoms.FreeFolk.Clans)
            {
                foreach (WarPartyComponent warPartyComponent in clan.WarPartyComponents)
                {
                    MobileParty party = warPartyComponent.MobileParty;
                    // Only active, unattached lord parties are restored, and each AI flag is
                    // changed only if it is set.
                    if (party.IsActive && party.IsLordParty && party.Army == null)
                    {
                        if (party.Ai.IsDisabled)
                            party.Ai.EnableAi();
                        if (party.Ai.DoNotMakeNewDecisions)
                            party.Ai.SetDoNotMakeNewDecisions(false);
                    }
                }
            }
        }
    }

    // Stop main heroes / gameplay characters from being taken prisoner...
    public class TakePrisonerActionPatch2
    {
        /// <summary>
        /// Returns false only while the siege event exists and is active and the prisoner's
        /// StringId is one of the two cases below. Every other case returns true.
        /// </summary>
        public static bool ApplyInternalPrefix(PartyBase capturerParty, Hero prisonerCharacter)
        {
            if (WallSiegeEvent.Instance != null && WallSiegeEvent.Instance.IsActive)
            {
                switch (prisonerCharacter.StringId)
                {
                    case "lord_2_3":    // Allister
                    case "lord_2_19":   // Jon Snow
                        return false;
                    default:
                        break;
                }
            }
            return true;
        }
    }
}
