// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace SandBox
{
    public class SandBoxManager
    {
        public static SandBoxManager Instance { get; } = new SandBoxManager();

        public AgentBehaviorManager AgentBehaviorManager { get; } = new AgentBehaviorManager();
    }
}
