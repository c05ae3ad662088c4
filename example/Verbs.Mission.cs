/*
 * Console verbs that build and drive a battle mission and act on its agents. OpenMission creates
 * the mission with a deployment controller, two teams and the spawned agents, and leaves it in
 * deployment mode until Deploy finishes it. The other verbs act on Mission.Current through
 * FindAgent, which accepts an agent index or "main". They advance time through ApplicationTick,
 * either directly (tick, key, endmission) or once after opening a location mission (walk). Keys
 * are pressed through Input. Release also frees a prisoner hero when its argument is not an
 * InputKey name.
 */
using System;
using System.Linq;
using SandBox.Missions.MissionLogics;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;

namespace Launcher
{
    // Missions: opened through the stand-in's MissionState (the modules add their behaviours), the
    // player's agent and any named characters spawned as the host's spawn logic would, then ticks and keys.
    public partial class Verbs
    {
        private void AddMissionVerbs()
        {
            Add("mission", "mission <scene> [character id...] [+character id...]: opens a battle mission in deployment with the player's agent, those characters as enemies 8 m ahead and +characters as allies (scn_generic_seabattle is a naval battle)", a => OpenMission(a));
            Add("key", "key <InputKey>: presses and releases a key over two frames, e.g. key Q", a => Key(a[0]));
            Add("hold", "hold <InputKey>: holds a key down until release", a => Input.PressKey(ParseKey(a[0])));
            Add("release", "release <InputKey>|<hero id>: releases a held key, or the player frees a prisoner hero", a => Release(a[0]));
            // With no arguments, the verb runs one frame of 0.05 seconds.
            Add("tick", "tick [n] [dt]: runs n application frames of dt seconds (mission, screens, modules)", a => Tick(a.Length > 0 ? int.Parse(a[0]) : 1, a.Length > 1 ? ParseFloat(a[1]) : 0.05f));
            Add("endmission", "endmission: asks the mission to end and runs its last frame", _ => EndMission());
            Add("walk", "walk [location id]: walks around a location of the current settlement (default center; lordshall, tavern, prison...)", a => Walk(a.Length > 0 ? a[0] : "center"));
            Add("pickup", "pickup [item id]: the player's agent picks up an item lying in the mission", a => PickUp(a.Length > 0 ? a[0] : null));
            // The order name is parsed without regard to case, and an unknown name throws from
            // Enum.Parse.
            Add("order", "order <Charge|StandYourGround|FollowMe|Retreat>: the player gives an order to the team's formations", a => (Mission.Current ?? throw new InvalidOperationException("no mission")).PlayerTeam.PlayerOrderController.SetOrder((OrderType)Enum.Parse(typeof(OrderType), a[0], true)));
            Add("agents", "agents: lists the mission's agents (with their firing orders) and a naval battle's ships (sail and rope)", _ => Agents());
            Add("deploy", "deploy: ends the battle's deployment (the Ready button): battle mode, deployment finished", _ => Deploy());
            // z defaults to 0 when only x and y are given.
            Add("place", "place <agent index|main> <x> <y> [z]: puts an agent (and its mount) at a position", a => FindAgent(a[0]).TeleportToPosition(new Vec3(ParseFloat(a[1]), ParseFloat(a[2]), a.Length > 3 ? ParseFloat(a[3]) : 0f)));
            Add("turn", "turn <agent index|main> <x> <y>: the agent (and its mount) turns to face a direction on the ground", a => FindAgent(a[0]).SetMovementDirection(new Vec2(ParseFloat(a[1]), ParseFloat(a[2]))));
            Add("look", "look <x> <y> <z>: the player looks in a direction (z < 0 is down)", a => FindAgent("main").LookDirection = new Vec3(ParseFloat(a[0]), ParseFloat(a[1]), ParseFloat(a[2])));
            Add("move", "move <agent index|main> <speed>: the agent (and its mount) moves forward at that speed in m/s (0 stops)", a => Move(FindAgent(a[0]), ParseFloat(a[1])));
            // The word block may appear anywhere among the arguments. It is removed before the
            // positional arguments are read, so "hit 3 block 20" means victim 3, damage 20,
            // blocked.
            Add("hit", "hit <victim agent index> [damage] [attacker agent index] [block]: the player's agent (or the attacker) lands a melee blow (block: the victim blocks it)", a => Hit(a.Where(w => w != "block").ToArray(), a.Contains("block")));
        }

