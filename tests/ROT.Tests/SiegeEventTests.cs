/*
 * Runs the scripted siege chains (Blackwater, the Wall, the Bastards) through console commands and
 * checks each stage. Stages are the warning, the siege event and its popup, the army mustering,
 * the night assault, the pledge menu and the outcome event. The Bastards chain first needs
 * StoryAtWinterfell to set up the kingdoms and owners it expects. Tests set the calendar with
 * Clock, use OnlyEvents to name the events that may run, and read private event fields through
 * Traverse. The last test saves and loads mid-siege to check that the running events, their static
 * Instance and their party references are restored.
 */
using System.IO;
using HarmonyLib;
using ROT.Events;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using Xunit;

namespace ROT.Tests
{
    // The scripted sieges (Blackwater, the Wall, the Bastards): notice, siege event, pledge menus and outcome event.
    public class SiegeEventTests : EventTest
    {
        // As the story stands by the Battle of the Bastards: Robb is dead, the Boltons hold Winterfell for the
        // Westerlands with the Umbers and Karstarks, and Jon Snow is King in the North.
        private static void StoryAtWinterfell()
        {
            KillCharacterAction.ApplyByMurder(Lord("lord_5_1"));
            // These three houses are joined to vlandia before Winterfell changes hands.
            foreach (string house in new[] { "clan_empire_south_3", "clan_battania_5", "clan_sturgia_6" })
            {
                ChangeKingdomAction.ApplyByJoinToKingdom(House(house), Kingdom.Find("vlandia"));
            }
            ChangeOwnerOfSettlementAction.ApplyByDefault(Lord("lord_1_17"), Settlement.Find("town_B2"));
            // The clan joins battania before it is made battania's ruling clan.
            ChangeKingdomAction.ApplyByJoinToKingdom(House("clan_battania_6"), Kingdom.Find("battania"));
            ChangeRulingClanAction.Apply(Kingdom.Find("battania"), House("clan_battania_6"));
        }

        [Theory]
        [InlineData("Blackwater", 170, "[BlackwaterEventWarning]", 177, "Battle of the Blackwater", "lord_1_11", "town_EW4")]
        [InlineData("Wall", 260, "EventTitle: Freefolk March South", 274, "Freefolk Attack The Wall", "lord_2_3", "ROT_castle60")]
        [InlineData("Bastards", 350, "[influence] Snow +2000", 357, "Battle of the Bastards", "lord_5_17", "town_B2")]
        public void DailyTickWarnsOfTheSiegeFirstAndStartsItOnItsDay(string chain, int warnDay, string warning, int siegeDay, string title, string leaderId, string seatId)
        {
            if (chain == "Bastards")
            {
                StoryAtWinterfell();
            }
            // Only the chain's three events are named, so no other scripted event can add output
            // to the days checked.
            OnlyEvents(chain + "SiegeNotificationEvent", chain + "SiegeEvent", chain + "Event");
            // The clock is set two days before the warning day: the first daily tick must show
            // nothing and the second the warning. The siege start is checked the same way below.
            Clock(warnDay - 2, 0);
            Assert.DoesNotContain("EventTitle", Play("days 1"));
            Assert.Contains(warning, Play("days 1"));

            Clock(siegeDay - 2, 0);
            Assert.DoesNotContain("EventTitle", Play("days 1"));
            Assert.Contains("EventTitle: " + title, Play("days 1"));
            Assert.True(Event(chain + "SiegeEvent").IsActive);

            // Nobody joins: the leader lays the siege himself, the assault is fought out within its night, and the outcome follows.
            Assert.Contains("[siege] " + Lord(leaderId).PartyBelongedTo.Name + " besieges " + Settlement.Find(seatId).Name, Play("press ExecuteDone", "wait 2"));
            Play("days 5");
            // Within five days the siege ends and its outcome event has run exactly once.
            Assert.False(Event(chain + "SiegeEvent").IsActive);
            Assert.Equal(1, Event(chain + "Event").TotalEvents);
        }

