// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.MountAndBlade;

namespace SandBox.SandBoxHelpers
{
    public static class MissionHelper
    {
        public static void FadeOutAgents(IEnumerable<Agent> agents, bool hideInstantly, bool hideMount)
        {
            if (agents == null)
            {
                return;
            }
            foreach (Agent agent in agents.ToList())
            {
                if (agent != null && !agent.IsFadingOut)
                {
                    agent.FadeOut(hideInstantly, hideMount);
                }
            }
        }
    }
}
