// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.MapEvents;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultEncounterGameMenuModel : EncounterGameMenuModel
    {
        // The menu the player's state calls for: the encounter menu during a battle, none otherwise.
        public override string GetGenericStateMenu()
        {
            return MapEvent.PlayerMapEvent != null ? "encounter" : null;
        }
    }
}
