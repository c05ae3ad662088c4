/*
 * Plays the enlistment storyline through text commands against a live campaign. From day 5 the
 * lord accepts the player, whose own troops are dismissed and whose party is hidden and carried
 * along with the lord's. Built on Enlist, the tests check the join line's refusals, wages and
 * healing, battles and the quest's kill journals, and the camp menu's roles, quartermaster and
 * town options. They also cover leaving service, the lord's death, a save and load, and the final
 * vassal promotion. State is read by reflection from SubModule's static EnlistmentBehavior and the
 * quest it holds, so assertions use the behavior's own fields.
 */
using System;
using System.Linq;
using HarmonyLib;
using ROT.CampaignBehaviors;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace ROT.Tests
{
    // Enlistment: the lord's dialog, the camp menus, the lord's battles and the vassal promotion.
    // Jeor Mormont serves: the Night's Watch does not marry, so its lord keeps his clan over the days waited.
    public class EnlistmentTests : CampaignTest
    {
        /// <summary>
        /// Each access re-reads SubModule's static field, so the properties below always see the
        /// behavior as it is at the moment of the assertion, including after a load.
        /// </summary>
        private static Traverse Enlistment => Traverse.Create(typeof(SubModule)).Field("EnlistmentBehavior");

        private static bool IsEnlisted => Enlistment.Property<bool>("IsEnlisted").Value;

        private static EnlistmentVassalageQuest Quest => Enlistment.Field<EnlistmentVassalageQuest>("Quest").Value;

        /// <summary>
        /// Journal logs are found by property name on the quest; the kill test reads their
        /// CurrentProgress, and the promotion test fills them to their Range.
        /// </summary>
        private static JournalLog Log(string name) => Traverse.Create(Quest).Property<JournalLog>(name).Value;

        private static Hero Jeor => Hero.Find("lord_5_3");

        // Day 5, when enlisting opens, with that day's story popups closed.
        private void WaitFiveDays()
        {
            Play("days 5", "press ExecuteDone", "press ExecuteDone");
        }

        private string Enlist()
        {
            WaitFiveDays();
            return Play("talk lord_5_3", "say 3", "say 0", "answer yes", "wait 1", "menu");
        }

        private static int AgentIndex(Func<Agent, bool> match)
        {
            // First throws when no agent matches, so a missing troop fails the test here rather
            // than at a later hit.
            return Mission.Current.Agents.First(match).Index;
        }

        [Fact]
        public void EnlistingDismissesTheTroopsHidesThePartyWithTheLordAndPaysADailyWage()
        {
            // Five levies are added so their dismissal can be seen: afterwards only the player is
            // left, a count of 1.
            MobileParty.MainParty.MemberRoster.AddToCounts(CharacterObject.Find("frey_levy"), 5);
            string output = Enlist();

            Assert.Contains("I want to enlist in the Night's Watch.", output);
            Assert.Contains("[menu enlistment_wait] You are enlisted in Jeor Mormont's party." + Environment.NewLine + "Currently Patrolling around ", output);
            Assert.Equal(1, MobileParty.MainParty.MemberRoster.TotalManCount);
            Assert.False(MobileParty.MainParty.IsVisible);
            Assert.Equal(Jeor.MapFaction, Traverse.Create(Quest).Property<Kingdom>("Kingdom").Value);

            // The lord's party is moved to a known point, so after a day the hidden main party
            // must be found at that same position.
            Jeor.PartyBelongedTo.Position2D = new Vec2(210f, 150f);
            int gold = Hero.MainHero.Gold;
            Play("days 1");
            Assert.Equal(Jeor.PartyBelongedTo.Position2D, MobileParty.MainParty.Position2D);
            // One day's pay equals the hero's own troop wage.
            Assert.Equal(gold + Hero.MainHero.CharacterObject.TroopWage, Hero.MainHero.Gold);
        }

        [Fact]
        public void TheEnlistedPlayerHealsThirtyThreeHitPointsADay()
        {
            Enlist();
            Hero.MainHero.HitPoints = 30;
            Play("days 1");
            // 30 hit points plus a day's 33 gives 63.
            Assert.Equal(63, Hero.MainHero.HitPoints);
        }

        [Fact]
        public void TheJoinLineIsRefusedBeforeDayFiveToKingsWithoutTrustAndToLordsWithoutAParty()
        {
            // Each refusal is tried in turn: before day 5, a king whose trust is lacking, a lord
            // who is a prisoner with no party, and a lord at relation -1.
            Assert.Contains("(disabled: You must wait at least 5 days before enlisting.)", Play("talk lord_5_3"));
            WaitFiveDays();
            Assert.Contains("Your Grace, please allow me to serve in your war party. (disabled: As a king, Robb Stark will only accept soldiers he trusts", Play("talk lord_5_1"));
            Play("capture lord_1_17");
            Assert.Contains("(disabled: Roose Bolton is not currently leading a party.)", Play("talk lord_1_17"));
            Play("relation lord_5_3 -1");
            Assert.Contains("(disabled: Jeor Mormont does not trust you enough to hire you.)", Play("talk lord_5_3"));
        }

        [Fact]
        public void TheEnlistedPlayerJoinsTheLordsBattlesButNotSkirmishesAndEverySecondWinRaisesRelation()
        {
            Enlist();
            // A battle the player is not in still has to be ended before the next one starts, and
            // it raises no relation.
            Assert.Contains("[battle] the player is not in it", Play("battle party_lord_5_3 looters_3"));
            Play("endbattle win");

            foreach (string looters in new[] { "looters_1", "looters_2" })
            {
                string battle = Play("battle party_lord_5_3 " + looters, "wait 1");
                Assert.Contains("[battle] the player takes part", battle);
                Assert.Contains("As a soldier loyal to Jeor Mormont, you are sworn to fight against the enemy.", battle);
                Play("option attack", "endbattle win", "wait 1");
                // Relation is 0 after the first joined win and 1 after the second, so only every
                // second win raises it.
                Assert.Equal(looters == "looters_2" ? 1 : 0, Hero.MainHero.GetRelation(Jeor));
            }

            // Renown 2 after the two battles the player joined.
            Assert.Equal(2f, Clan.PlayerClan.Renown);
            Assert.True(IsEnlisted);
        }

        [Fact]
        public void InTheLordsBattleThePlayerIsGivenAFormationAndOnlyHisKillsOfEnemiesCountForTheQuest()
        {
            Enlist();
            // The formation's name varies, hence the word pattern; the deploy command is what
            // brings the lord's order.
            Assert.Matches("Jeor Mormont: \\w+! Charge", Play("battle party_lord_5_3 party_lord_of_ROTclan_126", "wait 1", "option attack", "deploy"));
            // The mission behavior exposes the assigned formation through a static property,
            // reached by type name; its team must be the player's.
            Assert.Equal(Mission.Current.PlayerTeam, Traverse.Create(AccessTools.TypeByName("ROT.MissionBehaviors.ROTEnlistmentMissionBehavior")).Property<Formation>("PlayerAssignedFormation").Value.Team);

            int wight = AgentIndex(a => a.Character?.StringId == "angry_wight");
            int ally = AgentIndex(a => a.Team == Mission.Current.PlayerTeam && a != Mission.Current.MainAgent && !a.IsMount);
            // The first three blows are struck by the player: one on an enemy lord, one on a wight
            // and one on a member of his own team. The last blow names the ally as the striker.
            // Only enemy kills by the player count, giving 2 enemy kills and one each in the lord
            // and nemesis journals.
            Play("hit " + AgentIndex(a => a.Character?.StringId == "lord_of_ROTclan_126") + " 500", "hit " + wight + " 500", "hit " + ally + " 500",
                "hit " + AgentIndex(a => a.Character?.StringId == "angry_wight" && a.Health > 0) + " 500 " + ally);

            Assert.Equal(2, Log("EnemyKills").CurrentProgress);
            Assert.Equal(1, Log("LordKills").CurrentProgress);
            Assert.Equal(1, Log("NemesisKills").CurrentProgress);
            Play("endbattle win");
        }

        [Fact]
        public void CampMenuRolesNeedRelationAndACooldownAndTheChosenRoleServesTheLordsParty()
        {
            string menu = Enlist();
            // Party roles need 10 relation and commanding a formation needs 20; the player starts
            // at 0.
            Assert.Contains("choose_role: Party Role: None (disabled: You must prove yourself (10) to Jeor Mormont", menu);
            Assert.Contains("command_formation: Command Formation: No (disabled: You must prove yourself (20)", menu);

            // Raising relation to 10 opens roles, and answer 4 picks Scout, which makes the player
            // the lord party's effective scout but not its surgeon.
            Play("relation lord_5_3 10", "option choose_role", "answer 4");
            Assert.Equal(Hero.MainHero, Jeor.PartyBelongedTo.EffectiveScout);
            Assert.NotEqual(Hero.MainHero, Jeor.PartyBelongedTo.EffectiveSurgeon);
            menu = Play("menu");
            // After a choice the role is locked for 5 days, and 10 relation still falls short of
            // the formation command.
            Assert.Contains("choose_role: Party Role: Scout (disabled: You may only change your party role every 5 days)", menu);
            Assert.Contains("command_formation: Command Formation: No (disabled", menu);

            // A second 10 brings relation to 20, which unlocks the formation command and sets the
            // behavior's CommandFormation flag.
            Assert.Contains("command_formation: Command Formation: Yes", Play("relation lord_5_3 10", "option command_formation"));
            Assert.True(Enlistment.Field<bool>("CommandFormation").Value);
        }

        [Fact]
        public void TheQuartermasterSellsEachPieceForItsTroopsTierToTheLordOnceAndNeedsRelation()
        {
            Enlist();
            // Answer 1 lists the pieces of one tier; at 0 relation the 400-gold Arming Sword is
            // shown but disabled.
            string pieces = Play("gold 1000", "option visit_quartermaster", "answer 1");
            Assert.Contains("Arming Sword (disabled) - (gold)400\nRequires 10 reputation with Jeor Mormont. You have 0.", pieces.Replace("\r", ""));

            int lordGold = Jeor.Gold;
            Assert.Contains("You received one Arming Sword", Play("relation lord_5_3 10", "option visit_quartermaster", "answer 1", "answer 0"));
            // 1000 gold less the 400 price leaves 600, and the same 400 goes to the lord rather
            // than vanishing.
            Assert.Equal(600, Hero.MainHero.Gold);
            Assert.Equal(lordGold + 400, Jeor.Gold);
            Assert.Equal(1, MobileParty.MainParty.ItemRoster.GetItemNumber(MBObjectManager.Instance.GetObject<ItemObject>("sword")));
            // A second visit shows the same piece disabled as already bought, so each piece sells
            // only once.
            Assert.Contains("Arming Sword (disabled) - (gold)400\nYou have already purchased this equipment.", Play("option visit_quartermaster", "answer 1", "answer no").Replace("\r", ""));
        }

        [Fact]
        public void WithPauseInTownsThePlayerFollowsTheLordIntoATownAndOtherwiseWaitsAtItsGate()
        {
            Enlist();
            Settlement castleBlack = Settlement.Find("town_B5");
            // When the lord enters the town, the player is only offered the option and stays
            // outside until he takes it.
            Assert.Contains("enter_settlement: Enter Castle Black", Play("enter town_B5 lord_5_3", "wait 1"));
            Assert.Null(MobileParty.MainParty.CurrentSettlement);
            Play("option enter_settlement");
            Assert.Equal(castleBlack, MobileParty.MainParty.CurrentSettlement);

            // With Pause in Towns on, the lord entering takes the player straight into the town
            // and its menu, with no option needed.
            Assert.Contains("wait_in_towns: Pause in Towns: Yes", Play("leave lord_5_3", "option town_leave", "wait 1", "option wait_in_towns"));
            Assert.Null(MobileParty.MainParty.CurrentSettlement);
            Play("enter town_B5 lord_5_3");
            Assert.Equal(castleBlack, MobileParty.MainParty.CurrentSettlement);
            Assert.Equal("town", Campaign.Current.CurrentMenuContext.GameMenu.StringId);
        }

        [Fact]
        public void LeavingTheLordsServiceShowsThePartyAndRestoresThePlayersOwnWars()
        {
            Enlist();
            Kingdom freeFolk = Kingdom.All.First(k => k.StringId == "freefolk");
            // While enlisted, the player's clan shares the lord's wars.
            Assert.True(Clan.PlayerClan.IsAtWarWith(freeFolk));

            string output = Play("option speak_with_leader", "say 1", "answer yes", "wait 1");
            Assert.Contains("[npc] Aye, you've earned a break.", output);
            Assert.False(IsEnlisted);
            Assert.True(MobileParty.MainParty.IsVisible);
            // Leaving shows the party again, drops the lord's wars and closes the camp menu
            // entirely.
            Assert.False(Clan.PlayerClan.IsAtWarWith(freeFolk));
            Assert.Null(Campaign.Current.CurrentMenuContext);
        }

        [Fact]
        public void WhenTheLordDiesAfterALostBattleTheServiceEndsAndThePlayerKeepsHisOwnWars()
        {
            Enlist();
            // The lost battle has to end before the lord's death so that the death is seen an hour
            // later; the behavior then clears the enlisted hero and drops his wars.
            Play("battle party_lord_5_3 looters_1", "wait 1", "option attack", "endbattle lose", "kill lord_5_3", "wait 1");
            Assert.Null(Enlistment.Field<Hero>("EnlistedHero").Value);
            Assert.False(Clan.PlayerClan.IsAtWarWith(Kingdom.All.First(k => k.StringId == "freefolk")));
        }

        [Fact]
        public void TheEnlistmentAndItsRoleOutlastASaveAndLoad()
        {
            string save = System.IO.Path.GetTempFileName();
            Enlist();
            Play("relation lord_5_3 10", "option choose_role", "answer 4", "save " + save);
            string menu = Play("load " + save, "wait 1");
            // The temp file is deleted before the asserts, so a failing check leaves no file
            // behind.
            System.IO.File.Delete(save);
            Assert.Contains("You are enlisted in Jeor Mormont's party.", menu);
            Assert.Contains("choose_role: Party Role: Scout (disabled", menu);
            // After the load the enlistment menu, the Scout role with its cooldown and the hidden
            // party are all restored.
            Assert.False(MobileParty.MainParty.IsVisible);
        }

        [Fact]
        public void TheVassalPromotionOnceTheQuestIsDoneGivesTheKingdomTroopsAndACastle()
        {
            Enlist();
            // The promotion option stays hidden until the quest is done.
            Assert.DoesNotContain("promote_to_vassal", Play("menu"));
            foreach (JournalLog log in new[] { Log("EnemyKills"), Log("LordKills"), Log("NemesisKills") })
            {
                // Filling each journal to its range completes the quest without fighting any
                // battles.
                log.UpdateCurrentProgress(log.Range);
            }

            Play("option promote_to_vassal", "answer yes");
            Assert.False(IsEnlisted);
            Assert.Equal(Jeor.MapFaction, Clan.PlayerClan.Kingdom);
            Assert.True(MobileParty.MainParty.MemberRoster.TotalManCount > 1);
            Assert.Contains(Clan.PlayerClan.Settlements, s => s.IsCastle);
            // Promotion ends the service and puts the clan in the lord's kingdom, with more troops
            // than the player alone and at least one castle; the behavior also records the quest
            // as completed.
            Assert.True(Enlistment.Field<bool>("HasCompletedVassalageQuest").Value);
        }
    }
}
