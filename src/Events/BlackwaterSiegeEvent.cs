/*
 * Scripts Stannis's siege of King's Landing. It becomes eligible after the notification event,
 * from day 177, when Stannis leads his own party and that party is not in a battle. Done puts
 * Joffrey and Lancel inside the city and sets a flag that the next hourly tick turns into a
 * Dragonstone besieger army at the gate. TickEvent keeps that army besieging; after day 180, once
 * preparations are done and the hour is 22 or later, it raises the militia, starts the assault and
 * calls relief parties. When the siege ends after the assault, CompleteEvent restores frozen AI,
 * the scene and the militia cap.
 */
using System.Collections.Generic;
using System.Linq;
using Helpers;
using ROT.Misc;
using psai.net;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.Events
{
    class BlackwaterSiegeEvent : EventBase
    {
        internal static BlackwaterSiegeEvent Instance;
        /// <summary>
        /// Stannis's party, captured in SetupSiegeAttackers; TickEvent does nothing while it is
        /// null, which is the case until the first hourly tick after Done.
        /// </summary>
        internal MobileParty SiegeLeaderParty;
        internal Army SiegeArmy;
        /// <summary>
        /// Becomes true when the assault begins; after that, a missing siege event on Stannis's
        /// party means the siege is over and TickEvent completes the event.
        /// </summary>
        internal bool SiegeStarted;
        /// <summary>
        /// Set by HandleDoneButton and cleared at the start of SetupSiegeAttackers, so the army is
        /// built once, on the first hourly tick after the popup; TickEvent waits while it is set.
        /// </summary>
        internal bool SetupSiegeArmy;

        public BlackwaterSiegeEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Instance = this;

            Title = new TextObject("{=ROTd0hD1DmLa}Battle of the Blackwater").ToString();
            UpperText = new TextObject("{=ROTDX2yMuTH_BWSE}Stannis Baratheon assaults King's Landing and is bombarded with wildfire that destroyed nearly his entire fleet.").ToString();
            LowerText = new TextObject("{=ROTxr7w26Pu_BWSE}Despite the casualties, Stannis presses on and assualts the walls!").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "blackwater";

            // When the event is already active at initialization, the siege scene is put back so
            // the city matches the ongoing battle.
            if (IsActive)
            {
                ToggleKingsLandingScene(true);
            }
        }

        /// <summary>
        /// Shared with BlackwaterSiegeNotificationEvent. It fails if Dragonstone or Stannis's clan
        /// is gone, or if King's Landing is held by Dragonstone or by any clan other than
        /// Joffrey's; past those checks it frees Stannis if he is a prisoner, and that release
        /// happens even when the final test then fails.
        /// </summary>
        internal static bool SiegeLeaderReadyToAttackTarget()
        {
            var stannissKingdom = ROTKingdoms.Dragonstone;
            if (ROTKingdoms.IsEliminated(stannissKingdom))
                return false;

            if (ROTClans.IsEliminated(ROTClans.BaratheonStannis))
                return false;

            if (ROTSettlements.KingsLanding.OwnerClan.Kingdom == stannissKingdom)
                return false;

            if (ROTSettlements.KingsLanding.OwnerClan != ROTClans.BaratheonJoffrey)
                return false;

            if (ROTLords.StannisBaratheon.IsPrisoner)
            {
                EndCaptivityAction.ApplyByEscape(ROTLords.StannisBaratheon);
            }

            var stannis = ROTLords.StannisBaratheon;
            // Ready means Stannis passes NotDeadOrWhiteWalker, is free, leads the party he belongs
            // to, and that party is not in a battle.
            if (stannis.NotDeadOrWhiteWalker() && !stannis.IsPrisoner &&
                    stannis.PartyBelongedTo is {MapEvent: null } stannisParty &&
                    stannisParty.LeaderHero == stannis)
            {
                return true;
            }

            return false;
        }

        public override bool ConditionsMet()
        {
            // One-shot: blocked once it has run, before the notification event has run, or after
            // BlackwaterEvent has run; from day 177 on it depends only on Stannis's readiness, so
            // day 176 gives false even with Stannis ready.
            if (TotalEvents > 0 || BlackwaterSiegeNotificationEvent.Instance.TotalEvents == 0 || BlackwaterEvent.Instance.TotalEvents > 0)
            {
                return false;
            } else if (CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(177))
            {
                return false;
            }
            else if (SiegeLeaderReadyToAttackTarget())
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
            psai.net.PsaiCore.Instance.PlaySegment(421);
        }

        /// <summary>
        /// The same test as Stannis's readiness, applied to a defender: the hero's map faction must
        /// be a surviving kingdom, his clan must survive, and he must be alive, free and leading a
        /// party that is not in a battle.
        /// </summary>
        private bool CanDefendSiegeTarget(Hero hero)
        {
            var kingdom = hero.MapFaction as Kingdom;
            if (kingdom is { } attackerKingdom && !ROTKingdoms.IsEliminated(attackerKingdom) && !ROTClans.IsEliminated(hero.Clan))
            {
                if (hero.NotDeadOrWhiteWalker() && hero.IsPrisoner == false && hero.PartyBelongedTo is { MapEvent: null } mobileParty &&
                mobileParty.LeaderHero == hero)
                {
                    return true;
                }
            }

            return false;
        }

        private void DefendSiegeTarget(Hero hero)
        {
            var kingsLanding = ROTSettlements.KingsLanding;

            var currentSettlement = hero.CurrentSettlement;
            // Heroes already in King's Landing are left alone, as are those sitting in a
            // settlement that is being raided or besieged.
            if (currentSettlement == kingsLanding || currentSettlement is { IsUnderRaid: true } or { IsUnderSiege: true } )
                return;

            if (CanDefendSiegeTarget(hero))
            {
                var mobileParty = hero.PartyBelongedTo;
                if (mobileParty.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(mobileParty);
                }

                // is enlisted party?
                bool isInEnlistedParty = SubModule.EnlistmentBehavior.IsEnlisted &&
                                        mobileParty == SubModule.EnlistmentBehavior.EnlistedParty;

                // When the player is enlisted in this lord's party, the main party follows it: it
                // leaves its settlement here and enters the city ahead of the lord's party below.
                if (isInEnlistedParty && MobileParty.MainParty.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                }

                // The party is taken out of any army: an army it leads is disbanded, otherwise it
                // is only detached, so it can stand alone in the city.
                var partyArmy = mobileParty.Army;
                if (partyArmy != null)
                {
                    if (partyArmy.LeaderParty == mobileParty)
                        DisbandArmyAction.ApplyByUnknownReason(partyArmy);
                    else
                        mobileParty.Army = null;
                }

                // after army dismissal, br careful of order
                if (isInEnlistedParty)
                {
                    MobileParty.MainParty.Position2D = kingsLanding.GatePosition;
                    EnterSettlementAction.ApplyForParty(MobileParty.MainParty, kingsLanding);
                }

                // The lord's party is put at the gate, given a visit order for the city and
                // entered, then frozen with AI off and no new decisions; ResetDefenderParties
                // re-enables it.
                mobileParty.Position2D = kingsLanding.GatePosition;

                SetPartyAiAction.GetActionForVisitingSettlement(mobileParty, kingsLanding);


                EnterSettlementAction.ApplyForParty(mobileParty, kingsLanding);

                mobileParty.Ai.DisableAi();
                mobileParty.Ai.SetDoNotMakeNewDecisions(true);
            }
        }

        internal void ToggleKingsLandingScene(bool blackwater)
        {
            var kingsLanding = ROTSettlements.KingsLanding;

            var center = kingsLanding?.LocationComplex?.GetLocationWithId("center");
            if (center == null)
                return;

            if (blackwater)
            {
                // Slots 0 to 3 all get the same scene name, so every slot shows the same version
                // of the city.
                center.SetSceneName(0, "ROT_kings_landing2");
                center.SetSceneName(1, "ROT_kings_landing2");
                center.SetSceneName(2, "ROT_kings_landing2");
                center.SetSceneName(3, "ROT_kings_landing2");
            }
            else
            {
                center.SetSceneName(0, "ROT_kings_landing");
                center.SetSceneName(1, "ROT_kings_landing");
                center.SetSceneName(2, "ROT_kings_landing");
                center.SetSceneName(3, "ROT_kings_landing");
            }
        }

        public override void HandleDoneButton()
        {
            // Defenders are moved in first; the attacking army is built later, on the next hourly
            // tick, through the SetupSiegeArmy flag.
            DefendSiegeTarget(ROTLords.JoffreyBaratheon);
            DefendSiegeTarget(ROTLords.LancelLannister);

            SetupSiegeArmy = true;
            ToggleKingsLandingScene(true);
        }

        public override bool ConditionsHold()
        {
            return true;
        }

        public override void TickEvent(float dt)
        {
            if (!IsActive)
                return;

            if (SiegeLeaderParty == null)
                return;

            if (SetupSiegeArmy)
                return;

            var stannisSiege = SiegeLeaderParty.SiegeEvent;
            if (stannisSiege is null)
            {
                // With no siege on Stannis's party, a siege that has already been assaulted is
                // treated as ended; before the assault, Stannis is re-ordered to besiege the city
                // whenever he is not fighting.
                if (SiegeStarted)
                {
                    CompleteEvent();
                }
                else if (SiegeLeaderParty.MapEvent == null)
                {
                    // The besiege order is reissued only when his default behavior is not
                    // besieging and his target is also not the gate position; if either one is
                    // set, the order is skipped, and decisions stay locked either way.
                    if (SiegeLeaderParty.DefaultBehavior != AiBehavior.BesiegeSettlement  && SiegeLeaderParty.AiBehaviorTarget != ROTSettlements.KingsLanding.GatePosition)
                    {
                        SetPartyAiAction.GetActionForBesiegingSettlement(SiegeLeaderParty, ROTSettlements.KingsLanding);
                    }
                    SiegeLeaderParty.Ai.SetDoNotMakeNewDecisions(true);
                }
                return;
            }

            if (SiegeLeaderParty.MapEvent == null)
            {
                // The assault waits for day 180, for the besieger camp to finish preparation, and
                // for hour 22 or later: on day 181 at hour 21 nothing happens, and at hour 22 the
                // assault starts. Once it starts, Stannis is in a map event and this branch no
                // longer runs.
                CampaignTime now = CampaignTime.Now;
                CampaignTime endTime = Campaign.Current.CampaignStartTime + CampaignTime.Days(180);
                if (now > endTime)
                {
                    var besiegerCamp = stannisSiege.BesiegerCamp;
                    if (besiegerCamp.IsPreparationComplete)
                    {
                        var hours = now.CurrentHourInDay;
                        if (hours >= 22)
                        {
                            // SiegeStarted and the militia boost come before the assault call, and
                            // SetupTywinsArmy comes after it because it returns early when no
                            // battle exists yet.
                            SiegeStarted = true;
                            CorrectMilitiaSize(true);
                            StartBattleAction.ApplyStartAssaultAgainstWalls(SiegeLeaderParty, ROTSettlements.KingsLanding);
                            SetupTywinsArmy();
                        }
                    }

                }
            }
            else if ((MobileParty.MainParty.SiegeEvent == stannisSiege || MobileParty.MainParty.CurrentSettlement == ROTSettlements.KingsLanding) && CampaignTime.Now.CurrentHourInDay >= 22)
            {
                // While the battle runs, a player in Stannis's siege or inside the city is drawn
                // into it from hour 22, on the side PlayerSiege reports.
                SetupPlayerEncounter(PlayerSiege.PlayerSide);
                // The encounter menu is opened only once the player is in the same battle, and not
                // when it is already showing.
                if (MobileParty.MainParty.MapEvent == SiegeLeaderParty.MapEvent && Campaign.Current.CurrentMenuContext?.GameMenu?.StringId != "encounter")
                {
                    SiegeStarted = true;
                    CorrectMilitiaSize(true);
                    GameMenu.ActivateGameMenu("encounter");
                }
            }
        }

        /// <summary>
        /// With battleStarting true, the militia is raised to 40% of the siege army's men when that
        /// is higher: an army of 2503 gives (int)1001.2 = 1001, so 800 militia becomes 1001 while
        /// 1500 stays. With false, and only while Joffrey's faction still holds the city, militia
        /// above 500 is cut to 500, so 1001 becomes 500.
        /// </summary>
        private void CorrectMilitiaSize(bool battleStarting)
        {
            var kingsLanding = ROTSettlements.KingsLanding;

            if (battleStarting)
            {
                var originalMilitia = kingsLanding.Militia;
                var maxMilitiaSize = (int) (SiegeLeaderParty.Army.TotalManCount * 0.4f);
                if (maxMilitiaSize > originalMilitia)
                {
                    kingsLanding.Militia = maxMilitiaSize;
                }
            }
            else if (kingsLanding.OwnerClan.MapFaction == ROTClans.BaratheonJoffrey.MapFaction)
            {
                var originalMilitia = kingsLanding.Militia;
                var maxMilitiaSize = 500;
                if (originalMilitia > maxMilitiaSize)
                {
                    kingsLanding.Militia = maxMilitiaSize;
                }
            }
        }

        /// <summary>
        /// Consumes the flag set by the Done button, so the first hourly tick after it builds the
        /// besieger army.
        /// </summary>
        public override void HourlyTickEvent()
        {
            if (!IsActive)
                return;
            if (SetupSiegeArmy)
                SetupSiegeAttackers();
        }

        private void SetupSiegeAttackers()
        {
            SetupSiegeArmy = false;

            SiegeLeaderParty = ROTLords.StannisBaratheon.PartyBelongedTo;
            if (SiegeLeaderParty.CurrentSettlement != null)
                LeaveSettlementAction.ApplyForParty(SiegeLeaderParty);

            // If a siege of King's Landing is already under way with an army, the current army
            // and siege are kept and no parties are moved.
            var startedBefore = (SiegeLeaderParty.Army != null && SiegeLeaderParty.SiegeEvent != null &&
                               SiegeLeaderParty.SiegeEvent == ROTSettlements.KingsLanding.SiegeEvent);
            // Otherwise any army Stannis has is disbanded, he is moved to the city gate, and
            // Dragonstone creates a new besieger army led by him and aimed at King's Landing.
            if (!startedBefore)
            {
                if (SiegeLeaderParty.Army != null)
                    DisbandArmyAction.ApplyByUnknownReason(SiegeLeaderParty.Army);

                SiegeLeaderParty.Position2D = ROTSettlements.KingsLanding.GatePosition;
                ROTKingdoms.Dragonstone.CreateArmy(ROTLords.StannisBaratheon, ROTSettlements.KingsLanding,
                    Army.ArmyTypes.Besieger);
            }

            SiegeArmy = SiegeLeaderParty.Army;

            if (startedBefore)
                return;
            
            // Each Dragonstone lord party that is active, has a leader, is in no battle or siege,
            // and is neither the player's nor Stannis's is pulled into the siege.
            foreach (var clan in ROTKingdoms.Dragonstone.Clans)
            foreach (var warPartyComponent in clan.WarPartyComponents)
            {
                var warParty = warPartyComponent.MobileParty;
                if (warParty == null)
                    continue;
                if (warParty.IsMainParty)
                    continue;
                if (warParty == SiegeLeaderParty)
                    continue;
                if (!warParty.IsActive)
                    continue;
                if (!warParty.IsLordParty)
                    continue;
                if (warParty.LeaderHero == null)
                    continue;
                if (warParty.MapEvent != null)
                    continue;
                if (warParty.SiegeEvent != null)
                    continue;

                // Davos is not added to the army: his party keeps only Davos and the player
                // character, every other troop is removed, and it is placed at its own fixed
                // point.
                if (warParty.LeaderHero == ROTLords.DavosSeaworth)
                {
                    foreach (var simpleTroop in warParty.MemberRoster.GetTroopRoster())
                    {
                        if (simpleTroop.Character != ROTLords.DavosSeaworth.CharacterObject && simpleTroop.Character != CharacterObject.PlayerCharacter)
                        {
                            // remove the crew
                            warParty.MemberRoster.RemoveTroop(simpleTroop.Character, simpleTroop.Number);
                        }
                    }
                    warParty.Position2D = new Vec2(535.3353f, 382.6484f);
                    continue;
                }

                
                // Leave settlement or disband army here
                    if (warParty.Army != null)
                    {
                        if (warParty.Army != SiegeArmy)
                        {
                            // leave settlement and disband the army other than the provided SiegeArmy
                            if (warParty.Army.LeaderParty.CurrentSettlement != null)
                                LeaveSettlementAction.ApplyForParty(warParty.Army.LeaderParty);
                            DisbandArmyAction.ApplyByUnknownReason(warParty.Army);
                        }
                    }
                    else if (warParty.CurrentSettlement != null)
                        LeaveSettlementAction.ApplyForParty(warParty);
                
                    // All other qualifying parties gather at one shared fixed point, and an
                    // enlisted player is moved there with the lord he serves.
                    warParty.Position2D = new Vec2(510.0178f, 396.9625f);
                    bool isRosterInEnlistedParty = SubModule.EnlistmentBehavior.IsEnlisted && warParty == SubModule.EnlistmentBehavior.EnlistedParty;
                    if (isRosterInEnlistedParty)
                    {
                        if (MobileParty.MainParty.CurrentSettlement != null)
                        {
                            LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                        }
                        MobileParty.MainParty.Position2D = new Vec2(510.0178f, 396.9625f);
                    }

                    // Each joins the new army and is frozen with AI off and no new decisions;
                    // ResetAttackerParties undoes this.
                    warParty.Army = SiegeArmy;
                    warParty.Ai.DisableAi();
                    warParty.Ai.SetDoNotMakeNewDecisions(true);
            }

            if (SiegeLeaderParty.DefaultBehavior != AiBehavior.BesiegeSettlement && 
                SiegeLeaderParty.AiBehaviorTarget != ROTSettlements.KingsLanding.GatePosition)
            {
                SetPartyAiAction.GetActionForBesiegingSettlement(SiegeLeaderParty, ROTSettlements.KingsLanding);
            }
            SiegeLeaderParty.Ai.SetDoNotMakeNewDecisions(true);

        }

        public override void DailyTickEvent()
        {
            if (!IsActive)
                return;

            if (SiegeArmy != null)
            {
                // forces cohesion up all the time to make the party behave like active military
                SiegeArmy.Cohesion = 100;
            }
        }

        /// <summary>
        /// Starts a player encounter if none exists, sets Stannis's party against the city's party,
        /// and joins the battle on the given side only when the main party is not already in a map
        /// event.
        /// </summary>
        private void SetupPlayerEncounter(BattleSideEnum battleSide)
        {
            if (PlayerEncounter.Current == null)
                PlayerEncounter.Start();
            PlayerEncounter.Current.SetupFields(SiegeLeaderParty.Party, ROTSettlements.KingsLanding.Party);
            if (MobileParty.MainParty.MapEvent == null)
            {
                PlayerEncounter.JoinBattle(battleSide);
                return;
            }
        }

        /// <summary>
        /// Tywin and the Tyrell army arrive as the assault begins: the free lord parties of the
        /// Westerlands and of House Tyrell that are at war with Stannis, and not with the city,
        /// are brought to the gate and join the battle on the city's side.
        /// </summary>
        private void SetupTywinsArmy()
        {
            // Needs the assault battle; when Stannis is not in one, nothing is done.
            var mapEvent = SiegeLeaderParty?.MapEvent;
            if (mapEvent == null)
                return;

            var kingsLanding = ROTSettlements.KingsLanding;
            var reliefClans = new List<Clan>();
            if (!ROTKingdoms.IsEliminated(ROTKingdoms.Westerlands))
                reliefClans.AddRange(ROTKingdoms.Westerlands.Clans);
            // Tyrell is added only if absent, so it is not listed twice when it is already among
            // the Westerlands clans.
            if (ROTClans.Tyrell != null && !reliefClans.Contains(ROTClans.Tyrell))
                reliefClans.Add(ROTClans.Tyrell);

            JoinReliefParties(reliefClans, SiegeLeaderParty.MapFaction, kingsLanding.MapFaction, kingsLanding, mapEvent.DefenderSide);
        }

        public override void CompleteEvent()
        {
            base.CompleteEvent();

            // Defenders are freed before the attackers' army is disbanded; then the normal scene
            // returns and the militia is capped at 500 if Joffrey's faction still holds the city.
            ResetDefenderParties();
            ResetAttackerParties();

            ToggleKingsLandingScene(false);
            CorrectMilitiaSize(false);
        }

        private void ResetDefenderParties()
        {
            var joffreyLord = ROTLords.JoffreyBaratheon;
            var joffrey = joffreyLord.PartyBelongedTo;
            if (joffrey != null)
            {
                joffrey.Ai.EnableAi();
                joffrey.Ai.SetDoNotMakeNewDecisions(false);
            }

            var lancelLord = ROTLords.LancelLannister;
            var lancel = lancelLord.PartyBelongedTo;
            if (lancel != null)
            {
                lancel.Ai.EnableAi();
                lancel.Ai.SetDoNotMakeNewDecisions(false);
            }
        }

        /// <summary>
        /// Stannis's army is disbanded as finished, after he leaves any settlement; then each
        /// active Dragonstone lord party outside an army gets its AI back and may make decisions
        /// again.
        /// </summary>
        private void ResetAttackerParties()
        {
            var stannisLord = ROTLords.StannisBaratheon;
            var stannis = stannisLord.PartyBelongedTo;
            if (stannis != null && stannis.Army != null)
            {
                if (stannis.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(stannis);
                }

                DisbandArmyAction.ApplyByObjectiveFinished(stannis.Army);
            }

            foreach (var clan in ROTKingdoms.Dragonstone.Clans)
            foreach (var warPartyComponent in clan.WarPartyComponents)
            {
                var warParty = warPartyComponent.MobileParty;

                if (!warParty.IsActive || !warParty.IsLordParty || warParty.Army != null)
                    continue;

                if (warParty.Ai.IsDisabled)
                    warParty.Ai.EnableAi();
                if (warParty.Ai.DoNotMakeNewDecisions)
                    warParty.Ai.SetDoNotMakeNewDecisions(false);
            }
        }
    }

    public class TakePrisonerActionPatch
    {
        /// <summary>
        /// Returns false for heroes with these two StringIds while the siege event exists and is
        /// active, and true in every other case.
        /// </summary>
        public static bool ApplyInternalPrefix(PartyBase capturerParty, Hero prisonerCharacter)
        {
            if (BlackwaterSiegeEvent.Instance != null && BlackwaterSiegeEvent.Instance.IsActive)
            {
                if (prisonerCharacter.StringId == "lord_1_11" || prisonerCharacter.StringId == "lord_1_12")
                {
                    return false;
                }
            }

            return true;
        }
    }
}
