/*
 * Drives a running campaign through text commands and checks dragons as mounts. It covers which
 * mount the dragon behavior sees as equipped, and shows that the daily tick's breeding and finding
 * of mounts never changes the dragon count. It also shows that loot and upgrade requirements leave
 * dragons out, and that a dragon turns a prisoner's execution into a cutscene with a yes/no
 * question. The last two tests follow a tavern dialog that either opens or closes a fight with a
 * thief, and the fight's outcome decides whether the red dragon ends up in the party's roster.
 */
using System.Linq;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace ROT.Tests
{
    // Dragons on the campaign map (mount, perks, loot, upgrades, execution) and the Valyrian thief's quest that wins one.
    public class DragonCampaignTests : MapJobTest
    {
        /// <summary>
        /// Any missing link from horse component to monster usage yields null, which fails the ==
        /// true test, so non-mounts and ordinary horses both give false.
        /// </summary>
        private static bool IsDragon(ItemObject item) => item.HorseComponent?.Monster?.MonsterUsage?.StartsWith("dragon") == true;

        /// <summary>
        /// Reads SubModule's static DragonBehavior field by reflection and calls its DragonEquipped
        /// for the main hero, so the tests get the behavior's own verdict instead of inspecting
        /// equipment slots.
        /// </summary>
        private static bool DragonEquipped() => Traverse.Create(AccessTools.Field(typeof(SubModule), "DragonBehavior").GetValue(null)).Method("DragonEquipped", Hero.MainHero).GetValue<bool>();

        // Runs the main party's daily tick n times; returns the mounts it holds then.
        private static ItemRoster DailyTicks(int n)
        {
            for (int i = 0; i < n; i++)
            {
                // Only the main party's daily tick is dispatched, so party-level daily logic such
                // as the perks' breeding and finding runs without advancing the whole campaign.
                CampaignEventDispatcher.Instance.DailyTickParty(MobileParty.MainParty);
            }

            return MobileParty.MainParty.ItemRoster;
        }

        [Fact]
        public void ADragonIsEquippedAsTheMountAndShownWithTheDragonThumbnail()
        {
            // The inventory line names the item's image, which must be the dragon thumbnail.
            Assert.Contains("Black Dragon x1 (image dragon_thumbnail)", Play("give dragon_black", "inventory"));
            Play("equip dragon_black");
            Assert.True(DragonEquipped());
            // Equipping an ordinary mount must turn the behavior's verdict back to false.
            Play("equip courser");
            Assert.False(DragonEquipped());
        }

        [Fact]
        public void ThePerksBreedAndFindMountsButNeverADragon()
        {
            Play("give dragon_black 3");
            // With no perks, a hundred days leave exactly the three dragons and nothing else in
            // the roster.
            Assert.Equal(3, DailyTicks(100).Sum(e => e.Amount));

            // Dragons count among the animals but are never bred: alone they breed nothing, with a courser only it is bred.
            Play("perk Breeder");
            Assert.Equal(3, DailyTicks(300).Sum(e => e.Amount));
            Play("give courser");
            ItemRoster roster = DailyTicks(600);
            // More than the one courser given shows that breeding did run, which makes the
            // unchanged dragon total below meaningful.
            Assert.True(roster.GetItemNumber(Item("courser")) > 1);
            Assert.Equal(3, roster.Where(e => IsDragon(e.EquipmentElement.Item)).Sum(e => e.Amount));

            Play("perk BeastWhisperer");
            roster = DailyTicks(300);
            // The found mount must be something other than a dragon or a courser, which proves
            // that finding ran, while the dragon total still stays at 3.
            Assert.Contains(roster, e => e.EquipmentElement.Item.IsMountable && !IsDragon(e.EquipmentElement.Item) && e.EquipmentElement.Item != Item("courser"));
            Assert.Equal(3, roster.Where(e => IsDragon(e.EquipmentElement.Item)).Sum(e => e.Amount));
        }

        [Fact]
        public void DragonsAndTheirThumbnailsAreNeverLooted()
        {
            // The caravan's spoils list its grain but nothing with Dragon in its name.
            string loot = Play("battle caravan_1", "endbattle win");
            Assert.Contains("OtherInventory: Grain x10", loot);
            Assert.DoesNotContain("Dragon", loot);
            Play("battle party_rot_squires", "endbattle win");
            // Winning against this party must not add the young dragon item to the main party's
            // roster.
            Assert.Equal(0, MobileParty.MainParty.ItemRoster.GetItemNumber(Item("rot_young_dragon")));
        }

        [Fact]
        public void ADragonDoesNotMeetAnUpgradesMountRequirement()
        {
            // Recruited levies can become riders, who need a horse.
            Play("wait 24", "recruit main town_B2");
            // With only a young dragon in the roster, the Rider upgrade is marked unavailable.
            // With a palfrey, the same line ends straight after the requirement. Carriage returns
            // are stripped so the newline check holds whatever line endings the output uses.
            Assert.Contains("Levy x6, upgrade to Footman, upgrade to Rider (needs horse) unavailable", Play("give rot_young_dragon", "party"));
            Assert.Contains("Levy x6, upgrade to Footman, upgrade to Rider (needs horse)\n", Play("give rot_palfrey", "party").Replace("\r", ""));
        }

        [Fact]
        public void APlayerOnADragonExecutesAPrisonerByDragonFire()
        {
            Hero gregor = Hero.Find("lord_4_21");
            // Executing while mounted on the dragon gives a scene and a question instead of a
            // death, so the prisoner stays alive until the answer is given.
            string scene = Play("capture lord_4_21", "equip dragon_black", "party execute lord_4_21");
            Assert.Contains("[scene scn_cutscene_execution_dragon] Player gives Gregor Clegane to the fire.", scene);
            Assert.Contains("no: Spare", scene);
            Assert.True(gregor.IsAlive);
            Assert.Contains("dragon_fire_air_cutscene plays on dragon", Play("answer yes"));
            Assert.False(gregor.IsAlive);
        }

        [Fact]
        public void ExecutionIsSparedOnRequestRefusedForTeenagersAndPlainWithoutADragon()
        {
            Play("capture lord_4_21", "capture lord_5_7", "capture lord_1_5", "equip dragon_black");
            // Answering no to the dragon-fire question spares the prisoner.
            Play("party execute lord_4_21", "answer no");
            Assert.True(Hero.Find("lord_4_21").IsAlive);
            // This prisoner gets no scene at all and survives the order.
            Assert.DoesNotContain("[scene", Play("party execute lord_5_7"));
            Assert.True(Hero.Find("lord_5_7").IsAlive);

            // Once the dragon is swapped for a courser, execution happens at once, with no dragon
            // text, and the prisoner dies.
            Play("equip courser");
            Assert.DoesNotContain("dragon", Play("party execute lord_1_5"));
            Assert.False(Hero.Find("lord_1_5").IsAlive);
        }

        // The beggar's story up to his question, answered with the given line.
        private string HearTheBeggar(int answer)
        {
            // Two "say 1" lines carry the story forward, the third picks the reply, and endmission
            // closes the tavern scene so the next conversation can start elsewhere.
            SpeakTo("tavern", "Valyrian Beggar");
            return Play("say 1", "say 1", "say " + answer, "endmission");
        }

        [Fact]
        public void TheBeggarsQuestLeadsToAFightWithTheThiefThatWinsTheRedDragon()
        {
            // The beggar and the thief are both met in this town.
            Play("enter town_ES2");
            // Reply 1 takes the quest.
            Assert.Contains("farewell and good luck", HearTheBeggar(1));
            SpeakTo("center", "Valyrian Thief");
            // Reply 0 provokes the thief, and a 200-point blow by the player ends the fight.
            string fight = Play("say 0", "hit " + Agent("Valyrian Thief") + " 200");
            Assert.Contains("You threaten a dragon, you die like a sheep!", fight);
            Assert.Contains("Red Dragon added to Inventory", fight);
            // Winning closes the mission by itself, and the red dragon is already in the roster.
            Assert.Null(Mission.Current);
            Assert.Equal(1, MobileParty.MainParty.ItemRoster.GetItemNumber(Item("dragon_red")));

            Play("leave", "enter town_ES2");
            // After the quest is won, the beggar no longer appears in the tavern.
            Assert.DoesNotContain("Valyrian Beggar", Play("walk tavern", "agents"));
        }

        [Fact]
        public void TheThiefOnlyFightsAPlayerWhoTookTheQuestAndALostFightEndsIt()
        {
            Play("enter town_ES2");
            // Reply 0 turns the beggar down, so the thief only gives a line and no fight starts.
            Assert.Contains("smart guy", HearTheBeggar(0));
            Assert.Contains("Aegon is a pretender, he doesn't even have a dragon.", SpeakTo("center", "Valyrian Thief"));
            Play("endmission");

            HearTheBeggar(1);
            SpeakTo("center", "Valyrian Thief");
            // Here the thief is named last, as the striker, so the fight is lost. The mission
            // still ends, but no dragon is given and the thief is gone on return.
            Play("say 0", "hit 0 200 " + Agent("Valyrian Thief"));
            Assert.Null(Mission.Current);
            Assert.Equal(0, MobileParty.MainParty.ItemRoster.GetItemNumber(Item("dragon_red")));
            Play("leave", "enter town_ES2");
            Assert.DoesNotContain("Valyrian Thief", Play("walk center", "agents"));
        }
    }
}
