// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics
{
    public class SandBoxBattleMissionSpawnHandler : SandBoxMissionSpawnHandler
    {
        public override void AfterStart()
        {
            if (_missionAgentSpawnLogic == null || _mapEvent == null)
            {
                return;
            }
            int defenderCount = _mapEvent.GetNumberOfInvolvedMen(BattleSideEnum.Defender);
            int attackerCount = _mapEvent.GetNumberOfInvolvedMen(BattleSideEnum.Attacker);
            MissionSpawnSettings spawnSettings = new MissionSpawnSettings(10f, 0, 0);
            _missionAgentSpawnLogic.SetSpawnHorses(BattleSideEnum.Defender, !_mapEvent.IsSiegeAssault);
            _missionAgentSpawnLogic.SetSpawnHorses(BattleSideEnum.Attacker, !_mapEvent.IsSiegeAssault);
            _missionAgentSpawnLogic.InitWithSinglePhase(defenderCount, attackerCount, defenderCount, attackerCount, true, true, ref spawnSettings);
        }
    }
}
