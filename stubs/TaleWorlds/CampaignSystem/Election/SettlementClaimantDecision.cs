// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using TaleWorlds.CampaignSystem.Settlements;

namespace TaleWorlds.CampaignSystem.Election
{
    public class SettlementClaimantDecision : KingdomDecision
    {
        public class ClanAsDecisionOutcome : DecisionOutcome
        {
            public ClanAsDecisionOutcome(Clan clan)
            {
                Clan = clan;
            }

            public Clan Clan { get; }
        }

        public SettlementClaimantDecision(Kingdom kingdom, Settlement settlement)
            : base(kingdom)
        {
            Settlement = settlement;
        }

        public Settlement Settlement { get; }

        public float CalculateMeritOfOutcome(DecisionOutcome candidateOutcome)
        {
            return candidateOutcome?.Merit ?? 0f;
        }
    }
}
