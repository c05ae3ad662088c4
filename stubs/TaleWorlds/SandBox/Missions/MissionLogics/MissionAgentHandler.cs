// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using SandBox.Objects;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics
{
    public class MissionAgentHandler : MissionLogic
    {
        private readonly Location _location;
        private readonly string _playerSpecialSpawnTag;
        private readonly string _playerSpawnTag;
        private readonly Dictionary<string, List<UsableMachine>> _usablePoints = new Dictionary<string, List<UsableMachine>>();
        private readonly Dictionary<string, int> _usedPoints = new Dictionary<string, int>();

        public MissionAgentHandler(Location location, string playerSpecialSpawnTag = null, string playerSpawnTag = null)
        {
            _location = location;
            _playerSpecialSpawnTag = playerSpecialSpawnTag;
            _playerSpawnTag = playerSpawnTag;
        }

        public Location Location => _location;

        public List<UsableMachine> TownPassageProps { get; } = new List<UsableMachine>();

        public static int SpawnedAnimalCount { get; private set; }

        /// <summary>
        /// These animal spawns only count their calls here and put no animal in the scene, unlike
        /// the game's, which spawn animal agents.
        /// </summary>
        public static void SpawnHorses()
        {
            SpawnedAnimalCount++;
        }

        public static void SpawnSheeps()
        {
            SpawnedAnimalCount++;
        }

        public static void SpawnCows()
        {
            SpawnedAnimalCount++;
        }

        public static void SpawnHogs()
        {
            SpawnedAnimalCount++;
        }

        public static void SpawnGeese()
        {
            SpawnedAnimalCount++;
        }

        public static void SpawnChicken()
        {
            SpawnedAnimalCount++;
        }

        // The scene's tagged entities are its spawn points: each is a usable point under each of its tags;
        // its doors (Passage scripts) are the town's passages.
        public override void OnBehaviorInitialize()
        {
            AddUsablePoints(Mission.Scene.Entities);
        }

        private void AddUsablePoints(IEnumerable<GameEntity> entities)
        {
            foreach (GameEntity entity in entities.ToList())
            {
                if (entity.Tags.Length > 0)
                {
                    var point = new UsableMachine();
                    entity.AddScriptComponent(point);
                    foreach (string tag in entity.Tags)
                    {
                        AddUsablePoint(tag, point);
                    }
                }
                if (entity.HasScriptOfType<Passage>())
                {
                    TownPassageProps.Add(entity.GetFirstScriptOfType<Passage>());
                }
                AddUsablePoints(entity.GetChildren());
            }
        }

        // The next spawn point with the tag, taken in turn; with no such point, the scene's origin.
        private MatrixFrame NextSpawnFrame(string tag)
        {
            if (string.IsNullOrEmpty(tag) || !_usablePoints.TryGetValue(tag, out List<UsableMachine> points))
            {
                return MatrixFrame.Identity;
            }
            _usedPoints.TryGetValue(tag, out int used);
            _usedPoints[tag] = used + 1;
            return points[used % points.Count].GameEntity.GetGlobalFrame();
        }

        public void AddUsablePoint(string tag, UsableMachine usableMachine)
        {
            if (!_usablePoints.TryGetValue(tag, out List<UsableMachine> points))
            {
                points = new List<UsableMachine>();
                _usablePoints[tag] = points;
            }
            points.Add(usableMachine);
        }

        public List<UsableMachine> GetAllUsablePointsWithTag(string tag)
        {
            return _usablePoints.TryGetValue(tag, out List<UsableMachine> points) ? new List<UsableMachine>(points) : new List<UsableMachine>();
        }

        /// <summary>
        /// In this stub civilianEquipment, noWeapon, wieldInitialWeapons and isStealth are ignored;
        /// the game's version applies them to the spawned player.
        /// </summary>
        public void SpawnPlayer(bool civilianEquipment = false, bool noHorses = false, bool noWeapon = false, bool wieldInitialWeapons = false, bool isStealth = false, string spawnTag = "")
        {
            if (Mission.PlayerTeam == null)
            {
                Mission.PlayerTeam = Mission.AddTeam(BattleSideEnum.Defender);
            }
            string tag = string.IsNullOrEmpty(spawnTag) ? _playerSpecialSpawnTag ?? _playerSpawnTag : spawnTag;
            AgentBuildData buildData = new AgentBuildData(CharacterObject.PlayerCharacter).Team(Mission.PlayerTeam).Controller(true).NoHorses(noHorses).InitialPosition(NextSpawnFrame(tag).origin);
            Agent agent = Mission.SpawnAgent(buildData);
            // Only this stub prints this console trace; the game writes nothing here.
            System.Console.WriteLine("[mission] player spawned at " + (tag ?? "default spawn") + " " + agent.Position);
        }

        public void SpawnLocationCharacters(string overridenTagValue = null)
        {
            if (_location == null)
            {
                return;
            }
            foreach (LocationCharacter locationCharacter in _location.Characters.ToList())
            {
                if (!locationCharacter.IsHidden)
                {
                    SpawnWanderingAgent(locationCharacter, NextSpawnFrame(overridenTagValue ?? locationCharacter.SpecialTargetTag));
                }
            }
        }

        /// <summary>
        /// In this stub hasTorch is ignored, so no agent gets a torch, whereas the game can give
        /// one.
        /// </summary>
        public Agent SpawnWanderingAgent(LocationCharacter locationCharacter, MatrixFrame spawnPointFrame, bool hasTorch = false, bool noHorses = true)
        {
            AgentBuildData buildData = new AgentBuildData(locationCharacter.AgentData).NoHorses(noHorses).InitialPosition(spawnPointFrame.origin);
            Agent agent = Mission.SpawnAgent(buildData);
            locationCharacter.AddBehaviors?.Invoke(agent);
            return agent;
        }
    }
}
