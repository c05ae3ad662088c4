/*
 * Runs the White Walker faction's campaign rules. It puts them at war with every other clan and
 * kingdom, blocks some of their deaths, and grows their parties with wight troops after won
 * battles, after raids and each day. Each AI hour it scores siege, raid, defend and patrol targets
 * for their war parties. Settlements they take are switched to their culture, and the previous
 * culture is kept in _cultureMap so it can be restored when they lose the settlement. Session
 * launch must run before the AI handlers, because it sets _wight, the eastern limit and the siege
 * list that those handlers read. It also handles a player who plays as a wight: enlisting under a
 * Walker, dialogue lines, and removing diplomatic map notices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Helpers;
using ROT.Events;
using ROT.Misc;
using SandBox.GauntletUI.Map;
using SandBox.View.Map;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Party.PartyComponents;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.ViewModelCollection.Map;
using TaleWorlds.CampaignSystem.ViewModelCollection.Map.MapNotificationTypes;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace ROT.CampaignBehaviors;

/// <summary>
/// Every handler is added with AddNonSerializedListener, so only the fields passed to SyncData
/// survive a save; all other state is rebuilt when a session launches.
/// </summary>
internal class ROTOthersCampaignBehavior : CampaignBehaviorBase
{
    /// <summary>
    /// Set to Tyrosh's position when a session launches. SetupSettlementToSiege keeps only
    /// fortifications west of this point, so it must be set before that list is built.
    /// </summary>
    private Vec2 _easternConquestLimit = Vec2.Zero;

    /// <summary>
    /// Maps a village to the leader hero who claimed it for a raid and the time of the claim. Other
    /// Walker leaders skip a claimed village. ClearRaidlocks runs before every new claim, so a
    /// leader holds at most one. The map is not saved, so it starts empty after a load.
    /// </summary>
    private readonly Dictionary<Settlement, (Hero, CampaignTime)> _raidLocks = new();
    /// <summary>
    /// After a siege led by a White Walker clan hero completes, that hero's entry is set to five
    /// days later. The AI scores no new siege for the hero until that time has passed.
    /// </summary>
    private Dictionary<Hero, CampaignTime> _siegeCooldowns = new();

    /// <summary>
    /// Holds the culture each settlement had before ChangeToOthersCulture replaced it.
    /// RevertBackFromOthersCulture only restores settlements that have an entry here.
    /// </summary>
    private Dictionary<Settlement, CultureObject> _cultureMap = new();

    /// <summary>
    /// Taken from the White Walkers clan leader when a session launches and no saved value exists.
    /// Once this hero is dead, the hourly tick dissolves the whole faction.
    /// </summary>
    private Hero _nightKing = null;
    /// <summary>
    /// Grows by ROTSettings.OthersPartySizeLimitGrowth every day. PartySizeBonus truncates it, so
    /// 0.25 a day gives a bonus of 2 after 8 or 9 days.
    /// </summary>
    private float _partySizeGrowth = 0f;
    /// <summary>
    /// Turns true on the first daily tick where every non-hideout settlement beyond the Wall, other
    /// than the Wall itself, belongs to a White Walker clan. Nothing here sets it back to false.
    /// Until it is true, war parties south of the Wall are sent back north and the AI avoids
    /// targets south of it.
    /// </summary>
    internal bool IsInvasionStarted = false;

    /// <summary>
    /// Troop that every wight gain in this class adds. It is looked up by id when a session
    /// launches.
    /// </summary>
    private CharacterObject _wight;
    /// <summary>
    /// Fortifications the Walkers may besiege, in descending Y order.
    /// FindMostNorthernWesterosiFortification returns the first match in this order. The raid
    /// filter also uses this list to decide which bound villages may be raided.
    /// </summary>
    private IEnumerable<Settlement> _settlementsToSiege;
    /// <summary>
    /// Static, so a behavior from an earlier campaign in the same process can be unsubscribed from
    /// the static MBInformationManager event before the new one subscribes.
    /// </summary>
    private static Action<InformationData> _mapNoticeHandler;

    internal Hero NightKing => _nightKing;
    /// <summary>
    /// Truncates the accumulated float, so growth below a whole troop adds nothing yet.
    /// </summary>
    internal int PartySizeBonus => (int)_partySizeGrowth;

    public override void RegisterEvents()
    {
        CampaignEvents.MapEventEnded.AddNonSerializedListener(this, OnMapEventEnded);
        // A new game starts with the White Walkers at war with all other factions.
        CampaignEvents.OnNewGameCreatedEvent.AddNonSerializedListener(this, starter => { SetupWars(); });
        CampaignEvents.OnCharacterCreationIsOverEvent.AddNonSerializedListener(this, () =>
        {
            // Only a wight player gets the war setup again here, which also puts the player's clan
            // at war with everyone except the Walkers, plus an explanatory popup.
            if (Hero.MainHero.IsWight())
            {
                SetupWars();
                string title = new TextObject("{=ROTP9aWJqCX}Playing as a Wight").ToString();
                string text = new TextObject("{=ROTjNtlSFuE}The Walker parties take a day or two to become active, so walk around for a bit and you will be prompted to choose a White Walker to serve. Playing as a Wight is mostly a novelty feature; sometimes the Walker AI may behave boringly. If so, try switching to another of the Walkers. Have fun!")
                    .ToString();
                InformationManager.ShowInquiry(
                    new InquiryData(title, text, true, false, GameTexts.FindText("str_ok").ToString(), string.Empty,
                        null, null), true, false);
            }
        });

        CampaignEvents.HeroCreated.AddNonSerializedListener(this, (hero, bornNaturally) =>
        {
            // Each new White Walker except the Night King gets a random birthday between 50 and
            // 5000 years before campaign time zero.
            if (hero.IsWhiteWalker() && hero != _nightKing)
            {
                hero.SetBirthDay(CampaignTime.Zero - CampaignTime.Years(MBRandom.RandomInt(50, 5000)));
            }
        });
        CampaignEvents.DailyTickPartyEvent.AddNonSerializedListener(this, OnDailyTickParty);
        CampaignEvents.MobilePartyCreated.AddNonSerializedListener(this, OnMobilePartyCreated);
        CampaignEvents.AiHourlyTickEvent.AddNonSerializedListener(this, OnAiHourlyTick);
        CampaignEvents.RaidCompletedEvent.AddNonSerializedListener(this, OnRaidCompleted);
        CampaignEvents.OnSettlementOwnerChangedEvent.AddNonSerializedListener(this, OnSettlementOwnerChanged);
        CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, OnDailyTick);
        CampaignEvents.OnGameLoadedEvent.AddNonSerializedListener(this, OnGameLoaded);
        CampaignEvents.HourlyTickEvent.AddNonSerializedListener(this, OnHourlyTick);
        CampaignEvents.CanHeroDieEvent.AddNonSerializedListener(this, CanHeroDie);
        CampaignEvents.SiegeCompletedEvent.AddNonSerializedListener(this,
            delegate(Settlement siegeSettlement, MobileParty attackerParty, bool isWin,
                MapEvent.BattleTypes battleType)
            {
                // Only sieges led by a hero of a White Walker clan count. The isWin flag is
                // ignored, so a failed siege also starts the five-day cooldown.
                if (attackerParty?.LeaderHero == null || !attackerParty.ActualClan.IsWhiteWalker())
                {
                    return;
                }

                _siegeCooldowns[attackerParty.LeaderHero] = CampaignTime.Now + CampaignTime.Days(5f);
            });
        CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, start =>
        {
            // Null on a new game, and on saves where no Night King was stored.
            if (_nightKing == null)
                _nightKing = ROTClans.WhiteWalkers.Leader;

            // The Night King must be at least 10000 years old; a younger one is moved back to
            // 11200 years before time zero.
            if (_nightKing.Age < 10000f)
            {
                _nightKing.SetBirthDay(CampaignTime.Zero - CampaignTime.Years(11200f));
            }

            // The static event drops the last campaign's behaviour, so only this one acts on notices.
            MBInformationManager.OnAddMapNotice -= _mapNoticeHandler;
            // The assignment inside += stores this delegate in the static field, so the next
            // session's -= removes it.
            MBInformationManager.OnAddMapNotice += _mapNoticeHandler = AddMapNotification;
            // Adds a menu option while the player waits in enlistment. It lets the player leave
            // the current Walker and pick another from the same popup that the hourly tick shows.
            start.AddGameMenuOption(
                "enlistment_wait",
                "switch_wight",
                "{=ROTbFnuI5Bn}Serve Another White Walker",
                args =>
                {
                    // The option is hidden unless the hero the player is enlisted with is a White
                    // Walker. It is shown but disabled while that hero's party is in a map event.
                    if (!SubModule.EnlistmentBehavior.EnlistedHero.IsWhiteWalker())
                    {
                        return false;
                    }

                    args.optionLeaveType = GameMenuOption.LeaveType.Devastate;
                    if (SubModule.EnlistmentBehavior.EnlistedParty?.MapEvent != null)
                    {
                        args.IsEnabled = false;
                    }

                    return true;
                },
                delegate
                {
                    // UnEnlist must come first, so the popup offers a fresh enlistment rather than
                    // a second one on top of the current one.
                    SubModule.EnlistmentBehavior.UnEnlist();
                    EnlistmentPopup();
                });

            _wight = MBObjectManager.Instance.GetObject<CharacterObject>("angry_wight");

            // Must come before SetupSettlementToSiege, which filters settlements by this point.
            _easternConquestLimit = ROTSettlements.Tyrosh.Position2D;
            _settlementsToSiege = SetupSettlementToSiege();

            // Priority 200 lines that reply "..." and close the conversation. This one matches any
            // hero of the White Walkers clan itself.
            start.AddDialogLine("white_walkers_dont_talk1", "start", "close_window",
                new TextObject("{=ROTXG03hHo7}...[ib:confident2][if:convo_stern]").ToString(),
                () => Hero.OneToOneConversationHero != null &&
                      Hero.OneToOneConversationHero.Clan == ROTClans.WhiteWalkers, null, 200);

            // Matches any wight, and any White Walker when the player's clan is not a White Walker
            // clan.
            start.AddDialogLine("white_walkers_dont_talk2", "start", "close_window",
                new TextObject("{=ROTXG03hHo7}...[ib:confident2][if:convo_stern]").ToString(),
                () => Hero.OneToOneConversationHero != null &&
                      (Hero.OneToOneConversationHero.IsWight() ||
                       Hero.OneToOneConversationHero.IsWhiteWalker() &&
                       !Hero.MainHero.Clan.IsWhiteWalker()), null, 200);

            // A player of a White Walker clan who speaks to a living hero gets the nervous "..."
            // reply, and the conversation closes.
            start.AddDialogLine("wight_player_scary", "start", "close_window",
                new TextObject("{=ROTXG03hHo7}...[ib:nervous][if:convo_nervous]").ToString(),
                () => Hero.OneToOneConversationHero != null &&
                      Hero.MainHero.Clan.IsWhiteWalker() &&
                      (!Hero.OneToOneConversationHero.IsWight() && !Hero.OneToOneConversationHero.IsWhiteWalker()),
                null, 200);
            // A player of a White Walker clan who speaks to a wanderer who is a wight or a walker
            // goes to the recruit menu instead of closing.
            start.AddDialogLine("wights_and_walkers", "start", "wights_and_walkers_companion_menu",
                new TextObject("{=ROTXG03hHo7}...[ib:confident2][if:convo_stern]").ToString(),
                () => Hero.OneToOneConversationHero != null &&
                      Hero.MainHero.Clan.IsWhiteWalker() &&
                      Hero.OneToOneConversationHero.IsWanderer &&
                      (Hero.OneToOneConversationHero.IsWight() || Hero.OneToOneConversationHero.IsWhiteWalker()),
                null, 200);
            // Shown only for a hero who is not already a companion and not a prisoner. Choosing it
            // makes the hero a companion and adds them to the main party.
            start.AddPlayerLine("wights_and_walkers_companion_menu",
                "wights_and_walkers_companion_menu",
                "wight_walker_nods",
                "{=ROTXFbqa7Dd}[Beckon to your command]",
                () => !Hero.OneToOneConversationHero.IsPlayerCompanion &&
                      Hero.OneToOneConversationHero.HeroState != Hero.CharacterStates.Prisoner,
                delegate
                {
                    AddCompanionAction.Apply(Clan.PlayerClan, Hero.OneToOneConversationHero);
                    AddHeroToPartyAction.Apply(Hero.OneToOneConversationHero, MobileParty.MainParty);
                },
                100, delegate(out TextObject reason)
                {
                    reason = TextObject.Empty;
                    // With a limit of 3 and 3 companions already, the option is greyed out and
                    // shows the reason text.
                    if (Clan.PlayerClan.Companions.Count >= Clan.PlayerClan.CompanionLimit)
                    {
                        reason =
                            new TextObject("{=ROTS1FUW3ad}You cannot command any more companions.", null);
                        return false;
                    }

                    return true;
                });
            // Leaving also passes through the nod line, so both player lines end the conversation
            // the same way.
            start.AddPlayerLine("wights_and_walkers_companion_menu",
                "wights_and_walkers_companion_menu",
                "wight_walker_nods",
                "{=3sRdGQou}Leave",
                () => true,
                null);
            start.AddDialogLine("wight_walker_nods", "wight_walker_nods", "close_window",
                new TextObject("{=ROTXG03hHo7}...[ib:confident2][if:convo_stern]").ToString(), null, null);
        });
    }

    /// <summary>
    /// Heroes who are not White Walkers keep whatever result earlier listeners set. White Walkers
    /// can never die of old age, in battle or from wounds. Any other cause is allowed only when
    /// OthersNKCanDieFromStart is on or the invasion has started. This applies to every White
    /// Walker, not only the Night King.
    /// </summary>
    private void CanHeroDie(Hero hero, KillCharacterAction.KillCharacterActionDetail causeOfDeath, ref bool result)
    {
        if (hero.IsWhiteWalker())
        {
            switch (causeOfDeath)
            {
                case KillCharacterAction.KillCharacterActionDetail.DiedOfOldAge:
                case KillCharacterAction.KillCharacterActionDetail.DiedInBattle:
                case KillCharacterAction.KillCharacterActionDetail.WoundedInBattle:
                    result = false;
                    return;
            }

            result = ROTSettings.OthersNKCanDieFromStart || IsInvasionStarted;
        }
    }

    private void OnHourlyTick()
    {
        // Runs once the Night King is dead, or no Night King is set, while the clan still exists.
        // DestroyClanAction then eliminates the clan, so this block does not run again.
        if (ROTClans.WhiteWalkers != null && !ROTClans.WhiteWalkers.IsEliminated && (NightKing == null || !NightKing.IsAlive))
        {
            // ToList takes a copy first, because handing a settlement to another clan changes the
            // Settlements collection being walked.
            foreach (Settlement s in ROTClans.WhiteWalkers.Settlements
                         .Where(s => s.IsFortification).Reverse().ToList())
            {
                // Each fortification goes to the owner clan of the nearest hideout on the same
                // side of the Wall, and its culture is reverted right here.
                s.Town.OwnerClan = SettlementHelper.FindNearestHideout(s1 =>
                        s1.Position2D.IsBeyondTheWall() == s.Position2D.IsBeyondTheWall(), s)
                    .OwnerClan;
                if (s.Culture == ROTClans.WhiteWalkers.Culture)
                {
                    RevertBackFromOthersCulture(s);
                }
            }

            // Executes wights and walkers of other clans. The player's clan, the White Walkers
            // clan itself and notables are excluded. The clan's own heroes are left to
            // DestroyClanAction.
            foreach (Hero h in Hero.AllAliveHeroes.Where(h => (h.IsWhiteWalker() || h.IsWight()) &&
                                                              h.Clan != Clan.PlayerClan &&
                                                              h.Clan != ROTClans.WhiteWalkers &&
                                                              !h.IsNotable).Reverse().ToList())
            {
                KillCharacterAction.ApplyByExecution(h);
            }

            DestroyClanAction.Apply(ROTClans.WhiteWalkers);
            SubModule.EventBehavior?.TriggerEvent(typeof(NightKingDeathEvent));
        }

        // Checked every hour, so a White Walker player clan that ends up at war with the Walkers
        // is allied with them again.
        if (Clan.PlayerClan.IsWhiteWalker() &&
            FactionManager.IsAtWarAgainstFaction(Clan.PlayerClan, ROTClans.WhiteWalkers))
            FactionManager.DeclareAlliance(Clan.PlayerClan, ROTClans.WhiteWalkers);

        // A wight player who is free, active and not enlisted is asked to choose a Walker every
        // hour until they enlist.
        if (Clan.PlayerClan.IsWhiteWalker() && Hero.MainHero.IsWight() && !ROTClans.WhiteWalkers.IsEliminated &&
            !SubModule.EnlistmentBehavior.IsEnlisted && !Hero.MainHero.IsPrisoner &&
            MobileParty.MainParty.IsActive)
        {
            EnlistmentPopup();
        }

        // Before the invasion starts, any Walker war party found south of the Wall is put back at
        // the clan's initial position each hour.
        if (!IsInvasionStarted)
        {
            foreach (WarPartyComponent p in ROTClans.WhiteWalkers.WarPartyComponents)
            {
                if (!p.MobileParty.Position2D.IsBeyondTheWall())
                {
                    p.MobileParty.Position2D = ROTClans.WhiteWalkers.InitialPosition;
                }
            }
        }
    }

    /// <summary>
    /// Offers every White Walker who leads a party, as a single choice. Time stops while the popup
    /// is open, and picking a hero enlists the player and resumes play. With no such hero, nothing
    /// is shown and the hourly tick tries again.
    /// </summary>
    private void EnlistmentPopup()
    {
        string title = new TextObject("{=ROTKs8MAZpA}Select a White Walker").ToString();
        string text = new TextObject(
            "{=ROTbQ8H8YFi}Choose a White Walker to lead you into battle against the living...").ToString();
        string affirmativeText = new TextObject("{=ROTnfYayL0q}Join").ToString();
        List<InquiryElement> inquiryElements = ROTClans.WhiteWalkers.Heroes.Where(h => h.IsPartyLeader && h.PartyBelongedTo != null).ToList().ConvertAll(
            h => new InquiryElement(h, h.Name.ToString(),
                new ImageIdentifier(CharacterCode.CreateFrom(h.CharacterObject))));
        if (inquiryElements.Count > 0)
        {
            Campaign.Current.TimeControlMode = CampaignTimeControlMode.Stop;
            MBInformationManager.ShowMultiSelectionInquiry(new MultiSelectionInquiryData(title, text, inquiryElements,
                false, 1, 1, affirmativeText, string.Empty,
                delegate(List<InquiryElement> resp)
                {
                    if (resp.FirstOrDefault()?.Identifier is not Hero hero) return;
                    SubModule.EnlistmentBehavior.Enlist(hero, true);
                    Campaign.Current.TimeControlMode = CampaignTimeControlMode.StoppablePlay;
                }, delegate { }), false, false);
        }
    }

    private void OnGameLoaded(CampaignGameStarter starter)
    {
        // On every load, each fortification held by a White Walker clan goes through
        // ChangeToOthersCulture again. This rewrites its _cultureMap entry, its militia, its
        // notables and any bound villages not yet converted.
        foreach (Settlement s in Settlement.All.Where(s => s.IsFortification && s.MapFaction is Clan { } c && c.IsWhiteWalker()))
        {
            ChangeToOthersCulture(s);
        }
    }

    private void OnDailyTick()
    {
        if (!IsInvasionStarted)
        {
            // The invasion starts once no settlement beyond the Wall, except hideouts and the Wall
            // itself, is held by a faction other than a White Walker clan.
            if (!Settlement.All.Any(s1 => !s1.IsHideout && s1.GatePosition.IsBeyondTheWall() &&
                                          !(s1.MapFaction is Clan { } c && c.IsWhiteWalker()) &&
                                          s1 != ROTSettlements.TheWall))
                IsInvasionStarted = true;
        }

        // Walker heroes who are active but have no party.
        IEnumerable<Hero> availableLeaders = ROTClans.WhiteWalkers.Heroes.Where(h => h.IsActive && h.PartyBelongedTo == null);

        // While more than one is idle, a random one joins the war party with the fewest heroes,
        // one per day. With 3 idle heroes, one joins today and one tomorrow, and the last stays
        // idle.
        if (availableLeaders.Count() > 1)
        {
            ROTClans.WhiteWalkers.WarPartyComponents.OrderBy(p => p.MobileParty.Party.MemberRoster.TotalHeroes)
                .FirstOrDefault()?.MobileParty?.MemberRoster?.AddToCounts(
                    availableLeaders.GetRandomElementInefficiently().CharacterObject, 1);
        }

        _partySizeGrowth += ROTSettings.OthersPartySizeLimitGrowth;

        // ToList makes a copy first, so entries can be removed during the loop. A lock is dropped
        // once its village is looted or the claim is more than 2 days old.
        foreach (KeyValuePair<Settlement, (Hero, CampaignTime)> raidLockedVillage in _raidLocks.Reverse().ToList())
        {
            if (!raidLockedVillage.Key.IsVillage) continue;
            if (raidLockedVillage.Key.Village.VillageState == Village.VillageStates.Looted)
            {
                _raidLocks.Remove(raidLockedVillage.Key);
            }
            else
            {
                (_, CampaignTime time) = raidLockedVillage.Value;
                if (time.ElapsedDaysUntilNow > 2f)
                {
                    _raidLocks.Remove(raidLockedVillage.Key);
                }
            }
        }
    }

    private void OnSettlementOwnerChanged(Settlement settlement, bool openToClaim,
        Hero newOwner, Hero oldOwner, Hero capturerHero,
        ChangeOwnerOfSettlementAction.ChangeOwnerOfSettlementDetail detail)
    {
        // The Wall and Castle Black always change hands together, so either one passes to the
        // other's new owner. The MapFaction check stops the pairing from repeating once both share
        // a faction.
        if (settlement == ROTSettlements.TheWall)
        {
            if (ROTSettlements.CastleBlack.MapFaction != ROTSettlements.TheWall.MapFaction)
                ChangeOwnerOfSettlementAction.ApplyByDefault(newOwner, ROTSettlements.CastleBlack);
        }

        if (settlement == ROTSettlements.CastleBlack)
        {
            if (ROTSettlements.CastleBlack.MapFaction != ROTSettlements.TheWall.MapFaction)
                ChangeOwnerOfSettlementAction.ApplyByDefault(newOwner, ROTSettlements.TheWall);
        }

        // King's Landing and the Red Keep are paired the same way, except when the settlement that
        // changed went to the player's clan.
        if (settlement == ROTSettlements.KingsLanding && settlement.OwnerClan != Clan.PlayerClan)
        {
            if (ROTSettlements.RedKeep.MapFaction != ROTSettlements.KingsLanding.MapFaction)
                ChangeOwnerOfSettlementAction.ApplyByDefault(newOwner, ROTSettlements.RedKeep);
        }

        if (settlement == ROTSettlements.RedKeep && settlement.OwnerClan != Clan.PlayerClan)
        {
            if (ROTSettlements.RedKeep.MapFaction != ROTSettlements.KingsLanding.MapFaction)
                ChangeOwnerOfSettlementAction.ApplyByDefault(newOwner, ROTSettlements.KingsLanding);
        }

        // Gaining is checked first. A settlement taken by a White Walker clan is converted, and a
        // settlement lost by one is reverted only if it still has the Walker culture.
        if (newOwner.Clan.IsWhiteWalker() && settlement.Culture != ROTClans.WhiteWalkers.Culture)
        {
            ChangeToOthersCulture(settlement);
            SubModule.Recruiter.ClearSettlementCache(settlement);
        }
        else if (oldOwner.Clan.IsWhiteWalker() && settlement.Culture == ROTClans.WhiteWalkers.Culture)
        {
            RevertBackFromOthersCulture(settlement);
        }
    }

    /// <summary>
    /// After a Walker raid, the leading party gains Hearth / 2 × OthersNecromancyMultiplier wights,
    /// truncated. A village with 300 hearths at a multiplier of 1 gives 150. No party size cap
    /// applies here, and a wight player's own raids are skipped.
    /// </summary>
    private void OnRaidCompleted(BattleSideEnum battleSideEnum, RaidEventComponent component)
    {
        if (component?.AttackerSide?.LeaderParty?.MobileParty?.ActualClan == null) return;
        MobileParty attackerParty = component.AttackerSide.LeaderParty.MobileParty;
        if (!attackerParty.ActualClan.IsWhiteWalker() || (attackerParty.IsMainParty && Hero.MainHero.IsWight()))
            return;

        attackerParty.MemberRoster.AddToCounts(_wight,
            (int)(component.MapEventSettlement.Village.Hearth / 2f * ROTSettings.OthersNecromancyMultiplier));
    }

    /// <summary>
    /// Adds behavior scores for Walker field parties with a leader hero that are not inside a
    /// besieged settlement. A siege score of 999 returns at once. Otherwise raid, defend and
    /// pre-invasion patrol scores may all be added in the same tick.
    /// </summary>
    private void OnAiHourlyTick(MobileParty mobileParty, PartyThinkParams p)
    {
        if (!mobileParty.ActualClan.IsWhiteWalker()) return;
        if (mobileParty is
            { IsMilitia: false, IsCaravan: false, IsVillager: false, IsBandit: false, IsDisbanding: false }
            && mobileParty.LeaderHero != null && mobileParty.CurrentSettlement?.SiegeEvent == null)
        {
            bool partyIsBeyondWall = mobileParty.Position2D.IsBeyondTheWall();
            // The southernmost Walker-held town sets how deep south siege and raid targets may lie
            // once the invasion has started.
            Settlement southernmostOwnedTown = ROTClans.WhiteWalkers.Settlements.Where(s => s.IsTown)
                .OrderBy(s => s.Position2D.Y).FirstOrDefault();
            //siege
            if (mobileParty.MemberRoster.TotalHealthyCount >= 500f && ROTSettings.OthersSieging &&
                (!_siegeCooldowns.ContainsKey(mobileParty.LeaderHero) ||
                 _siegeCooldowns[mobileParty.LeaderHero] < CampaignTime.Now))
            {
                float score = 999f;
                // The existing siege target is kept if it is hostile and is either the Wall or
                // King's Landing, or meets all of these: it is some other town with a garrison of
                // 450 or fewer, it is under a siege event other than this party's, and this party
                // has at least 1500 men. && binds tighter than ||, so the Wall and King's Landing
                // skip the garrison checks.
                if ((mobileParty.DefaultBehavior == AiBehavior.BesiegeSettlement &&
                     mobileParty.TargetSettlement != null &&
                     FactionManager.IsAtWarAgainstFaction(ROTClans.WhiteWalkers,
                         mobileParty.TargetSettlement.MapFaction)) &&
                    (mobileParty.TargetSettlement != ROTSettlements.TheWall &&
                     mobileParty.TargetSettlement != ROTSettlements.KingsLanding &&
                     mobileParty.TargetSettlement.Town?.GarrisonParty?.MemberRoster
                         .TotalManCount <= 450 && mobileParty.TargetSettlement.SiegeEvent != null &&
                     mobileParty.TargetSettlement.SiegeEvent != mobileParty.SiegeEvent &&
                     mobileParty.MemberRoster.TotalManCount >= 1500 ||
                     mobileParty.TargetSettlement == ROTSettlements.TheWall ||
                     mobileParty.TargetSettlement == ROTSettlements.KingsLanding))
                {
                    AIBehaviorTuple tuple =
                        new AIBehaviorTuple(mobileParty.TargetSettlement, AiBehavior.BesiegeSettlement,
                            false);
                    p.AddBehaviorScore((tuple, score));
                    return;
                }
                else
                {
                    Settlement settlementToAttack = SettlementHelper.FindNearestTown(
                        s => s.MapFaction == mobileParty.MapFaction, null);
                    // Takes the first settlement, in descending Y order, that passes every check
                    // below.
                    Settlement mostNorthern = FindMostNorthernWesterosiFortification(s =>
                    {
                        // Castles other than the Wall are never targets for the Night King's
                        // party, and never while already under siege.
                        if (s.IsCastle && s != ROTSettlements.TheWall)
                        {
                            if (mobileParty.LeaderHero == NightKing) return false;
                            if (s.IsUnderSiege) return false;
                        }

                        if (!FactionManager.IsAtWarAgainstFaction(ROTClans.WhiteWalkers, s.MapFaction))
                            return false;
                        bool targetIsBeyondWall = s.Position2D.IsBeyondTheWall();
                        // Before the invasion, only targets beyond the Wall or the Wall itself are
                        // allowed.
                        if (!IsInvasionStarted && !targetIsBeyondWall && s != ROTSettlements.TheWall)
                            return false;
                        // A target on the other side of the Wall is refused unless a White Walker
                        // clan holds the Wall. The exceptions are a northern party aiming at the
                        // Wall itself and a southern party aiming at Castle Black.
                        if ((partyIsBeyondWall != targetIsBeyondWall && s != ROTSettlements.TheWall) &&
                            partyIsBeyondWall || s != ROTSettlements.CastleBlack && !partyIsBeyondWall)
                        {
                            if (partyIsBeyondWall != targetIsBeyondWall &&
                                !(ROTSettlements.TheWall.MapFaction is Clan { } clan && clan.IsWhiteWalker()))
                                return false;
                        }

                        // Limits depth. If the average fortification distance is 50 and the
                        // southernmost owned town is at Y 500, a target at Y 390 is 110 further
                        // south, more than 100, and is refused.
                        if (southernmostOwnedTown != null && IsInvasionStarted && southernmostOwnedTown.Position2D.Y -
                            s.Position2D.Y > Campaign.AverageDistanceBetweenTwoFortifications * 2f)
                            return false;
                        // Parties other than the Night King's need at least 2.5 times the
                        // defenders, with an empty garrison counted as 1. 1000 men against 450
                        // troops is about 2.2, so the target is refused.
                        if (mobileParty.LeaderHero != NightKing &&
                            mobileParty.MemberRoster.TotalManCount /
                            (s.Town.GetNumberOfTroops() > 0
                                ? s.Town.GetNumberOfTroops()
                                : 1f) < 2.5f)
                            return false;
                        // With OthersAIShackles on, these settlements cannot be targeted until
                        // 300, 400 and 500 days into the campaign.
                        if (ROTSettings.OthersAIShackles)
                        {
                            if ((s == ROTSettlements.FrozenShore || s == ROTSettlements.Hornfoot) &&
                                Campaign.Current.CampaignStartTime.ElapsedDaysUntilNow < 300f)
                                return false;
                            if ((s == ROTSettlements.Thenn || s == ROTSettlements.FrostfangsCamp) &&
                                Campaign.Current.CampaignStartTime.ElapsedDaysUntilNow < 400f)
                                return false;
                            if (s == ROTSettlements.Hardhome &&
                                Campaign.Current.CampaignStartTime.ElapsedDaysUntilNow < 500f)
                                return false;
                        }

                        // Shadow Tower becomes a target only after a White Walker clan owns
                        // Kingsgrave.
                        if (s == ROTSettlements.ShadowTower &&
                            !(ROTSettlements.Kingsgrave.OwnerClan is { } o && o.IsWhiteWalker()))
                            return false;
                        if (!ROTSettings.OthersInvasion && !targetIsBeyondWall)
                            return false;
                        // The Wall needs both the invasion setting and a started invasion.
                        if (s == ROTSettlements.TheWall)
                        {
                            if (!ROTSettings.OthersInvasion)
                                return false;
                            if (!IsInvasionStarted)
                                return false;
                        }

                        return true;
                    }, mobileParty.Position2D);
                    if (mostNorthern != null)
                    {
                        // The same troop ratio as the filter, recomputed for the chosen target. It
                        // also applies to the Night King, whom the filter did not check.
                        float howBigIsPartyCompareToTheDefendingGarrison =
                            mobileParty.MemberRoster.TotalManCount / (mostNorthern.Town.GetNumberOfTroops() > 0
                                ? mostNorthern.Town.GetNumberOfTroops()
                                : 1f);
                        // Either the party is at least 80% full or has over 2000 men and the ratio
                        // is at least 2.5, or the invasion has not started or the Wall is not
                        // Walker-held and the party has over 1000 men with a ratio of at least
                        // 4.5. For example, 1200 men at 60% full against 250 troops gives a ratio
                        // of 4.8, which passes only through the second case.
                        if ((mobileParty.PartySizeRatio >= 0.8f || mobileParty.MemberRoster.TotalManCount > 2000) &&
                            howBigIsPartyCompareToTheDefendingGarrison >= 2.5f
                            ||
                            (!IsInvasionStarted || !ROTSettlements.TheWall.OwnerClan.IsWhiteWalker()) &&
                            mobileParty.MemberRoster.TotalManCount > 1000 &&
                            howBigIsPartyCompareToTheDefendingGarrison >= 4.5f)
                        {
                            AIBehaviorTuple tuple = new AIBehaviorTuple(mostNorthern, AiBehavior.BesiegeSettlement,
                                false);
                            p.AddBehaviorScore((tuple, score));
                            return;
                        }
                    }
                }
            }

            //raid
            if (ROTSettings.OthersRaiding && mobileParty.Party.NumberOfAllMembers > 400)
            {
                // The raid score grows with campaign age and is capped at 50, giving 2 on day 200
                // and 50 from day 5000.
                float score = Math.Min(0.01f * Campaign.Current.CampaignStartTime.ElapsedDaysUntilNow, 50f);
                if (mobileParty.DefaultBehavior == AiBehavior.RaidSettlement &&
                    mobileParty.TargetSettlement != null &&
                    FactionManager.IsAtWarAgainstFaction(ROTClans.WhiteWalkers,
                        mobileParty.TargetSettlement.MapFaction))
                {
                    // An ongoing raid is re-scored only while this leader holds the lock on it.
                    // Re-claiming it refreshes the timestamp, so the daily 2-day expiry never
                    // drops an active claim. Without the lock, no raid score is added this hour.
                    if (_raidLocks.ContainsKey(mobileParty.TargetSettlement) &&
                        _raidLocks[mobileParty.TargetSettlement].Item1 == mobileParty.LeaderHero)
                    {
                        AIBehaviorTuple tuple =
                            new AIBehaviorTuple(mobileParty.TargetSettlement, AiBehavior.RaidSettlement, false);
                        p.AddBehaviorScore((tuple, score));
                        ClearRaidlocks(mobileParty.LeaderHero);
                        _raidLocks[mobileParty.TargetSettlement] = (mobileParty.LeaderHero, CampaignTime.Now);
                    }
                }
                else
                {
                    Settlement village = SettlementHelper.FindNearestVillage(v =>
                    {
                        // The wights the raid would yield, Hearth / 2, must fit the party's free
                        // room. With a limit of 1000 at 70% full, 300 slots are free, so a village
                        // with 700 hearths (350) is refused.
                        if (v.Village.Hearth / 2f > (1f - mobileParty.PartySizeRatio) * mobileParty.Party.PartySizeLimit)
                            return false;
                        // Raids may reach twice as deep as sieges: four average fortification
                        // distances south of the southernmost owned town.
                        if (southernmostOwnedTown != null && IsInvasionStarted && southernmostOwnedTown.Position2D.Y -
                            v.Position2D.Y >
                            Campaign.AverageDistanceBetweenTwoFortifications * 4f)
                            return false;
                        // Only villages bound to a fortification in the siege list qualify, so
                        // villages of removed or far-eastern fortifications are never raided.
                        if (v.Village.Bound == null || !_settlementsToSiege.Contains(v.Village.Bound))
                            return false;
                        if (!FactionManager.IsAtWarAgainstFaction(ROTClans.WhiteWalkers, v.MapFaction))
                            return false;
                        if (_raidLocks.ContainsKey(v) &&
                            _raidLocks[v].Item1 != mobileParty.LeaderHero)
                            return false;
                        if (v.Village.VillageState == Village.VillageStates.Looted ||
                            v.Village.VillageState == Village.VillageStates.BeingRaided)
                            return false;
                        bool targetIsBeyondWall = v.Position2D.IsBeyondTheWall();
                        // A raid across the Wall is refused while the Walkers are at war with
                        // whoever holds the Wall.
                        if (partyIsBeyondWall != targetIsBeyondWall &&
                            FactionManager.IsAtWarAgainstFaction(ROTClans.WhiteWalkers,
                                ROTSettlements.TheWall.MapFaction))
                            return false;
                        if (!ROTSettings.OthersInvasion && !targetIsBeyondWall) return false;
                        return true;
                    }, mobileParty);
                    if (village != null)
                    {
                        AIBehaviorTuple tuple = new AIBehaviorTuple(village, AiBehavior.RaidSettlement, false);
                        p.AddBehaviorScore((tuple, score));
                        // The leader's old claims are dropped before the new village is claimed,
                        // keeping one lock per leader.
                        ClearRaidlocks(mobileParty.LeaderHero);
                        _raidLocks[village] = (mobileParty.LeaderHero, CampaignTime.Now);
                    }
                }
            }

            //defend
            float defendScore = 400f;
            // The current defend target is re-scored only when it is still under siege, not
            // hostile, and more than 2.5 average fortification distances away. Otherwise a new
            // target is searched for within that distance.
            if (mobileParty.DefaultBehavior == AiBehavior.DefendSettlement &&
                mobileParty.TargetSettlement != null && mobileParty.TargetSettlement.IsUnderSiege &&
                !FactionManager.IsAtWarAgainstFaction(ROTClans.WhiteWalkers,
                    mobileParty.TargetSettlement.MapFaction) &&
                mobileParty.TargetSettlement.Position2D.Distance(mobileParty.Position2D) >
                Campaign.AverageDistanceBetweenTwoFortifications * 2.5f)
            {
                AIBehaviorTuple tuple = new AIBehaviorTuple(mobileParty.TargetSettlement, AiBehavior.DefendSettlement,
                    false);
                p.AddBehaviorScore((tuple, defendScore));
            }
            else
            {
                Settlement fortification = SettlementHelper.FindNearestFortification(f =>
                {
                    if (!f.IsUnderSiege ||
                        FactionManager.IsAtWarAgainstFaction(ROTClans.WhiteWalkers, f.MapFaction))
                        return false;
                    if (f.Position2D.Distance(mobileParty.Position2D) >
                        Campaign.AverageDistanceBetweenTwoFortifications * 2.5f) return false;
                    bool siegeSiteIsBeyondTheWall = f.Position2D.IsBeyondTheWall();
                    if (partyIsBeyondWall != siegeSiteIsBeyondTheWall &&
                        FactionManager.IsAtWarAgainstFaction(ROTClans.WhiteWalkers,
                            ROTSettlements.TheWall.MapFaction)) return false;
                    // The hostile besiegers inside and outside are summed. Their healthy count ×
                    // 1.5 must not exceed this party's: 400 hostile troops make 600, which rules
                    // out a party of 500.
                    if ((f.SiegeEvent
                             .GetInvolvedPartiesForEventType(MapEvent.BattleTypes.Siege)
                             .Concat(f.SiegeEvent.GetInvolvedPartiesForEventType(MapEvent.BattleTypes.SiegeOutside))
                             .Where(p => FactionManager.IsAtWarAgainstFaction(mobileParty.MapFaction,
                                 p.MapFaction))
                             .Sum(p => p?.MobileParty?.MemberRoster?.TotalHealthyCount) * 1.5f >
                         mobileParty.MemberRoster?.TotalHealthyCount))
                        return false;
                    float distance = mobileParty.Position2D.Distance(f.Position2D);
                    // The clan's own war parties, this one included. The settlement is refused if
                    // any of them already targets it, or if any party that is not besieging is
                    // strictly closer. So only the nearest free party answers.
                    foreach (MobileParty party in mobileParty.ActualClan.WarPartyComponents
                                 .ConvertAll(p => p.MobileParty))
                    {
                        if (party.TargetSettlement == f) return false;
                        if (party.DefaultBehavior == AiBehavior.BesiegeSettlement) continue;
                        if (distance > party.Position2D.Distance(f.Position2D)) return false;
                    }

                    return true;
                }, mobileParty);
                if (fortification != null)
                {
                    AIBehaviorTuple tuple = new AIBehaviorTuple(fortification, AiBehavior.DefendSettlement, false);
                    p.AddBehaviorScore((tuple, defendScore));
                }
            }

            //migrate

            float patrolScore = 0.6f;
            if (!IsInvasionStarted)
            {
                Settlement beyondWallSettlement;
                // The current patrol point is kept unless the elapsed campaign days are an exact
                // multiple of 4. Only in that case, or for a party not yet patrolling, is a random
                // non-hideout settlement beyond the Wall picked.
                if (mobileParty.DefaultBehavior == AiBehavior.PatrolAroundPoint &&
                    Campaign.Current.CampaignStartTime.ElapsedDaysUntilNow % 4 > 0)
                {
                    beyondWallSettlement = mobileParty.TargetSettlement;
                }
                else
                {
                    beyondWallSettlement =
                        SettlementHelper.FindRandomSettlement(s =>
                            !s.IsHideout && s.Position2D.IsBeyondTheWall());
                }

                if (beyondWallSettlement != null)
                {
                    AIBehaviorTuple tuple =
                        new AIBehaviorTuple(beyondWallSettlement, AiBehavior.PatrolAroundPoint, false);
                    p.AddBehaviorScore((tuple, patrolScore));
                }
            }
        }
    }

    private void OnMobilePartyCreated(MobileParty party)
    {
        // Compares with the White Walkers clan itself, not IsWhiteWalker, so only that clan's new
        // parties get the 100 starting wights.
        if (party.ActualClan == ROTClans.WhiteWalkers)
        {
            party.MemberRoster.AddToCounts(_wight, 100);
        }
    }

    private void OnDailyTickParty(MobileParty party)
    {
        // Walker lord parties other than the player's gain 2 wights a day while more than 2 slots
        // are free. A party with a limit of 200 at 99% full has exactly 2 free slots and gains
        // none.
        if (party.ActualClan.IsWhiteWalker() && !party.IsMainParty && party.IsLordParty &&
            (1f - party.PartySizeRatio) * party.Party.PartySizeLimit > 2f)
        {
            party.MemberRoster.AddToCounts(_wight, 2);
        }
    }

    private void OnMapEventEnded(MapEvent mapEvent)
    {
        if (mapEvent?.Winner?.Parties == null) return;
        foreach (MapEventParty mapEventParty in mapEvent.PartiesOnSide(BattleSideEnum.Attacker)
                     .Concat(mapEvent.PartiesOnSide(BattleSideEnum.Defender)))
        {
            // Skips parties whose faction is not a White Walker clan, and the main party when the
            // player is a wight.
            if (!(mapEventParty is { Party.MapFaction: Clan { } clan } && clan.IsWhiteWalker()) ||
                mapEventParty?.Party?.MobileParty != null && mapEventParty.Party.MobileParty.IsMainParty &&
                Hero.MainHero.IsWight()) continue;
            if (mapEventParty.Party.MemberRoster.Count == 0)
            {
                continue;
            }

            // Each winning Walker party gets a share of the losers' healthy men at the start of
            // the battle, in proportion to its contribution. Losers of 600 men and a share of 300
            // out of 1000 give 180 wights at a multiplier of 1, cut down to the party's free room.
            int losersAtStart = mapEvent.GetMapEventSide(mapEvent.WinningSide.GetOppositeSide()).Parties
                .Sum(p => p.HealthyManCountAtStart);
            int winnersContribution = mapEvent.GetMapEventSide(mapEvent.WinningSide).Parties.Sum(p => p.ContributionToBattle);
            if (winnersContribution > 0 && mapEventParty.Party.Side == mapEvent.WinningSide)
            {
                float share = mapEventParty.ContributionToBattle / (float)winnersContribution;
                int wights = (int)(losersAtStart * share * ROTSettings.OthersNecromancyMultiplier);
                if (wights > 0)
                {
                    wights = Math.Min(wights,
                        (int)((1f - mapEventParty.Party.MobileParty.PartySizeRatio) *
                              mapEventParty.Party.PartySizeLimit));
                    mapEventParty.Party.MobileParty.MemberRoster.AddToCounts(_wight, wights);
                }
            }

            // Empties the loot and prisoner roster of every Walker party except the player's, on
            // either side of the battle.
            if (!mapEventParty.Party.MobileParty.IsMainParty)
            {
                mapEventParty.RosterToReceiveLootPrisoners?.Clear();
            }
        }
    }

    /// <summary>
    /// ToList copies first so matching locks can be removed while looping.
    /// </summary>
    private void ClearRaidlocks(Hero hero)
    {
        foreach (KeyValuePair<Settlement, (Hero, CampaignTime)> raidLock in _raidLocks.Reverse().ToList())
        {
            if (raidLock.Value.Item1 == hero)
            {
                _raidLocks.Remove(raidLock.Key);
            }
        }
    }

    private Settlement FindMostNorthernWesterosiFortification(Func<Settlement, bool> condition, Vec2 toMapPoint)
    {
        // Builds the list on first use if no session launch has built it yet.
        if (_settlementsToSiege == null) _settlementsToSiege = SetupSettlementToSiege();
        foreach (Settlement s in _settlementsToSiege)
        {
            // A null condition returns the first, most northern entry.
            if (condition == null || condition(s))
            {
                return s;
            }
        }

        return null;
    }

    private void RevertBackFromOthersCulture(Settlement settlement)
    {
        // Restores only settlements recorded in _cultureMap. The settlement's culture must be
        // restored before ChangeNotableCulture, which copies it to the notables.
        if (_cultureMap.ContainsKey(settlement))
        {
            settlement.Culture = _cultureMap[settlement];
            if (settlement.MilitiaPartyComponent?.MobileParty?.MemberRoster != null)
            {
                ChangeMilitiaCulture(settlement.MilitiaPartyComponent.MobileParty.MemberRoster,
                    _cultureMap[settlement]);
            }

            ChangeNotableCulture(settlement, 0);
            SubModule.Recruiter.ClearSettlementCache(settlement);
        }

        // Wanderers in a town are moved out whether or not a culture entry existed.
        if (settlement.IsTown)
        {
            EvacuateHeroes(settlement, false);
        }

        if (settlement.BoundVillages.Count > 0)
        {
            // Bound villages still of Walker culture are restored the same way, again only if
            // recorded.
            foreach (Village v in settlement.BoundVillages.Where(v =>
                         v.Settlement.Culture == ROTClans.WhiteWalkers.Culture))
            {
                if (_cultureMap.ContainsKey(v.Settlement))
                {
                    v.Settlement.Culture = _cultureMap[v.Settlement];
                    if (v.Settlement.MilitiaPartyComponent?.MobileParty?.MemberRoster != null)
                    {
                        ChangeMilitiaCulture(v.Settlement.MilitiaPartyComponent.MobileParty.MemberRoster,
                            _cultureMap[v.Settlement]);
                    }

                    ChangeNotableCulture(v.Settlement, 0);
                }
            }
        }
    }

    private void ChangeToOthersCulture(Settlement settlement)
    {
        // Records the current culture first, so a later revert knows what to restore.
        _cultureMap[settlement] = settlement.Culture;
        settlement.Culture = ROTClans.WhiteWalkers.Culture;
        if (settlement.MilitiaPartyComponent?.MobileParty?.MemberRoster != null)
        {
            ChangeMilitiaCulture(settlement.MilitiaPartyComponent.MobileParty.MemberRoster,
                ROTClans.WhiteWalkers.Culture);
        }

        ChangeNotableCulture(settlement, 1);
        // Wanderers are handled before the bound villages are converted. The villages convert only
        // if they do not already have the Walker culture.
        if (settlement.IsTown)
        {
            EvacuateHeroes(settlement, true);
        }

        if (settlement.BoundVillages.Count > 0)
        {
            foreach (Village v in settlement.BoundVillages.Where(v =>
                         v.Settlement.Culture != ROTClans.WhiteWalkers.Culture))
            {
                _cultureMap[v.Settlement] = v.Settlement.Culture;
                v.Settlement.Culture = ROTClans.WhiteWalkers.Culture;
                if (v.Settlement.MilitiaPartyComponent?.MobileParty?.MemberRoster != null)
                {
                    ChangeMilitiaCulture(v.Settlement.MilitiaPartyComponent.MobileParty.MemberRoster,
                        ROTClans.WhiteWalkers.Culture);
                }

                ChangeNotableCulture(v.Settlement, 1);
            }
        }
    }

    private void EvacuateHeroes(Settlement settlement, bool others)
    {
        if (settlement.IsTown)
        {
            // Picks destination towns: those not of Walker culture when converting to Walker
            // culture, and those of Walker culture when reverting.
            MBList<Town> towns = Town.AllTowns.Where(t => (t.Culture != ROTClans.WhiteWalkers.Culture) == others)
                .ToMBList();

            // ToList copies the list first, because moving or killing a hero changes
            // HeroesWithoutParty.
            List<Hero> heroesToEvac = settlement.HeroesWithoutParty.AsEnumerable().Reverse().Where(
                x => x.IsWanderer && x.CompanionOf == null).ToList();
            foreach (Hero h in heroesToEvac)
            {
                Settlement destination = towns?.GetRandomElementInefficiently()?.Settlement;
                // When converting, only heroes whose race index is not 0 are moved out; those with
                // race 0 stay and get race 2 if female or 1 if male, plus the Walker culture. When
                // reverting, every wanderer moves to a Walker-culture town, or is killed if there
                // is none.
                if (destination != null && (!others || h.CharacterObject.Race != 0))
                {
                    LeaveSettlementAction.ApplyForCharacterOnly(h);
                    EnterSettlementAction.ApplyForCharacterOnly(h, destination);
                }
                else
                {
                    if (others)
                    {
                        h.CharacterObject.Race = h.IsFemale ? 2 : 1;
                        h.Culture = ROTClans.WhiteWalkers.Culture;
                    }
                    else
                    {
                        KillCharacterAction.ApplyByMurder(h);
                    }
                }
            }
        }
    }

    /// <summary>
    /// With race 1, every notable gets race 1, or 2 if female, and the Walker culture. With race 0,
    /// only notables at race 1 or 2 are turned back to race 0 and given the settlement's current
    /// culture. Both paths clear the six volunteer slots.
    /// </summary>
    private void ChangeNotableCulture(Settlement settlement, int race)
    {
        foreach (Hero h in settlement.Notables)
        {
            if (race == 0 && h.CharacterObject.Race != 1 &&
                h.CharacterObject.Race != 2) continue;
            h.CharacterObject.Race = race == 1 && h.IsFemale ? 2 : race;
            h.VolunteerTypes = new CharacterObject[6];
            h.Culture = race == 0 ? settlement.Culture : ROTClans.WhiteWalkers.Culture;
        }
    }

    private void ChangeMilitiaCulture(TroopRoster roster, CultureObject culture)
    {
        // ToList copies the roster first, because counts change during the loop. Each militia
        // troop of its own culture becomes the same militia slot of the target culture, with the
        // full count moved. Any other troop is removed.
        foreach (TroopRosterElement tre in roster.GetTroopRoster().AsEnumerable().Reverse().ToList())
        {
            CultureObject c = tre.Character.Culture;
            if (c == null) continue;
            if (c.MilitiaArcher == tre.Character)
            {
                int count = roster.GetTroopCount(c.MilitiaArcher);
                roster.AddToCounts(c.MilitiaArcher, -count);
                roster.AddToCounts(culture.MilitiaArcher, count);
            }
            else if (c.MilitiaSpearman == tre.Character)
            {
                int count = roster.GetTroopCount(c.MilitiaSpearman);
                roster.AddToCounts(c.MilitiaSpearman, -count);
                roster.AddToCounts(culture.MilitiaSpearman, count);
            }
            else if (c.MilitiaVeteranArcher == tre.Character)
            {
                int count = roster.GetTroopCount(c.MilitiaVeteranArcher);
                roster.AddToCounts(c.MilitiaVeteranArcher, -count);
                roster.AddToCounts(culture.MilitiaVeteranArcher, count);
            }
            else if (c.MilitiaVeteranSpearman == tre.Character)
            {
                int count = roster.GetTroopCount(c.MilitiaVeteranSpearman);
                roster.AddToCounts(c.MilitiaVeteranSpearman, -count);
                roster.AddToCounts(culture.MilitiaVeteranSpearman, count);
            }
            else
            {
                int count = roster.GetTroopCount(tre.Character);
                roster.AddToCounts(tre.Character, -count);
            }
        }

        // Clears the entries that the count changes above brought to zero.
        roster.RemoveZeroCounts();
    }

    private void SetupWars()
    {
        // Every clan that is not a White Walker clan goes to war with the Walkers. When the player
        // is a wight or a walker, each also goes to war with the player's clan.
        foreach (Clan c in Clan.All)
        {
            if (c == null) continue;
            if (c.IsWhiteWalker()) continue;
            if (!FactionManager.IsAtWarAgainstFaction(c, ROTClans.WhiteWalkers))
            {
                FactionManager.DeclareWar(ROTClans.WhiteWalkers, c);
            }

            if ((Hero.MainHero.IsWight() || Hero.MainHero.IsWhiteWalker()) &&
                !FactionManager.IsAtWarAgainstFaction(Clan.PlayerClan, c))
            {
                FactionManager.DeclareWar(c, Clan.PlayerClan);
            }
        }

        // Kingdoms get the same two wars.
        foreach (Kingdom k in Kingdom.All)
        {
            if (k == null) continue;
            if (!FactionManager.IsAtWarAgainstFaction(k, ROTClans.WhiteWalkers))
            {
                FactionManager.DeclareWar(ROTClans.WhiteWalkers, k);
            }

            if ((Hero.MainHero.IsWight() || Hero.MainHero.IsWhiteWalker()) &&
                !FactionManager.IsAtWarAgainstFaction(Clan.PlayerClan, k))
            {
                FactionManager.DeclareWar(k, Clan.PlayerClan);
            }
        }

        // Finally, a wight or walker player is allied with the White Walkers, undoing any war
        // between them.
        if ((Hero.MainHero.IsWight() || Hero.MainHero.IsWhiteWalker()) &&
            FactionManager.IsAtWarAgainstFaction(Clan.PlayerClan, ROTClans.WhiteWalkers))
        {
            FactionManager.DeclareAlliance(ROTClans.WhiteWalkers, Clan.PlayerClan);
        }
    }

    /// <summary>
    /// Runs on every new map notice, but only while the player's clan is a White Walker clan. It
    /// reads the private _dataSource field of the map notification view through Harmony reflection.
    /// It then removes every peace offer, vassal offer and mercenary offer notification through the
    /// private RemoveNotificationItem method.
    /// </summary>
    private void AddMapNotification(InformationData data)
    {
        if (!Clan.PlayerClan.IsWhiteWalker()) return;
        MapNotificationVM dataSource =
            (MapNotificationVM)AccessTools.Field(typeof(GauntletMapNotificationView), "_dataSource")
                .GetValue(MapScreen.Instance.MapNotificationView);
        // LINQ Reverse buffers the items first, so removing notifications during the loop does not
        // break enumeration.
        foreach (MapNotificationItemBaseVM notification in dataSource.NotificationItems.Reverse())
        {
            if (notification is PeaceOfferNotificationItemVM)
            {
                AccessTools.Method(typeof(MapNotificationVM), "RemoveNotificationItem")
                    .Invoke(dataSource, new object[] { notification });
            }

            if (notification is VassalOfferMapNotificationItemVM)
            {
                AccessTools.Method(typeof(MapNotificationVM), "RemoveNotificationItem")
                    .Invoke(dataSource, new object[] { notification });
            }

            if (notification is MercenaryOfferMapNotificationItemVM)
            {
                AccessTools.Method(typeof(MapNotificationVM), "RemoveNotificationItem")
                    .Invoke(dataSource, new object[] { notification });
            }
        }
    }

    private IEnumerable<Settlement> SetupSettlementToSiege()
    {
        // Keeps fortifications west of _easternConquestLimit, then drops the fixed set of
        // settlements below.
        List<Settlement> list = Settlement.All
            .Where(s => s.IsFortification && ROTUtilities.IsWestOfPoint(s.Position2D,
                _easternConquestLimit)).ToList();
        list.Remove(ROTSettlements.DriftwoodHall);
        list.Remove(ROTSettlements.MormontKeep);
        list.Remove(ROTSettlements.Sisterton);
        list.Remove(ROTSettlements.CeltigarKeep);
        list.Remove(ROTSettlements.Dragonstone);
        list.Remove(ROTSettlements.Hull);
        list.Remove(ROTSettlements.EvenfallHall);
        list.Remove(ROTSettlements.LotusBay);
        list.Remove(ROTSettlements.Arbor);
        list.Remove(ROTSettlements.Greenstone);
        list.Remove(ROTSettlements.OldWyk);
        list.Remove(ROTSettlements.Blacktyde);
        list.Remove(ROTSettlements.Hammerhorn);
        list.Remove(ROTSettlements.Pebbleton);
        list.Remove(ROTSettlements.Orkwood);
        list.Remove(ROTSettlements.TenTowers);
        list.Remove(ROTSettlements.Lordsport);
        list.Remove(ROTSettlements.Saltcliffe);
        list.Remove(ROTSettlements.Pyke);
        list.Remove(ROTSettlements.Faircastle);
        list.Remove(ROTSettlements.LonelyLight);
        // The ordering is deferred, so the list is sorted again each time the result is
        // enumerated. Higher Y comes first, which FindMostNorthernWesterosiFortification treats as
        // most northern.
        return list.OrderByDescending(s => s.Position2D.Y);
    }

    /// <summary>
    /// _raidLocks, _wight, _easternConquestLimit and _settlementsToSiege are not saved. The last
    /// three are rebuilt at session launch, and raid locks start empty.
    /// </summary>
    public override void SyncData(IDataStore dataStore)
    {
        dataStore.SyncData("_cultureMap", ref _cultureMap);
        dataStore.SyncData("_nightKing", ref _nightKing);
        dataStore.SyncData("_partySizeGrowth", ref _partySizeGrowth);
        dataStore.SyncData("IsInvasionStarted", ref IsInvasionStarted);
        dataStore.SyncData("_siegeCooldowns", ref _siegeCooldowns);
    }
}
