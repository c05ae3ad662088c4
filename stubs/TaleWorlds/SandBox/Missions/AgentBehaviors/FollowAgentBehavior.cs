// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.AgentBehaviors
{
    public class FollowAgentBehavior : AgentBehavior
    {
        public FollowAgentBehavior(AgentBehaviorGroup behaviorGroup)
            : base(behaviorGroup)
        {
        }

        public Agent TargetAgent { get; private set; }

        public void SetTargetAgent(Agent agent)
        {
            TargetAgent = agent;
            IsActive = agent != null;
        }
    }
}
