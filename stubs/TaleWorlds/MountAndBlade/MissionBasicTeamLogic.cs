// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public class MissionBasicTeamLogic : MissionLogic
    {
        public override void OnBehaviorInitialize()
        {
            base.OnBehaviorInitialize();
            if (Mission.PlayerTeam == null)
            {
                Mission.PlayerTeam = Mission.AddTeam(BattleSideEnum.Defender);
            }
            if (Mission.PlayerEnemyTeam == null)
            {
                Mission.PlayerEnemyTeam = Mission.AddTeam(BattleSideEnum.Attacker);
            }
        }
    }
}
