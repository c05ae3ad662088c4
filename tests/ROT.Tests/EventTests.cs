/*
 * Checks the module's story events on a live campaign. A shared base class reaches the module's
 * event behavior by reflection, can skip every event but the named ones and can set the clock.
 * After each test it clears leftover popups, the encounter and the siege. Tests start an event by
 * daily tick, by a kill or by rot.trigger_event, then advance whole days. They read popup text,
 * music, influence and death lines from command output, plus deaths, leaders, owners, kingdoms and
 * wars. Effects often come a day or more after the popup, so timing is asserted day by day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using ROT.CampaignBehaviors;
using ROT.Events;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Inventory;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using Xunit;

namespace ROT.Tests
{
    // What the story-event tests share: the module's events and the campaign clock.
    public abstract class EventTest : CampaignTest, IDisposable
    {
        // The host keeps the player's encounter and siege, and the popups' screens, past a campaign: a test leaves none.
        public void Dispose()
        {
            // Popups may be stacked, so states are popped until the top one is no longer a popup.
            while (GameStateManager.Current.ActiveState is EventPopupState)
            {
                GameStateManager.Current.PopState();
            }
            PlayerEncounter.Finish();
            PlayerSiege.ClosePlayerSiege();
        }

        /// <summary>
        /// The behavior is re-read from SubModule's static field on every access.
        /// </summary>
        private static object Behavior => AccessTools.Field(typeof(SubModule), "EventBehavior").GetValue(null);

        /// <summary>
        /// This is the behavior's own private list, so the tests see each event's live IsActive and
        /// TotalEvents.
        /// </summary>
        protected static List<EventBase> Events => Traverse.Create(Behavior).Field<List<EventBase>>("_events").Value;

        /// <summary>
        /// Single throws when no event has that type name, so a misspelled name fails at once.
        /// </summary>
        protected static EventBase Event(string name) => Events.Single(e => e.GetType().Name == name);

        protected static Hero Lord(string id) => Hero.Find(id);

        protected static Clan House(string id) => Clan.Find(id);

        // The engine's first daily tick after a launch runs nothing; then every other event is skipped, as rot.skip_event does.
        protected void OnlyEvents(params string[] names)
        {
            Play("days 1");
            foreach (EventBase e in Events.Where(e => !names.Contains(e.GetType().Name)))
            {
                // SkipEvent is called for every event type whose name is not listed; a misspelled
                // name here matches nothing, and then every event is skipped.
                AccessTools.Method(Behavior.GetType(), "SkipEvent").Invoke(Behavior, new object[] { e.GetType() });
            }
        }

        // Sets the campaign clock to that day and hour; no tick runs in between.
        protected static void Clock(int day, int hour)
        {
            // The clock counts hours, so Clock(13, 0) sets 312; the daily tick that follows then
            // moves to day 14.
            Campaign.Current.CurrentTime = day * 24 + hour;
        }
    }

    // The story events (src/Events): started by the daily tick or rot.trigger_event, each with its popup, music and effects.
    public class EventTests : EventTest
    {
        [Fact]
        public void DailyTickStartsAStoryEventWithItsPopupMusicAndEffects()
        {
            EventBase ned = Event("NedEvent");
            OnlyEvents("NedEvent");
            // With only this event left, it is still inactive before its daily tick.
            Assert.False(ned.IsActive);

            string day2 = Play("days 1");
            Assert.Contains("[EventXml]" + Environment.NewLine + "  EventTitle: Execution of Ned Stark" + Environment.NewLine
                + "  EventUpperText: Ned Stark has just been executed for treason.", day2);
            Assert.Contains("[music] segment 418", day2);
            Assert.Contains("[influence] Stark +3000", day2);
            // -80 each way, held at the host's floor.
            Assert.Equal(-100, Lord("ROTlord_1").GetRelation(Lord("lord_5_1")));
            // The popup state on top of the stack carries the event that opened it.
            Assert.Same(ned, Traverse.Create(GameStateManager.Current.ActiveState).Property<EventBase>("Event").Value);
            Play("press ExecuteDone");
            // Pressing done removes the popup state.
            Assert.IsNotType<EventPopupState>(GameStateManager.Current.ActiveState);

            // Its conditions no longer hold, so the next daily tick ends it for good.
            Assert.True(ned.IsActive);
            Play("days 1");
            Assert.False(ned.IsActive);
            Assert.Equal(1, ned.TotalEvents);
        }

        [Theory]
        [InlineData(null, "RickardKarstarkExecutionEvent", "lord_2_18", "clan_sturgia_6", "lord_2_23", "clan_sturgia_6 dragonstone")]
        [InlineData(null, "JoffreyEvent", "ROTlord_1", "ROTclan_1", "lord_4_2", null)]
        [InlineData(null, "RamsayEvent", "lord_1_17", "clan_empire_south_3", "lord_1_29", "clan_sturgia_6 vlandia")]
        [InlineData(null, "JeorMutinyEvent", "lord_5_3", "nightswatch", "ROTlord_568", null)]
        [InlineData("kill lord_5_1", "JonEvent", "ROTlord_568", "battania", "lord_5_17", "clan_battania_6 battania")]
        public void ADayAfterItsPopupTheEventKillsTheLordAndTheHeirTakesOver(string setup, string name, string victimId, string factionId, string heirId, string defection)
        {
            Hero victim = Lord(victimId);
            Hero heir = Lord(heirId);
            // A row names either a clan or a kingdom; when House finds no clan, the kingdom with
            // that id is used.
            IFaction faction = (IFaction)House(factionId) ?? Kingdom.Find(factionId);
            OnlyEvents(name);
            // The JonEvent row kills lord_5_1 first, before its event is triggered.
            if (setup != null)
            {
                Play(setup);
            }

            // The popup comes at once; half a day on nothing has changed, a day on the lord is dead.
            Assert.Contains("[EventXml]", Play("wait 12", "rot.trigger_event " + name));
            Play("days 1");
            Assert.True(victim.IsAlive);
            Play("days 1");
            Assert.False(victim.IsAlive);
            Assert.Same(heir, faction.Leader);
            if (defection != null)
            {
                // A defection is given as "clan kingdom", and the clan must end up in that
                // kingdom.
                string[] clanAndKingdom = defection.Split(' ');
                Assert.Equal(clanAndKingdom[1], House(clanAndKingdom[0]).Kingdom.StringId);
            }
            Assert.Equal(1, Event(name).TotalEvents);
        }

        [Fact]
        public void RiverlandsEventBindsTheTullysToRobbADayLater()
        {
            // Two days give the event's delayed effect time to run; both lords then stand at the
            // full 100 with lord_5_1.
            Play("rot.trigger_event RiverlandsDeclareWarEvent", "days 2");
            Assert.Equal(100, Lord("lord_1_50").GetRelation(Lord("lord_5_1")));
            Assert.Equal(100, Lord("lord_1_3").GetRelation(Lord("lord_5_1")));
        }

        [Fact]
        public void EastwatchGoesToStannisAndHisOwnSeatsToJoffreysHouse()
        {
            Hero stannis = Lord("lord_1_11");
            // Eastwatch goes to Stannis, while his other seats go to ROTlord_1 and to that lord's
            // clan.
            Play("rot.trigger_event EastwatchEvent", "days 2");
            Assert.Same(stannis, Settlement.Find("castle_B8").Owner);
            Assert.Same(Lord("ROTlord_1"), Settlement.Find("town_EW1").Owner);
            Assert.Same(House("clan_empire_west_2"), Settlement.Find("town_EW3").OwnerClan);
        }

        [Theory]
        [InlineData("DanyInvasionEvent", "lord_1_14", "town_EW1", "empire_s")]
        [InlineData("AegonInvasionEvent", "ROTlord_369", "town_EW3", "valyrian")]
        public void InvasionTakesItsSeatAndGoesToWarWithTheWesterlands(string name, string claimantId, string seatId, string kingdomId)
        {
            Hero claimant = Lord(claimantId);
            OnlyEvents(name);
            // The trigger plays the music at once, but the seat stays with its old owner until the
            // next day.
            Assert.Contains("[music] segment 426", Play("rot.trigger_event " + name));
            Assert.NotSame(claimant, Settlement.Find(seatId).Owner);

            // One day on, the claimant holds the seat, gains 3000 influence and is at war with
            // vlandia.
            string landing = Play("days 1");
            Assert.Same(claimant, Settlement.Find(seatId).Owner);
            Assert.Contains("[influence] " + claimant.Name + " +3000", landing);
            Assert.True(Kingdom.Find(kingdomId).IsAtWarWith(Kingdom.Find("vlandia")));
            Assert.Equal(1, Event(name).TotalEvents);
        }

        [Theory]
        [InlineData("rot.trigger_event RenlyDeathEvent", 14, "lord_1_9", "stormlands", "dragonstone", "ROTclan_55", "town_EW3", "lord_1_11")]
        [InlineData("kill lord_1_11", 1, "lord_1_11", "dragonstone", "stormlands", "clan_empire_west_6", "town_EW1", "lord_1_9")]
        public void KingsDeathFoldsHisKingdomIntoHisBrothers(string start, int lastDay, string deadId, string foldedId, string heirKingdomId, string bannermanId, string seatId, string heirId)
        {
            Hero dead = Lord(deadId);
            Clan deadHouse = dead.Clan;
            OnlyEvents("RenlyDeathEvent", "StannisDeathEvent");
            // One row triggers Renly's event and lets it run to day 14; the other kills Stannis
            // and needs only day 1. Setting the clock to that last day means the single daily tick
            // that follows is the one that folds the kingdom.
            Play(start);
            Clock(lastDay, 0);
            Play("days 1");

            Assert.False(dead.IsAlive);
            Assert.True(Kingdom.Find(foldedId).IsEliminated);
            // The dead king's house is removed from the campaign altogether, not just left empty.
            Assert.DoesNotContain(deadHouse, Clan.All);
            Assert.Equal(heirKingdomId, House(bannermanId).Kingdom.StringId);
            Assert.Same(Lord(heirId), Settlement.Find(seatId).Owner);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RedWeddingHappensTwoWeeksOnUnlessItsHostsFallFirst(bool held)
        {
            Hero robb = Lord("lord_5_1");
            Hero greatjon = Lord("lord_5_16");
            Hero roose = Lord("lord_1_17");
            OnlyEvents("RedWeddingEvent");
            Assert.Contains("EventTitle: A Joyous Occasion", Play("rot.trigger_event RedWeddingEvent"));
            if (!held)
            {
                // Killing this lord beforehand means the wedding's hosts have fallen, so the
                // wedding must not happen.
                Play("kill lord_1_5");
            }

            // Setting day 13 makes the next tick fall on day 14, when Robb is still alive; the
            // tick after that decides the wedding.
            Clock(13, 0);
            Play("days 1");
            Assert.True(robb.IsAlive);
            string wedding = Play("days 1");
            Assert.Equal(held, wedding.Contains("EventTitle: The Red Wedding"));
            Assert.Equal(held, wedding.Contains("[death] Greatjon Umber (Executed, by Roose Bolton)"));
            Assert.Equal(!held, robb.IsAlive);
            Assert.Equal(!held, greatjon.IsAlive);
            Assert.True(roose.IsAlive);
            Assert.Equal(held, Settlement.Find("town_B2").Owner == roose);
            Assert.Equal(held, Settlement.Find("castle_B1").Owner == roose);
            // When the wedding is held, Roose's house moves to vlandia and takes town_B2 and
            // castle_B1; otherwise it stays with battania.
            Assert.Equal(held ? "vlandia" : "battania", House("clan_empire_south_3").Kingdom.StringId);
            Assert.Equal(1, Event("RedWeddingEvent").TotalEvents);
        }

        [Fact]
        public void RooseDeathEventShowsItsPopupAndChangesAfterTwoWeeks()
        {
            OnlyEvents("RooseDeathEvent");
            Play("rot.trigger_event RooseDeathEvent");
            Clock(13, 0);
            // On day 14 there is still no popup and no change; both come with the next tick.
            Assert.DoesNotContain("[EventXml]", Play("days 1"));
            Assert.Equal("battania", House("clan_empire_south_3").Kingdom.StringId);

            Assert.Contains("EventTitle: The Demise of Roose Bolton.", Play("days 1"));
            Assert.Equal("vlandia", House("clan_empire_south_3").Kingdom.StringId);
            Assert.Equal("battania", House("clan_sturgia_6").Kingdom.StringId);
            Assert.Equal("vlandia", House("clan_empire_north_3").Kingdom.StringId);
            // The house's leadership passes to lord_1_29, yet Roose himself stays alive.
            Assert.Same(Lord("lord_1_29"), House("clan_empire_south_3").Leader);
            Assert.True(Lord("lord_1_17").IsAlive);
        }

        [Fact]
        public void KingsLandingEventRewardsALordOfBothTheCityAndTheRedKeepWithTheArmory()
        {
            OnlyEvents("KingsLandingEvent");
            // Taking town_EW4 alone does not satisfy the event, so the next day brings no popup.
            Play("siege main town_EW4", "menu menu_siege_strategies", "option menu_siege_strategies_lead_assault", "option attack", "endbattle win");
            Assert.DoesNotContain("[EventXml]", Play("days 1"));

            // Owning ROT_castle61 as well completes the condition, and the following daily tick
            // starts the event.
            ChangeOwnerOfSettlementAction.ApplyByDefault(Hero.MainHero, Settlement.Find("ROT_castle61"));
            Assert.Contains("EventTitle: The Iron Throne is Yours", Play("days 1"));
            Assert.Contains("[inventory] King's Landing Armory", Play("press ExecuteDone"));
            // Assert.Equal compares the armory's items as a sequence, so their order counts as
            // well.
            Assert.Equal(new[] { "rhaegar_pauldrons", "rhaegar_helmet", "rhaegar_boots", "rhaegar_gauntlets", "rhaegar_plate", "baratheon_hammer", "baratheon_crown" },
                InventoryManager.CurrentOtherRoster.Select(e => e.EquipmentElement.Item.StringId));
            Assert.Equal(1, Event("KingsLandingEvent").TotalEvents);
        }

        [Fact]
        public void NightKingDeathEventStartsOnlyWhenTheNightKingDies()
        {
            OnlyEvents("NightKingDeathEvent");
            // Days pass with no popup until the Night King dies; an hour after his death the event
            // starts.
            Assert.DoesNotContain("[EventXml]", Play("days 1"));
            Play("kill lord_of_ROTclan_126");
            Assert.Contains("EventTitle: The Army Of The Dead Is No More", Play("wait 1"));
        }
    }
}