        [Fact]
        public void AFreedSiegeLeaderRaisesANewPartyAndHisNoticeFollows()
        {
            OnlyEvents("BlackwaterSiegeNotificationEvent", "BlackwaterSiegeEvent", "BlackwaterEvent");
            // The leader is captured before the warning window. By the time the notice appears he
            // must be leading a party of his own.
            Play("capture lord_1_11");
            Clock(168, 0);
            // The two-day steps from day 168 first pass with no event, then reach the Blackwater
            // warning.
            Assert.DoesNotContain("EventTitle", Play("days 2"));
            Assert.Contains("[BlackwaterEventWarning]", Play("days 2"));
            Assert.Same(Lord("lord_1_11"), Lord("lord_1_11").PartyBelongedTo.LeaderHero);
        }

        [Theory]
        [InlineData("Blackwater", "lord_1_11", "town_EW4", "lord_4_14", "join_encounter_stannis", "dragonstone", 180, 22, 0.4f, true, "Stannis Claims the Iron Throne")]
        [InlineData("Blackwater", "lord_1_11", "town_EW4", "lord_4_14", "join_encounter_stannis", "dragonstone", 180, 22, 0.4f, false, "Stannis Retreats to Dragonstone")]
        [InlineData("Wall", "lord_2_3", "ROT_castle60", "lord_5_17", "join_encounter_mance", "freefolk", 267, 22, 0.4f, true, "Freefolk Overwhelm")]
        [InlineData("Wall", "lord_2_3", "ROT_castle60", "lord_5_17", "join_encounter_mance", "freefolk", 267, 22, 0.4f, false, "Wildlings Routed")]
        [InlineData("Bastards", "lord_5_17", "town_B2", "lord_5_20", "join_encounter_jon", "battania", 357, 21, 0.1f, true, "Stark Homecoming")]
        [InlineData("Bastards", "lord_5_17", "town_B2", "lord_5_20", "join_encounter_jon", "battania", 357, 21, 0.1f, false, "Ramsay Holds Winterfell")]
        public void SiegeRunsFromItsPopupThroughTheNightAssaultToTheOutcomeOfWhoeverWon(string chain, string leaderId, string seatId, string defenderId,
            string join, string besiegers, int day, int hour, float militiaShare, bool win, string title)
        {
            Settlement seat = Settlement.Find(seatId);
            MobileParty leader = Lord(leaderId).PartyBelongedTo;
            MobileParty defender = Lord(defenderId).PartyBelongedTo;
            if (chain == "Bastards")
            {
                StoryAtWinterfell();
            }
            // The notification event is left out, because the siege is triggered directly by
            // command.
            OnlyEvents(chain + "SiegeEvent", chain + "Event");
            EventBase siege = Event(chain + "SiegeEvent");

            // Continue shuts the defenders in; the next hour gathers the besiegers' army.
            Play("rot.trigger_event " + chain + "SiegeEvent", "press ExecuteDone", "wait 1");
            // After the popup closes and an hour passes, the defender must be inside the seat with
            // its AI disabled, and the leader must lead an army of more than one party.
            Assert.Same(seat, defender.CurrentSettlement);
            Assert.True(defender.Ai.IsDisabled);
            Army army = leader.Army;
            Assert.True(army.Parties.Count > 1);
            // The army musters by the seat's walls (Davos a little off King's Landing's shore).
            Assert.All(army.Parties, p => Assert.True(p.Position2D.Distance(seat.Position2D) < 25f, p.Name + " musters at " + p.Position2D));
            // The leader's default behaviour must be to besiege the settlement.
            Assert.Equal(AiBehavior.BesiegeSettlement, leader.DefaultBehavior);

            // The player joins the besiegers; the camp is ready a day later.
            Play("siege " + leaderId + " " + seatId, "enter " + seatId, "option " + join, "days 1");
            // Choosing the besiegers' pledge option puts the player's clan in the besiegers'
            // kingdom.
            Assert.Equal(besiegers, Clan.PlayerClan.Kingdom.StringId);
            // The assault waits for its night.
            Clock(day, hour - 2);
            // With hour 22 the clock is set to 20. The first hour passes with no map event and the
            // second starts the assault.
            Play("wait 1");
            Assert.Null(leader.MapEvent);
            Play("wait 1");
            Assert.NotNull(leader.MapEvent);
            // Militia are set to a share of the army's size, with both sides truncated to int. An
            // army of 600 at 0.4 gives 240 militia; the Bastards chain uses 0.1.
            Assert.Equal((int)(army.TotalManCount * militiaShare), (int)seat.Militia);
            Assert.Contains("[menu encounter]", Play("wait 2"));
            Assert.Same(leader.MapEvent, MobileParty.MainParty.MapEvent);
            // Only the Bastards chain must use the ROT_battle_bastards scene; the other chains
            // must get some other scene.
            Assert.Equal(chain == "Bastards", PlayerEncounter.GetBattleSceneForMapPatch(default) == "ROT_battle_bastards");

            // The battle ends either way; the siege with it, and the outcome follows on the next day.
            Play("endbattle " + (win ? "win" : "lose"), "wait 1");
            // A win must leave the seat in the leader's faction and a loss must not. In both cases
            // the siege event ends after one run and the army is disbanded.
            Assert.Equal(win, seat.MapFaction == leader.MapFaction);
            Assert.False(siege.IsActive);
            Assert.Equal(1, siege.TotalEvents);
            Assert.Null(leader.Army);
            if (!win)
            {
                // The defenders who held are free to go again.
                Assert.False(defender.Ai.IsDisabled);
            }
            // The chain's outcome popup, with the title for who won, appears on the next daily
            // tick.
            Assert.Contains("EventTitle: " + title, Play("days 1"));
        }

