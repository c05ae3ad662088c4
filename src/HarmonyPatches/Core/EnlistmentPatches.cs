/*
 * Harmony patches that change campaign and battle behavior while the player is enlisted under
 * another lord, as reported by SubModule.EnlistmentBehavior. Most patches first check IsEnlisted
 * and otherwise let the game run unchanged; a prefix returning false skips the original method,
 * and a postfix overwrites __result. Encounter and siege menus are redirected or have commander
 * options hidden or disabled. After a won battle, DoPlayerVictory, DoLootParty and DoLootInventory
 * are replaced and run in that order: captive heroes are released, the party's loot share is
 * priced into StashedLootValue, and that value plus the item share become a few random items.
 * Other patches hide the main party on the map, fold its troops into the lord's nameplate and
 * tooltip, hand party roles and XP bonuses to the player, and set spawned agents' gear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Helpers;
using ROT.CampaignBehaviors;
using ROT.MissionBehaviors;
using ROT.Misc;
using SandBox;
using SandBox.Tournaments.MissionLogics;
using SandBox.View.Map;
using SandBox.ViewModelCollection;
using SandBox.ViewModelCollection.Nameplate;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.GameMenus.GameMenuInitializationHandlers;
using TaleWorlds.CampaignSystem.GameState;
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Engine;
using TaleWorlds.Localization;
using TaleWorlds.Library;
using TaleWorlds.ObjectSystem;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.CampaignSystem.Map;
using static TaleWorlds.Core.SkillEffect;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.MountAndBlade;

namespace ROT.HarmonyPatches.Core
{
    /// <summary>
    /// The class-level attribute lets Harmony's attribute-based patching scan this class; each
    /// method below names its own target type and method.
    /// </summary>
    [HarmonyPatch]
    internal class EnlistmentPatches
    {
        /// <summary>
        /// Name shown for the main party while enlisted; the Wights variant is used instead when
        /// the player clan is a white-walker clan (see patch40).
        /// </summary>
        private static readonly TextObject _enlistedPartyName = new TextObject("{=ROTWlkYFve5}Enlisted Soldiers");
        private static readonly TextObject _wightsEnlistedPartyName = new TextObject("{=ROTIxrVwCcx}Wights");
        /// <summary>
        /// Reflection handle resolved once, when the class is initialized, rather than on each
        /// call.
        /// </summary>
        private static readonly MethodInfo _getMenuOptionTooltipMethod = AccessTools.Method(typeof(GameMenuManager), "GetMenuOptionTooltip");

        /// <summary>
        /// Prefix on the troop picker for a lord's hall fight, rewriting both rosters in place
        /// through their ref parameters before the original builds the screen.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(MenuContext), "OpenTroopSelection")]
        private static void patch1(ref TroopRoster fullRoster, ref TroopRoster initialSelections, Func<CharacterObject, bool> canChangeStatusOfTroop, Action<TroopRoster> onDone, int maxSelectableTroopCount, int minSelectableTroopCount)
        {
            // Outside enlistment, or outside a siege that has reached the lord's hall, the picker
            // keeps the game's own rosters.
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            if (PlayerSiege.BesiegedSettlement == null || PlayerSiege.BesiegedSettlement.CurrentSiegeState != Settlement.SiegeState.InTheLordsHall)
                return;
            // The main party alone is too small to draw from, so the selectable pool becomes every
            // party on the player's side of the current map event.
            fullRoster.Clear();
            var playerMapEvent = MobileParty.MainParty.MapEvent;
            foreach (MobileParty mobileParty in playerMapEvent.PartiesOnSide(playerMapEvent.PlayerSide).ConvertAll(p => p.Party.MobileParty))
            {
                // In a player simulation the main party is left out of the pool, so only the
                // allied parties' troops can be picked.
                if (playerMapEvent.IsPlayerSimulation && mobileParty == MobileParty.MainParty)
                    continue;
                fullRoster.Add(mobileParty.MemberRoster);
            }

            initialSelections.Clear();
            // Pre-selection works on a flattened copy so wounded individuals can be dropped one by
            // one; the strongest remaining troops fill up to maxSelectableTroopCount.
            var flattenedRoster = fullRoster.ToFlattenedRoster();
            flattenedRoster.RemoveIf(x => x.IsWounded);
            initialSelections.Add(MobilePartyHelper.GetStrongestAndPriorTroops(flattenedRoster, maxSelectableTroopCount, true));
        }
        
        /// <summary>
        /// Enlisted players do not get the post-siege settlement menu; the prefix leaves it at once
        /// and skips the original init.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(SiegeAftermathCampaignBehavior), "menu_settlement_taken_on_init")]
        private static bool patch2(MenuCallbackArgs args)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            GameMenu.ExitToLast();
            return false;
        }
        
        /// <summary>
        /// Prefix on the Leave option's condition. Returning false skips the original, so the
        /// condition reports the default false and the option is hidden while the main party still
        /// has healthy troops.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_encounter_leave_on_condition")]
        private static bool patch3(MenuCallbackArgs args)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            // A null party or roster makes the comparison false, which also hides the option; only
            // a roster with zero healthy troops lets the original condition decide.
            return MobileParty.MainParty?.MemberRoster?.TotalHealthyCount == 0;
        }
        
        /// <summary>
        /// The castle-outside menu is replaced by the castle menu for enlisted players, skipping
        /// the original init.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_castle_outside_on_init")]
        private static bool patch4(MenuCallbackArgs args)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            GameMenu.SwitchToMenu("castle");
            return false;
        }

        /// <summary>
        /// Entering a town menu with no location encounter sends the enlisted player to the
        /// enlistment_wait menu instead.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerTownVisitCampaignBehavior), "game_menu_town_on_init")]
        private static bool patch5(MenuCallbackArgs args)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            if (PlayerEncounter.LocationEncounter == null)
            {
                GameMenu.SwitchToMenu("enlistment_wait");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same redirect for the town-outside menu, keyed on the encounter settlement rather than
        /// the location encounter.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_town_outside_on_init")]
        private static bool patch6(MenuCallbackArgs args)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            if (PlayerEncounter.EncounterSettlement == null)
            {
                GameMenu.SwitchToMenu("enlistment_wait");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Leaving a settlement with no location encounter returns the enlisted player to
        /// enlistment_wait rather than to the map.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerTownVisitCampaignBehavior), "game_menu_settlement_leave_on_consequence")]
        private static bool patch7(MenuCallbackArgs args)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            if (PlayerEncounter.LocationEncounter == null)
            {
                GameMenu.SwitchToMenu("enlistment_wait");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Postfix on the Send Troops option's condition: the label becomes a wounded or healthy
        /// soldier's task, and the option is forced visible in the cases below.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_encounter_order_attack_on_condition")]
        private static void patch8(MenuCallbackArgs args, ref bool __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            // A wounded player always gets the option, labelled as resting, whatever the original
            // condition decided.
            if (Hero.MainHero.IsWounded)
            {
                MBTextManager.SetTextVariable("SEND_TROOPS_TEXT", new TextObject("{=ROTGIz9RcJT}Rest in the healers tent"));
                __result = true;
            }
            else
            {
                MBTextManager.SetTextVariable("SEND_TROOPS_TEXT", new TextObject("{=ROT47AmyeDM}Guard the supplies"));
            }
            // Otherwise the option is also shown whenever the player's side still has someone able
            // to fight.
            if (MapEvent.PlayerMapEvent != null)
            {
                var healthyFighters = 0;
                foreach (var party in MapEvent.PlayerMapEvent.PartiesOnSide(MobileParty.MainParty.Party.Side))
                {
                    // Counts healthy fighters per roster element: a regular element with 10 troops
                    // and 3 wounded adds 7, the player adds 0, and any other hero adds 1 unless
                    // wounded.
                    healthyFighters += party.Party.MemberRoster.Sum(x =>
                    {
                        if (!x.Character.IsHero)
                            return x.Number - x.WoundedNumber;
                        if (x.Character == CharacterObject.PlayerCharacter)
                            return 0;
                        return x.Character.HeroObject.IsWounded ? 0 : 1;
                    });
                }

                // Both sides must still have troops; a side with fighters but no opponents does
                // not force the option on.
                if (MapEvent.PlayerMapEvent.HasTroopsOnBothSides() && healthyFighters > 0)
                {
                    __result = true;
                }
            }
        }

        /// <summary>
        /// Postfix: after the Send Troops consequence the current map event is marked as a player
        /// simulation; patch1 and patch19 both read this flag.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_encounter_order_attack_on_consequence")]
        private static void patch9(MenuCallbackArgs args) => MapEvent.PlayerMapEvent.IsPlayerSimulation = true;
        
        /// <summary>
        /// While enlisted, the player clan's banner getter returns the enlisted lord's clan banner,
        /// so everything that draws the player clan shows the lord's colors.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Clan), nameof(Clan.Banner), MethodType.Getter)]
        private static void patch10(Clan __instance, ref Banner __result)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted && __instance == Hero.MainHero.Clan)
            {
                __result = SubModule.EnlistmentBehavior.EnlistedHero.ClanBanner;
            }
        }

        /// <summary>
        /// Prefix that, while enlisted, skips the Leave Your Soldiers Behind condition, so it
        /// yields the default false and the option is hidden.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_encounter_leave_your_soldiers_behind_on_condition")]
        private static bool patch11(MenuCallbackArgs args)
        {
            return !SubModule.EnlistmentBehavior.IsEnlisted;
        }

        /// <summary>
        /// Postfix: if the encounter settlement is under siege, the join-siege consequence is
        /// invoked right after init, so the enlisted player joins without choosing a menu option.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_join_siege_event_on_init")]
        private static void patch12(MenuCallbackArgs args)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted) return;
            if (PlayerEncounter.EncounterSettlement?.Party?.SiegeEvent == null) return;
            // The consequence is an instance method of the behavior, so the live campaign behavior
            // instance is fetched and the method is invoked on it by reflection.
            var m = Campaign.Current.GetCampaignBehavior<EncounterGameMenuBehavior>();
            if (m == null) return;
            AccessTools.Method(typeof(EncounterGameMenuBehavior),
                "game_menu_join_siege_event_on_consequence").Invoke(m, new object[] { args });
        }

        /// <summary>
        /// Enlisted players cannot hire mercenaries; the postfix forces the menu condition to
        /// false.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(RecruitmentCampaignBehavior), "buy_mercenaries_condition")]
        private static void patch13(MenuCallbackArgs args, ref bool __result)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted)
            {
                __result = false;
            }
        }

        /// <summary>
        /// An encounter menu opened with no current PlayerEncounter is left at once while enlisted,
        /// skipping the original init.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_encounter_on_init")]
        private static bool patch14(MenuCallbackArgs args)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            if (PlayerEncounter.Current == null)
            {
                GameMenu.ExitToLast();
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Postfix on the same init: when capturing the enemy is possible, it is applied at once,
        /// without the player choosing the option.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_encounter_on_init")]
        private static void patch15(MenuCallbackArgs args)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted && MenuHelper.EncounterCaptureEnemyCondition(args))
            {
                MenuHelper.EncounterCaptureTheEnemyOnConsequence(args);
            }
        }

        /// <summary>
        /// Rewrites the battle intro text; white-walker lords get their own line, and other lords
        /// are named in the text.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(DefaultEncounter), "game_menu_encounter_on_init")]
        private static void patch16(MenuCallbackArgs args)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted)
            {
                if (SubModule.EnlistmentBehavior.EnlistedHero.Clan.IsWhiteWalker())
                {
                    MBTextManager.SetTextVariable("ENCOUNTER_TEXT", new TextObject("{=ROT1Rs4gm4t}A battle has begun. The living shall serve."));
                }
                else
                {
                    MBTextManager.SetTextVariable("ENCOUNTER_TEXT", new TextObject("{=ROTSLIry9T7}A battle has begun. As a soldier loyal to " + SubModule.EnlistmentBehavior.EnlistedHero.Name + ", you are sworn to fight against the enemy."));
                }
            }
        }

        /// <summary>
        /// Prefix replacing DoPlayerVictory while enlisted. The ____ parameters are Harmony's
        /// access to PlayerEncounter's private fields of those names.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerEncounter), "DoPlayerVictory")]
        private static bool patch17(ref PlayerEncounterState ____mapEventState, List<TroopRosterElement> ____freedHeroes, List<TroopRosterElement> ____capturedHeroes)
        {
            // Freed and captured hero lists are merged (a null list counts as empty), non-hero
            // elements are dropped, and every remaining hero is released after battle instead of
            // being taken as the player's prisoner.
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            (from h in new List<TroopRosterElement>().Concat(____freedHeroes ?? new List<TroopRosterElement>()).Concat(____capturedHeroes ?? new List<TroopRosterElement>()).ToList()
                select !(h.Character?.HeroObject != null && h.Character.IsHero) ? null : h.Character.HeroObject into h
                where h != null
                select h).ToList().ForEach(h => EndCaptivityAction.ApplyByReleasedAfterBattle(h));
            // Moving straight to LootParty hands control to patch18 on the next state step.
            ____mapEventState = PlayerEncounterState.LootParty;
            return false;
        }

        /// <summary>
        /// Prefix replacing DoLootParty: troops and prisoners are not transferred to the player but
        /// only priced, and the total is stashed for patch19.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerEncounter), "DoLootParty")]
        private static bool patch18(ref PlayerEncounterState ____mapEventState, ref MapEvent ____mapEvent)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            // The member roster is priced below at recruitment cost, the prisoners at ransom
            // value.
            var memberRosterReceivingLootShare = (TroopRoster)AccessTools.Method(typeof(MapEvent), "GetMemberRosterReceivingLootShare").Invoke(____mapEvent, new object[] { PartyBase.MainParty });
            // Both share rosters come from private MapEvent methods invoked by reflection for the
            // main party.
            var prisonerRosterReceivingLootShare = (TroopRoster)AccessTools.Method(typeof(MapEvent), "GetPrisonerRosterReceivingLootShare").Invoke(____mapEvent, new object[] { PartyBase.MainParty });

            var totalLootValue = 0;
            foreach (var troopRosterElement in memberRosterReceivingLootShare?.GetTroopRoster())
            {
                // Each member element is priced at recruitment cost times count: 5 troops costing
                // 100 each add 500.
                totalLootValue += Campaign.Current.Models.PartyWageModel.GetTroopRecruitmentCost(troopRosterElement.Character, Hero.MainHero) * troopRosterElement.Number;
            }
            foreach (var troopRosterElement in prisonerRosterReceivingLootShare?.GetTroopRoster())
            {
                // Prisoners are priced by ransom value, also multiplied by count.
                totalLootValue += Campaign.Current.Models.RansomValueCalculationModel.PrisonerRansomValue(troopRosterElement.Character, Hero.MainHero) * troopRosterElement.Number;
            }

            // StashedLootValue carries the total across state steps; patch19 reads it and resets
            // it to 0.
            SubModule.EnlistmentBehavior.StashedLootValue = totalLootValue;
            // Advancing to LootInventory hands control to patch19.
            ____mapEventState = PlayerEncounterState.LootInventory;
            return false;
        }
        
        /// <summary>
        /// Prefix replacing DoLootInventory: the item share and the stashed troop value become a
        /// few random market items that the player may take.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerEncounter), "DoLootInventory")]
        private static bool patch19(ref PlayerEncounterState ____mapEventState, ref bool ____stateHandled, ref MapEvent ____mapEvent)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            var itemRosterReceivingLootShare = (ItemRoster)AccessTools.Method(typeof(MapEvent), "GetItemRosterReceivingLootShare").Invoke(____mapEvent, new object[] { PartyBase.MainParty });
            var itemRoster = new ItemRoster();
            // Prices come from the market of the nearest village's bound settlement or, failing
            // that, the nearest town sharing that village's culture.
            var nearestVillage = SettlementHelper.FindNearestVillage(null, MobileParty.MainParty);
            var settlement = nearestVillage.Village.Bound ?? SettlementHelper.FindNearestTown(t => t.Culture == nearestVillage.Culture, nearestVillage);

            // The encounter is marked handled and ended before any screen opens, so it finishes
            // even when no items are given or no settlement is found.
            ____stateHandled = true;
            ____mapEventState = PlayerEncounterState.End;
            if (settlement != null)
            {
                var totalLootValue = SubModule.EnlistmentBehavior.StashedLootValue;
                SubModule.EnlistmentBehavior.StashedLootValue = 0;
                var currentLootValue = 0;
                var itemsAdded = 0;

                foreach (var itemRosterElement in itemRosterReceivingLootShare)
                {
                    if (itemRosterElement.EquipmentElement.Item != null)
                    {
                        // Adds each real item's local market price times amount to the stashed
                        // troop value.
                        totalLootValue += settlement.Town.MarketData.GetPrice(itemRosterElement.EquipmentElement) * itemRosterElement.Amount;
                    }
                }

                // Totals under 250 give nothing. Otherwise up to three items are drawn, each asked
                // for with the unspent budget, and drawing stops once over 80% is spent or less
                // than 500 remains. Example: total 2000, first item 900 leaves 1100 and continues;
                // a second at 800 reaches 85% and stops.
                if (totalLootValue >= 250)
                {
                    while (currentLootValue < totalLootValue && itemsAdded < 3)
                    {
                        var random = ROTEnlistmentBehavior.GetRandomItem(totalLootValue - currentLootValue, settlement);
                        if (random.Item == null)
                        {
                            // A draw that returns no item ends the loop with whatever was already
                            // picked.
                            break;
                        }

                        currentLootValue += settlement.Town.MarketData.GetPrice(random);
                        itemRoster.Add(new ItemRosterElement(random, 1));
                        if ((float)currentLootValue / totalLootValue > 0.8f || totalLootValue - currentLootValue < 500)
                        {
                            break;
                        }
                        itemsAdded++;
                    }

                    // With at least 1000 left unspent there is a 25% chance of one extra item,
                    // fetched by string id.
                    if (totalLootValue - currentLootValue >= 1000 && MBRandom.RandomFloat < 0.25f)
                    {
                        itemRoster.Add(new ItemRosterElement(MBObjectManager.Instance.GetObject<ItemObject>("poppy")));
                    }

                    // The loot screen opens only if something was picked and the battle was fought
                    // in person: either the attack flag set by patch41 or a map event not marked
                    // as a player simulation.
                    if (itemRoster.Count > 0 && (ROTEnlistmentBehavior.IsCurrentBattleNotSimulated ||
                                                 !____mapEvent.IsPlayerSimulation))
                    {
                        InventoryManager.OpenScreenAsLoot(new Dictionary<PartyBase, ItemRoster>
                            { { PartyBase.MainParty, itemRoster } });
                    }
                }
            }
            // The attack flag is cleared after every enlisted loot step, so it applies to one
            // battle only.
            ROTEnlistmentBehavior.IsCurrentBattleNotSimulated = false;
            return false;
        }

        /// <summary>
        /// Postfix on nameplate binding: while enlisted, the main party's nameplate is hidden and
        /// stops acting as the main party's; leaving enlistment restores both.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(PartyNameplateVM), "RefreshBinding")]
        private static void patch20(PartyNameplateVM __instance)
        {
            if (__instance.Party != MobileParty.MainParty)
                return;
            if (SubModule.EnlistmentBehavior.IsEnlisted)
            {
                __instance.IsMainParty = false;
                __instance.IsVisibleOnMap = false;
            }
            else
            {
                __instance.IsMainParty = true;
                __instance.IsVisibleOnMap = true;
            }
        }

        /// <summary>
        /// Postfix: the enlisted lord's nameplate count adds the main party's healthy troops, so
        /// 120 plus 15 shows "135".
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(PartyNameplateVM), "RefreshDynamicProperties")]
        private static void patch21(PartyNameplateVM __instance, bool forceUpdate, int ____latestTotalCount, ref string ____countBind)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted) return;
            if (SubModule.EnlistmentBehavior.EnlistedParty == __instance.Party)
            {
                // ____latestTotalCount and ____countBind are private nameplate fields, reached
                // through Harmony's triple-underscore parameters.
                ____countBind = (____latestTotalCount + SandBoxUIHelper.GetPartyHealthyCount(MobileParty.MainParty)).ToString();
            }
        }

        /// <summary>
        /// Prefix on party tooltips: any roster containing the enlisted lord gets the main party's
        /// troops merged in, so the lord's tooltip shows the player's soldiers.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(TooltipRefresherCollection), "AddPartyTroopProperties")]
        private static void patch22(PropertyBasedTooltipVM propertyBasedTooltipVM, ref TroopRoster troopRoster, TextObject title, bool isInspected, ref Func<TroopRoster> funcToDoBeforeLambda)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted) return;
            // The deferred roster function is checked once here by calling it; if it contains the
            // lord, it is wrapped so that every later call also adds the main party's troops.
            if (funcToDoBeforeLambda != null && funcToDoBeforeLambda().Contains(SubModule.EnlistmentBehavior.EnlistedHero.CharacterObject))
            {
                var oldFunc = funcToDoBeforeLambda;
                funcToDoBeforeLambda = () =>
                {
                    var oldResult = oldFunc();
                    for (var i = 0; i < MobileParty.MainParty.MemberRoster.Count; i++)
                    {
                        var toBeAdded = MobileParty.MainParty.MemberRoster.GetElementCopyAtIndex(i);
                        // For each main party element, a count of one is added for its character
                        // together with that element's wounded count.
                        oldResult.AddToCounts(toBeAdded.Character, 1, false, toBeAdded.WoundedNumber, 0, true, -1);
                    }
                    return oldResult;
                };
            }

            // The roster passed directly is modified in place by the same rule as the deferred
            // one.
            if (troopRoster != null && troopRoster.Contains(SubModule.EnlistmentBehavior.EnlistedHero.CharacterObject))
            {
                for (var i = 0; i < MobileParty.MainParty.MemberRoster.Count; i++)
                {
                    var toBeAdded = MobileParty.MainParty.MemberRoster.GetElementCopyAtIndex(i);
                    troopRoster.AddToCounts(toBeAdded.Character, 1, false, toBeAdded.WoundedNumber, 0, true, -1);
                }
            }
        }

        /// <summary>
        /// Postfix on the enlisted lord's patrol choice: if a suitable enemy is nearby, the lord is
        /// sent to engage it instead of patrolling.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MobilePartyAi), "GetPatrolBehavior")]
        private static void patch23(ref AiBehavior patrolBehavior, ref Vec2 patrolTargetPoint, ref MobileParty patrolTargetParty, Vec2 patrollingCenterPoint, MobileParty ____mobileParty)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            var enlistedParty = SubModule.EnlistmentBehavior.EnlistedParty;
            // Only a lord's party that is not part of an army and has a leader hero is redirected.
            if (enlistedParty != ____mobileParty || enlistedParty.Army != null)
                return;
            if (____mobileParty.LeaderHero == null)
                return;
            // Scans parties within radius 15 of the lord; the first one passing every check below
            // is engaged, and the scan stops there.
            var locatableSearchData = MobileParty.StartFindingLocatablesAroundPosition(____mobileParty.Position2D, 15f);
            for (var mobileParty = MobileParty.FindNextLocatable(ref locatableSearchData); mobileParty != null; mobileParty = MobileParty.FindNextLocatable(ref locatableSearchData))
            {
                if (!mobileParty.IsActive || mobileParty.IsMainParty || mobileParty.IsDisbanding)
                    continue;
                var mapFaction = mobileParty.MapFaction;
                if (mobileParty.CurrentSettlement != null)
                    continue;
                // Skipped: parties not at war with the lord's faction and army members other than
                // the army leader, whose strength with followers stands for the whole army.
                if (!(mapFaction != null && mapFaction.IsAtWarWith(____mobileParty.MapFaction)) || (mobileParty.Army != null && mobileParty != mobileParty.Army.LeaderParty))
                    continue;
                var lordStrength = ____mobileParty.GetTotalStrengthWithFollowers();
                // A lord with no strength is treated as strength 1 so the division stays defined.
                lordStrength = lordStrength > 0.0 ? lordStrength : 1f;
                var strengthRatio = mobileParty.GetTotalStrengthWithFollowers() / lordStrength;
                // Only targets between 5% and 80% of the lord's strength qualify: against a lord
                // of 200, a party of 100 (0.5) qualifies, 180 (0.9) and 5 (0.025) do not.
                if (strengthRatio > 0.8 || strengthRatio < 0.05)
                    continue;
                // Faster parties are ignored, as are parties more than 100 units from the patrol
                // point.
                if (mobileParty.Speed > ____mobileParty.Speed)
                    continue;
                if (mobileParty.Position2D.Distance(patrolTargetPoint) > 100.0)
                    continue;
                SetPartyAiAction.GetActionForEngagingParty(____mobileParty, mobileParty);
                return;
            }
        }
        
        /// <summary>
        /// Prefix on agent spawning that sets the player's mount for dragon flight and, while
        /// enlisted, the gear of player-clan heroes.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(Mission), "SpawnAgent")]
        private static void patch24(Mission __instance, AgentBuildData agentBuildData, bool spawnFromAgentVisuals = false)
        {
            // Applies only to the player's agent when a dragon is equipped and the mission has no
            // tournament.
            if (agentBuildData.AgentCharacter.StringId == Hero.MainHero.StringId &&
                SubModule.DragonBehavior.DragonEquipped(Hero.MainHero) &&
                Mission.Current?.GetMissionBehavior<TournamentBehavior>() == null)
            {
                ItemObject item = null;
                if (SubModule.DragonBehavior.FlightEnabled)
                {
                    string dragonID = Hero.MainHero.BattleEquipment[EquipmentIndex.Horse].Item?.StringId;
                    if (dragonID != null)
                    {
                        // With flight enabled, the flying variant is looked up by appending "2" to
                        // the mount's id: an id abc becomes abc2.
                        dragonID = dragonID + "2";
                        item = Campaign.Current.ObjectManager.GetObject<ItemObject>(i => i.StringId == dragonID);
                    }
                }
                else
                {
                    string dragonID = Hero.MainHero.BattleEquipment[EquipmentIndex.Horse].Item?.StringId;
                    if (dragonID != null)
                    {
                        // Without flight, the last two characters are cut from the mount's id:
                        // abcd becomes ab.
                        dragonID = dragonID.Substring(0, dragonID.Length - 2);
                        item = Campaign.Current.ObjectManager.GetObject<ItemObject>(i => i.StringId == dragonID);
                    }
                }

                if (item != null)
                {
                    // The player's battle equipment is cloned and set as the agent's override with
                    // the mount replaced, leaving the hero's own equipment untouched.
                    AccessTools.Property(typeof(AgentData), "AgentOverridenEquipment").SetValue(agentBuildData.AgentData, Hero.MainHero.BattleEquipment.Clone(false));
                    agentBuildData.AgentData.AgentOverridenEquipment[EquipmentIndex.Horse] = new EquipmentElement(item);
                }
            }
            
            // The gear code below runs after the mount swap and, when it applies, replaces the
            // override set above.
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            // Agents are matched to player-clan heroes by StringId; agents with no matching hero
            // or no gear from the enlistment behavior spawn as usual.
            var hero = Clan.PlayerClan.Heroes.FirstOrDefault(h => h.StringId == agentBuildData.AgentCharacter.StringId);
            if (hero == null)
            {
                return;
            }
            var equipment = SubModule.EnlistmentBehavior.GetGear(hero);
            if (equipment == null)
                return;
            if (__instance.IsFieldBattle || __instance.IsSiegeBattle || __instance.IsSallyOutBattle ||
                PlayerEncounter.Current?.EncounterSettlementAux?.CurrentSiegeState ==
                Settlement.SiegeState.InTheLordsHall)
            {
                // A random battle set from the assigned gear is copied, then any slots listed in
                // GearOverrides for this hero are taken from the hero's own battle equipment.
                var battleEquipment = new Equipment(equipment.RandomBattleEquipment);
                if (SubModule.EnlistmentBehavior.GearOverrides.ContainsKey(hero))
                {
                    foreach (var key in SubModule.EnlistmentBehavior.GearOverrides[hero].Select(v => (EquipmentIndex)v))
                        battleEquipment[key] = new EquipmentElement(hero.BattleEquipment[key]);
                }
                AccessTools.Property(typeof(AgentData), "AgentOverridenEquipment").SetValue(agentBuildData.AgentData,
                    battleEquipment);
                // Both the agent data override and the spawn mission equipment are set by
                // reflection, so the gear and the banner-bound mission equipment agree.
                AccessTools.Property(typeof(AgentBuildData), "AgentOverridenSpawnMissionEquipment").SetValue(
                    agentBuildData, new MissionEquipment(battleEquipment, agentBuildData.AgentBanner));
                if (__instance.IsSiegeBattle || PlayerEncounter.Current?.EncounterSettlementAux?.CurrentSiegeState == Settlement.SiegeState.InTheLordsHall)
                {
                    // In siege battles and lord's hall fights the hero spawns without a horse.
                    AccessTools.Property(typeof(AgentData), "AgentNoHorses").SetValue(agentBuildData.AgentData, true);
                }
            }
        }

        /// <summary>
        /// While enlisted, the daily vassal and mercenary offer tick is skipped entirely.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(VassalAndMercenaryOfferCampaignBehavior), "DailyTick")]
        private static bool patch25() => !SubModule.EnlistmentBehavior.IsEnlisted;

        /// <summary>
        /// Postfix on sergeant scoring: main party heroes get score 0, so no companion is picked as
        /// sergeant.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(DefaultEncounterModel), "GetCharacterSergeantScore")]
        private static void patch26(Hero hero, ref int __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            if (hero.PartyBelongedTo == MobileParty.MainParty)
            {
                __result = 0;
            }
            // The CommandFormation check runs afterwards and sets every scored hero to
            // int.MaxValue, overriding the 0 above.
            if (SubModule.EnlistmentBehavior.CommandFormation) {
                __result = int.MaxValue;
            }
        }

        /// <summary>
        /// With CommandFormation set, the map event reports the player as sergeant.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MapEvent), "IsPlayerSergeant")]
        private static void patch27(ref bool __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            if (SubModule.EnlistmentBehavior.CommandFormation) {
                __result = true;
            }
        }

        /// <summary>
        /// Prefix that turns formation orders into callouts for an enlisted player who is not
        /// sergeant, for the formation assigned to the player, outside naval battles.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(BehaviorComponent), "InformSergeantPlayer")]
        private static bool patch28(BehaviorComponent __instance)
        {
            if (!ROTSettings.FormationOrderCallouts || !SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            if (Mission.Current?.IsNavalBattle() ?? false)
                return true;
            if (__instance.Formation.Team.IsPlayerSergeant || Mission.Current.MainAgent == null)
                return true;
            if (ROTEnlistmentMissionBehavior.PlayerAssignedFormation != __instance.Formation)
                return true;
            var str = __instance.GetBehaviorString()?.ToString();
            // A null text or one starting with ERROR leaves the original behavior in place.
            if (str?.StartsWith("ERROR") ?? true)
                return true;
            // Normalizes case: "ADVANCING" becomes "Advancing".
            str = char.ToUpper(str[0]) + str.Substring(1).ToLower();
            var behaviorType = __instance.GetType();
            // General and Stop behaviors get no callout; for others the original is skipped.
            if (!string.IsNullOrEmpty(str) && behaviorType != typeof(BehaviorGeneral) && behaviorType != typeof(BehaviorStop))
            {
                // Shows "Class! Behavior" for 4 seconds with the formation captain's portrait, or
                // the enlisted lord's if there is no captain.
                MBInformationManager.AddQuickInformation(
                    new TextObject(__instance.Formation.PhysicalClass.GetName() + "! " + str), 4000, __instance.Formation?.Captain?.Character ?? SubModule.EnlistmentBehavior.EnlistedHero.CharacterObject);
                // Aggressive behaviors play the attack horn, all others the move horn.
                if (behaviorType == typeof(BehaviorHorseArcherSkirmish) || behaviorType == typeof(BehaviorAssaultWalls) || behaviorType == typeof(BehaviorCharge) || behaviorType == typeof(BehaviorSkirmish) || behaviorType == typeof(BehaviorTacticalCharge))
                {
                    SoundEvent.PlaySound2D(SoundEvent.GetEventIdFromString("event:/ui/mission/horns/attack"));
                }
                else
                {
                    SoundEvent.PlaySound2D(SoundEvent.GetEventIdFromString("event:/ui/mission/horns/move"));
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Postfix that disables order gestures for an enlisted player whose team does not mark the
        /// player as sergeant; a null owner, team or flag leaves gestures alone.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(OrderController), "AreGesturesEnabled")]
        private static void patch29(OrderController __instance, ref bool __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            var isPlayerSergeant = __instance.Owner?.Team?.IsPlayerSergeant;
            if (isPlayerSergeant.GetValueOrDefault(true))
                return;
            __result = false;
        }

        /// <summary>
        /// Prefix multiplying raw skill XP by ROTSettings.GlobalXPBonus for player-clan heroes in
        /// the main party while enlisted: 100 XP at a bonus of 1.5 becomes 150.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(HeroDeveloper), "AddSkillXp")]
        private static void patch30(HeroDeveloper __instance, SkillObject skill, ref float rawXp, bool isAffectedByFocusFactor = true, bool shouldNotify = true)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            if (__instance.Hero.Clan != Clan.PlayerClan)
                return;
            if (__instance.Hero.PartyBelongedTo != MobileParty.MainParty)
                return;
            rawXp = rawXp * ROTSettings.GlobalXPBonus;
        }

        /// <summary>
        /// Postfix: while enlisted with the Scout role, the player is reported as the lord's
        /// effective scout.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MobileParty), nameof(MobileParty.EffectiveScout), MethodType.Getter)]
        private static void patch31(MobileParty __instance, ref Hero __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            if (SubModule.EnlistmentBehavior.EnlistedParty != __instance)
                return;
            if (SubModule.EnlistmentBehavior.PartyRole != PerkRole.Scout)
                return;
            __result = Hero.MainHero;
        }
        
        /// <summary>
        /// Same rule for the Engineer role.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MobileParty), nameof(MobileParty.EffectiveEngineer), MethodType.Getter)]
        private static void patch32(MobileParty __instance, ref Hero __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            if (SubModule.EnlistmentBehavior.EnlistedParty != __instance)
                return;
            if (SubModule.EnlistmentBehavior.PartyRole != PerkRole.Engineer)
                return;
            __result = Hero.MainHero;
        }
        
        /// <summary>
        /// Same rule for the Quartermaster role.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MobileParty), nameof(MobileParty.EffectiveQuartermaster), MethodType.Getter)]
        private static void patch33(MobileParty __instance, ref Hero __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            if (SubModule.EnlistmentBehavior.EnlistedParty != __instance)
                return;
            if (SubModule.EnlistmentBehavior.PartyRole != PerkRole.Quartermaster)
                return;
            __result = Hero.MainHero;
        }
        
        /// <summary>
        /// Same rule for the Surgeon role.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MobileParty), nameof(MobileParty.EffectiveSurgeon), MethodType.Getter)]
        private static void patch34(MobileParty __instance, ref Hero __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return;
            if (SubModule.EnlistmentBehavior.EnlistedParty != __instance)
                return;
            if (SubModule.EnlistmentBehavior.PartyRole != PerkRole.Surgeon)
                return;
            __result = Hero.MainHero;
        }

        /// <summary>
        /// Prefix that, while enlisted, skips the original and sets the result false, hiding the
        /// lord discussion option.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(LordConversationsCampaignBehavior), "conversation_hero_main_options_discussions")]
        private static bool patch35(ref bool __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            __result = false;
            return false;
        }
        
        /// <summary>
        /// Same for the lord's issue option.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(LordConversationsCampaignBehavior), "conversation_hero_main_options_have_issue_on_condition")]
        private static bool patch36(ref bool __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            __result = false;
            return false;
        }

        /// <summary>
        /// Same for the option reached when a lord is threatened while neutral.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(LordConversationsCampaignBehavior), "conversation_lord_is_threated_neutral_on_condition")]
        private static bool patch37(ref bool __result)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted)
                return true;
            __result = false;
            return false;
        }

        /// <summary>
        /// Steward, Scouting, Engineering and Medicine XP from the main party is dropped while
        /// enlisted; all other skills and parties pass through.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(DefaultSkillLevelingManager), "OnPartySkillExercised")]
        private static bool patch38(MobileParty party, SkillObject skill, float skillXp, PerkRole perkRole = PerkRole.PartyLeader)
        {
            if (!SubModule.EnlistmentBehavior.IsEnlisted || party != MobileParty.MainParty)
            {
                return true;
            }
            if (skill != DefaultSkills.Steward && skill != DefaultSkills.Scouting && skill != DefaultSkills.Engineering && skill != DefaultSkills.Medicine)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The main party's plundered gold reads as 0 while enlisted.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MapEventParty), nameof(MapEventParty.PlunderedGold), MethodType.Getter)]
        private static void patch39(MapEventParty __instance, ref int __result)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted && __instance.Party.MobileParty == MobileParty.MainParty)
            {
                __result = 0;
            }
        }

        /// <summary>
        /// Main party name while enlisted, chosen by whether the player clan is a white-walker
        /// clan.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MobileParty), "Name", MethodType.Getter)]
        private static void patch40(MobileParty __instance, ref TextObject __result)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted && __instance == MobileParty.MainParty)
            {
                __result = Clan.PlayerClan.IsWhiteWalker() ? _wightsEnlistedPartyName : _enlistedPartyName;
            }
        }
        
        /// <summary>
        /// Postfix that sets the flag patch19 reads to open the loot screen after a battle the
        /// player attacked into in person.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MenuHelper), "EncounterAttackConsequence")]
        private static void patch41(MenuCallbackArgs args)
        {
            ROTEnlistmentBehavior.IsCurrentBattleNotSimulated = true;
        }
        
        /// <summary>
        /// Enlisted players cannot lead the assault; the option stays visible but disabled, with a
        /// tooltip.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(SiegeEventCampaignBehavior), "game_menu_siege_strategies_lead_assault_on_condition")]
        private static void patch42(MenuCallbackArgs args)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted)
            {
                args.IsEnabled = false;
                args.Tooltip = new TextObject("{=ROTnbJHDTST}You are an enlisted soldier.");
            }
        }
        
        /// <summary>
        /// Same disable and tooltip for requesting an audience while defending.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(SiegeEventCampaignBehavior), "menu_defender_side_request_audience_on_condition")]
        private static void patch43(MenuCallbackArgs args)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted)
            {
                args.IsEnabled = false;
                args.Tooltip = new TextObject("{=ROTnbJHDTST}You are an enlisted soldier.");
            }
        }
        
        /// <summary>
        /// Same for breaking out of a siege.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(SiegeEventCampaignBehavior), "menu_defender_siege_break_out_on_condition")]
        private static void patch44(MenuCallbackArgs args)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted)
            {
                args.IsEnabled = false;
                args.Tooltip = new TextObject("{=ROTnbJHDTST}You are an enlisted soldier.");
            }
        }

        /// <summary>
        /// Same for sallying out.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(SiegeEventCampaignBehavior), "menu_sally_out_on_condition")]
        private static void patch45(MenuCallbackArgs args)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted)
            {
                args.IsEnabled = false;
                args.Tooltip = new TextObject("{=ROTnbJHDTST}You are an enlisted soldier.");
            }
        }

        /// <summary>
        /// Prefix on the attack consequence: if the lord is inside a besieged settlement and not at
        /// war with its faction, the siege mission starts at once and the original is skipped.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(MenuHelper), "EncounterAttackConsequence")]
        private static bool patch46(MenuCallbackArgs args)
        {
            if (SubModule.EnlistmentBehavior.IsEnlisted)
            {
                var settlement = PlayerEncounter.EncounterSettlement;
                if (settlement != null && settlement.IsUnderSiege)
                {
                    var leaderParty = SubModule.EnlistmentBehavior.EnlistedParty;
                    var lordSettlement = leaderParty.CurrentSettlement;
                    if (lordSettlement == settlement && !lordSettlement.MapFaction.IsAtWarWith(leaderParty.MapFaction))
                    {
                        PlayerSiege.StartSiegeMission(lordSettlement);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
