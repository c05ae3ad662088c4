/*
 * Campaign tests for the White Walkers clan: its wars with every faction, wights raised after a
 * won battle or a raid, the race given to a taken town's notables, its invasion AI, the Night
 * King's death, and starting the game as a wight. Each test drives the shared campaign through
 * text commands passed to Play and checks the returned log or the changed campaign objects. The
 * static helpers look up the clan, a party and the wight troop by string id, so a renamed id
 * breaks every test that uses it.
 */
using HarmonyLib;
using System.Linq;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace ROT.Tests
{
    // The White Walkers: their wars, the wights they raise, their AI, the Night King's death, and playing as a wight.
    public class WhiteWalkerTests : CampaignTest
    {
        private static Clan WhiteWalkers => Clan.Find("ROTclan_126");

        /// <summary>
        /// Single throws unless exactly one party has the id, so a missing or duplicated party
        /// fails the test here.
        /// </summary>
        private static MobileParty Party(string id) => MobileParty.All.Single(p => p.StringId == id);

        private static CharacterObject Wight => MBObjectManager.Instance.GetObject<CharacterObject>("angry_wight");

        [Fact]
        public void WhiteWalkersAreAtWarWithEveryoneAndRaiseTheFallenAsWightsWhenTheyWin()
        {
            Assert.All(Clan.All.Where(c => c != WhiteWalkers), c => Assert.True(FactionManager.IsAtWarAgainstFaction(c, WhiteWalkers), c.Name + " is at peace"));
            Assert.All(Kingdom.All, k => Assert.True(FactionManager.IsAtWarAgainstFaction(k, WhiteWalkers), k.Name + " is at peace"));

            // Mance's 30 men fall, but only 19 fit in the Walker's party of 81 men.
            MobileParty walker = Party("party_white_walker_1");
            Play("battle party_lord_2_3 party_white_walker_1", "endbattle win");
            // 81 men plus the 19 of Mance's 30 that fit gives 100, the cap the raised wights
            // cannot pass.
            Assert.Equal(100, walker.MemberRoster.TotalManCount);
        }

        [Fact]
        public void WightsRiseOnlyAfterAWonBattleButARaidRaisesHalfTheVillagesHearthsBeyondThePartyLimit()
        {
            MobileParty walker = Party("party_white_walker_1");
            Play("battle party_lord_2_3 party_white_walker_1", "endbattle lose");
            // A lost battle leaves the party at its starting 81, so no wights rise from it.
            Assert.Equal(81, walker.MemberRoster.TotalManCount);

            // The hearth value is truncated to an int before halving, so the expected count
            // matches the integer division on the next lines.
            int hearths = (int)Settlement.Find("ROT_castle24_village2").Village.Hearth;
            Play("battle ROT_castle24_village2 party_white_walker_1", "wait 12");
            // Hearths are halved with integer division; with 250 hearths, 125 wights join and the
            // party reaches 206.
            Assert.Equal(81 + hearths / 2, walker.MemberRoster.TotalManCount);
            Assert.True(walker.MemberRoster.TotalManCount > 100);
        }

        [Fact]
        public void ATownTakenByTheWalkersMakesItsWomenNotablesRaceTwoAndItsMenRaceOne()
        {
            Settlement town = Settlement.Find("town_B2");
            town.Notables[0].IsFemale = true;
            town.Notables.Add(HeroCreator.CreateHeroAtOccupation(Occupation.Merchant, town));
            ChangeOwnerOfSettlementAction.ApplyByDefault(Hero.Find("lord_of_ROTclan_126"), town);
            // The expected races follow the Notables list order: the original first notable, now
            // female, then the added merchant.
            Assert.Equal(new[] { 2, 1 }, town.Notables.Select(h => h.CharacterObject.Race));
        }

        [Fact]
        public void WalkerArmyOfFiveHundredBesiegesTheNorthernmostEnemyFortificationOnceTheInvasionHasStarted()
        {
            MobileParty walker = Party("party_white_walker_1");
            MobileParty nightKing = Party("party_lord_of_ROTclan_126");
            // 500 extra wights give the party the size of army that the invasion logic is tested
            // with.
            walker.MemberRoster.AddToCounts(Wight, 500);

            // Before the invasion the Walkers patrol beyond the Wall, where Hardhome is the Free Folk's until day 500.
            Play("days 1");
            Assert.Equal(AiBehavior.PatrolAroundPoint, walker.DefaultBehavior);
            Assert.True(walker.TargetSettlement.Position2D.IsBeyondTheWall());

            // With all beyond the Wall theirs the invasion starts at the day's end: the Wall is the first target; the Night King's 300 stay.
            ChangeOwnerOfSettlementAction.ApplyByDefault(nightKing.LeaderHero, Settlement.Find("town_S7"));
            Play("days 1", "wait 1");
            // Only the ordinary Walker party is sent to besiege; the Night King's party keeps some
            // other behavior.
            Assert.NotEqual(AiBehavior.BesiegeSettlement, nightKing.DefaultBehavior);
            Assert.Equal(AiBehavior.BesiegeSettlement, walker.DefaultBehavior);
            Assert.Equal("ROT_castle60", walker.TargetSettlement.StringId);
        }

        [Fact]
        public void UnshackledWalkerArmyOfFiveHundredMarchesOnHardhomeAndLaysItsSiege()
        {
            MobileParty walker = Party("party_white_walker_1");
            walker.MemberRoster.AddToCounts(Wight, 500);
            // The setting is turned off only while the day passes, and the log captured in that
            // time must contain the siege line.
            Assert.Contains("[siege] White Walker's Party besieges Hardhome", ModelTests.WithSetting("OthersAIShackles", false, () => Play("days 1")));
            Assert.Equal("town_S7", walker.BesiegedSettlement.StringId);
        }

        [Fact]
        public void NightKingsDeathHandsTheWalkersCastlesToTheNearestHideoutsOwnerAndEndsTheirClan()
        {
            string output = Play("kill lord_of_ROTclan_126", "wait 1");
            Assert.Contains("The Army Of The Dead Is No More", output);
            Assert.True(WhiteWalkers.IsEliminated);
            // Both Walker castles must pass to the looters clan once the Night King is dead.
            Assert.Equal("looters", Settlement.Find("castle_S6").OwnerClan.StringId);
            Assert.Equal("looters", Settlement.Find("castle_S5").OwnerClan.StringId);
        }

        [Fact]
        public void PlayingAsAWightShowsItsPopupAtCharacterCreationsEndAndOffersAWalkerToServe()
        {
            // The player's character chosen at character creation as a wight of the White Walkers' culture.
            string output = Play("start Into the Realm culture whitewalker race 2");
            Assert.Contains("[inquiry] Playing as a Wight", output);
            // A wight player starts at war with every kingdom but at peace with the White Walkers.
            Assert.All(Kingdom.All, k => Assert.True(FactionManager.IsAtWarAgainstFaction(Clan.PlayerClan, k)));
            Assert.False(FactionManager.IsAtWarAgainstFaction(Clan.PlayerClan, WhiteWalkers));

            Assert.Contains("Select a White Walker", Play("answer yes", "wait 1"));
            // Answer 0 takes the first White Walker offered.
            string camp = Play("answer 0", "wait 1");
            Assert.Contains("[menu enlistment_wait]", camp);
            Assert.Contains("choose_equipment: Equipment: None", camp);
            // EnlistmentBehavior is a static field on SubModule, read by reflection with a null
            // target; Traverse then reads its EnlistedHero field, which must be the Night King.
            Assert.Equal(Hero.Find("lord_of_ROTclan_126"), Traverse.Create(AccessTools.Field(typeof(SubModule), "EnlistmentBehavior").GetValue(null)).Field<Hero>("EnlistedHero").Value);
        }
    }
}
