// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.AgentOrigins
{
    public class SimpleAgentOrigin : IAgentOriginBase
    {
        public SimpleAgentOrigin(BasicCharacterObject character, int rank = -1, Banner banner = null)
        {
            Troop = character;
            Rank = rank;
            Banner = banner;
        }

        public BasicCharacterObject Troop { get; }

        public int Rank { get; }

        public Banner Banner { get; }
    }
}
