// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Issues
{
    public class GangLeaderNeedsToOffloadStolenGoodsIssueBehavior : CampaignBehaviorBase
    {
        private readonly HashSet<Hero> _issueGivers = new HashSet<Hero>();

        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, CheckForIssues);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        // Each day the issue is looked for among the notables; a notable for whom it holds has it from then on.
        private void CheckForIssues()
        {
            foreach (Hero notable in Settlement.All.SelectMany(s => s.Notables).Where(h => h.IsAlive && !_issueGivers.Contains(h)).ToList())
            {
                if (ConditionsHold(notable, out Settlement hideout))
                {
                    _issueGivers.Add(notable);
                }
            }
        }

        private bool ConditionsHold(Hero issueGiver, out Settlement selectedHideout)
        {
            selectedHideout = Settlement.All.FirstOrDefault(s => s.IsHideout);
            return issueGiver != null;
        }
    }
}
