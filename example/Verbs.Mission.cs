using System;
using System.Linq;
using SandBox.Missions.MissionLogics;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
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
            Add("mission", "mission <scene> [character id...]: opens a mission with the player's agent and those characters as enemies (scn_generic_seabattle is a naval battle)", a => OpenMission(a));
            Add("key", "key <InputKey>: presses and releases a key over two frames, e.g. key Q", a => Key(a[0]));
            Add("hold", "hold <InputKey>: holds a key down until release", a => Input.PressKey(ParseKey(a[0])));
            Add("release", "release <InputKey>: releases a held key", a => Input.ReleaseKey(ParseKey(a[0])));
            Add("tick", "tick [n] [dt]: runs n application frames of dt seconds (mission, screens, modules)", a => Tick(a.Length > 0 ? int.Parse(a[0]) : 1, a.Length > 1 ? ParseFloat(a[1]) : 0.05f));
            Add("endmission", "endmission: asks the mission to end and runs its last frame", _ => EndMission());
            Add("walk", "walk [location id]: walks around a location of the current settlement (default center; lordshall, tavern, prison...)", a => Walk(a.Length > 0 ? a[0] : "center"));
            Add("pickup", "pickup [item id]: the player's agent picks up an item lying in the mission", a => PickUp(a.Length > 0 ? a[0] : null));
            Add("order", "order <Charge|StandYourGround|FollowMe|Retreat>: the player gives an order to the team's formations", a => (Mission.Current ?? throw new InvalidOperationException("no mission")).PlayerTeam.PlayerOrderController.SetOrder((OrderType)Enum.Parse(typeof(OrderType), a[0], true)));
            Add("agents", "agents: lists the mission's agents", _ => Agents());
            Add("hit", "hit <victim agent index> [damage] [attacker agent index] [block]: the player's agent (or the attacker) lands a melee blow (block: the victim blocks it)", a => Hit(a.Where(w => w != "block").ToArray(), a.Contains("block")));
        }

        private static void OpenMission(string[] args)
        {
            RequireCampaign();
            string scene = args.Length > 0 ? args[0] : "battle_terrain_a";
            var record = new MissionInitializerRecord(scene) { PlayingInCampaignMode = true };
            Mission mission = MissionState.OpenNew("CampaignMission", record, m => new MissionBehavior[0]);
            Team playerTeam = mission.AddTeam(BattleSideEnum.Attacker);
            Team enemyTeam = mission.AddTeam(BattleSideEnum.Defender);
            mission.PlayerTeam = playerTeam;
            mission.PlayerEnemyTeam = enemyTeam;
            mission.SpawnAgent(new AgentBuildData(CharacterObject.PlayerCharacter).Team(playerTeam).Controller(true).InitialPosition(new Vec3(0f, 0f, 0f)));
            float x = 10f;
            foreach (string id in args.Skip(1))
            {
                CharacterObject character = MBObjectManager.Instance.GetObject<CharacterObject>(id) ?? throw new ArgumentException("no character " + id);
                mission.SpawnAgent(new AgentBuildData(character).Team(enemyTeam).InitialPosition(new Vec3(x, 0f, 0f)));
                x += 2f;
            }

            mission.SetMissionMode(MissionMode.Battle, true);
            Console.WriteLine("[mission] behaviours: " + string.Join(", ", mission.MissionBehaviors.Select(b => b.GetType().Name)));
        }

        private static void Key(string name)
        {
            InputKey key = ParseKey(name);
            Input.PressKey(key);
            ApplicationTick(0.05f);
            Input.ReleaseKey(key);
            ApplicationTick(0.05f);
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

            if (Mission.Current != null)
            {
                Console.WriteLine("[mission] time " + Mission.Current.CurrentTime.ToString("0.00") + ", state " + Mission.Current.CurrentState);
            }
        }

        private static void EndMission()
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
            if (!mission.TryLeave())
            {
                Console.WriteLine("[mission] a mission logic refused to end");
                return;
            }

            ApplicationTick(0.05f);
            Console.WriteLine("[mission] ended");
        }

        private static void Hit(string[] args, bool blocked)
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
            Agent victim = mission.FindAgentWithIndex(int.Parse(args[0])) ?? throw new ArgumentException("no agent " + args[0]);
            int damage = args.Length > 1 ? int.Parse(args[1]) : 50;
            Agent attacker = args.Length > 2 ? mission.FindAgentWithIndex(int.Parse(args[2])) : mission.MainAgent;
            var blow = new Blow(attacker?.Index ?? -1) { InflictedDamage = damage };
            mission.MeleeHit(attacker, victim, blow, new AttackCollisionData { CollisionResult = blocked ? CombatCollisionResult.Blocked : CombatCollisionResult.StrikeAgent, InflictedDamage = damage });
            Console.WriteLine("[mission] " + victim.Character?.Name + " health " + victim.Health);
        }

        private static void Walk(string locationId)
        {
            Settlement settlement = Settlement.CurrentSettlement ?? throw new InvalidOperationException("not in a settlement; enter <settlement> first");
            Location location = settlement.LocationComplex?.GetLocationWithId(locationId) ?? throw new ArgumentException("no location " + locationId + " in " + settlement.Name);
            (PlayerEncounter.LocationEncounter as TownEncounter ?? throw new InvalidOperationException("no settlement encounter; enter <settlement> first"))
                .CreateAndOpenMissionController(location, Campaign.Current.GameMenuManager.PreviousLocation);
            Mission mission = Mission.Current;
            ApplicationTick(0f);
            MissionAgentHandler agentHandler = mission?.GetMissionBehavior<MissionAgentHandler>();
            if (agentHandler != null && mission.MainAgent == null)
            {
                agentHandler.SpawnPlayer(civilianEquipment: true, noHorses: true);
                agentHandler.SpawnLocationCharacters();
            }
        }

        private static void PickUp(string itemId)
        {
            Mission mission = Mission.Current ?? throw new InvalidOperationException("no mission");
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
                Console.WriteLine("  " + agent.Index + ": " + (agent.Character?.Name?.ToString() ?? "(mount)") + (agent == mission.MainAgent ? " (you)" : "") + " team " + agent.Team?.Side + " health " + agent.Health + " at " + agent.Position
                    + (agent.IsHuman ? ", swing/ready/move speed x" + agent.AgentDrivenProperties.SwingSpeedMultiplier.ToString("0.##") + "/" + agent.AgentDrivenProperties.ThrustOrRangedReadySpeedMultiplier.ToString("0.##") + "/" + agent.AgentDrivenProperties.CombatMaxSpeedMultiplier.ToString("0.##") : ""));
            }
        }
    }
}
