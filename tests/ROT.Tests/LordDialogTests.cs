/*
 * Drives the lord dialogs through Play commands and checks the printed output and the game state
 * left behind: duels with lords and with the Night King, a kingdomless clan joining the player's
 * kingdom, house troops and Kingsguard bought from a castellan, and a captive lord sent to the
 * Wall. Dialog lines are chosen by index with say, menu entries by id with option, and counts in a
 * purchase prompt with answer, so each test depends on the order of lines in its dialog. State is
 * set up both through commands such as relation, gold and join and by assigning hero and clan
 * properties directly.
 */
using System.Linq;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using Xunit;

namespace ROT.Tests
{
    // What the player asks of a lord face to face: duels, a kingdomless clan for the player's kingdom,
    // a castellan's house troops, and a captive lord sent to the Wall.
    public class LordDialogTests : CampaignTest
    {
        /// <summary>
        /// Reads SubModule's static DuelsBehavior field by reflection, so a test can inspect the
        /// duel behaviour's private fields such as nkDefeated and NKBattle.
        /// </summary>
        private static Traverse Duels => Traverse.Create(typeof(SubModule)).Field("DuelsBehavior");

        /// <summary>
        /// Counts the player party's men of one troop id across every roster element with that id,
        /// and returns 0 when there are none.
        /// </summary>
        private static int Troops(string id)
        {
            return MobileParty.MainParty.MemberRoster.GetTroopRoster().Where(e => e.Character.StringId == id).Sum(e => e.Number);
        }

        [Fact]
        public void AChallengedLordMeetsThePlayerInTheArena()
        {
            // say 2 picks the duel challenge among the lord's lines, and the duel is then fought
            // in the arena of the town the player entered.
            string output = Play("enter town_B2", "talk lord_5_1", "say 2");
            Assert.Contains("[menu Duels] Robb Stark waits for you, blade drawn.", output);
            Assert.Contains("[mission] arena duel town_B2_arena against Robb Stark", Play("option duel_fight"));
            // hit 1 500 strikes agent 1, the opponent, for 500, which ends the duel in the
            // player's favour.
            Assert.Contains("You have bested Robb Stark in single combat.", Play("hit 1 500"));
        }

        [Fact]
        public void ADuelIsRefusedAcrossClanTiersOrWhenWoundedAndCanBeLostOrWithdrawn()
        {
            // Here the fourth argument makes agent 1 the striker and the player, agent 0, the
            // target, so the duel is lost.
            Assert.Contains("Walder Frey has bested you in single combat.", Play("talk lord_1_5", "say 2", "option duel_fight", "hit 0 500 1"));
            // Withdrawing from the duel menu must leave the challenge open, which the next talk
            // checks.
            Play("talk lord_1_3", "say 2", "option duel_withdraw");
            // Carriage returns are removed so the check on the trailing newline holds whatever
            // line ending the output uses.
            Assert.Contains("I challenge you to a duel!\n", Play("talk lord_1_3").Replace("\r", ""));

            // With 10 hit points the player is unfit, and the challenge line is shown disabled
            // rather than hidden.
            Hero.MainHero.HitPoints = 10;
            Assert.Contains("(disabled: No one is fit to fight a duel now.)", Play("talk lord_1_3"));
            // The wound is still in force here, yet the tier refusal is the message shown, so the
            // clan tier check wins when both apply.
            Clan.PlayerClan.Tier = 1;
            Assert.Contains("(disabled: Edmure Tully will not duel someone whose house is so far from his own.)", Play("talk lord_1_3"));
            // A captive lord gets no challenge line at all, not even a disabled one.
            Assert.DoesNotContain("I challenge you", Play("capture lord_1_17", "talk lord_1_17"));
        }

        [Fact]
        public void AttackingTheNightKingsHostOffersHisDuelAndBeatingHimIsRecorded()
        {
            // Attacking the Night King's party opens the duel menu before any field battle.
            string output = Play("battle party_lord_of_ROTclan_126");
            Assert.Contains("[menu nk_Duel] The Night King steps out of the ranks of the dead", output);
            Assert.Contains("[mission] arena duel battle_terrain_a against The Night King", Play("option nk_duel_fight"));
            Assert.Contains("The Night King falls before you!", Play("hit 1 500"));
            // The defeat is recorded the moment the duel is won, before the battle itself ends.
            Assert.True(Duels.Field<bool>("nkDefeated").Value);
            Play("endbattle win");
            // Once the battle is won, the reference to the Night King's battle is cleared.
            Assert.Null(Duels.Field("NKBattle").GetValue());
        }

