// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Map;

namespace TaleWorlds.CampaignSystem.Party
{
    public struct AIBehaviorTuple
    {
        public AIBehaviorTuple(IMapPoint party, AiBehavior aiBehavior, bool willGatherArmy = false)
        {
            Party = party;
            AiBehavior = aiBehavior;
            WillGatherArmy = willGatherArmy;
        }

        public IMapPoint Party { get; }

        public AiBehavior AiBehavior { get; }

        public bool WillGatherArmy { get; }
    }
}
