// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Issues
{
    public class GangLeaderNeedsToOffloadStolenGoodsIssueBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        private bool ConditionsHold(Hero issueGiver, out Settlement selectedHideout)
        {
            selectedHideout = null;
            return issueGiver != null;
        }
    }
}