        [Theory]
        [InlineData("BlackwaterSiegeEvent", "lord_1_11", "town_EW4", "join_encounter_kl: Pledge to Iron Throne (Break-In).",
            "join_encounter_kl: Pledge to Iron Throne (Assault Siege Camp).", "join_encounter_stannis: Pledge to Stannis (Join the Siege).", "vlandia")]
        [InlineData("WallSiegeEvent", "lord_2_3", "ROT_castle60", "join_encounter_wall: Help the Night's Watch (Break-In).",
            "join_encounter_wall: Help Night's Watch (Assault Siege Camp).", "join_encounter_mance: Help the Freefolk (Join the Besiegers).", "nightswatch")]
        [InlineData("BastardsSiegeEvent", "lord_5_17", "town_B2", "join_encounter_winterfell: Help Ramsay(Break-In).",
            "join_encounter_winterfell: Help Ramsay(Assault Siege Camp).", "join_encounter_jon: Help the Jon Snow(Join the Besiegers).", "vlandia")]
        public void PledgeMenuOffersAKingdomlessPlayerEachSideAtTheBesiegedSeat(string siege, string leaderId, string seatId, string breakIn, string assault, string join, string defenders)
        {
            if (siege == "BastardsSiegeEvent")
            {
                StoryAtWinterfell();
            }
            Play("rot.trigger_event " + siege, "siege " + leaderId + " " + seatId);
            // A kingdomless player entering the besieged seat must see exactly three pledge
            // options; no fourth line may exist.
            string offered = Play("enter " + seatId);
            Assert.Contains("  1 " + breakIn, offered);
            Assert.Contains("  2 " + assault, offered);
            Assert.Contains("  3 " + join, offered);
            Assert.DoesNotContain("  4 ", offered);

            // Break-In: a mercenary of the defenders, on to the host's break-in menu.
            Assert.Contains("[menu break_in_menu]", Play("option 1"));
            // Break-In makes the player a mercenary of the defenders, and then option 1 is no
            // longer offered at the seat.
            Assert.Equal(defenders, Clan.PlayerClan.Kingdom.StringId);
            Assert.DoesNotContain("  1 ", Play("enter " + seatId));

            // Assault Siege Camp: a mercenary of the defenders, meeting the besiegers' leader.
            ChangeKingdomAction.ApplyByLeaveWithRebellionAgainstKingdom(Clan.PlayerClan);
            Assert.Contains("[menu encounter]", Play("enter " + seatId, "option 2"));
            Assert.Equal(defenders, Clan.PlayerClan.Kingdom.StringId);
            // The encounter opened by that option must be with the besiegers' leader's party.
            Assert.Same(Lord(leaderId).PartyBelongedTo.Party, PlayerEncounter.EncounteredParty);
        }

