// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public class DeploymentMissionController : MissionLogic
    {
        public bool IsDeploymentFinished { get; private set; }

        // A player who is only a sergeant does not deploy: the side's general does, at once.
        public override void AfterStart()
        {
            base.AfterStart();
            SetupTeams();
            if (Mission.PlayerTeam != null && Mission.PlayerTeam.IsPlayerSergeant)
            {
                FinishDeployment();
            }
        }

        protected virtual void SetupTeams()
        {
            IsDeploymentFinished = false;
        }

        public void FinishDeployment()
        {
            if (IsDeploymentFinished)
            {
                return;
            }
            IsDeploymentFinished = true;
            Mission?.SetMissionMode(MissionMode.Battle, false);
            Mission?.OnDeploymentFinished();
        }
    }
}
