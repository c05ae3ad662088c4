/*
 * Runs a set of scripted story events on the campaign map and lets a player with no kingdom pick a
 * side in three scripted sieges. On session launch it adds one instance of each event type not
 * already restored from the save. It then registers nine options on the join_siege_event menu. The
 * daily tick starts inactive events whose ConditionsMet returns true, runs active ones, and
 * completes active ones whose ConditionsHold has become false. The hourly and frame ticks only run
 * active events whose conditions still hold. All tick handling waits for _gameLoadFinished, which
 * the first daily tick sets. The siege events are read through their static Instance properties,
 * both by the menu code and when saving. SyncData writes their fields under fixed keys and reads
 * them back on load, before each event's Initialize.
 */
using ROT.Events;
using ROT.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace ROT.CampaignBehaviors
{
    class ROTEventBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Not saved, so it is false after every load and every new game. The first daily tick of a
        /// session processes no events and only sets this flag; hourly and frame ticks do nothing
        /// until then. Events are first handled on the second daily tick.
        /// </summary>
        private bool _gameLoadFinished = false;
        /// <summary>
        /// Persisted by SyncData under "_events". OnSessionLaunched only adds event types that are
        /// missing, so instances restored from a save keep their state. Tick handlers visit events
        /// in list order.
        /// </summary>
        private List<EventBase> _events = new List<EventBase>();

        public override void RegisterEvents()
        {
            // Listeners are non-serialized, so they are registered again for every session rather
            // than stored in the save.
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLaunched);
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, OnDailyTick);
            CampaignEvents.HourlyTickEvent.AddNonSerializedListener(this, OnHourlyTick);
            CampaignEvents.TickEvent.AddNonSerializedListener(this, OnTick);

            // Reacts to two engine menus opening while one of the scripted sieges is active: it
            // hides the join menu from a player who is already in that siege, and it marks the
            // siege as started once its encounter menu appears.
            CampaignEvents.GameMenuOpened.AddNonSerializedListener(this, (mca) =>
            {
                // Both cases test the siege events in the same order, and only the first match in
                // the else-if chain is acted on.
                switch (mca.MenuContext.GameMenu.StringId)
                {
                    case "join_siege_event":
                        // The match needs three things: the event is active (a null Instance
                        // counts as inactive), its siege leader party has a SiegeEvent, and the
                        // main party's SiegeEvent is that same object. The player then already
                        // belongs to the siege, so the join menu is left at once rather than
                        // offering the options added in AddMenuOptions.
                        if ((BlackwaterSiegeEvent.Instance?.IsActive ?? false) &&
                            BlackwaterSiegeEvent.Instance.SiegeLeaderParty?.SiegeEvent != null && 
                            MobileParty.MainParty.SiegeEvent == BlackwaterSiegeEvent.Instance.SiegeLeaderParty.SiegeEvent)
                            GameMenu.ExitToLast();
                        else if ((WallSiegeEvent.Instance?.IsActive ?? false) &&
                            WallSiegeEvent.Instance.SiegeLeaderParty?.SiegeEvent != null &&
                            MobileParty.MainParty.SiegeEvent == WallSiegeEvent.Instance.SiegeLeaderParty.SiegeEvent)
                            GameMenu.ExitToLast();
                        else if ((BastardsSiegeEvent.Instance?.IsActive ?? false) &&
                            BastardsSiegeEvent.Instance.SiegeLeaderParty?.SiegeEvent != null &&
                            MobileParty.MainParty.SiegeEvent == BastardsSiegeEvent.Instance.SiegeLeaderParty.SiegeEvent)
                            GameMenu.ExitToLast();
                        break;
                    case "encounter":
                        // Reaching the encounter menu while in the leader party's siege sets
                        // SiegeStarted on the matching event. This flag is also saved and restored
                        // in SyncData under the event's key prefix.
                        if ((BlackwaterSiegeEvent.Instance?.IsActive ?? false) &&
                            BlackwaterSiegeEvent.Instance.SiegeLeaderParty?.SiegeEvent != null &&
                            MobileParty.MainParty.SiegeEvent == BlackwaterSiegeEvent.Instance.SiegeLeaderParty.SiegeEvent)
                            BlackwaterSiegeEvent.Instance.SiegeStarted = true;
                        else if ((WallSiegeEvent.Instance?.IsActive ?? false) &&
                            WallSiegeEvent.Instance.SiegeLeaderParty?.SiegeEvent != null &&
                            MobileParty.MainParty.SiegeEvent == WallSiegeEvent.Instance.SiegeLeaderParty.SiegeEvent)
                            WallSiegeEvent.Instance.SiegeStarted = true;
                        else if ((BastardsSiegeEvent.Instance?.IsActive ?? false) &&
                            BastardsSiegeEvent.Instance.SiegeLeaderParty?.SiegeEvent != null &&
                            MobileParty.MainParty.SiegeEvent == BastardsSiegeEvent.Instance.SiegeLeaderParty.SiegeEvent)
                            BastardsSiegeEvent.Instance.SiegeStarted = true;
                        break;
                }
            });
        }

        /// <summary>
        /// The type checks stop duplicates when the list was loaded from a save. When
        /// ROTSettings.Events is off, no new events are added, but any restored from the save stay
        /// in the list and keep ticking.
        /// </summary>
        private void OnSessionLaunched(CampaignGameStarter starter)
        {
            if (ROTSettings.Events)
            {
                // Uses an "is" test, so any instance assignable to the type counts as present. The
                // order of these additions sets the order in which events are ticked.
                if (_events.FirstOrDefault(e => e is NedEvent) == null)
                    _events.Add(new NedEvent());
                if (_events.FirstOrDefault(e => e is RenlyDeathEvent) == null)
                    _events.Add(new RenlyDeathEvent());
                if (_events.FirstOrDefault(e => e is StannisDeathEvent) == null)
                    _events.Add(new StannisDeathEvent());
                if (_events.FirstOrDefault(e => e is BlackwaterSiegeNotificationEvent) == null)
                    _events.Add(new BlackwaterSiegeNotificationEvent());
                if (_events.FirstOrDefault(e => e is BlackwaterSiegeEvent) == null)
                    _events.Add(new BlackwaterSiegeEvent());
                if (_events.FirstOrDefault(e => e is BlackwaterEvent) == null)
                    _events.Add(new BlackwaterEvent());
                if (_events.FirstOrDefault(e => e is RedWeddingEvent) == null)
                    _events.Add(new RedWeddingEvent());
                if (_events.FirstOrDefault(e => e is RooseDeathEvent) == null)
                    _events.Add(new RooseDeathEvent());
                if (_events.FirstOrDefault(e => e is JoffreyEvent) == null)
                    _events.Add(new JoffreyEvent());
                if (_events.FirstOrDefault(e => e is EastwatchEvent) == null)
                    _events.Add(new EastwatchEvent());
                if (_events.FirstOrDefault(e => e is DanyInvasionEvent) == null)
                    _events.Add(new DanyInvasionEvent());
                if (_events.FirstOrDefault(e => e is AegonInvasionEvent) == null)
                    _events.Add(new AegonInvasionEvent());
                if (_events.FirstOrDefault(e => e is RickardKarstarkExecutionEvent) == null)
                    _events.Add(new RickardKarstarkExecutionEvent());
                if (_events.FirstOrDefault(e => e is RiverlandsDeclareWarEvent) == null)
                    _events.Add(new RiverlandsDeclareWarEvent());
                if (_events.FirstOrDefault(e => e is JeorMutinyEvent) == null)
                    _events.Add(new JeorMutinyEvent());
                if (_events.FirstOrDefault(e => e is NightKingDeathEvent) == null)
                    _events.Add(new NightKingDeathEvent());
                if (_events.FirstOrDefault(e => e is FistEvent) == null)
                    _events.Add(new FistEvent());
                if (_events.FirstOrDefault(e => e is KingsLandingEvent) == null)
                    _events.Add(new KingsLandingEvent());
                if (_events.FirstOrDefault(e => e is WallSiegeNotificationEvent) == null)
                    _events.Add(new WallSiegeNotificationEvent());
                if (_events.FirstOrDefault(e => e is WallSiegeEvent) == null)
                    _events.Add(new WallSiegeEvent());
                if (_events.FirstOrDefault(e => e is WallEvent) == null)
                    _events.Add(new WallEvent());
                if (_events.FirstOrDefault(e => e is BastardsSiegeNotificationEvent) == null)
                    _events.Add(new BastardsSiegeNotificationEvent());
                if (_events.FirstOrDefault(e => e is BastardsSiegeEvent) == null)
                    _events.Add(new BastardsSiegeEvent());
                if (_events.FirstOrDefault(e => e is BastardsEvent) == null)
                    _events.Add(new BastardsEvent());
                if (_events.FirstOrDefault(e => e is RamsayEvent) == null)
                    _events.Add(new RamsayEvent());
                if (_events.FirstOrDefault(e => e is JonEvent) == null)
                    _events.Add(new JonEvent());
            }

            // Runs even when events are disabled. Each option's condition checks
            // ROTSettings.Events again, so the options stay hidden in that case.
            AddMenuOptions(starter);
        }

        /// <summary>
        /// True only when the player is at King's Landing, the settlement is under siege, and the
        /// besieging camp's leader party is led by Stannis. Any other settlement returns false
        /// without reading its siege data.
        /// </summary>
        private bool game_menu_join_blackwater_encounter_on_condition(MenuCallbackArgs args)
        {
            if (Settlement.CurrentSettlement == ROTSettlements.KingsLanding)
                return Settlement.CurrentSettlement.SiegeEvent != null && 
                    Settlement.CurrentSettlement.SiegeEvent.BesiegerCamp.LeaderParty.LeaderHero == ROTLords.StannisBaratheon;

            return false;
        }

        /// <summary>
        /// Same test as the King's Landing one, but for The Wall with Mance Rayder leading the
        /// besiegers.
        /// </summary>
        private bool game_menu_join_wall_encounter_on_condition(MenuCallbackArgs args)
        {
            if (Settlement.CurrentSettlement == ROTSettlements.TheWall)
                return Settlement.CurrentSettlement.SiegeEvent != null && 
                    Settlement.CurrentSettlement.SiegeEvent.BesiegerCamp.LeaderParty.LeaderHero == ROTLords.ManceRayder;

            return false;
        }

        /// <summary>
        /// Same test again, for Winterfell besieged by a camp led by Jon Snow.
        /// </summary>
        private bool game_menu_join_winterfell_encounter_on_condition(MenuCallbackArgs args)
        {
            if (Settlement.CurrentSettlement == ROTSettlements.Winterfell)
                return Settlement.CurrentSettlement.SiegeEvent != null && 
                    Settlement.CurrentSettlement.SiegeEvent.BesiegerCamp.LeaderParty.LeaderHero == ROTLords.JonSnow;

            return false;
        }

        /// <summary>
        /// Puts the player's party on the attacking side of the current settlement's siege. It
        /// expects Settlement.CurrentSettlement to have a SiegeEvent, which the option conditions
        /// check before this runs.
        /// </summary>
        private void game_menu_join_siege_event_on_consequence(MenuCallbackArgs args)
        {
            // Joining goes ahead if the main party already leads the besiegers, or if the engine
            // allows it on the attacker side. In every other case only the failed assert is
            // logged, and nothing changes.
            if (!Settlement.CurrentSettlement.SiegeEvent.BesiegerCamp.LeaderParty.IsMainParty
               && !Settlement.CurrentSettlement.SiegeEvent.CanPartyJoinSide(MobileParty.MainParty.Party, BattleSideEnum.Attacker))
            {
                Debug.FailedAssert("Player should not be able to join this siege.", "C:\\Develop\\MB3\\Source\\Bannerlord\\TaleWorlds.CampaignSystem\\CampaignBehaviors\\EncounterGameMenuBehavior.cs", "game_menu_join_siege_event_on_consequence", 670);
            }
            else
            {
                MobileParty leaderParty = Settlement.CurrentSettlement.SiegeEvent.BesiegerCamp.LeaderParty;
                // Escorting the leader party keeps the main party moving with the besieging army;
                // there is nothing to escort when the player is the leader.
                if (!leaderParty.IsMainParty)
                    MobileParty.MainParty.Ai.SetMoveEscortParty(leaderParty);
                // If a battle is already running at the settlement, the player joins it as an
                // attacker. Opening the encounter menu then triggers the GameMenuOpened listener
                // above, which sets SiegeStarted.
                if (Settlement.CurrentSettlement.Party.MapEvent != null)
                {
                    PlayerEncounter.JoinBattle(BattleSideEnum.Attacker);
                    GameMenu.SwitchToMenu("encounter");
                }
                else
                {
                    // Kept in a local because the calls that follow leave the settlement and
                    // finish the encounter, after which Settlement.CurrentSettlement can no longer
                    // be used to reach the siege.
                    Settlement settlement = Settlement.CurrentSettlement;
                    if (Hero.MainHero.CurrentSettlement != null)
                        PlayerEncounter.LeaveSettlement();

                    // The running encounter has to end before the main party is attached to the
                    // besieger camp and a player siege is started against the saved settlement.
                    PlayerEncounter.Finish(true);
                    MobileParty.MainParty.BesiegerCamp = settlement.SiegeEvent.BesiegerCamp;
                    PlayerSiege.StartPlayerSiege(BattleSideEnum.Attacker, false, settlement);
                    PlayerSiege.StartSiegePreparation();
                    // Time is forced to keep running while siege preparation proceeds.
                    Campaign.Current.TimeControlMode = CampaignTimeControlMode.UnstoppablePlay;
                }
            }
        }

        /// <summary>
        /// Puts the player on the defending side. Callers change the player's clan to a mercenary
        /// of the defending kingdom first, so the war check below already sees the new faction.
        /// </summary>
        private void game_menu_join_encounter_help_defenders_on_consequence(MenuCallbackArgs args)
        {
            // If the encountered party is already fighting, the player joins that battle as a
            // defender and the encounter menu opens.
            if (PlayerEncounter.EncounteredParty?.MapEvent != null)
            {
                PlayerEncounter.JoinBattle(BattleSideEnum.Defender);
                GameMenu.ActivateGameMenu("encounter");
            }
            else
            {
                // With no current encounter, nothing happens and the menu stays as it is.
                if (PlayerEncounter.Current != null)
                {
                    // Only when the encounter is at a besieged settlement whose faction is not at
                    // war with the player's faction. The encounter is then restarted against the
                    // besiegers' leader party so the player meets the besieging army.
                    if (PlayerEncounter.EncounterSettlement != null 
                        && PlayerEncounter.EncounterSettlement.SiegeEvent != null
                        && !PlayerEncounter.EncounterSettlement.MapFaction.IsAtWarWith(MobileParty.MainParty.MapFaction))
                    {
                        PlayerEncounter.RestartPlayerEncounter(PlayerEncounter.EncounterSettlement.SiegeEvent.BesiegerCamp.LeaderParty.Party, PartyBase.MainParty, false);
                    }
                    GameMenu.ActivateGameMenu("encounter");
                }
            }
        }


        /// <summary>
        /// Adds nine options to join_siege_event, three for each scripted siege: break in (joins
        /// the defending kingdom as a mercenary and switches to break_in_menu), assault the siege
        /// camp (joins the defenders' kingdom and fights the besiegers), and join the besiegers
        /// (joins the attackers' kingdom and uses the attacker consequence).
        /// </summary>
        private void AddMenuOptions(CampaignGameStarter cgs)
        {
            cgs.AddGameMenuOption(
                "join_siege_event",
                "join_encounter_kl",
                "{=ROT_JoinKLBW}Pledge to Iron Throne (Break-In).",
                (MenuCallbackArgs args) =>
                {
                    // The option shows only when events are enabled, the Blackwater siege is
                    // active and the player's clan has no kingdom. The settlement and
                    // besieger-leader test decides the final result.
                    if (ROTSettings.Events && BlackwaterSiegeEvent.Instance.IsActive && Clan.PlayerClan.Kingdom == null)
                    {
                        // Setting the leave type changes how the option is presented: DefendAction
                        // here, LeadAssault on the options that join the besiegers.
                        args.optionLeaveType = GameMenuOption.LeaveType.DefendAction;
                        return game_menu_join_blackwater_encounter_on_condition(args);
                    }
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    // The mercenary contract is applied before the menu changes, so the player
                    // already belongs to the defending faction when break_in_menu opens.
                    ChangeKingdomAction.ApplyByJoinFactionAsMercenary(Clan.PlayerClan, ROTKingdoms.Westerlands);
                    GameMenu.SwitchToMenu("break_in_menu");
                });

            cgs.AddGameMenuOption(
                "join_siege_event",
                "join_encounter_kl",
                "{=ROT_JoinKLBW2}Pledge to Iron Throne (Assault Siege Camp).",
                (MenuCallbackArgs args) =>
                {
                    if (ROTSettings.Events && BlackwaterSiegeEvent.Instance.IsActive && Clan.PlayerClan.Kingdom == null)
                    {
                        args.optionLeaveType = GameMenuOption.LeaveType.DefendAction;
                        return game_menu_join_blackwater_encounter_on_condition(args);
                    }
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    // Joining first matters here: the defender consequence checks whether the
                    // settlement's faction is at war with the player, which is only false once the
                    // player has joined it.
                    ChangeKingdomAction.ApplyByJoinFactionAsMercenary(Clan.PlayerClan, ROTKingdoms.Westerlands);
                    game_menu_join_encounter_help_defenders_on_consequence(args);
                });

            cgs.AddGameMenuOption(
                "join_siege_event",
                "join_encounter_stannis",
                "{=ROT_JoinStannisBW}Pledge to Stannis (Join the Siege).",
                (MenuCallbackArgs args) =>
                {
                    if (ROTSettings.Events && BlackwaterSiegeEvent.Instance.IsActive && Clan.PlayerClan.Kingdom == null)
                    {
                        args.optionLeaveType = GameMenuOption.LeaveType.LeadAssault;
                        return game_menu_join_blackwater_encounter_on_condition(args);
                    }
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    // The player becomes a mercenary of the besieging kingdom before the attacker
                    // consequence checks whether the main party may join the attacker side.
                    ChangeKingdomAction.ApplyByJoinFactionAsMercenary(Clan.PlayerClan, ROTKingdoms.Dragonstone);
                    game_menu_join_siege_event_on_consequence(args);
                });

            cgs.AddGameMenuOption(
                "join_siege_event",
                "join_encounter_wall",
                "{=ROT_JoinWall}Help the Night's Watch (Break-In).",
                (MenuCallbackArgs args) =>
                {
                    if (ROTSettings.Events && WallSiegeEvent.Instance.IsActive && Clan.PlayerClan.Kingdom == null)
                    {
                        args.optionLeaveType = GameMenuOption.LeaveType.DefendAction;
                        return game_menu_join_wall_encounter_on_condition(args);
                    }
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    // Same break-in path as at King's Landing, joining the Night's Watch kingdom.
                    ChangeKingdomAction.ApplyByJoinFactionAsMercenary(Clan.PlayerClan, ROTKingdoms.NightsWatch);
                    GameMenu.SwitchToMenu("break_in_menu");
                });

            cgs.AddGameMenuOption(
                "join_siege_event",
                "join_encounter_wall",
                "{=ROT_JoinWall2}Help Night's Watch (Assault Siege Camp).",
                (MenuCallbackArgs args) =>
                {
                    if (ROTSettings.Events && WallSiegeEvent.Instance.IsActive && Clan.PlayerClan.Kingdom == null)
                    {
                        args.optionLeaveType = GameMenuOption.LeaveType.DefendAction;
                        return game_menu_join_wall_encounter_on_condition(args);
                    }
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    ChangeKingdomAction.ApplyByJoinFactionAsMercenary(Clan.PlayerClan, ROTKingdoms.NightsWatch);
                    game_menu_join_encounter_help_defenders_on_consequence(args);
                });

            cgs.AddGameMenuOption(
                "join_siege_event",
                "join_encounter_mance",
                "{=ROT_JoinMance}Help the Freefolk (Join the Besiegers).",
                (MenuCallbackArgs args) =>
                {
                    if (ROTSettings.Events && WallSiegeEvent.Instance.IsActive && Clan.PlayerClan.Kingdom == null)
                    {
                        args.optionLeaveType = GameMenuOption.LeaveType.LeadAssault;
                        return game_menu_join_wall_encounter_on_condition(args);
                    }
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    // Joins the Free Folk kingdom, then follows the attacker path shared with the
                    // Stannis option.
                    ChangeKingdomAction.ApplyByJoinFactionAsMercenary(Clan.PlayerClan, ROTKingdoms.FreeFolk);
                    game_menu_join_siege_event_on_consequence(args);
                });

            cgs.AddGameMenuOption(
                "join_siege_event",
                "join_encounter_winterfell",
                "{=ROT_Joinwinterfell}Help Ramsay(Break-In).",
                (MenuCallbackArgs args) =>
                {
                    if (ROTSettings.Events && BastardsSiegeEvent.Instance.IsActive && Clan.PlayerClan.Kingdom == null)
                    {
                        args.optionLeaveType = GameMenuOption.LeaveType.DefendAction;
                        return game_menu_join_winterfell_encounter_on_condition(args);
                    }
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    // The defending options for the Winterfell siege make the player a mercenary
                    // of the Westerlands kingdom.
                    ChangeKingdomAction.ApplyByJoinFactionAsMercenary(Clan.PlayerClan, ROTKingdoms.Westerlands);
                    GameMenu.SwitchToMenu("break_in_menu");
                });

            cgs.AddGameMenuOption(
                "join_siege_event",
                "join_encounter_winterfell",
                "{=ROT_Joinwinterfell2}Help Ramsay(Assault Siege Camp).",
                (MenuCallbackArgs args) =>
                {
                    if (ROTSettings.Events && BastardsSiegeEvent.Instance.IsActive && Clan.PlayerClan.Kingdom == null)
                    {
                        args.optionLeaveType = GameMenuOption.LeaveType.DefendAction;
                        return game_menu_join_winterfell_encounter_on_condition(args);
                    }
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    ChangeKingdomAction.ApplyByJoinFactionAsMercenary(Clan.PlayerClan, ROTKingdoms.Westerlands);
                    game_menu_join_encounter_help_defenders_on_consequence(args);
                });

            cgs.AddGameMenuOption(
                "join_siege_event",
                "join_encounter_jon",
                "{=ROT_JoinJon}Help the Jon Snow(Join the Besiegers).",
                (MenuCallbackArgs args) =>
                {
                    if (ROTSettings.Events && BastardsSiegeEvent.Instance.IsActive && Clan.PlayerClan.Kingdom == null)
                    {
                        args.optionLeaveType = GameMenuOption.LeaveType.LeadAssault;
                        return game_menu_join_winterfell_encounter_on_condition(args);
                    }
                    return false;
                },
                (MenuCallbackArgs args) =>
                {
                    // Joins the North kingdom before taking the attacker path.
                    ChangeKingdomAction.ApplyByJoinFactionAsMercenary(Clan.PlayerClan, ROTKingdoms.TheNorth);
                    game_menu_join_siege_event_on_consequence(args);
                });
        }

        /// <summary>
        /// Starts the first listed event whose runtime type is exactly t (not a subclass), that has
        /// never run (TotalEvents is 0), and that is not active. Returns true if one was started.
        /// Returns false if there is no match, for example when the type was never added because
        /// events are disabled.
        /// </summary>
        internal bool TriggerEvent(Type t)
        {
            foreach (EventBase e in _events)
                if (e.GetType() == t && e.TotalEvents == 0 && !e.IsActive)
                {
                    e.StartEvent();
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Marks a never-run, inactive event of exactly type t as already run by raising
        /// TotalEvents from 0 to 1, without starting it. After that, TriggerEvent no longer matches
        /// it. Returns false when there is no such event.
        /// </summary>
        internal bool SkipEvent(Type t)
        {
            foreach (EventBase e in _events)
                if (e.GetType() == t && e.TotalEvents == 0 && !e.IsActive)
                {
                    e.TotalEvents += 1;
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Only active events whose conditions still hold get an hourly tick. An active event that
        /// fails ConditionsHold is skipped here and is only completed on the next daily tick.
        /// </summary>
        private void OnHourlyTick()
        {
            if (_gameLoadFinished)
            {
                foreach(EventBase e in _events)
                {
                    if (e.IsActive)
                    {
                        if (e.ConditionsHold())
                            e.HourlyTickEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame version of the hourly handler, passing the frame's elapsed time dt through to
        /// each event.
        /// </summary>
        private void OnTick(float dt)
        {
            if (_gameLoadFinished)
            {
                foreach (EventBase e in _events)
                {
                    if (e.IsActive)
                    {
                        if (e.ConditionsHold())
                            e.TickEvent(dt);
                    }
                }
            }
        }

        /// <summary>
        /// Each event goes down exactly one path per day: active and holding gets a daily tick;
        /// active but no longer holding is completed; inactive with ConditionsMet true is started.
        /// An event started here first gets its daily tick on the next day's call.
        /// </summary>
        private void OnDailyTick()
        {
            if (_gameLoadFinished)
            {
                foreach (EventBase e in _events)
                {
                    if (e.IsActive)
                    {
                        if (e.ConditionsHold())
                            e.DailyTickEvent();
                        else
                            e.CompleteEvent();
                    }
                    else
                    {
                        if (e.ConditionsMet())
                            e.StartEvent();
                    }
                }
            }

            // Set after the loop, so the first call of a session does no event work. For example,
            // after a load, day one only sets the flag and day two runs the events.
            _gameLoadFinished = true;
        }
        /// <summary>
        /// Used both for saving and for loading. The event list is synced first so that, on load,
        /// the siege and battle fields can be read into the restored objects.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("_events", ref _events);
            // The ref sync can leave the list null, for example when the store yields no list. It
            // is replaced with an empty list so the code below and the tick handlers can iterate
            // it.
            if (_events == null)
                _events = new List<EventBase>();

            // When saving, the fields are taken from each type's static Instance rather than from
            // the list. Nothing is written for a type whose Instance is null.
            if (dataStore.IsSaving)
            {
                BlackwaterSiegeEvent bwe = BlackwaterSiegeEvent.Instance;
                if (bwe != null)
                {
                    // Key prefixes (bw, be, w, we, ba, b) must stay the same in the saving and
                    // loading branches, or the loaded fields will not match what was saved.
                    dataStore.SyncData("bw.SiegeLeaderParty", ref bwe.SiegeLeaderParty);
                    dataStore.SyncData("bw.SiegeArmy", ref bwe.SiegeArmy);
                    dataStore.SyncData("bw.SiegeStarted", ref bwe.SiegeStarted);
                    dataStore.SyncData("bw.SetupSiegeArmy", ref bwe.SetupSiegeArmy);
                }

                BlackwaterEvent bw = BlackwaterEvent.Instance;
                if (bw != null)
                {
                    dataStore.SyncData("be.StannisWon", ref bw.StannisWon);
                }

                WallSiegeEvent wse = WallSiegeEvent.Instance;
                if (wse != null)
                {
                    dataStore.SyncData("w.SiegeLeaderParty", ref wse.SiegeLeaderParty);
                    dataStore.SyncData("w.SiegeArmy", ref wse.SiegeArmy);
                    dataStore.SyncData("w.SiegeStarted", ref wse.SiegeStarted);
                    dataStore.SyncData("w.SetupSiegeArmy", ref wse.SetupSiegeArmy);
                }

                WallEvent w = WallEvent.Instance;
                if (w != null)
                {
                    dataStore.SyncData("we.ManceWon", ref w.ManceWon);
                }

                BastardsSiegeEvent bse = BastardsSiegeEvent.Instance;
                if (bse != null)
                {
                    dataStore.SyncData("ba.SiegeLeaderParty", ref bse.SiegeLeaderParty);
                    dataStore.SyncData("ba.SiegeArmy", ref bse.SiegeArmy);
                    dataStore.SyncData("ba.SiegeStarted", ref bse.SiegeStarted);
                    dataStore.SyncData("ba.SetupSiegeArmy", ref bse.SetupSiegeArmy);
                }

                BastardsEvent b = BastardsEvent.Instance;
                if (b != null)
                {
                    dataStore.SyncData("b.JonWon", ref b.JonWon);
                }
            }
            else if (dataStore.IsLoading)
            {
                // Any null entries in the restored list are dropped, so the loop below and the
                // tick handlers only handle real events.
                _events = _events.Where(e => e != null).ToList();
                foreach (EventBase e in _events)
                {
                    // Type patterns pick which keys to read into each restored event, so only
                    // events of these types get their siege or outcome fields loaded.
                    if (e is BlackwaterSiegeEvent bwe)
                    {
                        dataStore.SyncData("bw.SiegeLeaderParty", ref bwe.SiegeLeaderParty);
                        dataStore.SyncData("bw.SiegeArmy", ref bwe.SiegeArmy);
                        dataStore.SyncData("bw.SiegeStarted", ref bwe.SiegeStarted);
                        dataStore.SyncData("bw.SetupSiegeArmy", ref bwe.SetupSiegeArmy);
                    }
                    if (e is BlackwaterEvent bw)
                    {
                        dataStore.SyncData("be.StannisWon", ref bw.StannisWon);
                    }

                    if (e is WallSiegeEvent wse)
                    {
                        dataStore.SyncData("w.SiegeLeaderParty", ref wse.SiegeLeaderParty);
                        dataStore.SyncData("w.SiegeArmy", ref wse.SiegeArmy);
                        dataStore.SyncData("w.SiegeStarted", ref wse.SiegeStarted);
                        dataStore.SyncData("w.SetupSiegeArmy", ref wse.SetupSiegeArmy);
                    }

                    if (e is WallEvent w)
                    {
                        dataStore.SyncData("we.ManceWon", ref w.ManceWon);
                    }

                    if (e is BastardsSiegeEvent bse)
                    {
                        dataStore.SyncData("ba.SiegeLeaderParty", ref bse.SiegeLeaderParty);
                        dataStore.SyncData("ba.SiegeArmy", ref bse.SiegeArmy);
                        dataStore.SyncData("ba.SiegeStarted", ref bse.SiegeStarted);
                        dataStore.SyncData("ba.SetupSiegeArmy", ref bse.SetupSiegeArmy);
                    }

                    if (e is BastardsEvent b)
                    {
                        dataStore.SyncData("b.JonWon", ref b.JonWon);
                    }

                    // Called on every restored event, after its saved fields are in place, so
                    // Initialize sees the loaded values.
                    e.Initialize();
                }
            }
        }
    }
}
