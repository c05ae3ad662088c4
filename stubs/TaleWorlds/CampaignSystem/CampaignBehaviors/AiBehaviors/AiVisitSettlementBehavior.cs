// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Linq;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.CampaignBehaviors.AiBehaviors
{
    public class AiVisitSettlementBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.AiHourlyTickEvent.AddNonSerializedListener(this, AiHourlyTick);
        }

        public override void SyncData(IDataStore dataStore)
        {
        }

        // A lord's party scores a visit to the nearest town of its faction by the volunteers it could recruit there.
        private void AiHourlyTick(MobileParty party, PartyThinkParams thinkParams)
        {
            Settlement town = party.LeaderHero == null ? null : Settlement.All.Where(s => s.IsTown && s.MapFaction == party.MapFaction)
                .OrderBy(s => s.Position2D.Distance(party.Position2D)).FirstOrDefault();
            int volunteers = town == null ? 0 : ApproximateNumberOfVolunteersCanBeRecruitedFromSettlement(party.LeaderHero, town);
            if (volunteers > 0)
            {
                thinkParams.AddBehaviorScore((new AIBehaviorTuple(town, AiBehavior.GoToSettlement), volunteers / 10f));
            }
        }

        private int ApproximateNumberOfVolunteersCanBeRecruitedFromSettlement(Hero hero, Settlement settlement)
        {
            return hero != null && settlement != null ? 4 : 0;
        }
    }
}
