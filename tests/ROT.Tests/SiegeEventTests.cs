using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using ROT.Events;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using Xunit;

namespace ROT.Tests
{
    // The scripted sieges (Blackwater, the Wall, the Bastards): the siege event, its pledge menus and its outcome event.
    public class SiegeEventTests : CampaignTest
    {
        internal static EventBase Event(string name)
        {
            object behavior = AccessTools.Field(typeof(SubModule), "EventBehavior").GetValue(null);
            return Traverse.Create(behavior).Field<List<EventBase>>("_events").Value.Single(e => e.GetType().Name == name);
        }

        // The event engine's first daily tick after a launch runs nothing; then every event but these is skipped.
        internal void OnlyEvents(params string[] names)
        {
            Play("days 1");
            object behavior = AccessTools.Field(typeof(SubModule), "EventBehavior").GetValue(null);
            foreach (EventBase e in Traverse.Create(behavior).Field<List<EventBase>>("_events").Value.Where(e => !names.Contains(e.GetType().Name)))
            {
                Play("rot.skip_event " + e.GetType().Name);
            }
        }

        private static void Clock(int day, int hour)
        {
            Campaign.Current.CurrentTime = day * 24 + hour;
        }

        [Theory]
        [InlineData("Blackwater", "lord_1_11", "town_EW4", "join_encounter_stannis", 180, 22, "dragonstone", true, "Stannis Claims the Iron Throne")]
        [InlineData("Blackwater", "lord_1_11", "town_EW4", "join_encounter_stannis", 180, 22, "dragonstone", false, "Stannis Retreats to Dragonstone")]
        [InlineData("Wall", "lord_2_3", "ROT_castle60", "join_encounter_mance", 267, 22, "freefolk", true, "Freefolk Overwhelm")]
        [InlineData("Wall", "lord_2_3", "ROT_castle60", "join_encounter_mance", 267, 22, "freefolk", false, "Wildlings Routed")]
        [InlineData("Bastards", "lord_5_17", "town_B2", "join_encounter_jon", 357, 21, "battania", true, "Stark Homecoming")]
        [InlineData("Bastards", "lord_5_17", "town_B2", "join_encounter_jon", 357, 21, "battania", false, "Ramsay Holds Winterfell")]
        public void SiegeChainRunsFromItsPopupThroughTheNightAssaultToTheOutcomeOfWhoeverWon(string chain, string leaderId, string seatId, string join, int day, int hour, string besiegers, bool win, string title)
        {
            Settlement seat = Settlement.Find(seatId);
            MobileParty leader = Hero.Find(leaderId).PartyBelongedTo;
            if (chain == "Bastards")
            {
                // As the story has it by then: the Boltons hold Winterfell for the Westerlands, Jon is King in the North.
                ChangeKingdomAction.ApplyByJoinToKingdom(Clan.Find("clan_empire_south_3"), Kingdom.Find("vlandia"));
                ChangeOwnerOfSettlementAction.ApplyByDefault(Hero.Find("lord_1_17"), seat);
                ChangeKingdomAction.ApplyByJoinToKingdom(Clan.Find("clan_battania_6"), Kingdom.Find("battania"));
            }
            OnlyEvents(chain + "SiegeEvent", chain + "Event");
            EventBase siege = Event(chain + "SiegeEvent");
            Play("rot.trigger_event " + chain + "SiegeEvent", "press ExecuteDone", "wait 1");
            Army army = leader.Army;
            Assert.NotNull(army);

            Play("siege " + leaderId + " " + seatId, "enter " + seatId, "option " + join, "days 1");
            Assert.Equal(besiegers, Clan.PlayerClan.Kingdom.StringId);
            Clock(day, hour - 1);
            string assault = Play("wait 3");
            var tr = Traverse.Create(siege);
            System.IO.File.WriteAllText("/tmp/t2dbgA_" + chain + win + ".txt", assault + "\nmainSiege=" + MobileParty.MainParty.SiegeEvent + " camp=" + MobileParty.MainParty.BesiegerCamp + " leaderSiege=" + leader.SiegeEvent + " sl=" + tr.Field("SiegeLeaderParty").GetValue() + " started=" + tr.Field("SiegeStarted").GetValue() + " leaderME=" + leader.MapEvent + " mainME=" + MobileParty.MainParty.MapEvent + " seatSiege=" + seat.SiegeEvent);
            Assert.Contains("[menu encounter]", assault);
            Assert.Same(leader.MapEvent, MobileParty.MainParty.MapEvent);

            string ended = Play("endbattle " + (win ? "win" : "lose"), "show settlement " + seatId, "show hero " + leaderId, "wait 1", "show settlement " + seatId);
            System.IO.File.WriteAllText("/tmp/t2dbg_" + chain + win + ".txt", ended);
            Assert.False(siege.IsActive);
            Assert.Equal(1, siege.TotalEvents);
            Assert.Equal(win, seat.MapFaction == leader.MapFaction);
            string outcome = Play("days 1");
            Assert.Contains("EventTitle: " + title, outcome);
        }
    }
}
