// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.MountAndBlade
{
    public abstract class AgentComponent
    {
        protected readonly Agent Agent;

        protected AgentComponent(Agent agent)
        {
            Agent = agent;
        }

        public virtual void OnTickAsAI(float dt)
        {
        }

        public virtual void OnHit(Agent affectorAgent, int damage, in MissionWeapon affectorWeapon)
        {
        }
    }
}
