// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public class AgentBuildData
    {
        public AgentBuildData(AgentData agentData)
        {
            AgentData = agentData;
            AgentCharacter = agentData?.AgentCharacter;
            AgentNoHorses = agentData != null && agentData.AgentNoHorses;
        }

        public AgentBuildData(BasicCharacterObject characterObject)
        {
            AgentCharacter = characterObject;
        }

        public AgentData AgentData { get; }

        public BasicCharacterObject AgentCharacter { get; private set; }

        public Team AgentTeam { get; private set; }

        public Banner AgentBanner { get; private set; }

        public bool AgentNoHorses { get; private set; }

        public bool AgentIsMainAgent { get; private set; }

        public Vec3? AgentInitialPosition { get; private set; }

        public MissionEquipment AgentOverridenSpawnMissionEquipment { get; private set; }

        public AgentBuildData Character(BasicCharacterObject characterObject)
        {
            AgentCharacter = characterObject;
            return this;
        }

        public AgentBuildData Team(Team team)
        {
            AgentTeam = team;
            return this;
        }

        public AgentBuildData Banner(Banner banner)
        {
            AgentBanner = banner;
            return this;
        }

        public AgentBuildData NoHorses(bool noHorses)
        {
            AgentNoHorses = noHorses;
            return this;
        }

        public AgentBuildData Controller(bool isMainAgent)
        {
            AgentIsMainAgent = isMainAgent;
            return this;
        }

        public AgentBuildData InitialPosition(in Vec3 position)
        {
            AgentInitialPosition = position;
            return this;
        }
    }
}
