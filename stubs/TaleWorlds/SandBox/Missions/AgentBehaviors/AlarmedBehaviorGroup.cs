// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace SandBox.Missions.AgentBehaviors
{
    public class AlarmedBehaviorGroup : AgentBehaviorGroup
    {
        public AlarmedBehaviorGroup(AgentNavigator navigator)
            : base(navigator)
        {
        }
    }
}
