/*
 * Harmony patches that keep the White Walker faction apart from the rest of the campaign. Its
 * clans are left out of barters, ransoms, relation changes, tournaments, volunteer menus and
 * companion spawning; its captives are converted, executed or let go; and its parties, along with
 * the Wall, limit movement on the map. Prefixes that return false stop the game method from
 * running, and postfixes rewrite its result through the ref __result parameter. Parameters whose
 * names start with four underscores receive private fields of the patched instance, and other
 * private members are reached through AccessTools reflection. patch7 and patch6 share
 * _skipNextPrisonerMenu: the capture prefix sets it when the player is taken, and the prisoner
 * menu condition then skips captivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Helpers;
using ROT.CampaignBehaviors;
using ROT.Misc;
using SandBox.View.Map;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.CampaignBehaviors;
using TaleWorlds.CampaignSystem.CampaignBehaviors.AiBehaviors;
using TaleWorlds.CampaignSystem.CampaignBehaviors.BarterBehaviors;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.CampaignSystem.TournamentGames;
using TaleWorlds.CampaignSystem.ViewModelCollection.Encyclopedia.Pages;
using TaleWorlds.Core;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Library;
using HarmonyLib;
using TaleWorlds.LinQuick;
using TaleWorlds.ObjectSystem;
using TaleWorlds.SaveSystem;

namespace ROT.HarmonyPatches.Core
{
    [HarmonyPatch]
    internal class OthersPatches
    {
        /// <summary>
        /// Set by patch7 when the main hero is captured in a White Walker case and the normal
        /// capture is skipped. Read by patch6, which clears it only in the branch that restores the
        /// player's party.
        /// </summary>
        private static bool _skipNextPrisonerMenu;
        /// <summary>
        /// Reflection handle to the ransom behavior's private GetCaptorClanOfPrisoner. patch11
        /// looks it up on its first call and reuses it after that.
        /// </summary>
        private static MethodInfo _getCaptorClanOfPrisoner;
        private static readonly ROTOthersCampaignBehavior _behavior;

        /// <summary>
        /// patch1 to patch4 block barter considerations for White Walker clans. Returning false
        /// skips the game's evaluation, so no join, defection or peace is weighed for them. For
        /// peace, either clan being a White Walker clan is enough to block it.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(DiplomaticBartersBehavior), "ConsiderClanJoinAsMercenary")]
        static bool patch1(Clan clan, Kingdom kingdom)
        {
            return !clan.IsWhiteWalker();
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(DiplomaticBartersBehavior), "ConsiderClanJoin")]
        static bool patch2(Clan clan, Kingdom kingdom)
        {
            return !clan.IsWhiteWalker();
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(DiplomaticBartersBehavior), "ConsiderDefection")]
        static bool patch3(Clan clan1, Kingdom kingdom)
        {
            return !clan1.IsWhiteWalker();
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(DiplomaticBartersBehavior), "ConsiderPeace")]
        static bool patch4(Clan clan1, Clan clan2)
        {
            return !clan1.IsWhiteWalker() && !clan2.IsWhiteWalker();
        }

        /// <summary>
        /// Skips the conversation when exactly one side is White Walker: the meeting is marked done
        /// and the plain encounter menu opens. The second branch tests equality with
        /// ROTClans.WhiteWalkers itself, not IsWhiteWalker, so it catches only that one clan.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerEncounter), "DoMeetingInternal")]
        static bool patch5(PartyBase ____encounteredParty)
        {
            if (Clan.PlayerClan.IsWhiteWalker() && !____encounteredParty.MobileParty.ActualClan.IsWhiteWalker())
            {
                PlayerEncounter.SetMeetingDone();
                GameMenu.SwitchToMenu("encounter");
                return false;
            }
            else if (____encounteredParty.MobileParty.ActualClan == ROTClans.WhiteWalkers && !Clan.PlayerClan.IsWhiteWalker())
            {
                PlayerEncounter.SetMeetingDone();
                GameMenu.SwitchToMenu("encounter");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A void prefix never blocks the original condition; it only acts when the flag is set. It
        /// leaves the menu, then either kills the main hero (Realistic battle death and the hero
        /// can die in battle) or rebuilds the player's party on the map. The rebuild puts the
        /// player back in the roster, makes them leader, reactivates them, holds position, and
        /// protects the player for 4 time units.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(EncounterGameMenuBehavior), "game_menu_taken_prisoner_continue_on_condition")]
        static void patch6()
        {
            if (_skipNextPrisonerMenu)
            {
                GameMenu.ExitToLast();
                if (Hero.MainHero.CanDie(KillCharacterAction.KillCharacterActionDetail.DiedInBattle) &&
                    CampaignOptions.BattleDeath == CampaignOptions.Difficulty.Realistic)
                {
                    KillCharacterAction.ApplyByBattle(Hero.MainHero, null, true);
                }
                else
                {
                    PartyBase.MainParty.AddElementToMemberRoster(CharacterObject.PlayerCharacter, 1, true);
                    MobileParty.MainParty.ChangePartyLeader(Hero.MainHero);
                    Hero.MainHero.ChangeState(Hero.CharacterStates.Active);
                    MobileParty.MainParty.IsActive = true;
                    PartyBase.MainParty.SetAsCameraFollowParty();
                    MobileParty.MainParty.Ai.SetMoveModeHold();
                    PartyBase.MainParty.UpdateVisibilityAndInspected(0f);
                    PlayerEncounter.ProtectPlayerSide(4f);
                    _skipNextPrisonerMenu = false;
                }
            }
        }

        /// <summary>
        /// Replaces capture in four White Walker cases and lets the original run otherwise.
        /// Conversion needs all of these: the captor clan is White Walker and not the player's
        /// clan; the prisoner is not the main hero; the captor clan has fewer than 50 living
        /// heroes; the prisoner's clan has at least 4 living adults; the prisoner is male; and a
        /// random roll is at or below OthersLordConversionRate. A converted hero is not imprisoned.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(TakePrisonerAction), "ApplyInternal")]
        static bool patch7(PartyBase capturerParty, Hero prisonerCharacter)
        {
            Clan capturerClan = capturerParty?.MobileParty?.ActualClan;

            if (capturerClan != null && capturerClan.IsWhiteWalker() && capturerClan != Clan.PlayerClan && prisonerCharacter != Hero.MainHero)
            {
                if (capturerClan.Heroes.Where(h => h.IsAlive).Count() < 50 &&
                    prisonerCharacter.Clan.Heroes.Where(h => h.IsAlive && !h.IsChild).Count() >= 4)
                {
                    if (!prisonerCharacter.IsFemale && MBRandom.RandomFloat <= ROTSettings.OthersLordConversionRate)
                    {
                        // Companions of the player are detached before changing clan. Because of
                        // the ?., a prisoner with a null clan gives null, which is not equal to
                        // true, so they stay listed as a companion.
                        if (prisonerCharacter.CompanionOf == Clan.PlayerClan && !prisonerCharacter.Clan?.IsWhiteWalker() == true)
                        {
                            Clan.PlayerClan.Companions.Remove(prisonerCharacter);
                            prisonerCharacter.CompanionOf = null;
                        }

                        // Race 1 is the same value patch17 uses to hide agents. The hero also gets
                        // the White Walker culture and clan and a wight_horse mount, loses their
                        // spouse, becomes a fugitive, and has the recruiter's lord cache cleared.
                        prisonerCharacter.CharacterObject.Race = 1;
                        prisonerCharacter.Culture = ROTClans.WhiteWalkers.Culture;
                        prisonerCharacter.Clan = ROTClans.WhiteWalkers;
                        prisonerCharacter.BattleEquipment[EquipmentIndex.Horse] = new EquipmentElement(MBObjectManager.Instance.GetObject<ItemObject>(i => i?.StringId == "wight_horse"));
                        prisonerCharacter.Spouse = null;
                        MakeHeroFugitiveAction.Apply(prisonerCharacter);
                        ROT.SubModule.Recruiter.ClearLordCache(prisonerCharacter);

                        InformationManager.DisplayMessage(new InformationMessage($"{prisonerCharacter.Name} has risen again as a White Walker...", Colors.Magenta));
                        return false;
                    }
                }
            }

            // A White Walker prisoner is never held. They are executed if they can be; otherwise
            // the main hero goes through the flag and patch6, and any other hero becomes a
            // fugitive.
            if (prisonerCharacter?.Clan?.IsWhiteWalker() == true)
            {
                if (prisonerCharacter.CanDie(KillCharacterAction.KillCharacterActionDetail.Executed) &&
                    prisonerCharacter != Hero.MainHero)
                {
                    KillCharacterAction.ApplyByExecution(prisonerCharacter, null, true, false);
                }
                else
                {
                    if (prisonerCharacter == Hero.MainHero)
                    {
                        _skipNextPrisonerMenu = true;
                    }
                    else
                    {
                        MakeHeroFugitiveAction.Apply(prisonerCharacter);
                    }
                }

                return false;
            }

            // The player's own captures of non-White Walkers keep vanilla behavior. This check
            // sits after the White Walker prisoner case, so the player still cannot hold White
            // Walkers.
            if (capturerParty == PartyBase.MainParty)
            {
                return true;
            }

            // White Walker parties never keep prisoners. Captured heroes become fugitives, and the
            // player is sent back to the map through the flag.
            if (capturerParty?.MobileParty?.ActualClan?.IsWhiteWalker() == true)
            {
                if (prisonerCharacter == Hero.MainHero)
                {
                    _skipNextPrisonerMenu = true;
                }
                else
                {
                    MakeHeroFugitiveAction.Apply(prisonerCharacter);
                }

                return false;
            }

            // A normal capture of the player clears any leftover flag, so patch6 does not skip the
            // real captivity menu.
            if (prisonerCharacter == Hero.MainHero)
            {
                _skipNextPrisonerMenu = false;
            }

            return true;
        }

        /// <summary>
        /// Tells the AI that White Walker heroes can recruit nothing when the game's estimate is
        /// below 6. For example, 5 becomes 0, while 6 or more is left as it is.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(AiVisitSettlementBehavior), "ApproximateNumberOfVolunteersCanBeRecruitedFromSettlement")]
        static void patch8(ref int __result, Hero hero, Settlement settlement)
        {
            if (hero.MapFaction is Clan clan && clan.IsWhiteWalker() && __result < 6)
            {
                __result = 0;
            }
        }

        /// <summary>
        /// Replaces companion spawning entirely, since it always returns false. The cap is 60% of
        /// all towns: with 50 towns, spawning stops once 30 companion templates are alive.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(CompanionsCampaignBehavior), "TrySpawnNewCompanion")]
        static bool patch9(CompanionsCampaignBehavior __instance)
        {
            var aliveCompanionTemplates = AccessTools.Field(__instance.GetType(), "_aliveCompanionTemplates")
                .GetValue(__instance) as HashSet<CharacterObject>;
            float wanderersTarget = Town.AllTowns.Count * 0.6f;
            if (aliveCompanionTemplates.Count >= wanderersTarget)
            {
                return false;
            }

            // Candidate towns are not where the main hero currently is, not of White Walker
            // culture, and not under siege. They must also hold no wanderer without a companion
            // owner, which AllQ checks across every hero without a party. If no town matches,
            // nothing spawns this time.
            Settlement settlement = Town.AllTowns
                .GetRandomElementWithPredicate(x => x.Settlement != Hero.MainHero.CurrentSettlement &&
                                                    x.Culture != ROTClans.WhiteWalkers.Culture &&
                                                    x.Settlement.SiegeEvent == null &&
                                                    x.Settlement.HeroesWithoutParty.AllQ(y =>
                                                        !y.IsWanderer || y.CompanionOf != null))?.Settlement;
            if (settlement != null)
            {
                // The game's own private creation method is called so the new wanderer is set up
                // exactly as in vanilla.
                AccessTools.Method(typeof(CompanionsCampaignBehavior), "CreateCompanionAndAddToSettlement").Invoke(
                    __instance, new object[] {settlement});
            }

            return false;
        }

        /// <summary>
        /// Replaces the wanderer swap and never runs the original. The swap only uses towns not of
        /// White Walker culture, and is skipped when fewer than 30 such towns exist.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(CompanionsCampaignBehavior), "SwapCompanions")]
        static bool patch10()
        {
            var towns = Town.AllTowns.Where(t => t.Culture != ROTClans.WhiteWalkers.Culture).ToMBList();
            if (towns.Count < 30)
            {
                return false;
            }

            // The list is split into two halves. A wanderer from a random town in the first half
            // moves to a random town in the second half, and that town's wanderer moves back. For
            // example, 31 towns give halfCount = 15 and an offset of 0.
            int halfCount = towns.Count / 2;
            int offset = MBRandom.RandomInt(towns.Count % 2);
            var first = towns[offset + MBRandom.RandomInt(halfCount)];
            Hero hero = first.Settlement.HeroesWithoutParty
                .Where(x => x.IsWanderer && x.CompanionOf == null).GetRandomElementInefficiently();
            // With j = 1 the loop body runs once. It moves hero into the second-half town and
            // hands that town's free wanderer back through hero, which the final step places in
            // the first town. Either wanderer may be null, in which case that move does not
            // happen.
            for (int j = 1; j < 2; j++)
            {
                var town = towns[j * halfCount + offset + MBRandom.RandomInt(halfCount)];
                var townWanderers = town.Settlement.HeroesWithoutParty
                    .Where((Hero x) => x.IsWanderer && x.CompanionOf == null);
                Hero otherWanderer = null;
                if (townWanderers.Any())
                {
                    otherWanderer = townWanderers.GetRandomElementInefficiently();
                    LeaveSettlementAction.ApplyForCharacterOnly(otherWanderer);
                }

                if (hero != null)
                {
                    EnterSettlementAction.ApplyForCharacterOnly(hero, town.Settlement);
                }

                hero = otherWanderer;
            }

            if (hero != null)
            {
                EnterSettlementAction.ApplyForCharacterOnly(hero, first.Settlement);
            }

            return false;
        }

        /// <summary>
        /// Prisoners held by a White Walker clan are never offered for ransom. A null captor clan
        /// leaves vanilla behavior in place.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(RansomOfferCampaignBehavior), "ConsiderRansomPrisoner")]
        static bool patch11(RansomOfferCampaignBehavior __instance, Hero hero)
        {
            if (_getCaptorClanOfPrisoner == null) _getCaptorClanOfPrisoner = AccessTools.Method(__instance.GetType(), "GetCaptorClanOfPrisoner");
            Clan clan = (Clan) _getCaptorClanOfPrisoner.Invoke(__instance, new object[] {hero});
            if (clan != null && clan.IsWhiteWalker())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When the player belongs to a White Walker clan and executes someone, the victim is
        /// raised instead: race 2 for women and 1 for men, White Walker culture, released, moved
        /// into the player's clan, active, without a spouse, and added to the main party. Any other
        /// executer gets the normal execution.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(KillCharacterAction), "ApplyByExecution")]
        static bool patch11(Hero victim, Hero executer, bool showNotification, bool isForced)
        {
            if (!(executer == Hero.MainHero && Clan.PlayerClan.IsWhiteWalker()))
            {
                return true;
            }

            victim.CharacterObject.Race = victim.IsFemale ? 2 : 1;
            victim.Culture = ROTClans.WhiteWalkers.Culture;
            EndCaptivityAction.ApplyByReleasedByChoice(victim, null);
            victim.Clan = Hero.MainHero.Clan;
            victim.ChangeState(Hero.CharacterStates.Active);
            victim.Spouse = null;
            ROT.SubModule.Recruiter.ClearLordCache(victim);
            AddHeroToPartyAction.Apply(victim, MobileParty.MainParty, true);
            return false;
        }

        /// <summary>
        /// A relation change is applied only when both heroes are on the same side, counting White
        /// Walkers and wights together. For example, a wight and an ordinary lord never gain or
        /// lose relation with each other.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(ChangeRelationAction), "ApplyInternal")]
        static bool patch12(Hero originalHero, Hero originalGainedRelationWith, int relationChange,
            bool showQuickNotification, ChangeRelationAction.ChangeRelationDetail detail)
        {
            bool firstHeroIsWhiteWalker = originalHero.IsWhiteWalker() || originalHero.IsWight();
            bool secondHeroIsWhiteWalker = originalGainedRelationWith.IsWhiteWalker() || originalGainedRelationWith.IsWight();
            return firstHeroIsWhiteWalker == secondHeroIsWhiteWalker;
        }

        /// <summary>
        /// Pulls an AI movement target back to the party's own position, so the party holds
        /// instead. For parties whose faction is at war with Castle Black's owner, this happens
        /// when they are within one average fortification distance of Castle Black on the Y axis
        /// and the target lies on the other side of the Wall.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(MobilePartyAi), "GetAccessibleTargetPointInDirection")]
        static void patch13(ref Vec2 targetPoint, Vec2 direction, float distance, Vec2 alternativePosition,
            int neededTriesForAlternative, float rotationChangeLimitAddition, MobileParty ____mobileParty)
        {
            if (FactionManager.IsAtWarAgainstFaction(ROTSettlements.CastleBlack.MapFaction, ____mobileParty.MapFaction) && Math.Abs(____mobileParty.Position2D.Y - ROTSettlements.CastleBlack.Position2D.Y) < Campaign.AverageDistanceBetweenTwoFortifications)
            {
                if (____mobileParty.Position2D.IsBeyondTheWall() != targetPoint.IsBeyondTheWall())
                {
                    targetPoint = ____mobileParty.Position2D;
                    return;
                }
            }

            // The remaining checks apply only to the White Walker faction. Its parties also hold
            // when the target is on another island of the navigation mesh or on fording terrain.
            if (____mobileParty.MapFaction != ROTClans.WhiteWalkers)
            {
                return;
            }

            if (!Campaign.Current.MapSceneWrapper.AreFacesOnSameIsland(
                    Campaign.Current.MapSceneWrapper.GetFaceIndex(____mobileParty.Position2D),
                    Campaign.Current.MapSceneWrapper.GetFaceIndex(targetPoint), false))
            {
                targetPoint = ____mobileParty.Position2D;
            }

            if (Campaign.Current.MapSceneWrapper.GetTerrainTypeAtPosition(targetPoint) == TerrainType.Fording)
            {
                targetPoint = ____mobileParty.Position2D;
            }
        }

        /// <summary>
        /// Volunteer recruiting appears only when the settlement owner and the player are both
        /// White Walker or both not.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerTownVisitCampaignBehavior), "game_menu_recruit_volunteers_on_condition")]
        static bool patch14(MenuCallbackArgs args)
        {
            return Settlement.CurrentSettlement.OwnerClan.IsWhiteWalker() == Clan.PlayerClan.IsWhiteWalker();
        }

        /// <summary>
        /// The same side rule as the recruit menu, applied to forcing volunteers from a village.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(VillageHostileActionCampaignBehavior), "game_menu_village_hostile_action_force_volunteers_condition")]
        static bool patch15(MenuCallbackArgs args)
        {
            return Settlement.CurrentSettlement.OwnerClan.IsWhiteWalker() == Clan.PlayerClan.IsWhiteWalker();
        }

        /// <summary>
        /// Settlements owned by a White Walker clan never report starving.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Settlement), "IsStarving", MethodType.Getter)]
        static void patch16(ref bool __result, Settlement __instance)
        {
            if (__instance.OwnerClan.IsWhiteWalker())
            {
                __result = false;
            }
        }

        /// <summary>
        /// The prefix edits isHidden before the constructor stores it. Race 1 agents are hidden in
        /// settlements with a non-White Walker owner. If there is no current settlement or owner,
        /// the ?. chain yields null rather than false, so the agent stays visible.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(LocationCharacter), MethodType.Constructor, typeof(AgentData), typeof(LocationCharacter.AddBehaviorsDelegate), typeof(string), typeof(bool), typeof(LocationCharacter.CharacterRelations), typeof(string), typeof(bool), typeof(bool), typeof(ItemObject), typeof(bool), typeof(bool), typeof(bool))]
        static void patch17(AgentData agentData, LocationCharacter.AddBehaviorsDelegate addBehaviorsDelegate,
            string spawnTag, bool fixedLocation, LocationCharacter.CharacterRelations characterRelation,
            string actionSetCode, bool useCivilianEquipment, bool isFixedCharacter,
            ItemObject specialItem, ref bool isHidden, bool isVisualTracked,
            bool overrideBodyProperties)
        {
            if (agentData?.AgentCharacter == null || agentData.AgentCharacter.Race != 1)
            {
                return;
            }

            if (Settlement.CurrentSettlement?.OwnerClan?.IsWhiteWalker() == false)
            {
                isHidden = true;
            }
        }

        /// <summary>
        /// Encyclopedia friend and enemy lists leave out any pair split across the White Walker
        /// side, using the same side test as patch12.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(EncyclopediaHeroPageVM), "IsFriend")]
        static void patch18(ref bool __result, Hero h1, Hero h2)
        {
            bool firstHeroIsWhiteWalker = h1.IsWhiteWalker() || h1.IsWight();
            bool secondHeroIsWhiteWalker = h2.IsWhiteWalker() || h2.IsWight();
            if (firstHeroIsWhiteWalker != secondHeroIsWhiteWalker)
            {
                __result = false;
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(EncyclopediaHeroPageVM), "IsEnemy")]
        static void patch19(ref bool __result, Hero h1, Hero h2)
        {
            bool firstHeroIsWhiteWalker = h1.IsWhiteWalker() || h1.IsWight();
            bool secondHeroIsWhiteWalker = h2.IsWhiteWalker() || h2.IsWight();
            if (firstHeroIsWhiteWalker != secondHeroIsWhiteWalker)
            {
                __result = false;
            }
        }

        /// <summary>
        /// Handles one captured hero per call, taking the last one in the list. The first call
        /// fills the list by moving every hero out of the main party's share of prisoners. If the
        /// player or that hero is White Walker, the hero is taken prisoner directly and the state
        /// is marked handled. Otherwise the vanilla step runs for that hero.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerEncounter), "DoCaptureHeroes")]
        static bool patch20(PlayerEncounter __instance, MapEvent ____mapEvent, ref List<TroopRosterElement> ____capturedHeroes, ref bool ____stateHandled)
        {
            var mainPartyRoster = AccessTools.Method(typeof(MapEvent), "GetPrisonerRosterReceivingLootShare")
                .Invoke(____mapEvent, new object[] {PartyBase.MainParty}) as TroopRoster;
            if (____capturedHeroes == null)
            {
                ____capturedHeroes = mainPartyRoster.RemoveIf((TroopRosterElement lordElement) =>
                    lordElement.Character.IsHero).ToList<TroopRosterElement>();
            }

            if (____capturedHeroes.Count > 0)
            {
                var capturedHero = ____capturedHeroes[____capturedHeroes.Count - 1];
                if (Hero.MainHero.IsWhiteWalker() || (capturedHero.Character.HeroObject?.IsWhiteWalker() ?? false))
                {
                    TakePrisonerAction.Apply(PartyBase.MainParty, capturedHero.Character.HeroObject);
                    ____capturedHeroes.RemoveRange(____capturedHeroes.Count - 1, 1);
                    ____stateHandled = true;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Once the list is empty, the encounter moves on to the freeing step through the
                // private EncounterState setter.
                AccessTools.Property(typeof(PlayerEncounter), "EncounterState")
                    .SetValue(__instance, PlayerEncounterState.FreeHeroes);
            }

            return false;
        }

        /// <summary>
        /// For White Walker players, heroes who helped in the battle are released with no choice
        /// offered, and the encounter goes straight to capturing heroes. Entries that are not
        /// heroes are dropped, and a null list is treated as empty.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerEncounter), "DoPlayerVictory")]
        static bool patch21(ref PlayerEncounterState ____mapEventState, List<TroopRosterElement> ____helpedHeroes)
        {
            if (!Hero.MainHero.IsWhiteWalker())
            {
                return true;
            }

            ((____helpedHeroes ?? new List<TroopRosterElement>())).Concat(new List<TroopRosterElement>())
                .ToList()
                .ConvertAll<Hero>((h) => ((h.Character?.HeroObject != null && h.Character.IsHero) ? h.Character.HeroObject : null))
                .Where((Hero h) => h != null)
                .ToList()
                .ForEach((h) => EndCaptivityAction.ApplyByReleasedAfterBattle(h));
            ____mapEventState = PlayerEncounterState.CaptureHeroes;
            return false;
        }

        /// <summary>
        /// Same release as patch21, for heroes freed from the beaten side; the encounter then
        /// continues to looting.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlayerEncounter), "DoFreeHeroes")]
        static bool patch22(ref PlayerEncounterState ____mapEventState, List<TroopRosterElement> ____freedHeroes)
        {
            if (!Hero.MainHero.IsWhiteWalker())
            {
                return true;
            }

            ((____freedHeroes ?? new List<TroopRosterElement>())).Concat(new List<TroopRosterElement>())
                .ToList()
                .ConvertAll<Hero>((h) => ((h.Character?.HeroObject != null && h.Character.IsHero) ? h.Character.HeroObject : null))
                .Where((Hero h) => h != null)
                .ToList()
                .ForEach((h) => EndCaptivityAction.ApplyByReleasedAfterBattle(h));
            ____mapEventState = PlayerEncounterState.LootParty;
            return false;
        }

        /// <summary>
        /// Vassal and mercenary offers are not generated daily while the main hero is missing, a
        /// wight or a White Walker.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(VassalAndMercenaryOfferCampaignBehavior), "DailyTick")]
        static bool patch23()
        {
            return Hero.MainHero != null && !Hero.MainHero.IsWight() && !Hero.MainHero.IsWhiteWalker();
        }

        /// <summary>
        /// Moves White Walker and wight heroes only to White Walker-owned settlements. If the
        /// vanilla pick is not one, the first such fortification in Settlement.All is used, or
        /// Thenn when none exists.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(HeroSpawnCampaignBehavior), "FindASuitableSettlementToTeleportForHero")]
        static void patch24(ref Settlement __result, Hero hero, float minimumScore)
        {
            if (!hero.IsWight() && !hero.IsWhiteWalker())
            {
                return;
            }

            if (__result?.OwnerClan?.IsWhiteWalker() == true)
            {
                return;
            }

            __result = Settlement.All
                .Where(s => s.IsFortification && s.OwnerClan?.IsWhiteWalker() == true).FirstOrDefault();
            if (__result == null) __result = ROTSettlements.Thenn;
        }

        /// <summary>
        /// Null heroes, wights and White Walkers never join tournaments.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(FightTournamentGame), "CanNpcJoinTournament")]
        static void patch25(ref bool __result, Hero hero, MBList<CharacterObject> participantCharacters,
            bool considerSkills)
        {
            if (hero != null && !hero.IsWight() && !hero.IsWhiteWalker())
            {
                return;
            }

            __result = false;
        }

        /// <summary>
        /// White Walker heroes get a simulation score of 0. Wights are not included in this check.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(TournamentCampaignBehavior), "GetTournamentSimulationScore")]
        static void patch26(ref float __result, Hero hero)
        {
            if (hero != null && hero.IsWhiteWalker())
            {
                __result = 0;
            }
        }
    }
}
