// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MissionBehavior
    {
        public Mission Mission { get; internal set; }

        public virtual MissionBehaviorType BehaviorType => MissionBehaviorType.Other;

        public virtual void OnBehaviorInitialize()
        {
        }

        public virtual void AfterStart()
        {
        }

        public virtual void OnMissionTick(float dt)
        {
        }

        public virtual void OnDeploymentFinished()
        {
        }

        public virtual void OnMissionModeChange(MissionMode oldMissionMode, bool atStart)
        {
        }

        public virtual void OnAgentHit(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
        }

        public virtual void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow blow)
        {
        }

        public virtual void OnAgentInteraction(Agent userAgent, Agent agent)
        {
        }

        public virtual bool IsThereAgentAction(Agent userAgent, Agent otherAgent)
        {
            return false;
        }

        public virtual void OnAgentAlarmedStateChanged(Agent agent, Agent.AIStateFlag flag)
        {
        }

        public virtual void OnEndMissionInternal()
        {
        }

        protected internal virtual void OnEndMission()
        {
        }

        public virtual void OnRemoveBehavior()
        {
        }
    }
}
