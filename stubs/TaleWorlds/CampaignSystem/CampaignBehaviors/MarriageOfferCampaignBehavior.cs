// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.CampaignSystem.CampaignBehaviors
{
    public class MarriageOfferCampaignBehavior : CampaignBehaviorBase
    {
        private Clan _lastConsideredClan;

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickClanEvent.AddNonSerializedListener(this, DailyTickClan);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private void DailyTickClan(Clan consideringClan)
        {
            _lastConsideredClan = consideringClan;
        }
    }
}
