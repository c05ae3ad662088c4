// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public class AgentData
    {
        public AgentData(BasicCharacterObject agentCharacter)
        {
            AgentCharacter = agentCharacter;
        }

        public AgentData(IAgentOriginBase agentOrigin)
            : this(agentOrigin.Troop)
        {
            AgentOrigin = agentOrigin;
        }

        public IAgentOriginBase AgentOrigin { get; }

        public BasicCharacterObject AgentCharacter { get; private set; }

        public Equipment AgentOverridenEquipment { get; private set; }

        public bool AgentNoHorses { get; private set; }

        public Monster AgentMonster { get; private set; }

        public AgentData Monster(Monster monster)
        {
            AgentMonster = monster;
            return this;
        }

        public AgentData NoHorses(bool noHorses)
        {
            AgentNoHorses = noHorses;
            return this;
        }

        public AgentData Equipment(Equipment equipment)
        {
            AgentOverridenEquipment = equipment;
            return this;
        }
    }
}
