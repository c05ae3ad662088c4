// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.Actions
{
    public static class DisbandArmyAction
    {
        public static void ApplyByObjectiveFinished(Army army)
        {
            ApplyInternal(army);
        }

        public static void ApplyByUnknownReason(Army army)
        {
            ApplyInternal(army);
        }

        private static void ApplyInternal(Army army)
        {
            if (army == null)
            {
                return;
            }
            // Only unlinks parties here; the game also raises an army-dispersed event.
            foreach (MobileParty party in army.Parties.ToList())
            {
                party.Army = null;
            }
        }
    }
}