        private static void OpenMission(string[] args)
        {
            RequireCampaign();
            string scene = args.Length > 0 ? args[0] : "battle_terrain_a";
            var record = new MissionInitializerRecord(scene) { PlayingInCampaignMode = true };
            // The behaviour factory adds only a DeploymentMissionController here, and Deploy later
            // looks it up by type.
            Mission mission = MissionState.OpenNew("CampaignMission", record, m => new MissionBehavior[] { new DeploymentMissionController() });
            // The attacker team is created first and becomes the player's team, while the defender
            // team becomes the player's enemy.
            Team playerTeam = mission.AddTeam(BattleSideEnum.Attacker);
            Team enemyTeam = mission.AddTeam(BattleSideEnum.Defender);
            mission.PlayerTeam = playerTeam;
            mission.PlayerEnemyTeam = enemyTeam;
            // Only this agent is built with Controller(true), so it is the one the player drives.
            // It stands at the origin.
            mission.SpawnAgent(new AgentBuildData(CharacterObject.PlayerCharacter).Team(playerTeam).Controller(true).InitialPosition(new Vec3(0f, 0f, 0f)));
            // The enemies stand in a row 8 m in front of the player, who faces +y; allies (+id) beside the player.
            int enemies = 0, allies = 0;
            foreach (string id in args.Skip(1))
            {
                bool ally = id.StartsWith("+");
                // The leading + is stripped before the lookup. An unknown id throws, leaving the
                // agents spawned so far in the mission.
                CharacterObject character = MBObjectManager.Instance.GetObject<CharacterObject>(id.TrimStart('+')) ?? throw new ArgumentException("no character " + id);
                // Enemies use their count before it is incremented and allies use theirs after.
                // With "a b +c +d", enemies a and b stand at (0,8) and (2,8), and allies c and d
                // at (2,0) and (4,0), never on the player's (0,0).
                mission.SpawnAgent(new AgentBuildData(character).Team(ally ? playerTeam : enemyTeam).InitialPosition(ally ? new Vec3(2f * ++allies, 0f, 0f) : new Vec3(2f * enemies++, 8f, 0f)));
            }

            // This is set last, so every agent is spawned before the mission enters deployment.
            mission.SetMissionMode(MissionMode.Deployment, true);
            Console.WriteLine("[mission] behaviours: " + string.Join(", ", mission.MissionBehaviors.Select(b => b.GetType().Name)));
        }

        private static void Deploy()
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
            // This throws for any mission opened without the deployment controller.
            DeploymentMissionController deployment = mission.GetMissionBehavior<DeploymentMissionController>() ?? throw new InvalidOperationException("this mission has no deployment");
            deployment.FinishDeployment();
            Console.WriteLine("[mission] deployment finished, mode " + mission.Mode);
        }