        [Theory]
        [InlineData("Blackwater", "lord_1_11", "town_EW4", 180, 22, 0.4f)]
        [InlineData("Wall", "lord_2_3", "ROT_castle60", 267, 22, 0.4f)]
        [InlineData("Bastards", "lord_5_17", "town_B2", 357, 21, 0.1f)]
        public void LeaderAlreadyBesiegingTheSeatAloneGetsHisArmyForTheNightAssault(string chain, string leaderId, string seatId, int day, int hour, float militiaShare)
        {
            if (chain == "Bastards")
            {
                StoryAtWinterfell();
            }
            OnlyEvents(chain + "SiegeEvent", chain + "Event");
            MobileParty leader = Lord(leaderId).PartyBelongedTo;
            // The leader is sent to besiege the seat before the popup closes. A day later he must
            // still have gathered an army of more than one party.
            Play("rot.trigger_event " + chain + "SiegeEvent", "siege " + leaderId + " " + seatId, "press ExecuteDone", "wait 1", "days 1");
            Assert.True(leader.Army.Parties.Count > 1);

            // The clock is set one hour before the assault hour, so one hour of waiting must start
            // the battle and set the militia share.
            Clock(day, hour - 1);
            Play("wait 1");
            Assert.NotNull(leader.MapEvent);
            Assert.Equal((int)(leader.Army.TotalManCount * militiaShare), (int)Settlement.Find(seatId).Militia);
        }

