// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem.GameComponents
{
    public class DefaultEncounterGameMenuModel : EncounterGameMenuModel
    {
        public override string GetGenericStateMenu()
        {
            return string.Empty;
        }
    }
}
