// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public class AgentData
    {
        public AgentData(BasicCharacterObject agentCharacter)
        {
            AgentCharacter = agentCharacter;
        }

        public BasicCharacterObject AgentCharacter { get; private set; }

        public Equipment AgentOverridenEquipment { get; private set; }

        public bool AgentNoHorses { get; private set; }
    }
}
