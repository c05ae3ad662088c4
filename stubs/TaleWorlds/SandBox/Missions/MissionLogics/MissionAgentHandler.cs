// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Settlements.Locations;
using TaleWorlds.Core;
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

        public MissionAgentHandler(Location location, string playerSpecialSpawnTag = null, string playerSpawnTag = null)
        {
            _location = location;
            _playerSpecialSpawnTag = playerSpecialSpawnTag;
            _playerSpawnTag = playerSpawnTag;
        }

        public Location Location => _location;

        public List<UsableMachine> TownPassageProps { get; } = new List<UsableMachine>();

        public static int SpawnedAnimalCount { get; private set; }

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

        public void SpawnPlayer(bool civilianEquipment = false, bool noHorses = false, bool noWeapon = false, bool wieldInitialWeapons = false, bool isStealth = false, string spawnTag = "")
        {
            if (Mission.PlayerTeam == null)
            {
                Mission.PlayerTeam = Mission.AddTeam(BattleSideEnum.Defender);
            }
            AgentBuildData buildData = new AgentBuildData(CharacterObject.PlayerCharacter).Team(Mission.PlayerTeam).Controller(true).NoHorses(noHorses);
            Mission.SpawnAgent(buildData);
            System.Console.WriteLine("[mission] player spawned at " + (string.IsNullOrEmpty(spawnTag) ? _playerSpecialSpawnTag ?? _playerSpawnTag ?? "default spawn" : spawnTag));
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
                    SpawnWanderingAgent(locationCharacter, MatrixFrame.Identity);
                }
            }
        }

        public Agent SpawnWanderingAgent(LocationCharacter locationCharacter, MatrixFrame spawnPointFrame, bool hasTorch = false, bool noHorses = true)
        {
            AgentBuildData buildData = new AgentBuildData(locationCharacter.AgentData).NoHorses(noHorses).InitialPosition(spawnPointFrame.origin);
            Agent agent = Mission.SpawnAgent(buildData);
            locationCharacter.AddBehaviors?.Invoke(agent);
            return agent;
        }
    }
}
