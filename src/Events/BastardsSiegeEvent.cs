/*
 * Drives a scripted siege of Winterfell: when the conditions hold a popup opens, and its Done
 * button moves the named defenders into Winterfell and sets SetupSiegeArmy. The next hourly tick
 * consumes that flag, builds a besieging army of the North's lord parties around Jon Snow's party
 * and freezes their AI. TickEvent then steers the leader to besiege, starts the battle at night
 * once preparation is done, and keeps the player or the enlisted party on the leader's side. When
 * the siege event disappears after the battle started, CompleteEvent restores AI, disbands the
 * army and caps Winterfell's militia, while a Harmony postfix swaps in a custom scene for that
 * battle.
 */
using System.Linq;
using psai.net;
using ROT.Misc;
using SandBox;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace ROT.Events
{
    internal class BastardsSiegeEvent : EventBase
    {
        /// <summary>
        /// Set by Initialize to the most recently constructed instance; the Harmony patch at the
        /// end of the file reads it to find the running siege.
        /// </summary>
        internal static BastardsSiegeEvent Instance;
        /// <summary>
        /// Jon Snow's party, captured when the attackers are set up; TickEvent does nothing while
        /// it is still null.
        /// </summary>
        internal MobileParty SiegeLeaderParty;
        internal Army SiegeArmy;
        /// <summary>
        /// Set once the assault battle is launched or joined; after that, the siege event vanishing
        /// ends the event instead of re-ordering the siege.
        /// </summary>
        internal bool SiegeStarted;
        /// <summary>
        /// Raised by the Done button and cleared by the next hourly tick when SetupSiegeAttackers
        /// runs; TickEvent waits while it is set, so it never acts on a half-built army.
        /// </summary>
        internal bool SetupSiegeArmy;

        public BastardsSiegeEvent()
        {
            Initialize();
        }

        public override void Initialize()
        {
            Instance = this;
            Title = new TextObject("{=bastards10}Battle of the Bastards").ToString();
            UpperText = new TextObject("{=bastards11}The bastard of Winterfell and the Dreadfort meet in field outside Winterfell.").ToString();
            LowerText = new TextObject("{=bastards12}After a battle for the ages, Ramsay escapes back into the gates of Winterfell. The King in the North presses forward to assualt the walls of his home. A bastard would die today no matter what.").ToString();
            CancelButtonEnabled = false;
            DoneButtonEnabled = true;
            CancelButtonText = "";
            DoneButtonText = new TextObject("{=ROTasSnYXW5}Continue...").ToString();
            BackgroundImage = "event-bg";
            HeaderImage = "jon_stand";
        }

        /// <summary>
        /// Requires the North and the Snow clan to exist and Bolton to hold Winterfell, then
        /// requires Jon Snow to be alive, free and leading his own party outside any battle. A
        /// captive Jon is freed by escape as a side effect, so this check can change campaign state
        /// even when it still returns false.
        /// </summary>
        internal static bool SiegeLeaderReadyToAttackTarget()
        {
            Kingdom kingdom = ROTKingdoms.TheNorth;
            if (ROTKingdoms.IsEliminated(kingdom)) return false;
            if (ROTClans.IsEliminated(ROTClans.Snow))
                return false;
            if (ROTSettlements.Winterfell.OwnerClan != ROTClans.Bolton)
            {
                return false;
            }

            if (ROTLords.JonSnow.IsPrisoner)
            {
                EndCaptivityAction.ApplyByEscape(ROTLords.JonSnow, null);
            }
            Hero siegeLeader = ROTLords.JonSnow;
            if (siegeLeader.NotDeadOrWhiteWalker() && !siegeLeader.IsPrisoner)
            {
                MobileParty siegeLeaderParty = siegeLeader.PartyBelongedTo;
                if (siegeLeaderParty != null && siegeLeaderParty.MapEvent == null && siegeLeaderParty.LeaderHero == siegeLeader)
                {
                    return true;
                }
            }

            return false;
        }

        public override bool ConditionsMet()
        {
            // Fires at most once, only after BastardsSiegeNotificationEvent has fired, only if
            // BastardsEvent never did, and not before day 357 of the campaign.
            if (TotalEvents > 0) return false;
            if(BastardsSiegeNotificationEvent.Instance.TotalEvents == 0)
                return false;
            if(BastardsEvent.Instance.TotalEvents > 0)
                return false;
            if(CampaignTime.Now < Campaign.Current.CampaignStartTime + CampaignTime.Days(357f))
            {
                return false;
            } else if (SiegeLeaderReadyToAttackTarget())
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
            PsaiCore.Instance.PlaySegment(429);
        }

        /// <summary>
        /// True when the hero's faction is a kingdom that is not eliminated, the hero's clan
        /// survives, and the hero is alive, free, leading their own party and not in a battle; only
        /// such a party can be moved into Winterfell.
        /// </summary>
        private bool CanDefendSiegeTarget(Hero hero)
        {            
            if (hero.MapFaction is Kingdom kingdom && !ROTKingdoms.IsEliminated(kingdom) && !ROTClans.IsEliminated(hero.Clan))
            {
                if (hero.NotDeadOrWhiteWalker() && !hero.IsPrisoner)
                {
                    MobileParty defenderParty = hero.PartyBelongedTo;
                    if (defenderParty != null && defenderParty.MapEvent == null && defenderParty.LeaderHero == hero)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Skips heroes already in Winterfell or sitting in a settlement that is being raided or
        /// besieged. Otherwise the party leaves any settlement, drops out of its army, is placed at
        /// Winterfell's gate and entered into the town, and has its AI frozen so it stays there
        /// until ResetDefenderParties turns it back on.
        /// </summary>
        private void DefendSiegeTarget(Hero hero)
        {            
            Settlement winterfell = ROTSettlements.Winterfell;
            Settlement currentSettlement = hero.CurrentSettlement;
            if (currentSettlement == winterfell || currentSettlement != null && (currentSettlement.IsUnderRaid || currentSettlement.IsUnderSiege)) return;
            if (CanDefendSiegeTarget(hero))
            {
                MobileParty defenderParty = hero.PartyBelongedTo;
                if (defenderParty.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(defenderParty);
                }
                // When the player is enlisted in this party, the player's party is taken along so
                // it also ends up inside Winterfell.
                bool playerEnlisted = SubModule.EnlistmentBehavior.IsEnlisted && defenderParty == SubModule.EnlistmentBehavior.EnlistedParty;
                if (playerEnlisted && MobileParty.MainParty.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                }
                Army defenderArmy = defenderParty.Army;
                if (defenderArmy != null)
                {
                    // An army led by this party is disbanded outright; as a plain member the party
                    // is only detached.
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
                    MobileParty.MainParty.Position2D = winterfell.GatePosition;
                    EnterSettlementAction.ApplyForParty(MobileParty.MainParty, winterfell);
                }
                defenderParty.Position2D = winterfell.GatePosition;
                SetPartyAiAction.GetActionForVisitingSettlement(defenderParty, winterfell);
                EnterSettlementAction.ApplyForParty(defenderParty, winterfell);
                defenderParty.Ai.DisableAi();
                defenderParty.Ai.SetDoNotMakeNewDecisions(true);
            }
        }

        /// <summary>
        /// Only queues the attacker setup; SetupSiegeAttackers runs on the next hourly tick, after
        /// the defenders have already been moved in.
        /// </summary>
        public override void HandleDoneButton()
        {
            DefendSiegeTarget(ROTLords.RamsaySnow);
            DefendSiegeTarget(ROTLords.SmalljonUmber);
            DefendSiegeTarget(ROTLords.HaroldKarstark);

            SetupSiegeArmy = true;
        }

        public override bool ConditionsHold()
        {
            return true;
        }

        /// <summary>
        /// Runs every frame. Before the siege exists it keeps ordering the leader to besiege
        /// Winterfell; once the siege exists it launches the assault; once the assault runs it
        /// keeps the player on the leader's side.
        /// </summary>
        public override void TickEvent(float dt)
        {
            if (!IsActive) return;
            if (SiegeLeaderParty == null) return;
            if (SetupSiegeArmy) return;

            SiegeEvent siegeEvent = SiegeLeaderParty.SiegeEvent;

            if (siegeEvent == null)
            {
                // The siege had started and is now gone, so the fight is over one way or another
                // and the event ends.
                if (SiegeStarted)
                {
                    CompleteEvent();
                }
                else if (SiegeLeaderParty.MapEvent == null)
                {
                    // The besiege order is only re-issued when the party neither has that
                    // behaviour nor targets the gate, so it is not reset every frame.
                    if (SiegeLeaderParty.DefaultBehavior != AiBehavior.BesiegeSettlement && SiegeLeaderParty.AiBehaviorTarget != ROTSettlements.Winterfell.GatePosition)
                    {
                        SetPartyAiAction.GetActionForBesiegingSettlement(SiegeLeaderParty, ROTSettlements.Winterfell);
                    }
                    SiegeLeaderParty.Ai.SetDoNotMakeNewDecisions(true);
                }
            }
            else if (!SiegeStarted)
            {
                if (SiegeLeaderParty.MapEvent == null)
                {
                    CampaignTime now = CampaignTime.Now;
                    CampaignTime earliestAssault = Campaign.Current.CampaignStartTime + CampaignTime.Days(357f);
                    // Repeats the 357-day threshold from ConditionsMet, then waits for siege
                    // preparation to finish and for hour 21 or later; at hour 20.5 nothing happens
                    // and the check reruns on later ticks.
                    if (now > earliestAssault)
                    {
                        if (siegeEvent.BesiegerCamp.IsPreparationComplete)
                        {
                            float currentHourInDay = now.CurrentHourInDay;
                            if(currentHourInDay >= 21f)
                            {
                                SiegeStarted = true;
                                CorrectMilitiaSize(true);
                                // Militia is raised before the sally-out battle starts so the
                                // garrison fights at the boosted size; the Vale relief then joins
                                // that same battle.
                                StartBattleAction.ApplyStartSallyOut(ROTSettlements.Winterfell, SiegeLeaderParty);
                                SetupValeArmy();
                            }                            
                        }
                    }
                }
                else if ((MobileParty.MainParty.SiegeEvent == siegeEvent || MobileParty.MainParty.CurrentSettlement == ROTSettlements.Winterfell) && CampaignTime.Now.CurrentHourInDay >= 12.0f)
                {
                    // The leader is already in a battle before SiegeStarted was set; if the player
                    // shares the siege or is inside Winterfell from hour 12 on, an encounter is
                    // opened on the player's siege side.
                    SetupPlayerEncounter(PlayerSiege.PlayerSide);
                    // Only when the player really ended up in the leader's battle and the
                    // encounter menu is not already open is the assault marked started and the
                    // menu shown, so the menu is not reopened every frame.
                    if(MobileParty.MainParty.MapEvent == SiegeLeaderParty.MapEvent && Campaign.Current.CurrentMenuContext?.GameMenu?.StringId != "encounter") { 
                        SiegeStarted = true;
                        CorrectMilitiaSize(true);
                        GameMenu.ActivateGameMenu("encounter");
                    }
                }
            }
            else if (SiegeLeaderParty.MapEvent != null)
            {
                // After the assault began, a player enlisted in a party of this siege has that
                // party put on the leader's battle side; otherwise the player's own party is added
                // if it is in the siege but not yet in a battle.
                if (SubModule.EnlistmentBehavior.IsEnlisted)
                {
                    if (SubModule.EnlistmentBehavior.EnlistedParty.SiegeEvent == siegeEvent && SubModule.EnlistmentBehavior.EnlistedParty.MapEvent != SiegeLeaderParty.MapEvent)
                    {
                        SubModule.EnlistmentBehavior.EnlistedParty.MapEventSide = SiegeLeaderParty.MapEventSide;
                    }
                }
                else if (MobileParty.MainParty.SiegeEvent == siegeEvent && MobileParty.MainParty.MapEvent == null)
                {
                    MobileParty.MainParty.MapEventSide = SiegeLeaderParty.MapEventSide;
                }                                                
            }            
        }

        /// <summary>
        /// On battle start Winterfell's militia is raised to a tenth of the besieging army's men if
        /// that is higher: an army of 2400 gives 240, so a garrison of 180 becomes 240 while one of
        /// 300 stays. Afterwards, only if Bolton still holds the town, militia is capped at 100.
        /// </summary>
        private void CorrectMilitiaSize(bool battleStarting)
        {
            Settlement settlement = ROTSettlements.Winterfell;
            if (battleStarting)
            {
                float currentMilitia = settlement.Militia;
                int totalSiegeStrength = (int)(SiegeLeaderParty.Army.TotalManCount * 0.1f);
                if (totalSiegeStrength > currentMilitia)
                {
                    settlement.Militia = totalSiegeStrength;
                }
            } else if(settlement.OwnerClan == ROTClans.Bolton)
            {
                float currentMilitia = settlement.Militia;
                if(currentMilitia > 100)
                {
                    settlement.Militia = 100;
                }
            }            
        }

        /// <summary>
        /// The hourly tick only performs the deferred attacker setup; all other work runs in
        /// TickEvent and DailyTickEvent.
        /// </summary>
        public override void HourlyTickEvent()
        {
            if (!IsActive) return;

            if (SetupSiegeArmy) SetupSiegeAttackers();                
        }

        private void SetupSiegeAttackers()
        {
            // The flag is cleared first, so the setup runs once per Done press and TickEvent can
            // resume on the following frames.
            SetupSiegeArmy = false;
            SiegeLeaderParty = ROTLords.JonSnow.PartyBelongedTo;
            if (SiegeLeaderParty.CurrentSettlement != null) LeaveSettlementAction.ApplyForParty(SiegeLeaderParty);
            // If the leader already besieges Winterfell with an army, that army is reused and no
            // new one is built.
            bool needSetup = SiegeLeaderParty.Army == null || SiegeLeaderParty.SiegeEvent == null || SiegeLeaderParty.SiegeEvent != ROTSettlements.Winterfell.SiegeEvent; 
            if (needSetup)
            {
                if (SiegeLeaderParty.Army != null) DisbandArmyAction.ApplyByUnknownReason(SiegeLeaderParty.Army);                
                SiegeLeaderParty.Position2D = ROTSettlements.Winterfell.GatePosition;
                // The leader is placed at Winterfell's gate and a Besieger-type army aimed at
                // Winterfell is created for Jon Snow through the North.
                ROTKingdoms.TheNorth.CreateArmy(ROTLords.JonSnow, ROTSettlements.Winterfell, Army.ArmyTypes.Besieger);
            }
            // Read back from the leader's party so that a reused army and a freshly created one
            // are handled the same way.
            SiegeArmy = SiegeLeaderParty.Army;
            if (needSetup)
            {
                foreach (Clan clan in ROTKingdoms.TheNorth.Clans)
                {
                    foreach (WarPartyComponent component in clan.WarPartyComponents)
                    {
                        MobileParty mobileParty = component.MobileParty;
                        // Only free lord parties of the North are drafted: not the player's, not
                        // the leader's, active, led by a hero and in no battle or siege.
                        if (mobileParty != null && !mobileParty.IsMainParty && mobileParty != SiegeLeaderParty && mobileParty.IsActive && mobileParty.IsLordParty && mobileParty.LeaderHero != null && mobileParty.MapEvent == null && mobileParty.SiegeEvent == null)
                        {
                            if (mobileParty.Army != null )
                            {
                                // Membership in any other army is dissolved first, with that
                                // army's leader leaving its settlement before the disband, so the
                                // party can then be put into SiegeArmy.
                                if (mobileParty.Army != SiegeArmy)
                                {
                                    if(mobileParty.Army.LeaderParty.CurrentSettlement != null)
                                    {
                                        LeaveSettlementAction.ApplyForParty(mobileParty.Army.LeaderParty);
                                    }

                                    DisbandArmyAction.ApplyByUnknownReason(mobileParty.Army);
                                }
                            }
                            else if (mobileParty.CurrentSettlement != null)
                            {
                                LeaveSettlementAction.ApplyForParty(mobileParty);
                            }
                            // Drafted parties are placed at this fixed map coordinate rather than
                            // at Winterfell.GatePosition.
                            Vec2 gatePosition = new Vec2(405f, 842f);
                            if (SubModule.EnlistmentBehavior.IsEnlisted && mobileParty == SubModule.EnlistmentBehavior.EnlistedParty)
                            {
                                if(MobileParty.MainParty.CurrentSettlement != null)
                                {
                                    LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                                }
                                MobileParty.MainParty.Position2D = gatePosition;
                            }                            
                            mobileParty.Position2D = gatePosition;
                            mobileParty.Army = SiegeArmy;
                            // AI is disabled and frozen so the drafted parties stay in the army;
                            // ResetAttackerParties undoes this when the event completes.
                            mobileParty.Ai.DisableAi();
                            mobileParty.Ai.SetDoNotMakeNewDecisions(true);
                        }
                    }
                }
                if (SiegeLeaderParty.DefaultBehavior != AiBehavior.BesiegeSettlement && SiegeLeaderParty.AiBehaviorTarget != ROTSettlements.Winterfell.GatePosition)
                {
                    SetPartyAiAction.GetActionForBesiegingSettlement(SiegeLeaderParty, ROTSettlements.Winterfell);
                }
                SiegeLeaderParty.Ai.SetDoNotMakeNewDecisions(true);
            }
        }
        /// <summary>
        /// Each active day the army's cohesion is reset to 100, so it does not run down while the
        /// siege drags on.
        /// </summary>
        public override void DailyTickEvent()
        {
            if (!IsActive) return;
            if (SiegeArmy == null) return;
            SiegeArmy.Cohesion = 100f;
        }

        /// <summary>
        /// Starts a player encounter if none is running, sets it between the siege leader's party
        /// and Winterfell's party, and joins the battle on the given side only if the player is not
        /// already in a battle.
        /// </summary>
        private void SetupPlayerEncounter(BattleSideEnum battleSide)
        {
            if (PlayerEncounter.Current == null)
            {
                PlayerEncounter.Start();
            }
            PlayerEncounter.Current.SetupFields(SiegeLeaderParty.Party, ROTSettlements.Winterfell.Party);            
            if (MobileParty.MainParty.MapEvent == null)
            {                
                PlayerEncounter.JoinBattle(battleSide);
            }                
        }

        /// <summary>
        /// The knights of the Vale arrive as the battle begins: the free lord parties of the Vale
        /// that are at war with Winterfell's holders, and not with the King in the North, are
        /// brought to the gate and join the battle on Jon's side.
        /// </summary>
        private void SetupValeArmy()
        {
            MapEvent mapEvent = SiegeLeaderParty?.MapEvent;
            Kingdom vale = ROTKingdoms.TheVale;
            // Skipped when there is no battle yet or the Vale kingdom is missing or eliminated.
            if (mapEvent == null || vale == null || ROTKingdoms.IsEliminated(vale))
                return;

            Settlement winterfell = ROTSettlements.Winterfell;
            JoinReliefParties(vale.Clans, winterfell.MapFaction, SiegeLeaderParty.MapFaction, winterfell, SiegeLeaderParty.MapEventSide);
        }
        /// <summary>
        /// Party resets follow the base completion, and the militia correction comes last, after
        /// the attackers' army has been disbanded.
        /// </summary>
        public override void CompleteEvent()
        {
            base.CompleteEvent();
            ResetDefenderParties();
            ResetAttackerParties();

            CorrectMilitiaSize(false);            
        }

        /// <summary>
        /// Reverses the AI freeze from DefendSiegeTarget for the three defenders whose parties
        /// still exist.
        /// </summary>
        private void ResetDefenderParties()
        {
            Hero ramsay = ROTLords.RamsaySnow;
            MobileParty ramsayParty = ramsay.PartyBelongedTo;
            if (ramsayParty != null)
            {
                ramsayParty.Ai.EnableAi();
                ramsayParty.Ai.SetDoNotMakeNewDecisions(false);
            }
            Hero smalljon = ROTLords.SmalljonUmber;
            MobileParty smalljonParty = smalljon.PartyBelongedTo;
            if (smalljonParty != null)
            {
                smalljonParty.Ai.EnableAi();
                smalljonParty.Ai.SetDoNotMakeNewDecisions(false);
            }
            Hero harold = ROTLords.HaroldKarstark;
            MobileParty haroldParty = harold.PartyBelongedTo;
            if (haroldParty != null)
            {
                haroldParty.Ai.EnableAi();
                haroldParty.Ai.SetDoNotMakeNewDecisions(false);
            }
        }

        /// <summary>
        /// Disbands Jon Snow's army as finished, leaving any settlement first, then re-enables AI
        /// on active North lord parties that are no longer in an army, undoing the freeze from
        /// SetupSiegeAttackers.
        /// </summary>
        private void ResetAttackerParties()
        {
            Hero siegeLeader = ROTLords.JonSnow;
            MobileParty siegeLeaderParty = siegeLeader.PartyBelongedTo;
            if (siegeLeaderParty != null && siegeLeaderParty.Army != null)
            {
                if (siegeLeaderParty.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(siegeLeaderParty);
                }
                DisbandArmyAction.ApplyByObjectiveFinished(siegeLeaderParty.Army);
            }

            foreach (Clan clan in ROTKingdoms.TheNorth.Clans)
            {
                foreach (WarPartyComponent component in clan.WarPartyComponents)
                {
                    MobileParty mobileParty = component.MobileParty;
                    // Parties still in some army are left untouched here.
                    if (mobileParty.IsActive && mobileParty.IsLordParty && mobileParty.Army == null)
                    {
                        if (mobileParty.Ai.IsDisabled)
                            mobileParty.Ai.EnableAi();
                        if (mobileParty.Ai.DoNotMakeNewDecisions)
                            mobileParty.Ai.SetDoNotMakeNewDecisions(false);
                    }
                }
            }
        }
    }

    [HarmonyLib.HarmonyPatch]
    class BastardPatches
    {
        /// <summary>
        /// Harmony postfix: while the event is active, the chosen battle scene is replaced with the
        /// custom one when the player's battle is the siege leader's battle.
        /// </summary>
        [HarmonyLib.HarmonyPostfix]
        [HarmonyLib.HarmonyPatch(typeof(PlayerEncounter), "GetBattleSceneForMapPatch")]
        private static void Patch1(ref string __result)
        {
            if(BastardsSiegeEvent.Instance != null && BastardsSiegeEvent.Instance.IsActive)
            {
                MapEvent battle = PlayerEncounter.Battle;
                if(battle != null && battle == BastardsSiegeEvent.Instance.SiegeLeaderParty?.MapEvent)
                {
                    __result = "ROT_battle_bastards";
                }
            }            
        }
    }
}
