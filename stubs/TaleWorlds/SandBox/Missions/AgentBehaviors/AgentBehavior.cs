// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace SandBox.Missions.AgentBehaviors
{
    public abstract class AgentBehavior
    {
        protected AgentBehavior(AgentBehaviorGroup behaviorGroup)
        {
            BehaviorGroup = behaviorGroup;
        }

        public AgentBehaviorGroup BehaviorGroup { get; }

        public bool IsActive { get; set; }
    }
}
