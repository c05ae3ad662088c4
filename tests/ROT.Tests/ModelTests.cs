/*
 * Checks the module's game models through the figures the host prints for show commands, and by
 * calling models such as MarriageModel and SettlementAccessModel directly. Line and Figure pick
 * the value after a label out of that printed text. WithSetting changes one module setting around
 * a body and restores it, and Enlist calls the module's enlistment behaviour by reflection. These
 * helpers are internal, so other test classes in the assembly can call them too.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Engine;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace ROT.Tests
{
    // The module's game models (src/Models), seen in the figures the host computes through them.
    public class ModelTests : CampaignTest
    {
        // The rest of the line after the label in what the launcher printed.
        internal static string Line(string output, string label)
        {
            // Takes the first match only. An optional space after the label is skipped and the
            // rest of the line is captured: for "size limit: 350, ..." and the label "size
            // limit:", it returns "350, ...". A missing label gives an empty string.
            return Regex.Match(output, Regex.Escape(label) + @" ?([^\r\n]*)").Groups[1].Value;
        }

        // The figure after the label, up to the next comma.
        internal static string Figure(string output, string label)
        {
            // Split always yields at least one part, so an empty line gives an empty figure and
            // "350, ..." gives "350".
            return Line(output, label).Split(',')[0];
        }

        // The module's settings object (ROTSettingsMCM).
        internal static object Settings => AccessTools.Property(AccessTools.TypeByName("ROT.ROTSettingsMCM"), "Instance").GetValue(null);

        // Runs the body with one of the module's settings changed, then puts the setting back.
        internal static T WithSetting<T>(string name, object value, Func<T> body)
        {
            PropertyInfo property = AccessTools.Property(Settings.GetType(), name);
            // The old value is kept, so nested calls restore the settings in reverse order.
            object before = property.GetValue(Settings);
            property.SetValue(Settings, value);
            try
            {
                // The body's result must be computed inside it, while the changed setting is in
                // force; the finally block restores the old value even when the body throws.
                return body();
            }
            finally
            {
                property.SetValue(Settings, before);
            }
        }

        // The module's own enlistment, as the lord's dialog ends in it.
        internal static void Enlist(string heroId)
        {
            // Invokes the behaviour's Enlist method with the hero and false through Traverse;
            // GetValue runs the call.
            Traverse.Create(AccessTools.Field(typeof(SubModule), "EnlistmentBehavior").GetValue(null)).Method("Enlist", Hero.Find(heroId), false).GetValue();
        }

        private static CharacterObject Troop(string id)
        {
            return MBObjectManager.Instance.GetObject<CharacterObject>(id);
        }

        [Fact]
        public void ModelsChangeTheFiguresTheHostComputes()
        {
            string nightKing = Play("show party party_lord_of_ROTclan_126");
            // The Night King's party has a size limit of 350, and it eats nothing.
            Assert.Equal("350", Figure(nightKing, "size limit:"));
            Assert.Contains("daily food: 0 (does not eat)", nightKing);
            string kingsLanding = Play("show settlement town_EW4");
            // The figure after the militia label is King's Landing's daily change of militia.
            Assert.Equal("10", Figure(kingsLanding, "militia: 0, daily change"));
            Assert.Equal("100", Figure(kingsLanding, "food daily change:"));
        }

        [Fact]
        public void WhiteWalkerPartiesGrowByTheDailyHordeBonusAndTheNightKingsBy250More()
        {
            // Two days pass before the three parties are shown.
            string output = Play("days 2", "show party party_white_walker_1", "show party party_lord_of_ROTclan_126", "show party party_lord_5_1");
            // The three size limits appear in the order the parties were shown. The Night King's
            // 356 is the white walkers' 106 plus 250, and 6 above the 350 read when no days have
            // passed, while Robb's party stays at 100.
            Assert.Equal(new[] { "106", "356", "100" }, Regex.Matches(output, @"size limit: (\d+)").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void WagesChargeWhiteWalkerTroopsTheirTierUnsulliedNothingAndWhiteWalkerPartiesNothing()
        {
            MobileParty.MainParty.MemberRoster.AddToCounts(Troop("angry_wight"), 2);
            MobileParty.MainParty.MemberRoster.AddToCounts(Troop("unsullied"), 3);
            // The player's own wage plus twice the wight's tier; the three Unsullied add nothing.
            Assert.Equal((CharacterObject.PlayerCharacter.TroopWage + 2 * Troop("angry_wight").Tier).ToString(), Figure(Play("show party main"), "daily wage:"));
            Assert.Equal("0", Figure(Play("show party party_white_walker_1"), "daily wage:"));
        }

        [Fact]
        public void MilitiaGrowsInBasesAndDriftwoodHallLosesItUnlessThePlayerHoldsItOrTheSettingIsOff()
        {
            // A base's militia grows by 5 a day, while Driftwood Hall loses 15.
            Assert.Equal("5", Figure(Play("show settlement town_B2"), "daily change"));
            Settlement driftwood = Settlement.Find("ROT_castle48");
            Assert.Equal("-15", Figure(Play("show settlement ROT_castle48"), "daily change"));
            // With debuffedMilitias off, Driftwood Hall grows by 1, the same as when the player
            // owns it.
            Assert.Equal("1", WithSetting("debuffedMilitias", false, () => Figure(Play("show settlement ROT_castle48"), "daily change")));
            ChangeOwnerOfSettlementAction.ApplyByGift(driftwood, Hero.MainHero);
            Assert.Equal("1", Figure(Play("show settlement ROT_castle48"), "daily change"));
        }

        [Fact]
        public void TownsOfTheWhiteWalkersNeitherFeedNorRaiseAGarrison()
        {
            // King's Landing is given to the Night King's clan leader before its figures are read.
            ChangeOwnerOfSettlementAction.ApplyByGift(Settlement.Find("town_EW4"), Hero.Find("lord_of_ROTclan_126"));
            string output = Play("show settlement town_EW4");
            Assert.Equal("0", Figure(output, "garrison daily change:"));
            Assert.Equal("0", Figure(output, "food daily change:"));
        }

        [Fact]
        public void WhiteWalkerPrisonersCanNeverBeRecruited()
        {
            string output = Play("show party party_rot_squires");
            // Wights show a conformity need of 999 and are never recruitable, while the levies in
            // the same party are.
            Assert.Contains("prisoner Angry Wight x2: not recruitable, conformity needed 999", output);
            Assert.Contains("prisoner Levy x3: 3 recruitable", output);
        }

        [Fact]
        public void ADragonInTheInventoryIsNoMountForAnUpgrade()
        {
            // The squires' party lists no upgrade for its Squire, while the mounted squires' party
            // can upgrade one to Rider.
            Assert.DoesNotContain("upgrade Squire", Play("show party party_rot_squires"));
            Assert.Contains("upgrade Squire: Rider", Play("show party party_rot_mounted_squires"));
        }

        [Fact]
        public void DragonRidersAddAHundredToTheirPartysStrengthAndStrikeForTheSettingsDamage()
        {
            // The dragon rider's party shows a strength of 129.
            Assert.Equal("129", Figure(Play("show party party_lord_1_14"), "strength:"));
            // With DragonDamageScaling at 750, one hour of battle is enough to show a strike for
            // that exact amount.
            string battle = WithSetting("DragonDamageScaling", 750, () => Play("battle party_lord_1_14 party_lord_5_1", "wait 1"));
            Assert.Contains("Daenerys Targaryen of Daenerys Targaryen's Party strikes Levy of Robb Stark's Party for 750,", battle);
            // Only the dragon rider strikes for 750; the other side's strikes do not.
            Assert.DoesNotContain("Robb Stark's Party strikes Levy of Daenerys Targaryen's Party for 750", battle);
        }

        [Fact]
        public void OnlyThePlayersKingdomMayProposeWarOnTheWatchTheFreeFolkAndTheProtectedKingdoms()
        {
            Assert.Equal("Nights Watch (The Night's Watch honor all kings and obey none.), Free Folk (The Free Folk do not engage in formal war.), Skagos, Summer Isles, Yi Ti Exiles",
                Line(Play("show faction battania"), "no war may be proposed on:"));
            // Both settings are turned off together through nested calls, which leaves only the
            // three protected kingdoms.
            string settingsOff = WithSetting("NightsWatchMayNotWar", false, () => WithSetting("FreeFolkMayNotWar", false, () => Play("show faction battania")));
            Assert.Equal("Skagos, Summer Isles, Yi Ti Exiles", Line(settingsOff, "no war may be proposed on:"));
            // When the player rules battania, no faction is barred to it.
            Assert.Equal("", Line(Play("join battania rule", "show faction battania"), "no war may be proposed on:"));
        }

        [Fact]
        public void PeaceIsBarredInForcedStorylineWarsAndWithTheWatchsDefendersWhileThePlayerFightsTheWatch()
        {
            // After two days battania is in a storyline war with the Westerlands, and its
            // sovereign refuses peace.
            Assert.Equal("Westerlands (Your sovereign will not entertain peace.)", Line(Play("days 2", "show faction battania"), "no peace may be proposed with:"));
            // A war on the Night's Watch bars peace with the Westerlands for a new reason; the
            // Watch itself is not on the list.
            string barred = Line(Play("join battania rule", "war battania nightswatch", "days 1", "show faction battania"), "no peace may be proposed with:");
            Assert.StartsWith("Westerlands (Your war with the Night's Watch makes peace impossible.), ", barred);
            Assert.DoesNotContain("Nights Watch", barred);
        }

        [Fact]
        public void TheUnmarriableTheUndeadAndTheNightsWatchNeverMarry()
        {
            Hero robb = Hero.Find("lord_5_1");
            Assert.True(robb.CanMarry());
            Assert.False(Hero.Find("lord_1_14").CanMarry());
            Assert.False(Hero.Find("lord_5_3").CanMarry());
            Assert.False(Hero.Find("white_walker_1").CanMarry());
            // Setting Race to 2 alone turns an eligible hero unmarriable.
            robb.CharacterObject.Race = 2;
            Assert.False(robb.CanMarry());
            MarriageModel model = Campaign.Current.Models.MarriageModel;
            Assert.False(model.IsClanSuitableForMarriage(Clan.Find("clan_battania_2")));
            Assert.False(model.IsClanSuitableForMarriage(Clan.Find("ROTclan_126")));
            Assert.True(model.IsClanSuitableForMarriage(Clan.Find("clan_battania_1")));
        }

        [Fact]
        public void CouplesMarryWithin25YearsGreatHousesOnlyAmongThemselvesAtPeaceAndOthersOnlyNearbyOnTheirSideOfTheSea()
        {
            MarriageModel model = Campaign.Current.Models.MarriageModel;
            Hero Lord(string id) => Hero.Find(id);
            bool Suitable(string first, string second) => model.IsCoupleSuitableForMarriage(Lord(first), Lord(second));
            // Moving this lord's age across 65, from 64.9 to 65.1 years, flips the answer, which
            // puts the age limit between those two ages against the other partner.
            Lord("lord_of_ROTclan_5").SetBirthDay(CampaignTime.Now - CampaignTime.Years(64.9f));
            Assert.True(Suitable("lord_of_clan_battania_4", "lord_of_ROTclan_5"));
            Lord("lord_of_ROTclan_5").SetBirthDay(CampaignTime.Now - CampaignTime.Years(65.1f));
            Assert.False(Suitable("lord_of_clan_battania_4", "lord_of_ROTclan_5"));
            // lord_5_1 has no match with lord_of_clan_battania_4, yet he does with lord_1_8.
            Assert.False(Suitable("lord_5_1", "lord_of_clan_battania_4"));
            Assert.True(Suitable("lord_5_1", "lord_1_8"));
            Assert.True(Suitable("lord_of_clan_battania_4", "lord_of_clan_empire_west_5"));
            Assert.False(Suitable("lord_of_clan_battania_4", "lord_of_clan_sturgia_4"));
            Assert.False(Suitable("lord_of_clan_empire_west_6", "lord_of_clan_of_lys"));
            // A war between battania and empire_w ends the match between lord_5_1 and lord_1_8
            // found above.
            Play("war battania empire_w");
            Assert.False(Suitable("lord_5_1", "lord_1_8"));
        }

        [Fact]
        public void ALannisterWhoseClanHoldsNoFortressHasNoMatch()
        {
            // The settlements are copied first, because each gift removes a fief from the list
            // being walked.
            foreach (Settlement fief in Clan.Find("clan_vlandia_1").Settlements.ToList())
            {
                ChangeOwnerOfSettlementAction.ApplyByGift(fief, Hero.Find("lord_1_7"));
            }
            Assert.False(Campaign.Current.Models.MarriageModel.IsCoupleSuitableForMarriage(Hero.Find("lord_4_1"), Hero.Find("lord_1_8")));
        }

        [Fact]
        public void WhileEnlistedTheLordsPartyIsFasterThePlayerEatsNothingAndIsPaidUnlessServingTheFreeFolk()
        {
            Enlist("lord_5_1");
            // The enlisted lord's party shows a speed of 6, and the player's party eats nothing.
            Assert.Equal("6", Figure(Play("show party party_lord_5_1"), "speed:"));
            Assert.Equal("0", Figure(Play("show party main"), "daily food:"));
            // The player is paid one troop's wage a day while enlisted with lord_5_1, and nothing
            // with lord_2_3.
            Assert.Equal(CharacterObject.PlayerCharacter.TroopWage.ToString(), Figure(Play("show faction player_faction"), "daily gold change:"));
            Enlist("lord_2_3");
            Assert.Equal("0", Figure(Play("show faction player_faction"), "daily gold change:"));
        }

        [Fact]
        public void WhileEnlistedThePlayerMayNeitherRecruitNorWaitInATown()
        {
            // Before enlisting, the town menu offers waiting.
            Assert.Contains("town_wait", Play("enter town_B2", "leave"));
            Enlist("lord_5_1");
            string menu = Play("enter town_B2");
            // Enlisted, the player can still leave the town, but can neither recruit nor wait
            // there.
            Assert.Contains("town_leave", menu);
            Assert.DoesNotContain("recruit_volunteers", menu);
            Assert.DoesNotContain("town_wait", menu);
        }

        [Fact]
        public void TheEnlistedPartyIsNotCalledIntoABesiegingArmy()
        {
            Enlist("lord_1_17");
            // An army formed by lord_5_1 to besiege King's Landing takes in lord_5_20's party but
            // leaves out the enlisted party.
            Kingdom.Find("battania").CreateArmy(Hero.Find("lord_5_1"), Settlement.Find("town_EW4"), Army.ArmyTypes.Besieger);
            Army army = Hero.Find("lord_5_1").PartyBelongedTo.Army;
            Assert.Contains(Hero.Find("lord_5_20").PartyBelongedTo, army.Parties);
            Assert.DoesNotContain(Hero.Find("lord_1_17").PartyBelongedTo, army.Parties);
        }

        [Fact]
        public void AWhiteWalkerPlayerMayFoundNoKingdomNorEnterItsEnemiesSettlements()
        {
            // The player's clan culture and race are set to the Night King's, and this alone bars
            // founding a kingdom.
            Clan.PlayerClan.Culture = Clan.Find("ROTclan_126").Culture;
            Hero.MainHero.CharacterObject.Race = 2;
            Assert.Contains("may create a kingdom: no; You cannot create a kingdom.", Play("show faction player_faction"));
            SettlementAccessModel access = Campaign.Current.Models.SettlementAccessModel;
            // Access is read at peace and again after a war is declared: full access before, none
            // after, with hostile faction as the reason.
            access.CanMainHeroEnterSettlement(Settlement.Find("town_B2"), out SettlementAccessModel.AccessDetails peace);
            Play("war player_faction battania");
            access.CanMainHeroEnterSettlement(Settlement.Find("town_B2"), out SettlementAccessModel.AccessDetails war);
            Assert.Equal(SettlementAccessModel.AccessLevel.FullAccess, peace.AccessLevel);
            Assert.Equal(SettlementAccessModel.AccessLevel.NoAccess, war.AccessLevel);
            Assert.Equal(SettlementAccessModel.AccessLimitationReason.HostileFaction, war.AccessLimitationReason);
        }

        [Fact]
        public void PlateSlowsItsWearerLessSoForHeroesAndThePlayerOnlyWithTheSetting()
        {
            // Gear skill requirements are turned off, so the player can wear plate.
            Play("rot.toggle_extra_gear_skill_requirements 0", "equip plate_armor");
            string agents = Play("mission battle_terrain_a plate_knight levy", "agents", "endmission");
            // Each agent line ends with three factors: the player in plate gets 0.95, 0.95 and
            // 0.83, a plate knight 0.83 on all three, and a levy 1.
            Assert.EndsWith("x0.95/0.95/0.83", Line(agents, "Player (you)"));
            Assert.EndsWith("x0.83/0.83/0.83", Line(agents, "Plate Knight"));
            Assert.EndsWith("x1/1/1", Line(agents, "Levy"));
            // With PlayerPlateEncumbrance off, the player is not slowed at all.
            Assert.EndsWith("x1/1/1", Line(WithSetting("PlayerPlateEncumbrance", false, () => Play("mission battle_terrain_a", "agents")), "Player (you)"));
        }

        [Fact]
        public void ALineWithARecordingNamedAfterItsIdIsVoicedFromTheModule()
        {
            // An empty file named after the line id is enough for the line to be voiced, and it is
            // deleted in finally.
            string file = Path.Combine(Utilities.GetFullModulePath("ROT-Content"), "ModuleData/ROTVoiceovers/ROTixFychgd.ogg");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "");
            try
            {
                Assert.Contains("[voice] " + file, Play("talk lord_5_1"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CaravansAreNeverLeftDisorganizedByABattle()
        {
            // After the win the player's party is disorganized, but the caravan's is not.
            string output = Play("battle caravan_1", "endbattle win", "show party main", "show party caravan_1");
            Assert.Contains("strength: 1, disorganized", output);
            Assert.Contains("strength: 4, scout", output);
        }

        [Fact]
        public void HeroesAreOldFrom67AndPartiesBuyAMonthsFoodInTownsAndHalfAMonthsInVillages()
        {
            // At 66.5 years the hero is shown as old from 67, and the party buys 30 days of food
            // in towns and 15 in villages.
            Hero.Find("lord_4_1").SetBirthDay(CampaignTime.Now - CampaignTime.Years(66.5f));
            Assert.EndsWith("old from 67", Line(Play("show hero lord_4_1"), "comes of age at"));
            Assert.Contains("buys food for 30 days in towns, 15 in villages", Play("show party main"));
        }
    }
}
