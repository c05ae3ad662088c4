// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Encounters
{
    public static class EncounterManager
    {
        public static void StartSettlementEncounter(MobileParty attackerParty, Settlement settlement)
        {
            if (PlayerEncounter.Current == null)
            {
                PlayerEncounter.Start();
            }
            PlayerEncounter.Current.SetupFields(attackerParty.Party, settlement.Party);
            PlayerEncounter.LocationEncounter = new TownEncounter(settlement);
        }
    }
}