        private static Agent FindAgent(string index)
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
            // int.Parse throws for any text that is neither a number nor "main". A missing main
            // agent and an unknown index give the same ArgumentException.
            return (index == "main" ? mission.MainAgent : mission.FindAgentWithIndex(int.Parse(index))) ?? throw new ArgumentException("no agent " + index);
        }

        private static void Move(Agent agent, float speed)
        {
            // A mounted agent's horse gets the same velocity, and the null filter drops the mount
            // for agents on foot.
            foreach (Agent moving in new[] { agent, agent.MountAgent }.Where(a => a != null))
            {
                // The velocity is the facing's forward vector taken on the ground, times the
                // speed. An agent facing (0,1) at speed 3 gets (0,3), and a speed of 0 stops both
                // rider and mount.
                moving.MovementVelocity = moving.Frame.rotation.f.AsVec2 * speed;
            }
        }

        private static void Key(string name)
        {
            InputKey key = ParseKey(name);
            // The press and the release are split over two 0.05-second frames, so the key is down
            // for a whole frame before it goes up.
            Input.PressKey(key);
            ApplicationTick(0.05f);
            Input.ReleaseKey(key);
            ApplicationTick(0.05f);
        }

        private static void Release(string name)
        {
            // Key names win. Any text Enum.TryParse accepts as an InputKey, a number string
            // included, is released as a key and never looked up as a hero.
            if (Enum.TryParse(name, true, out InputKey key))
            {
                Input.ReleaseKey(key);
                return;
            }

            Hero hero = FindHero(name);
            EndCaptivityAction.ApplyByReleasedByChoice(hero, Hero.MainHero);
            // The state is printed after the action, so it shows whether the release took effect.
            Console.WriteLine("[captivity] " + hero.Name + (hero.IsPrisoner ? " is still a prisoner" : " is free"));
        }

        private static InputKey ParseKey(string name)
        {
            return (InputKey)Enum.Parse(typeof(InputKey), name, true);
        }

        private static void Tick(int frames, float dt)
        {
            for (int i = 0; i < frames; i++)
            {
                ApplicationTick(dt);
            }

            // The time and state are printed only while a mission is open.
            if (Mission.Current != null)
            {
                Console.WriteLine("[mission] time " + Mission.Current.CurrentTime.ToString("0.00") + ", state " + Mission.Current.CurrentState);
            }
        }

        private static void EndMission()
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
            // A mission logic can refuse TryLeave, and in that case no frame is run.
            if (!mission.TryLeave())
            {
                Console.WriteLine("[mission] a mission logic refused to end");
                return;
            }

            // One frame lets the mission carry out the leave it accepted.
            ApplicationTick(0.05f);
            Console.WriteLine("[mission] ended");
        }

        private static void Hit(string[] args, bool blocked)
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
            Agent victim = FindAgent(args[0]);
            // Damage defaults to 50, and with no attacker index the player's agent strikes.
            int damage = args.Length > 1 ? int.Parse(args[1]) : 50;
            Agent attacker = args.Length > 2 ? FindAgent(args[2]) : mission.MainAgent;
            // A missing main agent gives a null attacker, and the blow's owner index is then -1.
            var blow = new Blow(attacker?.Index ?? -1) { InflictedDamage = damage };
            // The same damage is set on the blow and on the collision data. The block flag changes
            // only the collision result.
            mission.MeleeHit(attacker, victim, blow, new AttackCollisionData { CollisionResult = blocked ? CombatCollisionResult.Blocked : CombatCollisionResult.StrikeAgent, InflictedDamage = damage });
            Console.WriteLine("[mission] " + victim.Character?.Name + " health " + victim.Health);
        }

        private static void Walk(string locationId)
        {
            Settlement settlement = Settlement.CurrentSettlement ?? throw new InvalidOperationException("not in a settlement; enter <settlement> first");
            // The location is looked up in the current settlement's location complex. A settlement
            // without a complex gives the same error as an unknown id.
            Location location = settlement.LocationComplex?.GetLocationWithId(locationId) ?? throw new ArgumentException("no location " + locationId + " in " + settlement.Name);
            (PlayerEncounter.LocationEncounter as TownEncounter ?? throw new InvalidOperationException("no settlement encounter; enter <settlement> first"))
                .CreateAndOpenMissionController(location, Campaign.Current.GameMenuManager.PreviousLocation);
            Mission mission = Mission.Current;
            // One zero-length frame runs before the agent handler is queried.
            ApplicationTick(0f);
            MissionAgentHandler agentHandler = mission?.GetMissionBehavior<MissionAgentHandler>();
            // The player and the location characters are spawned only when the handler exists and
            // there is no main agent yet, so an existing main agent is never doubled.
            if (agentHandler != null && mission.MainAgent == null)
            {
                // The player gets civilian equipment and no horse.
                agentHandler.SpawnPlayer(civilianEquipment: true, noHorses: true);
                agentHandler.SpawnLocationCharacters();
            }
        }

        private static void PickUp(string itemId)
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
            // Removed entities are skipped. The first entity carrying a SpawnedItemEntity script
            // wins, or, when an item id is given, the first one whose item matches it.
            SpawnedItemEntity item = mission.Scene.Entities.Where(e => !e.IsRemoved).Select(e => e.GetFirstScriptOfType<SpawnedItemEntity>())
                .FirstOrDefault(i => i != null && (itemId == null || i.WeaponCopy.Item?.StringId == itemId)) ?? throw new ArgumentException("no item to pick up");
            Console.WriteLine("[mission] you pick up " + item.WeaponCopy.Item?.Name);
            mission.PickUpItem(mission.MainAgent, item);
        }

        private static void Agents()
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
            foreach (Agent agent in mission.Agents)
            {
                // An agent without a character is listed as a mount by its monster usage. The
                // firing order and speed multipliers are shown for humans only.
                Console.WriteLine("  " + agent.Index + ": " + (agent.Character?.Name?.ToString() ?? "(mount " + agent.Monster?.MonsterUsage + ")") + (agent == mission.MainAgent ? " (you)" : "") + " team " + agent.Team?.Side + " health " + agent.Health + " at " + agent.Position + " facing " + agent.Frame.rotation.f
                    + (agent.IsHuman ? ", firing order " + agent.FiringOrder + ", swing/ready/move speed x" + agent.AgentDrivenProperties.SwingSpeedMultiplier.ToString("0.##") + "/" + agent.AgentDrivenProperties.ThrustOrRangedReadySpeedMultiplier.ToString("0.##") + "/" + agent.AgentDrivenProperties.CombatMaxSpeedMultiplier.ToString("0.##") : ""));
            }

            // The ships of a naval battle: the sail's height as scaled, and whether the rope still holds it.
            foreach (GameEntity ship in mission.Scene.Entities.Where(e => e.GetChildren().Any(c => c.HasTag("sail"))))
            {
                // A ship is any entity with a sail-tagged child, and the scale shown is the z
                // scale of the first such child.
                Console.WriteLine("  ship " + ship.Name + " at " + ship.GlobalPosition + ": sail scale " + ship.GetChildren().First(c => c.HasTag("sail")).GetFrame().GetScale().z.ToString("0.##")
                    + (ship.GetChildren().Any(c => c.HasTag("sail_rope")) ? ", rope on" : ", rope removed"));
            }
        }
    }
}
