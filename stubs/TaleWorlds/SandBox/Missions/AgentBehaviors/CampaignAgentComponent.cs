// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.AgentBehaviors
{
    public class CampaignAgentComponent : AgentComponent
    {
        public CampaignAgentComponent(Agent agent)
            : base(agent)
        {
            AgentNavigator = new AgentNavigator(agent);
            AgentNavigator.AddBehaviorGroup<DailyBehaviorGroup>().AddBehavior<FollowAgentBehavior>();
            AgentNavigator.AddBehaviorGroup<AlarmedBehaviorGroup>();
        }

        public AgentNavigator AgentNavigator { get; }
    }
}