        [Fact]
        public void PlayerInTheScriptedSiegeLeavesThePledgeMenuAndStartsTheSiegeByMeetingTheEnemy()
        {
            // The event is fetched before OnlyEvents narrows the list, and the same object is
            // inspected after the commands below.
            EventBase siege = Event("BlackwaterSiegeEvent");
            OnlyEvents("BlackwaterSiegeEvent");
            Play("rot.trigger_event BlackwaterSiegeEvent", "press ExecuteDone", "wait 1", "siege lord_1_11 town_EW4", "enter town_EW4", "option join_encounter_stannis");
            // Pledging to Stannis puts the player's party in the leader's own siege event.
            Assert.Same(Lord("lord_1_11").PartyBelongedTo.SiegeEvent, MobileParty.MainParty.SiegeEvent);

            Assert.EndsWith("[menu] closed" + System.Environment.NewLine, Play("menu join_siege_event"));
            // Opening join_siege_event only closes the menu, and the private SiegeStarted flag
            // stays false until the encounter menu opens.
            Assert.False(Traverse.Create(siege).Field<bool>("SiegeStarted").Value);
            Play("menu encounter");
            Assert.True(Traverse.Create(siege).Field<bool>("SiegeStarted").Value);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BlackwaterOutcomeCrownsStannisOrScattersHisBannermen(bool stannisHolds)
        {
            if (stannisHolds)
            {
                // Giving town_EW4 to lord_1_11 first makes the outcome read as a Stannis win.
                ChangeOwnerOfSettlementAction.ApplyByDefault(Lord("lord_1_11"), Settlement.Find("town_EW4"));
            }
            string popup = Play("rot.trigger_event BlackwaterEvent");
            Assert.Contains(stannisHolds ? "[BlackwaterEventStannisWin]" : "EventTitle: Stannis Retreats to Dragonstone", popup);
            // Whichever way the battle went, ROTlord_1 dies and lord_4_2 leads ROTclan_1.
            // ROT_castle61 goes to clan_empire_west_3 only when Stannis holds.
            Assert.False(Lord("ROTlord_1").IsAlive);
            Assert.Same(Lord("lord_4_2"), House("ROTclan_1").Leader);
            Assert.Equal(stannisHolds, Settlement.Find("ROT_castle61").OwnerClan == House("clan_empire_west_3"));

            Play("press ExecuteDone");
            // The house moves are checked only after ExecuteDone closes the popup.
            Assert.Equal(stannisHolds ? "dragonstone" : "vlandia", House("clan_empire_west_6").Kingdom.StringId);
            Assert.Equal(stannisHolds ? "dragonstone" : "empire", House("ROTclan_16").Kingdom.StringId);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BastardsOutcomeDestroysTheLosersHouse(bool jonHolds)
        {
            StoryAtWinterfell();
            if (jonHolds)
            {
                // Giving Winterfell to lord_5_17 first makes the outcome read as Jon's win.
                ChangeOwnerOfSettlementAction.ApplyByDefault(Lord("lord_5_17"), Settlement.Find("town_B2"));
            }
            Assert.Contains(jonHolds ? "EventTitle: Stark Homecoming" : "EventTitle: Ramsay Holds Winterfell", Play("rot.trigger_event BastardsEvent", "press ExecuteDone"));
            Assert.Equal(jonHolds, House("clan_empire_south_3").IsEliminated);
            Assert.Equal(!jonHolds, House("clan_battania_6").IsEliminated);
            Assert.Equal(!jonHolds, Lord("lord_5_20").IsAlive);
            // The winner's kingdom ruler follows the result: clan_battania_6 after Jon's win,
            // clan_battania_1 otherwise.
            Assert.Equal(jonHolds ? "clan_battania_6" : "clan_battania_1", Kingdom.Find("battania").RulingClan.StringId);
            // After Ramsay's win the Karstarks and Umbers go back to the North.
            Assert.Equal(jonHolds ? "vlandia" : "battania", House("clan_sturgia_6").Kingdom.StringId);
            Assert.Equal(jonHolds ? "vlandia" : "battania", House("clan_battania_5").Kingdom.StringId);
        }

        [Fact]
        public void RunningEventsGoOnAfterSaveAndLoad()
        {
            // A temporary file holds the save and is deleted right after the load.
            string file = Path.GetTempFileName();
            OnlyEvents("BlackwaterSiegeEvent", "RenlyDeathEvent");
            // The Renly event and the siege are started together, so both must survive the load.
            Play("rot.trigger_event RenlyDeathEvent", "rot.trigger_event BlackwaterSiegeEvent", "press ExecuteDone", "wait 1");
            Clock(14, 1);
            Play("save " + file, "load " + file);
            File.Delete(file);

            EventBase siege = Event("BlackwaterSiegeEvent");
            // After the load, the event list count, the siege's active state and its private party
            // and army references are checked again.
            Assert.Equal(26, Events.Count);
            Assert.True(siege.IsActive);
            // The event type's static Instance must point to the loaded event object.
            Assert.Same(siege, AccessTools.Field(siege.GetType(), "Instance").GetValue(null));
            Assert.Same(Lord("lord_1_11").PartyBelongedTo, Traverse.Create(siege).Field<MobileParty>("SiegeLeaderParty").Value);
            Assert.Same(Lord("lord_1_11").PartyBelongedTo, Traverse.Create(siege).Field<Army>("SiegeArmy").Value.LeaderParty);
            // The King's Landing centre scene must still be swapped after the load.
            Assert.Equal("ROT_kings_landing2", Settlement.Find("town_EW4").LocationComplex.GetLocationWithId("center").GetSceneName(0));
            Play("capture lord_1_11");
            // Capturing the siege leader while the siege runs leaves him free.
            Assert.False(Lord("lord_1_11").IsPrisoner);

            // The first daily tick after a load runs no event; Renly's fortnight ends on the next.
            Play("days 1");
            Assert.True(Lord("lord_1_9").IsAlive);
            Play("days 1");
            Assert.False(Lord("lord_1_9").IsAlive);
        }
    }
}
