// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.MountAndBlade;

namespace SandBox.Missions.AgentBehaviors
{
    public class AgentNavigator
    {
        private readonly List<AgentBehaviorGroup> _behaviorGroups = new List<AgentBehaviorGroup>();

        public AgentNavigator(Agent owner)
        {
            OwnerAgent = owner;
        }

        public Agent OwnerAgent { get; }

        public T AddBehaviorGroup<T>() where T : AgentBehaviorGroup
        {
            T group = GetBehaviorGroup<T>();
            if (group == null)
            {
                group = (T)System.Activator.CreateInstance(typeof(T), this);
                _behaviorGroups.Add(group);
            }
            return group;
        }

        public T GetBehaviorGroup<T>() where T : AgentBehaviorGroup
        {
            return _behaviorGroups.OfType<T>().FirstOrDefault();
        }

        public void RemoveBehaviorGroup<T>() where T : AgentBehaviorGroup
        {
            _behaviorGroups.RemoveAll(g => g is T);
        }
    }
}
