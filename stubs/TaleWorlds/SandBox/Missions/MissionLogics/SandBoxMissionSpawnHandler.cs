// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.MissionLogics
{
    public class SandBoxMissionSpawnHandler : MissionLogic
    {
        protected MissionAgentSpawnLogic _missionAgentSpawnLogic;
        protected MapEvent _mapEvent;

        public override void OnBehaviorInitialize()
        {
            base.OnBehaviorInitialize();
            _missionAgentSpawnLogic = Mission.GetMissionBehavior<MissionAgentSpawnLogic>();
            _mapEvent = MapEvent.PlayerMapEvent;
        }

        private static MissionSpawnSettings CreateSandBoxBattleWaveSpawnSettings()
        {
            return new MissionSpawnSettings(10f, 0, 0);
        }
    }
}
