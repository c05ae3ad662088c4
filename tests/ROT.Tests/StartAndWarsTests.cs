/*
 * Exercises the module from start to finish against the campaign that CampaignTest and the
 * launcher host set up. Load-time checks run either in a child launcher process or through
 * SubModule methods invoked by reflection. The war tests drive the running campaign with Play
 * commands and read back the storyline war list and its popup. Private members are reached with
 * Traverse and AccessTools. Two tests patch host methods with Harmony and always unpatch in
 * finally, so later tests see the methods unpatched. Call swaps Console.Out for one invocation
 * only, so its result holds just what that method printed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Bannerlord.UIExtenderEx;
using HarmonyLib;
using MCM.Abstractions.Base;
using ROT.CampaignBehaviors;
using SandBox;
using SandBox.ViewModelCollection.Missions.NameMarker;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Engine;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.GauntletUI.Data;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ViewModelCollection.Inquiries;
using TaleWorlds.ObjectSystem;
using TaleWorlds.ScreenSystem;
using Xunit;

namespace ROT.Tests
{
    // The module's load, a new campaign's start and the settings; the storyline wars, their popup and the UI mixins.
    public class StartAndWarsTests : CampaignTest
    {
        /// <summary>
        /// Evaluated on each access, so it follows whatever Launcher.Host holds at the moment of
        /// the call rather than a value fixed when the class loaded.
        /// </summary>
        private static SubModule Module => Launcher.Host.SubModule;

        /// <summary>
        /// Each access repeats the lookup by name instead of keeping a reference, so after a
        /// restart or reload it returns the behavior found then.
        /// </summary>
        private static ROTStorylineWars StorylineWars => CommandTests.Module<ROTStorylineWars>("StorylineWars");

        /// <summary>
        /// A fresh read on every access; the save and load test relies on this, keeping the list
        /// read before the reload in a local and comparing it with the one read after.
        /// </summary>
        private static List<ROTStorylineWar> Wars => CommandTests.WarList;

        /// <summary>
        /// Matching is order-sensitive, so War("a", "b") does not find a war stored as b against a.
        /// Single throws unless exactly one war matches, and the predicate dereferences Faction1,
        /// so it throws while any war in the list has a null first faction.
        /// </summary>
        private static ROTStorylineWar War(string kingdom1, string kingdom2) => Wars.Single(w => w.Faction1.StringId == kingdom1 && w.Faction2.StringId == kingdom2);

        private static ROTStorylineWar AddCustomWar(IFaction faction1, IFaction faction2)
        {
            // Invoked by name through Traverse whatever its access; GetValue returns the war the
            // method created, which tests then change directly or look for in Wars.
            return Traverse.Create(StorylineWars).Method("AddCustomWar", faction1, faction2).GetValue<ROTStorylineWar>();
        }

        /// <summary>
        /// Both ids go through Kingdom.Find, so this only compares kingdoms; checks against the
        /// player clan call FactionManager directly instead.
        /// </summary>
        private static bool AtWar(string faction1, string faction2) => FactionManager.IsAtWarAgainstFaction(Kingdom.Find(faction1), Kingdom.Find(faction2));

        /// <summary>
        /// The popup manager layer is cast to GauntletLayer to read the movies loaded on it; an
        /// empty sequence means no popup is open.
        /// </summary>
        private static IEnumerable<IGauntletMovie> PopupMovies => ((GauntletLayer)CommandTests.Module<GlobalLayer>("StorylinePopupManager").Layer).Movies;

        /// <summary>
        /// Single makes the read fail loudly when no popup, or more than one, is open, instead of
        /// returning the wrong view model.
        /// </summary>
        private static MultiSelectionQueryPopUpVM Popup => (MultiSelectionQueryPopUpVM)PopupMovies.Single().ViewModel;

        // A value a UI mixin binds on the view model, as the host's movie reads it.
        private static object Bound(object viewModel, string name)
        {
            // TryGetDataSourceValue fails when no mixin binds the name; the name is the assertion
            // message, so a failure shows which property was missing.
            Assert.True(UIExtender.TryGetDataSourceValue(viewModel, name, out object value), name);
            return value;
        }

        // Calls the module's own method that the host's hook calls; returns what it printed.
        private static string Call(string method, params object[] args)
        {
            // The current writer is kept so finally can restore it even when the invoked method
            // throws; otherwise every later test would print into this StringWriter.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Invoke wraps anything the method throws in TargetInvocationException, which
                // propagates only after the console has been restored.
                AccessTools.Method(typeof(SubModule), method).Invoke(Module, args);
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }

        [Fact]
        public void ModuleLoadSkipsTheSplashLeavesIntoTheRealmAloneInTheStartMenuAndTellsOfDiplomacy()
        {
            // The launcher run as a user runs it, with no input after its start menu.
            var start = new ProcessStartInfo("mono", "Launcher.exe --modules Native,SandBoxCore,Sandbox,ROT-Core,Diplomacy")
                { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            Process launcher = Process.Start(start);
            // Closing standard input right after start gives the launcher end of input after its
            // start menu, so it exits and ReadToEnd returns. Carriage returns are then stripped so
            // the expected text can use bare newlines.
            launcher.StandardInput.Close();
            string output = launcher.StandardOutput.ReadToEnd().Replace("\r", "");

            Assert.DoesNotContain("[splash]", output);
            Assert.Contains("[inquiry] Diplomacy Detected\nDiplomacy is compatible with this module.", output);
            // EndsWith proves the start menu was the last thing printed, with a single option and
            // nothing run after it.
            Assert.EndsWith("Start menu:\n  Into the Realm\n", output);

            // Without Diplomacy in the load order (the fixture's) no popup is shown.
            InquiryData before = InformationManager.CurrentInquiry;
            Call("LaunchDiplomacyCompatibilityPopup");
            // Assert.Same compares references, so even an equal but newly created inquiry would
            // fail the check.
            Assert.Same(before, InformationManager.CurrentInquiry);
        }

        /// <summary>
        /// Written by AnswerCancel while the message box patch is active; it is static because
        /// Harmony patch methods are static.
        /// </summary>
        private static readonly List<string> Boxes = new List<string>();

        // Stands in for the Windows Forms box (it needs a display): records it and answers Cancel, going on loading.
        private static bool AnswerCancel(object[] __args, ref object __result)
        {
            // __args holds the arguments in declaration order (text, caption, buttons, icon), so
            // each record reads caption, then buttons, then text, which is the prefix the test
            // checks.
            Boxes.Add(__args[1] + ": " + __args[2] + ": " + __args[0]);
            // Cancel is parsed into the runtime enum type of __result, so no compile-time
            // reference to the forms assembly is needed. Returning false skips the real Show.
            __result = Enum.Parse(__result.GetType(), "Cancel");
            return false;
        }

        [Fact]
        public void BannedIntegratedAndOverlappingModulesInTheLoadOrderAreListedInTheIncompatibilityBox()
        {
            var harmony = new Harmony("rot.tests.messagebox");
            Type forms = AccessTools.TypeByName("System.Windows.Forms.MessageBox");
            // The overload is chosen by parameter names because the forms types are known here
            // only by name.
            harmony.Patch(forms.GetMethods().Single(m => m.Name == "Show" && m.GetParameters().Select(p => p.Name).SequenceEqual(new[] { "text", "caption", "buttons", "icon" })),
                new HarmonyMethod(typeof(StartAndWarsTests), nameof(AnswerCancel)));
            // The real load order is restored in finally and every patch under this Harmony id is
            // removed, so later tests see neither the fake order nor the patched box.
            string[] loadOrder = Utilities.LoadOrder;
            Boxes.Clear();
            try
            {
                // The first call runs with the fixture's order. Boxes.Single below requires that
                // exactly one box was raised across both calls, so the fixture's order must raise
                // none.
                Call("CheckBannedModules");
                Utilities.LoadOrder = new[] { "Native", "MolochsDuels", "BannerKings", "RecruitYourOwnCulture", "StopStarvingYourselves", "ROT-Core", "TOR_Core" };
                Call("CheckBannedModules");
            }
            finally
            {
                Utilities.LoadOrder = loadOrder;
                harmony.UnpatchAll(harmony.Id);
            }

            // Each non-empty list ends its paragraph, in the order integrated, banned, overlapping.
            string[] paragraphs = Boxes.Single().Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);
            Assert.StartsWith("Mod Incompatibility Detected: OKCancel: ", paragraphs[0]);
            Assert.Equal(new[] { "MolochsDuels,StopStarvingYourselves", "BannerKings,TOR_Core", "RecruitYourOwnCulture" },
                paragraphs.Take(3).Select(p => p.Substring(p.LastIndexOf(": ", StringComparison.Ordinal) + 2)));
        }

        /// <summary>
        /// An empty subclass defined in the test assembly, so ValidateGameModel sees a model that
        /// belongs neither to the host nor to ROT.
        /// </summary>
        private class OtherModAgeModel : DefaultAgeModel
        {
        }

        [Fact]
        public void NewCampaignChainsTheModelsLoadsItsSpritesAndGivesBanditsTradeAndOneLeader()
        {
            // Each ROT model wraps the host's; the castle militia model wraps the ROT settlement militia model before it.
            var models = typeof(GameModels).GetProperties().Select(p => p.GetValue(Campaign.Current.Models)).Append(MissionGameModels.Current.AgentStatCalculateModel)
                .Where(m => m?.GetType().Namespace == "ROT.Models").ToList();
            // Requiring more than 20 stops Assert.All below from passing vacuously if the filter
            // matched almost nothing.
            Assert.True(models.Count > 20);
            // Each ROT model's _previousModel must be a host Default model. The castle militia
            // model is the one exception: it wraps the ROT settlement militia model, so that
            // prefix is expected instead.
            Assert.All(models, m => Assert.StartsWith(m.GetType().Name == "ROTEasyCastleMilitiaModel" ? "ROTSettlementMilitiaModel" : "Default",
                Traverse.Create(m).Field("_previousModel").GetValue().GetType().Name));

            Assert.True(UIResourceManager.SpriteData.SpriteCategories["ui_enlistment"].IsLoaded);

            // The two checks cover both cases: a village bound to its own castle, and one bound to
            // some other settlement.
            Assert.Same(Settlement.Find("castle_EN1"), Settlement.Find("castle_village_EN1_1").Village.TradeBound);
            Assert.NotSame(Settlement.Find("ROT_castle26"), Settlement.Find("ROT_castle26_village1").Village.TradeBound);

            // Every bandit clan must share this one hero as leader; the hero comes from a lord
            // template and belongs to the first bandit clan.
            Hero leader = Clan.BanditFactions.First().Leader;
            Assert.StartsWith("lord_", leader.Template.StringId);
            Assert.All(Clan.BanditFactions, c => Assert.Same(leader, c.Leader));
            Assert.Same(Clan.BanditFactions.First(), leader.Clan);

            // Another module's model stacked on a host model after ROT's gets the load-order warning; host and ROT models pass.
            Assert.Contains("Game Model Error: Please move ROT-Core below ROT.Tests", Call("ValidateGameModel", new OtherModAgeModel()));
            // Call returns console output, so an empty concatenation means neither the host model
            // nor a ROT model printed a warning.
            Assert.Equal("", Call("ValidateGameModel", new DefaultAgeModel()) + Call("ValidateGameModel", models[0]));
        }

        [Fact]
        public void SettingsAreReadBackFromTheSettingsFileAndTheOthersKeepTheirDefaults()
        {
            // The settings singleton is cached in the static _instance of GlobalSettings for
            // ROTSettingsMCM; clearing it forces the next access to build settings again.
            FieldInfo instance = AccessTools.Field(typeof(MCM.Abstractions.Base.Global.GlobalSettings<>).MakeGenericType(AccessTools.TypeByName("ROT.ROTSettingsMCM")), "_instance");
            string folder = Path.Combine(Path.GetTempPath(), "rot-settings-" + Guid.NewGuid());
            // The variable is set before the instance is created, so FilePath can follow it. The
            // new Guid keeps each run's folder separate.
            Environment.SetEnvironmentVariable("MCM_SETTINGS_DIR", folder);
            string file = ((BaseSettings)Activator.CreateInstance(instance.FieldType)).FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Only two keys are written. Ravens and RavenFlightTime must keep their defaults of
            // true and 3.
            File.WriteAllText(file, "{\"Duels\": false, \"SendRavenGoldCost\": 250}");
            try
            {
                // The game reads the file once, at its start.
                instance.SetValue(null, null);
                // Starting after the cache is cleared makes the campaign read the file. With Duels
                // false, ROTDuelsBehavior is left out while ROTRavenBehavior stays.
                Launcher.Host.StartOption("Into the Realm");

                Func<string, object> setting = name => AccessTools.Property(AccessTools.TypeByName("ROT.ROTSettings"), name).GetValue(null);
                Assert.Equal(new object[] { false, 250, true, 3 }, new[] { "Duels", "SendRavenGoldCost", "Ravens", "RavenFlightTime" }.Select(setting));
                Assert.Equal(new[] { "ROTRavenBehavior" }, Campaign.Current.CampaignBehaviors.Select(b => b.GetType().Name).Where(n => n == "ROTDuelsBehavior" || n == "ROTRavenBehavior"));
            }
            finally
            {
                // Clearing the variable and the cached instance means later tests build settings
                // from the default location rather than from the deleted folder.
                Environment.SetEnvironmentVariable("MCM_SETTINGS_DIR", null);
                instance.SetValue(null, null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void StorylineWarsSettingsButtonOpensThePopupOnce()
        {
            // A dead leader is bound as not alive, a living one as alive.
            string shown = Play("kill lord_of_clan_vlandia_3", "setting Storyline Wars").Replace("\r", "");
            // Output is normalized to bare newlines before matching the indented property dump.
            Assert.Contains("[StorylineWarsPopup]\n  TitleText: Edit Storyline Wars", shown);
            Assert.Contains("NameText: Lord Arryn\n  IsAlive: False", shown);
            Assert.Contains("NameText: Tywin Lannister\n  IsAlive: True", shown);
            MultiSelectionQueryPopUpVM popup = Popup;
            // Rows appear in StartDay order, and each row's Identifier is the war object itself.
            Assert.Equal(Wars.OrderBy(w => w.StartDay), popup.InquiryElements.Select(e => e.InquiryElement.Identifier));

            // Pressed again while it is open, the same popup stays.
            Assert.DoesNotContain("[StorylineWarsPopup]", Play("setting Storyline Wars"));
            Assert.Same(popup, Popup);
            Play("answer");
            // Answering closes the popup and unloads its movie from the layer.
            Assert.Empty(PopupMovies);
        }

        [Fact]
        public void StorylineWarsAreSeededAtTheStartAndDeclaredOnTheDailyTick()
        {
            Assert.Equal(26, Wars.Count);
            // Enum.GetValues returns values in ascending order, matching the OrderBy on the actual
            // ids. The first value is skipped on one side just as NONE is filtered out on the
            // other.
            Assert.Equal(Enum.GetValues(typeof(WarID)).Cast<WarID>().Skip(1), Wars.Select(w => w.Id).Where(id => id != WarID.NONE).Distinct().OrderBy(id => id));
            Assert.False(AtWar("dragonstone", "stormlands"));
            Assert.False(AtWar("pentos", "tyrosh"));
            // Neither pair is at war on day zero. Both are after two days, so the custom war is
            // declared by the same daily tick as the seeded ones.
            ROTStorylineWar custom = AddCustomWar(Kingdom.Find("pentos"), Kingdom.Find("tyrosh"));

            Play("days 2");
            Assert.True(AtWar("dragonstone", "stormlands"));
            Assert.True(AtWar("pentos", "tyrosh"));
            Assert.Contains(custom, Wars);
        }

        [Fact]
        public void WarsWaitForTheirStartDayAndTriggerStopAtTheirEndDayAndGoWithAnEliminatedKingdom()
        {
            // An end day of 1 means the custom war must be over after two days. The sarnor war is
            // fetched before its kingdom is destroyed so the reference can be looked for in the
            // list afterwards.
            AddCustomWar(Kingdom.Find("pentos"), Kingdom.Find("tyrosh")).EndDay = 1;
            ROTStorylineWar sarnor = War("sarnor", "empire_s");
            DestroyKingdomAction.Apply(Kingdom.Find("sarnor"));
            // Destroying the kingdom rewrites the war's flavor text at once, before any tick runs.
            Assert.Equal("The Sarnor is no more.", sarnor.FlavorText.ToString());

            Play("days 2");
            // These pairs are not at war after two days, so their wars wait for a later start day.
            Assert.False(AtWar("empire", "sturgia"));
            Assert.False(AtWar("empire", "vlandia"));
            Assert.False(AtWar("pentos", "tyrosh"));
            Assert.DoesNotContain(sarnor, Wars);
            Assert.False(AtWar("sarnor", "empire_s"));
        }

        [Fact]
        public void AWarWithAKingdomAbsentFromTheWorldStaysListedAndTheOthersAreStillDeclared()
        {
            string world = SandBoxGameManager.WorldXmlPath, trimmed = Path.GetTempFileName();
            // Every line naming the sarnor id is dropped and references to it as a super faction
            // are removed, so the world loads without that kingdom. The path is restored and the
            // copy deleted even if the start throws.
            File.WriteAllLines(trimmed, File.ReadLines(world).Where(l => !l.Contains("id=\"sarnor\"")).Select(l => l.Replace(" super_faction=\"Kingdom.sarnor\"", "")));
            SandBoxGameManager.WorldXmlPath = trimmed;
            try
            {
                Launcher.Host.StartOption("Into the Realm");
            }
            finally
            {
                SandBoxGameManager.WorldXmlPath = world;
                File.Delete(trimmed);
            }

            Play("days 2");
            Assert.True(AtWar("dragonstone", "stormlands"));
            // The war naming the missing kingdom stays listed with a null first faction, and it
            // does not stop the other wars being declared.
            Assert.Contains(Wars, w => w.Faction1 == null);
        }

        [Fact]
        public void StoryEventsSwitchTheirWars()
        {
            // Ids are sorted as strings, so the expected arrays are written alphabetically.
            List<string> Triggered() => Wars.Where(w => w.IsTriggered).Select(w => w.Id.ToString()).OrderBy(id => id).ToList();
            Assert.Equal(new[] { "FIVE_KINGS_WESTERLANDS_REACH" }, Triggered());

            ROTEvents.OnNedDeath();
            ROTEvents.OnRenlysDeath();
            ROTEvents.OnDaenerysInvasion();
            ROTEvents.OnAegonInvasion();
            ROTEvents.OnStealDaenerysDragon(MBObjectManager.Instance.GetObject<ItemObject>("dragon_red2"));
            // After these calls, seven wars are triggered and the one triggered at the start is
            // off.
            ROTEvents.OnTheRedWedding(true);
            var on = new[]
            {
                "AEGON_INVASION_WESTERLANDS", "DANY_INVASION_DORNE_WESTERLANDS", "DANY_INVASION_TARGARYEN_WESTERLANDS", "DANY_INVASION_VALE_WESTERLANDS",
                "DANYS_REVENGE", "FIVE_KINGS_NORTH_WESTERLANDS", "FIVE_KINGS_REACH_RIVERLANDS"
            };
            Assert.Equal(on, Triggered());
            Assert.Equal("The Vale allied with the King in the North", War("empire", "vlandia").FlavorText.ToString());

            // Robb murdered at the Red Wedding: the North's war on the Westerlands ends.
            ROTEvents.OnTheRedWedding(false);
            // A second OnTheRedWedding call, with false, turns off only
            // FIVE_KINGS_NORTH_WESTERLANDS and leaves the other six on.
            Assert.Equal(on.Where(id => id != "FIVE_KINGS_NORTH_WESTERLANDS"), Triggered());

            Play("days 2");
            Assert.True(AtWar("empire", "vlandia"));
            // A triggered war can involve the player clan directly, not only kingdoms.
            Assert.True(FactionManager.IsAtWarAgainstFaction(Kingdom.Find("empire_s"), Clan.PlayerClan));
        }

        [Fact]
        public void AWarUntickedOnTheKingdomScreensPopupIsNotDeclared()
        {
            // The kingdom screen shows the mixin's button bound to its command; pressing it opens
            // the same popup as the settings button.
            Assert.Contains("button StorylineWarsButton (EditStorylineWars)", Play("kingdom"));
            Play("press StorylineWarsButton");
            ROTStorylineWar war = War("dragonstone", "stormlands");
            // The row index is looked up rather than assumed, because rows are ordered by start
            // day. Answering with it unticks that war.
            int row = Popup.InquiryElements.ToList().FindIndex(e => e.InquiryElement.Identifier == war);
            Play("answer " + row, "close", "days 2");

            // Exactly that war ends up disabled, and the daily tick skips it.
            Assert.Equal(new[] { war }, Wars.Where(w => !w.IsEnabled));
            Assert.False(AtWar("dragonstone", "stormlands"));
        }

        [Fact]
        public void KingsDeclareWarOnAPlayerKingdomAttackingTheNightsWatch()
        {
            Play("join vlandia rule", "war vlandia nightswatch");
            Kingdom westerlands = Kingdom.Find("vlandia");
            // The player's own kingdom is excluded because it cannot be at war with itself.
            Assert.All(Traverse.Create(StorylineWars).Property<Kingdom[]>("NightsWatchDefenders").Value.Where(k => k != westerlands), k => Assert.True(k.IsAtWarWith(westerlands), k.Name.ToString()));
        }

        [Fact]
        public void KingsDeclareWarOnAPlayerKingdomTheNightsWatchAttacks()
        {
            // The setting is turned off only around these commands, which lets the Night's Watch
            // declare war on the player's kingdom.
            ModelTests.WithSetting("NightsWatchMayNotWar", false, () => Play("join vlandia rule", "war nightswatch vlandia"));
            Kingdom westerlands = Kingdom.Find("vlandia");
            Assert.All(Traverse.Create(StorylineWars).Property<Kingdom[]>("NightsWatchDefenders").Value.Where(k => k != westerlands),
                k => Assert.True(k.IsAtWarWith(westerlands) && !k.IsAtWarWith(Kingdom.Find("nightswatch")), k.Name.ToString()));
        }

        [Fact]
        public void StorylineWarsKeepTheirStateOverSaveAndLoad()
        {
            // A disabled war, an event change and a custom war against a clan cover every kind of
            // state that must survive.
            War("empire_w", "battania").IsEnabled = false;
            ROTEvents.OnNedDeath();
            AddCustomWar(Kingdom.Find("pentos"), Clan.PlayerClan);
            List<ROTStorylineWar> saved = Wars;
            string file = Path.GetTempFileName();
            Play("save " + file, "load " + file);
            File.Delete(file);

            // Every persisted field is compared by value. Flavor text is compared as a string
            // because the text objects are rebuilt on load.
            Func<ROTStorylineWar, object> state = w => (w.Faction1, w.Faction2, w.IsEnabled, w.IsTriggered, w.IsCustom, w.Id, w.StartDay, w.EndDay, w.FlavorText?.ToString());
            // An empty reference intersection proves loading built new war objects rather than
            // reusing the old ones.
            Assert.Empty(Wars.Intersect(saved));
            Assert.Equal(saved.Select(state), Wars.Select(state));
        }

        [Fact]
        public void StorylineWarRowsShowBothSidesTheirDaysAndWhetherTheirLeadersLive()
        {
            ROTStorylineWar reachDorne = War("empire_w", "aserai");
            reachDorne.IsEnabled = false;
            Play("kill lord_of_clan_of_sarnor", "rot.edit_storyline_wars");
            InquiryElementVM Row(ROTStorylineWar war) => Popup.InquiryElements.Single(r => r.InquiryElement.Identifier == war);
            // The mixin's bound values for each name, followed by the row's IsSelected, so each
            // expected array ends with the tick state.
            object[] Shown(InquiryElementVM row, params string[] names) => names.Select(n => Bound(row, n)).Append(row.IsSelected).ToArray();

            // The disabled war shows days 5 to 135, the peace icon, and no tick.
            Assert.Equal(new object[] { "The Reach", "Dorne", "5", "135", false, true, false },
                Shown(Row(reachDorne), "SWFaction1Name", "SWFaction2Name", "Start", "End", "WarIcon", "PeaceIcon"));
            InquiryElementVM stannis = Row(War("dragonstone", "stormlands"));
            // A war with no days shows None for both. Being at war now, it shows the war icon and
            // is ticked.
            Assert.Equal(new object[] { "None", "None", true, false, true }, Shown(stannis, "Start", "End", "WarIcon", "PeaceIcon"));
            Assert.StartsWith("Part of the War of the Five Kings, Stannis", stannis.Hint.HintText.ToString());
            Assert.Equal("Triggered by story events", Bound(Row(War("empire", "vlandia")), "FlavorText"));

            // Sarnor's leader is dead: his portrait is greyed and his hero's alive flag is off.
            InquiryElementVM sarnor = Row(War("sarnor", "empire_s"));
            // The dead leader's side is -100, the living side 0.
            Assert.Equal(new object[] { -100, 0, true }, Shown(sarnor, "SaturationFactor1", "SaturationFactor2"));
            Assert.Equal(new[] { false, true }, new[] { "SWFaction1KingdomLeader", "SWFaction2KingdomLeader" }.Select(n => (bool)Bound(Bound(sarnor, n), "IsAlive")));
            // Answering closes the popup, so it does not stay open into later tests.
            Play("answer");
        }

        // Stands in for a host whose quests mark every agent's name marker.
        [HarmonyPriority(Priority.First)]
        private static void MarkEveryone(MissionNameMarkerTargetVM __instance)
        {
            // Priority.First runs this postfix ahead of other postfixes on the method, so they
            // already see the added marker.
            __instance.Quests.Add(new QuestMarkerVM(1));
        }

        [Fact]
        public void MissionNameMarkersKeepQuestMarkersOnHeroesOnly()
        {
            var harmony = new Harmony("rot.tests.markers");
            harmony.Patch(AccessTools.Method(typeof(MissionNameMarkerTargetVM), nameof(MissionNameMarkerTargetVM.UpdateQuestStatus)),
                postfix: new HarmonyMethod(typeof(StartAndWarsTests), nameof(MarkEveryone)));
            try
            {
                // A townsperson's marker prints without a quest suffix, while a hero spawned
                // afterwards keeps its marker and shows it.
                Assert.Contains("[name marker] Smith" + Environment.NewLine, Play("enter town_B2", "walk"));
                Mission.Current.SpawnAgent(new AgentBuildData(Hero.Find("lord_5_1").CharacterObject));
                Assert.Contains("[name marker] Robb Stark (quest)", Play("tick"));
            }
            finally
            {
                // Unpatching and ending the mission in finally make the next test start outside
                // the mission with the host method unpatched.
                harmony.UnpatchAll(harmony.Id);
                Play("endmission");
            }
        }
    }
}
