using System;
using System.IO;
using HarmonyLib;
using System.Linq;
using SandBox;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace ROT.Tests
{
    // The White Walkers: their wars, the wights they raise, their AI, the Night King's death, and playing as a wight.
    public class WhiteWalkerTests : CampaignTest
    {
        private static Clan WhiteWalkers => Clan.Find("ROTclan_126");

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
            Assert.Equal(100, walker.MemberRoster.TotalManCount);
        }

        [Fact]
        public void WightsRiseOnlyAfterAWonBattleButARaidRaisesHalfTheVillagesHearthsBeyondThePartyLimit()
        {
            MobileParty walker = Party("party_white_walker_1");
            Play("battle party_lord_2_3 party_white_walker_1", "endbattle lose");
            Assert.Equal(81, walker.MemberRoster.TotalManCount);

            int hearths = (int)Settlement.Find("ROT_castle24_village2").Village.Hearth;
            Play("battle ROT_castle24_village2 party_white_walker_1", "wait 12", "endbattle win");
            Assert.Equal(81 + hearths / 2, walker.MemberRoster.TotalManCount);
            Assert.True(walker.MemberRoster.TotalManCount > 100);
        }

        [Fact]
        public void WalkerArmyOfFiveHundredBesiegesTheNorthernmostEnemyFortificationOnceTheInvasionHasStarted()
        {
            MobileParty walker = Party("party_white_walker_1");
            MobileParty nightKing = Party("party_lord_of_ROTclan_126");
            walker.MemberRoster.AddToCounts(Wight, 500);
            Play("wait 1");
            Assert.NotEqual(AiBehavior.BesiegeSettlement, walker.DefaultBehavior);

            // Nothing in this world lies beyond the Wall, so the invasion starts on the first day; the Night King's 300 stay.
            Play("days 1");
            Assert.NotEqual(AiBehavior.BesiegeSettlement, nightKing.DefaultBehavior);
            Assert.Equal(AiBehavior.BesiegeSettlement, walker.DefaultBehavior);
            Assert.Equal("ROT_town9", walker.TargetSettlement.StringId);
        }

        [Fact]
        public void NightKingsDeathHandsTheWalkersCastlesToTheNearestHideoutsOwnerAndEndsTheirClan()
        {
            string output = Play("kill lord_of_ROTclan_126", "wait 1");
            Assert.Contains("The Army Of The Dead Is No More", output);
            Assert.True(WhiteWalkers.IsEliminated);
            Assert.Equal("looters", Settlement.Find("castle_S6").OwnerClan.StringId);
            Assert.Equal("looters", Settlement.Find("castle_S5").OwnerClan.StringId);
        }

        [Fact]
        public void PlayingAsAWightShowsItsPopupAtCharacterCreationsEndAndOffersAWalkerToServe()
        {
            // The player's character and clan chosen as a wight of the White Walkers' culture, in a copy of the world.
            string world = SandBoxGameManager.WorldXmlPath;
            string wightWorld = Path.Combine(Path.GetTempPath(), "rot-wight-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(wightWorld, File.ReadAllText(world)
                .Replace("<NPCCharacter id=\"main_hero\" name=\"Player\" occupation=\"Lord\" is_hero=\"true\" culture=\"Culture.vlandia\"", "<NPCCharacter id=\"main_hero\" name=\"Player\" occupation=\"Lord\" is_hero=\"true\" culture=\"Culture.whitewalker\" race=\"2\"")
                .Replace("<Faction id=\"player_faction\" name=\"Player Clan\" owner=\"Hero.main_hero\" culture=\"Culture.vlandia\"", "<Faction id=\"player_faction\" name=\"Player Clan\" owner=\"Hero.main_hero\" culture=\"Culture.whitewalker\""));
            string output;
            try
            {
                SandBoxGameManager.WorldXmlPath = wightWorld;
                output = Play("start Into the Realm");
            }
            finally
            {
                SandBoxGameManager.WorldXmlPath = world;
                File.Delete(wightWorld);
            }

            Assert.Contains("[inquiry] Playing as a Wight", output);
            Assert.All(Kingdom.All, k => Assert.True(FactionManager.IsAtWarAgainstFaction(Clan.PlayerClan, k)));
            Assert.False(FactionManager.IsAtWarAgainstFaction(Clan.PlayerClan, WhiteWalkers));

            Assert.Contains("Select a White Walker", Play("answer yes", "wait 1"));
            Assert.Contains("[menu enlistment_wait]", Play("answer 0", "wait 1"));
            Assert.Equal(Hero.Find("lord_of_ROTclan_126"), Traverse.Create(AccessTools.Field(typeof(SubModule), "EnlistmentBehavior").GetValue(null)).Field<Hero>("EnlistedHero").Value);
        }
    }
}
