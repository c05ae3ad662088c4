/*
 * Runs missions inside the campaign through Play commands and checks scene names, agent health and
 * state, quest outcomes, and private mission data read by reflection. The Red Wedding tests share
 * the quest type found by name, its static TriggerPhaseTwo flag that StartEscape resets, and the
 * running quest looked up through the quest manager. Agents are named in commands by their index,
 * which the tests get through Agent or by searching Mission.Current.Agents. Settings are changed
 * on the global settings instance and put back in finally blocks, and the RBM test runs a separate
 * launcher process and reads its standard output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using HarmonyLib;
using MCM.Abstractions.Base;
using MCM.Abstractions.Base.Global;
using ROT.Misc;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace ROT.Tests
{
    // Missions: the Red Wedding escape, the easter-egg weapons, the module's mission behaviours, and RBM's item changes.
    public class MissionTests : CampaignTest
    {
        /// <summary>
        /// The quest is a nested type of the event class, so it is found by name through
        /// AccessTools.Inner.
        /// </summary>
        private static readonly Type QuestType = AccessTools.Inner(AccessTools.TypeByName("ROT.Events.RedWeddingEvent"), "RedWeddingQuest");

        /// <summary>
        /// Single throws unless exactly one quest of that type is running, so a test must trigger
        /// the event once before reading it.
        /// </summary>
        private static QuestBase Quest => Campaign.Current.QuestManager.Quests.Single(q => q.GetType() == QuestType);

        /// <summary>
        /// TriggerPhaseTwo is static, so its value outlives a quest and a test; StartEscape resets
        /// it.
        /// </summary>
        private static Traverse<bool> PhaseTwo => Traverse.Create(QuestType).Field<bool>("TriggerPhaseTwo");

        // The module's settings object, as the settings screen changes it.
        private static void Setting(string name, object value)
        {
            // GlobalSettings<T> is closed over the module's settings type at run time, and its
            // static Instance is the object the property is set on.
            Type settings = AccessTools.TypeByName("ROT.ROTSettingsMCM");
            Traverse.Create(AccessTools.Property(typeof(GlobalSettings<>).MakeGenericType(settings), "Instance").GetValue(null)).Property(name).SetValue(value);
        }

        /// <summary>
        /// Character is null for agents such as mounts, so ?. skips them; First returns the
        /// earliest agent with that name and throws when none has it.
        /// </summary>
        private static Agent Agent(string name) => Mission.Current.Agents.First(a => a.Character?.Name.ToString() == name);

        /// <summary>
        /// Components is a private property of the entity, read through Traverse and filtered to
        /// particle systems.
        /// </summary>
        private static IEnumerable<ParticleSystem> Particles(GameEntity entity) => Traverse.Create(entity).Property<IReadOnlyList<GameEntityComponent>>("Components").Value.OfType<ParticleSystem>();

        // The player strikes down every enemy of the mission.
        private string HitEnemies()
        {
            // One hit command per active enemy, each for 500, all sent in a single Play call;
            // agents already down are skipped.
            return Play(Mission.Current.Agents.Where(a => a.IsActive() && a.Team == Mission.Current.PlayerEnemyTeam).Select(a => "hit " + a.Index + " 500").ToArray());
        }

        // Through the wait at the Twins into the prison break of phase one.
        private void StartEscape()
        {
            // The static flag may still be set from an earlier test, and phase one must start with
            // it false.
            PhaseTwo.Value = false;
            // The event is triggered, and the player enters the Twins, waits 24 hours and attacks,
            // which loads the Red Wedding scene.
            Play("rot.trigger_event RedWeddingEvent", "key Enter", "enter ROT_town3", "option rescue_robb_stark", "wait 24", "option attack");
            Assert.Equal("ROT_red_wedding", Mission.Current.SceneName);
        }

        [Fact]
        public void RedWeddingEscapeOpensPhaseTwoInTheTownAndCapturingRooseDoublesTheReward()
        {
            StartEscape();
            // Gold is read before phase two, so the reward can be checked as a difference.
            int gold = Hero.MainHero.Gold;
            // Clearing every enemy in phase one closes the keep door.
            Assert.Contains("keep_door closes", HitEnemies());
            Play("endmission");

            // The town menu opens after phase one, and phase two opens from it in the town centre.
            Assert.Equal("ROT_town3_center", Mission.Current?.SceneName);
            // Phase two runs in the town-centre mission with the flag false, and the quest is
            // still ongoing at that point.
            Assert.False(PhaseTwo.Value);
            Assert.True(Quest.IsOngoing);
            Assert.Contains(Mission.Current.Agents, a => a.Character == ROTLords.RooseBolton.CharacterObject);

            // A 30-damage hit is not enough to fell Roose Bolton, and he answers with a line.
            Assert.Contains("Roose Bolton: A holdfast", Play("hit " + Agent("Roose Bolton").Index + " 30"));
            // Robb is moved to 900, 900, and after 12 ticks the player is told to defeat the
            // pursuers first.
            Assert.Contains("You must defeat your pursuers", Play("place " + Agent("Robb Stark").Index + " 900 900", "tick 12"));
            HitEnemies();
            // With the pursuers down, 12 more ticks end the mission and complete the quest.
            string output = Play("tick 12");
            Assert.Null(Mission.Current);
            Assert.Equal(QuestBase.QuestCompleteDetails.Success, Quest.CompleteDetails);
            Assert.Contains("capture of Roose Bolton", output);
            // Capturing Roose Bolton brings the player 10000 gold.
            Assert.Equal(gold + 10000, Hero.MainHero.Gold);
            Assert.True(ROTLords.RobbStark.IsAlive);
            Assert.True(ROTLords.RooseBolton.IsDead);
        }

        [Fact]
        public void RedWeddingEscapeFailsWhenRobbOrThePlayerFallsAndThenTheWeddingHappens()
        {
            StartEscape();
            // endmission is refused during phase one.
            Assert.Contains("You can not retreat now", Play("endmission"));
            // The Frey Assassin strikes Robb for 500, which fails the quest and leaves the flag
            // false.
            Play("hit " + Agent("Robb Stark").Index + " 500 " + Agent("Frey Assassin").Index, "tick 12");
            Assert.Null(Mission.Current);
            Assert.Equal(QuestBase.QuestCompleteDetails.Fail, Quest.CompleteDetails);
            Assert.False(PhaseTwo.Value);
            Assert.True(ROTLords.RobbStark.IsDead);
            // After the failure, town_B2 passes to Roose Bolton.
            Assert.Equal(ROTLords.RooseBolton, Settlement.Find("town_B2").Owner);

            // The player struck down, with Robb alive, fails it too.
            Launcher.Host.StartOption("Into the Realm");
            StartEscape();
            // The assassin strikes the player, agent 0, and ending the mission then reports the
            // failure.
            Assert.Contains("You failed to rescue Robb Stark", Play("hit 0 500 " + Agent("Frey Assassin").Index, "endmission"));
            Assert.Equal(QuestBase.QuestCompleteDetails.Fail, Quest.CompleteDetails);
        }

        [Fact]
        public void RedWeddingWaitLeftEarlyAndTakenUpOnAnotherDayEndsAtNightfall()
        {
            // The wait is left after 10 hours and the map waits 14, bringing the clock back to the
            // hour the first wait began.
            Play("rot.trigger_event RedWeddingEvent", "key Enter", "enter ROT_town3", "option rescue_robb_stark", "wait 10", "option leave", "wait 14");
            // On the second visit 22 hours are not enough and the 23rd is, so the after-wait menu
            // comes at a fixed hour of the day rather than after a set length of waiting.
            Assert.DoesNotContain("[menu red_wedding_after_wait]", Play("enter ROT_town3", "option rescue_robb_stark", "wait 22"));
            Assert.Contains("[menu red_wedding_after_wait]", Play("wait 1"));
        }

        [Fact]
        public void EasterEggWeaponLiesInItsTownCentreUntilPickedUpOnce()
        {
            ItemObject ice = MBObjectManager.Instance.GetObject<ItemObject>("stark_sword_1");
            Play("enter town_B2", "walk center");
            // The first pickup adds the sword to the party's items.
            Assert.Contains("added to your inventory", Play("pickup stark_sword_1"));
            Assert.Equal(1, MobileParty.MainParty.ItemRoster.GetItemNumber(ice));
            Play("endmission", "walk center");
            // Once taken, the sword is gone from the town centre, so a second pickup by id throws.
            Assert.Throws<ArgumentException>(() => Play("pickup stark_sword_1"));
            Play("endmission", "leave", "enter ROT_castle60", "walk center");
            // pickup with no id takes the item lying in this castle's centre.
            Assert.Contains("Weirwood Bow added", Play("pickup"));
            Play("endmission");
        }

        [Fact]
        public void PoppyHudShowsThePartysPoppiesAndQDrinksOneInBattleOnly()
        {
            ItemObject poppy = MBObjectManager.Instance.GetObject<ItemObject>("poppy");
            Play("give poppy 2");
            // The player is given 2 poppies and hit for 60. Pressing Q before deployment does
            // nothing: health stays at 40, and the HUD still shows 2.
            Assert.Contains("PoppyAmount: 2", Play("mission battle_terrain_a levy", "hit 0 60 1", "key Q"));
            Assert.Equal(40, Mission.Current.MainAgent.Health);
            // After deployment Q heals 50, from 40 to 90, and uses up one poppy, leaving 1.
            Assert.Contains("What Pain! 50 hp", Play("deploy", "key Q"));
            Assert.Equal(90, Mission.Current.MainAgent.Health);
            Assert.Equal(1, MobileParty.MainParty.ItemRoster.GetItemNumber(poppy));
            Play("endmission");
        }

        [Fact]
        public void PlayerDragonFireKillsTheManInFrontThenTheDragonTakesOffAndLandsWhenLookingDown()
        {
            // Two more men stand on a wall ahead, where the rising flame reaches them at several of its steps.
            Play("equip dragon_red", "mission battle_terrain_a levy levy levy", "deploy", "place 3 0 9 4.4", "place 4 0 10 5.2");
            Agent levy = Agent("Levy");
            // F breathes fire, and 40 ticks are enough to kill the man straight ahead.
            Play("key F", "tick 40");
            Assert.False(levy.IsActive());
            // Each man burns once, not once for every step of the flame that still reaches his body.
            var burning = Mission.Current.Scene.Entities.SelectMany(Particles).Where(p => p.Name == "dragon_terrain_fire_nosmoke").Select(p => p.LocalFrame.origin.ToString()).ToList();
            Assert.Equal(burning.Distinct().Count(), burning.Count);

            // After the fire the dragon takes off with NumpadPlus, and its monster usage becomes
            // dragonfly.
            Play("tick 200", "key NumpadPlus", "tick 5");
            Assert.Equal("dragonfly", Mission.Current.MainAgent.MountAgent.Monster.MonsterUsage);
            // Looking straight down while Space is held lands it, and its usage returns to dragon.
            Play("look 0 0 -1", "hold Space", "tick 100", "release Space");
            Assert.Equal("dragon", Mission.Current.MainAgent.MountAgent.Monster.MonsterUsage);
            // The landed dragon, hit ten times on the move, flinches as the first one does.
            Agent dragon = Mission.Current.MainAgent.MountAgent;
            // The dragon is set moving, then hit ten times for 1 each in one Play call.
            Play(new[] { "move main 2" }.Concat(Enumerable.Repeat("hit " + dragon.Index + " 1", 10)).ToArray());
            // The flinch it plays is the strike-front action on channel 0.
            Assert.Equal("act_dragon_strike_front", dragon.GetCurrentAction(0).Name);
            Play("endmission");
        }

        [Fact]
        public void AiDragonGetsTheDragonHealthSettingWhenDeploymentEnds()
        {
            // The setting is put back to 5000 in the finally block, so later tests see that value
            // even if an assertion fails.
            Setting("DragonHealth", 1234);
            try
            {
                Play("mission battle_terrain_a levy levy +lord_1_14");
                Agent dragon = Agent("Daenerys Targaryen").MountAgent;
                // The AI dragon keeps a health of 100 until deployment ends, when health and its
                // limit both become 1234.
                Assert.Equal(100, dragon.Health);
                Play("deploy");
                Assert.Equal(1234, dragon.Health);
                Assert.Equal(1234, dragon.HealthLimit);
                // It breathes fire on the enemy in front of it, not on the one beside.
                Play("tick 40");
                // Of the two levies, only the one standing beside the dragon survives its fire.
                Assert.Single(Mission.Current.Agents, a => a.Character?.Name.ToString() == "Levy");
                // Her fire goes out when she falls in the middle of it.
                Play("hit " + Agent("Daenerys Targaryen").Index + " 500", "tick");
                Assert.Empty(dragon.AgentVisuals.GetEntity().GetChildren().SelectMany(Particles)
                    .Concat(Traverse.Create(dragon.AgentVisuals.GetSkeleton()).Field<Dictionary<int, List<GameEntityComponent>>>("_boneComponents").Value[8]));
                Play("endmission");
            }
            finally
            {
                Setting("DragonHealth", 5000);
            }
        }

        [Fact]
        public void NavalBattleShipsSailToTheirStopMarkersAndStayThere()
        {
            // Sixty ticks of one unit after deployment give the ships time to sail to their
            // markers.
            Play("mission scn_generic_seabattle levy +levy", "deploy", "tick 60 1");
            object naval = Mission.Current.MissionBehaviors.Single(b => b.GetType().Name == "NavalBattleLogic");
            // _ships is a private list; each entry is wrapped in a Traverse to reach its private
            // fields.
            var ships = Traverse.Create(naval).Field<System.Collections.IList>("_ships").Value.Cast<object>().Select(Traverse.Create).ToList();
            Assert.Equal(2, ships.Count);
            foreach (Traverse ship in ships)
            {
                Assert.True(ship.Field<bool>("HasReachedPoint").Value);
                Vec3 position = ship.Field<GameEntity>("ship").Value.GlobalPosition;
                // A ship counts as stopped within 1 unit of its stop marker.
                Assert.True(position.Distance(ship.Field<MatrixFrame>("positionToStop").Value.origin) < 1f);
                Play("tick 10 1");
                // Ten more ticks must leave its position unchanged.
                Assert.Equal(position, ship.Field<GameEntity>("ship").Value.GlobalPosition);
            }
            // Long after the ships stop, their sails are scaled to 0 and the rope is removed, and
            // no HoldYourFire order shows in the agent listing.
            string shown = Play("tick 1200", "agents");
            Assert.Contains("sail scale 0, rope removed", shown);
            Assert.DoesNotContain("HoldYourFire", shown);
            Play("endmission");
        }

        [Fact]
        public void NavalBattleSoldiersWhoFallIntoTheSeaOrRunAwayDie()
        {
            Play("mission scn_generic_seabattle levy levy +levy", "deploy", "tick 1");
            // Agents 1 to 3 are captured before any are moved, so the array keeps them after they
            // die.
            Agent[] soldiers = Enumerable.Range(1, 3).Select(Mission.Current.FindAgentWithIndex).ToArray();
            // Agent 1 is placed 100 along y, and it dies on the next tick while the other two stay
            // active.
            Play("place 1 0 100", "tick 1");
            Assert.Equal(new[] { false, true, true }, soldiers.Select(a => a.IsActive()));
            // Agent 2 is placed away, and agent 3 is flagged as running away; both die on the next
            // tick, while the player stays active.
            Play("tick 60 1", "place 2 0 100");
            soldiers[2].IsRunningAway = true;
            Play("tick 1");
            Assert.DoesNotContain(soldiers, a => a.IsActive());
            Assert.True(Mission.Current.MainAgent.IsActive());
            Play("endmission");
        }

        [Fact]
        public void ChariotAtSpeedKnocksDownAnEnemyOnFootOnceInThreeSeconds()
        {
            Play("mission battle_terrain_a levy +chariot_rider", "deploy");
            // The chariot is the agent whose monster usage is chariot, and its index becomes a
            // string for the commands.
            string chariot = Mission.Current.Agents.Single(a => a.Monster?.MonsterUsage == "chariot").Index.ToString();
            Agent levy = Agent("Levy");
            // The chariot is placed facing the levy and moved at speed 2, which does not harm him.
            Play("place " + chariot + " 0 6", "turn " + chariot + " 0 1", "move " + chariot + " 2", "tick 4");
            Assert.Equal(100, levy.Health);
            // At speed 5 it knocks him down for 10.
            Play("move " + chariot + " 5", "tick 4");
            Assert.Equal(90, levy.Health);
            // The following 40 ticks fall within the wait between knockdowns, so health stays at
            // 90.
            Play("tick 40");
            Assert.Equal(90, levy.Health);
            // Thirty more ticks pass the wait, and a second knockdown takes him to 80.
            Play("tick 30");
            Assert.Equal(80, levy.Health);
            Play("endmission");
        }

        [Fact]
        public void RbmLoadedBeforeTheContentWithItsSettingOnChangesTheBowsArrowsAndDragonSaddle()
        {
            // The module looks for RBM once per process, so the launcher is run as a player runs it: RBM in its load order
            // before ROT-Content, and the RBM integration on in the settings file.
            string settings = Path.Combine(Path.GetTempPath(), "rot-rbm-" + Guid.NewGuid());
            var module = (BaseSettings)Activator.CreateInstance(AccessTools.TypeByName("ROT.ROTSettingsMCM"));
            Directory.CreateDirectory(Path.Combine(settings, module.FolderName));
            // The settings file sits at the module's folder name and id, and holds only
            // RBMIntegration set to true.
            File.WriteAllText(Path.Combine(settings, module.FolderName, module.Id + ".json"), "{\"RBMIntegration\": true}");
            // The module list puts RBM before ROT-Core and ROT-Content.
            var start = new ProcessStartInfo("mono", "Launcher.exe --modules Native,SandBoxCore,Sandbox,RBM,ROT-Core,ROT-Content")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            start.EnvironmentVariables["MCM_SETTINGS_DIR"] = settings;
            // Turns off Mono's method inlining in the child process.
            start.EnvironmentVariables["MONO_ENV_OPTIONS"] = "-O=-inline";
            string output;
            using (Process launcher = Process.Start(start))
            {
                // Commands go to standard input, which is then closed so the launcher reaches the
                // end of its input and exits.
                launcher.StandardInput.Write("start Into the Realm\nshow item weirwood_bow\nshow troop rot_archer\nshow troop lord_1_14\n");
                launcher.StandardInput.Close();
                // Output is read to the end before waiting for exit, so a full output pipe cannot
                // leave both processes waiting on each other.
                output = launcher.StandardOutput.ReadToEnd();
                launcher.WaitForExit();
            }
            Directory.Delete(settings, true);

            // The word error must not appear anywhere in the child's output.
            Assert.DoesNotContain("error", output);
            Assert.Contains("170 Pound Weirwood Bow [weirwood_bow] value 90000", output);
            Assert.Contains("[rot_archer] equipment: woodland_longbow, blunt_arrows", output);
            Assert.Contains("[lord_1_14] equipment: dragon_black, armored_dragon_saddle", output);
        }
    }
}
