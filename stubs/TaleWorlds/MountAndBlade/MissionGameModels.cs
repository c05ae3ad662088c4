// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public sealed class MissionGameModels
    {
        public MissionGameModels(IEnumerable<GameModel> inputComponents)
        {
            AgentStatCalculateModel = inputComponents.OfType<AgentStatCalculateModel>().LastOrDefault();
            Current = this;
        }

        public static MissionGameModels Current { get; set; }

        public AgentStatCalculateModel AgentStatCalculateModel { get; }
    }
}
