/*
 * Lets the player serve as a soldier in a lord's party: while enlisted, the player's own party is
 * hidden, inactive and dragged to the lord's position, its wars are copied from the lord's
 * faction, and it is pulled into the lord's field battles. Enlist and UnEnlist switch this on and
 * off through HideMainParty and ShowMainParty, which also save and restore the player's original
 * wars through SyncDiplomacy. Campaign events drive the rest: Tick keeps the hidden party in place
 * and notices when the lord's party is gone, OnMapEventStarted joins battles, OnPlayerBattleEnd
 * grants renown, relation, healing and crafting stamina, and OnHourlyTick may send bandits at a
 * quiet lord. Dialog lines registered at session launch open and close service, and SyncData saves
 * the state so OnGameLoaded can hide the party again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Helpers;
using ROT.Misc;
using ROT.CampaignBehaviors;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.TournamentGames;
using TaleWorlds.CampaignSystem.ViewModelCollection.Map;
using TaleWorlds.CampaignSystem.ViewModelCollection.Map.MapNotificationTypes;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using SandBox.GauntletUI.Map;
using SandBox.View.Map;

namespace ROT.CampaignBehaviors
{
    internal partial class ROTEnlistmentBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Looked up once when events are registered; while null, OnHourlyTick spawns no bandits.
        /// </summary>
        private BanditsCampaignBehavior BanditsCampaignBehavior;

        internal Hero EnlistedHero, LastEnlistedHero;
        /// <summary>
        /// Derived on every read, so it becomes null as soon as the lord has no party, for example
        /// after capture or death, and IsEnlisted then turns false even though EnlistedHero is
        /// still set.
        /// </summary>
        internal MobileParty EnlistedParty => EnlistedHero?.PartyBelongedTo;
        internal bool IsEnlisted => EnlistedParty != null;
        /// <summary>
        /// Builds a new array of six ROTLords heroes on each read; these heroes get the royal join
        /// lines and need relation 25 or more before they accept the player.
        /// </summary>
        private Hero[] _kings => new[] { ROTLords.DaenerysTargaryen, ROTLords.StannisBaratheon, ROTLords.RobbStark, ROTLords.ManceRayder, ROTLords.RenlyBaratheon, ROTLords.JoffreyBaratheon };

        internal EnlistmentVassalageQuest Quest;
        internal bool HasCompletedVassalageQuest;
        /// <summary>
        /// Per-lord options that Enlist resets to false whenever the player joins a different lord
        /// without keepSettings.
        /// </summary>
        internal bool WaitInTowns, CommandFormation;
        internal int StashedLootValue;
        internal Dictionary<Hero, CharacterObject> Gear = new Dictionary<Hero, CharacterObject>();
        internal List<CharacterObject> UnlockedCharacters = new List<CharacterObject>();
        internal CampaignTime LastBattleTime, LastBanditSpawn, LastChangedRole;
        internal SkillEffect.PerkRole PartyRole;
        internal static bool IsCurrentBattleNotSimulated;
        /// <summary>
        /// Keyed by hero, like Gear; both dictionaries are replaced with empty ones when the player
        /// enlists with a new lord.
        /// </summary>
        internal Dictionary<Hero, List<int>> GearOverrides = new Dictionary<Hero, List<int>>();
        internal List<ItemObject> PurchasedGear = new List<ItemObject>();

        /// <summary>
        /// Counts won, fought battles toward the next +1 relation with the lord; it resets to zero
        /// at the ROTSettings.RelationPerXBattles threshold and on a new enlistment.
        /// </summary>
        private int _relationPerXBattles;
        /// <summary>
        /// Wars the player's clan had before enlisting, captured once by SyncDiplomacy(false) and
        /// consumed and set back to null by SyncDiplomacy(true).
        /// </summary>
        private List<IFaction> _preexistingWars;
        /// <summary>
        /// Last time the player fought against each faction; the join dialog refuses enlistment
        /// with a faction until EnlistWithEnemiesCooldown days have passed since that time.
        /// </summary>
        private Dictionary<IFaction, CampaignTime> _lastBattleWith = new Dictionary<IFaction, CampaignTime>();
        private CraftingCampaignBehavior _craftingBehavior;
        private static Action<InformationData> _mapNoticeHandler;
        private const float DaysWithoutBattleBeforeBandits = 3f;
        private const float DaysBetweenBanditSpawns = 3f;
        /// <summary>
        /// Checked once per eligible hour, so once both waits have passed a spawn comes on average
        /// after about ten hours.
        /// </summary>
        private const float BanditSpawnChancePerHour = 0.1f;
        /// <summary>
        /// Used both when a battle starts and when it ends, so sieges, raids, hideout fights and
        /// the other listed types never pull the player in and never count toward rewards.
        /// </summary>
        private readonly MapEvent.BattleTypes[] _ignoredBattleTypes = new[] { MapEvent.BattleTypes.Hideout, MapEvent.BattleTypes.FortificationAssault, MapEvent.BattleTypes.Raid, MapEvent.BattleTypes.SallyOut, MapEvent.BattleTypes.Siege, MapEvent.BattleTypes.RaidCaravan };

        public override void RegisterEvents()
        {
            // All listeners are non-serialized, so they are added again on each session through
            // this method.
            CampaignEvents.TickEvent.AddNonSerializedListener(this, Tick);
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.MapEventStarted.AddNonSerializedListener(this, OnMapEventStarted);
            CampaignEvents.HourlyTickEvent.AddNonSerializedListener(this, OnHourlyTick);
            CampaignEvents.OnGameLoadedEvent.AddNonSerializedListener(this, OnGameLoaded);
            CampaignEvents.OnPlayerBattleEndEvent.AddNonSerializedListener(this, OnPlayerBattleEnd);
            // Daily upkeep heals the player and companions in the main party by 33 while enlisted;
            // HealEnlistedHeroes returns early otherwise.
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, () => HealEnlistedHeroes(33));
            BanditsCampaignBehavior = Campaign.Current.GetCampaignBehavior<BanditsCampaignBehavior>();

            CampaignEvents.GameMenuOpened.AddNonSerializedListener(this, menuCallBackArgs =>
            {
                if (IsEnlisted)
                {
                    switch (menuCallBackArgs.MenuContext.GameMenu.StringId)
                    {
                        // While enlisted, an interrupted encounter is sent straight back to the
                        // encounter menu.
                        case "encounter_interrupted":
                            GameMenu.SwitchToMenu("encounter");
                            break;
                        // When the siege the lord attacked has failed and the hidden party is
                        // inside the settlement, it is taken out and the wait menu is opened.
                        case "siege_attacker_defeated":
                            var settlement = MobileParty.MainParty.CurrentSettlement;
                            if (settlement != null)
                            {
                                LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                                GameMenu.SwitchToMenu("enlistment_wait");
                            }
                            break;
                    }
                }
            });
        }

        private void OnPlayerBattleEnd(MapEvent mapEvent)
        {
            // Battles the lord's party is not part of are ignored.
            if (!IsEnlisted || !mapEvent.InvolvedParties.Contains(EnlistedParty?.Party))
            {
                return;
            }
            if (_ignoredBattleTypes.Contains(mapEvent.EventType))
            {
                return;
            }
            // A battle with no winning side, or a winning side with no parties, gives no rewards
            // and records nothing.
            if (mapEvent.Winner == null || mapEvent.Winner.Parties.Count == 0)
            {
                return;
            }
            // Each enemy faction is stamped with the current time, even when the lord lost, which
            // starts the cooldown that blocks enlisting with that faction.
            foreach (var party in mapEvent.GetMapEventSide(mapEvent.PlayerSide.GetOppositeSide()).Parties)
            {
                _lastBattleWith[party.Party?.MapFaction] = CampaignTime.Now;
            }
            // The lord lost: the player's party is shown again, and because EnlistedHero stays set
            // the player is still counted as enlisted once the lord's party is back.
            if (!mapEvent.Winner.Parties.Any(p => p?.Party?.MobileParty == EnlistedParty))
            {
                ShowMainParty();
                return;
            }

            // Only a real fight restarts the bandit timer: the loser's casualty strength over the
            // winner's must exceed 0.2, so 30 against 100 (0.3) counts and 10 against 100 (0.1)
            // does not.
            if (mapEvent.Winner.OtherSide.CasualtyStrength / mapEvent.Winner.CasualtyStrength > 0.2f)
            {
                LastBattleTime = CampaignTime.Now;
            }

            // Rewards go only to battles the player fought in person; a simulated battle gives
            // them only while IsCurrentBattleNotSimulated is set.
            if (IsCurrentBattleNotSimulated || !mapEvent.IsPlayerSimulation)
            {
                HealEnlistedHeroes(100);
                GainRenownAction.Apply(Hero.MainHero, ROTSettings.RenownPerBattle);
                ++_relationPerXBattles;
                // With RelationPerXBattles set to 3, relation with the lord rises by 1 on every
                // third rewarded battle and the counter starts over.
                if (_relationPerXBattles >= ROTSettings.RelationPerXBattles)
                {
                    ChangeRelationAction.ApplyPlayerRelation(EnlistedHero, 1);
                    _relationPerXBattles = 0;
                }
                // Fetched lazily on the first rewarded battle and kept for later ones.
                _craftingBehavior ??= Campaign.Current.GetCampaignBehavior<CraftingCampaignBehavior>();
                if (_craftingBehavior != null && ROTSettings.CraftingStaminaPerBattle > 0f)
                {
                    // Increase crafting power for winning a battle
                    var heroCraftingStamina = _craftingBehavior.GetHeroCraftingStamina(Hero.MainHero);
                    var heroMaxCraftingStamina = _craftingBehavior.GetMaxHeroCraftingStamina(Hero.MainHero);
                    if (heroCraftingStamina < heroMaxCraftingStamina)
                    {
                        // The setting is a share of the maximum: with stamina 60 of 100 and
                        // CraftingStaminaPerBattle 0.25, the factor goes 0.6 to 0.85 and the
                        // stamina is set to 85, and the result is capped at the maximum.
                        var factor = heroCraftingStamina / heroMaxCraftingStamina;
                        factor = MathF.Min(1f, factor + ROTSettings.CraftingStaminaPerBattle);
                        _craftingBehavior.SetHeroCraftingStamina(Hero.MainHero, MathF.Round(factor * heroMaxCraftingStamina));
                    }
                }
            }
        }

        /// <summary>
        /// A soldier's life is not all marching: when the lord's party has seen no battle for a
        /// few days, outlaws from the nearest bandit hideout on the same side of the Wall come at
        /// it, at most once every few days. The band is large enough for the player to be called
        /// to the fight.
        /// </summary>
        private void OnHourlyTick()
        {
            // Bandits are spawned only while the game's own bandit behaviour runs.
            if (!IsEnlisted || BanditsCampaignBehavior == null || !EnlistedParty.IsActive)
                return;
            // No bandits while the lord is inside a settlement, in a battle or in a siege.
            if (EnlistedParty.CurrentSettlement != null || EnlistedParty.MapEvent != null || EnlistedParty.SiegeEvent != null)
                return;
            // Both waits are in days: at least three since the last counted battle and three since
            // the last spawn.
            if (LastBattleTime.ElapsedDaysUntilNow < DaysWithoutBattleBeforeBandits || LastBanditSpawn.ElapsedDaysUntilNow < DaysBetweenBanditSpawns)
                return;
            if (MBRandom.RandomFloat > BanditSpawnChancePerHour)
                return;

            // Which side of the Wall the lord stands on decides which hideouts may send the band,
            // so bandits never come from across the Wall.
            bool lordBeyondTheWall = ROTUtilities.IsBeyondTheWall(EnlistedParty.Position2D);
            Settlement hideout = Settlement.All
                .Where(s => s.IsHideout && s.OwnerClan != null && s.OwnerClan.IsBanditFaction &&
                            ROTUtilities.IsBeyondTheWall(s.Position2D) == lordBeyondTheWall)
                .OrderBy(s => s.Position2D.Distance(EnlistedParty.Position2D))
                .FirstOrDefault();
            if (hideout == null)
                return;

            Clan banditClan = hideout.OwnerClan;
            // The band is spawned around the lord's position, between the 6 and 3 passed to the
            // initializer, using the clan's default template.
            MobileParty bandits = BanditPartyComponent.CreateBanditParty("rot_enlistment_bandits", banditClan, hideout.Hideout, false);
            bandits.InitializeMobilePartyAroundPosition(banditClan.DefaultPartyTemplate, EnlistedParty.Position2D, 6f, 3f);
            // Tops the band up to one more than MinimumEnemyPartySize so OnMapEventStarted, which
            // needs more enemy troops than that, will pull the player in: with a minimum of 20 and
            // 14 spawned men, 7 basic troops are added for 21.
            int missing = ROTSettings.MinimumEnemyPartySize + 1 - bandits.MemberRoster.TotalManCount;
            if (missing > 0 && banditClan.Culture?.BasicTroop != null)
            {
                bandits.MemberRoster.AddToCounts(banditClan.Culture.BasicTroop, missing);
            }

            // The band is ordered to engage the lord's party; the resulting battle then reaches
            // OnMapEventStarted like any other.
            SetPartyAiAction.GetActionForEngagingParty(bandits, EnlistedParty);
            // Recorded before the battle happens, so the three-day wait between spawns starts at
            // the spawn itself.
            LastBanditSpawn = CampaignTime.Now;
            MBInformationManager.AddQuickInformation(new TextObject("{=ROTenlBandits}Outlaws are closing in on {LORD}'s party!").SetTextVariable("LORD", EnlistedHero.Name));
        }

        private void OnGameLoaded(CampaignGameStarter starter)
        {
            // The saved EnlistedHero survives a load but the party's hidden state and the wait
            // menu do not, so both are set up again.
            if (IsEnlisted)
            {
                HideMainParty();
                GameMenu.ActivateGameMenu("enlistment_wait");
            }
        }

        internal void OnMapEventStarted(MapEvent mapEvent, PartyBase attackerParty, PartyBase defenderParty)
        {
            // The player is pulled in only while enlisted, while the event is running and has
            // troops on both sides, and while the player is not wounded.
            if (!IsEnlisted || mapEvent is not { IsFinished: false } || !mapEvent.HasTroopsOnBothSides() || Hero.MainHero.IsWounded)
            {
                return;
            }
            if (_ignoredBattleTypes.Contains(mapEvent.EventType))
            {
                return;
            }
            // An encounter that has only begun and has no battle yet is ended so the battle below
            // can start its own encounter.
            if (PlayerEncounter.Current != null && PlayerEncounter.Current.EncounterState == PlayerEncounterState.Begin && MapEvent.PlayerMapEvent == null)
            {
                PlayerEncounter.Finish();
            }
            // A main party with no healthy troops left, or one already in an encounter, is not
            // pulled in.
            if (PlayerEncounter.Current == null && MobileParty.MainParty.MemberRoster.TotalHealthyCount > 0)
            {
                if (mapEvent.DefenderSide.Parties.ConvertAll(p => p.Party).Contains(EnlistedParty.Party))
                {
                    var count = mapEvent.AttackerSide.GetTotalHealthyTroopCountOfSide();
                    // Small skirmishes are left to the lord: the player joins only when the other
                    // side has more healthy troops than MinimumEnemyPartySize.
                    if (count > ROTSettings.MinimumEnemyPartySize)
                    {
                        // The side is assigned before the encounter starts so
                        // PlayerEncounter.JoinBattle puts the player on the lord's side.
                        MobileParty.MainParty.Party.MapEventSide = mapEvent.DefenderSide;
                        PlayerEncounter.Init();
                        PlayerEncounter.JoinBattle(BattleSideEnum.Defender);
                    }
                }
                else if (mapEvent.AttackerSide.Parties.ConvertAll(p => p.Party).Contains(EnlistedParty.Party))
                {
                    var count = mapEvent.DefenderSide.GetTotalHealthyTroopCountOfSide();
                    if (count > ROTSettings.MinimumEnemyPartySize)
                    {
                        MobileParty.MainParty.Party.MapEventSide = mapEvent.AttackerSide;
                        PlayerEncounter.Init();
                        PlayerEncounter.JoinBattle(BattleSideEnum.Attacker);
                    }
                }
            }
        }

        private void Tick(float dt)
        {
            // Paused frames do nothing.
            if (dt == 0) return;
            if (!IsEnlisted)
            {
                // The lord's party has disappeared while EnlistedHero is still set: wars are
                // restored while the hero is still known, then service ends and the party is shown
                // unless the player is a prisoner.
                if (EnlistedHero != null)
                {
                    SyncDiplomacy(true);
                    EnlistedHero = null;
                    if (!Hero.MainHero.IsPrisoner)
                    {
                        ShowMainParty();
                    }
                }
            }
            else
            {
                if (MobileParty.MainParty.IsActive)
                {
                    // Keeps the player's party out of the world on every tick, whatever turned it
                    // back on.
                    MobileParty.MainParty.IsActive = false;
                }

                if (EnlistedParty.IsActive)
                {
                    // The hidden party follows the lord on the map, or waits at the gate while the
                    // lord is inside a settlement, so leaving service puts it next to the lord.
                    PartyBase.MainParty.MobileParty.Position2D = EnlistedParty.Position2D;
                }
                else if (EnlistedParty.CurrentSettlement != null)
                {
                    PartyBase.MainParty.MobileParty.Position2D = EnlistedParty.CurrentSettlement.GatePosition;
                }

                // Menus can only be opened from the map state, so missions and other screens end
                // the tick here.
                if (GameStateManager.Current.ActiveState is not MapState)
                {
                    return;
                }

                // With no menu open on the map, the player would be free to act, so the wait menu
                // is opened again.
                if (Campaign.Current.CurrentMenuContext?.GameMenu?.StringId == null)
                {
                    GameMenu.ActivateGameMenu("enlistment_wait");
                }
            }
        }

        private void OnSessionLaunched(CampaignGameStarter campaignGameStarter)
        {
            // The static event drops the last campaign's behaviour, so only this one acts on notices.
            MBInformationManager.OnAddMapNotice -= _mapNoticeHandler;
            MBInformationManager.OnAddMapNotice += _mapNoticeHandler = AddMapNotification;

            // The join line is shown when EnlistmentJoinCondition holds; this lambda then decides
            // whether it can be clicked and, if not, which reason to show.
            campaignGameStarter.AddPlayerLine("rot_enlistment_ask_to_join", "hero_main_options", "rot_enlistment_join_response",
                "{ENLISTMENT_JOIN_TEXT}", EnlistmentJoinCondition, null, 100,
                (out TextObject explanation) =>
                {
                    explanation = TextObject.Empty;
                    var hero = Hero.OneToOneConversationHero;
                    // Enlisting is refused while another module's type with this name can be
                    // loaded.
                    if (AccessTools.TypeByName("ServeAsSoldier.SubModule") != null)
                    {
                        explanation = new TextObject("{=ROTq8qbpFpH}If you would like to enlist in {HERO.NAME}'s party, you must disable Serve As Soldier in your launcher first.");
                        StringHelpers.SetCharacterProperties("HERO", hero.CharacterObject, explanation);
                        return false;
                    }
                    if (_lastBattleWith.ContainsKey(hero.MapFaction) && _lastBattleWith[hero.MapFaction].ElapsedDaysUntilNow < ROTSettings.EnlistWithEnemiesCooldown)
                    {
                        explanation = new TextObject("{=ROTa667UzgV}You've fought against {HERO.NAME}'s faction too recently to enlist with {?HERO.GENDER}her{?}him{\\?}.");
                        StringHelpers.SetCharacterProperties("HERO", hero.CharacterObject, explanation);
                        return false;
                    }
                    if (_kings.Contains(hero) && GetRelation(hero) < 25)
                    {
                        explanation = new TextObject("{=ROTDYfFTEwy}As a {?HERO.GENDER}queen{?}king{\\?}, {HERO.NAME} will only accept soldiers {?HERO.GENDER}she{?}he{\\?} trusts into {?HERO.GENDER}her{?}his{\\?} personal employ.");
                        StringHelpers.SetCharacterProperties("HERO", hero.CharacterObject, explanation);
                        return false;
                    }
                    if (ROTSettings.RelationshipRequirements && GetRelation(hero) < 0)
                    {
                        explanation = new TextObject("{=ROTta7Vhoy3}{HERO} does not trust you enough to hire you.");
                        explanation.SetTextVariable("HERO", hero.Name);
                        return false;
                    }
                    if (!hero.IsPartyLeader || hero.PartyBelongedTo == null)
                    {
                        explanation = new TextObject("{=ROTCSdQpfEH}{HERO} is not currently leading a party.");
                        explanation.SetTextVariable("HERO", hero.Name);
                        return false;
                    }
                    // The campaign must have run five days before anyone can be enlisted with.
                    if (Campaign.Current.CampaignStartTime.ElapsedDaysUntilNow < 5)
                    {
                        explanation = new TextObject("{=ROTUBHbfbjM}You must wait at least 5 days before enlisting.");
                        return false;
                    }
                    return true;
                });
            campaignGameStarter.AddDialogLine("rot_enlistment_join_response", "rot_enlistment_join_response", "rot_confirm_enlistment",
                "{ENLISTMENT_JOIN_RESPONSE}", EnlistmentJoinResponseCondition, null, 100);
            campaignGameStarter.AddPlayerLine("rot_confirm_enlistment1", "rot_confirm_enlistment", "rot_confirmed_enlistment",
                GameTexts.FindText("str_yes").ToString(), null,
                () =>
                {
                    // The conversation is closed first, then the warning decides: yes calls Enlist
                    // with the hero of this conversation, and no only ends the current mission.
                    new LordConversationsCampaignBehavior().conversation_lord_leave_on_consequence();
                    InformationManager.ShowInquiry(new InquiryData(new TextObject("{=qkPfC3Cb}Warning").ToString(),
                        new TextObject("{=ROTRHH5D5mh}Enlisting in a lord's party will dismiss all troops from your party. Are you sure you want to proceed?").ToString(),
                        true, true, GameTexts.FindText("str_yes").ToString(), GameTexts.FindText("str_no").ToString(),
                        () => Enlist(Hero.OneToOneConversationHero), () => Mission.Current?.EndMission()), false);
                });
            campaignGameStarter.AddPlayerLine("rot_confirm_enlistment2", "rot_confirm_enlistment", "lord_start",
                GameTexts.FindText("str_no").ToString(), null, null);
            campaignGameStarter.AddDialogLine("rot_confirmed_enlistment", "rot_confirmed_enlistment", "end",
                new TextObject("{=DQBaaC0e}Is there anything else?").ToString(), null, null);

            // Offered only to the lord currently served.
            campaignGameStarter.AddPlayerLine("rot_enlistment_ask_to_leave", "hero_main_options", "rot_enlistment_leave_response",
                new TextObject("{=ROTaq30BO9e}I would like to be released from your service.").ToString(),
                () => IsEnlisted && Hero.OneToOneConversationHero != null && Hero.OneToOneConversationHero == EnlistedHero, null);
            campaignGameStarter.AddDialogLine("rot_enlistment_leave_response", "rot_enlistment_leave_response", "end",
                "{LEAVE_RESPONSE}", () =>
                {
                    // The spoken reply follows the same relation bands as the penalty applied
                    // after the warning, so the lord's words match the relation loss.
                    int relation = GetRelation(Hero.OneToOneConversationHero);
                    if (!ROTSettings.RelationshipPenaltiesForLeaving)
                    {
                        MBTextManager.SetTextVariable("LEAVE_RESPONSE",
                            new TextObject("{=ROTO2QPMyeJ}Aye, you've earned a break.").ToString());
                        return true;
                    }
                    if (relation <= 10)
                    {
                        MBTextManager.SetTextVariable("LEAVE_RESPONSE",
                            new TextObject("{=ROTYWBCqzMR}What? You just got here! Fine, if I can't count on you then you might as well leave.").ToString());
                    }
                    else if (relation <= 20)
                    {
                        MBTextManager.SetTextVariable("LEAVE_RESPONSE",
                            new TextObject("{=ROTojTbAfEe}Well I'm not happy to see you go, but do what you need to do.").ToString());
                    }
                    else if (relation <= 30)
                    {
                        MBTextManager.SetTextVariable("LEAVE_RESPONSE",
                            new TextObject("{=ROT498496Xf}You've fought well for us, and we need you. Get back here as quick as you can.").ToString());
                    }
                    else
                    {
                        MBTextManager.SetTextVariable("LEAVE_RESPONSE",
                            new TextObject("{=ROTO2QPMyeJ}Aye, you've earned a break.").ToString());
                    }
                    return true;
                },
                () =>
                {
                    InformationManager.ShowInquiry(new InquiryData(new TextObject("{=qkPfC3Cb}Warning").ToString(),
                        new TextObject("{=ROTcJ4GRHNx}Abandoning {HERO}'s party will damage your relations with them. Are you sure you want to proceed?").SetTextVariable("HERO", EnlistedHero.Name).ToString(),
                        true, true, GameTexts.FindText("str_yes").ToString(), GameTexts.FindText("str_no").ToString(),
                        () =>
                        {
                            // Even with penalties off, confirming still ends the mission and
                            // leaves service; only the relation change is skipped.
                            if (!ROTSettings.RelationshipPenaltiesForLeaving)
                            {
                                MBTextManager.SetTextVariable("LEAVE_RESPONSE",
                                    new TextObject("{=ROTO2QPMyeJ}Aye, you've earned a break.").ToString());
                            }
                            else
                            {
                                int relation = GetRelation(Hero.OneToOneConversationHero);
                                // Lower relation means a bigger loss: -15 at 10 or below, -10 up
                                // to 20, -5 up to 30 and -2 above that.
                                if (relation <= 10)
                                {
                                    ChangeRelationAction.ApplyPlayerRelation(EnlistedHero, -15);
                                }
                                else if (relation <= 20)
                                {
                                    ChangeRelationAction.ApplyPlayerRelation(EnlistedHero, -10);
                                }
                                else if (relation <= 30)
                                {
                                    ChangeRelationAction.ApplyPlayerRelation(EnlistedHero, -5);
                                }
                                else
                                {
                                    ChangeRelationAction.ApplyPlayerRelation(EnlistedHero, -2);
                                }
                            }
                            Mission.Current?.EndMission();
                            // Run last, so the relation change above still finds EnlistedHero set.
                            UnEnlist();
                        },
                        () =>
                        {
                            Mission.Current?.EndMission();
                        }), false);
                });
        }

        private void AddMapNotification(InformationData data)
        {
            // Notices are handled while enlisted, or for up to an hour after the last counted
            // battle; otherwise they are left alone.
            if (!IsEnlisted && LastBattleTime.ElapsedHoursUntilNow > 1)
            {
                return;
            }
            // Only a player clan that counts as White Walker has its notices removed.
            if (!Clan.PlayerClan.IsWhiteWalker())
            {
                return;
            }

            // Reaches the private view model of the map notification view through reflection to
            // find the notices already shown.
            var mapNotificationVM = (MapNotificationVM)AccessTools.Field(typeof(GauntletMapNotificationView), "_dataSource").GetValue(MapScreen.Instance.MapNotificationView);
            // Goes newest first over the items and removes every war and peace notice, so the
            // player sees none of the war changes that enlistment causes for this clan.
            foreach (var item in mapNotificationVM.NotificationItems.Reverse())
            {
                if (item is WarNotificationItemVM || item is PeaceNotificationItemVM)
                {
                    AccessTools.Method(typeof(MapNotificationVM), "RemoveNotificationItem").Invoke(mapNotificationVM, new[] { item });
                }
            }
        }

        internal void Enlist(Hero hero, bool keepSettings = false)
        {
            // A running mission is ended and the player is taken out of any settlement before the
            // state changes.
            Mission.Current?.EndMission();
            if (MobileParty.MainParty.CurrentSettlement != null)
            {
                LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                GameMenu.ExitToLast();
            }

            EnlistedHero = hero;

            // Going back to the same lord keeps role, options, counter and gear; only a new lord,
            // unless keepSettings is set, starts from defaults.
            if (EnlistedHero != LastEnlistedHero && !keepSettings)
            {
                PartyRole = SkillEffect.PerkRole.None;
                WaitInTowns = false;
                CommandFormation = false;
                _relationPerXBattles = 0;
                // Set fifty days in the past, so any elapsed-time check against the last role
                // change sees a long gap.
                LastChangedRole = CampaignTime.DaysFromNow(-50);
                Gear = new Dictionary<Hero, CharacterObject>();
                GearOverrides = new Dictionary<Hero, List<int>>();
            }
            LastEnlistedHero = EnlistedHero;
            // Counts the enlistment as a battle, so the three days before bandits can come start
            // now.
            LastBattleTime = CampaignTime.Now;

            // Troops go first, then HideMainParty copies the lord's wars; HideMainParty needs
            // EnlistedHero already set, because it reads EnlistedParty.
            RemoveMainPartyTroops();
            HideMainParty();

            // The vassalage quest is tied to the lord's kingdom: an existing quest for that
            // kingdom is reused, and a new one is started only when the lord has a kingdom, is not
            // a mercenary and none exists, otherwise Quest may end up null.
            if (!HasCompletedVassalageQuest && !hero.Clan.IsWhiteWalker())
            {
                var kingdom = EnlistedHero.Clan.Kingdom;
                var quest = (EnlistmentVassalageQuest)Campaign.Current.QuestManager.Quests.FirstOrDefault(q => q is EnlistmentVassalageQuest a && a.Kingdom == kingdom);
                if (kingdom != null && !EnlistedHero.Clan.IsUnderMercenaryService && quest == null)
                {
                    quest = new EnlistmentVassalageQuest(kingdom);
                    quest.StartQuest();
                }
                Quest = quest;
            }
        }

        internal void UnEnlist()
        {
            // ShowMainParty runs before EnlistedHero is cleared, because SyncDiplomacy returns
            // early without a hero and the old wars would not be restored.
            ShowMainParty();
            EnlistedHero = null;
        }

        private void ShowMainParty()
        {
            MobileParty.MainParty.IsVisible = true;

            // Puts the player's original wars back before the party is active on the map.
            SyncDiplomacy(true);

            if (PlayerEncounter.Current != null)
            {
                PlayerEncounter.LeaveEncounter = true;
            }
            if (MobileParty.MainParty.CurrentSettlement != null)
            {
                LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
            }
            // The party is turned active and followed by the camera only after leaving any
            // encounter and settlement.
            MobileParty.MainParty.IsActive = true;
            MobileParty.MainParty.Party.SetAsCameraFollowParty();
            PartyBase.MainParty.SetVisualAsDirty();
        }

        private void HideMainParty()
        {
            MobileParty.MainParty.IsVisible = false;

            SyncDiplomacy(false);

            // When the lord is already fighting and an encounter is open, the player joins the
            // lord's side of that battle; otherwise any encounter is left and any settlement
            // exited.
            if (EnlistedParty.MapEventSide != null)
            {
                if (PlayerEncounter.Current != null)
                {
                    PlayerEncounter.JoinBattle(EnlistedParty.MapEventSide.MissionSide);
                }
            }
            else {
                if (PlayerEncounter.Current != null)
                {
                    PlayerEncounter.LeaveEncounter = true;
                }
                if (MobileParty.MainParty.CurrentSettlement != null)
                {
                    LeaveSettlementAction.ApplyForParty(MobileParty.MainParty);
                }
            }

            // Detached from any army so the hidden party is moved only by Tick.
            MobileParty.MainParty.Army = null;
            MobileParty.MainParty.IsActive = false;
            EnlistedParty.Party.SetAsCameraFollowParty();
        }

        private void SyncDiplomacy(bool reverse = false)
        {
            // Without a lord there is nothing to sync in either direction.
            if (EnlistedHero == null) return;
            if (reverse)
            {

                // Restores the captured wars: factions in the saved list are at war again and
                // every other war is ended. A list already restored and cleared (the lord lost a
                // battle while the player stays enlisted) leaves nothing to restore.
                if (_preexistingWars == null) return;
                foreach (var faction in Campaign.Current.Factions)
                {
                    // Factions at peace with the player but in the saved list are at war again;
                    // factions at war but not in the list are pardoned.
                    if (faction?.IsAtWarWith(Clan.PlayerClan.MapFaction) == false && _preexistingWars.Contains(faction))
                    {
                        DeclareWarAction.ApplyByDefault(faction, Clan.PlayerClan.MapFaction);
                    }
                    else if (faction?.IsAtWarWith(Clan.PlayerClan.MapFaction) == true && !_preexistingWars.Contains(faction))
                    {
                        MakePeaceAction.ApplyPardonPlayer(faction);
                    }
                }
                _preexistingWars = null;
            }
            else
            {
                // Captured only when no list is stored yet, so a second hide before a restore
                // keeps the first, true set of wars.
                _preexistingWars ??= Campaign.Current.Factions.Where(f => f.IsAtWarWith(Clan.PlayerClan)).ToList();
                foreach (var faction in Campaign.Current.Factions)
                {
                    // Mirrors the lord's faction: the player goes to war with every faction at war
                    // with it and makes peace with every faction at peace with it.
                    if (faction?.IsAtWarWith(EnlistedHero.MapFaction) == true && faction.IsAtWarWith(Clan.PlayerClan.MapFaction) == false)
                    {
                        DeclareWarAction.ApplyByDefault(faction, Clan.PlayerClan.MapFaction);
                    }
                    else if (faction?.IsAtWarWith(EnlistedHero.MapFaction) == false && faction.IsAtWarWith(Clan.PlayerClan.MapFaction) == true)
                    {
                        MakePeaceAction.ApplyPardonPlayer(faction);
                    }
                }
            }
        }

        /// <summary>
        /// Only regular troops are removed: companion heroes stay in the party, and hero prisoners
        /// escape instead of being removed.
        /// </summary>
        private void RemoveMainPartyTroops()
        {
            // Remove existing troops
            foreach (var troop in MobileParty.MainParty.MemberRoster.GetTroopRoster())
            {
                if (!troop.Character.IsHero)
                {
                    MobileParty.MainParty.MemberRoster.AddToCounts(troop.Character, -troop.Number);
                }
                MobileParty.MainParty.MemberRoster.RemoveZeroCounts();
            }
            foreach (var troop in MobileParty.MainParty.PrisonRoster.GetTroopRoster())
            {
                if (!troop.Character.IsHero)
                {
                    MobileParty.MainParty.PrisonRoster.AddToCounts(troop.Character, -troop.Number);
                }
                else
                {
                    EndCaptivityAction.ApplyByEscape(troop.Character.HeroObject, null);
                }
                MobileParty.MainParty.PrisonRoster.RemoveZeroCounts();
            }
        }

        /// <summary>
        /// Picks a random item from the settlement's stock priced at most maxValue, with a floor
        /// that drops until at least five items qualify.
        /// </summary>
        internal static EquipmentElement GetRandomItem(int maxValue, Settlement settlement)
        {
            var valueFloor = 0.9f;
            var marketData = settlement.Town.MarketData;
            var equipment = new List<ItemObject>();
            // The floor starts at 90% of maxValue and drops by 10% each pass: with maxValue 1000
            // the first pass keeps items priced 901 to 1000, the next 801 to 1000, and so on,
            // ending at five items or when the floor goes below zero.
            while (equipment.Count < 5 && valueFloor >= 0)
            {
                equipment = settlement.ItemRoster.ToList().ConvertAll(i => i.EquipmentElement.Item).Where(i =>
                {
                    var value = marketData.GetPrice(i);
                    var floor = (int)(maxValue * valueFloor);
                    // Only armour, weapons, banners, horses and saddles count as gear.
                    if (i != null && value <= maxValue && value > floor && (i.HasArmorComponent || i.HasWeaponComponent || i.HasBannerComponent || i.HasHorseComponent || i.HasSaddleComponent))
                    {
                        return true;
                    }
                    return false;
                }).ToList();
                valueFloor -= 0.1f;
            }
            // When nothing qualifies, item is null and the returned element has no item and no
            // modifier.
            var item = equipment.GetRandomElementInefficiently();
            ItemModifier itemModifier = null;
            var itemModifierGroup = item?.ItemComponent?.ItemModifierGroup;
            if (itemModifierGroup != null)
            {
                // A qualifying item may still come back plain, with a modifier only when its
                // component has a modifier group.
                itemModifier = itemModifierGroup.GetRandomItemModifierLootScoreBased();
            }
            return new EquipmentElement(item, itemModifier);
        }

        private bool EnlistmentJoinCondition()
        {
            var hero = Hero.OneToOneConversationHero;
            // The prompt text is set every time, whether or not the line is shown.
            if (hero.Clan?.Kingdom?.StringId == "nightswatch")
            {
                MBTextManager.SetTextVariable("ENLISTMENT_JOIN_TEXT",
                    new TextObject("{=ROTY6Gl9nxR}I want to enlist in the Night's Watch.").ToString());
            }
            else if (_kings.Contains(hero))
            {
                MBTextManager.SetTextVariable("ENLISTMENT_JOIN_TEXT",
                    new TextObject("{=ROTWbpkIgGl}Your Grace, please allow me to serve in your war party.").ToString());
            }
            else
            {
                MBTextManager.SetTextVariable("ENLISTMENT_JOIN_TEXT",
                    new TextObject("{=ROTwKN7N6ky}I want to enlist in your war party.").ToString());
            }

            // Shown only when the player is not enlisted, is in no kingdom, is not at war with the
            // lord's faction, is not in a raven conversation, and the hero is neither a notable
            // nor of the player's clan.
            return !IsEnlisted && !hero.IsNotable && hero.Clan != Clan.PlayerClan && !Clan.PlayerClan.IsAtWarWith(hero.MapFaction) &&
                Hero.MainHero.Clan.Kingdom == null && SubModule.RavenBehavior?.IsPlayerInRavenConversation() != true;
        }

        private bool EnlistmentJoinResponseCondition()
        {
            // The daily pay quoted in the reply is the player's own troop wage, followed by the
            // word stags.
            MBTextManager.SetTextVariable("STAGS", Hero.MainHero.CharacterObject.TroopWage + " stags");
            if (Hero.OneToOneConversationHero.Clan?.Kingdom?.StringId == "nightswatch")
            {
                MBTextManager.SetTextVariable("ENLISTMENT_JOIN_RESPONSE",
                    new TextObject("{=ROTuwIiuMRi}Well don't expect us to be calling ya a man of the Night's Watch, but you can join on for {GOLD_ICON}{STAGS} a day. I expect we'll see Wights and Wildlings beyond the wall. Are you sure you want to join?").ToString());
            }
            else if (Hero.OneToOneConversationHero == ROTLords.ManceRayder)
            {
                var text = new TextObject("{=ROTtcIMoF1y}Your Grace? Stand {?HERO.GENDER}girl{?}boy{\\?}! We don't kneel for anyone beyond the wall. If you can kill Crows and whatever else we find out here, then we'll have ya.");
                Helpers.StringHelpers.SetCharacterProperties("HERO", Hero.MainHero.CharacterObject, text);
                MBTextManager.SetTextVariable("ENLISTMENT_JOIN_RESPONSE", text);
            }
            else if (Hero.OneToOneConversationHero.Clan?.Kingdom?.StringId == "freefolk")
            {
                var text = new TextObject("{=ROT3QgBEZJv}Enlist? Do I look like some kinda fancy southern {?HERO.GENDER}lady{?}lord{\\?} to you? If you really want to kill Wights and Crows then you can come along. We don't use gold around here, but you can loot the dead if you manage to kill anything.");
                Helpers.StringHelpers.SetCharacterProperties("HERO", Hero.OneToOneConversationHero.CharacterObject, text);
                MBTextManager.SetTextVariable("ENLISTMENT_JOIN_RESPONSE", text);
            }
            else if (_kings.Contains(Hero.OneToOneConversationHero))
            {
                MBTextManager.SetTextVariable("ENLISTMENT_JOIN_RESPONSE",
                    new TextObject("{=ROTwlpxDGmL}You have served me well in the past. Very well, I will grant you the honor of serving in my personal guard.").ToString());
            }
            else
            {
                MBTextManager.SetTextVariable("ENLISTMENT_JOIN_RESPONSE",
                    new TextObject("{=ROTfKDxmCQu}If you want to join up, I can pay you {GOLD_ICON}{STAGS} per day. If you survive long enough, we can discuss increasing your pay. Are you sure you want to join?").ToString());
            }

            return true;
        }

        internal void HealEnlistedHeroes(int amount)
        {
            if (!IsEnlisted) return;
            foreach (var hero in Clan.PlayerClan.Heroes)
            {
                // Only clan heroes travelling in the main party are healed here; the player is
                // always healed, once, below.
                if (hero.PartyBelongedTo == MobileParty.MainParty && hero != Hero.MainHero)
                {
                    // The player is skipped here and healed once below, so the player, even when
                    // travelling in the main party, is healed once only.
                    hero.Heal(amount);
                }
            }
            Hero.MainHero.Heal(amount);
        }

        /// <summary>
        /// Returns null until gear is assigned.
        /// </summary>
        internal CharacterObject GetGear(Hero hero) => Gear.ContainsKey(hero) ? Gear[hero] : null;

        /// <summary>
        /// The relation is read between the heroes the diplomacy model picks for an effective
        /// relation, not simply between these two; a null hero gives 0.
        /// </summary>
        internal int GetRelation(Hero hero)
        {
            if (hero == null) return 0;
            Campaign.Current.Models.DiplomacyModel.GetHeroesForEffectiveRelation(Hero.MainHero, hero, out Hero effectiveMainHero, out Hero effectiveHero);
            return CharacterRelationManager.GetHeroRelation(effectiveMainHero, effectiveHero);
        }

        public override void SyncData(IDataStore dataStore)
        {
            // The keys are what saves hold; renaming one drops that value from existing saves.
            dataStore.SyncData("EnlistedHero", ref EnlistedHero);
            dataStore.SyncData("HasCompletedVassalageQuest", ref HasCompletedVassalageQuest);
            dataStore.SyncData("LastBattleTime", ref LastBattleTime);
            dataStore.SyncData("Quest", ref Quest);
            dataStore.SyncData("PartyRole", ref PartyRole);
            dataStore.SyncData("_preexistingWars", ref _preexistingWars);
            dataStore.SyncData("_relationPerXBattles", ref _relationPerXBattles);
            dataStore.SyncData("_lastBattleWith", ref _lastBattleWith);
            dataStore.SyncData("LastChangedRole", ref LastChangedRole);
            dataStore.SyncData("WaitInTowns", ref WaitInTowns);
            dataStore.SyncData("UnlockedCharacters", ref UnlockedCharacters);
            dataStore.SyncData("CommandFormation", ref CommandFormation);
            dataStore.SyncData("LastEnlistedHero", ref LastEnlistedHero);
            dataStore.SyncData("Gear", ref Gear);
            dataStore.SyncData("GearOverrides", ref GearOverrides);
            // The static flag is saved with this instance; fields not listed here, such as
            // LastBanditSpawn and StashedLootValue, start from their defaults on each load.
            dataStore.SyncData("IsCurrentBattleNotSimulated", ref IsCurrentBattleNotSimulated);
            dataStore.SyncData("PurchasedGear", ref PurchasedGear);
        }
    }
}
