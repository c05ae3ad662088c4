/*
 * Each test changes campaign state directly, runs console-style commands through Play, and reads
 * the printed output or live objects to see whether a patched host rule behaves the module's way.
 * Helpers such as Play, Figure, Line, Enlist, WithSetting and Settings come from the base classes
 * and the imported ModelTests. Tests that change shared process state restore it in a finally
 * block: the current campaign in one test and the music setting in another. Several tests reach
 * private host fields through Traverse or AccessTools. This lets them check results that the
 * console output does not print.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HarmonyLib;
using psai.net;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.BarterSystem.Barterables;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Issues;
using TaleWorlds.CampaignSystem.Map;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.ViewModelCollection.Party;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.Source.Missions;
using TaleWorlds.ObjectSystem;
using Xunit;
using static ROT.Tests.ModelTests;

namespace ROT.Tests
{
    // The host rules the module's Harmony patches change (src/HarmonyPatches), seen where the host calls them.
    public class PatchTests : CampaignTest
    {
        [Fact]
        public void ATownLosesALoyaltyForLowSecurityAndOneForAForeignOwnerAndRebelsOnlyAt15()
        {
            // Gifting Winterfell to lord_4_1 and setting a low security gives the town both
            // loyalty penalties at once.
            Settlement winterfell = Settlement.Find("town_B2");
            ChangeOwnerOfSettlementAction.ApplyByGift(winterfell, Hero.Find("lord_4_1"));
            winterfell.Town.Security = 10f;
            winterfell.Town.Loyalty = 19f;
            // One day takes loyalty from 19 to 17, one point for each penalty. No rebellion is
            // reported yet; the next day's drop of two brings it to 15, and the rebellion message
            // appears then.
            string output = Play("days 1", "show settlement town_B2");
            Assert.Equal("17", Figure(output, "loyalty:"));
            Assert.DoesNotContain("rebellious state", output);
            Assert.Contains("[settlement] Winterfell is in a rebellious state", Play("days 1"));
        }

        [Fact]
        public void AVillageBoundToNoTownOrCastleKeepsItsHearths()
        {
            // Binding the village to a hideout leaves it tied to neither a town nor a castle.
            Settlement.Find("village_wolfswood").Village.Bound = Settlement.Find("hideout_forest_1");
            string output = Play("days 1", "show settlement village_wolfswood", "show settlement village_B2_1");
            // The matches come in command order. The unbound village reads 200 and village_B2_1
            // reads 201 after the same day, so only the normally bound village changed.
            Assert.Equal(new[] { "200", "201" }, Regex.Matches(output, @"hearths: (\d+)").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void TheRulingClanKeepsTheCrownAndEnemiesAreFearedForDevouringTheRealm()
        {
            // Installing ROTclan_1 as vlandia's rulers and then killing ROTlord_1 forces a
            // succession. The pattern leaves the first name open but requires the Baratheon text
            // in the choice.
            ChangeRulingClanAction.Apply(Kingdom.Find("vlandia"), Clan.Find("ROTclan_1"));
            Assert.Matches(@"\[kingdom\] Westerlands chooses .+ of Baratheon Joffrey to rule", Play("kill ROTlord_1", "days 1"));
            // Battania's war score against Westerlands is a fixed -1000, shown with the module's
            // reason text.
            Assert.Contains("war on Westerlands: score -1000 (The Westerlands will devour all of Westeros and Essos if we do not stop them.)", Play("show faction battania"));
        }

        [Fact]
        public void ClansWithNoKingdomJoinOneVassalsWithAFiefNeverDefectAndTheWhiteWalkersStayApart()
        {
            Hero tywin = Hero.Find("lord_4_1");
            // Both heroes get the same relation of 50 with lord_4_1. Only Dustin is reported
            // defecting, while clan_battania_5 must still belong to battania after the same day.
            Hero.Find("lord_of_ROTclan_7").SetPersonalRelation(tywin, 50);
            Hero.Find("lord_5_20").SetPersonalRelation(tywin, 50);
            Assert.Contains("[barter] Dustin defects to Westerlands", Play("days 1"));
            Assert.Equal("battania", Clan.Find("clan_battania_5").Kingdom.StringId);
            Clan pono = Clan.Find("clan_khuzait_1"), walkers = Clan.Find("ROTclan_126");
            // Each clause must be false: the clan_khuzait_1 clan must still exist and hold a
            // kingdom, and ROTclan_126 must still exist with no kingdom.
            Assert.False(pono.IsEliminated || pono.Kingdom == null);
            Assert.False(walkers.IsEliminated || walkers.Kingdom != null);
        }

        [Fact]
        public void AMinorFactionsUniqueLeaderIsSpawnedUnderItsOwnNameAndAgeAndNeverAgain()
        {
            Clan sellswords = Clan.Find("ROTclan_sellswords");
            Hero unique = sellswords.Heroes.Single(h => h.Name.ToString() == "Ser Unique Sellsword");
            // Age is cast to int, so any fraction of a year after 38 still passes.
            Assert.True(unique.IsMinorFactionHero && (int)unique.Age == 38);
            Assert.Contains(sellswords.Heroes, h => h.Name.ToString() == "Sellsword Lieutenant");
            // After the unique leader is killed, three daily ticks give the spawner chances to
            // bring a hero of that name back; none may be alive.
            Play("kill " + unique.StringId, "days 3");
            Assert.DoesNotContain(sellswords.Heroes, h => h.IsAlive && h.Name.ToString() == "Ser Unique Sellsword");
        }

        private class DailySpawnMinorFactionsModel : DefaultMinorFactionsModel
        {
            /// <summary>
            /// A chance of 1 makes every daily spawn roll succeed, so only the module's rule can
            /// stop a new hero.
            /// </summary>
            public override float DailyMinorFactionHeroSpawnChance => 1f;
        }

        [Fact]
        public void AMinorFactionOfUniqueLeadersOnlyGetsNoNewHeroOnTheDailyRoll()
        {
            Clan sellswords = Clan.Find("ROTclan_sellswords");
            // With the lieutenant template gone, only unique leaders remain as templates. The
            // forced-chance model is then added to the private _models list through Traverse, so
            // the daily roll uses it.
            sellswords.MinorFactionCharacterTemplates.RemoveAll(t => t.StringId == "sellsword_lieutenant");
            ((List<GameModel>)Traverse.Create(Campaign.Current.Models).Field("_models").GetValue()).Add(new DailySpawnMinorFactionsModel());
            int heroes = sellswords.Heroes.Count;
            Play("days 1");
            Assert.Equal(heroes, sellswords.Heroes.Count);
        }

        [Fact]
        public void TheArenaPrizeIsDrawnThoughARewardItemIsNotLoaded()
        {
            // Changing the item's StringId makes a lookup by its usual id find nothing. The
            // tournament must still report a prize, here Ice.
            MBObjectManager.Instance.GetObject<ItemObject>("thenn_scale_armor").StringId = "thenn_scale_armor_unloaded";
            Assert.Equal("Ice", Line(Play("show settlement town_B2"), "tournament prize:"));
        }

        [Fact]
        public void WhileEnlistedThePlayerTakesItsRoleInTheLordsPartyUnderTheLordsBannerAsEnlistedSoldiers()
        {
            Enlist("lord_5_1");
            // The player's role is set on the static EnlistmentBehavior field through Traverse, so
            // the lord's roles line must show the player as scout.
            Traverse.Create(AccessTools.Field(typeof(SubModule), "EnlistmentBehavior").GetValue(null)).Field("PartyRole").SetValue(SkillEffect.PerkRole.Scout);
            // The first 33 characters, "scout Player, " (14) plus "engineer Robb Stark" (19),
            // cover the first two roles and cut off whatever follows.
            Assert.Equal("scout Player, engineer Robb Stark", Line(Play("show party party_lord_5_1"), "roles:").Substring(0, 33));
            Assert.Contains("Enlisted Soldiers [player_party]", Play("show party main"));
            // Same checks reference identity: the player clan's banner must be the lord's clan
            // banner object itself.
            Assert.Same(Hero.Find("lord_5_1").ClanBanner, Clan.PlayerClan.Banner);
        }

        [Fact]
        public void TheEnlistedPlayersTroopsForTheLordsHallAreChosenFromEveryPartyOfHisSide()
        {
            Enlist("lord_5_3");
            string hall = Play("siege lord_5_3 town_S7", "enter town_S7", "battle town_S7 lord_5_3", "endbattle win");
            // The total is the lord's own roster count plus one. Twenty troops are picked from
            // that pool, and no menu is left open once the battle ends.
            Assert.Contains("[troop selection] 20 of " + (Hero.Find("lord_5_3").PartyBelongedTo.MemberRoster.TotalManCount + 1) + " troops chosen", hall);
            Assert.Null(Campaign.Current.CurrentMenuContext);
        }

        [Fact]
        public void APlayerBeatenByTheDeadIsNotHeldPrisoner()
        {
            // The host still shows the taken_prisoner menu, but the hero stays active, the party
            // is down to a single man and no menu remains open.
            Assert.Contains("[menu taken_prisoner]", Play("battle party_lord_of_ROTclan_126", "endbattle lose"));
            Assert.True(Hero.MainHero.IsActive);
            Assert.Equal(1, MobileParty.MainParty.MemberRoster.TotalManCount);
            Assert.Null(Campaign.Current.CurrentMenuContext);
        }

        [Fact]
        public void SeaBattlesAreFoughtOnTheSeaSceneWithoutHorses()
        {
            // Only the first constructor argument is set; the map patch alone picks the scene.
            var sea = new MapPatchData(239, 0f, 0f);
            Assert.Equal("scn_generic_seabattle", PlayerEncounter.GetBattleSceneForMapPatch(sea));
            // With NavalCombat off, the same patch falls back to the terrain scene
            // battle_terrain_sea.
            Assert.Equal("battle_terrain_sea", WithSetting("NavalCombat", false, () => PlayerEncounter.GetBattleSceneForMapPatch(sea)));
            Assert.Contains("(mount", Play("mission battle_terrain_a lord_4_1", "agents", "endmission"));
            // An agent listing with "(mount" marks a mounted agent; the land battle must have one
            // and the sea battle none.
            Assert.DoesNotContain("(mount", Play("mission scn_generic_seabattle lord_4_1", "agents"));
        }

        [Fact]
        public void AModuleSceneOpenedOutsideACampaignIsLitAtNoon()
        {
            Campaign campaign = Campaign.Current;
            // Campaign.Current is cleared so the mission is built as if no campaign were running.
            // The finally block puts it back, so later tests still see a campaign.
            Campaign.Current = null;
            try
            {
                // The red wedding scene is created directly and must come with time of day 12.
                Assert.Equal(12, new Mission(new MissionInitializerRecord("ROT_red_wedding"), null).InitializerRecord.AtmosphereOnCampaign.TimeInfo.TimeOfDay);
            }
            finally
            {
                Campaign.Current = campaign;
            }
        }

        [Fact]
        public void KingsLandingAndDorneHaveTheirLoadingScreensAndTheModulesSoundtrackPlaysUnlessNativeMusicIsChosen()
        {
            // town_EW4 is walked and left first so that entering town_A1 afterwards shows its own
            // loading screen.
            Assert.Contains("[loading] ui_loading_15", Play("enter town_EW4", "walk", "endmission", "leave"));
            Assert.Contains("[loading] ui_loading_14", Play("enter town_A1", "walk"));
            Assert.EndsWith("ROT-Content/music/soundtrack.xml", PsaiCore.Instance.SoundtrackPath);
            Assert.Equal(401, PsaiCore.Instance.MenuThemeId);
            // ROTMusicTracks is read by reflection from the settings object, and its SelectedIndex
            // is changed through Traverse.
            object tracks = AccessTools.Property(Settings.GetType(), "ROTMusicTracks").GetValue(Settings);
            try
            {
                Traverse.Create(tracks).Property("SelectedIndex").SetValue(1);
                // The music manager is reinitialised after each change, because the soundtrack
                // path is only checked after initialisation.
                MBMusicManager.Current.Initialize();
                Assert.EndsWith("ROT-Content/music/soundtrack2.xml", PsaiCore.Instance.SoundtrackPath);
                Traverse.Create(tracks).Property("SelectedIndex").SetValue(2);
                MBMusicManager.Current.Initialize();
                // Index 2 leaves the path where index 1 put it.
                Assert.EndsWith("ROT-Content/music/soundtrack2.xml", PsaiCore.Instance.SoundtrackPath);
            }
            finally
            {
                // Index 0 and a fresh initialise restore the module soundtrack for the tests that
                // follow.
                Traverse.Create(tracks).Property("SelectedIndex").SetValue(0);
                MBMusicManager.Current.Initialize();
            }
        }

        [Fact]
        public void TheGangLeadersIssueIsOnlyLookedForInTownsAndTheBarterOfAClanlessHeroIsSkipped()
        {
            Play("days 1");
            // After one day the behaviour's private _issueGivers set must include the town's first
            // notable but not the village's.
            var givers = Traverse.Create(Campaign.Current.GetCampaignBehavior<GangLeaderNeedsToOffloadStolenGoodsIssueBehavior>()).Field<HashSet<Hero>>("_issueGivers").Value;
            Assert.Contains(Settlement.Find("town_B2").Notables.First(), givers);
            Assert.DoesNotContain(Settlement.Find("village_B2_1").Notables.First(), givers);
            // There is no assert: Apply on a town notable's barter, with a null second argument,
            // only has to finish without throwing.
            new LeaveKingdomAsClanBarterable(Settlement.Find("town_B2").Notables.First(), null).Apply();
        }

        [Fact]
        public void AnUpgradeThatNeedsAMountStaysUnavailableWhenItsViewRefreshesWithOnlyDragons()
        {
            // The two squires have an upgrade that needs a mount. The only mount given is a young
            // dragon, and the party screen is opened so the view models exist.
            MobileParty.MainParty.MemberRoster.AddToCounts(MBObjectManager.Instance.GetObject<CharacterObject>("rot_squire"), 2);
            Play("give rot_young_dragon", "party");
            UpgradeTargetVM upgrade = PartyScreenManager.PartyVM.MainPartyTroops.Single(t => t.Character.StringId == "rot_squire").Upgrades[0];
            // Refreshing the view recomputes availability, and the upgrade must still be
            // unavailable.
            upgrade.Refresh(true);
            Assert.False(upgrade.IsAvailable);
        }

        [Fact]
        public void OnPatrolTheEnlistedLordEngagesAWeakerEnemyNearbyAndAWalkerPartyHoldsRatherThanHeadOntoAFord()
        {
            Enlist("lord_5_3");
            // Twenty levies make lord_5_3's party the stronger one before the two lords are
            // brought through town_B5 to meet.
            Hero.Find("lord_5_3").PartyBelongedTo.MemberRoster.AddToCounts(MBObjectManager.Instance.GetObject<CharacterObject>("levy"), 20);
            string engaged = Play("enter town_B5 lord_5_3", "leave lord_5_3", "enter town_B5 lord_2_3", "leave lord_2_3", "wait 1", "show party lord_5_3");
            Assert.Contains("order EngageParty Mance Rayder's Party", engaged);
            Assert.Contains("Currently Engaging Mance Rayder's Party", engaged);
            // All beyond the Wall the Walkers', the invasion starts and their parties may stay south of it.
            ChangeOwnerOfSettlementAction.ApplyByGift(Settlement.Find("town_S7"), Hero.Find("white_walker_1"));
            ChangeOwnerOfSettlementAction.ApplyByGift(Settlement.Find("town_V2"), Hero.Find("white_walker_1"));
            // Once the walkers hold both settlements, their lord is sent through ROT_castle19 and
            // must patrol around Riverrun instead of entering the ford.
            Assert.Contains("order PatrolAroundPoint Riverrun, heading to (425, 625)", Play("days 1", "enter ROT_castle19 lord_of_ROTclan_126", "leave lord_of_ROTclan_126", "wait 1", "show party lord_of_ROTclan_126"));
        }

        [Fact]
        public void OnAFordPartiesSailSilentlyAtTheWaterLevelAsBoatsOfTheirSizeAndACaravanBattleThereSetsNoCaravanUp()
        {
            string output = Play("enter town_V2", "leave", "siege party_lord_4_14 town_V2", "wait 1", "show party main", "show party party_lord_4_14", "show party caravan_1");
            // A speed of 7 is the base 5 raised by the 0.4 sailing share (5 × 1.4 = 7), for both
            // parties on the ford. The caravan on the plain stays at its base 5 with no sailing
            // part.
            Assert.Equal(new[] { "7, Base 5, Sailing 0.4", "7, Base 5, Sailing 0.4", "5, Base 5" }, Regex.Matches(output, @"speed: ([^\r\n]*)").Cast<Match>().Select(m => m.Groups[1].Value));
            // The main party is drawn as boat_sail_on and the lord's party as rot_boat1, both at
            // the water level with no steps, while the caravan is drawn as troops with steps
            // heard.
            Assert.Contains("on the map: Fording terrain, height 0 (water level 0), drawn as boat_sail_on, no steps", output);
            Assert.Contains("on the map: Fording terrain, height 0 (water level 0), drawn as rot_boat1, no steps", output);
            Assert.Contains("on the map: Plain terrain, height 0 (water level 0), drawn as troops, steps heard", output);
            Play("battle caravan_1", "option attack");
            // After attacking the caravan on the ford, the caravan mission handler must report
            // that it spawned no caravan. The mission is then ended.
            Assert.False(Mission.Current.GetMissionBehavior<CaravanBattleMissionHandler>().CaravanSpawned);
            Play("endmission");
        }
    }
}
