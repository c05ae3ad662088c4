// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.MapEvents
{
    public class RaidEventComponent
    {
        public RaidEventComponent(MapEvent mapEvent)
        {
            MapEvent = mapEvent;
        }

        public MapEvent MapEvent { get; }

        public MapEventSide AttackerSide => MapEvent.AttackerSide;

        public MapEventSide DefenderSide => MapEvent.DefenderSide;

        public Settlement MapEventSettlement => MapEvent.MapEventSettlement;
    }
}