        [Fact]
        public void AWoundedPlayerCannotFaceTheNightKing()
        {
            // A player at 10 hit points still sees the duel option, but disabled.
            Hero.MainHero.HitPoints = 10;
            Assert.Contains("nk_duel_fight: Face the Night King (disabled: You cannot face the Night King now.)", Play("battle party_lord_of_ROTclan_126"));
            // Ends the battle that the attack opened.
            Play("endbattle win");
        }

        [Fact]
        public void AKingdomlessClanLeaderJoinsTheRulersKingdomForFiftyThousandAClanTier()
        {
            Clan pono = Clan.All.First(c => c.StringId == "clan_khuzait_1");
            // The leader's gold is read first, so the payment can be checked as a difference.
            int ponoGold = pono.Leader.Gold;
            // The player rules vlandia and has exactly 200000 gold. After the deal the player has
            // 0 and the leader has his old gold plus 200000, so the whole price goes to the
            // leader.
            string output = Play("join vlandia rule", "gold 200000", "talk lord_of_clan_khuzait_1", "say 0");
            Assert.Contains("[npc] I will join your cause, but I need many stags", output);
            Assert.Contains("[npc] Excellent! I will serve you from this day to the end of my days.", Play("say 0"));
            Assert.Equal(Clan.PlayerClan.Kingdom, pono.Kingdom);
            Assert.Equal(0, Hero.MainHero.Gold);
            Assert.Equal(ponoGold + 200000, pono.Leader.Gold);
        }

        [Fact]
        public void AKingdomlessClanLeaderAsksTheRulerAloneWaitsForThePriceRefusesAnEnemyAndJoinsAFriendAtOnce()
        {
            // A clan leader makes no offer while the player rules no kingdom.
            Assert.DoesNotContain("Now that your realm has fallen", Play("talk lord_of_clan_khuzait_1"));
            string output = Play("join vlandia rule", "talk lord_of_clan_khuzait_1", "say 0");
            // Without the gold, the accepting line stays listed but disabled, with the sum it
            // needs.
            Assert.Contains("0: Consider it done, welcome! You will always have a place at my table. (disabled: 200000 gold needed)", output);
            // say 1 turns him away, and he answers with a complaint about money.
            Assert.Contains("[npc] Even dispaced nobles require meat and mead", Play("say 1"));

            // At a relation of -50 he refuses outright, and his clan stays kingdomless.
            Assert.Contains("[npc] Serve you? be gone from my sight!", Play("relation lord_of_clan_khuzait_1 -50", "talk lord_of_clan_khuzait_1", "say 0"));
            Assert.Null(Clan.All.First(c => c.StringId == "clan_khuzait_1").Kingdom);
            // At a high relation he joins for nothing: the player never had gold, and the gold is
            // still 0 afterwards.
            Assert.Contains("[npc] You are honorable and proved worthy, my sword is yours", Play("relation lord_of_clan_khuzait_1 140", "talk lord_of_clan_khuzait_1", "say 0"));
            Assert.Equal(Clan.PlayerClan.Kingdom, Clan.All.First(c => c.StringId == "clan_khuzait_1").Kingdom);
            Assert.Equal(0, Hero.MainHero.Gold);
        }

        [Fact]
        public void TheCastellanSellsHouseTroopsAtTwoHundredEachToAFriendOfHisLord()
        {
            // A relation of 30 with the town's lord and 1000 gold come first, then the keep's menu
            // is opened.
            Play("relation lord_5_1 30", "gold 1000", "enter town_B2", "option town_keep");
            string output = Play("option speak_to_castellan", "say 0");
            Assert.Contains("[npc] My lord Robb Stark holds you in high regard.", output);
            // The count prompt lists 5 men for 1000 gold, which is 200 a man, and the player's
            // 1000 buys exactly those 5.
            Assert.Contains("1: 5 - (gold)1000", Play("say 0", "answer 0"));
            Play("answer 1");
            Assert.Equal(5, Troops("stark_levy"));
            Assert.Equal(0, Hero.MainHero.Gold);
        }

