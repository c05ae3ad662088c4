// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Party;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class FoodConsumptionBehavior : CampaignBehaviorBase
    {
        private int _breedingChecks;

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickPartyEvent.AddNonSerializedListener(this, CheckAnimalBreeding);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void CheckAnimalBreeding(MobileParty party)
        {
            if (party != null)
            {
                _breedingChecks++;
            }
        }
    }
}
