// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using SandBox.Missions.AgentBehaviors;
using TaleWorlds.MountAndBlade;

namespace SandBox
{
    public class AgentBehaviorManager
    {
        /// <summary>
        /// Like the wanderer and stand-guard calls, this only makes sure the agent has a navigator;
        /// the game's version also adds behavior groups.
        /// </summary>
        public void AddFixedCharacterBehaviors(Agent agent)
        {
            GetOrAddNavigator(agent);
        }

        public void AddCompanionBehaviors(Agent agent)
        {
            GetOrAddNavigator(agent).GetBehaviorGroup<DailyBehaviorGroup>().AddBehavior<FollowAgentBehavior>();
        }

        public void AddWandererBehaviors(Agent agent)
        {
            GetOrAddNavigator(agent);
        }

        public void AddStandGuardBehaviors(Agent agent)
        {
            GetOrAddNavigator(agent);
        }

        private static AgentNavigator GetOrAddNavigator(Agent agent)
        {
            CampaignAgentComponent component = agent.GetComponent<CampaignAgentComponent>();
            if (component == null)
            {
                component = new CampaignAgentComponent(agent);
                agent.AddComponent(component);
            }
            return component.AgentNavigator;
        }
    }
}
