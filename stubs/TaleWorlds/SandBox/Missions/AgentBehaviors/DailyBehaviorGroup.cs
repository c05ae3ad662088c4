// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace SandBox.Missions.AgentBehaviors
{
    public class DailyBehaviorGroup : AgentBehaviorGroup
    {
        public DailyBehaviorGroup(AgentNavigator navigator)
            : base(navigator)
        {
        }
    }
}
