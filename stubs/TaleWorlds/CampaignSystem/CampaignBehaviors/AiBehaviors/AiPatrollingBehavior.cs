// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors.AiBehaviors
{
    public class AiPatrollingBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.AiHourlyTickEvent.AddNonSerializedListener(this, AiHourlyTick);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        // A lord's party scores a patrol around the nearest settlement of its faction, lower than a visit.
        private void AiHourlyTick(MobileParty party, PartyThinkParams thinkParams)
        {
            Settlement settlement = party.LeaderHero == null ? null : Settlement.All.Where(s => !s.IsHideout && s.MapFaction == party.MapFaction)
                .OrderBy(s => s.Position2D.Distance(party.Position2D)).FirstOrDefault();
            if (settlement != null)
            {
                thinkParams.AddBehaviorScore((new AIBehaviorTuple(settlement, AiBehavior.PatrolAroundPoint), 0.2f));
            }
        }
    }
}
