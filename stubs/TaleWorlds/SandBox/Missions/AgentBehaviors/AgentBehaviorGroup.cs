// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;

namespace SandBox.Missions.AgentBehaviors
{
    public abstract class AgentBehaviorGroup
    {
        protected AgentBehaviorGroup(AgentNavigator navigator)
        {
            Navigator = navigator;
        }

        public AgentNavigator Navigator { get; }

        public List<AgentBehavior> Behaviors { get; } = new List<AgentBehavior>();

        public T AddBehavior<T>() where T : AgentBehavior
        {
            T behavior = GetBehavior<T>();
            if (behavior == null)
            {
                behavior = (T)System.Activator.CreateInstance(typeof(T), this);
                Behaviors.Add(behavior);
            }
            return behavior;
        }

        public T GetBehavior<T>() where T : AgentBehavior
        {
            return Behaviors.OfType<T>().FirstOrDefault();
        }
    }
}
