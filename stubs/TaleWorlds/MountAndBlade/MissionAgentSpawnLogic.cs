// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public class MissionAgentSpawnLogic : MissionLogic
    {
        private readonly bool[] _spawnHorses = { true, true };
        private readonly int[] _totalTroopCounts = new int[2];
        private readonly int[] _initialTroopCounts = new int[2];

        public event Action<BattleSideEnum, int> OnReinforcementsSpawned;

        public MissionSpawnSettings SpawnSettings { get; private set; }

        public bool GetSpawnHorses(BattleSideEnum side)
        {
            return _spawnHorses[(int)side];
        }

        public void SetSpawnHorses(BattleSideEnum side, bool spawnHorses)
        {
            _spawnHorses[(int)side] = spawnHorses;
        }

        public int GetTotalNumberOfTroopsForSide(BattleSideEnum side)
        {
            return _totalTroopCounts[(int)side];
        }

        public void InitWithSinglePhase(int defenderTotalSpawn, int attackerTotalSpawn, int defenderInitialSpawn, int attackerInitialSpawn, bool spawnDefenders, bool spawnAttackers, ref MissionSpawnSettings spawnSettings)
        {
            _totalTroopCounts[(int)BattleSideEnum.Defender] = spawnDefenders ? defenderTotalSpawn : 0;
            _totalTroopCounts[(int)BattleSideEnum.Attacker] = spawnAttackers ? attackerTotalSpawn : 0;
            _initialTroopCounts[(int)BattleSideEnum.Defender] = spawnDefenders ? defenderInitialSpawn : 0;
            _initialTroopCounts[(int)BattleSideEnum.Attacker] = spawnAttackers ? attackerInitialSpawn : 0;
            SpawnSettings = spawnSettings;
        }

        public void SpawnReinforcements(BattleSideEnum side, int count)
        {
            OnReinforcementsSpawned?.Invoke(side, count);
        }
    }
}
