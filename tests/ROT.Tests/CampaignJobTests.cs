/*
 * Runs a campaign through Play, which takes text commands and returns what they printed, and
 * checks the module's map jobs by that text and by the campaign state read back after it.
 * MapJobTest sets the thief quest flags and any open mission back to how a new game has them
 * around every test. It also gives helpers that pick conversation lines and agents by the number
 * printed before their text. Where waiting days would be slow or left to chance, the tests reach
 * private fields through Harmony to set up the case directly, such as the raven list and the times
 * the ravens were sent.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace ROT.Tests
{
    // What the map jobs' tests share. The module keeps the Valyrian thief's quest flags in statics that
    // outlive a campaign, and a mission left open would too: each test starts and ends with them as a new game has them.
    public abstract class MapJobTest : CampaignTest, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each test and
        /// Dispose runs after it.
        /// </summary>
        protected MapJobTest()
        {
            ResetModuleStatics();
        }

        public void Dispose()
        {
            // A mission left open is closed with the command a player would use, before the flags
            // are reset, so the next test does not begin inside it.
            if (Mission.Current != null)
            {
                Play("endmission");
            }

            ResetModuleStatics();
        }

        private static void ResetModuleStatics()
        {
            // The behaviour and its fields are looked up by name, so renaming any of them breaks
            // these lines when the test runs rather than when it is built.
            Type quest = AccessTools.TypeByName("ROT.MissionBehaviors.ValyrianThiefMissionBehavior");
            // The target is null because both fields are static.
            AccessTools.Field(quest, "questAllowed").SetValue(null, true);
            AccessTools.Field(quest, "wantsQuest").SetValue(null, false);
        }

        protected static ItemObject Item(string id) => MBObjectManager.Instance.GetObject<ItemObject>(id);

        // Chooses the line of the shown conversation whose text is given, as the player would.
        protected string Say(string shown, string line)
        {
            // The last match is taken because the text passed in may hold earlier menus with the
            // same line; for example, "0: Farewell.\n1: Your dragon…" with the line "Farewell."
            // gives "say 0". The line is escaped, so "(gold)" matches literally. There is no end
            // anchor, so the line only has to be the start of the offered text.
            Match match = Regex.Matches(shown, @"(\d+): " + Regex.Escape(line)).Cast<Match>().LastOrDefault();
            Assert.True(match != null, line + " is not offered in:\n" + shown);
            return Play("say " + match.Groups[1].Value);
        }

        /// <summary>
        /// The name is used as a pattern without escaping. If no agent matches, the number is empty
        /// and the speak command gets none.
        /// </summary>
        protected string Agent(string name) => Regex.Match(Play("agents"), @"(\d+): " + name).Groups[1].Value;

        // Walks to a location of the settlement the player is in and speaks to an agent there.
        protected string SpeakTo(string location, string name)
        {
            Play("walk " + location);
            return Play("speak " + Agent(name));
        }
    }

    // The campaign jobs a player meets on the map: ravens, the gank, unique wanderers, traders and workshops,
    // clan gold and gear requirements, AI marriages, and the recruiter, trade-bound, race-map and hideout behaviours.
    public class CampaignJobTests : MapJobTest
    {
        /// <summary>
        /// Reads the private chain SubModule.RavenBehavior, then _ravenManager, then _ravens;
        /// callers cast the result to IList and read the ravens in the order they were sent.
        /// </summary>
        private static object Ravens => Traverse.Create(AccessTools.Field(typeof(SubModule), "RavenBehavior").GetValue(null)).Field("_ravenManager").Field("_ravens").GetValue();

        /// <summary>
        /// Opens the hero's encyclopedia page, presses the button and closes the page; the text
        /// returned includes any reason shown on a disabled button.
        /// </summary>
        private string PressSendRaven(string hero) => Play("encyclopedia " + hero, "press SendRaven", "close");

        [Fact]
        public void SendRavenButtonTakesThePriceAndTheRavenInFlightIsDeliveredAfterSaveAndLoad()
        {
            // The game is saved into a temporary file, which is deleted once it has been loaded.
            string file = Path.GetTempFileName();
            Play("gold 1000");
            Assert.Contains("You sent a raven to Robb Stark.", PressSendRaven("lord_5_1"));
            // One raven costs 100: 1000 − 100 = 900.
            Assert.Equal(900, Hero.MainHero.Gold);

            // A new game starts between the save and the load, so the raven in flight can only
            // come back from the save file.
            Play("save " + file, "start Into the Realm", "load " + file);
            string delivered = Play("wait 2");
            File.Delete(file);
            Assert.Contains("Your raven has reached Robb Stark.", delivered);
            Assert.Contains("[conversation] with Robb Stark", delivered);
            // A raven that has been delivered is taken off the list.
            Assert.Empty((IList)Ravens);
        }

        [Fact]
        public void SendRavenIsRefusedWithTheReasonOnTheButton()
        {
            // This is checked before any gold is given, so the price is the reason shown.
            Assert.Contains("disabled: You need 100(gold) to send a raven.", PressSendRaven("lord_5_1"));
            // Sets up one refusal each: a hero who is dead and a hero who is held captive.
            Play("gold 1000", "kill lord_1_9", "capture lord_4_21");
            Assert.Contains("disabled: You cannot send a raven to yourself.", PressSendRaven("main_hero"));
            Assert.Contains("disabled: Renly Baratheon is dead.", PressSendRaven("lord_1_9"));
            Assert.Contains("disabled: Gregor Clegane is held captive and cannot receive ravens.", PressSendRaven("lord_4_21"));
            Assert.Contains("disabled: You do not know Lord Tarly well enough to send a raven.", PressSendRaven("lord_of_clan_vlandia_2"));
            PressSendRaven("lord_5_1");
            Assert.Contains("disabled: A raven is already on its way to Robb Stark.", PressSendRaven("lord_5_1"));
            // Only the one raven that got through is charged: 1000 − 100 = 900.
            Assert.Equal(900, Hero.MainHero.Gold);
        }

        [Fact]
        public void RavensFlyNoLongerThanTheFlightTimeAndAreLostByAccidentOrToADeadHero()
        {
            Play("gold 1000");
            PressSendRaven("lord_1_14");
            PressSendRaven("lord_1_7");
            PressSendRaven("lord_5_1");
            // The list follows the order of sending: [0] goes to lord_1_14, [1] to lord_1_7 and
            // [2] to lord_5_1.
            var ravens = (IList)Ravens;
            Traverse dany = Traverse.Create(ravens[0]);
            Traverse mace = Traverse.Create(ravens[1]);

            // After its hero dies, the raven to lord_5_1 is returned on the next day, while the
            // raven to Daenerys is still flying.
            Assert.Contains("Your raven returned; Robb Stark is dead.", Play("kill lord_5_1", "wait 1"));
            Assert.False(dany.Field<bool>("Arrived").Value);

            // The daily roll loses a raven 40 days out for certain, and never one just sent.
            dany.Field("SentTime").SetValue(CampaignTime.Now);
            // Moves the send time of the raven to Mace 40 days back, so the daily roll is certain
            // to lose it.
            mace.Field("SentTime").SetValue(CampaignTime.DaysFromNow(-40));
            // Calling the daily tick directly runs the roll once without time passing, so no raven
            // reaches its flight time because of this call.
            CampaignEventDispatcher.Instance.DailyTick();
            // Only the raven to Daenerys remains, because it had just been sent.
            Assert.Equal(new[] { ravens[0] }, ravens.Cast<object>());

            // Daenerys is still far away, but the flight time is up.
            dany.Field("SentTime").SetValue(CampaignTime.DaysFromNow(-3));
            // Its send time is 3 days back, so one more day ends the flight even though she is
            // still far away.
            Assert.Contains("Your raven has reached Daenerys Targaryen.", Play("wait 1"));
        }

        [Fact]
        public void TakingDaenerysDragonAngersHerStartsHerWarAndReleasingHerGivesBackAnUntakenDragon()
        {
            Hero dany = Hero.Find("lord_1_14");
            // While she is free, the line that takes the dragon is not offered; saying farewell
            // closes the talk.
            string talk = Play("talk lord_1_14");
            Assert.DoesNotContain("Your dragon will fight for me now.", talk);
            Say(talk, "Farewell.");
            talk = Play("capture lord_1_14", "talk lord_1_14");
            // For her, the dragon line takes the place of the general equipment line.
            Assert.DoesNotContain("Your equipment belongs to me now.", talk);

            string taken = Say(talk, "Your dragon will fight for me now.");
            Assert.Contains("[GankPreview]", taken);
            Assert.Contains("ItemName: Black Dragon", taken);
            Assert.Contains("YOU'LL PAY IN FIRE AND BLOOD!", taken);
            // The horse slot is emptied and the dragon goes into the party's roster, and her
            // relation with the player drops to −100.
            Assert.Null(dany.BattleEquipment[EquipmentIndex.Horse].Item);
            Assert.Equal(1, MobileParty.MainParty.ItemRoster.GetItemNumber(Item("dragon_black")));
            Assert.Equal(-100, dany.GetRelationWithPlayer());

            // The war starts only after a day has passed.
            Play("wait 24");
            Assert.True(FactionManager.IsAtWarAgainstFaction(dany.MapFaction, Clan.PlayerClan));
            Play("release lord_1_14");
            // On release she gets the brown dragon, a different item from the black one that was
            // taken.
            Assert.Same(Item("dragon_brown"), dany.BattleEquipment[EquipmentIndex.Horse].Item);
        }

        [Fact]
        public void TakingACaptiveLordsSpecialWeaponGivesItToThePlayerAndReplacesItOnce()
        {
            string talk = Play("capture lord_4_21", "talk lord_4_21");
            // Gregor has no dragon, so he is offered the equipment line instead.
            Assert.DoesNotContain("Your dragon will fight for me now.", talk);
            string taken = Say(talk, "Your equipment belongs to me now.");
            Assert.Contains("ItemName: Valyrian Steel Sword", taken);
            Assert.Contains("You'll regret that!", taken);

            Hero gregor = Hero.Find("lord_4_21");
            // The weapon slot is refilled with some other item, while the sword itself is now in
            // the player's roster.
            Assert.NotSame(Item("rot_easter_sword"), gregor.BattleEquipment[EquipmentIndex.Weapon0].Item);
            Assert.Equal(1, MobileParty.MainParty.ItemRoster.GetItemNumber(Item("rot_easter_sword")));
            Assert.Equal(-100, gregor.GetRelationWithPlayer());
            // After the taking, the equipment line is no longer offered, so the weapon is replaced
            // only once.
            Assert.DoesNotContain("Your equipment belongs to me now.", Play("say 0"));
        }

        [Fact]
        public void EachWandererTemplateHasOneHeroInATownOfItsCultureAndNoneComesBack()
        {
            // Only templates whose ids start with ROTwanderer count here; the vanilla template is
            // checked on its own just below.
            var templates = CharacterObject.All.Where(c => c.Occupation == Occupation.Wanderer && c.StringId.StartsWith("ROTwanderer")).ToList();
            Assert.Equal(2, templates.Count);
            Play("wait 48");
            Assert.Single(Hero.AllAliveHeroes, h => h.Template?.StringId == "spc_wanderer_empire_0");
            foreach (CharacterObject template in templates)
            {
                Hero wanderer = Assert.Single(Hero.AllAliveHeroes, h => h.Template == template);
                Assert.True(wanderer.CurrentSettlement.IsTown);
                Assert.Same(template.Culture, wanderer.CurrentSettlement.Culture);
            }

            // The hero of the first template is killed, and a day later none has come back.
            Hero dead = Hero.AllAliveHeroes.First(h => h.Template == templates[0]);
            Play("kill " + dead.StringId, "wait 24");
            Assert.DoesNotContain(Hero.AllAliveHeroes, h => h.Template == templates[0]);
        }

        [Fact]
        public void MeetingMaesterPycelleUnlocksHisMenuOptionAndHeSellsWhatThePlayerCanPayFor()
        {
            string keep = Play("gold 5000", "enter ROT_castle61", "option castle_keep");
            // Until the Septon has been met, the option is shown but disabled, with the reason
            // given.
            Assert.Contains("Speak to Maester Pycelle (disabled: You must meet with Septon at least once", keep);
            SpeakTo("lordshall", "Septon");
            // Two choices lead to the offer. With 5000 gold, the 5 for 5000 can be bought and the
            // 10 for 10000 is disabled.
            string offer = Play("say 0", "say 0");
            Assert.Contains("1: 5 - (gold)5000", offer);
            Assert.Contains("2: 10 (disabled) - (gold)10000", offer);

            // Buying the first offer spends all 5000 gold, and the option opens afterwards.
            Play("answer 1", "endmission");
            Assert.Equal(0, Hero.MainHero.Gold);
            Assert.Equal(5, MobileParty.MainParty.ItemRoster.GetItemNumber(Item("poppy")));
            Assert.DoesNotContain("(disabled", Play("menu castle_keep"));
        }

        [Fact]
        public void TheSmithUpgradesTheQualityOfAnEquippedItemForItsPrice()
        {
            // The outputs are joined so that Say can find the smith's lines in one text.
            string talk = Play("gold 1000", "equip smithed_sword", "enter town_ES2") + SpeakTo("center", "Smith");
            // The inner Say picks the upgrade line and returns the list of items; the outer Say
            // picks the sword and returns the qualities.
            string qualities = Say(Say(talk, "I'm interested in upgrading some of my equipment."), "Smithed Sword");
            // Masterwork costs 2000, more than the 1000 gold held, so it is disabled.
            Assert.Contains("Masterwork  ((gold)2000) (disabled: Not enough gold!)", qualities);

            // Fine costs 500, so 1000 − 500 leaves 500 gold.
            Assert.Contains("Smithed Sword upgraded to Fine Smithed Sword!", Say(qualities, "Fine  ((gold)500)"));
            Assert.Equal(500, Hero.MainHero.Gold);
            Assert.Equal("fine", Hero.MainHero.BattleEquipment[EquipmentIndex.Weapon0].ItemModifier.StringId);
        }

        [Fact]
        public void TheDailyTickPaysPoorAiClansByTierButNotThePlayerBanditsOrRichClans()
        {
            Clan[] clans = { Clan.Find("clan_battania_1"), Clan.Find("clan_vlandia_1"), Clan.Find("clan_empire_north_2"), Clan.PlayerClan, Clan.Find("looters") };
            clans[1].Leader.Gold = 30000;
            clans[2].Leader.Gold = 30001;
            // Adds each clan's expected daily change from the finance model to its gold, so the
            // difference after a day shows only what the module pays on top of it.
            int[] before = clans.Select(c => c.Gold + (int)Campaign.Current.Models.ClanFinanceModel.CalculateClanGoldChange(c).ResultNumber).ToArray();
            Play("wait 24");
            // The clan whose leader holds 30000 is still paid and the clan at 30001 is not, which
            // places the limit between the two. The player clan and the looters get nothing.
            Assert.Equal(new[] { 40000, 40000, 0, 0, 0 }, clans.Select((c, i) => c.Gold - before[i]));
        }

        [Fact]
        public void AnItemAboveTheSkillRequirementIsRefusedOnlyWhileExtraGearRequirementsAreOn()
        {
            // With the Athletics skill the hero starts with, the cuirass is refused and the body
            // slot stays empty; raising the skill to 90 lets it be worn.
            Assert.Contains("Plate Cuirass needs 90 Athletics; not equipped", Play("equip plate_cuirass"));
            Assert.Null(Hero.MainHero.BattleEquipment[EquipmentIndex.Body].Item);
            Hero.MainHero.SetSkillValue(DefaultSkills.Athletics, 90);
            Assert.Contains("Plate Cuirass equipped in Body", Play("equip plate_cuirass"));

            // With the skill back at 0 and the setting off, the plate armour is worn.
            Hero.MainHero.SetSkillValue(DefaultSkills.Athletics, 0);
            Play("rot.toggle_extra_gear_skill_requirements 0");
            Assert.Contains("Plate Armour equipped in Body", Play("equip plate_armor"));
        }

        [Fact]
        public void AiHeroesMarryOnTheDailyTickButNotTheModulesUnmarriableHeroes()
        {
            Play("wait 24");
            // Counts the marriages after the first day, to check that marriages keep being added
            // over the next days.
            int firstDay = Hero.AllAliveHeroes.Count(h => h.Spouse != null);
            Play("days 4");
            var married = Hero.AllAliveHeroes.Where(h => h.Spouse != null).ToList();
            // Fewer than 20 heroes are married after the first day, and more are married after
            // four more days.
            Assert.True(firstDay < 20 && married.Count > firstDay);
            // Every marriage is checked both ways and between opposite sexes. None of them is in
            // the player clan, the nightswatch kingdom or ROTclan_126, and none involves a hero
            // from the list below.
            Assert.All(married, h => Assert.Same(h, h.Spouse.Spouse));
            Assert.All(married, h => Assert.NotEqual(h.IsFemale, h.Spouse.IsFemale));
            Assert.DoesNotContain(married, h => h.Clan == Clan.PlayerClan || h.Clan?.Kingdom?.StringId == "nightswatch" || h.Clan?.StringId == "ROTclan_126");
            string[] unmarriable = { "lord_1_14", "lord_1_47", "lord_1_12", "ROTlord_2", "lord_2_3", "ROTlord_3", "lord_4_21", "lord_S9_l", "ROTlord_4", "lord_S9_u", "ROTlord_6", "ROTlord_5" };
            Assert.DoesNotContain(married, h => unmarriable.Contains(h.StringId));
        }

        [Fact]
        public void AnAiLordsRecruitsBecomeTroopsOfHisHousesTemplate()
        {
            MobileParty nightKing = MobileParty.All.Single(p => p.StringId == "party_lord_of_ROTclan_126");
            int before = nightKing.MemberRoster.TotalManCount;
            Play("wait 24");
            // Both the AI lord and the player recruit at the same town after a day's wait, so both
            // recruit from the same place.
            string recruited = Play("recruit lord_of_ROTclan_126 town_B2", "wait 24", "recruit main town_B2");
            Assert.True(nightKing.MemberRoster.TotalManCount > before);
            // The AI lord's recruits never stay levies, while the player's do.
            Assert.DoesNotContain(nightKing.MemberRoster.GetTroopRoster(), e => e.Character.StringId == "levy");
            Assert.Contains("[recruit] Player: 1 Player, ", recruited);
            Assert.Contains(MobileParty.MainParty.MemberRoster.GetTroopRoster(), e => e.Character.StringId == "levy");
        }

        [Fact]
        public void AVillageBoundToASettlementBanditsTakeTradesWithIt()
        {
            Settlement blackmont = Settlement.Find("ROT_castle24");
            Village dune = Settlement.Find("ROT_castle24_village2").Village;
            Assert.Null(dune.TradeBound);
            // Handing the castle to the looters' leader binds its village to the castle for trade.
            ChangeOwnerOfSettlementAction.ApplyByDefault(Clan.Find("looters").Leader, blackmont);
            Assert.Same(blackmont, dune.TradeBound);
        }

        [Fact]
        public void HeroRacesComeBackWhenAGameIsLoaded()
        {
            string file = Path.GetTempFileName();
            // A new game resets the race to 0; only loading the save brings back the 2 that was
            // set.
            Hero.Find("lord_5_1").CharacterObject.Race = 2;
            Play("save " + file, "start Into the Realm");
            Assert.Equal(0, Hero.Find("lord_5_1").CharacterObject.Race);
            Play("load " + file);
            File.Delete(file);
            Assert.Equal(2, Hero.Find("lord_5_1").CharacterObject.Race);
        }

        [Fact]
        public void BanditPartiesBeyondWhatInfestsAHideoutLeaveToPatrolAroundIt()
        {
            Settlement hideout = Settlement.Find("hideout_tundra_1");
            // The hideout starts with three parties; after a day one has left, and it is found as
            // a looter party whose home is the hideout and which is in no settlement.
            Assert.Equal(3, hideout.Parties.Count);
            Play("wait 24");
            Assert.Equal(2, hideout.Parties.Count);
            MobileParty left = MobileParty.All.Single(p => p.StringId.StartsWith("looters_") && p.HomeSettlement == hideout && p.CurrentSettlement == null);
            // The party that left patrols around the hideout.
            Assert.Contains("order PatrolAroundPoint Frozen Hideout", Play("show party " + left.StringId));
        }
    }
}