        [Fact]
        public void HouseTroopsAreRefusedToStrangersAndDuringASiegeButNotToTheOwner()
        {
            string output = Play("enter town_B2", "option town_keep", "option speak_to_castellan", "say 0");
            Assert.Contains("[npc] I'm afraid not.", output);
            // A stranger is refused, and the message names the relation of 30 that the lord needs.
            Assert.Contains("(disabled: Rodrik Cassel cannot allow you to recruit household troops because their lord, Robb Stark, does not know you well enough (30).)", output);

            // endmission leaves the keep scene before the relation is raised and the town is put
            // under siege.
            Play("endmission", "relation lord_5_1 30", "siege lord_4_1 town_B2");
            // Even with the needed relation, a siege closes the offer.
            Assert.Contains("(disabled: You cannot recruit house troops during a siege.)", Play("option speak_to_castellan", "say 0"));

            Play("endmission");
            // Once the town is given to the player, the owner is offered the troops at once, with
            // no relation check message.
            ChangeOwnerOfSettlementAction.ApplyByGift(Settlement.Find("town_B2"), Hero.MainHero);
            Assert.Contains("our men are at your disposal.\n  0: [Recruit Household Troops]\n", Play("option speak_to_castellan", "say 0").Replace("\r", ""));
        }

        // Issue 9 item 5: the Kingsguard at the Red Keep, for the king who holds it, cost 500 each.
        [Fact]
        public void KingsguardAtTheRedKeepAreForTheKingWhoHoldsItAtFiveHundredEach()
        {
            // A player who is not a king is refused, and the reason is shown on the disabled line.
            Assert.Contains("(disabled: Only a king who sits on the Iron Throne can recruit Kingsguards.)", Play("enter ROT_castle61", "option speak_to_castellan", "say 0"));
            // After taking rule of vlandia, the player is given 5000 gold and re-enters the
            // castle.
            Play("endmission", "leave", "join vlandia rule", "gold 5000", "enter ROT_castle61");
            string output = Play("option speak_to_castellan", "say 0", "say 0", "answer 0");
            Assert.Contains("[npc] Of course, Your Grace. How many men do you need?", output);
            // 5 Kingsguard cost 2500, or 500 each, which leaves 2500 of the 5000.
            Assert.Contains("1: 5 - (gold)2500", output);
            Play("answer 1");
            Assert.Equal(5, Troops("kingsguard_page"));
            Assert.Equal(2500, Hero.MainHero.Gold);
        }

        [Fact]
        public void TheKingSendsACaptiveLordToTheWallWhereHeJoinsTheNightsWatch()
        {
            Hero roose = Hero.Find("lord_1_17");
            // The lord must be a captive and the player a ruler before the Wall sentence is
            // offered.
            Play("capture lord_1_17", "join vlandia rule", "talk lord_1_17");
            Assert.Contains("By order of His Grace King Player, Roose Bolton is hereby sentenced to life on The Wall.", Play("say 2"));
            // The sentenced lord changes faction to the Night's Watch and is freed, rather than
            // staying a prisoner.
            Assert.Equal("nightswatch", roose.MapFaction.StringId);
            Assert.False(roose.IsPrisoner);
            // The sentence moves relations: the sentenced lord ends at -50, lord_5_1 at -10 and
            // lord_5_3 at 20.
            Assert.Equal(-50, roose.GetRelationWithPlayer());
            Assert.Equal(-10, Hero.Find("lord_5_1").GetRelationWithPlayer());
            Assert.Equal(20, Hero.Find("lord_5_3").GetRelationWithPlayer());
        }

        [Fact]
        public void TheWallIsRefusedForLeadersWomenFreeFolkAndEssosiAtWarWithTheWatchAndWithoutKingsLanding()
        {
            // Without a crown there is no sentence line at all.
            Assert.DoesNotContain("sentence you to life at The Wall", Play("capture lord_1_17", "talk lord_1_17"));
            Play("join vlandia rule");
            // Each refusal below is checked by capturing a lord of that kind and talking to him;
            // the reason appears on the disabled line or in the output.
            Assert.Contains("(disabled: You cannot send faction leaders to The Wall.)", Play("capture lord_5_1", "talk lord_5_1"));
            Assert.Contains("(disabled: You cannot send women to The Wall.)", Play("capture lord_5_13_1", "talk lord_5_13_1"));
            Assert.Contains("The Free Folk will not serve on The Wall.", Play("capture lord_2_19", "talk lord_2_19"));
            Assert.Contains("You can only sentence lords who live in Westeros to The Wall.", Play("capture lord_of_ROTclan_27", "talk lord_of_ROTclan_27"));
            // Declaring war on the Night's Watch bars every sentence, even for a lord the Wall
            // would otherwise accept.
            Assert.Contains("You cannot send anyone to The Wall while you are at war with the Night's Watch.", Play("war vlandia nightswatch", "talk lord_1_17"));
            // Ruling riverlands instead leaves the player's faction without King's Landing, so the
            // sentence is refused on that ground.
            Assert.Contains("Your faction must hold King's Landing to legitimately send a prisoner to The Wall.", Play("join riverlands rule", "talk lord_1_17"));
        }
    }
}
