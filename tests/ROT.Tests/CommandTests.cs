/*
 * Calls each rot.* command through the launcher's verb runner, with the arguments as a list, and
 * checks the text returned and the state the command changed. The module's behaviours are read
 * from SubModule's statics by reflection through Module, WarList and Event. Choices the commands
 * open are answered through the information managers, so a test follows a command from the call to
 * its result. Moved parties, settlements, cheat mode, missions, popups and custom wars are put
 * back in finally blocks, by popping the state or by DeleteWar, so that later tests start from the
 * same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using ROT.CampaignBehaviors;
using ROT.Events;
using SandBox.View.Map;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Engine;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ViewModelCollection.Inquiries;
using TaleWorlds.ScreenSystem;
using Xunit;

namespace ROT.Tests
{
    // The console commands (rot.*), each called as the launcher's console calls it.
    public class CommandTests : CampaignTest
    {
        private static string Run(string command, params string[] args)
        {
            // The words after the command name are passed as a list, the way the console splits
            // them.
            return Launcher.Verbs.RunCommand(command, args.ToList());
        }

        // The module keeps its behaviours in internal statics of SubModule.
        internal static T Module<T>(string field)
        {
            // The target is null because the fields are static; a wrong T makes the cast throw.
            return (T)AccessTools.Field(typeof(SubModule), field).GetValue(null);
        }

        /// <summary>
        /// The list is reached through the private Wars property, so adding or deleting wars shows
        /// up in it at once.
        /// </summary>
        internal static List<ROTStorylineWar> WarList => Traverse.Create(Module<ROTStorylineWars>("StorylineWars")).Property<List<ROTStorylineWar>>("Wars").Value;

        private static void DeleteWar(ROTStorylineWar war)
        {
            // With Traverse, a method runs only when GetValue is called; without it, no war is
            // deleted.
            Traverse.Create(Module<ROTStorylineWars>("StorylineWars")).Method("DeleteCustomWar", war).GetValue();
        }

        private static EventBase Event(string name)
        {
            object behavior = Module<object>("EventBehavior");
            // Single throws if no event, or more than one, has that type name.
            return Traverse.Create(behavior).Field<List<EventBase>>("_events").Value.Single(e => e.GetType().Name == name);
        }

        [Fact]
        public void GetPositionReportsTheMainPartyPosition()
        {
            Vec2 before = MobileParty.MainParty.Position2D;
            MobileParty.MainParty.Position2D = new Vec2(12.5f, 40f);
            try
            {
                // Both numbers are printed without trailing zeros.
                Assert.Equal("Main Party Position: (12.5, 40)", Run("rot.get_position"));
            }
            finally
            {
                MobileParty.MainParty.Position2D = before;
            }
        }

        [Fact]
        public void ToggleExtraGearRequirementsSetsTheSettingFromZeroOrOneOnly()
        {
            object core = Module<object>("CoreBehavior");
            // A local function, so that each call reads the field again after a command.
            bool Setting() => Traverse.Create(core).Field<bool>("ExtraGearRequirements").Value;

            Assert.Equal("Extra gear requirements disabled.", Run("rot.toggle_extra_gear_skill_requirements", "0"));
            Assert.False(Setting());
            // Anything but 0 or 1 is answered with the format and leaves the setting unchanged.
            Assert.StartsWith("Format is", Run("rot.toggle_extra_gear_skill_requirements", "true"));
            Assert.False(Setting());
            Assert.Equal("Extra gear requirements enabled.", Run("rot.toggle_extra_gear_skill_requirements", "1"));
            Assert.True(Setting());
        }

        [Fact]
        public void UnlockTownTradersEnablesTheTradersMenuOptions()
        {
            GameMenu keep = Campaign.Current.GameMenuManager.GetGameMenu("castle_keep");
            GameMenuOption pycelle = keep.MenuOptions.Single(o => o.IdString == "speak_to_maester_pycelle");
            Settlement before = MobileParty.MainParty.CurrentSettlement;
            // The menu condition is read with the party placed in the Red Keep and is then put
            // back.
            MobileParty.MainParty.CurrentSettlement = Settlement.Find("ROT_castle61");
            try
            {
                var args = new MenuCallbackArgs(new MenuContext(keep), pycelle.Text);
                // The option is shown but disabled until the command unlocks the traders.
                Assert.True(pycelle.GetConditionsHold(args));
                Assert.False(args.IsEnabled);

                Assert.StartsWith("Good Master Thorzak, Maester Pycelle", Run("rot.unlock_town_traders"));

                args = new MenuCallbackArgs(new MenuContext(keep), pycelle.Text);
                Assert.True(pycelle.GetConditionsHold(args));
                Assert.True(args.IsEnabled);
            }
            finally
            {
                MobileParty.MainParty.CurrentSettlement = before;
            }
        }

        [Fact]
        public void TriggerEventStartsTheEventOnceAndOpensItsPopup()
        {
            Assert.StartsWith("Event not found: NoSuchEvent", Run("rot.trigger_event", "NoSuchEvent"));

            Assert.Equal("Event triggered!", Run("rot.trigger_event", "FistEvent"));
            EventBase fist = Event("FistEvent");
            Assert.True(fist.IsActive);
            // The popup is the active game state and holds the event; it is popped so later steps
            // do not run under it.
            GameState popup = GameStateManager.Current.ActiveState;
            Assert.Same(fist, Traverse.Create(popup).Property<EventBase>("Event").Value);
            GameStateManager.Current.PopState();

            // A second trigger is refused once the event has started.
            Assert.Equal("Event is already in progress or completed", Run("rot.trigger_event", "FistEvent"));
        }

        [Fact]
        public void SkipEventCountsTheEventAsRunWithoutStartingIt()
        {
            // A type that exists but is no event is refused with the list of events.
            string refused = Run("rot.skip_event", "ROT.SubModule");
            // The refusal lists the events, each name followed by a line break.
            Assert.StartsWith("Event not found: ROT.SubModule", refused);
            Assert.Contains("NedEvent" + Environment.NewLine, refused);

            Assert.Equal("Event skipped!", Run("rot.skip_event", "NedEvent"));
            EventBase ned = Event("NedEvent");
            // Skipping counts one run but leaves the event inactive, so it cannot be triggered
            // afterwards.
            Assert.Equal(1, ned.TotalEvents);
            Assert.False(ned.IsActive);
            Assert.Equal("Event is already in progress or completed", Run("rot.trigger_event", "NedEvent"));
        }

        [Fact]
        public void FocusPartyMovesTheMapCameraToTheNamedHerosParty()
        {
            // "player" matches in any case and prints nothing; the camera moves to the main party.
            Assert.Equal("", Run("rot.focus_party", "pLaYeR"));
            Assert.Equal(MobileParty.MainParty.Position2D, MapScreen.Instance.CameraPosition);

            // Several words are joined into one name; a hero with no party is refused.
            Assert.Equal("Bronze Yohn Royce does not belong to a party", Run("rot.focus_party", "Yohn", "Royce"));
            Assert.Equal("Could not find Nobody", Run("rot.focus_party", "Nobody"));
        }

        [Fact]
        public void EditStorylineWarsOpensThePopupOfTheWars()
        {
            Assert.Equal("Success", Run("rot.edit_storyline_wars"));
            var layer = (GauntletLayer)Module<GlobalLayer>("StorylinePopupManager").Layer;
            var popup = (MultiSelectionQueryPopUpVM)layer.Movies.Single().ViewModel;
            // The popup lists one entry per war, and its affirmative action closes it.
            Assert.Equal(WarList.Count, popup.InquiryElements.Count);
            popup.ExecuteAffirmativeAction();
            Assert.Empty(layer.Movies);
        }

        [Fact]
        public void CommandsRefuseWithoutCheatModeAndAnswerWrongArgumentsWithTheirFormat()
        {
            string[] wrong =
            {
                "add_custom_war x", "delete_custom_war x", "unlock_town_traders x", "skip_event", "trigger_event", "spawn_weapon",
                "toggle_extra_gear_skill_requirements", "focus_party help", "edit_storyline_wars x", "get_position"
            };
            // The first word is the command and the rest are its arguments.
            string Call(string line) => Run("rot." + line.Split(' ')[0], line.Split(' ').Skip(1).ToArray());
            CampaignCheats.CheatMode = false;
            try
            {
                // With cheat mode off, every command except edit_storyline_wars is refused before
                // its arguments are read.
                Assert.All(wrong.Where(c => !c.StartsWith("edit")), c => Assert.Equal("Cheat mode is disabled!", Call(c)));
                // Editing the storyline wars needs no cheats.
                Assert.StartsWith("Format is", Call("edit_storyline_wars x"));
            }
            finally
            {
                CampaignCheats.CheatMode = true;
            }

            // get_position, the last one, is called without arguments, which is its right form, so
            // it is left out of the format check.
            Assert.All(wrong.Take(9), c => Assert.StartsWith("Format is \"rot." + c.Split(' ')[0] + "\"", Call(c)));
        }

        // Answers the command's faction choice with the two factions offered at these places; returns the war it made.
        private static ROTStorylineWar AddCustomWar(int first, int second)
        {
            // The command prints nothing and opens a choice of factions, whose identifiers are the
            // factions.
            Assert.Equal(string.Empty, Run("rot.add_custom_war"));
            MultiSelectionInquiryData choice = MBInformationManager.CurrentMultiSelectionInquiry;
            var factions = choice.InquiryElements.Select(e => (IFaction)e.Identifier).ToList();
            Assert.True(MBInformationManager.AnswerMultiSelectionInquiry(new[] { first, second }));
            return WarList.Single(w => w.IsCustom && w.Faction1 == factions[first] && w.Faction2 == factions[second]);
        }

        [Fact]
        public void AddCustomWarMakesAWarBetweenTheTwoFactionsChosenWithItsFlavorText()
        {
            Assert.Equal(string.Empty, Run("rot.add_custom_war"));
            MultiSelectionInquiryData choice = MBInformationManager.CurrentMultiSelectionInquiry;
            var offered = choice.InquiryElements.Select(e => (IFaction)e.Identifier).ToList();
            // The choice offers every kingdom and every clan that is not a bandit faction.
            Assert.Equal(Kingdom.All.Count + Clan.All.Count(c => !c.IsBanditFaction), offered.Count);
            Assert.DoesNotContain(offered, f => f.IsBanditFaction);
            IFaction vale = offered.Single(f => f.StringId == "empire");
            IFaction royce = offered.Single(f => f.StringId == "clan_empire_north_1");
            int before = WarList.Count;

            Assert.True(MBInformationManager.AnswerMultiSelectionInquiry(new[] { offered.IndexOf(vale), offered.IndexOf(royce) }));
            ROTStorylineWar war = WarList.Last();
            Assert.Equal(before + 1, WarList.Count);
            Assert.True(war.IsCustom);
            Assert.Same(vale, war.Faction1);
            Assert.Same(royce, war.Faction2);

            // Flavour text is limited to 60 characters: 61 is refused and 60 is kept.
            Assert.False(InformationManager.AnswerTextInquiry(new string('x', 61)));
            Assert.True(InformationManager.AnswerTextInquiry(new string('x', 60)));
            Assert.Equal(new string('x', 60), war.FlavorText.ToString());

            // The same pair, either way round, is already at an enforced war: nothing is added and no text is asked.
            Run("rot.add_custom_war");
            Assert.True(MBInformationManager.AnswerMultiSelectionInquiry(new[] { offered.IndexOf(royce), offered.IndexOf(vale) }));
            Assert.Equal(before + 1, WarList.Count);
            Assert.Null(InformationManager.CurrentTextInquiry);
            DeleteWar(war);
        }

        [Fact]
        public void DeleteCustomWarOffersOnlyCustomWarsAndDeletesTheOneChosen()
        {
            // Answering null skips the flavour text of each war.
            ROTStorylineWar first = AddCustomWar(0, 1);
            InformationManager.AnswerTextInquiry(null);
            ROTStorylineWar second = AddCustomWar(0, 2);
            InformationManager.AnswerTextInquiry(null);
            int before = WarList.Count;

            Assert.Equal(string.Empty, Run("rot.delete_custom_war"));
            MultiSelectionInquiryData choice = MBInformationManager.CurrentMultiSelectionInquiry;
            // Only the custom wars are offered, in the order they were added; index 1 chooses the
            // second.
            Assert.Equal(new[] { first, second }, choice.InquiryElements.Select(e => e.Identifier));
            Assert.True(MBInformationManager.AnswerMultiSelectionInquiry(new[] { 1 }));

            Assert.Equal(before - 1, WarList.Count);
            Assert.DoesNotContain(second, WarList);
            Assert.Contains(first, WarList);
            DeleteWar(first);
        }

        [Fact]
        public void SpawnWeaponPutsTheItemIntoTheMissionScene()
        {
            // Outside a mission the command is refused.
            Assert.Equal("You must be in a mission", Run("rot.spawn_weapon", "rot_easter_sword"));

            Settlement redKeep = Settlement.Find("ROT_castle61");
            Mission mission = CampaignMission.OpenTownCenterMission("red_keep_center", redKeep.LocationComplex.GetLocationWithId("center"), null, 1);
            try
            {
                // The mission is ticked once before the first spawn.
                mission.Tick(0.1f);
                Assert.Equal("Unable to find an ItemObject with id no_such_item", Run("rot.spawn_weapon", "no_such_item"));

                // With no main agent the item goes where the camera is, and with one, where the agent stands.
                mission.CameraFrame = new MatrixFrame(Mat3.Identity, new Vec3(3f, 4f, 5f));
                Assert.Equal("Spawned Valyrian Steel Sword at (3, 4, 5)", Run("rot.spawn_weapon", "rot_easter_sword"));
                // A player-controlled agent is spawned at (7, 8, 9), so the next spawn is placed
                // there.
                mission.SpawnAgent(new AgentBuildData(CharacterObject.PlayerCharacter).Controller(true).InitialPosition(new Vec3(7f, 8f, 9f)));
                Assert.Equal("Spawned Valyrian Steel Sword at (7, 8, 9)", Run("rot.spawn_weapon", "rot_easter_sword"));

                // Finds the spawned items by their script and checks them in the order they were
                // spawned.
                var spawned = mission.Scene.Entities.Where(e => e.HasScriptOfType<SpawnedItemEntity>()).ToList();
                Assert.Equal(new[] { new Vec3(3f, 4f, 5f), new Vec3(7f, 8f, 9f) }, spawned.Select(e => e.GlobalPosition));
                Assert.All(spawned, e => Assert.Equal("rot_easter_sword", e.GetFirstScriptOfType<SpawnedItemEntity>().WeaponCopy.Item.StringId));
            }
            finally
            {
                // Ending the mission takes one more tick, and then the mission's state is popped.
                mission.EndMission();
                mission.Tick(0.1f);
                GameStateManager.Current.PopState();
            }
        }
    }
}
