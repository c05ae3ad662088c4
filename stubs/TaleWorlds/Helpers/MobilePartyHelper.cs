// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Roster;

namespace Helpers
{
    public static class MobilePartyHelper
    {
        public static TroopRoster GetStrongestAndPriorTroops(FlattenedTroopRoster roster, int maxTroopCount, bool includePlayer)
        {
            var result = new TroopRoster();
            foreach (FlattenedTroopRosterElement element in roster.Take(maxTroopCount))
            {
                result.AddToCounts(element.Troop, 1);
            }
            return result;
        }
    }
}
